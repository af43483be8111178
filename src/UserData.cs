/// <summary>
/// The user map of an AUTH reply (RootUserData.desc); its other keys are ignored.
/// </summary>
public class UserData
{
    public int id;
    public string username;
    public string displayName;
    public long gold;
    public string mobile;
    public string avatar;
}
