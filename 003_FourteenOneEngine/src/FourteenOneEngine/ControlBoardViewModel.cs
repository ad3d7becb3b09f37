/*
 * Holds the state of the match control board view model: the commands the view binds to, settings
 * and display flags that raise change notification, and private properties that work out the state
 * of the match from the match history stack. That history is a Stack of MatchElement values with
 * the newest on top. Derived properties such as MatchStarted, IsInRack, RackCount and
 * PlayerPlaying are recomputed on every read by walking or copying the stack, and they raise no
 * change notification of their own. Most of them reverse a copy to get match order, oldest first,
 * while Peek and LINQ over the raw stack look from the newest element down. Several throw
 * InvalidOperationException outside the phase they describe, so callers must check guards such as
 * MatchStarted, IsInRack, LagDone or MatchEnded first. Bindable settings all follow one shape:
 * compare with the backing field, store the value, then raise OnPropertyChanged with the property
 * name.
 */
using ca.veltania.wpf;
using ca.veltania.wpf.Controls;

using FourteenOneEngine.Resources;
using FourteenOneEngine.Serialization;
using FourteenOneEngine.Util;


using Microsoft.Win32;

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;

namespace FourteenOneEngine
{
    public partial class ControlBoardViewModel : ViewModelBase
    {
        /// <summary>
        /// Being a public const, its value is copied into every caller at compile time, so code
        /// that reads it must be rebuilt if it changes.
        /// </summary>
        public const string         WIKI_TEMPLATE_RESOURCE_NAME = "matchsummarywikitemplate";

        private bool                   _counterMeasureInitialize;

        private Dispatcher             _dispatcher;
        private Window                 _view;

        private PersistenceManager     _persManager;

        private EventedStopwatch       _shotTimer;
        
        /// <summary>
        /// Starts true when the object is created; InInitializationPhase exposes it read-only and
        /// raises no change notification when it changes.
        /// </summary>
        private bool                   _inInitializationPhase = true;

        /// <summary>
        /// One view model per seat: PlayerPositionTag.ONE maps to PlayerVm_1 and TWO to PlayerVm_2,
        /// as CurrentPlayerGoingTo reads them.
        /// </summary>
        public PlayerViewModel PlayerVm_1 { get; private set; }
        public PlayerViewModel PlayerVm_2 { get; private set; }

        /// <summary>
        /// The setter is private, so only this class can replace the collection itself; bindings
        /// still see items added to or removed from it.
        /// </summary>
        public ObservableCollection<ScoreboardViewModel>    ScoreboardVms { get; private set; }

        /// <summary>
        /// The newest element sits on top, so Peek gives the latest one and LINQ over the stack
        /// walks newest to oldest. Anything that needs match order reverses a copy, as
        /// AllMatchElements and AllRacks do. Stays null until the match history is created; the
        /// property handler checks for this before recalculating.
        /// </summary>
        private Stack<MatchElement>    _matchElements;
        /// <summary>
        /// Kept apart from _matchElements and typed Redoable rather than MatchElement; like the
        /// history it is last-in first-out.
        /// </summary>
        private Stack<Redoable>        _redoStack;

        #region commands

        // ButtonCommands

        public ICommand                NextRackCmd { get; private set; }
        /// <summary>
        /// Every command property has a private setter, so only this class assigns them, and
        /// assigning one raises no change notification; a binding that reads one before it is
        /// assigned gets null and is not told of the later value.
        /// </summary>
        public ICommand                PlayerSwitchDoneCmd { get; private set; }
        public ICommand                ShotFiredCmd { get; private set; }

        public ICommand                TimerCmd { get; private set; }

        /// <summary>
        /// One command per number of balls made, from one to five.
        /// </summary>
        public ICommand                Makes1BallCmd { get; private set; }
        public ICommand                Makes2BallsCmd { get; private set; }
        public ICommand                Makes3BallsCmd { get; private set; }
        public ICommand                Makes4BallsCmd { get; private set; }
        public ICommand                Makes5BallsCmd { get; private set; }

        public ICommand                NoBallCmd { get; private set; }
        public ICommand                FoulCmd { get; private set; }
        public ICommand                LegalSafeCmd { get; private set; }

        public ICommand                FoulOnSafeCmd { get; private set; }
        public ICommand                FoulIntentionalCmd { get; private set; }
        
        public ICommand                BreakFoulCmd { get; private set; }
        public ICommand                AcceptBreakFoulAndContinueCmd { get; private set; }
        public ICommand                DemandRerackOnBreakFoulCmd { get; private set; }
        public ICommand                ThirdFoulCmd { get; private set; }
        
        public ICommand                OpponentDidntWarnCmd { get; private set; }

        public ICommand                AdjustmentCmd { get; private set; }

        public ICommand                GlimpseOpiCmd { get; private set; }
        public ICommand                GlimpsePpasiCmd { get; private set; }
        public ICommand                GlimpseMissesCmd { get; private set; }
        public ICommand                GlimpseLuckyOnMissCmd { get; private set; }

        public ICommand                GlimpseSmoothEndOfRunCmd { get; private set; }

        public ICommand                GlimpseSafetiesCmd { get; private set; }
        public ICommand                GlimpsePocketingFoulsCmd { get; private set; }
        public ICommand                GlimpseSafetyFoulsCmd { get; private set; }
        public ICommand                GlimpseIntentionalFoulsCmd { get; private set; }
        public ICommand                GlimpseTotalFoulsCmd { get; private set; }
        
        public ICommand                ChosePointerColorCmd { get; private set; }

        /// <summary>
        /// Plain parameterless event; it is null until something subscribes, so raising it needs a
        /// null check.
        /// </summary>
        public event Action            UnselectAllBallsScoreButtonRequested;

        public ICommand                NewMatchCmd { get; private set; }
        public ICommand                StartMatchCmd { get; private set; }

        public ICommand                UndoEventCmd { get; private set; }
        public ICommand                RedoEventCmd { get; private set; }
        
        public ICommand                Undo10EventCmd { get; private set; }
        public ICommand                Redo10EventCmd { get; private set; }

        public ICommand                UndoAllEventCmd { get; private set; }
        public ICommand                RedoAllEventCmd { get; private set; }

        public ICommand                SwitchToFullInputModeCmd { get; private set; }
        public ICommand                SwitchToRackByRackInputModeCmd { get; private set; }
        public ICommand                SwitchToByInningsInputModeCmd { get; private set; }

        // rack by rack input
        public ICommand                BallsCountInputCmd { get; private set; }
        public ICommand                BallsCountEraseInputCmd { get; private set; }
        public ICommand                P1FoulInputCmd { get; private set; }
        public ICommand                P2FoulInputCmd { get; private set; }
        public ICommand                CommitRackInputCmd { get; private set; }
        public ICommand                ResetRackInputCmd { get; private set; }

        public ICommand                SaveMatchCmd { get; private set; }
        public ICommand                LoadMatchCmd { get; private set; }
        public ICommand                ExportAllMatchDataToClipboardCmd { get; private set; }
        public ICommand                ExportWikiFormatSummaryToClipboardCmd { get; private set; }

        public ICommand                SaveStateCmd { get; private set; }

        public ICommand                PauseTimerByUserCmd { get; private set; }
        public ICommand                UnpauseTimerByUserCmd { get; private set; }
        
        // non-button commands
        public ICommand                PlayerDataChangedCmd { get; private set; }

        public ICommand                GoingToValueChangedCmd { get; private set; }

        /// <summary>
        /// Unlike the other commands, its setter is public, so code outside this class can swap it;
        /// assigning it still raises no change notification.
        /// </summary>
        public ICommand                OptionalScoreboardsFeaturesChangedCmd { get; set; }
        public ICommand                AddScoreboardCmd { get; private set; }
        
        public ICommand                ObserveRemoteMatchCmd { get; private set; }
        public ICommand                StopObservingRemoteMatchCmd { get; private set; }

        public ICommand                AppClosingCmd { get; private set; }

        #endregion // commands

        #region domain object properties

        // props for Domain objects not exposed directly because 
        // we want to control saving and changing our domain objects
        // through this layer

        public  bool InInitializationPhase { get { return _inInitializationPhase; } }

        private string                                  _versionText;
        /// <summary>
        /// Has no setter, so the value can only change through _versionText.
        /// </summary>
        public  string VersionText { get { return _versionText; } }

        /// <summary>
        /// Relies on Application.Current being the App class: the as-cast gives null otherwise, and
        /// the member access then throws NullReferenceException. LicensedUntil below works the same
        /// way.
        /// </summary>
        public  string LicenseeName { get { return (Application.Current as App).LicenseeName; } }
        public  DateTime LicensedUntil { get { return (Application.Current as App).LicensedUntil; } }
                       
        /// <summary>
        /// Read from the system clock each time; nothing signals a binding when the year rolls
        /// over.
        /// </summary>
        public int CurrentYear { get { return DateTime.Today.Year; } }

        /// <summary>
        /// The backing collection is itself a public field, so it can be replaced from outside
        /// without notification; PresentationLogos just returns it.
        /// </summary>
        public ObservableCollection<Tuple<string,string>>       _presentationLogos;
        public  ObservableCollection<Tuple<string,string>>      PresentationLogos { get { return _presentationLogos; } }

        // holds worker thread that listens for matches being broadcast from other instances

        private LocalAreaNetworkMessaging                       _localNetworkMessaging;
        private ObservableCollection<RemoteMatchStateViewModel> _lanRemoteMatches;
        /// <summary>
        /// Only the reference is read-only; items added to or removed from the collection still
        /// raise collection-changed events for bindings.
        /// </summary>
        public  ObservableCollection<RemoteMatchStateViewModel> LanRemoteMatches { get { return _lanRemoteMatches; } }

        private bool IsInRack
        {
            get 
            {
                // HasElements is checked first because the field is null before the history exists
                // and Peek throws on an empty stack; the short-circuit && keeps Peek from running
                // in either case.
                return HasElements && (_matchElements.Peek() is MatchElements.Rack);
            }
        }

        /// <summary>
        /// Returns the rack on top of the stack. Callers must check IsInRack first, since an empty
        /// history or anything else on top throws InvalidOperationException.
        /// </summary>
        private MatchElements.Rack CurrentRack
        {
            get
            {
                if (IsInRack)
                {
                    return _matchElements.Peek() as MatchElements.Rack;
                }
                else
                {
                    throw new InvalidOperationException();
                }
            }
        }

        private int RackCount
        {
            get 
            {
                if (MatchStarted)
                {
                    // Counts every Rack element in the history, so the rack in progress is
                    // included. Before MatchStarted it returns 0 instead of throwing. Example:
                    // MatchStart, Lag, BreakshotDecision, Rack, Rack gives 2.
                    return _matchElements.Where(e => e is MatchElements.Rack).Count();
                }
                return 0;
            }
        }

        private bool IsCurrentRackFirstRack
        {
            get 
            {
                if (IsInRack)
                {
                    // True only when a rack is on top and it is the only Rack in the history. With
                    // no rack on top the property throws rather than returning false.
                    return _matchElements.Where(e => e is MatchElements.Rack).Count() == 1;
                }
                throw new InvalidOperationException();
            }
        }

        private MatchElements.Rack PreviousRack
        {
            get 
            {
                if (IsCurrentRackFirstRack)
                {
                    throw new InvalidOperationException();
                }
                // AllRacks is in match order and the rack on top is its last entry, so index
                // RackCount - 2 is the rack before it. Example: three racks give index 1, the
                // second rack. The IsCurrentRackFirstRack check rules out index -1 and throws when
                // no rack is on top.
                return AllRacks[RackCount - 2];
            }
        }

        private List<MatchElements.Rack> AllRacks
        {
            get 
            {
                if (MatchStarted)
                {
                    // Where over the stack yields racks newest first, so the list is reversed to
                    // put the first rack at index 0. Each read builds a new list, and it throws
                    // before the match has started.
                    List<MatchElements.Rack> racks = _matchElements.Where(e => e is MatchElements.Rack).Cast<MatchElements.Rack>().ToList();
                    racks.Reverse();
                    return racks;
                }
                throw new InvalidOperationException();
            }
        }

        private bool HasElements
        {
            get
            {
                // This is the guard in front of every Peek in this class, directly or through
                // IsInRack, LagDone and BreakshotDecisionMade, because Stack.Peek throws on an
                // empty stack.
                return _matchElements != null && _matchElements.Count > 0;
            }
        }

        private int MatchElementCount
        {
            get
            {
                // Same null guard as HasElements, but returns the size, which is 0 when the
                // history does not exist yet.
                if (_matchElements == null)
                {
                    return 0;
                }
                return _matchElements.Count;
            }
        }

        public List<MatchElement> AllMatchElements
        {
            get
            {
                // Builds a fresh list on each read: ToList on a stack copies from top to bottom,
                // and Reverse turns that into match order, oldest first. A null history gives an
                // empty list, never null.
                List<MatchElement> retList = _matchElements != null ?
                                                _matchElements.ToList()
                                              : new List<MatchElement>();
                retList.Reverse();
                return retList;
            }
        }

        public MatchElement LastMatchElement
        {
            get
            {
                // Reversing and then taking Last lands on the element on top of the stack, the
                // same one Peek returns. There is no guard: a null history makes ToList throw, and
                // an empty one makes Last throw InvalidOperationException.
                List<MatchElement> retList = _matchElements.ToList();
                retList.Reverse();
                return retList.Last();
            }
        }

        public List<RackEvent> AllRackEvents
        {
            get
            {
                var allRacks = AllMatchElements.Where(e => e is MatchElements.Rack);
                // Flattens the events of every rack, not just the current one, in rack order;
                // within a rack the order is the order AllEvents gives. Elements that are not
                // racks add nothing.
                var retList = allRacks.SelectMany(r => (r as MatchElements.Rack).AllEvents).ToList();
                return retList;
            }
        }

        // not all events have a player, e.g. LEAVE and RETURN
        // are events for a match but don't belong to any player
        // for the purposes of matchstats.  Those get left out
        public List<RackEvent> AllRackEventsByPlayers
        {
            get 
            {
                var allRacks = AllMatchElements.Where(r => r is MatchElements.Rack);
                // Filtering on Player.HasValue means every event returned has a player, so
                // PlayerPlaying can read Player.Value without a check.
                var retList = allRacks.SelectMany(r => (r as MatchElements.Rack).AllEvents).Where(re => re.Player.HasValue).ToList();
                return retList;
            }
        }

        public int TotalElementsCount
        {
            get 
            { 
                if (AllMatchElements == null)
                {
                    return 0;
                }
                // Each rack counts once for itself and once for each of its events; every other
                // element counts once. Example: MatchStart, Lag, BreakshotDecision and a rack
                // holding three events give 1 + 1 + 1 + (3 + 1) = 7.
                return AllMatchElements.Select(me => me is MatchElements.Rack ? (me as MatchElements.Rack).AllEvents.Count + 1 : 1).Sum();
            }
        }

        // there could be multiple lags and breaks on account of undo/redo
        // we only consider the first

        private MatchElements.MatchStart MatchStartElement
        {
            get
            {
                if (MatchStarted)
                {
                    // Once MatchStarted holds, the bottom element is a MatchStart, so First always
                    // finds one and the cast is never null. Before that the property throws
                    // InvalidOperationException.
                    return _matchElements.First(e => e is MatchElements.MatchStart) as MatchElements.MatchStart;
                }
                throw new InvalidOperationException();
            }
        }

        private bool MatchStarted
        {
            get
            {
                // Looks at the oldest element: the match counts as started only when the bottom of
                // the stack is a MatchStart. An empty or null history gives false.
                return HasElements ?
                            AllMatchElements.First() is MatchElements.MatchStart
                          : false;
            }
        }

        private bool MatchEnded
        {
            get
            {
                // Looks at the newest element, the one Peek would return. The match counts as
                // ended only while a Conclusion is on top, so any element pushed after it makes
                // this false again.
                return HasElements ?
                            AllMatchElements.Last() is MatchElements.Conclusion
                          : false;
            }
        }

        private bool LagDone
        {
            get
            {
                if (MatchStarted)
                {
                    // A Lag anywhere in the history counts, not only the newest element; before
                    // the match has started this is false.
                    return _matchElements.Any(e => e is MatchElements.Lag);
                }
                
                return false;
            }
        }

        // if the user just did the lag we have some special processing
        // where the result of the lag doesnt count as a player switch
        // see PlayerPlaying for info
        private bool LagWasJustDone
        {
            get
            {
                // True only while the Lag itself is on top, meaning nothing has been recorded
                // since the lag; PlayerPlaying then gives no player.
                return LagDone && _matchElements.Peek() is MatchElements.Lag;
            }
        }

        private MatchElements.Lag LagElement
        {
            get
            {
                if (LagDone)
                {
                    return _matchElements.First(e => e is MatchElements.Lag) as MatchElements.Lag;
                }
                throw new InvalidOperationException();
            }
        }

        private bool BreakshotDecisionMade
        {
            get
            {
                // Checked only after LagDone, so a BreakshotDecision in a history with no Lag
                // still reads as not made.
                if (LagDone)
                {
                    return _matchElements.Any(e => e is MatchElements.BreakshotDecision);
                }
                return false;
            }
        }

        // like lags, if the user just made the decision, we have some special processing
        // where the result of the lag doesnt count as a player switch
        // see PlayerPlaying for info

        private bool BreakshotDecisionJustMade
        {
            get
            {
                // True only while the decision is the newest element; PlayerPlaying then works out
                // the first shooter from it.
                return BreakshotDecisionMade && _matchElements.Peek() is MatchElements.BreakshotDecision;
            }
        }

        private MatchElements.BreakshotDecision BreakshotDecisionElement
        {
            get
            {
                // Throws unless BreakshotDecisionMade, so it also throws when no Lag exists.
                // PlayerPlaying reads it in its second case, so that case requires a decision to
                // be in the history.
                if (BreakshotDecisionMade)
                {
                    return _matchElements.First(e => e is MatchElements.BreakshotDecision) as MatchElements.BreakshotDecision;
                }
                throw new InvalidOperationException();
            }
        }

        /// <summary>
        /// Works out who is at the table from the history alone, taking the cases in this order. No
        /// match started, or a Lag on top, gives null. A decision just made, or an open rack while
        /// no player event exists anywhere in the match, gives the breaker from the
        /// BreakshotDecision. Any other open rack goes by the last player event. Everything else,
        /// including an ended match, gives null.
        /// </summary>
        private PlayerPositionTag? PlayerPlaying
        {
            get
            {
                // The breaker is the decision maker when the decision is TAKE_BREAKSHOT, and the
                // other player otherwise. Otherwise the last player event across all racks
                // decides: LEGAL_NO_BALL, BREAK_FOUL, RERACK_ON_BREAK_FOUL, OPPONENT_DIDNT_WARN,
                // or a FOUL for which PlayerOnThreeFoulOrMore is false, hands the table to the
                // other player, and any other event keeps the same player. Example: if ONE's last
                // event is LEGAL_NO_BALL, TWO is playing. Because the count spans all racks, the
                // shooter of a new, empty rack comes from the last event of the rack before it.
                return !MatchStarted || LagWasJustDone ?
                            (PlayerPositionTag?)null

                     : (BreakshotDecisionJustMade || (IsInRack && AllRackEventsByPlayers.Count == 0)) ?
                                            BreakshotDecisionElement.Decision == MetaPlayEventType.TAKE_BREAKSHOT ? 
                                                BreakshotDecisionElement.PlayerTakingDecision
                                              : BreakshotDecisionElement.PlayerTakingDecision == PlayerPositionTag.ONE ? 
                                                    PlayerPositionTag.TWO 
                                                  : PlayerPositionTag.ONE

                                  : IsInRack ?
                                        (AllRackEventsByPlayers.Last().EventType == PlayEventType.LEGAL_NO_BALL
                                            || AllRackEventsByPlayers.Last().EventType == PlayEventType.BREAK_FOUL
                                            || AllRackEventsByPlayers.Last().EventType == PlayEventType.RERACK_ON_BREAK_FOUL
                                            || AllRackEventsByPlayers.Last().EventType == PlayEventType.OPPONENT_DIDNT_WARN
                                            || (AllRackEventsByPlayers.Last().EventType == PlayEventType.FOUL 
                                               && !PlayerOnThreeFoulOrMore(AllRackEventsByPlayers.Last().Player.Value))) ?
                                                    AllRackEventsByPlayers.Last().Player == PlayerPositionTag.ONE ?
                                                        PlayerPositionTag.TWO
                                                      : PlayerPositionTag.ONE
                                                  : AllRackEventsByPlayers.Last().Player

                                      : MatchEnded ?
                                            (PlayerPositionTag?)null
                                      : null;
            }
        }

        private PlayerPositionTag? PlayerNotPlaying
        {
            get
            {
                // Mirror of PlayerPlaying, and null when that is null. PlayerPlaying is read twice
                // here, so its whole derivation runs twice per call.
                return !PlayerPlaying.HasValue ? 
                            null
                          : PlayerPlaying.Value == PlayerPositionTag.ONE ?
                                PlayerPositionTag.TWO
                            : PlayerPositionTag.ONE;
            }
        }

        private int CurrentPlayerCurrentScore
        {
            get
            {
                if(MatchStarted)
                {
                    // Adds up the score change of every element in the history, then takes the
                    // side of the player now playing. Any PlayerPlaying value other than ONE,
                    // including null, reads ForPlayer2. Throws before the match has started.
                    ScoreChange sc = _matchElements.Select(e => e.GetScoreChange()).Sum();
                    return PlayerPlaying == PlayerPositionTag.ONE ?
                                    sc.ForPlayer1
                                  : sc.ForPlayer2;
                }
                throw new InvalidOperationException();
            }
        }

        private int CurrentPlayerGoingTo
        {
            get
            {
                // A throw expression inside the conditional makes this throw before the match
                // starts. As with the score, any PlayerPlaying value other than ONE, including
                // null, reads PlayerVm_2.
                return MatchStarted ?
                                PlayerPlaying == PlayerPositionTag.ONE ?
                                        PlayerVm_1.GoingTo.Value
                                      : PlayerVm_2.GoingTo.Value
                              : throw new InvalidOperationException();
            }
        }

        private MatchElements.Conclusion ConclusionElement
        {
            get
            {
                if (MatchEnded)
                {
                    // Throws unless a Conclusion is on top of the history. When one is, First over
                    // the stack finds that top element straight away.
                    return _matchElements.First(e => e is MatchElements.Conclusion) as MatchElements.Conclusion;
                }
                throw new InvalidOperationException();
            }
        }

        private ObservableCollection<CountryInfo> _countryFlagsCollection;
        public ObservableCollection<CountryInfo> CountryFlagsCollection
        {
            get { return _countryFlagsCollection; }
            set
            {
                // Every settable property below has this shape. The equality check keeps repeated
                // assignments of the same value from raising PropertyChanged, and the name passed
                // must match the property name exactly or bindings are not updated.
                if(_countryFlagsCollection != value)
                {
                    _countryFlagsCollection = value;
                    OnPropertyChanged("CountryFlagsCollection");
                }
            }
        }


        private bool _helpBubblesEnabled;
        public bool HelpBubblesEnabled
        {
            get { return _helpBubblesEnabled; }
            set
            {
                if(_helpBubblesEnabled != value)
                {
                    _helpBubblesEnabled = value;
                    OnPropertyChanged("HelpBubblesEnabled");
                }
            }
        }

        // we use these UIDs to associate this matchstate broadcast with remote observers

        private Guid _matchUniqueId;
        public Guid MatchUniqueId 
        { 
            get { return _matchUniqueId; }
            set
            {
                if(_matchUniqueId != value)
                {
                    _matchUniqueId = value;
                    OnPropertyChanged("MatchUniqueId");
                }
            }
        }

        private string _matchShortUniqueIdString;
        public string MatchShortUniqueIdString 
        { 
            get { return _matchShortUniqueIdString; }
            set
            {
                // String != compares by value in C#, so assigning an equal but separate string
                // raises nothing.
                if(_matchShortUniqueIdString != value)
                {
                    _matchShortUniqueIdString = value;
                    OnPropertyChanged("MatchShortUniqueIdString");
                }
            }
        }

        private string _lanIpAddress;
        public string LanIpAddress 
        { 
            get { return _lanIpAddress; }
            set
            {
                if(_lanIpAddress != value)
                {
                    _lanIpAddress = value;
                    OnPropertyChanged("LanIpAddress");
                }
            }
        }

        // input mode; see comments in app.cs

        private MatchControlsMode _inputMode;
        public MatchControlsMode InputMode 
        { 
            get { return _inputMode; }
            set
            {
                if(_inputMode != value)
                {
                    _inputMode = value;
                    OnPropertyChanged("InputMode");
                }
            }
        }

        // some matches are initially in 'unknown' mode until
        // we get info on who is going to go in first and how far they are

        private bool _inputModeChangeAllowed;
        public bool InputModeChangeAllowed 
        { 
            get { return _inputModeChangeAllowed; }
            set
            {
                if(_inputModeChangeAllowed != value)
                {
                    _inputModeChangeAllowed = value;
                    OnPropertyChanged("InputModeChangeAllowed");
                }
            }
        }

        bool _autoSaveMatchAtConclusion;
        /// <summary>
        /// Declared without an access modifier, so the field is private by the C# default.
        /// </summary>
        public bool AutoSaveMatchAtConclusion 
        {
            get { return _autoSaveMatchAtConclusion; }
            set
            {
                if(_autoSaveMatchAtConclusion != value)
                {
                    _autoSaveMatchAtConclusion = value;
                    OnPropertyChanged("AutoSaveMatchAtConclusion");
                }
            }
        }

        // we require a match to be finished before saving; however 
        // its possible that the user chose to ignore this

        private bool _hasUnsavedMatchData;
        public bool HasUnsavedMatchData 
        { 
            get { return _hasUnsavedMatchData; }
            set
            {
                if(_hasUnsavedMatchData != value)
                {
                    _hasUnsavedMatchData = value;
                    OnPropertyChanged("HasUnsavedMatchData");
                }
            }
        }

        // do we broadcast our match state to any remote instances?

        private bool _doBroadcastMatchState;
        public bool DoBroadcastMatchState
        {
            get { return _doBroadcastMatchState; }
            set
            {
                if(_doBroadcastMatchState != value)
                {
                    _doBroadcastMatchState = value;
                    OnPropertyChanged("DoBroadcastMatchState");
                }
            }
        }

        // do we listen so we can inform User of any remote instances?

        private bool _doListenToRemoteMatches;
        public bool DoListenToRemoteMatches 
        {
            get { return _doListenToRemoteMatches; }
            set
            {
                if(_doListenToRemoteMatches != value)
                {
                    _doListenToRemoteMatches = value;
                    OnPropertyChanged("DoListenToRemoteMatches");
                }
            }
        }

        // if this is true, the shot timer begins counting down upon change of players
        // the timer doesnt begin if the match is in the ending phase

        private bool _autoStartTimerOnPlayerChange;
        public bool AutoStartTimerOnPlayerChange 
        {
            get { return _autoStartTimerOnPlayerChange; }
            set
            {
                if(_autoStartTimerOnPlayerChange != value)
                {
                    _autoStartTimerOnPlayerChange = value;
                    OnPropertyChanged("AutoStartTimerOnPlayerChange");
                }
            }
        }

        private bool _hasMatchStarted;
        public bool HasMatchStarted 
        { 
            get { return _hasMatchStarted; }
            set
            {
                // A stored flag, separate from the private MatchStarted that is derived from the
                // history; it changes only when assigned.
                if(_hasMatchStarted != value)
                {
                    _hasMatchStarted = value;
                    OnPropertyChanged("HasMatchStarted");
                }
            }
        }

        private bool _hasMatchEnded;
        public bool HasMatchEnded 
        { 
            get { return _hasMatchEnded; }
            set
            {
                // Likewise stored and independent of the derived MatchEnded, so it changes only
                // when assigned.
                if(_hasMatchEnded != value)
                {
                    _hasMatchEnded = value;
                    OnPropertyChanged("HasMatchEnded");
                }
            }
        }

        private PlayerPositionTag? _currentPlayer;
        public PlayerPositionTag? CurrentPlayer 
        { 
            get { return _currentPlayer; }
            set
            {
                // Bindable and stored, unlike the private PlayerPlaying, which is recomputed from
                // the history on each read. Null is allowed, and the lifted Nullable comparison
                // means null replacing null raises nothing.
                if(_currentPlayer != value)
                {
                    _currentPlayer = value;
                    OnPropertyChanged("CurrentPlayer");
                }
            }
        }

        PlayerViewModel _currentPlayerVm;
        public PlayerViewModel CurrentPlayerVm 
        {
            get { return _currentPlayerVm; }
            set
            {
                // Compared by reference, so assigning the same PlayerViewModel instance again
                // raises nothing.
                if(_currentPlayerVm != value)
                {
                    _currentPlayerVm = value;
                    OnPropertyChanged("CurrentPlayerVm");
                }
            }
        }

        private TimeSpan _currentShotTimer;
        public TimeSpan CurrentShotTimer 
        { 
            get { return _currentShotTimer; }
            set
            {
                if(_currentShotTimer != value)
                {
                    _currentShotTimer = value;
                    OnPropertyChanged("CurrentShotTimer");
                }
            }
        }

        private DateTime? _actualMatchStartTime;
        public DateTime? ActualMatchStartTime 
        { 
            get { return _actualMatchStartTime; }
            set
            {
                // Null until a start time is assigned; the lifted Nullable comparison treats two
                // nulls as equal, so clearing an already cleared time raises nothing.
                if(_actualMatchStartTime != value)
                {
                    _actualMatchStartTime = value;
                    OnPropertyChanged("ActualMatchStartTime");
                }
            }
        }

        private DateTime? _actualMatchEndTime;
        public DateTime? ActualMatchEndTime 
        { 
            get { return _actualMatchEndTime; }
            set
            {
                if(_actualMatchEndTime != value)
                {
                    _actualMatchEndTime = value;
                    OnPropertyChanged("ActualMatchEndTime");
                }
            }
        }

        private TimeSpan _actualMatchDuration;
        public TimeSpan ActualMatchDuration 
        { 
            get { return _actualMatchDuration; }
            set
            {
                if(_actualMatchDuration != value)
                {
                    _actualMatchDuration = value;
                    OnPropertyChanged("ActualMatchDuration");
                }
            }
        }

        private int _currentRackByRackNumber;
        public int CurrentRackByRackNumber 
        { 
            get { return _currentRackByRackNumber; }
            set
            {
                if(_currentRackByRackNumber != value)
                {
                    _currentRackByRackNumber = value;
                    OnPropertyChanged("CurrentRackByRackNumber");
                }
            }
        }

        private int _completedRacks;
        public int CompletedRacks 
        { 
            get { return _completedRacks; }
            set
            {
                // A stored count, not derived from RackCount, which also includes the rack in
                // progress.
                if(_completedRacks != value)
                {
                    _completedRacks = value;
                    OnPropertyChanged("CompletedRacks");
                }
            }
        }

        // when switching players ordinarily in a match, the buttons become enabled and
        // then you click the Player Turn Done button which disables them again.  That
        // action affects the data, i.e. the next guy is playing.  Setting this flag to true
        // allows the Player Turn Done button to remain enabled, and it also disables the
        // button which correspond to data changes, i.e. there's no info required from the user
        // that would change the standings of the race.  So the button doesnt go away and you can 
        // always mash it if you need to.  As a convenience and to actually accurately capture data
        // it also enables the 'no ball' button as well ... thats an action the currently playing
        // player performed after things got out of sync somehow

        private bool _isOutOfNormalRackAction;
        public bool IsOutOfNormalRackAction 
        { 
            get { return _isOutOfNormalRackAction; }
            set
            {
                if(_isOutOfNormalRackAction != value)
                {
                    _isOutOfNormalRackAction = value;
                    OnPropertyChanged("IsOutOfNormalRackAction");
                }
            }
        }

        private bool _isScoreFinal;
        public bool IsScoreFinal 
        { 
            get { return _isScoreFinal; }
            set
            {
                if(_isScoreFinal != value)
                {
                    _isScoreFinal = value;
                    OnPropertyChanged("IsScoreFinal");
                }
            }
        }

        private bool _timerPausedByUser;
        public bool TimerPausedByUser 
        { 
            get { return _timerPausedByUser; }
            set
            {
                // Kept apart from ShotTimerRunning, so paused and running are two flags, each set
                // on its own.
                if(_timerPausedByUser != value)
                {
                    _timerPausedByUser = value;
                    OnPropertyChanged("TimerPausedByUser");
                }
            }
        }

        private bool _shotTimerRunning;
        public bool ShotTimerRunning 
        { 
            get { return _shotTimerRunning; }
            set
            {
                if(_shotTimerRunning != value)
                {
                    _shotTimerRunning = value;
                    OnPropertyChanged("ShotTimerRunning");
                }
            }
        }

        /// <summary>
        /// The fields from here down are plain storage; assigning them directly raises no change
        /// notification.
        /// </summary>
        private string _lastEventDescription;

        private string _nextEventDescription;

        private int _ballsLeft;

        private bool _scoreboardsScreenshotsEnabled;

        private bool _blinker;

        private string _presentedMatchStartTime;

        private bool _isPresentedMatchStartTimeParsable;

        private string _presentedMatchDate;

        private string _eventText;
        private string _additionalText;

        private bool _isEvenMatch;

        private TimeSpan? _countdownToEventStart;

        private int _minRunForInclusionInRunsStat;

        #endregion // domain object properties

        private bool                   _showCountdownToMatchStart;
        private bool                   _showAdditionalText;

        private bool _showCountryFlagOnPresentationBoards;

        private Tuple<string,string>   _selectedPresentationLogo;
        private Style                  _selectedPresentationLogoStyle;

        private bool _showCountryFlags;
        private bool _showNickname;
        private bool _showRankingHandicap;
        private bool _showShotTimer;
        private bool _showShotTimerConditional;
        /// <summary>
        /// Held as a long, like _showPlayingForThreshold below, next to the flags _showShotTimer
        /// and _showShotTimerConditional.
        /// </summary>
        private long _showShotTimerThreshold;
        private bool _showShotTimeAverage;
        private bool _showShotTimeAverageBetweenRack;
        private bool _showMatchDuration;
        private bool _showMatchDurationBetweenRack;
        
        private bool _enablePointerCanvas;
        /// <summary>
        /// System.Windows.Media.Color is a value type, so until it is set every channel is zero,
        /// alpha included, which is transparent.
        /// </summary>
        private Color _pointerColor;

        private bool _showPlayingFor;
        private bool _showPlayingForConditional;
        private long _showPlayingForThreshold;

        private bool _showStatGlimpse;
        /// <summary>
        /// A label plus one value per player, all held as strings ready for display.
        /// </summary>
        private string _statGlimpseLabel;
        private string _statGlimpseValue_Player1;
        private string _statGlimpseValue_Player2;

        private bool _showStatsDependentOnShotTime;

        private bool _showStatsDependentOnShotIntent;

        private bool _showMatchDurationOnStatsBoards;

        private Tuple<string, string> _selectedStatsLogo;
        private Style _selectedStatsLogoStyle;
        private bool _showCountryFlagsOnFullScreenBoards;
        private bool _showShotTimerOnFullScreenBoards;
        private bool _showMatchDurationOnFullScreenBoards;
        private bool _showShotTimeAverageOnFullScreenBoards;
        
        private bool _showStatsDependentOnShotIntentOnFullScreenBoards;

        /// <summary>
        /// Counters with no initializer, so they start at zero.
        /// </summary>
        private int _screenshotCount;

        private int _screenshotIoErrorCount;
        private int _screenshotNotTakenCount;

        // if we are observing a remote match, we stick it here
        // and we use it to display
        private RemoteMatchStateViewModel _observedMatch;

        // the model has currently selected item in the list
        private RemoteMatchStateViewModel    _selectedRemoteMatch;

        /// <summary>
        /// No initializer here, so the field stays null until it is assigned.
        /// </summary>
        private ObservableCollection<LogEntry> _localAreaNetworkLogEntries;

        // scratch value for the state file
        private DateTime? _lastStateSaveTime;

    }
}
