/// <summary>
/// A popup whose Awake stores it in the static instance field.
/// </summary>
public class Challenge : PopupUI
{
    public static Challenge instance;

    void Awake()
    {
        instance = this;
    }
}
