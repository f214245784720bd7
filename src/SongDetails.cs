/// <summary>
/// A popup whose Awake stores it in the static instance field.
/// </summary>
public class SongDetails : PopupUI
{
    public static SongDetails instance;

    void Awake()
    {
        instance = this;
    }
}
