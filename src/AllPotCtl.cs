/*
 * Shows a pop-up with tabbed pot values. Show copies the caller's integers, selects tab 0 and pops
 * the body in. Change highlights one tab and counts three pot texts up from 0. The lobby banner is
 * hidden while the pop-up is shown and restored when this component is disabled.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class AllPotCtl : MonoBehaviour {
    public Transform        body;
    public Button[]         btns;
    public Sprite[]         sprts;
    public TextMeshProUGUI[] potTexts;
    public Color[]          colors;
    public TextMeshProUGUI[] tabTexts;
    /// <summary>
    /// Not read or written by any code here; the selected tab lives only in the button sprites and
    /// text colours.
    /// </summary>
    int currrentid = 0;
        
    System.Collections.Generic.List<int> data = new System.Collections.Generic.List<int>();

    private void Start () {
        body.gameObject.SetActive (false);
        transform.position = LobbyCtl.Instance.popUpTargetPos.position;
    }

    public void Show (System.Collections.Generic.List<int> data) {
        this.data.Clear();
        this.data.AddRange(data);
        Change(0);
        LobbyCtl.Instance.bannerGoj.SetActive(false);
        body.gameObject.SetActive (true);
        body.localScale = 0.95f * Vector2.one;
        body.DOScale (Vector3.one, 0.125f).SetEase (Ease.OutBack);
    }

    /// <summary>
    /// Values sit in blocks of three, so id 1 shows data[1], data[4] and data[7], and data must
    /// hold at least 7 + id entries.
    /// </summary>
    public void Change(int id)
    {
        for (int i = 0; i < btns.Length; i++)
        {
            btns[i].image.sprite = sprts[1];
            tabTexts[i].color    = colors[0];
        }

        tabTexts[id].color    = colors[1];
        btns[id].image.sprite = sprts[0];

        StartCoroutine(App.TweenNum(potTexts[0], 0, data[id], 3f, 1, 0));
        StartCoroutine(App.TweenNum(potTexts[1], 0, data[3 + id], 3f, 1, 0));
        StartCoroutine(App.TweenNum(potTexts[2], 0, data[6 + id], 3f, 1, 0));
    }

    void OnDisable () {
        LobbyCtl.Instance.bannerGoj.SetActive (true);
    }
}
