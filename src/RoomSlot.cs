/// <summary>
/// A slot room of the rooms list; funds is its jackpot.
/// </summary>
public class RoomSlot
{
    public long funds;
}
