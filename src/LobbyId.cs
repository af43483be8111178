/// <summary>
/// A mini-game lobby, numbered by the request code its requests travel on.
/// </summary>
public enum LobbyId
{
    MINI_TAIXIU = (int)WarpRequestTypeCode.TAI_XIU,
    MINI_GOLDRUSH = (int)WarpRequestTypeCode.HASH_GAME
}
