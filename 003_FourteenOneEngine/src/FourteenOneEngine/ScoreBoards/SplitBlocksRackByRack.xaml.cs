/*
 * Code-behind for the rack-by-rack board with identifier SBRR. Its behaviour comes from
 * BoardWindow, and its layout is loaded by InitializeComponent.
 */
namespace FourteenOneEngine.ScoreBoards
{
    /// <summary>
    /// Rack-by-rack scoring in blocks.
    /// </summary>
    [ScoreboardClass(BoardType = ScoreboardType.RackByRackScoring, Identifier = "SBRR")]
    public partial class SplitBlocksRackByRack : BoardWindow
    {
        public SplitBlocksRackByRack()
        {
            InitializeComponent();
        }
    }
}
