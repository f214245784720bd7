/// <summary>
/// Kinds of song cost: none, free or diamonds.
/// </summary>
public enum SONG_PLAY_COST
{
    None,
    Free,
    Diamonds,
}
