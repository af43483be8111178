// The game server's stand-in (part gold rush): hidden stakes, digs and their settlement, deletes and the history, on HASH_GAME.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.Json.Nodes;

public sealed partial class GameServer
{
    public static partial class WarpRequestTypeCode
    {
        public const int HASH_GAME = 111;
    }

    /// <summary>A hidden stake: up to five of the spots 1–10; Digger is set once someone digs it.</summary>
    sealed class Stash
    {
        public int Id;
        public User Owner, Digger;
        public int Bet;
        public int[] Spots;
        public DateTime Time = DateTime.Now;
        public string Result = "Đang giấu";
    }

    /// <summary>A dig in progress: the stash, the digs left, the finds and the spots dug.</summary>
    sealed class Dig
    {
        public Stash Stash;
        public int Left = 5, Found;
        public readonly HashSet<int> Picked = new HashSet<int>();
    }

    const int SUBSCRIBE = 1, FIND = 11, RUSH_ONE = 12, HIDE = 13, DELETE = 14, USER_QUIT = 15, HISTORY = 23;
    readonly List<Stash> stashes = new List<Stash>();
    readonly Dictionary<User, Dig> digs = new Dictionary<User, Dig>();
    readonly Dictionary<User, List<Dictionary<string, object>>> rushHistory = new Dictionary<User, List<Dictionary<string, object>>>();
    int rushIds;

    void RegisterGoldRush()
    {
        On(WarpRequestTypeCode.HASH_GAME, (session, request) =>
        {
            User user = session.User;
            int type = (int)request["type"];
            switch (type)
            {
                case SUBSCRIBE:
                case USER_QUIT:
                    return Rush(type);
                case FIND:
                    return Find(user, (int)request["bet"]);
                case RUSH_ONE:
                    return DigOne(user, (int)request["chesId"]);
                case HIDE:
                    return Hide(user, (int)request["bet"], request["chesIds"].AsArray().Select(n => (int)n).ToArray());
                case DELETE:
                    return DeleteStash(user, (int)request["matchId"]);
                case HISTORY:
                    return Rush(type, "history", rushHistory.GetValueOrDefault(user)?.AsEnumerable().Reverse().ToArray() ?? new object[0]);
            }
            return Reply.Fail();
        });
    }

    /// <summary>A reply of that type, with one more key and the user's gold when given.</summary>
    static Reply Rush(int type, string key = null, object value = null, long? gold = null)
    {
        var data = new Dictionary<string, object> { ["type"] = type };
        if (key != null) data[key] = value;
        if (gold != null) data["curent_user_gold"] = gold;
        return Reply.Ok(data);
    }

    static Reply NotEnoughGold(int type) => new Reply(WarpResponseResultCode.ERR_REQUEST_NOT_ALLOW, new Dictionary<string, object> { ["type"] = type });

    /// <summary>
    /// A negative bet lists the user's hidden stakes; a stake digs the oldest free stash of another
    /// user at that stake and takes the stake (an empty result when there is none).
    /// </summary>
    Reply Find(User user, int bet)
    {
        if (bet < 0)
            return Rush(FIND, "hide_list", stashes.Where(s => s.Owner == user).Select(s => new Dictionary<string, object>
            {
                ["id"] = s.Id, ["dateTime"] = s.Time.ToString("dd/MM/yyyy HH:mm:ss", CultureInfo.InvariantCulture), ["bet"] = s.Bet, ["result"] = s.Result,
            }).ToArray());
        if (user.Gold < bet) return NotEnoughGold(FIND);
        Stash stash = stashes.FirstOrDefault(s => s.Bet == bet && s.Owner != user && s.Digger == null);
        if (stash == null) return Rush(FIND, "result", new object[0], user.Gold);
        user.Gold -= bet;
        stash.Digger = user;
        digs[user] = new Dig { Stash = stash };
        Reply reply = Rush(FIND, "result", new[] { stash.Id }, user.Gold);
        reply.Data["owner"] = stash.Owner.DisplayName;
        return reply;
    }

    /// <summary>Digs spot 1–10 of the user's dig; -1 (time out) ends it, the digs left missing.</summary>
    Reply DigOne(User user, int spot)
    {
        if (!digs.TryGetValue(user, out Dig dig) || spot != -1 && (spot < 1 || spot > 10 || !dig.Picked.Add(spot))) return Reply.Fail();
        bool found = dig.Stash.Spots.Contains(spot);
        if (found) dig.Found++;
        dig.Left = spot == -1 ? 0 : dig.Left - 1;
        if (dig.Left == 0) Settle(user, dig);
        Reply reply = Rush(RUSH_ONE, "chesId", spot, user.Gold);
        reply.Data["rushOneIsTrue"] = found;
        reply.Data["remain_rush"] = dig.Left;
        return reply;
    }

    /// <summary>
    /// Each find wins the digger 20 % of the stake from the hider, each miss loses it to the hider;
    /// the winner pays 5 % of the gain. Both get their stake back with the change.
    /// </summary>
    void Settle(User digger, Dig dig)
    {
        digs.Remove(digger);
        Stash stash = dig.Stash;
        int change = (2 * dig.Found - 5) * stash.Bet / 5;
        int diggerGain = change > 0 ? change * 95 / 100 : change, hiderGain = change < 0 ? -change * 95 / 100 : -change;
        digger.Gold += stash.Bet + diggerGain;
        stash.Result = "Bị đào " + dig.Found + "/5";
        AddRushHistory(digger, 0, stash.Bet, stash.Owner.DisplayName, diggerGain);
        AddRushHistory(stash.Owner, 2, stash.Bet, digger.DisplayName, hiderGain);
        AddGold(stash.Owner, stash.Bet + hiderGain);
    }

    Reply Hide(User user, int bet, int[] spots)
    {
        if (bet <= 0 || spots.Length > 5 || spots.Any(s => s < 1 || s > 10) || spots.Distinct().Count() < spots.Length) return Reply.Fail();
        if (user.Gold < bet) return NotEnoughGold(HIDE);
        user.Gold -= bet;
        stashes.Add(new Stash { Id = ++rushIds, Owner = user, Bet = bet, Spots = spots });
        AddRushHistory(user, 1, bet, "", -bet);
        return Rush(HIDE, gold: user.Gold);
    }

    /// <summary>Gives back a stake of the user's that nobody has dug; des tells whether it did.</summary>
    Reply DeleteStash(User user, int id)
    {
        Stash stash = stashes.FirstOrDefault(s => s.Id == id && s.Owner == user && s.Digger == null);
        if (stash != null)
        {
            stashes.Remove(stash);
            user.Gold += stash.Bet;
            AddRushHistory(user, 3, stash.Bet, "", stash.Bet);
        }
        Reply reply = Rush(DELETE, "des", stash != null ? "SUCCESS" : "NOT_FOUND");
        reply.Data["chips"] = user.Gold;
        return reply;
    }

    /// <summary>code: 0 dig, 1 hide, 2 dug by enemy, 3 delete; gold is the user's change.</summary>
    void AddRushHistory(User user, int code, int bet, string enemy, long gold)
    {
        if (!rushHistory.TryGetValue(user, out var rows)) rushHistory[user] = rows = new List<Dictionary<string, object>>();
        rows.Add(new Dictionary<string, object>
        {
            ["id"] = ++rushIds, ["time"] = Now(), ["code"] = code, ["bet"] = bet, ["enemy"] = enemy, ["gold"] = gold,
        });
    }
}
