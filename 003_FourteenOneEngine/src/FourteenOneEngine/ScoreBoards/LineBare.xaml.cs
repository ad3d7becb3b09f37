using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using FourteenOneEngine;

namespace FourteenOneEngine.ScoreBoards
{
	/// <summary>
	/// Interaction logic for LineBare.xaml
	/// </summary>
	[ScoreboardClass(BoardType = ScoreboardType.LiveScoring, Identifier = "LB")]
	public sealed partial class LineBare : Window, IScoreboard
	{

		public LineBare()
		{

			InitializeComponent();
		}

		/// <summary>
		/// The empty handler means raising this never meets null.
		/// </summary>
		public event Action ScreenshotUpdateRequested = () => {};

		/// <summary>
		/// Accepts the opacity setting but changes nothing in this window.
		/// </summary>
		public void SetOpacity( Int32 opacityPercent )
		{

		}

		/// <summary>
		/// The click event for the main window, which allows dragging the window around from any part.
		/// Because of the use of the DragMove method, the left mouse button must be down.
		/// </summary>
		void _ClickDrag( Object sender, MouseButtonEventArgs e )
		{

			if ( e.ChangedButton == MouseButton.Left )
				DragMove();
		}

		void _ClickUp( Object sender, MouseButtonEventArgs e )
		{

		}
	}
}
