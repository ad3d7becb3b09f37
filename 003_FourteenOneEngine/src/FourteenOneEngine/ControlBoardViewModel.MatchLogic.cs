/*
 * Match logic for the control board: recording a disqualification, stepping backward and forward
 * through the match history, showing a timed stat glimpse, scheduling scoreboard screenshots, and
 * deriving per-player statistics and results. The history is the `_matchElements` stack: Rack
 * elements hold RackEvents, and Conclusion elements end the match. `_redoStack` receives whatever
 * Undo removes, and Redo puts it back in the same shape. Every statistic is recomputed on each
 * call by scanning `AllRackEvents` or `_matchElements`, so none of them caches state. Win, loss
 * and description queries all read the newest Conclusion in the history.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Media;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;

using System.Threading;
using System.Windows.Media.Effects;
using System.Windows.Controls;
using FourteenOneEngine.MatchElements;

namespace FourteenOneEngine
{
	public partial class ControlBoardViewModel : ViewModelBase
	{
        #region Main Methods

        /// <summary>
        /// Records that `pl` is disqualified and then runs the usual post-action steps. The
        /// Conclusion is pushed before ProcessAfterAction, SendMatchState and the saves, so those
        /// steps already see the match as ended. With IS_DISQUALIFIED, PlayerIsWinner gives false
        /// for `pl` and true for the opponent, and PlayerIsDisqualified gives true for `pl` only.
        /// The timer is reset and its user-pause flag cleared because no further shot follows.
        /// </summary>
        public void Disqualify(PlayerPositionTag pl)
        {
            TimerPausedByUser = false;
            _shotTimer.Reset();

            _matchElements.Push(new Conclusion(MetaPlayEventType.IS_DISQUALIFIED, pl, DateTime.Now));

            ProcessAfterAction(false);
            SendMatchState(null);

            if (AutoSaveMatchAtConclusion)
            {
                AutoSaveMatch();
            }
            SaveState();
        }

        /// <summary>
        /// Removes one step of history and pushes it onto the redo stack, so Redo can undo this.
        /// Inside a rack it removes one RackEvent and restarts the shot timer from that event's
        /// recorded time span. In the first rack with no events, it removes the Rack element
        /// itself. Outside a rack it pops whatever element is on top, for example a Conclusion.
        /// </summary>
        private void Undo()
        {
            if (IsInRack)
            {
                if (CurrentRack.HasEvents)
                {
                    var rackEvent = CurrentRack.RemoveEvent();
                    _redoStack.Push(rackEvent);
                    _shotTimer.ResetWithOffset(rackEvent.EventTimeSpan);
                }
                else if (IsCurrentRackFirstRack)  // There are no rack events so pop the Rack MatchElement off
                {
                    _shotTimer.Reset();
                    _redoStack.Push(_matchElements.Pop());
                }
                else // Remove the last event of the prior rack
                {
                    var previousRack = PreviousRack;
                    // The current rack has no events, so it is discarded, and undo moves on to the
                    // last event of the rack before it. Redoing that event, the RACK_ENDS that
                    // NextRackCmdExecute recorded, opens the new rack again.
                    _matchElements.Pop();

                    var rackEvent = previousRack.RemoveEvent();
                    _redoStack.Push(rackEvent);
                    _shotTimer.ResetWithOffset(rackEvent.EventTimeSpan);
                }
            }
            else // Not in a Rack just pop the top MatchElement off.
            {
                _redoStack.Push(_matchElements.Pop());
            }
        }
        /// <summary>
        /// Reverses the last Undo. The redo stack must not be empty, because Stack.Pop throws on an
        /// empty stack. A RackEvent is appended to the current rack, and whole MatchElements go
        /// back onto the history stack.
        /// </summary>
        private void Redo()
        {
            var topRedo = _redoStack.Pop();
            if (topRedo is RackEvent redoRackEvent)
            {
                if (IsInRack)
                {
                    CurrentRack.AddEvent(redoRackEvent);
                    // Only the RACK_ENDS event that NextRackCmdExecute recorded opens a new rack.
                    if (redoRackEvent.EventType == PlayEventType.RACK_ENDS)
                    {
                        // Racks are numbered by counting the Rack elements already in the history.
                        // With two racks present, the reopened rack becomes Rack(3).
                        _matchElements.Push(new Rack(AllMatchElements.Where(me => me is Rack).Count() + 1));
                    }
                }
            }
            else if (topRedo is MatchElement)
            {
                _matchElements.Push(topRedo as MatchElement);
            }
        }
        private void WipeOutRedoStack()
        {
            _redoStack.Clear();
        }
        /// <summary>
        /// Shows the stat glimpse and then hides it after four seconds. The wait runs on a pool
        /// thread, so the caller and UI are not blocked. The hide step runs back on the dispatcher
        /// thread. Each show and hide also triggers a live-scoring screenshot.
        /// </summary>
        private void DoStatGlimpse(string label)
        {
            ShowStatGlimpse = true;
            TakeScreenshotForTypesIfTurnedOn(ScoreboardType.LiveScoring);
            _ = Task.Factory.StartNew(() =>
            {
                Thread.Sleep(4000);

                _dispatcher.BeginInvoke(new Action(() =>
                {
                    // The hide happens only if the glimpse label still matches the one this call
                    // started with. A newer glimpse with a different label stays up for its own
                    // full four seconds.
                    if (StatGlimpseLabel == label)
                    {
                        ShowStatGlimpse = false;
                        TakeScreenshotForTypesIfTurnedOn(ScoreboardType.LiveScoring);
                    }
                }));
            });
        }

        /// <summary>
        /// Schedules screenshots of every scoreboard whose BoardType is one of `types`. Boards with
        /// no BoardType never match. Nothing happens during initialization or when scoreboard
        /// screenshots are turned off.
        /// </summary>
        private void TakeScreenshotForTypesIfTurnedOn(params ScoreboardType[] types)
        {
            if (!_inInitializationPhase)
            {
                if (ScoreboardsScreenshotsEnabled)
                {
                    _ = Task.Factory.StartNew(() =>
                    {
                        // Sleeps 150 ms on a pool thread and then runs the capture on the
                        // dispatcher thread. Each scoreboard's own TakeScreenshotIfEnabled makes
                        // the final decision.
                        Thread.Sleep(150);
                        _dispatcher.BeginInvoke(new Action(() =>
                        {
                            ScoreboardVms.Where(sb => sb.BoardType.HasValue && types.Contains(sb.BoardType.Value)).ToList().ForEach(sb =>
                            {
                                sb.TakeScreenshotIfEnabled();
                            });

                        }));
                    });
                }
            }
        }
        /// <summary>
        /// Same delayed capture, but for one given scoreboard. It checks only the initialization
        /// flag, not ScoreboardsScreenshotsEnabled, and leaves the rest to the scoreboard's own
        /// setting.
        /// </summary>
        public void TakeScreenshotOfScoreboard(ScoreboardViewModel vm)
        {
            if (!_inInitializationPhase)
            {
                    _ = Task.Factory.StartNew(() =>
                    {
                        Thread.Sleep(150);
                        _dispatcher.BeginInvoke(new Action(() =>
                        {
                                vm.TakeScreenshotIfEnabled();

                        }));
                    });
            }
        }
        /// <summary>
        /// Returns null for a null tag. Any tag other than ONE gives player two's name.
        /// </summary>
        private string GetPlayerName(PlayerPositionTag? pl)
        {
            if (pl != null)
            { 
                return pl == PlayerPositionTag.ONE ? PlayerVm_1.Name : PlayerVm_2.Name;

            }
            else return null;
        }

        #endregion

        #region Predicates

        /// <summary>
        /// A rack counts as ended when 14 or 15 balls are pocketed, or when the last player event
        /// is one of the two reracking fouls. `&amp;&amp;` binds tighter than `||`, so each
        /// HasEventsByPlayers guard protects only its own call to Last().
        /// </summary>
        private bool HasRackJustEnded()
        {
            if (IsInRack)
            {
                return CurrentRack.PocketedBallsCount == 14 || CurrentRack.PocketedBallsCount == 15 ||
                       CurrentRack.HasEventsByPlayers && CurrentRack.AllEventsByPlayers.Last().EventType == PlayEventType.THREE_FOUL_RERACK ||
                       CurrentRack.HasEventsByPlayers && CurrentRack.AllEventsByPlayers.Last().EventType == PlayEventType.RERACK_ON_BREAK_FOUL;
            }
            else return false;
        }
        /// <summary>
        /// Compares each player's score with their target exactly. If a target is null, that
        /// comparison is false.
        /// </summary>
        private bool OnePlayerHasEnoughPoints() => PlayerVm_1.CurrentScore == PlayerVm_1.GoingTo || PlayerVm_2.CurrentScore == PlayerVm_2.GoingTo;

        /// <summary>
        /// Intent may change only inside a rack, while the current player is still below their
        /// target and fewer than 14 balls are down. It is also blocked when the rack is ending on a
        /// rerack, after the opponent's break foul, or when the current player stands on three or
        /// more fouls.
        /// </summary>
        private bool ShouldIntentChangeBeAllowed()
        {
            return IsInRack && CurrentPlayerCurrentScore < CurrentPlayerGoingTo && CurrentRack.PocketedBallsCount < 14 &&
                   !CurrentRackEndsOnRerackingFoul() &&
                   !CurrentPlayerCommittedBreakFoul() &&
                   !CurrentPlayerOnThreeFoulOrMore();
        }
        private bool CurrentPlayerOnThreeFoulOrMore()
        {
            // Gives false before the break decision, outside a rack, or once the match has ended.
            // Otherwise PlayerPlaying must have a value.
            return BreakshotDecisionMade && IsInRack && !MatchEnded ? PlayerOnThreeFoulOrMore(PlayerPlaying.Value) : false;
        }
        /// <summary>
        /// True when `pl` has at least three fouls in a row and their latest event, ignoring the
        /// two break-foul choices, is not OPPONENT_DIDNT_WARN. Example: FOUL, FOUL, FOUL gives a
        /// run of 3 and the last event is FOUL, so the result is true. If OPPONENT_DIDNT_WARN
        /// follows those fouls, the result is false. If the player has no such events, or no rack
        /// is open, the result is false.
        /// </summary>
        private bool PlayerOnThreeFoulOrMore(PlayerPositionTag pl)
        {
            bool isThreeOrMoreFouls = PlayerFoulRunCount(pl) >= 3;
            bool noRelevantIntentionalFoulRacksOccurred = IsInRack && AllRackEventsByPlayer(pl).Count(re => re.EventType != PlayEventType.ACCEPT_ON_BREAK_FOUL && re.EventType != PlayEventType.RERACK_ON_BREAK_FOUL) > 0 ?
                                                          AllRackEventsByPlayer(pl).Last(re => re.EventType != PlayEventType.ACCEPT_ON_BREAK_FOUL && re.EventType != PlayEventType.RERACK_ON_BREAK_FOUL).EventType != PlayEventType.OPPONENT_DIDNT_WARN :
                                                          false;
            return isThreeOrMoreFouls && noRelevantIntentionalFoulRacksOccurred;
        }
        private bool CurrentPlayerCommittedBreakFoul()
        {
            // True when the latest player event is a BREAK_FOUL by the player who is not at the
            // table, that is, the opponent just fouled the break.
            return IsInRack && CurrentRack.HasEventsByPlayers ? CurrentRack.AllEventsByPlayers.Last().Player.Value == PlayerNotPlaying.Value && CurrentRack.AllEventsByPlayers.Last().EventType == PlayEventType.BREAK_FOUL : false;
        }
        private bool CurrentRackEndsOnRerackingFoul() => IsInRack && CurrentRack.HasEventsByPlayers && (CurrentRack.AllEventsByPlayers.Last().EventType == PlayEventType.RERACK_ON_BREAK_FOUL || CurrentRack.AllEventsByPlayers.Last().EventType == PlayEventType.THREE_FOUL_RERACK);

        #endregion

        /// <summary>
        /// Returns a new filtered list on each call, in the order of AllRackEvents.
        /// </summary>
        private List<RackEvent> AllRackEventsByPlayer(PlayerPositionTag pl)
        {
            return AllRackEvents.Where(re => re.Player == pl).ToList();
        }

        #region Average Statistics

        /// <summary>
        /// Throws InvalidOperationException before the match starts. It also throws if the player's
        /// GoingTo has no value.
        /// </summary>
        private int PlayerGoingTo(PlayerPositionTag pl)
        {
            if (MatchStarted)
            {
                return pl == PlayerPositionTag.ONE ? PlayerVm_1.GoingTo.Value : PlayerVm_2.GoingTo.Value;
            }
            else throw new InvalidOperationException();
        }
        private int PlayerCurrentScore(PlayerPositionTag pl)
        {
            if (MatchStarted)
            {
                // Adds up the score change of every match element and takes `pl`'s share of the
                // total.
                return _matchElements.Select(e => e.GetScoreChange()).Sum().ForPlayer(pl);
            }
            else throw new InvalidOperationException();
        }
        /// <summary>
        /// Counts `pl`'s fouls since their last foul-run-ending event. Only FOUL and
        /// foul-run-ending events are kept, so other shots do not break the count. Example: FOUL,
        /// end, FOUL, FOUL puts the last end at index 1, giving 4 - 1 - 1 = 2. With no ending
        /// event, every foul counts. Passing `rackEventsParam` measures the run within that list
        /// instead of the whole match.
        /// </summary>
        private int PlayerFoulRunCount(PlayerPositionTag pl, List<RackEvent> rackEventsParam = null)
        {
            var playerRackEvents = (rackEventsParam == null ? AllRackEventsByPlayer(pl) : rackEventsParam.Where(re => re.Player == pl)).Where(re => re.EventType == PlayEventType.FOUL || EventTypesData.Instance.FoulRunEndingEventTypes.Contains(re.EventType)).ToList();
            int foulRunEndingIndex = playerRackEvents.FindLastIndex(re => EventTypesData.Instance.FoulRunEndingEventTypes.Contains(re.EventType));
            if (foulRunEndingIndex == -1)
            {
                return playerRackEvents.Count();
            }
            else
            {
                return playerRackEvents.Count() - foulRunEndingIndex - 1;
            }
        }
        private int PlayerByIntentFoulCount(PlayerPositionTag pl, ShotIntent intent)
        {
            return AllRackEventsByPlayer(pl).Where(re => re.EventType == PlayEventType.FOUL && re.Intent == intent).Count();
        }
        /// <summary>
        /// Splits `pl`'s intentional fouls (TakeFoul intent, FOUL result) into accepted and
        /// rejected. Each foul is judged by the foul runs of both players over the events before
        /// it; GetRange(0, index) leaves the foul itself out. Example: `pl` on 0 and the opponent
        /// on 2 counts as accepted, while equal runs count as rejected.
        /// </summary>
        private Tuple<int, int> PlayerIntentionalFoulCounts(PlayerPositionTag pl)
        {
            int accepted = 0, rejected = 0;
            var allRackEvents = AllRackEvents;
            foreach (var singleRE in allRackEvents)
            {
                if (singleRE.EventType == PlayEventType.FOUL && singleRE.Intent == ShotIntent.TakeFoul && singleRE.Player == pl)
                {
                    if (PlayerFoulRunCount(pl, allRackEvents.GetRange(0, allRackEvents.IndexOf(singleRE))) < PlayerFoulRunCount(pl == PlayerPositionTag.ONE ? PlayerPositionTag.TWO : PlayerPositionTag.ONE, allRackEvents.GetRange(0, allRackEvents.IndexOf(singleRE))))
                    {
                        accepted++;
                    }
                    else
                    {
                        rejected++;
                    }
                }
            }

            return Tuple.Create(accepted, rejected);
        }
        /// <summary>
        /// This and the next two methods are plain counts of one event type over all of `pl`'s rack
        /// events.
        /// </summary>
        private int PlayerTotalFoulCount(PlayerPositionTag pl)
        {
            return AllRackEventsByPlayer(pl).Count(re => re.EventType == PlayEventType.FOUL);
        }
        private int PlayerTotalThreeFoulsPenaltyCount(PlayerPositionTag pl)
        {
            return AllRackEventsByPlayer(pl).Count(re => re.EventType == PlayEventType.THREE_FOUL_RERACK);
        }
        private int PlayerBreakingFoulCount(PlayerPositionTag pl)
        {
            return AllRackEventsByPlayer(pl).Count(re => re.EventType == PlayEventType.BREAK_FOUL);
        }
        /// <summary>
        /// Returns the run `pl` is on right now, or null if they have no scoring event yet or their
        /// latest one ended a run. Each ball-making event adds its pocketed-ball count from the
        /// table. Example: events worth 3 and 2 give 5, and a run-ending event after them gives
        /// null.
        /// </summary>
        private int? PlayerCurrentRun(PlayerPositionTag pl)
        {
            List<RackEvent> scoringEvents = AllRackEventsByPlayer(pl).Where(re => EventTypesData.Instance.BallMakingEventTypes.Contains(re.EventType) || EventTypesData.Instance.RunEndingEventTypes.Contains(re.EventType)).ToList();

            int? currentRun = null; 

            foreach (var e in scoringEvents)
            {
                if (EventTypesData.Instance.BallMakingEventTypes.Contains(e.EventType))
                {
                    currentRun = currentRun.GetValueOrDefault() + EventTypesData.Instance.BallsPocketedPerPlayEventType[e.EventType];
                }
                else
                {
                    currentRun = null;
                }
            }

            return currentRun;
        }
        private int PlayerMisses(PlayerPositionTag pl)
        {
            // Counts shots played to pocket a ball that ended in no ball, a foul or a break foul.
            return AllRackEventsByPlayer(pl).Count(re => re.Intent == ShotIntent.Make && (re.EventType == PlayEventType.LEGAL_NO_BALL || re.EventType == PlayEventType.FOUL || re.EventType == PlayEventType.BREAK_FOUL));
        }

        /// <summary>
        /// Counts `pl`'s Make-intent shots that pocketed nothing and were followed in the full
        /// event list (either player) by an event whose intent is not Make. The final event in the
        /// list never counts because it has no follower. The score condition uses the player's
        /// present score, so it admits or excludes all candidates together. Before the match starts
        /// the result is 0.
        /// </summary>
        private int PlayerLuckyOnMiss(PlayerPositionTag pl)
        {
            int luckyOnMissCount = 0;
            if (MatchStarted)
            {
                var rackEvents = AllRackEvents;
                var playerCurrentScore = _matchElements.Select(e => e.GetScoreChange()).Sum().ForPlayer(pl);
                var playerGoingTo = pl == PlayerPositionTag.ONE ? PlayerVm_1.GoingTo.Value : PlayerVm_2.GoingTo.Value;
                luckyOnMissCount = rackEvents.Where((re, i) => re.Player == pl && re.Intent == ShotIntent.Make && re.EventType == PlayEventType.LEGAL_NO_BALL && playerCurrentScore != playerGoingTo-1 && i+1 < rackEvents.Count() && rackEvents[i+1].Intent != ShotIntent.Make).Count();
            }
            return luckyOnMissCount;
        }

        /// <summary>
        /// Returns the best run in the whole match. Run-ending events reset the run to 0, not null,
        /// so a player with only run-ending events gets 0. A player with no scoring events gets
        /// null. Example: make 4, end, make 2 gives 4.
        /// </summary>
        private int? PlayerHighRun(PlayerPositionTag pl)
        {
            List<RackEvent> scoringEvents = AllRackEventsByPlayer(pl).Where(re => EventTypesData.Instance.BallMakingEventTypes.Contains(re.EventType) || EventTypesData.Instance.RunEndingEventTypes.Contains(re.EventType)).ToList();

            int? highRun = null;
            int? currentRun = null;

            foreach (var e in scoringEvents)
            {
                if (EventTypesData.Instance.BallMakingEventTypes.Contains(e.EventType))
                {
                    currentRun = currentRun.GetValueOrDefault() + EventTypesData.Instance.BallsPocketedPerPlayEventType[e.EventType];
                }
                else
                {
                    currentRun = 0;
                }
                if (currentRun.HasValue)
                {
                    if (highRun == null || currentRun.Value > highRun.Value)
                    {
                        highRun = currentRun;
                    }
                }
            }

            return highRun;
        }
		/// <summary>
		/// Returns three items: the list of `pl`'s runs, whether the last run is still in progress,
		/// and six counters for how completed runs ended. The counters are, in order: Make with no
		/// ball, Make with a foul, Safe with no ball, Safe with a foul, accepted intentional foul
		/// and rejected intentional foul. Run-ending events that come while no run is open are
		/// ignored. A run that ends with any other combination is still recorded but increments no
		/// counter.
		/// </summary>
		private Tuple<List<int>, bool, Tuple<int, int, int, int, int, int>> PlayerRuns(PlayerPositionTag pl)
		{
			List<int> runs = new List<int>();
			bool runInProgress = false;
			int makeContinueRunCount = 0, foulContinueRunCount = 0, makeSafeRunCount = 0, foulSafeRunCount = 0, takeFoulAcceptRunCount = 0, takeFoulRejectRunCount = 0;

			var allRackEvents = AllRackEvents;

			var playerRackEvents = AllRackEventsByPlayer(pl);

			List<RackEvent> scoringEvents = playerRackEvents.Where(re => EventTypesData.Instance.BallMakingEventTypes.Contains(re.EventType) || EventTypesData.Instance.RunEndingEventTypes.Contains(re.EventType)).ToList();

			int currentRun = 0;
			foreach (var e in scoringEvents)
			{
				if (EventTypesData.Instance.BallMakingEventTypes.Contains(e.EventType))
				{
					currentRun += EventTypesData.Instance.BallsPocketedPerPlayEventType[e.EventType];
				}
				else if (currentRun > 0)
				{
					runs.Add(currentRun);
					if (e.Intent == ShotIntent.Make && e.EventType == PlayEventType.LEGAL_NO_BALL)
					{
						++makeContinueRunCount;
					}
					else if (e.Intent == ShotIntent.Make && e.EventType == PlayEventType.FOUL)
					{
						++foulContinueRunCount;
					}
					else if (e.Intent == ShotIntent.Safe && e.EventType == PlayEventType.LEGAL_NO_BALL)
					{
						++makeSafeRunCount;
					}
					else if (e.Intent == ShotIntent.Safe && e.EventType == PlayEventType.FOUL)
					{
						++foulSafeRunCount;
					}
					else if (e.Intent == ShotIntent.TakeFoul && e.EventType == PlayEventType.FOUL)
					{
						// Accepted or rejected is decided exactly as in
						// PlayerIntentionalFoulCounts, from both foul runs just before this event.
						if (PlayerFoulRunCount(pl, allRackEvents.GetRange(0, allRackEvents.IndexOf(e))) < PlayerFoulRunCount(pl == PlayerPositionTag.ONE ? PlayerPositionTag.TWO : PlayerPositionTag.ONE, allRackEvents.GetRange(0, allRackEvents.IndexOf(e))))
						{
							++takeFoulAcceptRunCount;
						}
						else
						{
							++takeFoulRejectRunCount;
						}
					}

					currentRun = 0;
				}
			}

			// A run that has not been closed by a run-ending event is still listed and is reported
			// as in progress.
			if (currentRun > 0)
			{
				runs.Add(currentRun);
				runInProgress = true;
			}

			return Tuple.Create(runs, runInProgress, Tuple.Create(makeContinueRunCount, foulContinueRunCount, makeSafeRunCount, foulSafeRunCount, takeFoulAcceptRunCount, takeFoulRejectRunCount));
		}
        /// <summary>
        /// Counts `pl`'s events by intent as Make, Safe and TakeFoul. Events with any other intent
        /// are in none of the three counts.
        /// </summary>
        private Tuple<int, int, int> PlayerIntentsCount(PlayerPositionTag pl)
        {
            var playerRackEvents = AllRackEventsByPlayer(pl);

            var makesCount = playerRackEvents.Count(re => re.Intent == ShotIntent.Make);
            var safesCount = playerRackEvents.Count(re => re.Intent == ShotIntent.Safe);
            var fouledCount = playerRackEvents.Count(re => re.Intent == ShotIntent.TakeFoul);

            return Tuple.Create(makesCount, safesCount, fouledCount);
        }
         private int BallsLeftOnTable()
        {
            // Example: rack scores of 6 and 4 leave 15 - 10 = 5 balls.
            return 15 - (PlayerVm_1.RackScore + PlayerVm_2.RackScore);
        }

 		private string MatchConclusionDescription()
        {
            if (MatchEnded)
			{
                // GetValueOrDefault(true) treats an unset IsWinner as true, so player one's text
                // is chosen whenever their flag is not false.
                return PlayerVm_1.IsWinner.GetValueOrDefault(true) ? PlayerVm_1.Name + " " + PlayerVm_1.ConclusionLongDescription : PlayerVm_2.Name + " " + PlayerVm_2.ConclusionLongDescription;
			}

			return null;
        }

        /// <summary>
        /// Short result label, read from the point of view of `pl` against the newest Conclusion.
        /// If `pl` is the player named in it, WINS gives "WINS", while a forfeit or DQ is their
        /// loss. For the opponent the labels are reversed. Any other type, or a match that has not
        /// ended, gives null.
        /// </summary>
        private string PlayerConclusionDescription(PlayerPositionTag pl)
        {
            if (MatchEnded)
            {
                var lastDoublingParticipationEvent = ConclusionElement;
                if (lastDoublingParticipationEvent.GetAssociatedPlayer().Value == pl)
                {
                    if (lastDoublingParticipationEvent.GetMetaPlayEventType() == MetaPlayEventType.WINS)
                    {
                        return "WINS";
                    }
                    else if (lastDoublingParticipationEvent.GetMetaPlayEventType() == MetaPlayEventType.FORFEITS)
                    {
                        return "L (forfeit)";
                    }
                    else if (lastDoublingParticipationEvent.GetMetaPlayEventType() == MetaPlayEventType.IS_DISQUALIFIED)
                    {
                        return "L (DQ)";
                    }
                    else
                    {
                        return null;
                    }
                }
                else // player by position argument is not the associated player of the last doubling participation event
                {
                    if (lastDoublingParticipationEvent.GetMetaPlayEventType() == MetaPlayEventType.WINS)
                    {
                        return "LOSES";
                    }
                    else if (lastDoublingParticipationEvent.GetMetaPlayEventType() == MetaPlayEventType.FORFEITS)
                    {
                        return "W (by forfeit)";
                    }
                    else if (lastDoublingParticipationEvent.GetMetaPlayEventType() == MetaPlayEventType.IS_DISQUALIFIED)
                    {
                        return "W (by DQ)";
                    }
                    else
                    {
                        return null;
                    }
                }
            }
            else
            {
                return null;
            }
        }
        /// <summary>
        /// Long result label with the same cases as the short one. For WINS it shows `pl`'s score
        /// first. Example with equal targets: player two winning 75 to 60 gets "WINS 75 - 60". When
        /// the targets differ, each score is shown as score/target.
        /// </summary>
        private string PlayerConclusionLongDescription(PlayerPositionTag pl)
        {
            if (MatchEnded)
            {
                var lastDoublingParticipationEvent = ConclusionElement;
                if (lastDoublingParticipationEvent.GetAssociatedPlayer().Value == pl)
                {
                    if (lastDoublingParticipationEvent.GetMetaPlayEventType() == MetaPlayEventType.WINS)
                    {
                        if ((PlayerVm_1.GoingTo == PlayerVm_2.GoingTo))
                        {
                            return pl == PlayerPositionTag.ONE ? $"WINS {PlayerVm_1.CurrentScore} - {PlayerVm_2.CurrentScore}" : $"WINS {PlayerVm_2.CurrentScore} - {PlayerVm_1.CurrentScore}";
                        }
                        else
                        {
                            return pl == PlayerPositionTag.ONE ? $"WINS {PlayerVm_1.CurrentScore}/{PlayerVm_1.GoingTo} - {PlayerVm_2.CurrentScore}/{PlayerVm_2.GoingTo}" : $"WINS {PlayerVm_2.CurrentScore}/{PlayerVm_2.GoingTo} - {PlayerVm_1.CurrentScore}/{PlayerVm_1.GoingTo}";
                        }
                    }
                    else if (lastDoublingParticipationEvent.GetMetaPlayEventType() == MetaPlayEventType.FORFEITS)
                    {
                        return "LOSES (forfeit)";
                    }
                    else if (lastDoublingParticipationEvent.GetMetaPlayEventType() == MetaPlayEventType.IS_DISQUALIFIED)
                    {
                        return "LOSES (disqualification)";
                    }
                    else
                    {
                        return null;
                    }
                }
                else // player by position argument is not the associated player of the last doubling participation event
                {
                    if (lastDoublingParticipationEvent.GetMetaPlayEventType() == MetaPlayEventType.WINS)
                    {
                        if ((PlayerVm_1.GoingTo == PlayerVm_2.GoingTo))
                        {
                            return pl == PlayerPositionTag.ONE ? $"LOSES {PlayerVm_1.CurrentScore} - {PlayerVm_2.CurrentScore}" : $"LOSES {PlayerVm_2.CurrentScore} - {PlayerVm_1.CurrentScore}";
                        }
                        else
                        {
                            return pl == PlayerPositionTag.ONE ? $"LOSES {PlayerVm_1.CurrentScore}/{PlayerVm_1.GoingTo} - {PlayerVm_2.CurrentScore}/{PlayerVm_2.GoingTo}" : $"LOSES {PlayerVm_2.CurrentScore}/{PlayerVm_2.GoingTo} - {PlayerVm_1.CurrentScore}/{PlayerVm_1.GoingTo}";
                        }
                    }
                    else if (lastDoublingParticipationEvent.GetMetaPlayEventType() == MetaPlayEventType.FORFEITS)
                    {
                        return "WINS (by forfeit)";
                    }
                    else if (lastDoublingParticipationEvent.GetMetaPlayEventType() == MetaPlayEventType.IS_DISQUALIFIED)
                    {
                        return "WINS (by disqualification)";
                    }
                    else
                    {
                        return null;
                    }
                }
            }
            else
            {
                return null;
            }
        }
		/// <summary>
		/// Returns true or false by the same case table as the labels, and null when there is no
		/// Conclusion or it has an unhandled type.
		/// </summary>
		private bool? PlayerIsWinner(PlayerPositionTag pl)
        {
            // Uses the newest Conclusion, as ConclusionElement does.
            var lastDoublingParticipationEvent = AllMatchElements.LastOrDefault(me => me.GetType() == typeof(Conclusion)) as Conclusion;
            if (lastDoublingParticipationEvent != null)
            {
                if (lastDoublingParticipationEvent.GetAssociatedPlayer().Value == pl)
                {
                    if (lastDoublingParticipationEvent.GetMetaPlayEventType() == MetaPlayEventType.WINS)
                    {
                        return true;
                    }
                    else if (lastDoublingParticipationEvent.GetMetaPlayEventType() == MetaPlayEventType.FORFEITS)
                    {
                        return false;
                    }
                    else if (lastDoublingParticipationEvent.GetMetaPlayEventType() == MetaPlayEventType.IS_DISQUALIFIED)
                    {
                        return false;
                    }
                    else
                    {
                        return null;
                    }
                }
                else // player by position argument is not the associated player of the last doubling participation event
                {
                    if (lastDoublingParticipationEvent.GetMetaPlayEventType() == MetaPlayEventType.WINS)
                    {
                        return false;
                    }
                    else if (lastDoublingParticipationEvent.GetMetaPlayEventType() == MetaPlayEventType.FORFEITS)
                    {
                        return true;
                    }
                    else if (lastDoublingParticipationEvent.GetMetaPlayEventType() == MetaPlayEventType.IS_DISQUALIFIED)
                    {
                        return true;
                    }
                    else
                    {
                        return null;
                    }
                }
            }
            else // AllMatchElements doesn't contain a Conclusion, so there is no winner yet.
            {
                return null;
            }
        }

        /// <summary>
        /// True only when the newest Conclusion is IS_DISQUALIFIED and names `pl`. Every other
        /// case, including the opponent of a disqualified player, gives false.
        /// </summary>
        private bool PlayerIsDisqualified(PlayerPositionTag pl)
        {
            var lastDoublingParticipationEvent = AllMatchElements.LastOrDefault(me => me.GetType() == typeof(Conclusion)) as Conclusion;
            if (lastDoublingParticipationEvent != null)
            {
                if (lastDoublingParticipationEvent.GetAssociatedPlayer().Value == pl)
                {
                    if (lastDoublingParticipationEvent.GetMetaPlayEventType() == MetaPlayEventType.WINS)
                    {
                        return false;
                    }
                    else if (lastDoublingParticipationEvent.GetMetaPlayEventType() == MetaPlayEventType.FORFEITS)
                    {
                        return false;
                    }
                    else if (lastDoublingParticipationEvent.GetMetaPlayEventType() == MetaPlayEventType.IS_DISQUALIFIED)
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
                else // player by position argument is not the associated player of the last doubling participation event
                {
                    return false;
                }
            }
            else // AllMatchElements doesn't contain a Conclusion, so nobody is disqualified.
            {
                return false;
            }
        }

        #endregion
    }
}
