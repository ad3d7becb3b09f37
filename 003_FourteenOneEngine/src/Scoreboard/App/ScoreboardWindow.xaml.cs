/*
 * A draggable live-scoring scoreboard window whose background opacity is set in percent. Every
 * size change of the grid records the time and, once more than a second has passed since
 * construction, shows the eye icon. A background task started in the constructor polls every half
 * second. When the icon is visible and no size change has come for over half a second, it hides
 * the icon and raises ScreenshotUpdateRequested on the UI thread. The loop ends after the Closed
 * event sets _closed.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using FourteenOneEngine;
using System.Windows.Media.Animation;
using System.Threading.Tasks;
using System.Threading;

namespace Scoreboard.App
{
	/// <summary>
	/// Interaction logic for ScoreboardWindow.xaml
	/// </summary>
	[Scoreboard( ast = ScoreboardType.LiveScoring, ass = "FB" )]
	public sealed partial class ScoreboardWindow : Window, IScoreboard
	{
		public static readonly DependencyProperty
			BackgroundOpacityProperty = DependencyProperty.Register(ResourceStrings.ach(544100734), typeof(Double),
			typeof(ScoreboardWindow));

		public Double BackgroundOpacity
		{
			get{ return (Double)GetValue(BackgroundOpacityProperty); }
			set{ SetValue(BackgroundOpacityProperty, value); }
		}
		/// <summary>
		/// Set only at construction, so size changes within the first second never show the eye
		/// icon.
		/// </summary>
		private DateTime _dtTimeReset = DateTime.Now;

		private DateTime _dtTimeHide = DateTime.Now;

		/// <summary>
		/// Volatile so that the polling loop on the worker thread sees the write made by the Closed
		/// handler.
		/// </summary>
		private volatile Boolean _closed;

		public ScoreboardWindow()
		{

			InitializeComponent();

			Closed += ( sender, e ) => _closed = true;
			Task.Factory.StartNew( new Action( _HideThread ));
		}

		public event Action ScreenshotUpdateRequested;

		public void SetOpacity( Int32 opacityPercent )
		{

			// Example: 75 percent becomes an opacity of 0.75.
			BackgroundOpacity = Convert.ToDouble( opacityPercent ) / 100.0;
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

		void _GridSizeChange( Object sender, SizeChangedEventArgs e )
		{

			if ( DateTime.Now - _dtTimeReset > TimeSpan.FromSeconds( 1 ))
				eyeIconGrid.Visibility = System.Windows.Visibility.Visible;

			_dtTimeHide = DateTime.Now;
		}

		private void _HideThread()
		{

			while( !_closed )
			{
				Thread.Sleep(500);

				// The visibility is read through Dispatcher.Invoke because the element belongs to
				// the UI thread. The worker waits until that read completes.
				if ( Dispatcher.Invoke( () => eyeIconGrid.Visibility ) == System.Windows.Visibility.Visible )
				{

					// BeginInvoke queues the hide-and-notify step on the UI thread without making
					// the worker wait for it.
					if ( DateTime.Now - _dtTimeHide > TimeSpan.FromSeconds( 0.5 ))
						Dispatcher.BeginInvoke(new Action( _UpdateScreenshot ));
				}
			}
		}
		
		private void _UpdateScreenshot()
		{

			eyeIconGrid.Visibility = Visibility.Hidden;

			if ( ScreenshotUpdateRequested != null )
				ScreenshotUpdateRequested();
		}
	}
}
