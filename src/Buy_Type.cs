/// <summary>
/// Kinds of item that can be bought: a ball or a song.
/// </summary>
public enum Buy_Type
{
    BALL,
    SONG,
}
