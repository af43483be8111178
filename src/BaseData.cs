/// <summary>
/// Any reply that carries a "type".
/// </summary>
public class BaseData
{
    public int type;
}
