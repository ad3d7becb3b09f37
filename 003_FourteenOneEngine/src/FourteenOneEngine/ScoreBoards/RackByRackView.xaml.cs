using System.Windows.Controls;

namespace FourteenOneEngine.ScoreBoards
{
    /// <summary>
    /// The layout the rack-by-rack boards share.
    /// </summary>
    public partial class RackByRackView : UserControl
    {
        public RackByRackView()
        {
            InitializeComponent();
        }
    }
}
