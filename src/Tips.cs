/// <summary>
/// A popup whose Awake stores it in the static instance field.
/// </summary>
public class Tips : PopupUI
{
    public static Tips instance;

    void Awake()
    {
        instance = this;
    }
}
