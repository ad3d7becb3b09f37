namespace FourteenOneEngine.ScoreBoards
{
    /// <summary>
    /// Presents the match before it starts: the event, the players, the date and the countdown.
    /// </summary>
    [ScoreboardClass(BoardType = ScoreboardType.Presentation, Identifier = "PS")]
    public partial class PresentationScreen141Ball : BoardWindow
    {
        public PresentationScreen141Ball()
        {
            InitializeComponent();
        }
    }
}
