/*
 * Lets the user mark up a canvas in three ways: freehand ink strokes on an InkCanvas, straight
 * lines set by two plain left clicks, and circles dropped by right clicks. Lines and circles are
 * added as children of canvasGrid and are also tracked in two lists, so they can be removed later.
 * _currentLine is the line whose end follows the pointer between its first and second click.
 * Ctrl+Space clears every mark and Escape discards the unfinished line.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Shapes;

namespace Scoreboard.App
{
	/// <summary>
	/// Interaction logic for InkMarkerWindow.xaml
	/// </summary>
	public sealed partial class InkMarkerWindow : Window
	{
		/// <summary>
		/// Set by a shift-left-press when no line is in progress and cleared on the next mouse-up.
		/// While it is set, mouse moves are left unhandled; otherwise, with no active line,
		/// _MouseMove marks them handled.
		/// </summary>
		private Boolean _shiftClickDrawing;

		private List<Ellipse> _ellipses;

		private List<Line> _lines;

		private Line _currentLine;

		public InkMarkerWindow()
		{

			InitializeComponent();

			DataContext = this;

			_shiftClickDrawing = false;
			_ellipses = new List<Ellipse>();
			_lines = new List<Line>();
			_currentLine = null;
		}

		public void ClearMarks()
		{

			// Resetting the flag here means a clear in the middle of a drag stops moves being left
			// unhandled.
			_shiftClickDrawing = false;
			inkCanvas.Strokes.Clear();

			foreach( Ellipse ellipse in _ellipses )
				canvasGrid.Children.Remove( ellipse );

			// The active line is also in _lines, so dropping the reference here and removing all
			// of _lines below also takes it off the grid.
			_currentLine = null;

			foreach( Line line in _lines )
				canvasGrid.Children.Remove( line );

			_ellipses.Clear();
			_lines.Clear();
		}

		public void CancelActiveLine()
		{

			if ( _currentLine != null )
			{

				canvasGrid.Children.Remove( _currentLine );
				// Removing it from both the grid and the list keeps _lines matching the lines on
				// the grid.
				_lines.Remove( _currentLine );
				_currentLine = null;
			}
		}

		private void _Reset(Object sender, RoutedEventArgs e)
		{

			ClearMarks();
		}

		private void _Normal(Object sender, RoutedEventArgs e)
		{

			// Calling Capture with CaptureMode.None releases any mouse capture.
			Mouse.Capture( sender as Border, CaptureMode.None );
		}

		private void _MouseEnter(Object sender, MouseEventArgs e)
		{

			cursorDot.Visibility = Visibility.Visible;
		}

		private void _MouseLeave(Object sender, MouseEventArgs e)
		{

			cursorDot.Visibility = Visibility.Hidden;
		}

		private void _MouseMove(Object sender, MouseEventArgs e)
		{

			// Centres the dot on the pointer by subtracting half the dot's size, and caps the
			// top-left offset at the ink canvas's size. Example: pointer at (100, 40) with a dot
			// 10 wide gives a margin of (95, 35).
			cursorDot.Margin = new Thickness( Math.Min(e.GetPosition(canvasGrid).X - cursorDot.Width / 2, inkCanvas.ActualWidth), Math.Min(e.GetPosition(canvasGrid).Y - cursorDot.Width / 2, inkCanvas.ActualHeight), 0, 0 );

			// While a line is in progress its end point follows the pointer, so the user sees the
			// line stretch before fixing it.
			if ( _currentLine != null )
			{
				_currentLine.X2 = e.GetPosition(canvasGrid).X;
				_currentLine.Y2 = e.GetPosition(canvasGrid).Y;

				e.Handled = true;
			}
			else if ( !_shiftClickDrawing )
				e.Handled = true;
		}

		private void _KeyDown(Object sender, KeyEventArgs e)
		{

			// The modifiers must be exactly Control, so Ctrl+Shift+Space does not clear the marks.
			if ( Keyboard.Modifiers == ModifierKeys.Control && e.Key == Key.Space )
			{
				ClearMarks();
				e.Handled = true;
			}
			else if ( e.Key == Key.Escape )
			{
				CancelActiveLine();
				e.Handled = true;
			}
		}

		private void _LeftMouseClick(Object sender, MouseButtonEventArgs e)
		{

			// Either shift key counts. A shift-click while a line is active finishes that line at
			// the click point instead of starting shift drawing.
			if ( Keyboard.IsKeyDown( Key.LeftShift ) || Keyboard.IsKeyDown( Key.RightShift ))
			{

				if ( _currentLine != null )
				{
					_currentLine.X2 = e.GetPosition(canvasGrid).X;
					_currentLine.Y2 = e.GetPosition(canvasGrid).Y;
					_currentLine = null;
				}
				else
					_shiftClickDrawing = true;
			}
			else
			{
				// Plain left clicks alternate: the first starts a zero-length line at the click,
				// and the second fixes its end and finishes it.
				if ( _currentLine != null )
				{
					_currentLine.X2 = e.GetPosition(canvasGrid).X;
					_currentLine.Y2 = e.GetPosition(canvasGrid).Y;
					_currentLine = null;
				}
				else
				{
					_currentLine = new Line();
					// The line's look comes from a style resource. FindResource throws if that
					// resource is not found.
					_currentLine.Style = (Style)FindResource( ResourceStrings.ach(544090464) );
					_currentLine.X1 = e.GetPosition(canvasGrid).X;
					_currentLine.Y1 = e.GetPosition(canvasGrid).Y;
					_currentLine.X2 = e.GetPosition(canvasGrid).X;
					_currentLine.Y2 = e.GetPosition(canvasGrid).Y;

					canvasGrid.Children.Add( _currentLine );
					_lines.Add( _currentLine );
				}
			}
		}

		private void _MouseUp(Object sender, MouseButtonEventArgs e)
		{

			// Any mouse-up ends shift drawing but leaves a line in progress untouched, because
			// lines are finished by a click.
			_shiftClickDrawing = false;
		}
		
		private void _RightMouseClick(Object sender, MouseButtonEventArgs e)
		{

			Ellipse holder = new Ellipse();
			holder.Style = (Style)FindResource( ResourceStrings.ach(544090518) );
			// Uses the same centring and capping as the cursor dot. The circle's Width comes from
			// its style, which is why the style is set before this margin is computed.
			holder.Margin = new Thickness(Math.Min(e.GetPosition(canvasGrid).X - holder.Width / 2, inkCanvas.ActualWidth), Math.Min(e.GetPosition(canvasGrid).Y - holder.Width / 2, inkCanvas.ActualHeight), 0, 0);

			canvasGrid.Children.Add( holder );
			_ellipses.Add( holder );
		}
	}
}
