namespace FourteenOneEngine.ScoreBoards
{
    /// <summary>
    /// Live scoring in two blocks over the corners of the picture.
    /// </summary>
    [ScoreboardClass(BoardType = ScoreboardType.LiveScoring, Identifier = "SB")]
    public partial class SplitBlocks : BoardWindow
    {
        public SplitBlocks()
        {
            InitializeComponent();
        }
    }
}
