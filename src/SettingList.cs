/*
 * The settings panel; Close plays the button sound, hides the panel and shows home again.
 */
using UnityEngine;

public class SettingList : MonoBehaviour
{
    public static SettingList instance;

    void Awake()
    {
        instance = this;
    }

    public void Close()
    {
        SoundManager.instance.PlayGameButton();
        gameObject.SetActive(false);
        HomeManager.instance.ShowHome();
    }
}
