/*
 * Jackpot announcement banner: Show fills the text from the userName, gameName and jackpot fields,
 * slides body from startPos to targetPos after delay seconds, and Hide slides it back but leaves
 * the object active.
 */
using UnityEngine;
using DG.Tweening;
using TMPro;

public class NotifyAllCtl : MonoBehaviour
{
    public Transform targetPos;
    public Transform startPos;
    public TextMeshProUGUI content;
    public Transform body;
    // Start is called before the first frame update
    void Start()
    {
        gameObject.SetActive(false);
    }

    public void Show(JSONObject data, int delay)
    {
        content.text = "Chúc mừng tài khoản <color=yellow>" + data["userName"].str + "</color> nổ hũ game <color=yellow>" + data["gameName"].str + "</color> trị giá <color=yellow>" + App.FormatMoney(data["jackpot"].i) + "</color> " + Const.moneyName;
        transform.position = LobbyCtl.Instance.popUpTargetPos.position;
        body.position = startPos.position;
        gameObject.SetActive(true);
        body.DOMove(targetPos.position, 0.25f).SetDelay(delay);
        // Cancelling first lets a new Show restart the timer: with delay 2 the banner moves in at
        // 2s and out at 7s.
        CancelInvoke("Hide");
        Invoke("Hide", 5f + delay);
    }

    void Hide()
    {
        body.DOMove(startPos.position, 0.25f);
    }
}
