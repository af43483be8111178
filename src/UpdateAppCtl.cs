/*
 * Popup that starts hidden and, when Show is called, moves to the lobby's popup position and
 * displays the update message from the game config; DownLoad opens the configured link.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class UpdateAppCtl : MonoBehaviour {
    public TextMeshProUGUI text;

    void Start() {
        gameObject.SetActive(false);
    }

    public void Show() {
        transform.position = LobbyCtl.Instance.popUpTargetPos.position;
        text.text = LobbyCtl.Instance.GameConfig["custom_need_update_to_play"]["message"].str;
        gameObject.SetActive(true);
    }

    public void DownLoad() {
        Application.OpenURL(LobbyCtl.Instance.GameConfig["custom_need_update_to_play"]["link"].str);
    }
}
