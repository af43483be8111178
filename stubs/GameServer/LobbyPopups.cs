// The game server's stand-in (part lobby pop-ups): the players' feedback, and the jackpot notice to everyone.
using System.Collections.Generic;

public sealed partial class GameServer
{
    public static partial class WarpRequestTypeCode
    {
        public const int FEEDBACK = 72;
    }

    public static partial class WarpNotifyTypeCode
    {
        public const int NOTIFY_ALL = 73;
    }

    /// <summary>The feedback received: who sent it and the text, oldest first.</summary>
    public readonly List<(string user, string content)> Feedback = new List<(string, string)>();

    void RegisterLobbyPopups()
    {
        On(WarpRequestTypeCode.FEEDBACK, (session, request) =>
        {
            Feedback.Add((session.User.Name, Str(request, "content")));
            return Reply.Ok();
        });
    }

    /// <summary>Tells every logged-in player that winner hit the jackpot of gameName (NOTIFY_ALL); a game's jackpot calls it.</summary>
    public void NotifyJackpot(User winner, string gameName, long jackpot)
    {
        NotifyAll(WarpNotifyTypeCode.NOTIFY_ALL, new Dictionary<string, object> { ["userName"] = winner.Name, ["gameName"] = gameName, ["jackpot"] = jackpot });
    }
}
