/*
 * Drives one tab button. It starts hidden and registers itself with its TabGroupCtl under its
 * upper-cased GameObject name. When clicked, it asks the group to switch to it, and it shows or
 * hides its background and optional content panel when the group calls SetOn.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
public class TabEleCtl : MonoBehaviour
{
    public GameObject bg;
    public TextMeshProUGUI contentText;
    public GameObject content;
    public TabGroupCtl tabGroupCtl;
    private bool currentStatus;

    void Awake() {
        bg.SetActive(false);
        if (content != null) {
            content.SetActive(false);
        }
        tabGroupCtl.AddEle(this, gameObject.name.ToUpper());
    }

    public void SetOnClick() {
        // Clicking the tab that is already on does nothing.
        if (currentStatus) return;
        tabGroupCtl.ChangeTab(gameObject.name.ToUpper());
    }

    public void SetOn(bool isOn) {
        currentStatus = isOn;
        if (isOn) {
            bg.SetActive(true);
            if (content != null) {
                content.SetActive(true);
            }
        }else {
            bg.SetActive(false);
            if (content != null) {
                content.SetActive(false);
            }
        }
    }
}
