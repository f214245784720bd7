/// <summary>
/// A popup whose Awake stores it in the static instance field.
/// </summary>
public class AdsPurchase : PopupUI
{
    public static AdsPurchase instance;

    void Awake()
    {
        instance = this;
    }
}
