// The game server's stand-in (part payments): gift codes, the card rates and top-up with its history, gold for a card (dap-trung) with its history.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.Json.Nodes;

public sealed partial class GameServer
{
    public static partial class WarpRequestTypeCode
    {
        public const int GET_KOIN_EXCHANGE = 56, GIFT_CODE = 103;
    }

    public static partial class WarpResponseResultCode
    {
        public const int GIFT_CODE_NOT_EXITS = 43, GIFT_CODE_USED = 44;
    }

    /// <summary>Billing: a card top-up is refused unless a test sets this.</summary>
    public bool AcceptCards;
    /// <summary>Cards left to give for gold; with none, dap-trung answers status 2 and gives the gold back.</summary>
    public int CardsInStock = 20;

    readonly Dictionary<string, long> giftCodes = new Dictionary<string, long> { ["TANTHU"] = 10000, ["KHAITRUONG"] = 20000, ["VIP50K"] = 50000 };
    readonly Dictionary<string, (string user, string time)> giftCodesUsed = new Dictionary<string, (string, string)>();
    // What a card of money VNĐ brings in gold (GET_KOIN_EXCHANGE); only "card" rows are card top-ups.
    static readonly (string type, long money, long gold)[] rates = { ("card", 10000, 10000), ("card", 20000, 20000), ("card", 50000, 50000), ("card", 100000, 100000), ("sms", 10000, 8000) };
    // The card types the top-up takes, in the server's order, with their serial and pin lengths.
    static readonly (string code, int minSerial, int maxSerial, int minPin, int maxPin)[] cardTypes = { ("VINAPHONE", 14, 14, 14, 14), ("VIETTEL", 11, 14, 13, 15), ("MOBIFONE", 15, 15, 12, 12) };
    static readonly (string code, string name)[] providers = { ("VIETTEL", "Viettel"), ("MOBIFONE", "Mobifone"), ("VINAPHONE", "Vinaphone") };
    // The cards given for gold: value in VNĐ and its cost in gold.
    static readonly (long money, long gold)[] cards = { (10000, 12000), (20000, 24000), (50000, 60000), (100000, 120000) };
    readonly List<(User user, string time, string type, string serial, string pin, long money, string message)> charges = new List<(User, string, string, string, string, long, string)>();
    readonly List<(User user, string time, string serial, string pin, string net, string money)> exchanges = new List<(User, string, string, string, string, string)>();

    void RegisterPayments()
    {
        giftCodesUsed["KHAITRUONG"] = ("player5678", Now());
        exchanges.Add((FindUser("player5678"), Now(), Digits(12), Digits(13), "Mobifone", "20.000 VNĐ"));
        On(WarpRequestTypeCode.GIFT_CODE, GiftCode);
        On(WarpRequestTypeCode.GET_KOIN_EXCHANGE, (session, request) => Reply.Ok(new Dictionary<string, object>
        {
            ["value"] = rates.Select(r => new Dictionary<string, object> { ["type"] = r.type, ["money"] = r.money, ["gold"] = r.gold }).ToArray()
        }));
        posts["ext/card-type-config"] = request => Data(Status(1, ""), "value", cardTypes.Select(t => new JsonObject
        {
            ["code"] = t.code, ["min_serial"] = t.minSerial, ["max_serial"] = t.maxSerial, ["min_pin"] = t.minPin, ["max_pin"] = t.maxPin
        }));
        posts["ext/card-charge"] = CardCharge;
        posts["ext/card-charge/history"] = request => Page(request, charges.Where(c => c.user == ById(request)).Select(c => new JsonObject
        {
            ["datetime"] = c.time, ["type"] = c.type, ["serial"] = c.serial, ["pin"] = c.pin, ["money"] = c.money, ["message"] = c.message
        }));
        posts["ext/dap-trung/get-config"] = request => Data(Data(Status(1, ""),
            "provider", providers.Select(p => new JsonObject { ["code"] = p.code, ["name"] = p.name })),
            "card", cards.Select(c => new JsonObject { ["money"] = c.money.ToString(), ["gold"] = c.gold.ToString() }));
        posts["ext/dap-trung"] = CardForGold;
        // with user_id: mine (with serial and pin); without: everyone's
        posts["ext/dap-trung/history"] = request => Page(request, exchanges.Where(e => !request.ContainsKey("user_id") || e.user == ById(request)).Select(e => request.ContainsKey("user_id")
            ? new JsonObject { ["datetime"] = e.time, ["serial"] = e.serial, ["pin"] = e.pin, ["net"] = e.net, ["money"] = e.money }
            : new JsonObject { ["datetime"] = e.time, ["user_name"] = e.user.DisplayName, ["net"] = e.net, ["money"] = e.money }));
    }

    /// <summary>Each code once: the first user gets its gold, later tries learn who used it and when.</summary>
    Reply GiftCode(Session session, JsonObject request)
    {
        string code = Str(request, "code");
        if (giftCodesUsed.TryGetValue(code, out var used))
            return new Reply(WarpResponseResultCode.GIFT_CODE_USED, new Dictionary<string, object> { ["user_name_used"] = used.user, ["used_time"] = used.time });
        if (!giftCodes.TryGetValue(code, out long value))
            return new Reply(WarpResponseResultCode.GIFT_CODE_NOT_EXITS, new Dictionary<string, object> { ["desc"] = "Giftcode không tồn tại." });
        giftCodesUsed[code] = (session.User.Name, Now());
        AddGold(session.User, value);
        return Reply.Ok(new Dictionary<string, object> { ["value"] = value });
    }

    /// <summary>Billing stand-in: the card is refused unless AcceptCards; each try goes into the history.</summary>
    JsonObject CardCharge(JsonObject request)
    {
        User user = ById(request);
        long.TryParse(Str(request, "money"), out long money);
        var rate = rates.FirstOrDefault(r => r.type == "card" && r.money == money);
        bool ok = AcceptCards && rate.type != null && cardTypes.Any(t => t.code == Str(request, "type"));
        string message = ok ? "Nạp thẻ thành công. Tài khoản được cộng " + Money(rate.gold) + " GOLD." : "Thẻ không được chấp nhận.";
        charges.Add((user, Now(), Str(request, "type"), Str(request, "serial"), Str(request, "pin"), money, message));
        if (ok) AddGold(user, rate.gold);
        return Status(ok ? 1 : 0, message);
    }

    /// <summary>Takes the card's gold and gives a card; refuses when the gold is short; out of cards: status 2, the gold back as "change".</summary>
    JsonObject CardForGold(JsonObject request)
    {
        User user = ById(request);
        var card = cards.First(c => c.gold == (long)request["gold"]);
        var provider = providers.First(p => p.code == Str(request, "provider"));
        if (user.Gold < card.gold)
            return Status(0, "Bạn không đủ " + Money(card.gold) + " GOLD để đổi thẻ.");
        if (CardsInStock <= 0)
        {
            JsonObject reply = Status(2, "Thẻ tạm hết. Vui lòng thử lại sau");
            reply["change"] = card.gold.ToString();
            return reply;
        }
        CardsInStock--;
        string serial = Digits(12), pin = Digits(13);
        exchanges.Add((user, Now(), serial, pin, provider.name, Money(card.money) + " VNĐ"));
        AddGold(user, -card.gold);
        return Status(1, "Đổi thẻ thành công!\nThẻ " + provider.name + " " + Money(card.money) + " VNĐ\nSeri: " + serial + "\nMã thẻ: " + pin);
    }

    User ById(JsonObject request) => users.Values.FirstOrDefault(u => u.Id.ToString() == Str(request, "user_id"));

    /// <summary>The newest rows first, the request's page of limit rows, as "data".</summary>
    static JsonObject Page(JsonObject request, IEnumerable<JsonObject> rows)
    {
        int limit = (int)request["limit"];
        return Data(Status(1, ""), "data", rows.Reverse().Skip(((int)request["page"] - 1) * limit).Take(limit));
    }

    static JsonObject Data(JsonObject reply, string key, IEnumerable<JsonObject> rows)
    {
        reply[key] = new JsonArray(rows.ToArray<JsonNode>());
        return reply;
    }


    static string Money(long value) => value.ToString("N0", CultureInfo.InvariantCulture).Replace(',', '.');

    string Digits(int count) => string.Concat(Enumerable.Range(0, count).Select(_ => random.Next(10)));
}
