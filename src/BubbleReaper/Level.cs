/*
 * Pairs a game board with a bubble pool to form one level, and clone deep-copies both.
 */
namespace BubbleReaper
{
public class Level
{
    private const int defaultBoardWidth = 10;
    public GameBoard<Field> gameBoard;
    public BubblePool<Field> bubblePool;

    public Level ()
    {
        // A new level starts with an empty board 10 fields wide and an empty pool.
        this.gameBoard = new GameBoard<Field>(defaultBoardWidth);

        this.bubblePool = new BubblePool<Field>();
    }

    public Level (GameBoard<Field> gameBoard, BubblePool<Field> bubblePool)
    {
        this.gameBoard = gameBoard;

        this.bubblePool = bubblePool;
    }
    
    public Level clone ()
    {
        return new Level()
        {
            gameBoard = this.gameBoard.clone(),
            bubblePool = this.bubblePool.clone()
        };
    }
}
}
