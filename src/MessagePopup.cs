/*
 * A popup whose text field Util.ShowMessage fills with the message.
 */
using UnityEngine.UI;

public class MessagePopup : PopupUI
{
    public static MessagePopup instance;
    public Text text;

    void Awake()
    {
        instance = this;
    }
}
