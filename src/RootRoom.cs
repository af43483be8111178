using System.Collections.Generic;

/// <summary>
/// A SUBSCRIBE_LOBBY reply: the lobby's rooms.
/// </summary>
public class RootRoom
{
    public List<RoomSlot> rooms;
}
