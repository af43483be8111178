/// <summary>
/// The "type" of a Tài Xỉu room notification. WebSocketClient delays the money update of
/// NOTIFY_RESULT (3) by 6 s, until the dice have been shown.
/// </summary>
public enum RoomNotifyType
{
    ROOM_CHANGE = 1,
    ROOM_END = 2,
    NOTIFY_RESULT = 3,
    ROOM_MATCH_END = 4,
    NOTIFY_REFUND_RESULT = 5
}
