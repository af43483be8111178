/*
 * A timed bonus popup in which the player opens chests one at a time while a count of remaining
 * picks goes down and a gold total builds up. Show resets the state, pops the panel in and starts
 * a 120-second countdown coroutine. In real mode, Select sends a spin request, and _wc_OnSlotStart
 * applies the server's result. In local mode, Select rolls a random amount itself. Both paths
 * float the won amount over the chosen chest, tween the running total and play the chest's
 * animation. When no picks remain they hide the panel, stop the countdown and pass the total to
 * the callback.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;

public class PopGoldRushCtl : MonoBehaviour
{
    public Transform body;
    public Transform targetpos;
    public Animator[] anims;
    
    /// <summary>
    /// Slot 0 is the amount floating over a chest, 1 the running total, 2 the remaining picks, and
    /// 3 the mm:ss clock.
    /// </summary>
    public TextMeshProUGUI[] text;
    /// <summary>
    /// Hashed once so each SetTrigger call avoids a string lookup.
    /// </summary>
    private readonly int animHash = Animator.StringToHash("Run");
    private int remainCount = 3;
    private long totalGoldRushed;
    /// <summary>
    /// Show replaces this only with a non-null callback, so a null argument keeps the previous one.
    /// </summary>
    private System.Action<long> callbackAfterOpen;
    private bool isOpening;
    private bool isReal = true;

    /// <summary>
    /// Kept so the finishing code can stop this specific countdown instance.
    /// </summary>
    private System.Collections.IEnumerator timeCount;
    /// <summary>
    /// Set by Select and read later by _wc_OnSlotStart to know which chest to animate, because the
    /// server message does not carry it.
    /// </summary>
    private int currentSelectedChest;
    void Start()
    {
        // The panel starts hidden and only appears through Show.
        gameObject.SetActive(false);
        text[0].text = string.Empty;
    }

    private void OnEnable()
    {
        // Subscribing in OnEnable and unsubscribing in OnDisable means slot-start messages are
        // handled only while the panel is visible.
        WebSocketClient.Ws.OnSlotStart += _wc_OnSlotStart;
    }

    private void OnDisable()
    {
        WebSocketClient.Ws.OnSlotStart -= _wc_OnSlotStart;
    }
    public void Show(int remain, bool isReal, System.Action<long> callback)
    {
        this.isReal = isReal;
        if(callback != null)
        {
            callbackAfterOpen = callback;
        }
        remainCount = remain;
        totalGoldRushed = 0;
        text[2].text = remainCount.ToString();
        text[1].text = "0";
        transform.position = targetpos.position;
        gameObject.SetActive(true);
        // The panel starts at 95% size and eases to full size with an overshoot over 0.5 seconds.
        body.localScale = 0.95f * Vector2.one;
        body.DOScale(Vector3.one, 0.5f).SetEase(Ease.OutBack);
        // Each Show creates a fresh countdown starting again at 120 seconds.
        timeCount = TimeCount();
        StartCoroutine(timeCount);
    }

    public void Select(int type)
    {
        // Blocks further picks until the current chest's count-up finishes; in real mode the flag
        // is cleared only after the server's gold_rush result arrives or the request times out.
        if (isOpening) return;
        isOpening = true;
        currentSelectedChest = type;
        if (isReal)
        {
            // Sends the current remaining count as the only argument. The lambda runs on timeout,
            // only logs, and releases the pick lock.
            SocketRequest.SLOT_Spin(2,new System.Collections.Generic.List<int> { remainCount }, () => {
                App.Trace("GOLD RUSH TIME OUT", DebugColor.normal);
                isOpening = false;
            });
        }
        else
        {
            // The local count drops before the amount is shown. Starting from 3, the picks leave
            // 2, 1, then 0, and the completion callback closes the panel at 0.
            remainCount--;
            if (remainCount < 0) return;
            text[2].text = remainCount.ToString();
            text[0].text = string.Empty;
            // The integer overload excludes the upper bound, so amounts run from 0 to 20000.
            int rushed = Random.Range(0, 20001);
            text[0].transform.position = anims[type].transform.position;
            StartCoroutine(App.TweenNum(text[0], 0, rushed, 3f, 1.5f, 1f, () => {
                text[0].text = string.Empty;
                isOpening = false;
                if (remainCount == 0)
                {
                    gameObject.SetActive(false);
                    if(timeCount != null)
                    {
                        StopCoroutine(timeCount);
                    }
                    if (callbackAfterOpen != null)
                    {
                        callbackAfterOpen.Invoke(totalGoldRushed);
                    }
                }
            }));

            // The local total is committed only in this tween's completion callback.
            long toNum = totalGoldRushed + rushed;
            StartCoroutine(App.TweenNum(text[1], totalGoldRushed, toNum, 3f, 1.2f, 1f, () => {
                totalGoldRushed = toNum;
            }));

            // Runs the chest's opening animation at half speed.
            anims[type].speed = 0.5f;
            anims[type].SetTrigger(animHash);
        }
    }

    private System.Collections.IEnumerator TimeCount()
    {
        // The clock shows minutes and seconds. For example, 75 seconds left gives 75 / 60 = 1 and
        // 75 % 60 = 15.
        int time = 120;
        while (time > 0)
        {
            text[3].text = App.FormatNumberWithZero(time / 60) + ":" + App.FormatNumberWithZero(time % 60);
            yield return new WaitForSeconds(1);
            time--;
        }
        // On expiry, -1 is sent in place of a pick count in both modes. Only local mode then
        // closes itself and reports a fixed value.
        SocketRequest.SLOT_Spin(2, new System.Collections.Generic.List<int> { -1 }, () => {
            App.Trace("GOLD RUSH TIME OUT", DebugColor.normal);
        });
        if (!isReal)
        {
            gameObject.SetActive(false);
            if (callbackAfterOpen != null)
            {
                callbackAfterOpen.Invoke(123456);
            }
        }
    }

    private void _wc_OnSlotStart(JSONObject data)
    {
        App.Trace("[RECV] SLOT START DATA", DebugColor.normal);
        // Only messages whose desc is gold_rush are handled; other slot-start messages are
        // ignored.
        if (data.HasField("desc") && data["desc"].str == "gold_rush")
        {
            // The server's remaining count overrides the local one.
            remainCount = (int)data["rush_remains"].i;
            if (remainCount < 0) return;
            text[2].text = remainCount.ToString();
            text[0].text = string.Empty;
            var rushed = (int)data["rushed"].i;
            text[0].transform.position = anims[currentSelectedChest].transform.position;
            StartCoroutine(App.TweenNum(text[0], 0, rushed, 3f, 1.5f, 1f, () => {
                text[0].text = string.Empty;
                isOpening = false;
                if (remainCount == 0)
                {
                    gameObject.SetActive(false);
                    if (timeCount != null)
                    {
                        StopCoroutine(timeCount);
                    }
                    if (callbackAfterOpen != null)
                    {
                        callbackAfterOpen.Invoke(totalGoldRushed);
                    }
                }
            }));

            // Unlike the local path, this path commits the total immediately, so the completion
            // callback above reads the updated sum.
            long toNum = totalGoldRushed + rushed;
            long fromNum = totalGoldRushed;
            totalGoldRushed = toNum;
            StartCoroutine(App.TweenNum(text[1], fromNum, toNum, 3f, 1.2f, 1f, null));

            anims[currentSelectedChest].speed = 0.5f;
            anims[currentSelectedChest].SetTrigger(animHash);
        }
    }
}
