/*
 * Awake records the panel; Close plays the button sound, hides it and shows Home.
 */
using UnityEngine;

public class Achievements : MonoBehaviour
{
    public static Achievements instance;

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
