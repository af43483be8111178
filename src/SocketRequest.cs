using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// The requests the screens send to the game server. Mini-game requests travel on the game's
/// code (TAI_XIU 96, HASH_GAME 111) with a "type", and their time-out is keyed by
/// (MINIGAME)type of the reply, which WebSocketClient's mini-game branch stops; slot requests
/// travel on UPDATE_PEERS and are keyed by their GameRequestTypesCode_SLOT. Other requests are
/// keyed by their WarpRequestTypeCode, which the reply's handler stops.
/// </summary>
public static class SocketRequest
{
    public static void ChangePassword(string oldPass, string newPass)
    {
        WebSocketClient.Ws.Send(WarpRequestTypeCode.CHANGE_PASS, new ZenDictionary { { "old_pass", oldPass }, { "new_pass", newPass } }.ToStream());
    }

    /// <summary>
    /// A negative id marks that message read instead of deleting it.
    /// </summary>
    public static void DeleteMessages(List<string> ids)
    {
        WebSocketClient.Ws.Send(WarpRequestTypeCode.DELETE_MESSAGES, new ZenDictionary { { "ids", ids.Select(int.Parse).ToArray() } }.ToStream());
    }

    public static void EnterGiftCode(string code)
    {
        WebSocketClient.Ws.Send(WarpRequestTypeCode.GIFT_CODE, new ZenDictionary { { "code", code } }.ToStream());
    }

    public static void Feedback(FeedbackType type, string content)
    {
        WebSocketClient.Ws.Send(WarpRequestTypeCode.FEEDBACK, new ZenDictionary { { "type", (int)type }, { "content", content } }.ToStream());
    }

    public static void GetKoinExchange()
    {
        WebSocketClient.Ws.Send(WarpRequestTypeCode.GET_KOIN_EXCHANGE, null);
    }

    public static void GetMessages()
    {
        WebSocketClient.Ws.Send(WarpRequestTypeCode.GET_MESSAGES, null);
    }

    /// <summary>
    /// The player's history in a mini-game, asked on that game's code (96, 111).
    /// </summary>
    public static void GetMinigameHistory(int gameCode, Action onTimeOut)
    {
        SendMini(gameCode, MINIGAME.GET_USER_HISTORY, new ZenDictionary { { "type", (int)GameRequestTypesCode_SLOT.GET_USER_HISTORY } }, onTimeOut);
    }

    public static void GoldRush_DeleteOne(int gameCode, Action onTimeOut, int bet, int matchId)
    {
        SendMini(gameCode, MINIGAME.DELETE, new ZenDictionary { { "type", (int)GoldRushResponseType.DELETE }, { "bet", bet }, { "matchId", matchId } }, onTimeOut);
    }

    /// <summary>
    /// A positive bet looks for a hidden stake of that size to dig; minus the player's id lists
    /// the player's own hidden stakes.
    /// </summary>
    public static void GoldRush_FindOneMatch(int gameCode, Action onTimeOut, int bet)
    {
        SendMini(gameCode, MINIGAME.FIND_MATCH, new ZenDictionary { { "type", (int)GoldRushResponseType.FIND_MATCH }, { "bet", bet } }, onTimeOut);
    }

    /// <summary>
    /// chestIds are the 1-based spots the gold is buried in.
    /// </summary>
    public static void GoldRush_Hide(int gameCode, Action onTimeOut, List<int> chestIds, int bet)
    {
        SendMini(gameCode, MINIGAME.HIDE, new ZenDictionary { { "type", (int)GoldRushResponseType.HIDE }, { "bet", bet }, { "chesIds", chestIds.ToArray() } }, onTimeOut);
    }

    /// <summary>
    /// Digs the 1-based spot chestId; -1 when the time ran out.
    /// </summary>
    public static void GoldRush_RushOne(int gameCode, Action onTimeOut, int chestId)
    {
        SendMini(gameCode, MINIGAME.RUSH_ONE, new ZenDictionary { { "type", (int)GoldRushResponseType.RUSH_ONE }, { "chesId", chestId } }, onTimeOut);
    }

    public static void GoldRush_StartMatch(LobbyId lobbyId, Action onTimeOut, bool isHide)
    {
        SendMini((int)lobbyId, MINIGAME.START_MATCH, new ZenDictionary { { "type", (int)GameRequestTypesCode_SLOT.START_MATCH }, { "isHide", isHide } }, onTimeOut);
    }

    /// <summary>
    /// The reward of an in-app purchase or a watched ad; the gold arrives as an UPDATE_MONEY
    /// notification.
    /// </summary>
    public static void IapTopup(string productId, string orderId, string purchaseDate, string packageName, string purchasePackage, string purchaseToken, string store, string signature)
    {
        WebSocketClient.Ws.Send(WarpRequestTypeCode.IAP_TOPUP, new ZenDictionary
        {
            { "product_id", productId },
            { "order_id", orderId },
            { "purchase_date", purchaseDate },
            { "package_name", packageName },
            { "purchase_package", purchasePackage },
            { "purchase_token", purchaseToken },
            { "store", store },
            { "signature", signature }
        }.ToStream());
    }

    public static void JoinRoom(int gameId, int bet)
    {
        WebSocketClient.Ws.Send(WarpRequestTypeCode.JOIN_ROOM, new ZenDictionary { { "gameId", gameId }, { "bet", bet } }.ToStream());
    }

    /// <summary>
    /// Subscribes to a mini-game's room; the reply (type REQ_GET_ROOM by default) carries the
    /// room's state, and room notifications follow.
    /// </summary>
    public static void MINI_Sub(LobbyId lobbyId, int roomId = 0, int type = (int)SendType.REQ_GET_ROOM, Action onTimeOut = null)
    {
        SendMini((int)lobbyId, (MINIGAME)type, new ZenDictionary { { "type", type }, { "roomId", roomId } }, onTimeOut);
    }

    /// <summary>
    /// Leaves a mini-game; the reply's type is USER_QUIT.
    /// </summary>
    public static void MINI_UnSub(LobbyId lobbyId, Action onTimeOut)
    {
        SendMini((int)lobbyId, MINIGAME.USER_QUIT, new ZenDictionary { { "type", (int)GoldRushResponseType.USER_QUIT } }, onTimeOut);
    }

    public static void SLOT_GetSlotHistory(Action onTimeOut)
    {
        SendSlot(GameRequestTypesCode_SLOT.GET_JACKPOT_HISTORY, new ZenDictionary { { "type", (int)GameRequestTypesCode_SLOT.GET_JACKPOT_HISTORY } }, onTimeOut);
    }

    public static void SLOT_GetUserHistory(Action onTimeOut)
    {
        SendSlot(GameRequestTypesCode_SLOT.GET_USER_HISTORY, new ZenDictionary { { "type", (int)GameRequestTypesCode_SLOT.GET_USER_HISTORY } }, onTimeOut);
    }

    /// <summary>
    /// spinType 1 spins the reels on the given 1-based lines; 2 opens a chest of the bonus gold
    /// rush, lines then holding the chests left (-1 when its time ran out).
    /// </summary>
    public static void SLOT_Spin(int spinType, List<int> lines, Action onTimeOut)
    {
        SendSlot(GameRequestTypesCode_SLOT.START_MATCH, new ZenDictionary { { "type", (int)GameRequestTypesCode_SLOT.START_MATCH }, { "spin_type", spinType }, { "lines", lines.ToArray() } }, onTimeOut);
    }

    /// <summary>
    /// A bet is answered with RES_BET, so its time-out is keyed by that.
    /// </summary>
    public static void TaiXiuRequest(TaixiuRequest request, Action onTimeOut = null)
    {
        MINIGAME replyType = request.type == (int)SendType.REQ_BET ? MINIGAME.BET : (MINIGAME)request.type;
        WebSocketClient.Ws.Send(WarpRequestTypeCode.TAI_XIU, replyType, ZenMessagePack.SerializeObject(request), onTimeOut);
    }

    public static void UpdateAvatar(string avatar)
    {
        WebSocketClient.Ws.Send(WarpRequestTypeCode.UPDATE_AVATAR, new ZenDictionary { { "avatar", avatar } }.ToStream());
    }

    /// <summary>
    /// Enters the referrer's id and code; -1, -1 and an empty code only ask for the player's own
    /// code.
    /// </summary>
    public static void UpdateRefCode(int refUserId, int refType, string refCode)
    {
        WebSocketClient.Ws.Send(WarpRequestTypeCode.REF_CODE, new ZenDictionary { { "ref_user_id", refUserId }, { "ref_type", refType }, { "ref_code", refCode } }.ToStream());
    }

    static void SendMini(int gameCode, MINIGAME replyType, ZenDictionary payload, Action onTimeOut)
    {
        WebSocketClient.Ws.Send((WarpRequestTypeCode)gameCode, replyType, payload.ToStream(), onTimeOut);
    }

    static void SendSlot(GameRequestTypesCode_SLOT type, ZenDictionary payload, Action onTimeOut)
    {
        WebSocketClient.Ws.Send(WarpRequestTypeCode.UPDATE_PEERS, type, payload.ToStream(), onTimeOut);
    }
}
