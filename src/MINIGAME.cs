/// <summary>
/// The "type" of a mini-game reply. WebSocketClient stops a time-out keyed by (MINIGAME)type, so
/// SocketRequest keys each mini-game request by the type its reply carries.
/// </summary>
public enum MINIGAME
{
    BET = (int)SendType.RES_BET,
    FIND_MATCH = (int)GoldRushResponseType.FIND_MATCH,
    RUSH_ONE = (int)GoldRushResponseType.RUSH_ONE,
    HIDE = (int)GoldRushResponseType.HIDE,
    DELETE = (int)GoldRushResponseType.DELETE,
    USER_QUIT = (int)GoldRushResponseType.USER_QUIT,
    START_MATCH = (int)GameRequestTypesCode_SLOT.START_MATCH,
    GET_USER_HISTORY = (int)GameRequestTypesCode_SLOT.GET_USER_HISTORY
}
