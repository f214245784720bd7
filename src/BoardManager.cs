/*
 * A popup showing a best score; SetupBoard ignores its boardId.
 */
using UnityEngine.UI;

public class BoardManager : PopupUI
{
    public static BoardManager instance;
    public Text bestScoreText;

    void Awake()
    {
        instance = this;
    }

    public void SetupBoard(string boardId, int bestScore)
    {
        bestScoreText.text = bestScore.ToString();
    }
}
