/// <summary>
/// A popup whose Awake stores it in the static instance field.
/// </summary>
public class FreeVideo : PopupUI
{
    public static FreeVideo instance;

    void Awake()
    {
        instance = this;
    }
}
