/// <summary>
/// Names the play layouts NORMAL, GRID2 and GRID3.
/// </summary>
public enum GAME_PLAY
{
    NORMAL,
    GRID2,
    GRID3,
}
