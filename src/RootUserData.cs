/// <summary>
/// A successful AUTH reply: the session id for the frame headers and the user.
/// </summary>
public class RootUserData
{
    public long sessionid;
    public UserData desc;
}
