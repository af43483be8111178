/// <summary>
/// The "type" of a Tài Xỉu request and of its reply (code TAI_XIU). A bet (REQ_BET) is answered
/// with RES_BET; the others come back with their own type. The values must differ from
/// GoldRushResponseType and GameRequestTypesCode_SLOT, since every mini-game reply reaches both
/// TaiXiuCtl and GoldRushCtl.
/// </summary>
public enum SendType
{
    REQ_GET_ROOM = 1,
    REQ_BET = 2,
    RES_BET = 3,
    REQ_CLEAR = 4,
    RES_SET_BET = 5,
    REQ_CHAT = 6,
    RES_CHAT = 7,
    RES_PUBLIC_TABLES = 8
}
