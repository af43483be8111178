/*
 * Switches an icon with a label between two looks: index 0 of the sprite and color arrays with
 * 40-point text when active, and index 1 with 30-point text otherwise.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using TMPro;

public class LineIcon : MonoBehaviour
{
    public Image img;
    public TextMeshProUGUI txt;
    public Sprite[] sprts;
    public Color[] cls;
    
    public void SetActive(bool isActive)
    {
        if (isActive)
        {
            img.sprite = sprts[0];
            txt.fontSize = 40;
            txt.color = cls[0];
        }
        else
        {
            img.sprite = sprts[1];
            txt.fontSize = 30;
            txt.color = cls[1];
        }
    }
}
