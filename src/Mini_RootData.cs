/// <summary>
/// The typed view of a mini-game reply: its type and, for some replies, a history list.
/// </summary>
public class Mini_RootData
{
    public int type;
    public object history;
}
