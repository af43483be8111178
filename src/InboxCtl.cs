/*
 * Shows the player's inbox as rows built from a server message list, plus a larger view for one
 * message. Show clears old rows, subscribes to the socket's get and delete callbacks and asks for
 * messages. The reply reaches FillData, which clones the hidden template row per message and wires
 * its open and delete buttons. OnDisable drops both subscriptions, so callbacks arrive only while
 * the panel is active. messagesData keeps the last list, is edited in place as rows are read or
 * removed, and is handed to LobbyCtl.OnGetMessage so the lobby can refresh.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class InboxCtl : MonoBehaviour
{
    public Transform body;
    public GameObject ele;
    List<GameObject> spawnedObjs;
    public Transform fullInboxBody;
    public TextMeshProUGUI[] fullInboxTxts;

    JSONObject messagesData;

    void Start()
    {
        // Both the full-message view and this panel start hidden; Show and a row's open button
        // turn them on.
        fullInboxBody.transform.parent.gameObject.SetActive(false);
        gameObject.SetActive(false);
    }


    public void Show()
    {
        if (LobbyCtl.Instance == null) return;
        ele.SetActive(false);
        if (spawnedObjs == null) spawnedObjs = new List<GameObject>();

        for (int i = 0; i < spawnedObjs.Count; i++)
        {
            Destroy(spawnedObjs[i]);
        }

        spawnedObjs.Clear();

        WebSocketClient.Ws.OnGetMessagesDone += OnGetMessage;
        WebSocketClient.Ws.OnDeleteMessagesDone += OnDeleteMessagesDone;
        SocketRequest.GetMessages();


        transform.position = LobbyCtl.Instance.popUpTargetPos.position;
        gameObject.SetActive(true);

        // The panel grows from 95% to full size in 0.125 s with a slight overshoot.
        body.localScale = 0.95f * Vector2.one;
        body.DOScale(Vector3.one, 0.125f).SetEase(Ease.OutBack);
    }

    public void DeleteReadMessages()
    {
        var ids = new List<string>();
        // This relies on messagesData from the last FillData. Here and in FillData, status 1 means
        // the message has been read.
        for (int i = 0; i < messagesData["messages"].Count; i++)
        {
            if (messagesData["messages"][i]["status"].i == 1 )
            {
                ids.Add(messagesData["messages"][i]["id"].i.ToString());
            }
        }

        if (ids.Count > 0)
        {
            App.Trace("DEL " + ids.Count, DebugColor.yellow);
            SocketRequest.DeleteMessages(ids);
        }

        // The redraw shows unread rows only and works from the local list, without waiting for the
        // server's reply.
        FillData(messagesData, true);
    }

    private void OnDisable()
    {
        WebSocketClient.Ws.OnGetMessagesDone -= OnGetMessage;
        WebSocketClient.Ws.OnDeleteMessagesDone -= OnDeleteMessagesDone;
    }


    private void OnGetMessage(JSONObject data)
    {
        App.Trace("INBOX " + data.ToString(), DebugColor.y);
        FillData(data);
    }

    private void OnDeleteMessagesDone(WarpResponseResultCode status, JSONObject data)
    {
        // A reply that carries an isRead field gets no dialog; only a plain success shows one.
        if(status == WarpResponseResultCode.SUCCESS && !data.HasField("isRead"))
        LobbyCtl.Instance.dialogCtl.Show("Đã xóa tin nhắn...", "ĐỒNG Ý", null);
    }

    private void FillData(JSONObject data, bool showUnReadOnly = false)
    {
        // Only the unread-only redraw clears old rows here and reports to the lobby. The first
        // fill relies on Show having cleared them.
        if (showUnReadOnly)
        {
            for (int i = 0; i < spawnedObjs.Count; i++)
            {
                Destroy(spawnedObjs[i]);
            }

            spawnedObjs.Clear();
            LobbyCtl.Instance.OnGetMessage(data);
        }

        var d = data;
        messagesData = data;
        for (int i = 0; i < d["messages"].Count; i++)
        {

            if(showUnReadOnly && d["messages"][i]["status"].i == 1)
            {
                continue;
            }

            // The template stays inactive. Each clone is placed beside it under the same parent
            // and turned on at the end.
            var goj = (GameObject)Instantiate(ele, ele.transform.parent, false);
            var txts = goj.GetComponentsInChildren<TextMeshProUGUI>();

            // The text indices follow the order GetComponentsInChildren returns for the template:
            // sender, date, preview, then a marker that is hidden for read messages.
            txts[0].text = data["messages"][i]["senderName"].str.ToUpper();
            txts[1].text = App.FormatStringWihtSlash(data["messages"][i]["createdDate"].str);
            // Text over 50 characters is cut to 47 plus three dots, so a 60-character message
            // shows as 50 characters.
            txts[2].text = data["messages"][i]["content"].str.Length > 50 ? data["messages"][i]["content"].str.Substring(0, 47) + "..." : data["messages"][i]["content"].str;

            if (data["messages"][i]["status"].i == 1)
            {
                txts[3].gameObject.SetActive(false);
            }

            var btns = goj.GetComponentsInChildren<Button>();
            // ii is a per-iteration copy, so each button's closure keeps its own row index.
            var ii = i;
            var messContent = new string[] {d["messages"][i]["senderName"].str, App.FormatStringWihtSlash(d["messages"][i]["createdDate"].str), d["messages"][ii]["title"].str == "ĐÀO VÀNG" ? "ĐÀO VÀNG" : d["messages"][ii]["title"].str, App.FormatStringWihtSlash(d["messages"][i]["content"].str)};

            // Opening fills the full view and marks the row read both in the UI and in
            // messagesData. It then tells the lobby and sends the id negated through
            // DeleteMessages, so id 42 goes as "-42".
            btns[0].onClick.AddListener(() =>
            {
                fullInboxTxts[0].text = messContent[0];
                fullInboxTxts[1].text = messContent[1];
                fullInboxTxts[2].text = "<size=30><b>" + messContent[2] + "</b></size>\n" + messContent[3];

                fullInboxBody.transform.parent.position = LobbyCtl.Instance.popUpTargetPos.position;
                fullInboxBody.transform.parent.gameObject.SetActive(true);

                fullInboxBody.localScale = 0.95f * Vector2.one;
                fullInboxBody.DOScale(Vector3.one, 0.125f).SetEase(Ease.OutBack);

                txts[0].fontStyle = FontStyles.Normal;
                txts[1].fontStyle = FontStyles.Normal;
                txts[2].fontStyle = FontStyles.Normal;
                txts[3].gameObject.SetActive(false);
                this.messagesData["messages"][ii]["status"].i = 1;
                LobbyCtl.Instance.OnGetMessage(messagesData);

                var ids = new List<string>();
                ids.Add((data["messages"][ii]["id"].i * -1).ToString());
                SocketRequest.DeleteMessages(ids);
            });

            btns[1].onClick.AddListener(() =>
            {
                // The row is only hidden. Its message stays in messagesData, counted as read, so the
                // unread-only redraw and the lobby's unread count leave it out.
                goj.SetActive(false);
                this.messagesData["messages"][ii]["status"].i = 1;
                LobbyCtl.Instance.OnGetMessage(messagesData);
                var ids = new List<string>();
                ids.Add(data["messages"][ii]["id"].i.ToString());
                SocketRequest.DeleteMessages(ids);
            });

            spawnedObjs.Add(goj);
            goj.SetActive(true);

        }
    }

}
