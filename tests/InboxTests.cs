/*
 * Drives the lobby's inbox with player commands against the GameServer that Game starts, and
 * compares the drawn rows and the full view with the server's own message list for player1234.
 * Open logs in, clicks the inbox button and waits until the number of active row clones equals
 * that list, so each test starts with every row drawn. The list it returns is the server's live
 * one, so later Until calls can watch the server mark or remove entries. The tests expect three
 * messages there: rows 0 and 1 unread, row 2 read, and the first with content longer than 50
 * characters.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

/// <summary>The inbox: list, open, delete one, delete the read ones.</summary>
public class InboxTests
{
    const string Body = "Lobby/Canvas/Inbox/Body/";
    /// <summary>
    /// A suffix such as "[1]" on this path picks the sibling at that index among children of the
    /// same name, so Row + "[2]" is the third row.
    /// </summary>
    const string Row = Body + "Rows/Row(Clone)";
    const string Full = "Lobby/Canvas/Inbox/Full/Body/";

    /// <summary>Logs in, opens the inbox and waits for its rows; gives the server's messages of the player.</summary>
    static List<GameServer.Message> Open(Game game)
    {
        game.Until(() => game.Lobby.me != null);
        game.Do("click Lobby/Canvas/Lobby/BtnInbox");
        var sent = game.Server.Inbox(game.Server.FindUser("player1234"));
        game.Until(() => Rows() == sent.Count);
        return sent;
    }

    /// <summary>
    /// Counts only children named Row(Clone) that are active, so a row that is hidden but still in
    /// the hierarchy, like a deleted one, is not counted.
    /// </summary>
    static int Rows()
    {
        var rows = Commands.Find(Body + "Rows").transform;
        return Enumerable.Range(0, rows.childCount).Select(rows.GetChild).Count(row => row.name == "Row(Clone)" && row.gameObject.activeSelf);
    }

    [Fact]
    public void OpeningTheInboxListsTheMessagesAndTellsTheLobbyTheUnreadCount()
    {
        using var game = new Game();
        var sent = Open(game);
        Assert.Equal(3, sent.Count);
        Assert.Equal(sent[0].senderName.ToUpper(), game.Text(Row + "[0]/TxtSender"));
        Assert.Equal(sent[0].createdDate, game.Text(Row + "[0]/TxtDate"));
        Assert.True(sent[0].content.Length > 50);
        // Long content is cut to its first 47 characters plus "...", which is 50 characters in
        // all.
        Assert.Equal(sent[0].content.Substring(0, 47) + "...", game.Text(Row + "[0]/TxtContent"));
        Assert.Equal(sent[2].content, game.Text(Row + "[2]/TxtContent"));
        Assert.True(game.Shown(Row + "[0]/TxtNew"));
        Assert.False(game.Shown(Row + "[2]/TxtNew"));
        // Rows 0 and 1 carry the new tag and row 2 does not, so the lobby shows 2.
        Assert.Equal("2", game.Text("Lobby/Canvas/Lobby/TxtUnread"));
    }

    [Fact]
    public void OpeningAMessageShowsItMarksItReadAndLowersTheUnreadCountWithoutADialog()
    {
        using var game = new Game();
        var sent = Open(game);
        game.Do($"click {Row}[0]");
        Assert.Equal(sent[0].senderName, game.Text(Full + "TxtSender"));
        Assert.Equal(sent[0].createdDate, game.Text(Full + "TxtDate"));
        // The full view puts the title in size 30 bold, then a line break, then the content.
        Assert.Equal("<size=30><b>" + sent[0].title + "</b></size>\n" + sent[0].content, game.Text(Full + "TxtContent"));
        Assert.False(game.Shown(Row + "[0]/TxtNew"));
        Assert.Equal("1", game.Text("Lobby/Canvas/Lobby/TxtUnread"));
        // The row and the count change at once on the click, but the server's status turns 1 only
        // when the open request reaches it, so the test waits for it.
        game.Until(() => sent[0].status == 1);
        Assert.Equal(3, sent.Count);

        // the reopened list comes after the reply to the open, which brought no dialog
        game.Do($"click {Full}BtnClose", $"click {Body}BtnClose", "click Lobby/Canvas/Lobby/BtnInbox");
        game.Until(() => Rows() == 3);
        Assert.False(game.Shown(Row + "[0]/TxtNew"));
        Assert.Null(game.Dialog);
    }

    [Fact]
    public void DeletingAnUnreadOneHidesItsRowForGoodLowersTheUnreadCountAndConfirms()
    {
        using var game = new Game();
        var sent = Open(game);
        int id = sent[1].id;
        game.Do($"click {Row}[1]/BtnDelete");
        // The row hides at once; the server's removal and the confirming dialog come later.
        Assert.False(game.Shown(Row + "[1]"));
        game.Until(() => game.Dialog == "Đã xóa tin nhắn...");
        Assert.DoesNotContain(sent, m => m.id == id);
        Assert.Equal(2, sent.Count);
        Assert.Equal("1", game.Text("Lobby/Canvas/Lobby/TxtUnread"));
        // Rows left are 0 (unread) and 2 (read), so deleting the read ones leaves a single row.
        game.Do("click Lobby/Canvas/Dialog/Body/BtnYes", $"click {Body}BtnDeleteRead");
        Assert.Equal(1, Rows());
    }

    [Fact]
    public void DeletingTheReadOnesAfterOneWasDeletedSendsOneRequestKeepsTheUnreadAndSendsNothingWhenNoneIsRead()
    {
        using var game = new Game();
        var sent = Open(game);
        var unread = sent[1];
        // Opening row 0 marks it read, and row 2 is deleted, so row 0 is the only read row left
        // and row 1 stays unread.
        game.Do($"click {Row}[0]", $"click {Full}BtnClose", $"click {Row}[2]/BtnDelete");
        game.Until(() => sent.Count == 2);
        game.Do("click Lobby/Canvas/Dialog/Body/BtnYes");
        string log = Harness.Log(() => game.Do($"click {Body}BtnDeleteRead"));
        // A request of type 50 appears exactly once in the log for the whole delete.
        Assert.Single(Regex.Matches(log, @"requestType: 50\|"));
        Assert.Equal(1, Rows());
        Assert.Equal(unread.content, game.Text(Row + "/TxtContent"));
        game.Until(() => sent.Count == 1 && game.Dialog != null);
        // The server's surviving entry is the very object that was row 1, so the unread message
        // was not touched.
        Assert.Same(unread, sent[0]);

        game.Do($"click {Body}BtnClose", "click Lobby/Canvas/Lobby/BtnInbox");
        game.Until(() => Rows() == 1);
        // With only an unread row listed, the click must send no type 50 request at all.
        log = Harness.Log(() => game.Do($"click {Body}BtnDeleteRead"));
        Assert.DoesNotContain("requestType: 50", log);
        Assert.Equal(1, Rows());
    }
}
