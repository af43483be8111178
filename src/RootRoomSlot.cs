using System.Collections.Generic;

/// <summary>
/// A GET_ROOMS reply.
/// </summary>
public class RootRoomSlot
{
    public List<RoomSlot> rooms;
}
