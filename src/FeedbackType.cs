/// <summary>
/// Subject of a player's feedback, sent as its number.
/// </summary>
public enum FeedbackType
{
    OTHER = 0
}
