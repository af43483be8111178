/// <summary>
/// A Tài Xỉu request: type is a SendType, pot the side (0 or 1) and bet the stake.
/// </summary>
public class TaixiuRequest
{
    public int type;
    public long bet;
    public int pot;
}
