/*
 * Logs a notice at startup when the screen's width-to-height ratio is under 16:9, for example 1.6
 * on 1280×800.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using DG.Tweening.Plugins.Options;

public class LoginCtl : MonoBehaviour
{    
    void Start()
    {
        float realHeight = 1.0f * Screen.width / Screen.height;
        if (realHeight < 1.7777)
        {
            App.Trace("Tỉ lệ màn hình < 16 : 9", DebugColor.normal);
        }
    }

    private void Update() {
          
    }
}
