/// <summary>
/// A popup whose Awake stores it in the static instance field.
/// </summary>
public class Credit : PopupUI
{
    public static Credit instance;

    void Awake()
    {
        instance = this;
    }
}
