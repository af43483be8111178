/*
 * Runs a chat panel. Local sends and incoming world-chat messages both clone the template text
 * with a yellow name prefix, add it to spawnedEle and scroll to the bottom. The panel subscribes
 * to the socket's OnWorldChat while enabled and unsubscribes when disabled. Clear destroys every
 * clone it created.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using TMPro;
using System.Collections;
public class ChatCtl : MonoBehaviour {
    public TextMeshProUGUI ele;
    public TMP_InputField ipf;
    public ScrollRect scr;
    System.Collections.Generic.List<GameObject> spawnedEle = new System.Collections.Generic.List<GameObject> ();

    void Start () {
        gameObject.SetActive (false);
        ele.gameObject.SetActive (false);
    }

    public void ShowChat () {
        // Toggles visibility, so the same button opens and closes the panel.
        gameObject.SetActive (!gameObject.activeSelf);
    }

    public void SendChat () {
        // Empty input is ignored. Trailing whitespace is trimmed only after this check, so spaces
        // alone still post a line.
        if (ipf.text.Length == 0) {
            return;
        }
        string name = "<color=yellow>" + LobbyCtl.Instance.me.userName + ": </color>";
        var goj = Instantiate (ele, ele.transform.parent, false);
        goj.text = name + ipf.text.TrimEnd ();
        goj.gameObject.SetActive (true);
        ipf.text = string.Empty;
        spawnedEle.Add (goj.gameObject);
        ScrollToBottom ();
    }

    public void Clear () {
        for (int i = 0; i < spawnedEle.Count; i++) {
            Destroy (spawnedEle[i]);
        }
        spawnedEle.Clear ();
    }

    void ScrollToBottom () {
        // Killing by id leaves at most one scroll tween running when messages arrive quickly.
        DOTween.Kill ("scrollChat");
        // A normalized position of 0 is the bottom of the scroll view, reached over one second.
        scr.DOVerticalNormalizedPos (0, 1).SetEase (Ease.Linear).SetId ("scrollChat");
    }

    void OnEnable () {
        // Subscribes only if the socket client exists.
        if (WebSocketClient.Ws != null) WebSocketClient.Ws.OnWorldChat += OnWorldChat;
    }

    void OnDisable () {
        WebSocketClient.Ws.OnWorldChat -= OnWorldChat;
    }

    void OnWorldChat (JSONObject data) {
        App.Trace ("CHAT " + data, DebugColor.y);
        StartCoroutine (_OnWorldChat (data));
    }

    IEnumerator _OnWorldChat (JSONObject data) {
        // Each incoming message waits a random 0 to 1 second before it appears.
        yield return new WaitForSeconds (Random.Range (0f, 1f));
        string name = "<color=yellow> " + data["user"]["displayName"].str + ": </color>";
        var goj = Instantiate (ele, ele.transform.parent, false);
        goj.text = name + data["message"].str;
        goj.gameObject.SetActive (true);
        spawnedEle.Add (goj.gameObject);
        ScrollToBottom ();
    }
}
