/*
 * Routes the control board's commands into the match model and out to the boards. Recording
 * handlers push a match element or add a rack event, then call ProcessAfterAction to recompute
 * derived state and SendMatchState to push that state, with optional live event flags, to peers.
 * The CanExecute predicates gate each button on the same derived state. Undo and redo share the
 * _matchElements and _redoStack stacks, and the shot timer _shotTimer is restarted, reset, stopped
 * or resumed here, with each change reported as a live event. Rack-by-rack input builds pending
 * per-player rack scores on the player view models until Commit rack turns them into one
 * Adjustment element. The remaining handlers build clipboard exports, run the save and load
 * dialogs, show stat glimpses and look up the LAN address.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Collections.Generic;
using System.Linq;
using ca.veltania.extensions;
using ca.veltania.wpf;
using Microsoft.Win32;
using System.Text;
using System.Reflection;
using FourteenOneEngine.Serialization;
using System.Windows.Controls;
using System.Runtime.CompilerServices;
using System.Threading;
using FourteenOneEngine.Resources;
using Scoreboard.App;

namespace FourteenOneEngine
{
    public partial class ControlBoardViewModel : ViewModelBase
    {
        #region Undo/Redo


        /// <summary>
        /// _redoStack stays null until StartMatchCmdExecute or NewMatchCmdExecute creates it, so
        /// the null check keeps redo disabled before any match exists.
        /// </summary>
        private bool RedoEventCmdCanExecute(object parameter) => _redoStack != null && _redoStack.Count > 0;


        private void RedoEventCmdExecute()
        {
            Redo();

            // Every undo and redo handler here passes preserveRedoStack: true and
            // suppressScreenshotCapture: true. Handlers that record new play call
            // ProcessAfterAction with its defaults, which keeps the two kinds of action apart.
            ProcessAfterAction(preserveRedoStack: true, suppressScreenshotCapture: true);
            SendMatchState();
        }


        /// <summary>
        /// Ten undos are offered only when ten undo steps exist, so the loop below never runs past
        /// an empty history. One step takes both an empty rack and the last event of the rack
        /// before it, so each rack after the first counts one step less than its elements.
        /// </summary>
        public bool Undo10EventCmdCanExecute(object parameter) => TotalElementsCount - Math.Max(RackCount - 1, 0) >= 10;


        private void Undo10EventCmdExecute()
        {
            // Undo runs ten times with no check between calls. Only the CanExecute gate ensures
            // the history is deep enough for that.
            for (int i = 0; i < 10; i++)
            {
                Undo();
            }

            // Recalculation and the peer update run once, after the whole batch, not once per
            // step.
            ProcessAfterAction(preserveRedoStack: true, suppressScreenshotCapture: true);
            SendMatchState();
        }


        /// <summary>
        /// The gate demands at least ten entries because the loop below calls Redo ten times
        /// without checking the stack.
        /// </summary>
        private bool Redo10EventCmdCanExecute(object parameter) => _redoStack != null && _redoStack.Count >= 10;


        private void Redo10EventCmdExecute()
        {
            for (int i = 0; i < 10; i++)
            {
                Redo();
            }

            ProcessAfterAction(preserveRedoStack: true, suppressScreenshotCapture: true);
            SendMatchState();
        }


        public bool UndoAllEventCmdCanExecute(object parameter) => HasElements;


        private void UndoAllEventCmdExecute()
        {
            // The loop ends only when HasElements turns false, so each Undo must remove something.
            // Peers get a single state at the end.
            while (HasElements)
            {
                Undo();
            }

            ProcessAfterAction(preserveRedoStack: true, suppressScreenshotCapture: true);
            SendMatchState();
        }


        private bool RedoAllEventCmdCanExecute(object parameter) => _redoStack != null && _redoStack.Count > 0;


        private void RedoAllEventCmdExecute()
        {
            // The null test is repeated on each pass, as in the gate, so an absent stack simply
            // skips the loop.
            while (_redoStack != null && _redoStack.Count > 0)
            {
                Redo();
            }

            ProcessAfterAction(preserveRedoStack: true, suppressScreenshotCapture: true);
            SendMatchState();
        }


        #endregion



        #region Match and scoring commands


        /// <summary>
        /// A match starts once; on a first run the stacks do not exist yet and are created here.
        /// </summary>
        private bool StartMatchCmdCanExecute(object parameter) => !MatchStarted;


        private void StartMatchCmdExecute()
        {
            // Stacks are created only when missing, so elements and redo entries already in them
            // are kept.
            if (_matchElements == null)
            {
                _matchElements = new Stack<MatchElement>();
            }
            if (_redoStack == null)
            {
                _redoStack = new Stack<Redoable>();
            }
            // The MatchStart element carries the local time at which the button was pressed.
            _matchElements.Push(new MatchElements.MatchStart(DateTime.Now));

            // Starting the match is a new action, so ProcessAfterAction runs with its defaults.
            ProcessAfterAction();
            SendMatchState();
        }


        private void NewMatchCmdExecute()
        {
            // Replaces both stacks with new ones rather than clearing them, gives the match a new
            // Guid, clears any user pause and zeroes the shot timer.
            if (UserAcceptsLosingUnsavedData("start a new match"))
            {
                _matchElements = new Stack<MatchElement>();
                _redoStack = new Stack<Redoable>();
                MatchUniqueId = Guid.NewGuid();
                TimerPausedByUser = false;
                _shotTimer.Reset();

                // The unsaved flag is cleared only after ProcessAfterAction, so the value left in
                // place is false whatever that call sets.
                ProcessAfterAction();
                // Nothing of the new match needs saving yet.
                HasUnsavedMatchData = false;
                SendMatchState();
            }
        }


        private bool UndoEventCmdCanExecute(object parameter) => HasElements;


        private void UndoEventCmdExecute()
        {
            // A single-step undo follows the same post-processing as the batch versions.
            Undo();

            ProcessAfterAction(preserveRedoStack: true, suppressScreenshotCapture: true);
            SendMatchState();
        }


        /// <summary>
        /// The first rack follows the breakshot decision; each next one follows the end of the
        /// rack before it, until a player reaches the target. A rack-by-rack match opens no rack:
        /// there Commit rack records each rack.
        /// </summary>
        private bool NextRackCmdCanExecute(object parameter) => InputMode != MatchControlsMode.RackByRack && IsOutOfNormalRackAction && !OnePlayerHasEnoughPoints();


        private void NextRackCmdExecute()
        {
            // The ended rack is closed with its RACK_ENDS event, as Redo does.
            if (IsInRack)
            {
                CurrentRack.AddEvent(new RackEvent(PlayEventType.RACK_ENDS));
            }
            // The new rack's number counts only the Rack elements, so MatchStart and Adjustment
            // elements don't shift it. With two racks already in AllMatchElements, the new one is
            // rack 3.
            _matchElements.Push(new MatchElements.Rack(AllMatchElements.Count(me => me is MatchElements.Rack) + 1));

            // Opening a rack is a new action, so ProcessAfterAction runs with defaults.
            ProcessAfterAction();
            SendMatchState();
        }


        /// <summary>
        /// The incoming player's shot timer is started by hand, unless it already runs; out of the
        /// normal rack action the button stays available.
        /// </summary>
        private bool PlayerSwitchDoneCanExecute(object parameter) => CurrentPlayer.HasValue && (!ShotTimerRunning || IsOutOfNormalRackAction);


        private void PlayerSwitchDoneCmdExecute()
        {
            // The timer restarts from zero and any user pause is cleared. No match data changes,
            // so SendMatchState is called without ProcessAfterAction.
            TimerPausedByUser = false;
            _shotTimer.Restart();

            SendMatchState(new LiveEventParameters
            {
                IsTimeRestartingLiveEvent = true
            });
        }


        /// <summary>
        /// Stops the shot timer when the shot is played, so waiting for the result adds no time.
        /// </summary>
        private bool ShotFiredCmdCanExecute(object parameter) => ShotTimerRunning;


        private void ShotFiredCmdExecute()
        {
            // Shot reads _shotTimer.Elapsed when the result is entered, so the value stopped here
            // is the shot time the event records.
            _shotTimer.Stop();

            SendMatchState(new LiveEventParameters
            {
                IsTimeStoppingLiveEvent = true
            });
        }


        /// <summary>
        /// Resets a running shot timer, and restarts a stopped one from zero.
        /// </summary>
        private void TimerCmdExecute()
        {
            TimerPausedByUser = false;
            // The two live event flags are always opposite. A stopped timer is restarted from zero
            // and reported as restarting; a running one is reset and reported as resetting.
            bool restart = !_shotTimer.IsRunning;
            if (restart)
            {
                _shotTimer.Restart();
            }
            else
            {
                _shotTimer.Reset();
            }

            SendMatchState(new LiveEventParameters
            {
                IsTimeRestartingLiveEvent = restart,
                IsTimeResettingLiveEvent = !restart
            });
        }


        /// <summary>
        /// A shot can be entered for the player at the table while the rack and the match go on
        /// and no break-foul decision or three-foul penalty is pending.
        /// </summary>
        private bool CanEnterShot() => BreakshotDecisionMade && !MatchEnded && ShouldIntentChangeBeAllowed();


        /// <summary>
        /// The player cannot pocket more balls than the rack holds or than the points still
        /// needed.
        /// </summary>
        private bool CanMakeBalls(int balls) => CanEnterShot() && CurrentRack.PocketedBallsCount + balls <= 15 && CurrentPlayerCurrentScore + balls <= CurrentPlayerGoingTo;


        /// <summary>
        /// A breaking foul is possible on an opening break: the first shot of the first rack, or
        /// of a rack that follows a reracking foul.
        /// </summary>
        private bool IsOpeningBreak() => IsInRack && !CurrentRack.HasEventsByPlayers &&
                                         (IsCurrentRackFirstRack || PreviousRack.HasEventsByPlayers &&
                                            (PreviousRack.AllEventsByPlayers.Last().EventType == PlayEventType.RERACK_ON_BREAK_FOUL ||
                                             PreviousRack.AllEventsByPlayers.Last().EventType == PlayEventType.THREE_FOUL_RERACK));


        /// <summary>
        /// Builds an event for the player at the table, stamped with the shot timer's current
        /// elapsed time. PlayerPlaying must hold a value, as .Value on an empty nullable throws.
        /// </summary>
        private RackEvent Shot(PlayEventType type, ShotIntent intent) => new RackEvent(type, intent, PlayerPlaying.Value, _shotTimer.Elapsed);


        /// <summary>
        /// Adds the event to the current rack and times the next shot: the shot timer restarts
        /// when the same player stays at the table, or on a change of player with
        /// AutoStartTimerOnPlayerChange, unless the rack or the match is ending; otherwise it
        /// resets. Peers get the state with the timer change added to the live event.
        /// </summary>
        private void RecordRackEvent(RackEvent rackEvent, LiveEventParameters liveEvtParams = null)
        {
            // The event joins the open rack; CurrentRack must exist, which the callers' gates are
            // meant to ensure.
            CurrentRack.AddEvent(rackEvent);
            // ProcessAfterAction runs before the timer decision so that CurrentPlayer,
            // IsOutOfNormalRackAction and MatchEnded already describe the state after this event.
            ProcessAfterAction();

            // For example, a 2-ball pocket by player ONE leaves CurrentPlayer ONE, so the timer
            // restarts. A miss hands the table over, so it restarts only if
            // AutoStartTimerOnPlayerChange is on, and resets otherwise.
            bool timeNextShot = !IsOutOfNormalRackAction && !MatchEnded && (CurrentPlayer == rackEvent.Player || AutoStartTimerOnPlayerChange);
            TimerPausedByUser = false;
            if (timeNextShot)
            {
                _shotTimer.Restart();
            }
            else
            {
                _shotTimer.Reset();
            }

            // Flags the caller set, such as foul details, are kept. The timer and turn flags are
            // always overwritten here.
            liveEvtParams = liveEvtParams ?? new LiveEventParameters();
            liveEvtParams.IsTimeRestartingLiveEvent = timeNextShot;
            liveEvtParams.IsTimeResettingLiveEvent = !timeNextShot;
            // The turn-losing flag compares the player at the table after the event with the one
            // who played it.
            liveEvtParams.IsPlayerTurnLosingEvent = CurrentPlayer != rackEvent.Player;
            SendMatchState(liveEvtParams);
        }


        /// <summary>
        /// A foul shows the foul message picked by the fouling player's foul run before it, here
        /// and on the peers.
        /// </summary>
        private void RecordFoul(PlayEventType type, ShotIntent intent)
        {
            // The fouling player is captured before the event is recorded, since recording may
            // pass the table to the opponent.
            var playerThatFouled = PlayerPlaying.Value;
            // LiveFoulCount is read before RecordRackEvent recalculates the state. Both the live
            // event and the foul message get the count as it stood before this foul.
            int liveFoulCountBeforeRecalc = (playerThatFouled == PlayerPositionTag.ONE ? PlayerVm_1 : PlayerVm_2).LiveFoulCount;

            RecordRackEvent(Shot(type, intent), new LiveEventParameters
            {
                IsPlayerFoulLiveEvent = true,
                PlayerThatFouled = playerThatFouled,
                LiveFoulCount = liveFoulCountBeforeRecalc
            });
            ShowThenHideFoulMessage(playerThatFouled, liveFoulCountBeforeRecalc, 3000);
        }


        /// <summary>
        /// Each Makes N handler pairs with CanMakeBalls(N), so the gate checks the same count the
        /// event records. With 13 balls pocketed in the rack, Makes 2 reaches 15 and is allowed,
        /// while Makes 3 would reach 16 and is disabled.
        /// </summary>
        private bool Makes1BallCmdCanExecute(object parameter) => CanMakeBalls(1);
        private void Makes1BallCmdExecute() => RecordRackEvent(Shot(PlayEventType.POCKET_1_BALL, ShotIntent.Make));

        private bool Makes2BallsCmdCanExecute(object parameter) => CanMakeBalls(2);
        private void Makes2BallsCmdExecute() => RecordRackEvent(Shot(PlayEventType.POCKET_2_BALLS, ShotIntent.Make));

        private bool Makes3BallsCmdCanExecute(object parameter) => CanMakeBalls(3);
        private void Makes3BallsCmdExecute() => RecordRackEvent(Shot(PlayEventType.POCKET_3_BALLS, ShotIntent.Make));

        private bool Makes4BallsCmdCanExecute(object parameter) => CanMakeBalls(4);
        private void Makes4BallsCmdExecute() => RecordRackEvent(Shot(PlayEventType.POCKET_4_BALLS, ShotIntent.Make));

        private bool Makes5BallsCmdCanExecute(object parameter) => CanMakeBalls(5);
        private void Makes5BallsCmdExecute() => RecordRackEvent(Shot(PlayEventType.POCKET_5_BALLS, ShotIntent.Make));

        /// <summary>
        /// Both no-ball buttons record LEGAL_NO_BALL; only the intent, Make or Safe, tells them
        /// apart.
        /// </summary>
        private bool LegalShotNoBallCmdCanExecute(object parameter) => CanEnterShot();
        private void LegalShotNoBallCmdExecute() => RecordRackEvent(Shot(PlayEventType.LEGAL_NO_BALL, ShotIntent.Make));

        private bool LegalSafeCmdCanExecute(object parameter) => CanEnterShot();
        private void LegalSafeCmdExecute() => RecordRackEvent(Shot(PlayEventType.LEGAL_NO_BALL, ShotIntent.Safe));

        /// <summary>
        /// The three foul buttons all record FOUL through RecordFoul, differing only in intent:
        /// Make, Safe or TakeFoul.
        /// </summary>
        private bool FoulCmdCanExecute(object parameter) => CanEnterShot();
        private void FoulCmdExecute() => RecordFoul(PlayEventType.FOUL, ShotIntent.Make);

        private bool FoulOnSafeCmdCanExecute(object parameter) => CanEnterShot();
        private void FoulOnSafeCmdExecute() => RecordFoul(PlayEventType.FOUL, ShotIntent.Safe);

        private bool FoulIntentionalCmdCanExecute(object parameter) => CanEnterShot();
        private void FoulIntentionalCmdExecute() => RecordFoul(PlayEventType.FOUL, ShotIntent.TakeFoul);

        /// <summary>
        /// A breaking foul goes through RecordRackEvent, not RecordFoul, so it carries no foul live
        /// event parameters and shows no foul message.
        /// </summary>
        private bool BreakFoulCmdCanExecute(object parameter) => CanEnterShot() && IsOpeningBreak();
        private void BreakFoulCmdExecute() => RecordRackEvent(Shot(PlayEventType.BREAK_FOUL, ShotIntent.Make));

        /// <summary>
        /// After a breaking foul the incoming player accepts the table or has the offender break
        /// again, which ends the rack.
        /// </summary>
        private bool AcceptBreakFoulAndContinueCmdCanExecute(object parameter) => BreakshotDecisionMade && !MatchEnded && CurrentPlayerCommittedBreakFoul();
        /// <summary>
        /// These decision events are built without Shot, so they carry the player but no shot time.
        /// </summary>
        private void AcceptBreakFoulAndContinueCmdExecute() => RecordRackEvent(new RackEvent(PlayEventType.ACCEPT_ON_BREAK_FOUL, PlayerPlaying.Value));

        private bool DemandRerackOnBreakFoulCmdCanExecute(object parameter) => BreakshotDecisionMade && !MatchEnded && CurrentPlayerCommittedBreakFoul();
        private void DemandRerackOnBreakFoulCmdExecute() => RecordRackEvent(new RackEvent(PlayEventType.RERACK_ON_BREAK_FOUL, PlayerPlaying.Value));

        /// <summary>
        /// The player at the table with three fouls in a row takes the penalty, unless the
        /// opponent didn't warn after the second one.
        /// </summary>
        private bool ThirdFoulCmdCanExecute(object parameter) => CurrentPlayerOnThreeFoulOrMore();


        private void ThirdFoulCmdExecute()
        {
            // The penalised player is captured before recording, for the same reason as in
            // RecordFoul.
            var playerThatGetsPenalty = PlayerPlaying.Value;

            RecordRackEvent(new RackEvent(PlayEventType.THREE_FOUL_RERACK, playerThatGetsPenalty), new LiveEventParameters
            {
                IsPlayerThreeFoulPenaltyLiveEvent = true,
                PlayerThatGetsPanelty = playerThatGetsPenalty
            });
            ShowThenHideThirdFoulRerackMessage(playerThatGetsPenalty, 3000);
        }

        /// <summary>
        /// Both the penalty and the no-warning exception share the three-foul gate, so one of the
        /// two is chosen whenever that gate is open.
        /// </summary>
        private bool OpponentDidntWarnCmdCanExecute(object parameter) => CurrentPlayerOnThreeFoulOrMore();
        private void OpponentDidntWarnCmdExecute() => RecordRackEvent(new RackEvent(PlayEventType.OPPONENT_DIDNT_WARN, PlayerPlaying.Value));


        /// <summary>
        /// Adjustments stay disabled until the match starts, after it ends and right after a lag.
        /// </summary>
        private bool AdjustmentCmdCanExecute(object parameter) => MatchStarted && !MatchEnded && !LagWasJustDone;


        /// <summary>
        /// Inside a rack the adjustment is one of its events; otherwise it is a match element.
        /// </summary>
        private void AdjustmentCmdExecute()
        {
            // The dialog is owned by _view. ShowDialog returns a nullable bool, and only an
            // explicit true records anything, so cancel or close leaves the match untouched.
            var dialog = new AdjustmentDialog { Owner = _view };
            if (dialog.ShowDialog() == true)
            {
                if (IsInRack)
                {
                    // An in-rack adjustment stores its score change and explanation as one rack
                    // event.
                    CurrentRack.AddEvent(new RackEvent(PlayEventType.IN_RACK_ADJUSTMENT, new ScoreChange(dialog.Player1Change, dialog.Player2Change), dialog.Explanation));
                }
                else
                {
                    // isRackByRackInput is false here, which separates manual adjustments from
                    // those created by Commit rack.
                    _matchElements.Push(new MatchElements.Adjustment(dialog.Player1Change, dialog.Player2Change, dialog.Explanation, isRackByRackInput: false));
                }

                ProcessAfterAction();
                SendMatchState();
            }
        }


        /// <summary>
        /// The colour changes only when the picker reports confirmation; otherwise PointerColor
        /// keeps its value.
        /// </summary>
        private void ChosePointerColorCmdExecute()
        {
            if (ColorPickerWPF.ColorPickerWindow.ShowDialog(PointerColor, out System.Windows.Media.Color color))
            {
                PointerColor = color;
            }
        }

        #endregion


        #region Stat glimpses

        /// <summary>
        /// Shows one statistic of both players on the live boards for a few seconds.
        /// </summary>
        private void Glimpse(string label, Func<PlayerViewModel, object> statistic)
        {
            StatGlimpseLabel = label;
            // The selector may return a number or a preformatted string. A null result becomes a
            // null value, not the text "null".
            StatGlimpseValue_Player1 = statistic(PlayerVm_1)?.ToString();
            StatGlimpseValue_Player2 = statistic(PlayerVm_2)?.ToString();
            DoStatGlimpse(label);
        }

        /// <summary>
        /// Each glimpse pairs a label with one PlayerViewModel statistic and is shown for both
        /// players at once.
        /// </summary>
        private void GlimpseOpiCmdExecute() => Glimpse("Offensive play index", p => p.OffensivePlayIndexString);
        private void GlimpsePpasiCmdExecute() => Glimpse("Points per attempted scoring inning", p => p.PointsPerAttemptedScoringInningString);
        private void GlimpseMissesCmdExecute() => Glimpse("Misses", p => p.Misses);
        private void GlimpseLuckyOnMissCmdExecute() => Glimpse("Lucky on a miss", p => p.LuckyOnMiss);
        private void GlimpseSmoothEndOfRunCmdExecute() => Glimpse("Smooth ends of run", p => p.SmoothEndOfRunPctString);
        private void GlimpseSafetiesCmdExecute() => Glimpse("Safety success", p => p.SafetySuccessPctString);
        private void GlimpsePocketingFoulsCmdExecute() => Glimpse("Fouls going for a ball", p => p.MakeIntentFoulCount);
        private void GlimpseSafetyFoulsCmdExecute() => Glimpse("Fouls playing safe", p => p.SafeIntentFoulCount);
        private void GlimpseIntentionalFoulsCmdExecute() => Glimpse("Intentional fouls", p => p.TakeFoulIntentFoulCount);
        private void GlimpseTotalFoulsCmdExecute() => Glimpse("Total fouls", p => p.TotalFoulCount);

        #endregion


        #region Timer, stats and network updates

        /// <summary>
        /// Called ten times a second and on every shot timer change. Times are kept to whole
        /// seconds, so the boards are redrawn once a second at most.
        /// </summary>
        private void UpdateTimer()
        {
            // Both times are floored to whole seconds. A shot timer at 12.9 s shows 12 s, and the
            // value changes only when a new second is reached.
            CurrentShotTimer = TimeSpan.FromSeconds(Math.Floor(_shotTimer.Elapsed.TotalSeconds));
            // While the match runs, the duration is measured to now; once ActualMatchEndTime is
            // set, it is frozen at the end. Before the actual start it is zero.
            ActualMatchDuration = ActualMatchStartTime.HasValue
                ? TimeSpan.FromSeconds(Math.Floor(((ActualMatchEndTime ?? DateTime.Now) - ActualMatchStartTime.Value).TotalSeconds))
                : TimeSpan.Zero;

            // Date and time are joined with a space and parsed with the current culture. A text
            // that doesn't parse makes the countdown null.
            IsPresentedMatchStartTimeParsable = DateTime.TryParse($"{PresentedMatchDate} {PresentedMatchStartTime}", out DateTime eventStart);
            // The countdown is rounded up, so 4.2 s remaining shows 5 s. A start time already past
            // gives zero instead of a negative span.
            CountdownToEventStart = !IsPresentedMatchStartTimeParsable ? (TimeSpan?)null
                : eventStart > DateTime.Now ? TimeSpan.FromSeconds(Math.Ceiling((eventStart - DateTime.Now).TotalSeconds))
                : TimeSpan.Zero;
        }


        /// <summary>
        /// The statistics the stats boards list, in order; those that rest on shot times or shot
        /// intents only when their option is on.
        /// </summary>
        private void UpdateStatsShowing()
        {
            // These seven entries always appear, whatever the options are.
            var stats = new List<PlayerStatistic> { PlayerStatistic.Score, PlayerStatistic.Runs, PlayerStatistic.ShotCount, PlayerStatistic.Separator,
                PlayerStatistic.TotatFoulCount, PlayerStatistic.ThreeFoulsPenaltyCount, PlayerStatistic.BreakingFoulCount };
            if (ShowStatsDependentOnShotIntent)
            {
                stats.AddRange(new[] { PlayerStatistic.MakeIntentFoulCount, PlayerStatistic.SafeIntentFoulCount, PlayerStatistic.TakeFoulIntentFoulCountBreakdown,
                    PlayerStatistic.ReturnFoulCount, PlayerStatistic.DefensiveFoulCount, PlayerStatistic.Separator,
                    PlayerStatistic.OffensivePlayIndex, PlayerStatistic.Ppasi, PlayerStatistic.SafetySuccess, PlayerStatistic.SmoothEndOfRun,
                    PlayerStatistic.MissesCount, PlayerStatistic.LuckyOnMiss });
            }
            if (ShowStatsDependentOnShotTime)
            {
                stats.AddRange(new[] { PlayerStatistic.Separator, PlayerStatistic.TotalShotTime, PlayerStatistic.AvgShotTime });
                // The offensive and defensive averages need both options, since they rest on shot
                // time and on shot intent.
                if (ShowStatsDependentOnShotIntent)
                {
                    stats.AddRange(new[] { PlayerStatistic.AvgOffensiveShotTime, PlayerStatistic.AvgDefensiveShotTime });
                }
            }

            // Clearing and refilling keeps the same StatsToShow instance, so anything bound to it
            // sees the changes.
            StatsToShow.Clear();
            stats.ForEach(StatsToShow.Add);
        }


        /// <summary>
        /// The address is the first IPv4 entry that DNS gives for this host name. It is null when
        /// there is none, and the log line then shows nothing after the colon.
        /// </summary>
        private void ObtainLocalNetworkIpAddress()
        {
            // The first IPv4 address of this host, as LocalAreaNetworkMessaging finds it.
            LanIpAddress = System.Net.Dns.GetHostEntry(System.Net.Dns.GetHostName()).AddressList
                .FirstOrDefault(ip => ip.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork)?.ToString();
            AddLocalAreaNetworkLoggingLine($"Local network IP address: {LanIpAddress}.");
        }

        #endregion



        #region Mode switch commands


        /// <summary>
        /// These handlers only set InputMode. Gates such as NextRackCmdCanExecute read it to enable
        /// or disable their buttons.
        /// </summary>
        private void SwitchToFullInputModeCmdExecute() => InputMode = MatchControlsMode.Full;


        private void SwitchToByInningsInputModeCmdExecute() => InputMode = MatchControlsMode.ByInnings;


        private void SwitchToRackByRackInputModeCmdExecute() => InputMode = MatchControlsMode.RackByRack;

        #endregion

        private void SaveMatchCmdExecute()
        {
            // The escaped h, m and s in the format are literal letters, so a time of 14:05:09
            // appears as 14h05m09s. The whole name then passes through ToValidFilename and
            // RemoveSpaces.
            string proposedFileName = $"{PlayerVm_1.Name}_{PlayerVm_2.Name}_{DateTime.Now:yyyy-MM-dd_HH\\hmm\\mss\\s}".ToValidFilename().RemoveSpaces();
            SaveFileDialog dlg = new SaveFileDialog
            {
                AddExtension = true,
                InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + @"\FourteenOneEngine",
                DefaultExt = "." + PersistenceManager.EXTENSION_SAVED_MATCH_STATE,
                FileName = proposedFileName,
                Filter = "Match state files (*.dat)|*.dat|All files (*.*)|*.*",
            };

            // The match is saved only when the dialog returns true.
            if (dlg.ShowDialog() == true)
            {
                SaveMatch(dlg.FileName);
            }
        }


        /// <summary>
        /// Loading is disabled while a remote match is being observed.
        /// </summary>
        private bool LoadMatchCmdCanExecute(object param) => ObservedMatch == null;


        /// <summary>
        /// The warning appears only when at least one rack is complete and there is unsaved data.
        /// Otherwise the action goes ahead without asking.
        /// </summary>
        private bool UserAcceptsLosingUnsavedData(string action)
        {
            // Starting from OK means that when no prompt is needed, the action proceeds.
            MessageBoxResult result = MessageBoxResult.OK;

            if (CompletedRacks > 0 && HasUnsavedMatchData)
            {
                // Cancel is the default button, so pressing Enter on the prompt keeps the current
                // data.
                result = MessageBox.Show($"The current match contains unsaved data. If you {action} now, this data will be lost. Are you sure you want to proceed?",
                    "Unsaved data", MessageBoxButton.OKCancel, MessageBoxImage.Exclamation, MessageBoxResult.Cancel);
            }

            return result == MessageBoxResult.OK;
        }


        private void LoadMatchCmdExecute()
        {
            // The unsaved-data prompt comes before the file dialog, so declining it shows no
            // dialog at all.
            if (UserAcceptsLosingUnsavedData("load another match"))
            {
                OpenFileDialog dlg = new OpenFileDialog
                {
                    AddExtension = true,
                    InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + @"\FourteenOneEngine",
                    DefaultExt = "." + PersistenceManager.EXTENSION_SAVED_MATCH_STATE,
                    FileName = string.Empty,
                    Filter = "Match state files (*.dat)|*.dat|All files (*.*)|*.*",
                };

                if (dlg.ShowDialog() == true)
                {
                    LoadMatch(dlg.FileName);
                }
            }
        }


        private void ExportAllMatchDataToClipboardCmdExecute()
        {
            StringBuilder sb = new StringBuilder();
            // The header carries the running assembly's version.
            sb.AppendLine($"Fourteen-One Engine version {Assembly.GetExecutingAssembly().GetName().Version.ToString()}");
            sb.AppendLine();
            // A blank nickname or handicap is omitted, though the separating spaces around it
            // remain.
            sb.AppendLine($"Player {PlayerPositionTag.ONE}: {PlayerVm_1.Name} {(string.IsNullOrWhiteSpace(PlayerVm_1.Nickname) ? null : $"'{PlayerVm_1.Nickname}'")} {(string.IsNullOrWhiteSpace(PlayerVm_1.RankingHandicap) ? null : $"[{PlayerVm_1.RankingHandicap}]")}");
            sb.AppendLine($"Player {PlayerPositionTag.TWO}: {PlayerVm_2.Name} {(string.IsNullOrWhiteSpace(PlayerVm_2.Nickname) ? null : $"'{PlayerVm_2.Nickname}'")} {(string.IsNullOrWhiteSpace(PlayerVm_2.RankingHandicap) ? null : $"[{PlayerVm_2.RankingHandicap}]")}");
            // Equal targets, including both unset, print as an even match; any difference prints
            // both targets.
            sb.AppendLine(PlayerVm_1.GoingTo == PlayerVm_2.GoingTo ? $"Even match to {PlayerVm_1.GoingTo}" : $"Handicapped match [ {PlayerVm_1.GoingTo} | {PlayerVm_2.GoingTo} ]");
            sb.AppendLine($"Event: {EventText}");
            sb.AppendLine($"Info: {AdditionalText}");
            sb.AppendLine($"Date: {PresentedMatchDate} - Time: {PresentedMatchStartTime}");

            if (MatchEnded)
            {
                sb.AppendLine($"Conclusion: {MatchConclusionDescription()}");
            }

            sb.AppendLine();
            sb.AppendLine();

            sb.AppendLine($"==================================== STATS =====================================");
            sb.AppendLine($"================================================================================");

            // Labels and values are left-aligned in 28-character columns, so the player columns
            // line up under the header.
            sb.AppendLine($"{"Start time",-28}{ActualMatchStartTime}");
            sb.AppendLine($"{"End time",-28}{ActualMatchEndTime}");
            sb.AppendLine($"{"Match duration",-28}{ActualMatchDuration:hh}h {ActualMatchDuration:mm}m {ActualMatchDuration:ss}s");

            sb.AppendLine($"{"Completed racks",-28}{CompletedRacks}");

            sb.AppendLine();

            sb.AppendLine($"{string.Empty,-28}{"Player " + PlayerPositionTag.ONE,-28}{"Player " + PlayerPositionTag.TWO,-28}");
            sb.AppendLine($"{string.Empty,-28}{PlayerVm_1.Name,-28}{PlayerVm_2.Name,-28}");

            sb.AppendLine();

            sb.AppendLine($"{"Going to",-28}{PlayerVm_1.GoingTo,-28}{PlayerVm_2.GoingTo,-28}");
            sb.AppendLine($"{"Score",-28}{PlayerVm_1.CurrentScore,-28}{PlayerVm_2.CurrentScore,-28}");
            sb.AppendLine($"{"  Heap score",-28}{PlayerVm_1.HeapScore,-28}{PlayerVm_2.HeapScore,-28}");
            sb.AppendLine($"{"  Rack score",-28}{PlayerVm_1.RackScore,-28}{PlayerVm_2.RackScore,-28}");
            sb.AppendLine();

            sb.AppendLine($"{"Live fouls",-28}{PlayerVm_1.LiveFoulCount,-28}{PlayerVm_2.LiveFoulCount,-28}");

            sb.AppendLine();

            sb.AppendLine($"{"Current run",-28}{PlayerVm_1.CurrentRun,-28}{PlayerVm_2.CurrentRun,-28}");
            sb.AppendLine($"{"High run",-28}{PlayerVm_1.HighRun,-28}{PlayerVm_2.HighRun,-28}");
            // The first runs row is built with index 0 and the following rows with 1, 2 and so on.
            sb.AppendLine($"{"Runs (10 balls min)",-28}{CreateRunsString(PlayerVm_1.Runs.Item1, PlayerVm_1.Runs.Item2, 10, 0, 6),-28}{CreateRunsString(PlayerVm_2.Runs.Item1, PlayerVm_2.Runs.Item2, 10, 0, 6),-28}");

            int i = 1;
            var p1Runs = CreateRunsString(PlayerVm_1.Runs.Item1, PlayerVm_1.Runs.Item2, 10, i, 6);
            var p2Runs = CreateRunsString(PlayerVm_2.Runs.Item1, PlayerVm_2.Runs.Item2, 10, i, 6);

            // The loop ends only when CreateRunsString returns null for both players. A player who
            // runs out first gets blank padded cells while the other still has rows.
            while (p1Runs != null || p2Runs != null)
            {
                sb.AppendLine($"{"",-28}{p1Runs,-28}{p2Runs,-28}");
                i++;
                p1Runs = CreateRunsString(PlayerVm_1.Runs.Item1, PlayerVm_1.Runs.Item2, 10, i, 6);
                p2Runs = CreateRunsString(PlayerVm_2.Runs.Item1, PlayerVm_2.Runs.Item2, 10, i, 6);
            }

            sb.AppendLine();

            // Each ratio is followed by the count it is based on, in brackets.
            sb.AppendLine($"{"OPI",-28}{(PlayerVm_1.OffensivePlayIndexString + $" [{PlayerVm_1.OffensivePlayIndexApplicableShotCount}]"),-28}{(PlayerVm_2.OffensivePlayIndexString + $" [{PlayerVm_2.OffensivePlayIndexApplicableShotCount}]"),-28}");
            sb.AppendLine($"{"BPI",-28}{(PlayerVm_1.BallsPerInningString + $" [{PlayerVm_1.BpiInnings}]"),-28}{(PlayerVm_2.BallsPerInningString + $" [{PlayerVm_2.BpiInnings}]"),-28}");
            sb.AppendLine($"{"PPI",-28}{(PlayerVm_1.PointsPerInningString + $" [{PlayerVm_1.PpiInnings}]"),-28}{(PlayerVm_2.PointsPerInningString + $" [{PlayerVm_2.PpiInnings}]"),-28}");
            sb.AppendLine($"{"BPASI",-28}{(PlayerVm_1.BallsPerAttemptedScoringInningString + $" [{PlayerVm_1.BpasiAttemptedScoringInnings}]"),-28}{(PlayerVm_2.BallsPerAttemptedScoringInningString + $" [{PlayerVm_2.BpasiAttemptedScoringInnings}]"),-28}");
            sb.AppendLine($"{"PPASI",-28}{(PlayerVm_1.PointsPerAttemptedScoringInningString + $" [{PlayerVm_1.PpasiAttemptedScoringInnings}]"),-28}{(PlayerVm_2.PointsPerAttemptedScoringInningString + $" [{PlayerVm_2.PpasiAttemptedScoringInnings}]"),-28}");

            sb.AppendLine();

            sb.AppendLine($"{"Misses",-28}{PlayerVm_1.Misses,-28}{PlayerVm_2.Misses,-28}");
            sb.AppendLine($"{"Lucky on miss",-28}{PlayerVm_1.LuckyOnMiss,-28}{PlayerVm_2.LuckyOnMiss,-28}");
            sb.AppendLine($"{"Smooth end-of-run",-28}{PlayerVm_1.SmoothEndOfRunCount + "/" + PlayerVm_1.EndOfRunCount + "   " + PlayerVm_1.SmoothEndOfRunPctString,-28}{PlayerVm_2.SmoothEndOfRunCount + "/" + PlayerVm_2.EndOfRunCount + "   " + PlayerVm_2.SmoothEndOfRunPctString,-28}");

            sb.AppendLine();

            sb.AppendLine($"{"Safety success",-28}{PlayerVm_1.SafetySuccessCount + "/" + PlayerVm_1.SafetyApplicableShotCount + "   " + PlayerVm_1.SafetySuccessPctString,-28}{PlayerVm_2.SafetySuccessCount + "/" + PlayerVm_2.SafetyApplicableShotCount + "   " + PlayerVm_2.SafetySuccessPctString,-28}");

            sb.AppendLine();
            sb.AppendLine($"{"Total shot time",-28}{$"{PlayerVm_1.TotalShotTime:hh\\:mm\\:ss} [{PlayerVm_1.ShotCount}]",-28}{$"{PlayerVm_2.TotalShotTime:hh\\:mm\\:ss} [{PlayerVm_2.ShotCount}]",-28}");
            sb.AppendLine($"{"  Offensive shot time",-28}{$"{PlayerVm_1.TotalOffensiveShotTime:hh\\:mm\\:ss} [{PlayerVm_1.OffensiveShotCount}]",-28}{$"{PlayerVm_2.TotalOffensiveShotTime:hh\\:mm\\:ss} [{PlayerVm_2.OffensiveShotCount}]",-28}");
            sb.AppendLine($"{"  Defensive shot time",-28}{$"{PlayerVm_1.TotalDefensiveShotTime:hh\\:mm\\:ss} [{PlayerVm_1.DefensiveShotCount}]",-28}{$"{PlayerVm_2.TotalDefensiveShotTime:hh\\:mm\\:ss} [{PlayerVm_2.DefensiveShotCount}]",-28}");

            sb.AppendLine();
            sb.AppendLine($"{"Average shot time",-28}{$"{PlayerVm_1.AverageShotTimeInSec:f1} sec [{PlayerVm_1.ShotCount}]",-28}{$"{PlayerVm_2.AverageShotTimeInSec:f1} sec [{PlayerVm_2.ShotCount}]",-28}");
            sb.AppendLine($"{"  Avg offensive shot time",-28}{$"{PlayerVm_1.AverageOffensiveShotTimeInSec:f1} sec [{PlayerVm_1.OffensiveShotCount}]",-28}{$"{PlayerVm_2.AverageOffensiveShotTimeInSec:f1} sec [{PlayerVm_2.OffensiveShotCount}]",-28}");
            sb.AppendLine($"{"  Avg defensive shot time",-28}{$"{PlayerVm_1.AverageDefensiveShotTimeInSec:f1} sec [{PlayerVm_1.DefensiveShotCount}]",-28}{$"{PlayerVm_2.AverageDefensiveShotTimeInSec:f1} sec [{PlayerVm_2.DefensiveShotCount}]",-28}");

            sb.AppendLine();

            sb.AppendLine($"{"Fouls",-28}{PlayerVm_1.TotalFoulCount,-28}{PlayerVm_2.TotalFoulCount,-28}");
            sb.AppendLine($"{"  Pocketing fouls",-28}{PlayerVm_1.MakeIntentFoulCount,-28}{PlayerVm_2.MakeIntentFoulCount,-28}");
            sb.AppendLine($"{"  Safety fouls",-28}{PlayerVm_1.SafeIntentFoulCount,-28}{PlayerVm_2.SafeIntentFoulCount,-28}");
            sb.AppendLine($"{"  Intentional fouls",-28}{PlayerVm_1.TakeFoulIntentFoulCount,-28}{PlayerVm_2.TakeFoulIntentFoulCount,-28}");
            sb.AppendLine($"{"    Give backs",-28}{PlayerVm_1.ReturnFoulCount,-28}{PlayerVm_2.ReturnFoulCount,-28}");
            sb.AppendLine($"{"    Defensives",-28}{PlayerVm_1.DefensiveFoulCount,-28}{PlayerVm_2.DefensiveFoulCount,-28}");

            sb.AppendLine();

            sb.AppendLine($"{"Breaking foul penalties",-28}{PlayerVm_1.BreakingFoulCount,-28}{PlayerVm_2.BreakingFoulCount,-28}");
            sb.AppendLine($"{"3 fouls rerack penalties",-28}{PlayerVm_1.TotalThreeFoulsCount,-28}{PlayerVm_2.TotalThreeFoulsCount,-28}");

            sb.AppendLine();
            sb.AppendLine();

            sb.AppendLine($"==================================== EVENTS ====================================");
            sb.AppendLine("Event Timer   Player      Intent    Result                 Change  Score    Foul");
            sb.AppendLine($"================================================================================");
            
            // The events section replays the history. Scores and foul streaks are rebuilt here by
            // walking the elements in order, not read from the view models.
            int index = 0;
            int score1 = 0;
            int score2 = 0;
            int p1FoulsStreak = 0;
            int p2FoulsStreak = 0;

            // Before any match is started, _matchElements is null and the section stays empty
            // between its banners.
            if (_matchElements != null)
            {
                foreach (MatchElement me in AllMatchElements)
                {
                    // Adjustment elements change the running scores before their own line is
                    // printed, so the next printed score already includes them.
                    if (me is FourteenOneEngine.MatchElements.Adjustment)
                    {
                        score1 += me.GetScoreChange().ForPlayer1;
                        score2 += me.GetScoreChange().ForPlayer2;
                    }

                    // The index is shared by match elements and rack events and counts up from 1,
                    // printed with three digits, as in #001.
                    sb.AppendLine($"#{++index:d3}: {me.ToString()}");

                    if (me is FourteenOneEngine.MatchElements.Rack)
                    {
                        foreach (RackEvent rackEvent in ((FourteenOneEngine.MatchElements.Rack)me).AllEvents)
                        {
                            // In-rack adjustments apply their ScoreChangeParam and don't touch
                            // either foul streak.
                            if (rackEvent.EventType == PlayEventType.IN_RACK_ADJUSTMENT)
                            {
                                score1 += rackEvent.ScoreChangeParam.ForPlayer1;
                                score2 += rackEvent.ScoreChangeParam.ForPlayer2;
                            }
                            else
                            {
                                if (rackEvent.Player == PlayerPositionTag.ONE)
                                {
                                    // Every other event adds the points its type is worth, taken
                                    // from PointsPerPlayEventType, to the player who made it.
                                    score1 += EventTypesData.Instance.PointsPerPlayEventType[rackEvent.EventType];
                                }
                                else
                                {
                                    score2 += EventTypesData.Instance.PointsPerPlayEventType[rackEvent.EventType];
                                }

                                // Only FOUL increments the fouling player's streak. Only types in
                                // FoulRunEndingEventTypes reset it, and any other type leaves it
                                // as it is.
                                if (rackEvent.EventType == PlayEventType.FOUL)
                                {
                                    if (rackEvent.Player == PlayerPositionTag.ONE)
                                    {
                                        p1FoulsStreak++;
                                    }
                                    else
                                    {
                                        p2FoulsStreak++;
                                    }
                                }
                                else if (EventTypesData.Instance.FoulRunEndingEventTypes.Contains(rackEvent.EventType))
                                {
                                    if (rackEvent.Player == PlayerPositionTag.ONE)
                                    {
                                        p1FoulsStreak = 0;
                                    }
                                    else
                                    {
                                        p2FoulsStreak = 0;
                                    }
                                }
                            }

                            // With format 000;-00;000, a score of 7 prints 007, -3 prints -03, and
                            // zero prints 000. An in-rack adjustment with a non-blank explanation
                            // adds it on a following indented line.
                            sb.AppendLine($"#{++index:d3}: {rackEvent.ToString()}  {$"{score1:000;-00;000}|{score2:000;-00;000}",3}  {p1FoulsStreak,1}|{p2FoulsStreak,1}{(rackEvent.EventType == PlayEventType.IN_RACK_ADJUSTMENT && !string.IsNullOrWhiteSpace(rackEvent.Explanation) ? Environment.NewLine + $"  Explanation: '{rackEvent.Explanation}'" : null)}");
                            
                        }
                    }
                }
            }

            sb.AppendLine($"================================================================================");
            sb.AppendLine($"================================================================================");

            // The clipboard gets the whole text at once, and the message box confirms it.
            Clipboard.SetText(sb.ToString());
            MessageBox.Show("Current game data copied to clipboard.", App.APP_NAME, MessageBoxButton.OK, MessageBoxImage.Information);
        }


        private void ExportWikiFormatSummaryToClipboardCmdExecute()
        {
            // A country code found in this dictionary is replaced by its value; any other code
            // passes through unchanged, and a missing country prints "?".
            Dictionary<string, string> customCountryCodeToWikiFlagNameDict = new Dictionary<string, string>
            {
                { "ULS", "Ulster" },
                { "SPS", "GBR" }
            };

            // The template text is looked up in ExportTemplates under WIKI_TEMPLATE_RESOURCE_NAME.
            string wikiTemplate = ExportTemplates.Instance.ExportTemplateContents[WIKI_TEMPLATE_RESOURCE_NAME];
            List<object> paramsForTemplate = new List<object>();

            // Each call appends exactly 20 values in a fixed order. The first player listed fills
            // template indexes 0 to 19 and the second 20 to 39, so reordering this list shifts the
            // template's placeholders.
            Action<PlayerViewModel> playerWikiNotation = (PlayerViewModel playerVm) =>
            {
                paramsForTemplate.AddRange(new List<object>
                {
                    playerVm.Name,
                    playerVm.SelectedCountry != null ? (customCountryCodeToWikiFlagNameDict.ContainsKey(playerVm.SelectedCountry.Code) ? customCountryCodeToWikiFlagNameDict[playerVm.SelectedCountry.Code] : playerVm.SelectedCountry.Code) : "?",
                    playerVm.CurrentScore,
                    playerVm.OffensivePlayIndexApplicableShotCount > 0 ? $"{playerVm.OffensivePlayIndexString} [{playerVm.OffensivePlayIndexApplicableShotCount}]" : "-",
                    playerVm.RunsString,
                    playerVm.Misses,
                    playerVm.LuckyOnMiss,
                    playerVm.EndOfRunCount > 0 ? $"{playerVm.SmoothEndOfRunCount}/{playerVm.EndOfRunCount} - {playerVm.SmoothEndOfRunPct:p1}" : "-",
                    playerVm.SafetyApplicableShotCount > 0 ? $"{playerVm.SafetySuccessCount}/{playerVm.SafetyApplicableShotCount} - {playerVm.SafetySuccessPctString}" : "-",
                    playerVm.ShotCount > 0 ? $"{playerVm.AverageShotTimeInSec:f1} s [{playerVm.ShotCount}]" : "-",
                    playerVm.OffensiveShotCount > 0 ? $"{playerVm.AverageOffensiveShotTimeInSec:f1} s [{playerVm.OffensiveShotCount}]" : "-",
                    playerVm.DefensiveShotCount > 0 ? $"{playerVm.AverageDefensiveShotTimeInSec:f1} s [{playerVm.DefensiveShotCount}]" : "-",
                    playerVm.MakeIntentFoulCount,
                    playerVm.SafeIntentFoulCount,
                    playerVm.TakeFoulIntentFoulCount,
                    playerVm.DefensiveFoulCount,
                    playerVm.ReturnFoulCount,
                    playerVm.TotalFoulCount,
                    playerVm.TotalThreeFoulsCount,
                    playerVm.BreakingFoulCount
                });
            };

            // The leader is listed first; on a tie, player one comes first.
            if (PlayerVm_1.CurrentScore >= PlayerVm_2.CurrentScore)
            {
                playerWikiNotation(PlayerVm_1);
                playerWikiNotation(PlayerVm_2);
            }
            else
            {
                playerWikiNotation(PlayerVm_2);
                playerWikiNotation(PlayerVm_1);
            }

            // string.Format fills the template with all 40 values; a placeholder beyond index 39
            // would make it throw.
            Clipboard.SetText(string.Format(wikiTemplate, paramsForTemplate.ToArray()));
            MessageBox.Show("Current game summary in wikipedia format copied to clipboard.", App.APP_NAME, MessageBoxButton.OK, MessageBoxImage.Information);
        }


        private void SaveStateCmdExecute() => SaveState();


        private void PauseTimerByUserCmdExecute()
        {
            // Stop keeps the elapsed time, and the flag records that the user paused rather than
            // the shot flow.
            _shotTimer.Stop();
            TimerPausedByUser = true;

            SendMatchState(new LiveEventParameters
            {
                IsTimeStoppingLiveEvent = true
            });
        }


        private void UnpauseTimerByUserCmdExecute()
        {
            // Start resumes from the kept elapsed time, unlike Restart, which begins again at
            // zero.
            _shotTimer.Start();
            TimerPausedByUser = false;

            SendMatchState(new LiveEventParameters
            {
                IsTimeResumingLiveEvent = true
            });
        }


        private void PlayerDataChangedCmdExecute()
        {
            // Player data edits mark the match as unsaved and refresh screenshots. Unlike the
            // scoring handlers, they send state only when DoBroadcastMatchState is on.
            HasUnsavedMatchData = true;

            TakeScreenshotForTypesIfTurnedOn(ScoreboardType.LiveScoring, ScoreboardType.RackByRackScoring, ScoreboardType.FullScreen, ScoreboardType.Stats, ScoreboardType.Presentation);

            if (DoBroadcastMatchState)
            {
                AddLocalAreaNetworkLoggingLine($"Player data changed. Sending update to {_localNetworkMessaging.InterestsCount} interested peers.");
                SendMatchState();
            }
        }


        private void GoingToValueChangedCmdExecute(Tuple<PlayerViewModel, int> param)
        {
            // The view passes the player and the new target together as a tuple.
            var (player, goingTo) = param;
            player.GoingTo = goingTo;
            // RecalculateState is called rather than ProcessAfterAction, so no match element is
            // added for a target change.
            RecalculateState();

            TakeScreenshotForTypesIfTurnedOn(ScoreboardType.LiveScoring, ScoreboardType.RackByRackScoring, ScoreboardType.FullScreen, ScoreboardType.Stats, ScoreboardType.Presentation);

            if (DoBroadcastMatchState)
            {
                AddLocalAreaNetworkLoggingLine($"The value of 'Going to' changed for player {player.PlayerPositionLabel} to {goingTo}. Sending update match state to {_localNetworkMessaging.InterestsCount} interested peers.");
                SendMatchState();
            }
        }

        /// <summary>
        /// Only the three board types listed here are refreshed for optional feature changes.
        /// </summary>
        private void OptionalScoreboardsFeaturesChangedCmdExecute() => TakeScreenshotForTypesIfTurnedOn(ScoreboardType.LiveScoring, ScoreboardType.FullScreen, ScoreboardType.Stats);

        #region Rack by rack stuff

        private void BallsCountInputCmdExecute(int p1BallScore)
        {
            // Player two gets the rest of 14. An input of 9 adds 9 to player one and 5 to player
            // two, and a second input of 9 brings the pending scores to 18 and 10.
            PlayerVm_1.RackByRackInputRackScore += p1BallScore;
            PlayerVm_2.RackByRackInputRackScore += 14 - p1BallScore;

            // Temp scores show the current score plus the pending rack input and are refreshed on
            // each input.
            PlayerVm_1.RackByRackTempScore = PlayerVm_1.CurrentScore + PlayerVm_1.RackByRackInputRackScore;
            PlayerVm_2.RackByRackTempScore = PlayerVm_2.CurrentScore + PlayerVm_2.RackByRackInputRackScore;
        }


        private void BallsCountEraseInputCmdExecute(int p1BallScoreToErase)
        {
            // This is the exact inverse of BallsCountInputCmdExecute, so the value erased must be
            // the one that was added.
            PlayerVm_1.RackByRackInputRackScore -= p1BallScoreToErase;
            PlayerVm_2.RackByRackInputRackScore -= 14 - p1BallScoreToErase;

            PlayerVm_1.RackByRackTempScore = PlayerVm_1.CurrentScore + PlayerVm_1.RackByRackInputRackScore;
            PlayerVm_2.RackByRackTempScore = PlayerVm_2.CurrentScore + PlayerVm_2.RackByRackInputRackScore;
        }


        private void P1FoulInputCmdExecute(int p1Foul)
        {
            // A foul input changes only player one's pending score, by the value passed, so its
            // sign comes from the caller.
            PlayerVm_1.RackByRackInputRackScore += p1Foul;
            PlayerVm_1.RackByRackTempScore = PlayerVm_1.CurrentScore + PlayerVm_1.RackByRackInputRackScore;
        }


        private void P2FoulInputCmdExecute(int p2Foul)
        {
            PlayerVm_2.RackByRackInputRackScore += p2Foul;
            PlayerVm_2.RackByRackTempScore = PlayerVm_2.CurrentScore + PlayerVm_2.RackByRackInputRackScore;
        }


        private bool CommitRackInputCmdCanExecute(object obj)
        {
            // Candidates are the scores the commit would produce.
            int p1CandidateScore = PlayerVm_1.CurrentScore + PlayerVm_1.RackByRackInputRackScore;
            int p2CandidateScore = PlayerVm_2.CurrentScore + PlayerVm_2.RackByRackInputRackScore;

            // A missing target reads as 0, which blocks commit unless the score is negative.
            int p1GoingTo = PlayerVm_1.GoingTo.GetValueOrDefault();
            int p2GoingTo = PlayerVm_2.GoingTo.GetValueOrDefault();

            // Both players must still be short of their targets, and at most one may reach it
            // exactly, none past it. With targets 100 and current 90/80, pending 10/4 gives 100/84
            // and is allowed; pending 14/0 gives 104 and is refused; and both reaching exactly 100
            // is refused.
            return PlayerVm_1.CurrentScore < p1GoingTo && PlayerVm_2.CurrentScore < p2GoingTo &&
                ((p1CandidateScore < p1GoingTo && p2CandidateScore <= p2GoingTo) || (p1CandidateScore <= p1GoingTo && p2CandidateScore < p2GoingTo));
        }


        private void CommitRackInputCmdExecute()
        {
            // The pending scores become one Adjustment element labelled with the rack number and
            // marked as rack-by-rack input.
            FourteenOneEngine.MatchElements.Adjustment adjustment = new FourteenOneEngine.MatchElements.Adjustment(PlayerVm_1.RackByRackInputRackScore, PlayerVm_2.RackByRackInputRackScore, $"Rack by rack mode. Rack #{CurrentRackByRackNumber}", isRackByRackInput: true);
            _matchElements.Push(adjustment);

            ProcessAfterAction(suppressScreenshotCapture: false);
            SendMatchState();

            // The view is asked to clear its selected ball buttons, if any handler is attached.
            UnselectAllBallsScoreButtonRequested?.Invoke();

            // Pending scores are cleared after ProcessAfterAction, so the temp scores pick up
            // CurrentScore already including the committed rack.
            PlayerVm_1.RackByRackInputRackScore = PlayerVm_2.RackByRackInputRackScore = 0;
            PlayerVm_1.RackByRackTempScore = PlayerVm_1.CurrentScore;
            PlayerVm_2.RackByRackTempScore = PlayerVm_2.CurrentScore;

            // Reaching a target ends the match: that player wins, which auto-saves the match if
            // that option is on and saves the state in every case.
            if (PlayerVm_1.CurrentScore == PlayerVm_1.GoingTo.Value || PlayerVm_2.CurrentScore == PlayerVm_2.GoingTo.Value)
            {
                // The commit gate stops both players from reaching their targets together, so at
                // most one matches here. Player one is checked first.
                WinMatch(PlayerVm_1.CurrentScore == PlayerVm_1.GoingTo.Value ? PlayerPositionTag.ONE : PlayerPositionTag.TWO);
            }
        }


        private void ResetRackInputCmdExecute()
        {
            // Discards the pending input only; nothing in the match history changes.
            UnselectAllBallsScoreButtonRequested?.Invoke();

            PlayerVm_1.RackByRackInputRackScore = PlayerVm_2.RackByRackInputRackScore = 0;
            PlayerVm_1.RackByRackTempScore = PlayerVm_1.CurrentScore;
            PlayerVm_2.RackByRackTempScore = PlayerVm_2.CurrentScore;
        }


        private void AddScoreboardCmdExecute()
        {
            // Each new board subscribes to its own removal request before joining ScoreboardVms.
            ScoreboardViewModel newScoreboardVm = new ScoreboardViewModel(this);
            newScoreboardVm.RemovalRequested += ScoreboardViewModel_RemovalRequested;
            ScoreboardVms.Add(newScoreboardVm);
        }


        /// <summary>
        /// Observing needs listening on, a selected remote match, and a selection other than the
        /// match already observed.
        /// </summary>
        private bool ObserveRemoteMatchCmdCanExecute(object param) => DoListenToRemoteMatches && SelectedRemoteMatch != null && SelectedRemoteMatch != ObservedMatch;

        #endregion
    }
}
