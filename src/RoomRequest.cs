/// <summary>
/// Holds the id of one room, its only field.
/// </summary>
public class RoomRequest
{
    public int roomId;
}
