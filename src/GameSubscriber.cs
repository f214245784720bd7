/// <summary>
/// A contract of five parameterless void callbacks, named for the round starting, continuing and
/// ending and for going on and off game.
/// </summary>
public interface GameSubscriber
{
    void gameStart();
    void gameContinue();
    void gameOver();
    void onGame();
    void offGame();
}
