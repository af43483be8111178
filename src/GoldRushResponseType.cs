/// <summary>
/// The "type" of a gold rush request and of its reply (code HASH_GAME); kept apart from SendType
/// and GameRequestTypesCode_SLOT.
/// </summary>
public enum GoldRushResponseType
{
    FIND_MATCH = 11,
    RUSH_ONE = 12,
    HIDE = 13,
    DELETE = 14,
    USER_QUIT = 15
}
