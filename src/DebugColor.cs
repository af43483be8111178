/// <summary>
/// Colour of a trace line in the console; y is short for yellow.
/// </summary>
public enum DebugColor
{
    normal,
    yellow,
    y,
    red
}
