/// <summary>
/// A GET_USER_INFO reply: the user map, as in an AUTH reply.
/// </summary>
public class RootUserInfo
{
    public UserData desc;
}
