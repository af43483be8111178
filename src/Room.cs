/// <summary>
/// A player and the room concerned; room is null when the player left it.
/// </summary>
public class Room
{
    public int userId;
    public RoomSlot room;
}
