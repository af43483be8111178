/// <summary>
/// The "type" of slot requests and replies (UPDATE_PEERS); GET_USER_HISTORY also asks a mini-game
/// for its history. Kept apart from SendType and GoldRushResponseType.
/// </summary>
public enum GameRequestTypesCode_SLOT
{
    START_MATCH = 21,
    GET_JACKPOT_HISTORY = 22,
    GET_USER_HISTORY = 23,
    GET_JACKPOT_STATUS = 24
}
