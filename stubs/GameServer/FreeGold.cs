// The game server's stand-in (part free gold): each user's referral code and a first referral's reward, and the store's ad-reward receipts.
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

public sealed partial class GameServer
{
    public static partial class WarpRequestTypeCode
    {
        public const int IAP_TOPUP = 80, REF_CODE = 114;
    }

    /// <summary>The gold a user gets for entering a referrer's ID and code.</summary>
    public long RefReward = 10000;
    /// <summary>Billing switch: the store pays a receipt only when a test sets this.</summary>
    public bool StorePays;
    /// <summary>The gold of each store product, by the last part of its id.</summary>
    public readonly Dictionary<string, long> StoreProducts = new Dictionary<string, long> { ["ads_video_50"] = 50, ["ads_banner_10"] = 10 };

    readonly Dictionary<User, string> refCodes = new Dictionary<User, string>();
    readonly HashSet<User> referred = new HashSet<User>();

    void RegisterFreeGold()
    {
        On(WarpRequestTypeCode.REF_CODE, RefCode);
        On(WarpRequestTypeCode.IAP_TOPUP, IapTopup);
    }

    /// <summary>The user's referral code (six hex digits), made the first time it is asked for.</summary>
    public string RefCodeOf(User user)
    {
        lock (Gate)
        {
            if (!refCodes.TryGetValue(user, out string code)) refCodes[user] = code = random.Next(0x1000000).ToString("X6");
            return code;
        }
    }

    /// <summary>
    /// ref_user_id -1 only asks for the user's own code; otherwise another user's ID and code
    /// bring RefReward, once per user.
    /// </summary>
    Reply RefCode(Session session, JsonObject request)
    {
        User user = session.User;
        int refId = (int)request["ref_user_id"];
        if (refId != -1)
        {
            User referrer = users.Values.FirstOrDefault(u => u.Id == refId);
            string error = referred.Contains(user) ? "Bạn đã nhận thưởng giới thiệu rồi."
                : referrer == user ? "Không thể nhập mã của chính mình."
                : referrer == null || RefCodeOf(referrer) != Str(request, "ref_code") ? "ID hoặc mã giới thiệu không đúng."
                : null;
            if (error != null) return Reply.Fail(new Dictionary<string, object> { ["desc"] = error });
            referred.Add(user);
            AddGold(user, RefReward);
        }
        return Reply.Ok(new Dictionary<string, object> { ["ref_code"] = RefCodeOf(user), ["value"] = RefReward });
    }

    /// <summary>A store receipt: unpaid (FAIL, no gold) unless StorePays; paid, the product's gold comes as UPDATE_MONEY.</summary>
    Reply IapTopup(Session session, JsonObject request)
    {
        string product = Str(request, "product_id");
        if (!StorePays || !StoreProducts.TryGetValue(product.Substring(product.LastIndexOf('.') + 1), out long gold)) return Reply.Fail();
        AddGold(session.User, gold);
        return Reply.Ok();
    }
}
