/*
 * Keeps the control board's bindable state and builds it in the right order. Each property setter
 * stores a new value only when it differs from the current one, and only then raises
 * PropertyChanged with the property's name, so bound views update only on real changes. The
 * constructor must run first, on the thread whose dispatcher it captures. It creates the
 * persistence manager, the shot stopwatch, the network messaging component with its event
 * handlers, both player view models, every command, the stats and logo lists and the version text,
 * then attaches change handlers and calls RecalculateState. Initialize runs afterwards: it picks
 * the full input mode, loads defaults, restores saved state, starts two endless loops that post a
 * blink toggle and a timer update to the dispatcher, and then clears the initialization flag.
 */
using System;
using System.Windows;
using System.Collections.ObjectModel;
using System.Windows.Threading;
using System.Threading.Tasks;
using System.Threading;
using System.Windows.Media;
using FourteenOneEngine.ScoreBoards;
using FourteenOneEngine.Resources;
using Microsoft.Win32;
using ColorPickerWPF;
using FourteenOneEngine.Serialization;
using FourteenOneEngine.Util;
using ca.veltania.wpf.Controls;
using System.Reflection;
using Scoreboard.App;
using io.veltania.wpf.Commands;

namespace FourteenOneEngine
{
  public partial class ControlBoardViewModel : ViewModelBase
  {
    /// <summary>
    /// The != guard on strings compares their contents, not their references, so assigning an equal
    /// string built elsewhere raises no notification.
    /// </summary>
    public string LastEventDescription
    {
        get { return _lastEventDescription; }
        set
        {
            if (_lastEventDescription != value)
            {
                _lastEventDescription = value;
                OnPropertyChanged("LastEventDescription");
            }
        }
    }

    public string NextEventDescription
    {
        get { return _nextEventDescription; }
        set
        {
            if (_nextEventDescription != value)
            {
                _nextEventDescription = value;
                OnPropertyChanged("NextEventDescription");
            }
        }
    }

    /// <summary>
    /// Stored as given; this setter checks no range, so zero or negative counts pass through
    /// unchanged.
    /// </summary>
    public int BallsLeft
    {
        get { return _ballsLeft; }
        set
        {
            if (_ballsLeft != value)
            {
                _ballsLeft = value;
                OnPropertyChanged("BallsLeft");
            }
        }
    }

    /// <summary>
    /// A plain flag. Changing it only raises a notification here; nothing in this setter starts or
    /// stops screenshots.
    /// </summary>
    public bool ScoreboardsScreenshotsEnabled
    {
        get { return _scoreboardsScreenshotsEnabled;  }
        set
        {
            if (_scoreboardsScreenshotsEnabled != value)
            {
                _scoreboardsScreenshotsEnabled = value;
                OnPropertyChanged("ScoreboardsScreenshotsEnabled");
            }
        }
    }

    /// <summary>
    /// Flipped by the first loop started in Initialize, about every 800 ms. Each flip raises a
    /// notification, so anything bound to it changes state twice in each cycle of roughly 1.6 s.
    /// </summary>
    public bool Blinker
    {
        get { return _blinker; }
        set
        {
            if (_blinker != value)
            {
                _blinker = value;
                OnPropertyChanged("Blinker");
            }
        }
    }

    /// <summary>
    /// Independent of IsPresentedMatchStartTimeParsable: setting this string does not update that
    /// flag, so the two stay consistent only if callers set both.
    /// </summary>
    public string PresentedMatchStartTime
    {
        get { return _presentedMatchStartTime; }
        set
        {
            if (_presentedMatchStartTime != value)
            {
                _presentedMatchStartTime = value;
                OnPropertyChanged("PresentedMatchStartTime");
            }
        }
    }

    public bool IsPresentedMatchStartTimeParsable
    {
        get { return _isPresentedMatchStartTimeParsable; }
        set
        {
            if (_isPresentedMatchStartTimeParsable != value)
            {
                _isPresentedMatchStartTimeParsable = value;
                OnPropertyChanged("IsPresentedMatchStartTimeParsable");
            }
        }
    }

    public string PresentedMatchDate
    {
        get { return _presentedMatchDate; }
        set
        {
            if (_presentedMatchDate != value)
            {
                _presentedMatchDate = value;
                OnPropertyChanged("PresentedMatchDate");
            }
        }
    }

    public string EventText
    {
        get { return _eventText; }
        set
        {
            if (_eventText != value)
            {
                _eventText = value;
                OnPropertyChanged("EventText");
            }
        }
    }

    public string AdditionalText
    {
        get { return _additionalText; }
        set
        {
            if (_additionalText != value)
            {
                _additionalText = value;
                OnPropertyChanged("AdditionalText");
            }
        }
    }

    public bool IsEvenMatch
    {
        get { return _isEvenMatch; }
        set
        {
            if (_isEvenMatch != value)
            {
                _isEvenMatch = value;
                OnPropertyChanged("IsEvenMatch");
            }
        }
    }

    /// <summary>
    /// Nullable comparison treats two nulls as equal, so setting null when the value is already
    /// null raises nothing, while null to a TimeSpan of zero counts as a change.
    /// </summary>
    public TimeSpan? CountdownToEventStart
    {
        get { return _countdownToEventStart; }
        set
        {
            if (_countdownToEventStart != value)
            {
                _countdownToEventStart = value;
                OnPropertyChanged("CountdownToEventStart");
            }
        }
    }

    /// <summary>
    /// Created once in the constructor, before UpdateStatsShowing runs. Being an auto-property with
    /// a private setter, it raises no change notification, so bindings depend on the collection's
    /// own change events.
    /// </summary>
    public ObservableCollection<PlayerStatistic> StatsToShow { get; private set; }


    /// <summary>
    /// Stored unchecked; zero or negative minimums are kept as given.
    /// </summary>
    public int MinRunForInclusionInRunsStat
    {
      get { return _minRunForInclusionInRunsStat; }
      set
      {
        if (_minRunForInclusionInRunsStat != value)
        {
          _minRunForInclusionInRunsStat = value;
          OnPropertyChanged("MinRunForInclusionInRunsStat");
        }
      }
    }


    /// <summary>
    /// Like the other Show flags in this class, this setter only stores the flag and notifies;
    /// nothing in it acts on the value.
    /// </summary>
    public bool ShowCountdownToMatchStart
    {
        get { return _showCountdownToMatchStart; }
        set
        {
            if (_showCountdownToMatchStart != value)
            {
                _showCountdownToMatchStart = value;
                OnPropertyChanged("ShowCountdownToMatchStart");
            }
        }
    }

    public bool ShowAdditionalText
    {
        get { return _showAdditionalText; }
        set
        {
            if (_showAdditionalText != value)
            {
                _showAdditionalText = value;
                OnPropertyChanged("ShowAdditionalText");
            }
        }
    }

    public bool ShowCountryFlagOnPresentationBoards
    {
        get { return _showCountryFlagOnPresentationBoards; }
        set
        {
            if (_showCountryFlagOnPresentationBoards != value)
            {
                _showCountryFlagOnPresentationBoards = value;
                OnPropertyChanged("ShowCountryFlagOnPresentationBoards");
            }
        }
    }


    /// <summary>
    /// System.Tuple does not overload ==, so this guard compares references. A new tuple holding
    /// the same two strings still counts as a change and raises a notification. Only picking the
    /// same instance, such as an entry from _presentationLogos, is ignored.
    /// </summary>
    public Tuple<string, string> SelectedPresentationLogo
    {
        get { return _selectedPresentationLogo; }
        set
        {
            if (_selectedPresentationLogo != value)
            {
                _selectedPresentationLogo = value;
                OnPropertyChanged("SelectedPresentationLogo");
            }
        }
    }

    /// <summary>
    /// Style is a reference type without an equality operator, so only assigning the same Style
    /// instance is ignored.
    /// </summary>
    public Style SelectedPresentationLogoStyle
    {
        get { return _selectedPresentationLogoStyle; }
        set
        {
            if (_selectedPresentationLogoStyle != value)
            {
                _selectedPresentationLogoStyle = value;
                OnPropertyChanged("SelectedPresentationLogoStyle");
            }
        }
    }


    public bool ShowCountryFlags
    {
        get { return _showCountryFlags; }
        set
        {
            if (_showCountryFlags != value)
            {
                _showCountryFlags = value;
                OnPropertyChanged("ShowCountryFlags");
            }
        }
    }

    public bool ShowNickname
    {
        get { return _showNickname; }
        set
        {
            if (_showNickname != value)
            {
                _showNickname = value;
                OnPropertyChanged("ShowNickname");
            }
        }
    }

    public bool ShowRankingHandicap
    {
        get { return _showRankingHandicap; }
        set
        {
            if (_showRankingHandicap != value)
            {
                _showRankingHandicap = value;
                OnPropertyChanged("ShowRankingHandicap");
            }
        }
    }

    /// <summary>
    /// Works together with ShowShotTimerConditional and ShowShotTimerThreshold, but each of the
    /// three setters stores and notifies on its own without touching the others.
    /// </summary>
    public bool ShowShotTimer
    {
        get { return _showShotTimer; }
        set
        {
            if (_showShotTimer != value)
            {
                _showShotTimer = value;
                OnPropertyChanged("ShowShotTimer");
            }
        }
    }

    public bool ShowShotTimerConditional
    {
        get { return _showShotTimerConditional; }
        set
        {
            if (_showShotTimerConditional != value)
            {
                _showShotTimerConditional = value;
                OnPropertyChanged("ShowShotTimerConditional");
            }
        }
    }

    /// <summary>
    /// Seconds, which are compared with CurrentShotTimer. This is accepted unchecked. Zero and
    /// negative values are stored as given.
    /// </summary>
    public long ShowShotTimerThreshold
    {
        get { return _showShotTimerThreshold; }
        set
        {
            if (_showShotTimerThreshold != value)
            {
                _showShotTimerThreshold = value;
                OnPropertyChanged("ShowShotTimerThreshold");
            }
        }
    }

    public bool ShowShotTimeAverage
    {
        get { return _showShotTimeAverage; }
        set
        {
            if (_showShotTimeAverage != value)
            {
                _showShotTimeAverage = value;
                OnPropertyChanged("ShowShotTimeAverage");
            }
        }
    }

    public bool ShowShotTimeAverageBetweenRack
    {
        get { return _showShotTimeAverageBetweenRack; }
        set
        {
            if (_showShotTimeAverageBetweenRack != value)
            {
                _showShotTimeAverageBetweenRack = value;
                OnPropertyChanged("ShowShotTimeAverageBetweenRack");
            }
        }
    }

    public bool ShowMatchDuration
    {
        get { return _showMatchDuration; }
        set
        {
            if (_showMatchDuration != value)
            {
                _showMatchDuration = value;
                OnPropertyChanged("ShowMatchDuration");
            }
        }
    }

    public bool ShowMatchDurationBetweenRack
    {
        get { return _showMatchDurationBetweenRack; }
        set
        {
            if (_showMatchDurationBetweenRack != value)
            {
                _showMatchDurationBetweenRack = value;
                OnPropertyChanged("ShowMatchDurationBetweenRack");
            }
        }
    }

    public bool EnablePointerCanvas
    {
      get { return _enablePointerCanvas; }
      set
      {
        if (_enablePointerCanvas != value)
        {
          _enablePointerCanvas = value;
          OnPropertyChanged("EnablePointerCanvas");
        }
      }
    }

    /// <summary>
    /// Color is a value type compared by its channel values, so assigning an equal color built anew
    /// raises no notification.
    /// </summary>
    public Color PointerColor
    {
      get { return _pointerColor ; }
      set
      {
        if (_pointerColor != value)
        {
          _pointerColor = value;
          OnPropertyChanged("PointerColor");
        }
      }
    }

    public bool ShowPlayingFor
    {
        get { return _showPlayingFor; }
        set
        {
            if (_showPlayingFor != value)
            {
                _showPlayingFor = value;
                OnPropertyChanged("ShowPlayingFor");
            }
        }
    }

    public bool ShowPlayingForConditional
    {
        get { return _showPlayingForConditional; }
        set
        {
            if (_showPlayingForConditional != value)
            {
                _showPlayingForConditional = value;
                OnPropertyChanged("ShowPlayingForConditional");
            }
        }
    }

    /// <summary>
    /// Stored unchecked like ShowShotTimerThreshold; zero and negative values are kept as given.
    /// </summary>
    public long ShowPlayingForThreshold
    {
        get { return _showPlayingForThreshold; }
        set
        {
            if (_showPlayingForThreshold != value)
            {
                _showPlayingForThreshold = value;
                OnPropertyChanged("ShowPlayingForThreshold");
            }
        }
    }

    public bool ShowStatGlimpse
    {
        get { return _showStatGlimpse; }
        set
        {
            if (_showStatGlimpse != value)
            {
                _showStatGlimpse = value;
                OnPropertyChanged("ShowStatGlimpse");
            }
        }
    }

    /// <summary>
    /// The label and the two per-player values below are separate properties, each notifying on its
    /// own, so a view may briefly show a new label with old values while they are set one after
    /// another.
    /// </summary>
    public string StatGlimpseLabel
    {
      get { return _statGlimpseLabel; }
      set
      {
        if (_statGlimpseLabel != value)
        {
          _statGlimpseLabel = value;
          OnPropertyChanged("StatGlimpseLabel");
        }
      }
    }

    public string StatGlimpseValue_Player1
    {
      get { return _statGlimpseValue_Player1; }
      set
      {
        if (_statGlimpseValue_Player1 != value)
        {
          _statGlimpseValue_Player1 = value;
          OnPropertyChanged("StatGlimpseValue_Player1");
        }
      }
    }

    public string StatGlimpseValue_Player2
    {
      get { return _statGlimpseValue_Player2; }
      set
      {
        if (_statGlimpseValue_Player2 != value)
        {
          _statGlimpseValue_Player2 = value;
          OnPropertyChanged("StatGlimpseValue_Player2");
        }
      }
    }

    public bool ShowStatsDependentOnShotTime
    {
      get { return _showStatsDependentOnShotTime; }
      set
      {
        if (_showStatsDependentOnShotTime != value)
        {
          _showStatsDependentOnShotTime = value;
          OnPropertyChanged("ShowStatsDependentOnShotTime");
        }
      }
    }

    public bool ShowStatsDependentOnShotIntent
    {
      get { return _showStatsDependentOnShotIntent; }
      set
      {
        if (_showStatsDependentOnShotIntent != value)
        {
          _showStatsDependentOnShotIntent = value;
          OnPropertyChanged("ShowStatsDependentOnShotIntent");
        }
      }
    }

    public bool ShowMatchDurationOnStatsBoards
    {
      get { return _showMatchDurationOnStatsBoards; }
      set
      {
        if (_showMatchDurationOnStatsBoards != value)
        {
          _showMatchDurationOnStatsBoards = value;
          OnPropertyChanged("ShowMatchDurationOnStatsBoards");
        }
      }
    }



    /// <summary>
    /// Same reference comparison as SelectedPresentationLogo: an equal but new tuple still raises a
    /// notification.
    /// </summary>
    public Tuple<string, string> SelectedStatsLogo
    {
      get { return _selectedStatsLogo; }
      set
      {
        if (_selectedStatsLogo != value)
        {
          _selectedStatsLogo = value;
          OnPropertyChanged("SelectedStatsLogo");
        }
      }
    }

    public Style SelectedStatsLogoStyle
    {
      get { return _selectedStatsLogoStyle; }
      set
      {
        if (_selectedStatsLogoStyle != value)
        {
          _selectedStatsLogoStyle = value;
          OnPropertyChanged("SelectedStatsLogoStyle");
        }
      }
    }

    public bool ShowCountryFlagsOnFullScreenBoards
    {
      get { return _showCountryFlagsOnFullScreenBoards; }
      set
      {
        if (_showCountryFlagsOnFullScreenBoards != value)
        {
          _showCountryFlagsOnFullScreenBoards = value;
          OnPropertyChanged("ShowCountryFlagsOnFullScreenBoards");
        }
      }
    }

    public bool ShowShotTimerOnFullScreenBoards
    {
      get { return _showShotTimerOnFullScreenBoards; }
      set
      {
        if (_showShotTimerOnFullScreenBoards != value)
        {
          _showShotTimerOnFullScreenBoards = value;
          OnPropertyChanged("ShowShotTimerOnFullScreenBoards");
        }
      }
    }

    public bool ShowMatchDurationOnFullScreenBoards
    {
      get { return _showMatchDurationOnFullScreenBoards; }
      set
      {
        if (_showMatchDurationOnFullScreenBoards != value)
        {
          _showMatchDurationOnFullScreenBoards = value;
          OnPropertyChanged("ShowMatchDurationOnFullScreenBoards");
        }
      }
    }

    public bool ShowShotTimeAverageOnFullScreenBoards
    {
      get { return _showShotTimeAverageOnFullScreenBoards; }
      set
      {
        if (_showShotTimeAverageOnFullScreenBoards != value)
        {
          _showShotTimeAverageOnFullScreenBoards = value;
          OnPropertyChanged("ShowShotTimeAverageOnFullScreenBoards");
        }
      }
    }

    public bool ShowStatsDependentOnShotIntentOnFullScreenBoards
    {
      get { return _showStatsDependentOnShotIntentOnFullScreenBoards; }
      set
      {
        if (_showStatsDependentOnShotIntentOnFullScreenBoards != value)
        {
          _showStatsDependentOnShotIntentOnFullScreenBoards = value;
          OnPropertyChanged("ShowStatsDependentOnShotIntentOnFullScreenBoards");
        }
      }
    }

    /// <summary>
    /// Incrementing with ++ goes through this setter, so each increment raises one notification.
    /// </summary>
    public int ScreenshotCount
    {
      get { return _screenshotCount; }
      set
      {
        if (_screenshotCount != value)
        {
          _screenshotCount = value;
          OnPropertyChanged("ScreenshotCount");
        }
      }
    }

    /// <summary>
    /// Stored unchecked; the setter neither caps nor resets the count.
    /// </summary>
    public int ScreenshotIoErrorCount
    {
      get { return _screenshotIoErrorCount; }
      set
      {
        if (_screenshotIoErrorCount != value)
        {
          _screenshotIoErrorCount = value;
          OnPropertyChanged("ScreenshotIoErrorCount");
        }
      }
    }

    public int ScreenshotNotTakenCount
    {
      get { return _screenshotNotTakenCount; }
      set
      {
        if (_screenshotNotTakenCount != value)
        {
          _screenshotNotTakenCount = value;
          OnPropertyChanged("ScreenshotNotTakenCount");
        }
      }
    }

    /// <summary>
    /// The constructor assigns null here. If the backing field still holds its default null at that
    /// point, the guard makes the assignment raise nothing.
    /// </summary>
    public RemoteMatchStateViewModel ObservedMatch
        {
      get { return _observedMatch; }
      set
      {
        if (_observedMatch != value)
        {
          _observedMatch = value;
          OnPropertyChanged("ObservedMatch");
        }
      }
    }

    public RemoteMatchStateViewModel SelectedRemoteMatch
    {
      get { return _selectedRemoteMatch; }
      set
      {
        if (_selectedRemoteMatch != value)
        {
          _selectedRemoteMatch = value;
          OnPropertyChanged("SelectedRemoteMatch");
        }
      }
    }

    /// <summary>
    /// The constructor fills the backing field directly, so no notification goes out at
    /// construction. Replacing the collection later through this setter compares references and
    /// notifies bindings of the new instance.
    /// </summary>
    public ObservableCollection<LogEntry> LocalAreaNetworkLogEntries
    {
    get { return _localAreaNetworkLogEntries; }
    set
      {
        if (_localAreaNetworkLogEntries != value)
        {
          _localAreaNetworkLogEntries = value;
          OnPropertyChanged("LocalAreaNetworkLogEntries");
        }
      }
    }

    /// <summary>
    /// Nullable DateTime comparison: null to null is no change, and any change of value, including
    /// from null, notifies.
    /// </summary>
    public DateTime? LastStateSaveTime
    {
      get { return _lastStateSaveTime; }
      set
      {
        if (_lastStateSaveTime != value)
        {
          _lastStateSaveTime = value;
          OnPropertyChanged("LastStateSaveTime");
        }
      }
    }

    /// <summary>
    /// Takes the window as the view. The view model must be built on that window's UI thread,
    /// because its dispatcher is captured here and used for every update posted from the background
    /// loops.
    /// </summary>
    public ControlBoardViewModel(Window view)
    {
        // Dispatcher.CurrentDispatcher returns the dispatcher of the calling thread, so Blinker
        // and UpdateTimer later run on the thread that ran this constructor.
        _dispatcher = Dispatcher.CurrentDispatcher;
        _view = view;

        _persManager = new PersistenceManager();
        _shotTimer = new EventedStopwatch();
        // Set before any handler is attached and before RecalculateState runs. It stays true until
        // Initialize finishes, so other code can read it to tell startup work from user actions.
        _inInitializationPhase = true;

        _lanRemoteMatches = new ObservableCollection<RemoteMatchStateViewModel>();

        // Created before the messaging component and before the first
        // AddLocalAreaNetworkLoggingLine call below.
        _localAreaNetworkLogEntries = new ObservableCollection<LogEntry>();

          _localNetworkMessaging = new LocalAreaNetworkMessaging();
        // Every messaging event is wired to a handler of this class right after the component is
        // created, before any discovery or advertising is turned on by code in this file.
        _localNetworkMessaging.DiscoveryUdpServiceCreating += _localNetworkMessaging_DiscoveryUdpServiceCreating;
        _localNetworkMessaging.DiscoveryTurnedOn += _localNetworkMessaging_DiscoveryTurnedOn;
        _localNetworkMessaging.DiscoveryTurnedOff += _localNetworkMessaging_DiscoveryTurnedOff;
        _localNetworkMessaging.MatchStateListenerTcpListenerCreating += _localNetworkMessaging_MatchStateListenerTcpListenerCreating;
        _localNetworkMessaging.InterestAdvertisingTurnedOn += _localNetworkMessaging_InterestAdvertisingTurnedOn;
        _localNetworkMessaging.InterestAdvertisingTurnedOff += _localNetworkMessaging_InterestAdvertisingTurnedOff;
        _localNetworkMessaging.EndOfInterestAdvertised += _localNetworkMessaging_EndOfInterestAdvertised;
        _localNetworkMessaging.NewRemoteInterestDiscovered += _localNetworkMessaging_NewRemoteInterestDiscovered;
        _localNetworkMessaging.RemoteInterestHasEnded += _localNetworkMessaging_RemoteInterestHasEnded;
        _localNetworkMessaging.InterestBroadcasted += _localNetworkMessaging_InterestBroadcasted;
        _localNetworkMessaging.MatchStateSent += _localNetworkMessaging_MatchStateSent;
        _localNetworkMessaging.MatchStateReceived += _localNetworkMessaging_MatchStateReceived;
        _localNetworkMessaging.DiscoveryError += _localNetworkMessaging_DiscoveryError;
        _localNetworkMessaging.MatchStateReceivingError += _localNetworkMessaging_MatchStateReceivingError;
        _localNetworkMessaging.MatchStateSendingError += _localNetworkMessaging_MatchStateSendingError;
        _localNetworkMessaging.MatchStateListenerError += _localNetworkMessaging_MatchStateListenerError;
        _localNetworkMessaging.InterestAdvertisingError += _localNetworkMessaging_InterestAdvertisingError;
        _localNetworkMessaging.EndOfInterestAdvertisingError += _localNetworkMessaging_EndOfInterestAdvertisingError;
        AddLocalAreaNetworkLoggingLine("Local area network messaging component created.");
        // Runs after the handlers are attached and the first log line is written.
        ObtainLocalNetworkIpAddress();

        CountryFlagsCollection = new ObservableCollection<CountryInfo>();

        // Both players get a reference back to this view model. Their PropertyChanged handlers are
        // attached only near the end of the constructor, so changes they make during construction
        // go unobserved.
        PlayerVm_1 = new PlayerViewModel(this, PlayerPositionTag.ONE);
        PlayerVm_2 = new PlayerViewModel(this, PlayerPositionTag.TWO);

        ScoreboardVms = new ObservableCollection<ScoreboardViewModel>();

        // Commands created with a can-execute delegate expose that check to bound controls. Those
        // created with only an execute delegate pass no check in.
        NextRackCmd = new RelayCommand(NextRackCmdExecute, NextRackCmdCanExecute);
        PlayerSwitchDoneCmd = new RelayCommand(PlayerSwitchDoneCmdExecute,
        PlayerSwitchDoneCanExecute);
        ShotFiredCmd = new RelayCommand(ShotFiredCmdExecute, ShotFiredCmdCanExecute);
        TimerCmd = new RelayCommand(TimerCmdExecute);
        Makes1BallCmd = new RelayCommand(Makes1BallCmdExecute, Makes1BallCmdCanExecute);
        Makes2BallsCmd = new RelayCommand(Makes2BallsCmdExecute, Makes2BallsCmdCanExecute);
        Makes3BallsCmd = new RelayCommand(Makes3BallsCmdExecute, Makes3BallsCmdCanExecute);
        Makes4BallsCmd = new RelayCommand(Makes4BallsCmdExecute, Makes4BallsCmdCanExecute);
        Makes5BallsCmd = new RelayCommand(Makes5BallsCmdExecute, Makes5BallsCmdCanExecute);
        NoBallCmd = new RelayCommand(LegalShotNoBallCmdExecute, LegalShotNoBallCmdCanExecute);
        FoulCmd = new RelayCommand(FoulCmdExecute, FoulCmdCanExecute);
        LegalSafeCmd = new RelayCommand(LegalSafeCmdExecute, LegalSafeCmdCanExecute);
        FoulOnSafeCmd = new RelayCommand(FoulOnSafeCmdExecute, FoulOnSafeCmdCanExecute);
        FoulIntentionalCmd = new RelayCommand(FoulIntentionalCmdExecute, FoulIntentionalCmdCanExecute);
        BreakFoulCmd = new RelayCommand(BreakFoulCmdExecute, BreakFoulCmdCanExecute);
        AcceptBreakFoulAndContinueCmd = new RelayCommand(AcceptBreakFoulAndContinueCmdExecute, AcceptBreakFoulAndContinueCmdCanExecute);
        DemandRerackOnBreakFoulCmd = new RelayCommand(DemandRerackOnBreakFoulCmdExecute, DemandRerackOnBreakFoulCmdCanExecute);
        ThirdFoulCmd = new RelayCommand(ThirdFoulCmdExecute, ThirdFoulCmdCanExecute);
        OpponentDidntWarnCmd = new RelayCommand(OpponentDidntWarnCmdExecute, OpponentDidntWarnCmdCanExecute);
        AdjustmentCmd = new RelayCommand(AdjustmentCmdExecute, AdjustmentCmdCanExecute);
        GlimpseOpiCmd = new RelayCommand(GlimpseOpiCmdExecute);
        GlimpsePpasiCmd = new RelayCommand(GlimpsePpasiCmdExecute);
        GlimpseMissesCmd = new RelayCommand(GlimpseMissesCmdExecute);
        GlimpseLuckyOnMissCmd = new RelayCommand(GlimpseLuckyOnMissCmdExecute);
        GlimpseSmoothEndOfRunCmd = new RelayCommand(GlimpseSmoothEndOfRunCmdExecute);
        GlimpseSafetiesCmd = new RelayCommand(GlimpseSafetiesCmdExecute);
        GlimpsePocketingFoulsCmd = new RelayCommand(GlimpsePocketingFoulsCmdExecute);
        GlimpseSafetyFoulsCmd = new RelayCommand(GlimpseSafetyFoulsCmdExecute);
        GlimpseIntentionalFoulsCmd = new RelayCommand(GlimpseIntentionalFoulsCmdExecute);
        GlimpseTotalFoulsCmd = new RelayCommand(GlimpseTotalFoulsCmdExecute);
        ChosePointerColorCmd = new RelayCommand(ChosePointerColorCmdExecute);
        NewMatchCmd = new RelayCommand(NewMatchCmdExecute);
        StartMatchCmd = new RelayCommand(StartMatchCmdExecute, StartMatchCmdCanExecute);
        UndoEventCmd = new RelayCommand(UndoEventCmdExecute, UndoEventCmdCanExecute);
        RedoEventCmd = new RelayCommand(RedoEventCmdExecute, RedoEventCmdCanExecute);
        Undo10EventCmd = new RelayCommand(Undo10EventCmdExecute, Undo10EventCmdCanExecute);
        Redo10EventCmd = new RelayCommand(Redo10EventCmdExecute, Redo10EventCmdCanExecute);
        UndoAllEventCmd = new RelayCommand(UndoAllEventCmdExecute, UndoAllEventCmdCanExecute);
        RedoAllEventCmd = new RelayCommand(RedoAllEventCmdExecute, RedoAllEventCmdCanExecute);
        SwitchToFullInputModeCmd = new RelayCommand(SwitchToFullInputModeCmdExecute);
        SwitchToByInningsInputModeCmd = new RelayCommand(SwitchToByInningsInputModeCmdExecute);
        SwitchToRackByRackInputModeCmd = new RelayCommand(SwitchToRackByRackInputModeCmdExecute);
        // The generic form receives the command parameter as an int, so bound controls must supply
        // one.
        BallsCountInputCmd = new RelayCommand<int>(BallsCountInputCmdExecute);
        BallsCountEraseInputCmd = new RelayCommand<int>(BallsCountEraseInputCmdExecute);
        P1FoulInputCmd = new RelayCommand<int>(P1FoulInputCmdExecute);
        P2FoulInputCmd = new RelayCommand<int>(P2FoulInputCmdExecute);
        CommitRackInputCmd = new RelayCommand(CommitRackInputCmdExecute, CommitRackInputCmdCanExecute);
        ResetRackInputCmd = new RelayCommand(ResetRackInputCmdExecute);
        SaveMatchCmd = new RelayCommand(SaveMatchCmdExecute);
        LoadMatchCmd = new RelayCommand(LoadMatchCmdExecute, LoadMatchCmdCanExecute);
        ExportAllMatchDataToClipboardCmd = new RelayCommand(ExportAllMatchDataToClipboardCmdExecute);
        ExportWikiFormatSummaryToClipboardCmd = new RelayCommand(ExportWikiFormatSummaryToClipboardCmdExecute);
        SaveStateCmd = new RelayCommand(SaveStateCmdExecute);
        PauseTimerByUserCmd = new RelayCommand(PauseTimerByUserCmdExecute);
        UnpauseTimerByUserCmd = new RelayCommand(UnpauseTimerByUserCmdExecute);
        PlayerDataChangedCmd = new RelayCommand(PlayerDataChangedCmdExecute);
        // Its parameter pairs the player view model with an int, so the binding must supply that
        // tuple.
        GoingToValueChangedCmd = new RelayCommand<Tuple<PlayerViewModel, int>>(GoingToValueChangedCmdExecute);
        OptionalScoreboardsFeaturesChangedCmd = new RelayCommand(OptionalScoreboardsFeaturesChangedCmdExecute);
        AddScoreboardCmd = new RelayCommand(AddScoreboardCmdExecute);
        ObserveRemoteMatchCmd = new RelayCommand(ObserveRemoteMatchCmdExecute, ObserveRemoteMatchCmdCanExecute);
        StopObservingRemoteMatchCmd = new RelayCommand(StopObservingRemoteMatchCmdExecute, StopObservingRemoteMatchCmdCanExecute);

        // Must exist before UpdateStatsShowing runs on the next line.
        StatsToShow = new ObservableCollection<PlayerStatistic>();
        UpdateStatsShowing();

        // Seven label and key pairs are added in this order; the list holds them in that order
        // when the constructor ends.
        _presentationLogos = new ObservableCollection<Tuple<string, string>>();
        _presentationLogos.Add(new Tuple<string, string>("14.1 Ball", "styImage141Ball"));
        _presentationLogos.Add(new Tuple<string, string>("14.1 Ball - Riverside Pool Room", "sty141BallTorravexLogo"));
        _presentationLogos.Add(new Tuple<string, string>("14.1 Ball - Lakeside Pool Hall", "sty141BallAmsterdamLogo"));
        _presentationLogos.Add(new Tuple<string, string>("14.1 Ball - Corner Pocket Lounge", "sty141BallTheSpotLogo"));
        _presentationLogos.Add(new Tuple<string, string>("Riverside Pool Room", "styTorravexLogo"));
        _presentationLogos.Add(new Tuple<string, string>("Harborview Pool Parlor", "styDortadexLogo"));
        _presentationLogos.Add(new Tuple<string, string>("National Straight Pool Open", "styAmerican141Logo"));

        var version = Assembly.GetExecutingAssembly().GetName().Version;
        _versionText = String.Format("{0}.{1}.{2}", version.Major, version.Minor, version.Build);

        // Both assignments happen before this view model subscribes to its own PropertyChanged, so
        // ControlBoardViewModel_PropertyChanged never sees them.
        ObservedMatch = null;
        SelectedRemoteMatch = null;

        AppClosingCmd = new RelayCommand(AppClosingCmdExecute);

        // Attached after all commands exist, so a stopwatch state change can reach a handler that
        // uses them.
        _shotTimer.StateChanged += ShotTimer_StateChanged;

        // Self-subscription comes late on purpose: property sets earlier in the constructor do not
        // reach this handler, and every set from here on does.
        PropertyChanged += ControlBoardViewModel_PropertyChanged;
        // Both players share one handler, which must tell them apart from the event's sender.
        PlayerVm_1.PropertyChanged += PlayerVm_PropertyChanged;
        PlayerVm_2.PropertyChanged += PlayerVm_PropertyChanged;

        // Runs last, once the collections, players, commands and handlers all exist.
        RecalculateState();
    }

    /// <summary>
    /// Must be called once, after the constructor. The steps run in order: choose the input mode,
    /// load defaults, restore saved state, start the loops, clear the flag. Calling it again would
    /// start two more endless loops.
    /// </summary>
    internal void Initialize()
    {
      // Executing the command runs the same path as a user picking the mode, rather than setting a
      // field directly.
      SwitchToFullInputModeCmd.Execute(null);

      LoadDefaultData();

      // Runs after LoadDefaultData, so any value that both of them set ends up as the restored
      // one.
      RestoreState();

      // The loop has no exit condition, so this task never completes. It sleeps on its own thread
      // and posts the toggle without waiting for it.
      Task.Factory.StartNew(() =>
      {
        while (true)
        {
          System.Threading.Thread.Sleep(800);
          // BeginInvoke queues the toggle and returns at once. The read and the write of Blinker
          // both happen on the dispatcher thread, so flips never interleave.
          _dispatcher.BeginInvoke((Action)(() =>
          {
            Blinker = !Blinker;
          }));
        }
      });

      Task.Factory.StartNew(() =>
      {
        while (true)
        {
          // Sleeping 100 ms between posts gives about ten UpdateTimer calls per second, and the
          // real gap is never shorter than 100 ms. Posts still queue if the dispatcher falls
          // behind.
          System.Threading.Thread.Sleep(100);
          _dispatcher.BeginInvoke((Action)(() =>
          {
            // Runs on the dispatcher thread, like every other property update in this class.
            UpdateTimer();
          }));
        }
      });

      // Cleared only after both loops have started. If Initialize runs on the dispatcher thread,
      // the queued callbacks run only after it returns, when this flag is already false.
      _inInitializationPhase = false;
    }
  }
}
