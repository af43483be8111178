/// <summary>
/// Phases of a Tài Xỉu round; Cuoc (betting) is 0, the room's state 0.
/// </summary>
public enum TAIXIU_STATE
{
    Cuoc = 0,
    CanCua,
    EndCanCua,
    Nan,
    ShowKqua,
    Cho
}
