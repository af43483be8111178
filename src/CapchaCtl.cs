/*
 * Gates an action behind a small addition quiz. Show stores the callback, poses a random sum and
 * pops the panel in. Check compares the typed text with the sum's spelled-out word, then either
 * runs the callback and hides the panel, or clears the input and poses a new sum.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using TMPro;
using UnityEngine;

public class CapchaCtl : MonoBehaviour
{
    public Transform body;
    public TextMeshProUGUI txt;
    public TMP_InputField ipf;

    Action callBack;
    string currentAnswer = string.Empty;

    private Dictionary<string, string> numToStr = new Dictionary<string, string> {
        { "0", "khong" },
        { "1", "mot" },
        { "2", "hai" },
        { "3", "ba" },
        { "4", "bon" },
        { "5", "nam" },
        { "6", "sau" },
        { "7", "bay" },
        { "8", "tam" },
        { "9", "chin" },
        { "10", "muoi" }
    };
    void Start()
    {
        gameObject.SetActive(false);
    }
    public void Show(Action callback)
    {
        this.callBack = callback;
        GenQues();
        transform.position = LobbyCtl.Instance.popUpTargetPos.position;
        gameObject.SetActive(true);
        body.localScale = .95f * Vector2.one;
        body.DOScale(Vector3.one, .125f).SetEase(Ease.OutBack);
    }
    public void Check()
    {
        if (ipf.text.TrimEnd().ToLower() == currentAnswer)
        {
            if (callBack != null) callBack();
            gameObject.SetActive(false);
        }
        else
        {
            GenQues();
        }
    }
    void GenQues()
    {
        ipf.text = string.Empty;
        // Each operand is 0 to 5 because the int Range excludes its upper bound, so every sum (0
        // to 10) is a key of numToStr; for 3 + 4 the expected answer is "bay".
        var a = UnityEngine.Random.Range(0, 6);
        var b = UnityEngine.Random.Range(0, 6);
        this.currentAnswer = numToStr[(a + b).ToString()];
        txt.text = $"{a} + {b} = ?";
    }
}
