/*
 * Registration popup: Show clears the three input fields, and Reg checks them locally before
 * starting the HttpRequest.Register coroutine with the account, the password and an empty third
 * argument.
 */
using UnityEngine;
using TMPro;
using DG.Tweening;

public class RegCtl : MonoBehaviour
{
    public Transform body;
    public TMP_InputField[] ipfs;

    // Start is called before the first frame update
    void Start()
    {
        gameObject.SetActive(false);
    }

    public void Show()
    {
        ipfs[0].text = ipfs[1].text = ipfs[2].text = "";
        transform.position = LobbyCtl.Instance.popUpTargetPos.position;
        gameObject.SetActive(true);
        body.localScale = 0.95f * Vector2.one;
        body.DOScale(Vector3.one, 0.125f).SetEase(Ease.OutBack);
    }
    
    //register
    public void Reg()
    {
        // All three fields need at least 6 characters, and fields 1 and 2 must then match exactly.
        if (ipfs[0].text.Length < 6 || ipfs[1].text.Length < 6 || ipfs[2].text.Length < 6)
        {
            LobbyCtl.Instance.dialogCtl.Show("Tài khoản và mật khẩu phải dài từ 6 ký tự trở lên.", "ĐỒNG Ý", null);
            return;
        }
        if (ipfs[1].text != ipfs[2].text)
        {
            LobbyCtl.Instance.dialogCtl.Show("Mật khẩu không trùng khớp.", "ĐỒNG Ý", null);
            return;
        }
        // The coroutine runs on this component, so deactivating this popup before it finishes
        // stops it.
        StartCoroutine(HttpRequest.Instance.Register(ipfs[0].text, ipfs[1].text, string.Empty));
    }
}
