namespace FourteenOneEngine.ScoreBoards
{
    /// <summary>
    /// Live scoring, compact and stacked, without opacity.
    /// </summary>
    [ScoreboardClass(BoardType = ScoreboardType.LiveScoring, Identifier = "BB")]
    public partial class BlockBare : BoardWindow
    {
        public BlockBare()
        {
            InitializeComponent();
        }
    }
}
