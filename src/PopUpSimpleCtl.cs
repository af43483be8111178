/*
 * Minimal popup: starts hidden, and Show moves it to targetpos, activates it and tweens body from
 * 95% scale to full with an overshooting ease.
 */
using UnityEngine;
using DG.Tweening;

public class PopUpSimpleCtl : MonoBehaviour
{
    public Transform body;
    public Transform targetpos;

    // Start is called before the first frame update
    void Start()
    {
        gameObject.SetActive(false);
    }

    public void Show()
    {
        transform.position = targetpos.position;
        gameObject.SetActive(true);
        body.localScale = 0.95f * Vector2.one;
        body.DOScale(Vector3.one, 0.5f).SetEase(Ease.OutBack);
    }
}
