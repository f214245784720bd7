/// <summary>
/// Song session events: start, result, end, fail, retry and revival.
/// </summary>
public enum SONG_STATUS
{
    song_start,
    song_result,
    song_end,
    song_fail,
    song_retry,
    song_revival,
}
