/// <summary>
/// A popup whose Awake stores it in the static instance field.
/// </summary>
public class LanguageSelection : PopupUI
{
    public static LanguageSelection instance;

    void Awake()
    {
        instance = this;
    }
}
