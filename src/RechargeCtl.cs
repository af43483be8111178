/*
 * Recharge popup with configurable tabs and a gift-code form. Show subscribes to the socket's
 * gift-code result and arranges the tabs from the custom_recharge list_to_show config.
 * SendGiftCode sends the code, and the server's answer arrives later in OnGiftCodeDone, which
 * turns it into a dialog; Close removes the subscription.
 */
using UnityEngine;
using TMPro;
using DG.Tweening;

public class RechargeCtl : MonoBehaviour
{
    public TabGroupCtl tabGroupCtl;
    [Header("===== Ipfs")]
    public TMP_InputField giftCodeIpf;
    [Header("===== Others")]
    public Transform body;

    // Start is called before the first frame update
    void Start()
    {
        gameObject.SetActive(false);
    }

    void AddListener()
    {
        WebSocketClient.Ws.OnGiftCodeDone += OnGiftCodeDone;
    }

    void RemoveListener()
    {
        WebSocketClient.Ws.OnGiftCodeDone -= OnGiftCodeDone;
    }

    public void Show()
    {
        // Show and Close must be paired: each Show adds the handler again, so two Shows without a
        // Close would show every result twice.
        AddListener();
        //reset all panel to off
        for (int i = 0; i < tabGroupCtl.tabEleCtls.Count; i++)
        {
            tabGroupCtl.tabEleCtls[i].gameObject.SetActive(false);
        }
        // list_to_show must be non-empty, and its first name becomes the start tab.
        tabGroupCtl.startTab = LobbyCtl.Instance.GameConfig["custom_recharge"]["list_to_show"][0].str;
        for (int i = 0; i < LobbyCtl.Instance.GameConfig["custom_recharge"]["list_to_show"].Count; i++)
        {
            // Every config name must appear in tabEleStringLs, since IndexOf returns -1 otherwise
            // and the next index throws; SetSiblingIndex(i) makes the config order the on-screen
            // order.
            int typeInConfig = tabGroupCtl.tabEleStringLs.IndexOf(LobbyCtl.Instance.GameConfig["custom_recharge"]["list_to_show"][i].str);
            tabGroupCtl.tabEleCtls[typeInConfig].transform.SetSiblingIndex(i);
            tabGroupCtl.tabEleCtls[typeInConfig].gameObject.SetActive(true);
        }
        transform.position = LobbyCtl.Instance.popUpTargetPos.position;
        gameObject.SetActive(true);
        body.localScale = 0.95f * Vector2.one;
        body.DOScale(Vector3.one, 0.125f).SetEase(Ease.OutBack);
    }

    public void Close()
    {
        RemoveListener();
        gameObject.SetActive(false);
    }

    public void SendGiftCode()
    {
        // Empty input sends nothing; the text is sent untrimmed.
        if (giftCodeIpf.text.Length == 0)
        {
            return;
        }
        SocketRequest.EnterGiftCode(giftCodeIpf.text);
    }

    void OnGiftCodeDone(WarpResponseResultCode status, JSONObject data)
    {
        if (status != WarpResponseResultCode.SUCCESS)
        {
            string content = string.Empty;
            // Codes not handled here fall through to a generic message that shows the status
            // value.
            if (status == WarpResponseResultCode.GIFT_CODE_NOT_EXITS)
            {
                content = data["desc"].str;
            }
            else if (status == WarpResponseResultCode.GIFT_CODE_USED)
            {
                content = "Giftcode đã được sử dụng bởi <b>" + data["user_name_used"].str + "</b> lúc " + App.FormatStringWihtSlash(data["used_time"].str);
            }
            else
            {
                content = "Đã có lỗi xảy ra. Mã lỗi (" + status + ")";
            }
            LobbyCtl.Instance.dialogCtl.Show(content, "ĐỒNG Ý", null);
        }
        else
        {
            LobbyCtl.Instance.dialogCtl.Show("Nhập giftcode thành công. Tài khoản được cộng " + App.FormatMoney(data["value"].i) + " GOLD.", "ĐỒNG Ý", null);
        }
    }
}
