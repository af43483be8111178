/*
 * A big-win popup that moves to targetpos, counts the amount up from zero, and pops its body from
 * 95% to full size over half a second.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;

public class PotBreakBigWinCtl : MonoBehaviour
{
    public Transform body;
    public TextMeshProUGUI txt;
    public Transform targetpos;
    void Start()
    {
        txt.text = string.Empty;
        gameObject.SetActive(false);
    }

    public void Show(long value)
    {
        transform.position = targetpos.position;
        gameObject.SetActive(true);
        StartCoroutine(App.TweenNum(txt, 0, value, 3f, 1.2f, 0f));
        body.localScale = 0.95f * Vector2.one;
        body.DOScale(Vector3.one, 0.5f).SetEase(Ease.OutBack);
    }
}
