/*
 * Holds the per-player state behind one side of the scoring board: six match-action commands, a
 * large set of bindable statistics, and a filtered, sorted country picker. Each match command
 * hands both its enabled check and its action to the shared board viewmodel passed into the
 * constructor, identified by this player's position tag value, so the board alone decides what is
 * allowed and what happens. The statistic properties are plain change-notifying fields written
 * from outside. The class listens to its own PropertyChanged event, so each write to a raw numeric
 * statistic immediately refreshes its formatted string or derived companion. Country filtering
 * runs through a ListCollectionView over the board's country collection and is refreshed whenever
 * the filter text changes. The constructor must run on the UI thread, because the dispatcher it
 * captures is later used to close the country popup asynchronously.
 */
using FourteenOneEngine.Resources;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Threading;

namespace FourteenOneEngine
{
    /// <summary>
    /// Model that describes the "Make a shot"-related data of the "Input" tab page, for a single player.
    /// </summary>
    public class PlayerViewModel : ViewModelBase
    {
        //
        // Private fields/references.
        //
        ControlBoardViewModel _boardVm;
        /// <summary>
        /// Dispatcher of the thread that ran the constructor. The popup-closing command queues its
        /// work onto it, so the property change happens on that thread and not on the thread-pool
        /// thread that schedules it.
        /// </summary>
        Dispatcher _mainDispatcher;
        
        //
        // These are the "available shot options" of the button row in the AvailableShotOptionsBar user control.
        // Handled as ICommands, to be clicked/used upon player name mouse release.
        //
        public ICommand WinsLagCmd { get; private set; }
        /// <summary>
        /// Each command property is assigned once in the constructor and has a private setter.
        /// Bindings made when the view loads therefore keep pointing at the same command objects
        /// for the life of this instance.
        /// </summary>
        public ICommand GiveBreakshotCmd { get; private set; }
        public ICommand TakeBreakshotCmd { get; private set; }
        public ICommand WinsCmd { get; private set; }
        public ICommand ForfeitsCmd { get; private set; }
        public ICommand DisqualifiesCmd { get; private set; }


        /// <summary>
        /// Expected to be called by MainWindow viewmodel, in order to enable clean shutdown of this viewmodel, and also related 
        /// updating upon changes to ballset selection etc.
        /// </summary>
        public PlayerViewModel(ControlBoardViewModel boardVm, PlayerPositionTag positionTag)
        {
            // Stored first because the country view built below reads the board's country
            // collection, and every command predicate and action calls through this reference.
            _boardVm = boardVm;

            // Dispatcher.CurrentDispatcher returns, or creates, the dispatcher of the calling
            // thread. Constructing this object on a background thread would capture a dispatcher
            // that never processes the popup-closing work.
            _mainDispatcher = Dispatcher.CurrentDispatcher;

            //
            // Init.
            //
            _positionTag = positionTag;

            //
            // Commands.
            //
            this.WinsLagCmd = new RelayCommand(WinsLagCmdExecute, WinsLagCmdCanExecute);
            // Every match command pairs a parameterless execute method with a can-execute method
            // that ignores its parameter. Both methods use the same position value, so the check
            // and the action always refer to the same player.
            this.GiveBreakshotCmd = new RelayCommand(GiveBreakshotCmdExecute, GiveBreakshotCmdCanExecute);
            this.TakeBreakshotCmd = new RelayCommand(TakeBreakshotCmdExecute, TakeBreakshotCmdCanExecute);
            this.WinsCmd = new RelayCommand(WinsCmdExecute, WinsCmdCanExecute);
            this.ForfeitsCmd = new RelayCommand(ForfeitsCmdExecute, ForfeitsCmdCanExecute);
            this.DisqualifiesCmd = new RelayCommand(DisqualifiesCmdExecute, DisqualifiesCmdCanExecute);
            // The two country commands are built with an execute method only. Their effect is
            // limited to this object's SelectedCountry and IsCountryPopupShowing properties.
            this.RemoveSelectedCountryCmd = new RelayCommand(RemoveSelectedCountryCmdExecute);
            this.CloseCountryPopupCmd = new RelayCommand(CloseCountryPopupCmdExecute);

            // Creates a view owned by this player over the board's shared country collection.
            // Filtering and sorting in the view do not reorder or remove items in the underlying
            // collection, so two players can filter independently.
            _countryCollectionView = new ListCollectionView(_boardVm.CountryFlagsCollection);
            // The view calls the filter once per item when it is built and again on every Refresh.
            // That Refresh comes from the PropertyChanged handler whenever CountryNameFilterString
            // changes.
            _countryCollectionView.Filter = FilterCountries;
            // Sorts by the property path "Name", which is resolved on each item at run time. Items
            // must therefore expose a Name property. Ascending order puts, for example, "Austria"
            // before "Belgium".
            _countryCollectionView.SortDescriptions.Add(new SortDescription("Name", ListSortDirection.Ascending));

            // Subscribed last, after the country view exists, because the handler calls Refresh on
            // that view. None of the assignments above raise PropertyChanged, since they write a
            // field or auto-properties directly.
            this.PropertyChanged += PlayerViewModel_PropertyChanged;
        }

        //
        private bool WinsLagCmdCanExecute(object parameter)
        {
            // The board alone decides whether this button is enabled for this position.
            // _positionTag.Value throws InvalidOperationException if PositionTag has been set to
            // null after construction, so every command here relies on the tag staying non-null.
            return _boardVm.CanWinLag(_positionTag.Value);
        }

        private void WinsLagCmdExecute()
        {
            // Hands the lag result to the board for this position. Any later changes to this
            // object's statistics or to other commands' enabled states come from code outside this
            // class.
            _boardVm.WinsLag(_positionTag.Value);
        }


        //
        private bool GiveBreakshotCmdCanExecute(object parameter)
        {
            // Giving away the break and taking it are checked by separate board calls. The two
            // buttons' enabled states are therefore independent of each other.
            return _boardVm.CanGiveBreakshot(_positionTag.Value);
        }

        private void GiveBreakshotCmdExecute()
        {
            _boardVm.GiveBreakShot(_positionTag.Value);
        }


        //
        private bool TakeBreakshotCmdCanExecute(object parameter)
        {
            return _boardVm.CanTakeBreakshot(_positionTag.Value);
        }

        private void TakeBreakshotCmdExecute()
        {
            // Calls the board with the same position value as the matching can-execute check
            // above.
            _boardVm.TakeBreakShot(_positionTag.Value);
        }


        //
        private bool WinsCmdCanExecute(object parameter)
        {
            // The three match-ending commands (win, forfeit, disqualify) follow the same pattern.
            // Each asks the board first with this player's position value, then calls the board's
            // action.
            return _boardVm.CanWinMatch(_positionTag.Value);
        }

        private void WinsCmdExecute()
        {
            _boardVm.WinMatch(_positionTag.Value);
        }


        //
        private bool ForfeitsCmdCanExecute(object parameter)
        {
            return _boardVm.CanForfeitMatch(_positionTag.Value);
        }

        private void ForfeitsCmdExecute()
        {
            // This class never sets HasForfeited, IsWinner or the conclusion texts itself. Any
            // such update after this call is made from outside.
            _boardVm.ForfeitMatch(_positionTag.Value);
        }


        //
        private bool DisqualifiesCmdCanExecute(object parameter)
        {
            return _boardVm.CanBeDisqualified(_positionTag.Value);
        }

        private void DisqualifiesCmdExecute()
        {
            // Only the position value is passed. IsDisqualified on this object is never set by
            // this class, so it changes only if outside code assigns it.
            _boardVm.Disqualify(_positionTag.Value);
        }


        //
        // "Country selector" bits, related to the country "flag sub tab".
        //
        private void RemoveSelectedCountryCmdExecute()
        {
            // Setting null raises a SelectedCountry change only when a country was selected; if it
            // was already null, nothing is raised. The popup is then closed synchronously, unlike
            // the separate close command below.
            this.SelectedCountry = null;
            this.IsCountryPopupShowing = false;
        }


        //
        private void CloseCountryPopupCmdExecute()
        {
            //
            // Needed to hack it this way, via a task/delegate, in order to prevent another source of harmless but ugly double exceptions.
            // When executing this close popup command, the text box would sometimes be focused again, so that the popup would again be showing... 
            // This happened due to some drag operation or something. It's more to do with the inner workings of the combobox/drop-down boolean.
            // Ideally, a clean solution would have been better, but at least this seems to work.
            // A bit shady, but hey, who doesn't love a shady ugly hack, as long as it doesn't make things blow up. ;)
            //
            Task.Factory.StartNew(() =>
            {
                // StartNew hands the lambda to a thread-pool thread, and BeginInvoke then queues
                // the close back onto the captured UI dispatcher. The popup is therefore closed in
                // a later dispatcher operation rather than inside the command's own call, and the
                // command returns before the popup has closed.
                _mainDispatcher.BeginInvoke(new Action(() =>
                {
                    // Runs on the UI thread through the captured dispatcher. The binding therefore
                    // sees the change on the thread that owns the popup.
                    this.IsCountryPopupShowing = false;
                }));
            });

            return;
        }

        #region Shot statistics

        //
        // RACK STATS TAB
        // --------------
        //
        // Things describing the current score.
        //
        private int _currentScore;
        /// <summary>
        /// Every bindable property below follows one pattern. The setter ignores an equal value,
        /// stores the new one, and only then raises PropertyChanged with the property name as a
        /// string literal, so handlers read the new value. If a property is renamed, its literal
        /// must be renamed too, or bindings and the handler below silently stop seeing it.
        /// </summary>
        public int CurrentScore
        {
            get
            {
                return _currentScore;
            }
            set
            {
                if (_currentScore != value)
                {
                    _currentScore = value;
                    OnPropertyChanged("CurrentScore");
                }
            }
        }
        //
        private int _heapScore;
        public int HeapScore
        {
            get
            {
                return _heapScore;
            }
            set
            {
                if (_heapScore != value)
                {
                    _heapScore = value;
                    OnPropertyChanged("HeapScore");
                }
            }
        }
        //
        private int _rackScore;
        public int RackScore
        {
            get
            {
                return _rackScore;
            }
            set
            {
                if (_rackScore != value)
                {
                    _rackScore = value;
                    OnPropertyChanged("RackScore");
                }
            }
        }
        //
        private int _liveFoulCount;
        public int LiveFoulCount
        {
            get
            {
                return _liveFoulCount;
            }
            set
            {
                if (_liveFoulCount != value)
                {
                    _liveFoulCount = value;
                    OnPropertyChanged("LiveFoulCount");
                }
            }
        }

        //
        private int? _currentRun;
        /// <summary>
        /// Nullable, so null and 0 are different values. The lifted != raises a change when moving
        /// between them, but assigning null to an already-null run raises nothing.
        /// </summary>
        public int? CurrentRun
        {
            get
            {
                return _currentRun;
            }
            set
            {
                if (_currentRun != value)
                {
                    _currentRun = value;
                    OnPropertyChanged("CurrentRun");
                }
            }
        }
        //
        private Tuple<List<int>, bool> _runs;
        /// <summary>
        /// Compared by reference. Assigning a new tuple raises a change, but adding to or editing
        /// its list in place does not. Consumers therefore see new runs only when a fresh tuple is
        /// assigned.
        /// </summary>
        public Tuple<List<int>, bool> Runs
        {
            get
            {
                return _runs;
            }
            set
            {
                if (_runs != value)
                {
                    _runs = value;
                    OnPropertyChanged("Runs");
                }
            }
        }
        // 
        // "Pre-process" the player's list of runs; format into bracketed lists, "^"-postfix if safety.
        //
        private string _runsString;
        /// <summary>
        /// None of the handler branches below fill this from Runs. It is assigned independently, so
        /// it can differ from Runs if only one of the two is updated.
        /// </summary>
        public string RunsString
        {
            get
            {
                return _runsString;
            }
            set
            {
                if (_runsString != value)
                {
                    _runsString = value;
                    OnPropertyChanged("RunsString");
                }
            }
        }

        //
        private int _misses;
        public int Misses
        {
            get
            {
                return _misses;
            }
            set
            {
                if (_misses != value)
                {
                    _misses = value;
                    OnPropertyChanged("Misses");
                }
            }
        }
        //
        private int _luckyOnMiss;
        public int LuckyOnMiss
        {
            get
            {
                return _luckyOnMiss;
            }
            set
            {
                if (_luckyOnMiss != value)
                {
                    _luckyOnMiss = value;
                    OnPropertyChanged("LuckyOnMiss");
                }
            }
        }
        //
        private int? _highRun;
        /// <summary>
        /// Same nullable change rule as CurrentRun: null and 0 differ, and null to null raises
        /// nothing.
        /// </summary>
        public int? HighRun
        {
            get
            {
                return _highRun;
            }
            set
            {
                if (_highRun != value)
                {
                    _highRun = value;
                    OnPropertyChanged("HighRun");
                }
            }
        }

        //
        private int _makeIntentCount;
        /// <summary>
        /// The make, safe and take-foul intent counters are independent fields. This class neither
        /// keeps them summed nor checks them against ShotCount.
        /// </summary>
        public int MakeIntentCount
        {
            get
            {
                return _makeIntentCount;
            }
            set
            {
                if (_makeIntentCount != value)
                {
                    _makeIntentCount = value;
                    OnPropertyChanged("MakeIntentCount");
                }
            }
        }
        //
        private int _safeIntentCount;
        public int SafeIntentCount
        {
            get
            {
                return _safeIntentCount;
            }
            set
            {
                if (_safeIntentCount != value)
                {
                    _safeIntentCount = value;
                    OnPropertyChanged("SafeIntentCount");
                }
            }
        }
        //
        private int _takeFoulIntentCount;
        public int TakeFoulIntentCount
        {
            get
            {
                return _takeFoulIntentCount;
            }
            set
            {
                if (_takeFoulIntentCount != value)
                {
                    _takeFoulIntentCount = value;
                    OnPropertyChanged("TakeFoulIntentCount");
                }
            }
        }

        //
        private bool _isDisqualified;
        public bool IsDisqualified
        {
            get
            {
                return _isDisqualified;
            }
            set
            {
                if (_isDisqualified != value)
                {
                    _isDisqualified = value;
                    OnPropertyChanged("IsDisqualified");
                }
            }
        }
        //
        private bool _hasForfeited;
        public bool HasForfeited
        {
            get
            {
                return _hasForfeited;
            }
            set
            {
                if (_hasForfeited != value)
                {
                    _hasForfeited = value;
                    OnPropertyChanged("HasForfeited");
                }
            }
        }

        //
        private System.Nullable<bool> _isWinner;
        /// <summary>
        /// Three states: null, true or false. The lifted comparison raises a change for every move
        /// between any two of them, for example from null to false or from true to false.
        /// </summary>
        public System.Nullable<bool> IsWinner
        {
            get
            {
                return _isWinner;
            }
            set
            {
                if (_isWinner != value)
                {
                    _isWinner = value;
                    OnPropertyChanged("IsWinner");
                }
            }
        }

        //
        // A final, perhaps mandatory, conclusion message.
        //
        private string _conclusionDescription;
        public string ConclusionDescription
        {
            get
            {
                return _conclusionDescription;
            }
            set
            {
                if (_conclusionDescription != value)
                {
                    _conclusionDescription = value;
                    OnPropertyChanged("ConclusionDescription");
                }
            }
        }

        //
        // An optional long conclusion message.
        //
        private string _conclusionLongDescription;
        public string ConclusionLongDescription
        {
            get
            {
                return _conclusionLongDescription;
            }
            set
            {
                if (_conclusionLongDescription != value)
                {
                    _conclusionLongDescription = value;
                    OnPropertyChanged("ConclusionLongDescription");
                }
            }
        }


        //
        // STATISTICS: FOULS TAB
        // ---------------------
        //
        private int _makeIntentFoulCount;
        /// <summary>
        /// Each foul category has its own counter. TotalFoulCount and TotalThreeFoulsCount are
        /// separate fields, not computed from the categories in this class.
        /// </summary>
        public int MakeIntentFoulCount
        {
            get
            {
                return _makeIntentFoulCount;
            }
            set
            {
                if (_makeIntentFoulCount != value)
                {
                    _makeIntentFoulCount = value;
                    OnPropertyChanged("MakeIntentFoulCount");
                }
            }
        }
        //
        private int _safeIntentFoulCount;
        public int SafeIntentFoulCount
        {
            get
            {
                return _safeIntentFoulCount;
            }
            set
            {
                if (_safeIntentFoulCount != value)
                {
                    _safeIntentFoulCount = value;
                    OnPropertyChanged("SafeIntentFoulCount");
                }
            }
        }
        //
        private int _takeFoulIntentFoulCount;
        public int TakeFoulIntentFoulCount
        {
            get
            {
                return _takeFoulIntentFoulCount;
            }
            set
            {
                if (_takeFoulIntentFoulCount != value)
                {
                    _takeFoulIntentFoulCount = value;
                    OnPropertyChanged("TakeFoulIntentFoulCount");
                }
            }
        }
        //
        private int _returnFoulCount;
        public int ReturnFoulCount
        {
            get
            {
                return _returnFoulCount;
            }
            set
            {
                if (_returnFoulCount != value)
                {
                    _returnFoulCount = value;
                    OnPropertyChanged("ReturnFoulCount");
                }
            }
        }
        //
        private int _defensiveFoulCount;
        public int DefensiveFoulCount
        {
            get
            {
                return _defensiveFoulCount;
            }
            set
            {
                if (_defensiveFoulCount != value)
                {
                    _defensiveFoulCount = value;
                    OnPropertyChanged("DefensiveFoulCount");
                }
            }
        }
        //
        private int _totalFoulCount;
        public int TotalFoulCount
        {
            get
            {
                return _totalFoulCount;
            }
            set
            {
                if (_totalFoulCount != value)
                {
                    _totalFoulCount = value;
                    OnPropertyChanged("TotalFoulCount");
                }
            }
        }
        //
        private int _totalThreeFoulsCount;
        public int TotalThreeFoulsCount
        {
            get
            {
                return _totalThreeFoulsCount;
            }
            set
            {
                if (_totalThreeFoulsCount != value)
                {
                    _totalThreeFoulsCount = value;
                    OnPropertyChanged("TotalThreeFoulsCount");
                }
            }
        }
        //
        private int _breakingFoulCount;
        public int BreakingFoulCount
        {
            get
            {
                return _breakingFoulCount;
            }
            set
            {
                if (_breakingFoulCount != value)
                {
                    _breakingFoulCount = value;
                    OnPropertyChanged("BreakingFoulCount");
                }
            }
        }


        //
        // STATISTICS: PLAY TAB
        // --------------------
        //
        // 
        private int _makeIntentNoBallEndOfRunCount;
        /// <summary>
        /// End-of-run counters split by shot intent and by how the run ended. Of these, only the
        /// take-foul foul count is derived here, from its return-foul and defensive-foul parts.
        /// </summary>
        public int MakeIntentNoBallEndOfRunCount
        {
            get
            {
                return _makeIntentNoBallEndOfRunCount;
            }
            set
            {
                if (_makeIntentNoBallEndOfRunCount != value)
                {
                    _makeIntentNoBallEndOfRunCount = value;
                    OnPropertyChanged("MakeIntentNoBallEndOfRunCount");
                }
            }
        }
        //
        private int _makeIntentFoulEndOfRunCount;
        public int MakeIntentFoulEndOfRunCount
        {
            get
            {
                return _makeIntentFoulEndOfRunCount;
            }
            set
            {
                if (_makeIntentFoulEndOfRunCount != value)
                {
                    _makeIntentFoulEndOfRunCount = value;
                    OnPropertyChanged("MakeIntentFoulEndOfRunCount");
                }
            }
        }
        //
        private int _safeIntentNoBallEndOfRunCount;
        public int SafeIntentNoBallEndOfRunCount
        {
            get
            {
                return _safeIntentNoBallEndOfRunCount;
            }
            set
            {
                if (_safeIntentNoBallEndOfRunCount != value)
                {
                    _safeIntentNoBallEndOfRunCount = value;
                    OnPropertyChanged("SafeIntentNoBallEndOfRunCount");
                }
            }
        }
        //
        private int _safeIntentFoulEndOfRunCount;
        public int SafeIntentFoulEndOfRunCount
        {
            get
            {
                return _safeIntentFoulEndOfRunCount;
            }
            set
            {
                if (_safeIntentFoulEndOfRunCount != value)
                {
                    _safeIntentFoulEndOfRunCount = value;
                    OnPropertyChanged("SafeIntentFoulEndOfRunCount");
                }
            }
        }
        //
        private int _takeFoulIntentFoulEndOfRunCount;
        /// <summary>
        /// Derived. The handler overwrites it with the return-foul part plus the defensive-foul
        /// part whenever either part changes; for example, 2 and 3 give 5. A value assigned
        /// directly lasts only until the next change to either part.
        /// </summary>
        public int TakeFoulIntentFoulEndOfRunCount
        {
            get
            {
                return _takeFoulIntentFoulEndOfRunCount;
            }
            set
            {
                if (_takeFoulIntentFoulEndOfRunCount != value)
                {
                    _takeFoulIntentFoulEndOfRunCount = value;
                    OnPropertyChanged("TakeFoulIntentFoulEndOfRunCount");
                }
            }
        }
        //
        private int _takeFoulIntentReturnFoulEndOfRunCount;
        public int TakeFoulIntentReturnFoulEndOfRunCount
        {
            get
            {
                return _takeFoulIntentReturnFoulEndOfRunCount;
            }
            set
            {
                if (_takeFoulIntentReturnFoulEndOfRunCount != value)
                {
                    _takeFoulIntentReturnFoulEndOfRunCount = value;
                    OnPropertyChanged("TakeFoulIntentReturnFoulEndOfRunCount");
                }
            }
        }
        //
        private int _takeFoulIntentDefensiveFoulEndOfRunCount;
        public int TakeFoulIntentDefensiveFoulEndOfRunCount
        {
            get
            {
                return _takeFoulIntentDefensiveFoulEndOfRunCount;
            }
            set
            {
                if (_takeFoulIntentDefensiveFoulEndOfRunCount != value)
                {
                    _takeFoulIntentDefensiveFoulEndOfRunCount = value;
                    OnPropertyChanged("TakeFoulIntentDefensiveFoulEndOfRunCount");
                }
            }
        }

        //
        private int _shotCount;
        public int ShotCount
        {
            get
            {
                return _shotCount;
            }
            set
            {
                if (_shotCount != value)
                {
                    _shotCount = value;
                    OnPropertyChanged("ShotCount");
                }
            }
        }
        //
        private int _defensiveShotCount;
        /// <summary>
        /// DefensiveShotCount and OffensiveShotCount are not tied to ShotCount in this class. No
        /// sum or other relationship between them is enforced here.
        /// </summary>
        public int DefensiveShotCount
        {
            get
            {
                return _defensiveShotCount;
            }
            set
            {
                if (_defensiveShotCount != value)
                {
                    _defensiveShotCount = value;
                    OnPropertyChanged("DefensiveShotCount");
                }
            }
        }
        //
        private int _offensiveShotCount;
        public int OffensiveShotCount
        {
            get
            {
                return _offensiveShotCount;
            }
            set
            {
                if (_offensiveShotCount != value)
                {
                    _offensiveShotCount = value;
                    OnPropertyChanged("OffensiveShotCount");
                }
            }
        }

        //
        private double _offensivePlayIndex = double.NaN;
        /// <summary>
        /// The field starts as NaN, which the handler turns into "-". Because NaN != NaN is true in
        /// C#, assigning NaN again still passes the equality guard and raises a change. That change
        /// only re-sets the string to "-", which raises nothing further.
        /// </summary>
        public double OffensivePlayIndex
        {
            get
            {
                return _offensivePlayIndex;
            }
            set
            {
                if (_offensivePlayIndex != value)
                {
                    _offensivePlayIndex = value;
                    OnPropertyChanged("OffensivePlayIndex");
                }
            }
        }
        //
        // Pre-processed version of OffensivePlayIndex.
        //
        private string _offensivePlayIndexString;
        /// <summary>
        /// Stays null until OffensivePlayIndex is first assigned, because the NaN start value is
        /// written to the field without raising anything. After that it holds three decimals, for
        /// example "0.857" for 0.8567 where the culture uses '.' as separator, or "-" for NaN.
        /// </summary>
        public string OffensivePlayIndexString
        {
            get
            {
                return _offensivePlayIndexString;
            }
            set
            {
                if (_offensivePlayIndexString != value)
                {
                    _offensivePlayIndexString = value;
                    OnPropertyChanged("OffensivePlayIndexString");
                }
            }
        }
        //
        private int _offensivePlayIndexApplicableShotCount;
        /// <summary>
        /// Stored next to the index but not used to compute it here. The index arrives already
        /// calculated.
        /// </summary>
        public int OffensivePlayIndexApplicableShotCount
        {
            get
            {
                return _offensivePlayIndexApplicableShotCount;
            }
            set
            {
                if (_offensivePlayIndexApplicableShotCount != value)
                {
                    _offensivePlayIndexApplicableShotCount = value;
                    OnPropertyChanged("OffensivePlayIndexApplicableShotCount");
                }
            }
        }

        //
        private double _ballsPerInning = double.NaN;
        /// <summary>
        /// Like the other rate fields, it starts as NaN, and its string companion stays null until
        /// the first assignment raises a change.
        /// </summary>
        public double BallsPerInning
        {
            get
            {
                return _ballsPerInning;
            }
            set
            {
                if (_ballsPerInning != value)
                {
                    _ballsPerInning = value;
                    OnPropertyChanged("BallsPerInning");
                }
            }
        }
        //
        // Pre-processed version of BallsPerInning.
        //
        private string _ballsPerInningString;
        /// <summary>
        /// Filled by the handler with one decimal: 3.14159 becomes "3.1", and NaN becomes "-".
        /// </summary>
        public string BallsPerInningString
        {
            get
            {
                return _ballsPerInningString;
            }
            set
            {
                if (_ballsPerInningString != value)
                {
                    _ballsPerInningString = value;
                    OnPropertyChanged("BallsPerInningString");
                }
            }
        }
        //
        private int _bpiInnings;
        public int BpiInnings
        {
            get
            {
                return _bpiInnings;
            }
            set
            {
                if (_bpiInnings != value)
                {
                    _bpiInnings = value;
                    OnPropertyChanged("BpiInnings");
                }
            }
        }

        //
        private double _pointsPerInning = double.NaN;
        public double PointsPerInning
        {
            get
            {
                return _pointsPerInning;
            }
            set
            {
                if (_pointsPerInning != value)
                {
                    _pointsPerInning = value;
                    OnPropertyChanged("PointsPerInning");
                }
            }
        }
        //
        // Pre-processed version of PointsPerInning.
        //
        private string _pointsPerInningString;
        /// <summary>
        /// Same one-decimal formatting and NaN-to-dash rule as BallsPerInningString.
        /// </summary>
        public string PointsPerInningString
        {
            get
            {
                return _pointsPerInningString;
            }
            set
            {
                if (_pointsPerInningString != value)
                {
                    _pointsPerInningString = value;
                    OnPropertyChanged("PointsPerInningString");
                }
            }
        }
        //
        private int _ppiInnings;
        public int PpiInnings
        {
            get
            {
                return _ppiInnings;
            }
            set
            {
                if (_ppiInnings != value)
                {
                    _ppiInnings = value;
                    OnPropertyChanged("PpiInnings");
                }
            }
        }

        //
        private double _ballsPerAttemptedScoringInning = double.NaN;
        public double BallsPerAttemptedScoringInning
        {
            get
            {
                return _ballsPerAttemptedScoringInning;
            }
            set
            {
                if (_ballsPerAttemptedScoringInning != value)
                {
                    _ballsPerAttemptedScoringInning = value;
                    OnPropertyChanged("BallsPerAttemptedScoringInning");
                }
            }
        }
        //
        //
        // Pre-processed version of BallsPerAttemptedScoringInning.
        //
        private string _ballsPerAttemptedScoringInningString;
        /// <summary>
        /// Filled by the handler with one decimal, and "-" for NaN, exactly like the per-inning
        /// strings.
        /// </summary>
        public string BallsPerAttemptedScoringInningString
        {
            get
            {
                return _ballsPerAttemptedScoringInningString;
            }
            set
            {
                if (_ballsPerAttemptedScoringInningString != value)
                {
                    _ballsPerAttemptedScoringInningString = value;
                    OnPropertyChanged("BallsPerAttemptedScoringInningString");
                }
            }
        }
        //
        private int _bpasiAttemptedScoringInnings;
        public int BpasiAttemptedScoringInnings
        {
            get
            {
                return _bpasiAttemptedScoringInnings;
            }
            set
            {
                if (_bpasiAttemptedScoringInnings != value)
                {
                    _bpasiAttemptedScoringInnings = value;
                    OnPropertyChanged("BpasiAttemptedScoringInnings");
                }
            }
        }

        //
        private double _pointsPerAttemptedScoringInning = double.NaN;
        public double PointsPerAttemptedScoringInning
        {
            get
            {
                return _pointsPerAttemptedScoringInning;
            }
            set
            {
                if (_pointsPerAttemptedScoringInning != value)
                {
                    _pointsPerAttemptedScoringInning = value;
                    OnPropertyChanged("PointsPerAttemptedScoringInning");
                }
            }
        }
        //
        //
        // Pre-processed version of PointsPerAttemptedScoringInning.
        //
        private string _pointsPerAttemptedScoringInningString;
        public string PointsPerAttemptedScoringInningString
        {
            get
            {
                return _pointsPerAttemptedScoringInningString;
            }
            set
            {
                if (_pointsPerAttemptedScoringInningString != value)
                {
                    _pointsPerAttemptedScoringInningString = value;
                    OnPropertyChanged("PointsPerAttemptedScoringInningString");
                }
            }
        }
        //
        private int _ppasiAttemptedScoringInnings;
        public int PpasiAttemptedScoringInnings
        {
            get
            {
                return _ppasiAttemptedScoringInnings;
            }
            set
            {
                if (_ppasiAttemptedScoringInnings != value)
                {
                    _ppasiAttemptedScoringInnings = value;
                    OnPropertyChanged("PpasiAttemptedScoringInnings");
                }
            }
        }

        //
        private int _safetySuccessCount;
        /// <summary>
        /// The success count and applicable count are kept alongside SafetySuccessPct. The
        /// percentage itself is not computed from them in this class.
        /// </summary>
        public int SafetySuccessCount
        {
            get
            {
                return _safetySuccessCount;
            }
            set
            {
                if (_safetySuccessCount != value)
                {
                    _safetySuccessCount = value;
                    OnPropertyChanged("SafetySuccessCount");
                }
            }
        }
        //
        private int _safetyApplicableShotCount;
        public int SafetyApplicableShotCount
        {
            get
            {
                return _safetyApplicableShotCount;
            }
            set
            {
                if (_safetyApplicableShotCount != value)
                {
                    _safetyApplicableShotCount = value;
                    OnPropertyChanged("SafetyApplicableShotCount");
                }
            }
        }

        //
        private double _safetySuccessPct = double.NaN;
        /// <summary>
        /// Stored as a fraction, because the "p1" format used by the handler multiplies by 100. A
        /// value of 0.4567 is shown as 45.7 with the current culture's percent sign and spacing.
        /// </summary>
        public double SafetySuccessPct
        {
            get
            {
                return _safetySuccessPct;
            }
            set
            {
                if (_safetySuccessPct != value)
                {
                    _safetySuccessPct = value;
                    OnPropertyChanged("SafetySuccessPct");
                }
            }
        }
        //
        // Pre-processed version of SafetySuccessPct.
        //
        private string _safetySuccessPctString;
        public string SafetySuccessPctString
        {
            get
            {
                return _safetySuccessPctString;
            }
            set
            {
                if (_safetySuccessPctString != value)
                {
                    _safetySuccessPctString = value;
                    OnPropertyChanged("SafetySuccessPctString");
                }
            }
        }

        //
        private int _smoothEndOfRunCount;
        public int SmoothEndOfRunCount
        {
            get
            {
                return _smoothEndOfRunCount;
            }
            set
            {
                if (_smoothEndOfRunCount != value)
                {
                    _smoothEndOfRunCount = value;
                    OnPropertyChanged("SmoothEndOfRunCount");
                }
            }
        }
        //
        private int _endOfRunCount;
        public int EndOfRunCount
        {
            get
            {
                return _endOfRunCount;
            }
            set
            {
                if (_endOfRunCount != value)
                {
                    _endOfRunCount = value;
                    OnPropertyChanged("EndOfRunCount");
                }
            }
        }

        //
        private double _smoothEndOfRunPct = double.NaN;
        /// <summary>
        /// Also a fraction formatted with "p1": 0.5 shows as 50.0 with the culture's percent sign,
        /// and NaN shows as "-".
        /// </summary>
        public double SmoothEndOfRunPct
        {
            get
            {
                return _smoothEndOfRunPct;
            }
            set
            {
                if (_smoothEndOfRunPct != value)
                {
                    _smoothEndOfRunPct = value;
                    OnPropertyChanged("SmoothEndOfRunPct");
                }
            }
        }
        //
        // Pre-processed version of SmoothEndOfRunPct.
        //
        private string _smoothEndOfRunPctString;
        public string SmoothEndOfRunPctString
        {
            get
            {
                return _smoothEndOfRunPctString;
            }
            set
            {
                if (_smoothEndOfRunPctString != value)
                {
                    _smoothEndOfRunPctString = value;
                    OnPropertyChanged("SmoothEndOfRunPctString");
                }
            }
        }


        //
        // STATISTICS: CLOCK TAB
        // ---------------------
        //
        private TimeSpan _totalShotTime;
        /// <summary>
        /// Totals and averages held as TimeSpan values. Only the three averages drive the handler,
        /// which derives a seconds value and a display string from each.
        /// </summary>
        public TimeSpan TotalShotTime
        {
            get
            {
                return _totalShotTime;
            }
            set
            {
                if (_totalShotTime != value)
                {
                    _totalShotTime = value;
                    OnPropertyChanged("TotalShotTime");
                }
            }
        }
        //
        private TimeSpan _totalOffensiveShotTime;
        public TimeSpan TotalOffensiveShotTime
        {
            get
            {
                return _totalOffensiveShotTime;
            }
            set
            {
                if (_totalOffensiveShotTime != value)
                {
                    _totalOffensiveShotTime = value;
                    OnPropertyChanged("TotalOffensiveShotTime");
                }
            }
        }
        //
        private TimeSpan _totalDefensiveShotTime;
        public TimeSpan TotalDefensiveShotTime
        {
            get
            {
                return _totalDefensiveShotTime;
            }
            set
            {
                if (_totalDefensiveShotTime != value)
                {
                    _totalDefensiveShotTime = value;
                    OnPropertyChanged("TotalDefensiveShotTime");
                }
            }
        }
        //
        private TimeSpan _averageShotTime;
        /// <summary>
        /// Each change makes the handler overwrite AverageShotTimeInSec and
        /// AverageShotTimeSmartString. Values assigned directly to those two do not survive the
        /// next change of this property.
        /// </summary>
        public TimeSpan AverageShotTime
        {
            get
            {
                return _averageShotTime;
            }
            set
            {
                if (_averageShotTime != value)
                {
                    _averageShotTime = value;
                    OnPropertyChanged("AverageShotTime");
                }
            }
        }
        //
        private TimeSpan _averageOffensiveShotTime;
        public TimeSpan AverageOffensiveShotTime
        {
            get
            {
                return _averageOffensiveShotTime;
            }
            set
            {
                if (_averageOffensiveShotTime != value)
                {
                    _averageOffensiveShotTime = value;
                    OnPropertyChanged("AverageOffensiveShotTime");
                }
            }
        }
        //
        private TimeSpan _averageDefensiveShotTime;
        public TimeSpan AverageDefensiveShotTime
        {
            get
            {
                return _averageDefensiveShotTime;
            }
            set
            {
                if (_averageDefensiveShotTime != value)
                {
                    _averageDefensiveShotTime = value;
                    OnPropertyChanged("AverageDefensiveShotTime");
                }
            }
        }

        //
        private double _averageShotTimeInSec;
        /// <summary>
        /// Setting this raises its own change too, but the handler has no branch for it, so nothing
        /// further is derived from it.
        /// </summary>
        public double AverageShotTimeInSec
        {
            get
            {
                return _averageShotTimeInSec;
            }
            set
            {
                if (_averageShotTimeInSec != value)
                {
                    _averageShotTimeInSec = value;
                    OnPropertyChanged("AverageShotTimeInSec");
                }
            }
        }
        //
        private double _averageOffensiveShotTimeInSec;
        public double AverageOffensiveShotTimeInSec
        {
            get
            {
                return _averageOffensiveShotTimeInSec;
            }
            set
            {
                if (_averageOffensiveShotTimeInSec != value)
                {
                    _averageOffensiveShotTimeInSec = value;
                    OnPropertyChanged("AverageOffensiveShotTimeInSec");
                }
            }
        }
        //
        private double _averageDefensiveShotTimeInSec;
        public double AverageDefensiveShotTimeInSec
        {
            get
            {
                return _averageDefensiveShotTimeInSec;
            }
            set
            {
                if (_averageDefensiveShotTimeInSec != value)
                {
                    _averageDefensiveShotTimeInSec = value;
                    OnPropertyChanged("AverageDefensiveShotTimeInSec");
                }
            }
        }

        //
        // Pre-process string version of the above average shot time second-based numbers, based on magnitude.
        // Rounded off in various ways, depending on what we think is good presentation.
        //
        private string _averageShotTimeSmartString;
        public string AverageShotTimeSmartString
        {
            get
            {
                return _averageShotTimeSmartString;
            }
            set
            {
                if (_averageShotTimeSmartString != value)
                {
                    _averageShotTimeSmartString = value;
                    OnPropertyChanged("AverageShotTimeSmartString");
                }
            }
        }
        //
        // Pre-process string version of the above average shot time second-based numbers, based on magnitude.
        // Rounded off in various ways, depending on what we think is good presentation.
        //
        private string _averageOffensiveShotTimeSmartString;
        public string AverageOffensiveShotTimeSmartString
        {
            get
            {
                return _averageOffensiveShotTimeSmartString;
            }
            set
            {
                if (_averageOffensiveShotTimeSmartString != value)
                {
                    _averageOffensiveShotTimeSmartString = value;
                    OnPropertyChanged("AverageOffensiveShotTimeSmartString");
                }
            }
        }
        //
        // Pre-process string version of the above average shot time second-based numbers, based on magnitude.
        // Rounded off in various ways, depending on what we think is good presentation.
        //
        private string _averageDefensiveShotTimeSmartString;
        public string AverageDefensiveShotTimeSmartString
        {
            get
            {
                return _averageDefensiveShotTimeSmartString;
            }
            set
            {
                if (_averageDefensiveShotTimeSmartString != value)
                {
                    _averageDefensiveShotTimeSmartString = value;
                    OnPropertyChanged("AverageDefensiveShotTimeSmartString");
                }
            }
        }


        //
        // STATISTICS: RACK BY RACK TAB
        // ----------------------------
        //
        //
        // Explicitly tell who the player is currently playing for, in a multi-player rack map.
        // Well, "telling" may be taking it a bit too far; we just show the integer number of the player (index+1 actually).
        //
        private int _playingFor;
        public int PlayingFor
        {
            get
            {
                return _playingFor;
            }
            set
            {
                if (_playingFor != value)
                {
                    _playingFor = value;
                    OnPropertyChanged("PlayingFor");
                }
            }
        }
        //
        // Trying some animation smoothing...
        //
        private bool _showFoulMessage;
        public bool ShowFoulMessage
        {
            get
            {
                return _showFoulMessage;
            }
            set
            {
                if (_showFoulMessage != value)
                {
                    _showFoulMessage = value;
                    OnPropertyChanged("ShowFoulMessage");
                }
            }
        }
        //
        // Trying some animation smoothing...
        //
        private bool _show2ndFoulMessage;
        public bool Show2ndFoulMessage
        {
            get
            {
                return _show2ndFoulMessage;
            }
            set
            {
                if (_show2ndFoulMessage != value)
                {
                    _show2ndFoulMessage = value;
                    OnPropertyChanged("Show2ndFoulMessage");
                }
            }
        }
        //
        // Trying some animation smoothing...
        //
        private bool _show3rdFoulMessage;
        public bool Show3rdFoulMessage
        {
            get
            {
                return _show3rdFoulMessage;
            }
            set
            {
                if (_show3rdFoulMessage != value)
                {
                    _show3rdFoulMessage = value;
                    OnPropertyChanged("Show3rdFoulMessage");
                }
            }
        }
        //
        private bool _show3FoulPenaltyMessage;
        /// <summary>
        /// Like the three foul-message flags above, a plain bool that nothing in this class sets.
        /// Whatever drives the foul display assigns it from outside.
        /// </summary>
        public bool Show3FoulPenaltyMessage
        {
            get
            {
                return _show3FoulPenaltyMessage;
            }
            set
            {
                if (_show3FoulPenaltyMessage != value)
                {
                    _show3FoulPenaltyMessage = value;
                    OnPropertyChanged("Show3FoulPenaltyMessage");
                }
            }
        }
        //
        // Input (you type) for arbitrary rack score. Will not assign the player's current rack score though, but the specific rack selected.
        //
        private int _rackByRackInputRackScore;
        public int RackByRackInputRackScore
        {
            get
            {
                return _rackByRackInputRackScore;
            }
            set
            {
                if (_rackByRackInputRackScore != value)
                {
                    _rackByRackInputRackScore = value;
                    OnPropertyChanged("RackByRackInputRackScore");
                }
            }
        }
        //
        // Tracking temporary score, after user input for rack by rack (see RackByRackInputRackScore).
        //
        private int _rackByRackTempScore;
        public int RackByRackTempScore
        {
            get
            {
                return _rackByRackTempScore;
            }
            set
            {
                if (_rackByRackTempScore != value)
                {
                    _rackByRackTempScore = value;
                    OnPropertyChanged("RackByRackTempScore");
                }
            }
        }

        //
        // Let's keep the code for numbers formatting in one central place, no matter what format it is in.
        //
        private void PlayerViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            //
            // As always:
            // A LOT of property changed events, and skipping if checks here might be favorable...
            //

            if (e.PropertyName == "OffensivePlayIndex")
            {
                // Each branch reads the property through its getter, which already returns the new
                // value because the setter stores it before raising. Setting the string raises
                // PropertyChanged again and re-enters this handler, where the String name matches
                // no branch. Format "f3" keeps three decimals, and NaN becomes "-".
                this.OffensivePlayIndexString = double.IsNaN(this.OffensivePlayIndex) == true ? "-" : this.OffensivePlayIndex.ToString("f3");
            }
            else if (e.PropertyName == "BallsPerInning")
            {
                // One decimal for the per-inning rates: 3.14159 becomes "3.1".
                this.BallsPerInningString = double.IsNaN(this.BallsPerInning) == true ? "-" : this.BallsPerInning.ToString("f1");
            }
            else if (e.PropertyName == "PointsPerInning")
            {
                this.PointsPerInningString = double.IsNaN(this.PointsPerInning) == true ? "-" : this.PointsPerInning.ToString("f1");
            }
            else if (e.PropertyName == "BallsPerAttemptedScoringInning")
            {
                this.BallsPerAttemptedScoringInningString = double.IsNaN(this.BallsPerAttemptedScoringInning) == true ? "-" : this.BallsPerAttemptedScoringInning.ToString("f1");
            }
            else if (e.PropertyName == "PointsPerAttemptedScoringInning")
            {
                this.PointsPerAttemptedScoringInningString = double.IsNaN(this.PointsPerAttemptedScoringInning) == true ? "-" : this.PointsPerAttemptedScoringInning.ToString("f1");
            }
            else if (e.PropertyName == "SafetySuccessPct")
            {
                // "p1" multiplies by 100 and adds the culture's percent sign. A value of 0.4567
                // becomes 45.7 with that sign.
                this.SafetySuccessPctString = double.IsNaN(this.SafetySuccessPct) == true ? "-" : this.SafetySuccessPct.ToString("p1");
            }
            else if (e.PropertyName == "SmoothEndOfRunPct")
            {
                // Same percentage formatting as the safety success rate.
                this.SmoothEndOfRunPctString = double.IsNaN(this.SmoothEndOfRunPct) == true ? "-" : this.SmoothEndOfRunPct.ToString("p1");
            }
            else if (e.PropertyName == "TakeFoulIntentDefensiveFoulEndOfRunCount" || e.PropertyName == "TakeFoulIntentReturnFoulEndOfRunCount")
            {
                // This assignment raises its own change, which matches no branch. The sum is
                // therefore computed once per change of either part, with no loop.
                this.TakeFoulIntentFoulEndOfRunCount = this.TakeFoulIntentDefensiveFoulEndOfRunCount + this.TakeFoulIntentReturnFoulEndOfRunCount;
            }
            else if (e.PropertyName == "AverageShotTime")
            {
                // Whole and fractional seconds as a double; for example, 1 minute 5.25 seconds
                // gives 65.25.
                this.AverageShotTimeInSec = this.AverageShotTime.TotalSeconds;

                // The cut-off is 100 seconds. For example, 42.37 gives "42.4 s" and 125.6 gives
                // "126 s". A value of 99.96 still takes the one-decimal branch and rounds up to
                // "100.0 s".
                if (this.AverageShotTime.TotalSeconds < 100)
                {
                    this.AverageShotTimeSmartString = string.Format("{0:f1} s", this.AverageShotTime.TotalSeconds);
                }
                else
                {
                    this.AverageShotTimeSmartString = string.Format("{0:f0} s", this.AverageShotTime.TotalSeconds);
                }
            }
            else if (e.PropertyName == "AverageOffensiveShotTime")
            {
                // Same seconds value and 100-second cut-off as the overall average, applied to
                // offensive shots.
                this.AverageOffensiveShotTimeInSec = this.AverageOffensiveShotTime.TotalSeconds;

                if (this.AverageOffensiveShotTime.TotalSeconds < 100)
                {
                    this.AverageOffensiveShotTimeSmartString = string.Format("{0:f1} s", this.AverageOffensiveShotTime.TotalSeconds);
                }
                else
                {
                    this.AverageOffensiveShotTimeSmartString = string.Format("{0:f0} s", this.AverageOffensiveShotTime.TotalSeconds);
                }
            }
            else if (e.PropertyName == "AverageDefensiveShotTime")
            {
                // Same seconds value and 100-second cut-off, applied to defensive shots.
                this.AverageDefensiveShotTimeInSec = this.AverageDefensiveShotTime.TotalSeconds;

                if (this.AverageDefensiveShotTime.TotalSeconds < 100)
                {
                    this.AverageDefensiveShotTimeSmartString = string.Format("{0:f1} s", this.AverageDefensiveShotTime.TotalSeconds);
                }
                else
                {
                    this.AverageDefensiveShotTimeSmartString = string.Format("{0:f0} s", this.AverageDefensiveShotTime.TotalSeconds);
                }
            }
            else if (e.PropertyName == "CountryNameFilterString")
            {
                //
                // User changed the country filtering word/letters.
                //
                _countryCollectionView.Refresh();
            }
        }
        #endregion


        //
        // Country/nationality business stuff. 
        //
        private ICollectionView _countryCollectionView;
        /// <summary>
        /// Read-only. The view is created once in the constructor with a fixed filter and sort, and
        /// only Refresh re-runs the filter.
        /// </summary>
        public ICollectionView CountryCollectionView
        {
            get
            {
                return _countryCollectionView;
            }
        }
        //
        private PlayerPositionTag? _positionTag = null;
        /// <summary>
        /// The commands read .Value from this backing field on every check and execution, so
        /// assigning null here makes them throw InvalidOperationException. The constructor writes
        /// the field directly, so no PositionTag change is raised at construction.
        /// </summary>
        public PlayerPositionTag? PositionTag
        {
            get
            {
                return _positionTag;
            }
            set
            {
                if (_positionTag != value)
                {
                    _positionTag = value;
                    OnPropertyChanged("PositionTag");
                }
            }
        }
        //
        public string PlayerPositionLabel
        {
            get
            {
                // ONE maps to "Player 1"; any other value, including null, maps to "Player 2".
                return $"Player {(this.PositionTag == PlayerPositionTag.ONE ? "1" : "2")}";
            }
        }
        //
        private string _name;
        public string Name
        {
            get
            {
                return _name;
            }
            set
            {
                if (_name != value)
                {
                    _name = value;
                    OnPropertyChanged("Name");
                }
            }
        }
        //
        // Determines whether the popup (drop-down) showing all available countries is open or not.
        //
        private bool _isCountryPopupShowing;
        /// <summary>
        /// Set to false by both country commands. In each case the write happens on the UI thread:
        /// directly in one command, through the captured dispatcher in the other.
        /// </summary>
        public bool IsCountryPopupShowing
        {
            get
            {
                return _isCountryPopupShowing;
            }
            set
            {
                if (_isCountryPopupShowing != value)
                {
                    _isCountryPopupShowing = value;
                    OnPropertyChanged("IsCountryPopupShowing");
                }
            }
        }
        //
        // Determines focus.
        //
        private bool _countryPopupHasFocus;
        public bool CountryPopupHasFocus
        {
            get
            {
                return _countryPopupHasFocus;
            }
            set
            {
                if (_countryPopupHasFocus != value)
                {
                    _countryPopupHasFocus = value;
                    OnPropertyChanged("CountryPopupHasFocus");
                }
            }
        }
        //
        public ICommand RemoveSelectedCountryCmd { get; private set; }
        //
        // Done on mouse button release.
        // 
        public ICommand CloseCountryPopupCmd { get; private set; }
        //
        // For entering text input to be possibly used in a filter (which filters the awaiting political nations list).
        //
        private string _countryNameFilterString;
        /// <summary>
        /// Each change makes the handler refresh the country view, which re-runs FilterCountries on
        /// every item. Both null and the empty string let every country through.
        /// </summary>
        public string CountryNameFilterString
        {
            get
            {
                return _countryNameFilterString;
            }
            set
            {
                if (_countryNameFilterString != value)
                {
                    _countryNameFilterString = value;
                    OnPropertyChanged("CountryNameFilterString");
                }
            }
        }
        //
        private CountryInfo _selectedCountry;
        /// <summary>
        /// Compared by reference, so re-selecting the same instance raises nothing.
        /// RemoveSelectedCountryCmd sets it to null.
        /// </summary>
        public CountryInfo SelectedCountry
        {
            get
            {
                return _selectedCountry;
            }
            set
            {
                if (_selectedCountry != value)
                {
                    _selectedCountry = value;
                    OnPropertyChanged("SelectedCountry");
                }
            }
        }
        //
        // Filter function for the country picker/filter/selector thing.
        //
        private bool FilterCountries(object countryInfoObject)
        {
            // Direct cast, so every item in the board's country collection must be a CountryInfo,
            // or the cast throws while the view filters. Case is ignored by lowering both sides
            // before Contains. For example, filter "or" matches a name "Norway", and also any item
            // with an abbreviation containing "or". An empty filter matches everything because
            // every string contains the empty string.
            CountryInfo ci = (CountryInfo)countryInfoObject;

            //
            // Even if we filter for the two letter code, the filtering looks for the both two letter or three letter code...
            // It will also show the fancy name of the nation.
            //
            // Compare by using 'Contains'...
            //
            return CountryNameFilterString == null ||
                   ci.Name.ToLower().Contains(CountryNameFilterString.ToLower()) ||
                   ci.Abbrevs.Any(ab => ab.ToLower().Contains(CountryNameFilterString.ToLower()));
        }
        //
        private string _nickname;
        public string Nickname
        {
            get
            {
                return _nickname;
            }
            set
            {
                if (_nickname != value)
                {
                    _nickname = value;
                    OnPropertyChanged("Nickname");
                }
            }
        }
        //
        // This could be very interesting in an organized tournament. When the "match" (between the two players at the table)
        // is running, one will at the tournament estimate this handicap, or take it from his tournament database.
        //
        private string _rankingHandicap;
        /// <summary>
        /// Held as free text rather than a number, so any notation can be stored without parsing.
        /// </summary>
        public string RankingHandicap
        {
            get
            {
                return _rankingHandicap;
            }
            set
            {
                if (_rankingHandicap != value)
                {
                    _rankingHandicap = value;
                    OnPropertyChanged("RankingHandicap");
                }
            }
        }
        //
        // Obviously very interesting while the game is running.
        //
        private int? _goingTo = null;
        /// <summary>
        /// Nullable. null differs from every number, including 0, for the change check, while null
        /// to null raises nothing.
        /// </summary>
        public int? GoingTo
        {
            get
            {
                return _goingTo;
            }
            set
            {
                if (_goingTo != value)
                {
                    _goingTo = value;
                    OnPropertyChanged("GoingTo");
                }
            }
        }
    }
}
