/*
 * Fills one card-denomination item: the cost and value labels, an icon chosen by code and an
 * optional click callback. Cost, Value and Code must be set before FillData is called.
 */
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class TelcoCtl : MonoBehaviour
{
    public TextMeshProUGUI costText;
    public TextMeshProUGUI valueText;
    public Image img;
    public Button btn;
    public Sprite[] sprts;

    public string Name{ get; set;}
    public string Code { get; set; }
    public long Value { get; set; }
    public long Cost { get; set; }

    public void FillData(UnityAction callback) {
        costText.text = App.FormatMoney(Cost) + " GOLD";
        valueText.text = App.FormatMoney(Value) + " VNĐ";
        for (int a = 0; a < sprts.Length; a++) {
            // This is a case-insensitive substring match, and the first sprite whose name contains
            // Code wins; for example, Code "vt" matches a sprite named "icon_VT". If no sprite
            // matches, the image keeps its current sprite.
            if (sprts[a].name.ToUpper().Contains(Code.ToUpper())) {
                img.sprite = sprts[a];
                break;
            }
        }
        if (callback != null) {
            btn.onClick.AddListener(callback);
        }
    }
}
