/*
 * Scrolls one line of text across the screen in an endless linear loop. Start hides the text and
 * passes a two-item default list to FillData, which callers can also use later to swap the
 * content. FillData stops any running scroll, joins the items with tabs, places the text off to
 * the right and calls Show to start moving it. In review mode the given items are replaced by the
 * defaults.
 */
using System.Collections.Generic;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class HeadLineCtl : MonoBehaviour
{
    private const float defaultTotalTime = 20.0f;
    private const int defaultMaxTextLength = 100;

    public TextMeshProUGUI txt;
    public Transform txtTf;
    public RectTransform txtRtf;
    bool tweened = false;
    string content = string.Empty;

    void Start()
    {
        txtRtf = txt.gameObject.GetComponent<RectTransform>();
        txt.gameObject.SetActive(false);

        var defaultData = new List<string>();
        defaultData.Add("Chào mừng bạn đến với " + Const.gameName);
        defaultData.Add("Chơi game quá 180 phút một ngày sẽ có hại cho sức khỏe.");

        FillData(defaultData);
    }

    public void FillData(List<string> data)
    {
        // The kill runs only after a first fill, so a new list stops the old scroll instead of
        // stacking a second tween on the text.
        if (tweened)
        {
            DOTween.Kill("tween_headline");
            txt.gameObject.SetActive(false);
        }

        tweened = true;

        content = string.Empty;

        if(LobbyCtl.Instance != null &&  LobbyCtl.Instance.GameConfig != null && LobbyCtl.Instance.IsUnderReview)
        {
            var defaultData = new List<string>();
            defaultData.Add("Chào mừng bạn đến với " + Const.gameName);
            defaultData.Add("Chơi game quá 180 phút một ngày sẽ có hại cho sức khỏe.");
            data = defaultData;
        }

        for (int i = 0; i < data.Count; i++)
        {
            if ( i != 0)
            {
                content += "\t\t\t\t";
            }

            content += data[i];
        }

        txt.text = content;

        txtRtf.anchoredPosition = new Vector3(845f + txt.preferredWidth / 2, 0f);
        Show();

    }

    void Show()
    {
        // Duration grows with length but never drops below the 100-character floor: 40 characters
        // gives 20 s, and 250 characters gives 250 * 20 / 100 = 50 s.
        var totalTime = Mathf.Max(content.Length, defaultMaxTextLength) * defaultTotalTime / defaultMaxTextLength;
        txt.gameObject.SetActive(true);
        // The target x mirrors the start x set in FillData, so with preferredWidth 300 the text
        // moves from 995 to -995.
        var i = txt.preferredWidth / 2 + 845f;
        txtTf.DOLocalMoveX(-1 * i, totalTime).SetLoops(-1).SetEase(Ease.Linear).SetId("tween_headline");

    }


}
