/// <summary>
/// Two gold rush states: end and playing.
/// </summary>
public enum GoldRushState
{
    end,
    playing
}
