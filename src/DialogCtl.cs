/*
 * A reusable popup with one or two buttons. Each Show overload rewires the click listeners and
 * sets the button labels (txts[1] yes, txts[2] no). SetDataAndShow then writes the message into
 * txts[0], moves the panel to the lobby popup anchor and plays a scale-in.
 */
using System;
using DG.Tweening;
using TMPro;
using UnityEngine;

public class DialogCtl : MonoBehaviour
{
    public TextMeshProUGUI[] txts;
    public UnityEngine.UI.Button[] btns;
    public Transform body;
    void Start()
    {
        gameObject.SetActive(false);
    }
    public void Show(string content, string btnYesText = "ĐỒNG Ý", Action btnYesCallback = null)
    {
        SetBtnsVisible();
        // Listeners are cleared because the same buttons are reused on every Show; otherwise
        // handlers from earlier calls would still fire.
        btns[0].onClick.RemoveAllListeners();
        // Given a callback, the click runs only that callback and leaves the dialog open; without
        // one, it just hides the dialog.
        if (btnYesCallback == null) btns[0].onClick.AddListener(() => { gameObject.SetActive(false); });
        else btns[0].onClick.AddListener(() => { btnYesCallback(); });
        txts[1].text = btnYesText;

        btns[0].gameObject.SetActive(true);
        SetDataAndShow(content);
    }
    public void Show(string content, string btnYesText, Action btnYesCallback, string btnNoText, Action btnNoCallback = null)
    {
        btns[0].onClick.RemoveAllListeners();
        btns[1].onClick.RemoveAllListeners();

        btns[0].onClick.AddListener(() => { gameObject.SetActive(false); btnYesCallback(); });
        if (btnNoCallback == null) btns[1].onClick.AddListener(() => { gameObject.SetActive(false); });
        else btns[1].onClick.AddListener(() => { btnNoCallback(); });

        txts[1].text = btnYesText; txts[2].text = btnNoText;
        SetBtnsVisible(true);
        SetDataAndShow(content);
    }
    void SetDataAndShow(string content)
    {
        txts[0].text = content;
        transform.position = LobbyCtl.Instance.popUpTargetPos.position;
        gameObject.SetActive(true);
        // Starts at 95% scale and grows to full size over 0.125 s; OutBack overshoots slightly
        // before settling.
        body.localScale = .95f * Vector2.one;
        body.DOScale(Vector3.one, .125f).SetEase(Ease.OutBack);
    }
    void SetBtnsVisible(bool show = false)
    {
        if (show)
        {
            btns[0].gameObject.SetActive(true);
            btns[1].gameObject.SetActive(true);
        }
        else
        {
            btns[0].gameObject.SetActive(false);
            btns[1].gameObject.SetActive(false);
        }
    }
}
