/// <summary>
/// A popup whose Awake stores it in the static instance field.
/// </summary>
public class UnlockPushSong : PopupUI
{
    public static UnlockPushSong instance;

    void Awake()
    {
        instance = this;
    }
}
