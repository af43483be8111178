/// <summary>
/// A failed AUTH reply: the server's message.
/// </summary>
public class RootUserDataError
{
    public string desc;
}
