/*
 * Resume sets Time.timeScale back to 1, seeks the music to GameController's pauseTime, calls
 * SmoothPlay(0.5) and hides the pause panel.
 */
using UnityEngine;

public class PauseUI : MonoBehaviour
{
    public GameObject pauseTitle;

    public void Resume()
    {
        Time.timeScale = 1;
        SuperpoweredSDK.instance.SetPosition(GameController.controller.pauseTime);
        SuperpoweredSDK.instance.SmoothPlay(0.5f);
        gameObject.SetActive(false);
    }
}
