// The game server's stand-in (part inbox): each user's messages, their list, marking one read and deleting.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

public sealed partial class GameServer
{
    public static partial class WarpRequestTypeCode
    {
        public const int GET_MESSAGES = 44, DELETE_MESSAGES = 50;
    }

    /// <summary>An inbox message as the client reads it; status 0 unread, 1 read.</summary>
    public sealed class Message
    {
        public int id, status;
        public string senderName, title, content, createdDate;
    }

    readonly Dictionary<User, List<Message>> inboxes = new Dictionary<User, List<Message>>();
    int lastMessageId;

    void RegisterInbox()
    {
        On(WarpRequestTypeCode.GET_MESSAGES, (session, request) => Reply.Ok(new Dictionary<string, object> { ["messages"] = Inbox(session.User) }));
        On(WarpRequestTypeCode.DELETE_MESSAGES, DeleteMessages);
    }

    /// <summary>The user's messages, newest first; the first look seeds a few for that user.</summary>
    public List<Message> Inbox(User user)
    {
        lock (Gate)
        {
            if (inboxes.TryGetValue(user, out var inbox)) return inbox;
            var now = DateTime.Now;
            return inboxes[user] = new List<Message>
            {
                NewMessage("admin", "Chào mừng", "Chào mừng " + user.DisplayName + " đến với trò chơi! Mỗi ngày hãy ghé nhận vàng miễn phí.", now, 0),
                NewMessage("hỗ trợ", "Bảo mật", "Đừng cho ai biết mật khẩu của bạn.", now.AddHours(-5), 0),
                NewMessage("admin", "Tài khoản", "Tài khoản " + user.Name + " có ID " + user.Id + ".", now.AddDays(-1), 1),
            };
        }
    }

    Message NewMessage(string sender, string title, string content, DateTime date, int status)
    {
        return new Message { id = ++lastMessageId, senderName = sender, title = title, content = content, createdDate = date.ToString("dd/MM/yyyy HH:mm"), status = status };
    }

    /// <summary>A negative id marks that message read (the reply then carries isRead), a positive one deletes it; an id no longer in the user's inbox passes.</summary>
    Reply DeleteMessages(Session session, JsonObject request)
    {
        var inbox = Inbox(session.User);
        var ids = (request["ids"] as JsonArray ?? new JsonArray()).Select(id => (int)id).ToList();
        if (ids.Count == 0) return Reply.Fail();
        foreach (var message in inbox.Where(m => ids.Contains(-m.id))) message.status = 1;
        inbox.RemoveAll(m => ids.Contains(m.id));
        return Reply.Ok(ids.All(id => id < 0) ? new Dictionary<string, object> { ["isRead"] = true } : null);
    }
}
