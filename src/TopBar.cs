/*
 * Redraws the diamond count from CoreData every frame, and the score too while a GameController
 * exists. UpdateDiamond changes the diamond total by a signed amount, and it reports only gains to
 * analytics, with their income type.
 */
using UnityEngine;
using UnityEngine.UI;

public class TopBar : MonoBehaviour
{
    public static TopBar instance;
    public Text diamondText;
    public Text scoreText;

    void Awake()
    {
        instance = this;
    }

    void Update()
    {
        diamondText.text = CoreData.instance.GetDiamonds().ToString();
        if (GameController.controller != null)
        {
            scoreText.text = GameController.controller.score.ToString();
        }
    }

    public void GamePrepare()
    {
        ToggleScore(true);
    }

    public void ToggleScore(bool show)
    {
        scoreText.gameObject.SetActive(show);
    }

    public void UpdateDiamond(int change, Income_Type type = Income_Type.NONE)
    {
        CoreData.instance.IncreaseDiamonds(change);
        if (change > 0)
        {
            AnalyticHelper.Currency_Income(type, change);
        }
    }
}
