/// <summary>
/// An inbox message; status 1 marks it read.
/// </summary>
public class Message
{
    public long id;
    public string senderName;
    public string title;
    public string content;
    public string createdDate;
    public int status;
}
