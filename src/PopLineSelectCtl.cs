/*
 * Popup for choosing which lines are selected: Show paints each button from a 0/1 selection array,
 * and Select applies a preset or toggles one button, then reports a result code and a 20-slot
 * array through the stored callback. The callback is kept between calls, so Select reports only
 * after some Show has passed a non-null one.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class PopLineSelectCtl : MonoBehaviour
{
    public Transform body;
    public Button[] btns;
    public Color32[] cls; //0: color active | 1: color deactive
    public Transform targetpos;
    Action<int, int[]> callback;

    // Start is called before the first frame update
    void Start()
    {
        gameObject.SetActive(false);
    }

    public void Show(int[] currentLinesSelected, Action<int, int[]> callback)
    {
        // A null callback keeps the one from an earlier Show rather than clearing it.
        if(callback != null) this.callback = callback;
        for (int i = 0; i < currentLinesSelected.Length; i++)
        {
            // Entries must be 0 or 1: 1 maps to cls[0] (active), 0 maps to cls[1] (deactive).
            btns[i].image.color = cls[1 - currentLinesSelected[i]];
        }

        transform.position = targetpos.position;
        gameObject.SetActive(true);
        body.localScale = 0.95f * Vector2.one;
        body.DOScale(Vector3.one, 0.125f).SetEase(Ease.OutBack);
    }

    public void Select(int type)
    {
        // Always 20 slots whatever btns.Length is; slots past the last button stay 0.
        int[] ints = new int[20];
        int resultCode = 0;
        switch (type)
        {
            case -1:
                //unselect all
                for (int i = 0; i < btns.Length; i++)
                {
                    btns[i].image.color = cls[1];//deactive
                    ints[i] = 0;
                }
                resultCode = 0;
                break;
            case -2:
                //select all
                for (int i = 0; i < btns.Length; i++)
                {
                    btns[i].image.color = cls[0];//active
                    ints[i] = 1;
                }
                resultCode = 20;
                break;
            case -4:
                //chan
                for (int i = 0; i < btns.Length; i++)
                {
                    // Activates odd indices 1, 3, 5 and so on, and clears the even ones.
                    if(i%2==1)
                    {
                        btns[i].image.color = cls[0];//active
                        ints[i] = 1;
                    }else
                    {
                        btns[i].image.color = cls[1];//deactive
                        ints[i] = 0;
                    }
                }
                resultCode = 10;
                break;
            case -3:
                //le
                for (int i = 0; i < btns.Length; i++)
                {
                    // Activates even indices 0, 2, 4 and so on, and clears the odd ones.
                    if (i % 2 == 0)
                    {
                        btns[i].image.color = cls[0];//active
                        ints[i] = 1;
                    }else
                    {
                        btns[i].image.color = cls[1];//deactive
                        ints[i] = 0;
                    }
                }
                resultCode = 10;
                break;
            default:
                // Any non-negative type is a single button index: its color flips, and resultCode
                // 999 with ints[0] = type tells the callback which button changed.
                btns[type].image.color = (btns[type].image.color == cls[1]) ? cls[0] : cls[1];
                resultCode = 999;
                ints[0] = type;
                break;
        }
        if (callback != null) callback(resultCode, ints);
    }
}
