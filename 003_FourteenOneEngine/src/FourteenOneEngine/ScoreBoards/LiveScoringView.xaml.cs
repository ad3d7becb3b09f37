using System.Windows.Controls;

namespace FourteenOneEngine.ScoreBoards
{
    /// <summary>
    /// The layout the live scoring boards share.
    /// </summary>
    public partial class LiveScoringView : UserControl
    {
        public LiveScoringView()
        {
            InitializeComponent();
        }
    }
}
