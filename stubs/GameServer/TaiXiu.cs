// The game server's stand-in (part Tài Xỉu): the rounds on a timer thread (from the first subscription), subscribe, bet, clear, the player's rounds.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using System.Threading;

public sealed partial class GameServer
{
    // Settings: the phases' lengths in seconds (read as they run, so a change also cuts the running
    // phase) and how much of an unbalanced pot's excess the house takes on before the rest is refunded.
    public double TaiXiuBetSeconds = 20, TaiXiuBalanceSeconds = 3, TaiXiuWaitSeconds = 12;
    public long TaiXiuHouseCover = 50000;

    public static partial class WarpRequestTypeCode
    {
        public const int TAI_XIU = 96;
    }

    public static partial class WarpNotifyTypeCode
    {
        public const int TAI_XIU = 59;
    }

    // Request types (SendType, GameRequestTypesCode_SLOT) and notice types (RoomNotifyType).
    const int TxGetRoom = 1, TxBet = 2, TxResBet = 3, TxClear = 4, TxHistory = 23;
    const int TxRoomChange = 1, TxRoomEnd = 2, TxResult = 3, TxRefund = 5;

    /// <summary>The room's state: 0 betting, 1 balancing, 2 waiting after the result.</summary>
    int txState;
    DateTime txSince;
    int txMatchId = 1;
    /// <summary>This round's stakes in the order placed; pot 0 is XỈU (min), 1 TÀI (max).</summary>
    readonly List<(User User, int Pot, long Bet)> txBets = new List<(User, int, long)>();
    /// <summary>The last 100 results, oldest first: three faces and the match id.</summary>
    readonly List<int[]> txResults = new List<int[]>();
    readonly HashSet<User> txSubscribers = new HashSet<User>();
    /// <summary>Each player's rounds, newest first.</summary>
    readonly Dictionary<User, List<Dictionary<string, object>>> txRounds = new Dictionary<User, List<Dictionary<string, object>>>();

    void RegisterTaiXiu() => On(WarpRequestTypeCode.TAI_XIU, TaiXiu);

    Reply TaiXiu(Session session, JsonObject request)
    {
        User user = session.User;
        int type = (int)request["type"];
        switch (type)
        {
            case TxGetRoom:
                if (txSubscribers.Count == 0) TxOpen();
                txSubscribers.Add(user);
                return Reply.Ok(new Dictionary<string, object>
                {
                    ["type"] = TxGetRoom, ["room"] = TxRoom(), ["match_id"] = txMatchId, ["betMin"] = TxTotal(0, user), ["betMax"] = TxTotal(1, user),
                    ["history"] = txResults.Select(r => new Dictionary<string, object> { ["faces"] = r.Take(3).ToArray(), ["matchId"] = r[3] }).ToArray(),
                });
            case TxBet:
                long bet = (long)request["bet"];
                int pot = (int)request["pot"];
                if (txState != 0 || bet < 200 || bet > user.Gold || TxTotal(1 - pot, user) > 0) break;
                user.Gold -= bet;
                txBets.Add((user, pot, bet));
                TxNotify(TxRoomChange);
                return Reply.Ok(new Dictionary<string, object> { ["type"] = TxResBet, ["pot"] = pot, ["total"] = TxTotal(pot, user), ["totalPot"] = TxTotal(pot), ["bet"] = bet });
            case TxClear:
                long stake = TxTotal(0, user) + TxTotal(1, user);
                if (txState != 0 || stake == 0) break;
                user.Gold += stake;
                txBets.RemoveAll(b => b.User == user);
                TxNotify(TxRoomChange);
                return Reply.Ok(new Dictionary<string, object> { ["type"] = TxClear, ["chipChange"] = stake });
            case TxHistory:
                return Reply.Ok(new Dictionary<string, object> { ["type"] = TxHistory, ["history"] = (object)txRounds.GetValueOrDefault(user) ?? new object[0] });
            default:
                return Reply.Fail();
        }
        return new Reply(WarpResponseResultCode.ERR_REQUEST_NOT_ALLOW, new Dictionary<string, object> { ["type"] = type });
    }

    /// <summary>The first subscriber opens the room: its rounds then run on a timer thread until Dispose stops the server.</summary>
    void TxOpen()
    {
        txSince = DateTime.UtcNow;
        new Thread(() =>
        {
            while (http.IsListening)
            {
                Thread.Sleep(20);
                lock (Gate) TxTick();
            }
        }) { IsBackground = true }.Start();
    }

    long TxTotal(int pot, User user = null) => txBets.Where(b => b.Pot == pot && (user == null || b.User == user)).Sum(b => b.Bet);

    /// <summary>Whole seconds left in the running phase.</summary>
    int TxLeft() => (int)Math.Ceiling((txState == 0 ? TaiXiuBetSeconds : txState == 1 ? TaiXiuBalanceSeconds : TaiXiuWaitSeconds) - (DateTime.UtcNow - txSince).TotalSeconds);

    Dictionary<string, object> TxRoom() => new Dictionary<string, object>
    {
        ["state"] = txState, ["minBet"] = TxTotal(0), ["maxBet"] = TxTotal(1),
        ["minCount"] = txBets.Where(b => b.Pot == 0).Select(b => b.User).Distinct().Count(),
        ["maxCount"] = txBets.Where(b => b.Pot == 1).Select(b => b.User).Distinct().Count(),
        ["timeCountDown"] = TxLeft(),
    };

    /// <summary>A room notice to each subscriber; extra adds a subscriber's own keys.</summary>
    void TxNotify(int type, Action<User, Dictionary<string, object>> extra = null)
    {
        foreach (var user in txSubscribers)
        {
            var payload = new Dictionary<string, object> { ["type"] = type, ["room"] = TxRoom(), ["match_id"] = txMatchId };
            extra?.Invoke(user, payload);
            Notify(user, WarpNotifyTypeCode.TAI_XIU, payload);
        }
    }

    /// <summary>Ends the running phase when its time is up: betting → balancing → result and waiting → a new round.</summary>
    void TxTick()
    {
        if (TxLeft() > 0) return;
        txSince = DateTime.UtcNow;
        txState = (txState + 1) % 3;
        if (txState == 1) TxBalance();
        else if (txState == 2) TxSettle();
        else
        {
            txBets.Clear();
            txMatchId++;
            TxNotify(TxRoomEnd);
        }
        SaveAccounts();
    }

    /// <summary>
    /// The first notice starts balancing; the bigger pot's excess beyond the house's cover goes
    /// back, latest stakes first; the second notice, with the balanced pots, ends it.
    /// </summary>
    void TxBalance()
    {
        TxNotify(TxRoomChange);
        int big = TxTotal(1) > TxTotal(0) ? 1 : 0;
        long excess = TxTotal(big) - TxTotal(1 - big) - TaiXiuHouseCover;
        var paybacks = new Dictionary<User, long>();
        for (int i = txBets.Count - 1; i >= 0 && excess > 0; i--)
        {
            var (user, pot, bet) = txBets[i];
            if (pot != big) continue;
            long back = Math.Min(bet, excess);
            excess -= back;
            user.Gold += back;
            paybacks[user] = paybacks.GetValueOrDefault(user) + back;
            if (back == bet) txBets.RemoveAt(i);
            else txBets[i] = (user, pot, bet - back);
        }
        foreach (var (user, back) in paybacks)
            Notify(user, WarpNotifyTypeCode.TAI_XIU, new Dictionary<string, object> { ["type"] = TxRefund, ["payback"] = back, ["pot"] = big });
        TxNotify(TxRoomChange);
    }

    /// <summary>Three dice, a sum above 10 is TÀI: a winner gets back twice the stake. Each subscriber hears the result with its own change and gold.</summary>
    void TxSettle()
    {
        int[] faces = { random.Next(1, 7), random.Next(1, 7), random.Next(1, 7) };
        int sum = faces.Sum(), win = sum > 10 ? 1 : 0;
        string result = (win == 1 ? "TÀI " : "XỈU ") + string.Join("-", faces);
        txResults.Add(faces.Append(txMatchId).ToArray());
        if (txResults.Count > 100) txResults.RemoveAt(0);
        var changes = new Dictionary<User, long>();
        foreach (var user in txBets.Select(b => b.User).Distinct())
        {
            long won = TxTotal(win, user), lost = TxTotal(1 - win, user);
            user.Gold += 2 * won;
            changes[user] = won - lost;
            if (!txRounds.ContainsKey(user)) txRounds[user] = new List<Dictionary<string, object>>();
            txRounds[user].Insert(0, new Dictionary<string, object>
            {
                ["id"] = txMatchId, ["time"] = Now(), ["betMax"] = TxTotal(1, user), ["betMin"] = TxTotal(0, user),
                ["result"] = result, ["win"] = won - lost,
            });
        }
        TxNotify(TxResult, (user, payload) =>
        {
            payload["vi"] = new Dictionary<string, object> { ["faces"] = faces, ["matchId"] = txMatchId };
            payload["chipChange"] = changes.GetValueOrDefault(user);
            payload["chip"] = user.Gold;
            if (!changes.ContainsKey(user)) return;
            // a bettor's gold also reaches the lobby (WebSocketClient reads gold when global and total come)
            payload["global"] = TxTotal(0) + TxTotal(1);
            payload["total"] = TxTotal(0, user) + TxTotal(1, user);
            payload["gold"] = user.Gold;
        });
    }
}
