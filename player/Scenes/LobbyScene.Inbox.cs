using UnityEngine;

public static partial class LobbyScene
{
    /// <summary>
    /// The inbox, opened from the lobby bar: a row per message (the row opens it; texts sender,
    /// date, content, unread mark; then its delete button) and the full-message view.
    /// </summary>
    static partial void AddInbox(Transform canvas, Transform bar, LobbyCtl lobby)
    {
        var inbox = Popup<InboxCtl>("Inbox", canvas, out var body);
        inbox.body = body;
        Build.Button("BtnInbox", bar, inbox, nameof(InboxCtl.Show));
        Close(body, inbox.gameObject);
        Build.Button("BtnDeleteRead", body, inbox, nameof(InboxCtl.DeleteReadMessages));
        var row = Build.Button("Row", Build.Go("Rows", body).transform).transform;
        Build.Text("TxtSender", row);
        Build.Text("TxtDate", row);
        Build.Text("TxtContent", row);
        Build.Text("TxtNew", row, "Mới");
        Build.Button("BtnDelete", row);
        inbox.ele = row.gameObject;

        var full = Build.Go("Full", inbox.transform).transform;
        inbox.fullInboxBody = Build.Go("Body", full).transform;
        inbox.fullInboxTxts = new[] { Build.Text("TxtSender", inbox.fullInboxBody), Build.Text("TxtDate", inbox.fullInboxBody), Build.Text("TxtContent", inbox.fullInboxBody) };
        Close(inbox.fullInboxBody, full.gameObject);
    }
}
