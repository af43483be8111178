/*
 * Profile popup that shows a user's name, ID, gold, mobile and avatar, and lets the user pick a
 * new avatar or change the password. Show subscribes to the WebSocket avatar and password replies,
 * and OnDisable unsubscribes them, so the handlers respond only while the popup is active. The
 * gojs entries act as panels: SetGroupsVisible hides panels 0, 1 and 3 before one is turned on.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using DG.Tweening;

public class UserInfoCtl : MonoBehaviour {
    public TextMeshProUGUI[] txts;
    public TMP_InputField[] ipfs;
    public Image[] imgs;
    public GameObject[] gojs;
    public Transform body;

    string newAva = string.Empty;

    void Start() {
        gameObject.SetActive(false);
    }

    public void Show(UserSortData data) {
        WebSocketClient.Ws.OnUpdateAvatarDone += Wc_OnUpdateAvatarDone;
        WebSocketClient.Ws.OnChangePasswordDone += Wc_OnChangePasswordDone;

        // Resets to the main info panel (gojs[0]), whatever panel was left open last time.
        SetGroupsVisible();
        gojs[0].SetActive(true);

        txts[0].text = data.userName;
        txts[1].text = "ID: " + data.id;
        txts[2].text = App.FormatMoney(data.gold);
        txts[3].text = data.mobile;

        // gojs[2] is shown only when no mobile number is set; for example, an empty string turns
        // it on.
        if (data.mobile != string.Empty) {
            gojs[2].SetActive(false);
        } else {
            gojs[2].SetActive(true);
        }

        imgs[0].sprite = MyResources.GetImg(data.avatar);

        transform.position = LobbyCtl.Instance.popUpTargetPos.position;
        gameObject.SetActive(true);

        // Starts slightly shrunk so the 0.125 s OutBack tween grows the body to full size with a
        // small overshoot.
        body.localScale = 0.95f * Vector2.one;
        body.DOScale(Vector3.one, 0.125f).SetEase(Ease.OutBack);
    }

    void OnDisable() {
        WebSocketClient.Ws.OnUpdateAvatarDone -= Wc_OnUpdateAvatarDone;
        WebSocketClient.Ws.OnChangePasswordDone -= Wc_OnChangePasswordDone;
    }

    public void ChangeAva(string type) {
        switch (type) {
            case "show_change_ava":
                SetGroupsVisible();
                gojs[1].SetActive(true);
                break;
            case "close":
                SetGroupsVisible();
                gojs[0].SetActive(true);
                break;
            default:
                // Any other value is an avatar name, kept for the reply handler; me.avatar changes
                // when the server accepts it.
                newAva = type;

                SocketRequest.UpdateAvatar(type);
                break;
        }
    }

    void Wc_OnUpdateAvatarDone(WarpResponseResultCode status) {
        App.Trace("[RECV] UPDATE_AVATAR", DebugColor.normal);

        // Zero status means success; on any other status the avatar and panel stay unchanged.
        if (status == 0) {
            LobbyCtl.Instance.me.avatar = newAva;
            imgs[0].sprite = MyResources.GetImg(newAva);

            SetGroupsVisible();
            gojs[0].SetActive(true);
        }
    }

    public void ChangePass(int type) {
        switch (type) {
            case -1:
                // Clears the current, new and confirm fields before opening the password panel
                // gojs[3].
                ipfs[0].text = ipfs[1].text = ipfs[2].text = string.Empty;

                SetGroupsVisible();
                gojs[3].SetActive(true);
                break;
            case -2:
                SetGroupsVisible();
                gojs[0].SetActive(true);
                break;
            case 0:
                // Each field needs at least 6 characters; on failure a dialog is shown and no
                // request is sent.
                if (ipfs[0].text.Length < 6 || ipfs[1].text.Length < 6 || ipfs[2].text.Length < 6) {
                    LobbyCtl.Instance.dialogCtl.Show("Mật khẩu phải dài từ 6 - 20 ký tự", "ĐỒNG Ý", null);
                    return;
                }

                // The new password (ipfs[1]) must match its confirmation (ipfs[2]).
                if (ipfs[1].text != ipfs[2].text) {
                    LobbyCtl.Instance.dialogCtl.Show("Mật khẩu không khớp", "ĐỒNG Ý", null);
                    return;
                }

                SocketRequest.ChangePassword(ipfs[0].text, ipfs[1].text);
                break;
        }
    }

    void Wc_OnChangePasswordDone(WarpResponseResultCode status) {
        if (status == 0) {
            App.Trace("[RECV] CHANGE PASSWORD", DebugColor.normal);
            // Reads the new password from ipfs[1], so the fields must still hold the sent values
            // when the reply arrives.
            LobbyCtl.Instance.localSavedData["pass"].str = ipfs[1].text;
            LobbyCtl.Instance.SaveLocalData();

            // -2 returns to the main info panel.
            ChangePass(-2);
            LobbyCtl.Instance.dialogCtl.Show("Đổi mật khẩu thành công.", "ĐỒNG Ý", null);
        } else {
            LobbyCtl.Instance.dialogCtl.Show("Mật khẩu sai. Vui lòng thử lại", "ĐỒNG Ý", null);
            ipfs[0].text = ipfs[1].text = ipfs[2].text = string.Empty;
        }
    }

    /// <summary>
    /// gojs[2] is left out, which keeps its mobile-based state across panel switches.
    /// </summary>
    void SetGroupsVisible() {
        gojs[0].SetActive(false);
        gojs[1].SetActive(false);
        gojs[3].SetActive(false);
    }
}
