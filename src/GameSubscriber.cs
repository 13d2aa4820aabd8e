/// <summary>Told by GameController of each change in the round.</summary>
public interface GameSubscriber {
    void gamePrepare();
    void gameOver();
    void gameStart();
    void gameContinue();
    void offGame();
    void onGame();
}
