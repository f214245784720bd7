/// <summary>
/// A popup whose Awake stores it in the static instance field.
/// </summary>
public class PermissionNeeded : PopupUI
{
    public static PermissionNeeded instance;

    void Awake()
    {
        instance = this;
    }
}
