/// <summary>
/// States of a song file; SceneFader waits until it reads READY or ERROR.
/// </summary>
public enum FILE_DATA_STATUS
{
    NONE,
    READY,
    NEED_UPDATE,
    ERROR,
}
