/// <summary>
/// rush digs up other players' gold; hide buries one's own.
/// </summary>
public enum GoldRushPlayType
{
    rush,
    hide
}
