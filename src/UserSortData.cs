/// <summary>
/// The logged-in player as the lobby keeps it (LobbyCtl.me).
/// </summary>
public class UserSortData
{
    public int id;
    public string userName;
    public long gold;
    public string mobile;
    public string avatar;
}
