// The game server's stand-in (part slot): the three slot rooms and their jackpot funds, joining and leaving, spins, the bonus round's picks, the histories, the jackpot notices and the game's data file.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

public sealed partial class GameServer
{
    public static partial class WarpRequestTypeCode
    {
        public const int JOIN_ROOM = 22, LEAVE_ROOM = 25, GET_ROOMS = 27, UPDATE_PEERS = 28;
    }

    public static partial class WarpNotifyTypeCode
    {
        public const int ACTIONS_IN_LOBBY = 14;
    }

    /// <summary>Set by a test: the next spin's 15 cells ("icon 1"…"icon 7", row-major, 5 wide) instead of a random draw.</summary>
    public string[] NextSlotGrid;

    // The slot request types (GameRequestTypesCode_SLOT).
    const int SlotSpin = 21, SlotGlory = 22, SlotHistory = 23;
    static readonly int[] slotBets = { 100, 1000, 10000 };
    // The client's line table (GameOneClt.lsToCompare): per line, the row (0 = top) of each column's cell.
    static readonly string[] slotLines = "00000 11111 22222 11011 11211 00100 22122 02020 20202 10201 21012 01210 12101 10121 21112 10001 01110 12221 22100 00122".Split(' ');
    // What a line pays, times the bet, for three of icon n at index n - 1; four pay 5 times that, five 20 times.
    static readonly int[] slotPays = { 5, 4, 4, 4, 3, 2, 2 };

    readonly long[] slotFunds = slotBets.Select(bet => bet * 5000L).ToArray();
    readonly Dictionary<User, SlotPlayer> slotPlayers = new Dictionary<User, SlotPlayer>();
    readonly List<Dictionary<string, object>> slotGlory = new List<Dictionary<string, object>>();
    int slotRounds;

    /// <summary>A player's room (-1: none), free spins per room, the bonus picks left and what they brought, the rounds played.</summary>
    sealed class SlotPlayer
    {
        public int Room = -1, Picks;
        public long Rushed;
        public readonly int[] FreeSpins = new int[3];
        public readonly List<Dictionary<string, object>> History = new List<Dictionary<string, object>>();
    }

    void RegisterSlot()
    {
        var data = new byte[1 << 18];
        random.NextBytes(data);
        files["dlc/"] = name => name == "game1.dlc" ? data : null;
        On(WarpRequestTypeCode.GET_ROOMS, (session, request) => Reply.Ok(new() { ["rooms"] = slotFunds.Select(funds => new Dictionary<string, object> { ["funds"] = funds }).ToArray() }));
        On(WarpRequestTypeCode.JOIN_ROOM, JoinSlotRoom);
        On(WarpRequestTypeCode.LEAVE_ROOM, (session, request) =>
        {
            SlotPlayerOf(session.User).Room = -1;
            return Reply.Ok();
        });
        On(WarpRequestTypeCode.UPDATE_PEERS, Slot);
    }

    SlotPlayer SlotPlayerOf(User user)
    {
        if (!slotPlayers.TryGetValue(user, out var player)) slotPlayers[user] = player = new SlotPlayer();
        return player;
    }

    Reply JoinSlotRoom(Session session, JsonObject request)
    {
        int room = Array.IndexOf(slotBets, (int?)request["bet"] ?? 0);
        if ((int?)request["gameId"] != 1 || room < 0) return Reply.Fail();
        var player = SlotPlayerOf(session.User);
        player.Room = room;
        return Reply.Ok(new() { ["freeSpin"] = player.FreeSpins[room], ["room"] = new Dictionary<string, object> { ["funds"] = slotFunds[room] } });
    }

    Reply Slot(Session session, JsonObject request)
    {
        var player = SlotPlayerOf(session.User);
        int type = (int?)request["type"] ?? 0;
        if (type == SlotGlory || type == SlotHistory)
            return Reply.Ok(new() { ["type"] = type, ["slotHistory"] = (type == SlotGlory ? slotGlory : player.History).Take(20).ToArray() });
        if (type != SlotSpin || player.Room < 0) return Reply.Fail();
        var lines = (request["lines"] as JsonArray ?? new JsonArray()).Select(line => (int)line).ToList();
        return (int?)request["spin_type"] == 2 ? Rush(session.User, player, lines.FirstOrDefault() < 0) : Spin(session.User, player, lines.Where(line => line >= 1 && line <= 20).Distinct().ToList());
    }

    /// <summary>
    /// Takes the stake (bet × lines; a free spin costs none), grows the room's funds by a tenth of
    /// it and draws the grid. A line pays when its first three or more cells show one icon; five
    /// "icon 1" win the funds too (JACKPOT). Four "icon 7" anywhere start the bonus round, five
    /// "icon 6" give that many free spins; a win of 10 stakes is a BIGWIN.
    /// </summary>
    Reply Spin(User user, SlotPlayer player, List<int> lines)
    {
        int room = player.Room, bet = slotBets[room];
        bool free = player.FreeSpins[room] > 0;
        long stake = (long)bet * lines.Count;
        if (lines.Count == 0) return Reply.Fail();
        if (!free && stake > user.Gold) return new Reply(WarpResponseResultCode.ERR_REQUEST_NOT_ALLOW, new() { ["type"] = SlotSpin });
        if (free) player.FreeSpins[room]--;
        else AddGold(user, -stake);
        slotFunds[room] += stake / 10;

        string[] grid = NextSlotGrid ?? Enumerable.Range(0, 15).Select(cell => "icon " + random.Next(1, 8)).ToArray();
        NextSlotGrid = null;
        long win = 0;
        string prize = null;
        var pays = new List<Dictionary<string, object>>();
        foreach (int line in lines)
        {
            string[] cells = slotLines[line - 1].Select((row, column) => grid[(row - '0') * 5 + column]).ToArray();
            int count = 1;
            while (count < 5 && cells[count] == cells[0]) count++;
            if (count < 3) continue;
            win += (long)bet * slotPays[cells[0][5] - '1'] * (count == 3 ? 1 : count == 4 ? 5 : 20);
            if (count == 5 && cells[0] == "icon 1") prize = "JACKPOT";
            pays.Add(new Dictionary<string, object> { ["line_num"] = line, ["icon"] = count + " " + cells[0] });
        }
        if (prize != null)
        {
            NotifyJackpot(user, "Slot", slotFunds[room]);
            win += slotFunds[room];
            slotFunds[room] = bet * 5000L;
        }
        int sevens = grid.Count(cell => cell == "icon 7"), sixes = grid.Count(cell => cell == "icon 6");
        if (sixes >= 5) player.FreeSpins[room] += sixes;
        if (prize == null && sevens >= 4)
        {
            prize = "BONUS";
            player.Picks = sevens;
            player.Rushed = 0;
        }
        if (prize == null && win >= 10 * stake) prize = "BIGWIN";
        user.Gold += win;

        var reply = new Dictionary<string, object>
        {
            ["type"] = SlotSpin, ["result_full"] = grid, ["pay_lines"] = pays, ["win_chips"] = win, ["chips"] = user.Gold,
            ["jackpot"] = slotFunds[room], ["free_spins"] = player.FreeSpins[room],
        };
        if (free) reply["desc"] = "current_is_free_spin";
        if (prize != null) reply["spec_prize"] = prize;
        if (prize == "BONUS") reply["bonus_num"] = sevens;
        if (prize == "JACKPOT" || prize == "BIGWIN")
            slotGlory.Insert(0, new Dictionary<string, object> { ["time"] = Now(), ["displayName"] = user.DisplayName, ["bet"] = bet, ["win"] = win, ["desc"] = prize == "JACKPOT" ? "Nổ hũ" : "Thắng lớn" });
        AddSlotRound(player, free ? "FREE" : prize ?? "", 0, win);
        foreach (var other in slotPlayers.Where(p => p.Value.Room == room && p.Key != user).Select(p => p.Key).ToList())
            Notify(other, WarpNotifyTypeCode.ACTIONS_IN_LOBBY, new Dictionary<string, object> { ["jackpot"] = slotFunds[room] });
        return Reply.Ok(reply);
    }

    /// <summary>Opens a chest of the bonus round (all that are left when its time ran out) and pays it.</summary>
    Reply Rush(User user, SlotPlayer player, bool timeOut)
    {
        if (player.Picks == 0) return Reply.Fail();
        long rushed = 0;
        do
        {
            rushed += (long)slotBets[player.Room] * random.Next(5, 51);
            player.Picks--;
        } while (timeOut && player.Picks > 0);
        user.Gold += rushed;
        player.Rushed += rushed;
        if (player.Picks == 0) AddSlotRound(player, "", -99, player.Rushed);
        return Reply.Ok(new() { ["type"] = SlotSpin, ["desc"] = "gold_rush", ["rush_remains"] = player.Picks, ["rushed"] = rushed });
    }

    void AddSlotRound(SlotPlayer player, string desc, int code, long total)
    {
        player.History.Insert(0, new Dictionary<string, object> { ["id"] = ++slotRounds, ["time"] = Now(), ["desc"] = desc, ["bet"] = slotBets[player.Room], ["code"] = code, ["total"] = total });
    }

}
