/*
 * Manages one scoreboard window for the control board: which board, theme and opacity it shows,
 * and whether and where it saves PNG screenshots. Setters notify only on a real change, and the
 * class's own handler reacts, so assigning SelectedThemeName or SelectedOpacity is what applies
 * them to the open window. LaunchWindow builds the window from the selected descriptor by
 * reflection, rebuilds the theme list from its merged dictionaries and shows it. Changing the
 * board closes the old window and launches the new one at the same position. Removal and
 * screenshot counting go to the owning ControlBoardViewModel.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Windows.Media;
using io.veltania.wpf.Commands;

namespace FourteenOneEngine {
    public class ScoreboardViewModel : ViewModelBase {
	public static readonly String REG_SCOREBOARD_IMAGE_SAVE_PATH = "ScoreboardScreenshotSavePath";
	public static readonly String REG_SCOREBOARD_IMAGE_SAVE_ENABLED = "ScoreboardScreenshotSaveEnabled";
	public static readonly int DEFAULT_OPACITY = 75;
	
	private Window _scoreboardWindow;
	private ControlBoardViewModel _controlBoardVm;
	private Object _lockObj;
	private ObservableCollection<ScoreboardDescriptor> _descriptors;
	/// <summary>
	/// Theme names read from the current window's merged dictionaries, in order. Their count lets
	/// ChangeThemeCmdExecute tell whether an applied theme copy has been appended.
	/// </summary>
	private ObservableCollection<String> _themes;
	private ScoreboardDescriptor _selectedDescriptor;
	private string _selectedThemeName;
	private int _selectedOpacity;
	private bool _supportsOpacity;
	private string _screenshotFilePath;
	private bool _screenshotEnabled;

	// This ControlBoardView uses this event to handle removal requests forwarded 
	// from removal buttons.
	public event Action<ScoreboardViewModel> RemovalRequested;

	// it seems we need properties so we can bind these to the View
	public Window ScoreboardWindow {
	    get {
		return _scoreboardWindow;
	    }
	}

	public ObservableCollection<ScoreboardDescriptor> Descriptors {
	    get {
		return _descriptors;
	    }
	}

	public ObservableCollection<String> Themes {
	    get {
		return _themes;
	    }
	}

	/// <summary>
	/// Null while no window is open. Otherwise it is read from the window class's
	/// ScoreboardClassAttribute, which must be present.
	/// </summary>
	public ScoreboardType? BoardType {
	    get {
		if (_scoreboardWindow != null)
		    return ((_scoreboardWindow.GetType().GetCustomAttributes(
				typeof(ScoreboardClassAttribute), false)[0] as 
			    ScoreboardClassAttribute).BoardType);
		else
		    return null;
	    }
	}

	public ICommand SelectScreenshotFilePathCmd { get; private set;}
	public ICommand RemoveScoreboardCmd { get; private set;}
	public ICommand ChangeBoardCmd { get; private set;}
	public ICommand ChangeThemeCmd { get; private set;}
	public ICommand FindScoreboardCmd { get; private set;}

	public ScoreboardDescriptor SelectedDescriptor {
	    get { return _selectedDescriptor; }
	    set
	    {
		if (_selectedDescriptor != value)
		{
		    _selectedDescriptor = value;
		    OnPropertyChanged("SelectedDescriptor");
		}
	    }
	}

	public String SelectedThemeName {
	    get { return _selectedThemeName; }
	    set
	    {
		if (_selectedThemeName != value)
		{
		    _selectedThemeName = value;
		    OnPropertyChanged("SelectedThemeName");
		}
	    }
	}

	public int SelectedOpacity {
	    get { return _selectedOpacity; }
	    set
	    {
		if (_selectedOpacity != value)
		{
		    _selectedOpacity = value;
		    OnPropertyChanged("SelectedOpacity");
		}
	    }
	}

	public bool SupportsOpacity {
	    get { return _supportsOpacity; }
	    set
	    {
		if (_supportsOpacity != value)
		{
		    _supportsOpacity = value;
		    OnPropertyChanged("SupportsOpacity");
		}
	    }
	}

	public string ScreenshotFilePath {
	    get { return _screenshotFilePath; }
	    set
	    {
		if (_screenshotFilePath != value)
		{
		    _screenshotFilePath = value;
		    OnPropertyChanged("ScreenshotFilePath");
		}
	    }
	}

	public Boolean ScreenshotEnabled {
	    get { return _screenshotEnabled; }
	    set
	    {
		if (_screenshotEnabled != value)
		{
		    _screenshotEnabled = value;
		    OnPropertyChanged("ScreenshotEnabled");
		}
	    }
	}

	public ScoreboardViewModel(ControlBoardViewModel controlBoardVm) {
	    _controlBoardVm = controlBoardVm;
	    _lockObj = new object();
	    
	    SelectScreenshotFilePathCmd = new RelayCommand(SelectScreenshotFilePathCmdExecute);
	    RemoveScoreboardCmd = new RelayCommand(RemoveScoreboardCmdExecute);
	    ChangeBoardCmd = new RelayCommand<SelectionChangedEventArgs>(ChangeBoardCmdExecute);
	    ChangeThemeCmd = new RelayCommand<SelectionChangedEventArgs>(ChangeThemeCmdExecute);
	    FindScoreboardCmd = new RelayCommand(FindScoreboardCmdExecute);
	   
	    _descriptors = Scoreboards.Instance.AllScoreboards;
	    _themes = new  ObservableCollection<String>();

	    // Set before the handler is subscribed below, so this notification reaches no handler and
	    // nothing is applied to a window.
	    SelectedOpacity = 100;
	    ScreenshotEnabled = false;

	    PropertyChanged += ScoreboardViewModel_PropertyChanged;
	} // public ScoreboardViewModel() ...


	/// <summary>
	/// Handles this object's own notifications. A null descriptor leaves SupportsOpacity as it was.
	/// </summary>
	void ScoreboardViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e) {
	    if (e.PropertyName == "SelectedDescriptor") {
		if (SelectedDescriptor != null)
		    SupportsOpacity = SelectedDescriptor.SupportsOpacity;
	    } else if  (e.PropertyName == "SelectedThemeName") {
		ChangeThemeCmd.Execute(null);
	    } else if (e.PropertyName == "SelectedOpacity") {
		if (_scoreboardWindow != null) {
		    ((IScoreboard) _scoreboardWindow).SetOpacity(SelectedOpacity);
		    TakeScreenshotIfEnabled ();
		}
	    } else if (e.PropertyName == "ScreenshotEnabled") {
		// Only switching on is checked. A null or file-name-only path gives no usable directory,
		// which Directory.Exists rejects, so the flag is reset. That second notification carries
		// false and does nothing more.
		if (ScreenshotEnabled) {
		    String path = Path.GetDirectoryName(ScreenshotFilePath);
		    if (!Directory.Exists (path)) {
			ScreenshotEnabled = false;
			MessageBox.Show(
			    String.Format("The path '{0}' doesn't exist. Enter a valid path or disable screenshot saving.",ScreenshotFilePath), 
			    "Error", MessageBoxButton.OK, MessageBoxImage.Error);		    
		    }
		}
	    }
	}

	/// <summary>
	/// Offers a save dialog prefilled with the current file name, or with the owner's default for
	/// this board. The chosen path is accepted only when the owner reports that no other scoreboard
	/// uses it.
	/// </summary>
	public void SelectScreenshotFilePathCmdExecute() {
	    Microsoft.Win32.SaveFileDialog dlg = new Microsoft.Win32.SaveFileDialog();
	    var fi = (!string.IsNullOrEmpty(this.ScreenshotFilePath) ? new FileInfo(this.ScreenshotFilePath): null);

	    dlg.AddExtension = true;
	    // The starting folder is always FourteenOneEngine under the user's documents, whatever
	    // directory the current path has.
	    dlg.InitialDirectory = System.Environment.GetFolderPath(
		System.Environment.SpecialFolder.Personal) + "\\FourteenOneEngine";
	    dlg.DefaultExt = ".png";
	    dlg.Filter = "PNG files (*.png)|*.png|All files (*.*)|*.*";
	    dlg.FileName = (fi != null ? fi.Name : this._controlBoardVm.ChooseDefaultScreenshotFilename(this));

	    var result = dlg.ShowDialog();
	    if (result != null && result == true) {
		var fileAlreadyExists = this._controlBoardVm.IsScreenshotFilepathAlreadyUsed(this, dlg.FileName); 
		if (!fileAlreadyExists) {
		    this.ScreenshotFilePath = dlg.FileName;
		} else {
		    MessageBox.Show(
			String.Format("The file path '{0}' is already used by another scoreboard. Enter a different file path.",dlg.FileName), 
			"Error", MessageBoxButton.OK, MessageBoxImage.Error);		    
		}
	    } else {
		// user cancelled.
	    }
	}
	void RemoveScoreboardCmdExecute ()
        {
	    if (_scoreboardWindow != null) {
		// when we close the window, we'll not get a chance to changed the selected
		// ScreenshotFilePath several paragraphs from now when RemovalRequested() is executed.
		// so we'll do this preemptively
		this.SelectedDescriptor = null;
		// The board's SelectionChanged may already have closed the window on that change.
		_scoreboardWindow?.Close ();
	    }

	    // Let our owner decide what to do about this.
	    if (RemovalRequested != null) {
		RemovalRequested (this);
	    }
        }
	/// <summary>
	/// Captures the old window's position, closes the window and launches the currently selected
	/// board there. With no selection, no new window opens.
	/// </summary>
	void ChangeBoardCmdExecute (SelectionChangedEventArgs args)
        {
	    double? top = null;
	    double? left = null;

	    if (_scoreboardWindow != null) {
		// find current positions before closing the window
		top = _scoreboardWindow.Top;
		left = _scoreboardWindow.Left;
		_scoreboardWindow.Close ();
	    }

	    // then open new scoreboard window (default size and position and
	    // not connected to user-accessible data)
	    LaunchWindow (top, left);
        }
	/// <summary>
	/// Each window's merged dictionaries start as one per theme, matching _themes. Applying a theme
	/// appends a second reference to the chosen dictionary, and it takes effect because later
	/// merged dictionaries win resource lookups. With 3 themes, picking B gives 4 entries. Picking
	/// C next finds 4 &gt; 3, removes one occurrence of the dictionary at the end, then appends C.
	/// </summary>
	void ChangeThemeCmdExecute (SelectionChangedEventArgs args)
        {
	    if (_scoreboardWindow != null && SelectedThemeName != null) {
		if (_scoreboardWindow.Resources.MergedDictionaries.Count > _themes.Count)
		{
		    ResourceDictionary md = _scoreboardWindow.Resources.MergedDictionaries.Last();
		    _scoreboardWindow.Resources.MergedDictionaries.Remove(md);
		}
		// Matches on each dictionary's themeName entry. An unknown name appends nothing, so no
		// override is applied.
		ResourceDictionary newMd = _scoreboardWindow.Resources.MergedDictionaries.FirstOrDefault(
		    (md) => (String)(md["themeName"]) == this.SelectedThemeName
		);
		if (newMd != null)
		    _scoreboardWindow.Resources.MergedDictionaries.Add(newMd);
		// Width or Height is NaN when not set explicitly, and TakeScreenshotIfEnabled sizes its
		// bitmap from them, so this waits until both are numeric.
		if (!Double.IsNaN(_scoreboardWindow.Width) && !Double.IsNaN(_scoreboardWindow.Height))
			this._controlBoardVm.TakeScreenshotOfScoreboard(this);
	    }
        }

	/// <summary>
	/// Restores the window from minimized or maximized, places it 25 units right of and below the
	/// main window's corner, and focuses it.
	/// </summary>
	void FindScoreboardCmdExecute ()
        {
	    if (_scoreboardWindow != null) {
		_scoreboardWindow.WindowState = WindowState.Normal;
		_scoreboardWindow.Top = Application.Current.MainWindow.Top + 25;
		_scoreboardWindow.Left = Application.Current.MainWindow.Left + 25;
		_scoreboardWindow.Activate ();
	    }
        }

	/// <summary>
	/// Saves only when the owner is past initialization with screenshots on, this board's flag is
	/// set and a window exists. There are up to 3 attempts: an IOException is counted, waits 50 ms
	/// and retries. Success, a missing directory or any other exception ends the loop; the last two
	/// also switch the flag off. A file locked twice and then free gives two I/O error counts and
	/// one screenshot. Three locks give one not-taken count.
	/// </summary>
	public void TakeScreenshotIfEnabled() {
	    if (!this._controlBoardVm.InInitializationPhase &&
	        this._controlBoardVm.ScoreboardsScreenshotsEnabled &&
		this.ScreenshotEnabled &&
		this._scoreboardWindow != null) {
		
		bool taken = false;
		int tries = 3;

		while(tries-- > 0) {
		    try {
			String path = Path.GetDirectoryName(ScreenshotFilePath);
			if (Directory.Exists (path)) {
			    // Renders the window at 96 DPI into a bitmap of its Width by Height, converted to
			    // whole pixels. File.Create overwrites any earlier image.
			    var target = new RenderTargetBitmap(Convert.ToInt32(_scoreboardWindow.Width), 
				                                 Convert.ToInt32(_scoreboardWindow.Height),
								 96d, 96d, PixelFormats.Pbgra32);
			    target.Render(_scoreboardWindow);
			    PngBitmapEncoder png = new PngBitmapEncoder();
			    png.Frames.Add(BitmapFrame.Create(target));
			    using (Stream stm = File.Create(ScreenshotFilePath)) {
				png.Save(stm);
			    }
			    _controlBoardVm.IncrementScreenshotCount();
                	    taken = true;
			    break;
			} else {
			    ScreenshotEnabled = false;
			    MessageBox.Show(
				String.Format("Error saving screenshot of scoreboard '{0}' to path: '{1}'. The directory does not exists. The screenshot function for this scoreboard has been disabled.", 
					      SelectedDescriptor.Name,
					      ScreenshotFilePath),
				"Error", MessageBoxButton.OK, MessageBoxImage.Error);		    
			}
		    } catch (IOException) {
			_controlBoardVm.IncrementScreenshotIoErrorCount();
			Thread.Sleep(50);
			continue;
		    } catch (Exception ex) {
			ScreenshotEnabled = false;
			MessageBox.Show(
		            String.Format("Error saving screenshot of scoreboard '{0}' to path: '{1}'. {2}:{3}", 
					  SelectedDescriptor.Name,
					  ScreenshotFilePath,
					  ex.GetType().Name,
					  ex.Message), 
		            "Error", MessageBoxButton.OK, MessageBoxImage.Error);		    
                    }
		    // Reached after a missing directory or a non-I/O exception. The IOException path skips
		    // it with continue.
		    break;
		}
		if (!taken) 
		    _controlBoardVm.IncrementScreenshotNotTaken();
	    }
	}

	// do not move the window 
	public void LaunchWindow() {
	    LaunchWindow(null, null);
	}	

	// move the window to position (top, left) before showing it
	public void LaunchWindow(double? top, double? left) {
	    if (SelectedDescriptor != null) {
		Type boardWindowType = ScoreboardDescriptor.GetScoreboardTypeWithIdentifier(SelectedDescriptor.Id);
		// Created through the board class's parameterless constructor and bound to the control
		// board view model. The board's ScreenshotUpdateRequested event calls
		// TakeScreenshotIfEnabled.
		_scoreboardWindow = (Window) Activator.CreateInstance(boardWindowType);
		_scoreboardWindow.DataContext = _controlBoardVm;
		((IScoreboard) _scoreboardWindow).ScreenshotUpdateRequested += TakeScreenshotIfEnabled;
		// A board closed by its own window is dropped, so it is neither saved nor screenshot.
		_scoreboardWindow.Closed += (sender, e) => { if (_scoreboardWindow == sender) _scoreboardWindow = null; };
		if (top != null)
		    _scoreboardWindow.Top = (double) top;
		if (left != null)
		    _scoreboardWindow.Left = (double) left;
			// size and position must be set first, because the scoreboard screenshot hardcodes these numbers,
			// for exact aspect ratio preservation in the screenshot.

			string saveSelTheme = SelectedThemeName;
			// Nulling first makes the later assignment a real change, so the setter notifies and
			// the theme is applied to the new window even when the name is unchanged. The null
			// itself makes ChangeThemeCmdExecute return early.
			SelectedThemeName = null;
			_themes.Clear();
			List<String> inThemes = _scoreboardWindow.Resources.MergedDictionaries.Select(
				(md) => (String)(md["themeName"])).ToList();
			inThemes.ForEach(t => _themes.Add(t));
			// test for a valid SelectedThemeName.
			// if we didn't abort above with ChangeThemeCmd.Execute, then
			// SelectedThemeName is null.  Pick the first theme as default.
			if (inThemes.Count > 0 && SelectedThemeName != null) {
				ChangeThemeCmd.Execute(null);
			} else if (inThemes.Count > 0 && SelectedThemeName == null) {
				// The previous theme is kept when the new board has it; otherwise its first theme
				// is used. With 'Dark' before and themes [Light, Dark], Dark stays, and with only
				// [Light], Light is used. A board with no themes leaves the name null.
				if (inThemes.Contains(saveSelTheme))
					SelectedThemeName = saveSelTheme;
				else
					SelectedThemeName = inThemes[0];
			}
		((IScoreboard) _scoreboardWindow).SetOpacity(SelectedOpacity);
		// Opacity is applied before Show, so the window first appears with it.
		_scoreboardWindow.Show ();
	    }
	}
    }
}
