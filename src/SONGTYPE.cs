/// <summary>
/// Song unlock states; SongList plays only OPEN songs at once.
/// </summary>
public enum SONGTYPE
{
    OPEN,
    LOCK,
    VIDEO,
    PAY,
    PUSH,
    HIDE,
}
