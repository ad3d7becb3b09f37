namespace FourteenOneEngine.ScoreBoards
{
    /// <summary>
    /// Live scoring in one bar across the picture.
    /// </summary>
    [ScoreboardClass(BoardType = ScoreboardType.LiveScoring, Identifier = "FB")]
    public partial class FullInfoBar : BoardWindow
    {
        public FullInfoBar()
        {
            InitializeComponent();
        }
    }
}
