/*
 * Shows the phase countdown of the mini room subscribed as MINI_TAIXIU in two texts. StartListen
 * hooks room-change notifications and subscribes. Each notification carrying a room whose state
 * differs from the last one stops the running countdown and starts a new one from the server's
 * timeCountDown, colored white, yellow or red for states 0, 1 and 2.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using System.IO.Compression;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using static App;

public class TaiXiuOnMiniGameGroup : MonoBehaviour
{
    public TextMeshProUGUI countDownText, countDownText2;

    private IEnumerator countDownThread;

    /// <summary>
    /// Starts at -1 so the first notification of any state is taken; repeats of the current state
    /// are ignored, so a running countdown is not restarted.
    /// </summary>
    private int currentState = -1;

    void Start()
    {
        // Only the first text is hidden here; both are shown when a countdown starts.
        countDownText.gameObject.SetActive(false);
    }

    public void SubTaiXiu()
    {
        SocketRequest.MINI_Sub(LobbyId.MINI_TAIXIU);
    }

    public void StartListen()
    {
        WebSocketClient.Ws.OnMiniRoomChanged += OnMiniRoomChanged;
        SocketRequest.MINI_Sub(LobbyId.MINI_TAIXIU);
    }

    private void OnMiniRoomChanged(JSONObject data, WarpNotifyTypeCode notifyType)
    {
        if (data.HasField("room"))
        {
            var newState = data["room"]["state"].i;
            switch (newState)
            {
                case 0:
                    if (currentState == 0) return;
                    currentState = 0;
                    if (countDownThread != null) StopCoroutine(countDownThread);
                    countDownText.color = Color.white;
                    // Only state 0 enables the pulsing effect in the final seconds.
                    countDownThread = _CountDown(data["room"]["timeCountDown"].i, true);
                    StartCoroutine(countDownThread);
                    break;

                case 1:
                    if (currentState == 1) return;
                    currentState = 1;
                    if (countDownThread != null) StopCoroutine(countDownThread);
                    countDownText.color = Color.yellow;
                    countDownThread = _CountDown(data["room"]["timeCountDown"].i);
                    StartCoroutine(countDownThread);
                    break;

                case 2:
                    if (currentState == 2) return;
                    currentState = 2;
                    if (countDownThread != null) StopCoroutine(countDownThread);
                    countDownText.color = Color.red;
                    countDownThread = _CountDown(data["room"]["timeCountDown"].i);
                    StartCoroutine(countDownThread);
                    break;
            }
        }
    }

    IEnumerator _CountDown(long value, bool enableFx = false)
    {
        countDownText.text = string.Empty;
        countDownText.gameObject.SetActive(true);

        countDownText2.text = string.Empty;
        countDownText2.gameObject.SetActive(true);

        // Ticks once per second from the received value down to 1, then hides both texts.
        while (value > 0)
        {
            // Under 10 seconds each tick pops the texts: 9 to 5 start at 1.3 and 4 to 1 at 2,
            // shrinking to 1 over 0.5 s, with an overshoot from 5 down and linearly above that.
            if (value < 10 && enableFx)
            {
                countDownText.transform.localScale = (value < 5 ? 2 : 1.3f) * Vector2.one;
                countDownText.transform.DOScale(1, 0.5f).SetEase(value < 6 ? Ease.OutBack : Ease.Linear);

                countDownText2.transform.localScale = (value < 5 ? 2 : 1.3f) * Vector2.one;
                countDownText2.transform.DOScale(1, 0.5f).SetEase(value < 6 ? Ease.OutBack : Ease.Linear);
            }

            countDownText.text = FormatNumberWithZero(value);
            countDownText2.text = FormatNumberWithZero(value);

            yield return new WaitForSeconds(1);
            value--;
        }

        countDownText.gameObject.SetActive(false);
        countDownText2.gameObject.SetActive(false);
    }
}
