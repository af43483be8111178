/*
 * Provides a simple dropdown. Add clones a template option, and clicking a clone closes the popup
 * and stores its label in Value. Value is "none" until an option is picked and is reset each time
 * the component is enabled.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
public class DropDownCustom : MonoBehaviour {
    public TextMeshProUGUI txt;
    public GameObject pop;
    public GameObject element;

    public string Value { get; set; }

    void Start () {
        pop.SetActive (false);
        Value = "none";
    }

    void OnEnable () {
        // Re-enabling clears the previous choice and shows the Vietnamese prompt again.
        Value = "none";
        txt.text = "Chọn mệnh giá";
    }

    void Change (string t) {
        pop.SetActive (false);
        txt.text = t;
        Value = t;

    }

    public void Add (string ele) {
        var goj = Instantiate (element, element.transform.parent, false);
        goj.GetComponentInChildren<TextMeshProUGUI> ().text = ele;
        // Each option's listener captures its own label string.
        goj.GetComponent<Button> ().onClick.AddListener (() => {
            Change (ele);
        });
        goj.SetActive (true);
    }
}
