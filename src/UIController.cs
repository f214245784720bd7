/*
 * The in-game UI, which registers with GameController as a subscriber in Start. On prepare it
 * shows the name of Spawner's song; on start it hides the game panel and the name. Its other four
 * callbacks do nothing.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIController : MonoBehaviour, GameSubscriber
{
    public static UIController ui;
    public GameObject gameui;
    public GameObject gameover;
    public GameObject continueui;
    public PauseUI pauseui;
    public Text songName;

    void Awake()
    {
        ui = this;
    }

    void Start()
    {
        GameController.controller.addSubcriber(this);
    }

    public void gamePrepare()
    {
        songName.text = Spawner.s.song.name;
        songName.gameObject.SetActive(true);
    }

    public void gameStart()
    {
        gameui.SetActive(false);
        songName.gameObject.SetActive(false);
    }

    public void gameContinue()
    {
    }

    public void gameOver()
    {
    }

    public void onGame()
    {
    }

    public void offGame()
    {
    }
}
