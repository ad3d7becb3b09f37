/*
 * Rebuilds every derived value the control board shows from the match's element list and writes it
 * to the board view model and both player view models. One pass sets match flags and times, then
 * cumulative, rack and heap scores, foul, run and intent statistics from helper methods,
 * descriptions of the last event and the next one waiting on the redo stack, shot-time totals and
 * averages, and per-inning and safety rates. Values are recounted from AllMatchElements on each
 * call rather than adjusted step by step. Several steps read properties set earlier in the same
 * pass, so their order matters, and the shot timer is reset as a side effect.
 */
using ca.veltania.wpf;
using FourteenOneEngine.MatchElements;
using System;
using System.Collections.Generic;
using System.Linq;

namespace FourteenOneEngine
{
    public partial class ControlBoardViewModel : ViewModelBase
    {
        /// <summary>
        /// Recomputes all displayed state in a fixed order. Values such as CurrentScore and the
        /// end-of-run counts are written first and read back by later steps.
        /// </summary>
        private void RecalculateState()
        {
            HasMatchStarted = MatchStarted;
            HasMatchEnded = MatchEnded;
            // The DateTime? cast gives the conditional a nullable type so null can be the other
            // branch. MatchStartElement and ConclusionElement are only read when their flag is
            // true.
            ActualMatchStartTime = MatchStarted ? (DateTime?)MatchStartElement.MatchStartTime : null;
            ActualMatchEndTime = MatchEnded ? (DateTime?)ConclusionElement.MatchEndTime : null;
            // The input mode may be switched only until the match has started.
            InputModeChangeAllowed = !MatchStarted;
            CurrentPlayer = PlayerPlaying;
            // One more than the number of Adjustment elements flagged as rack-by-rack input. For
            // example, two such adjustments give rack number 3.
            CurrentRackByRackNumber = AllMatchElements.Count(me => me is Adjustment && (me as Adjustment).IsRackByRackInput) + 1;
            // HasRackJustEnded() takes no rack argument, so it returns the same value for every
            // element. While it is true, the count equals the number of Rack elements.
            CompletedRacks = AllMatchElements.Count(me => (me is Rack) && ((me as Rack).HasEnded || HasRackJustEnded()));
            IsScoreFinal = MatchEnded;

            // Adds up each element's score change to get the running totals for both players.
            // These totals feed CurrentScore, PlayingFor and HeapScore below.
            var totalScoreChange = AllMatchElements.Select(e => e.GetScoreChange()).Sum();
            PlayerVm_1.CurrentScore = totalScoreChange.ForPlayer1;
            PlayerVm_2.CurrentScore = totalScoreChange.ForPlayer2;
            // True only after the breakshot decision and before the match ends, and then only when
            // no rack is in play, a rack has just ended, or a player has enough points;
            // it reads CurrentScore, so it stays after the score assignments above.
            IsOutOfNormalRackAction = BreakshotDecisionMade && (!IsInRack || HasRackJustEnded() || OnePlayerHasEnoughPoints()) && !MatchEnded;
            // Points still needed: the target minus the current total. An unset GoingTo counts as
            // 0, so with no target and a score of 42 this is -42. With a target of 150 it is 108.
            PlayerVm_1.PlayingFor = PlayerVm_1.GoingTo.GetValueOrDefault() - totalScoreChange.ForPlayer1;
            PlayerVm_2.PlayingFor = PlayerVm_2.GoingTo.GetValueOrDefault() - totalScoreChange.ForPlayer2;
            // In rack-by-rack mode, the per-rack input is cleared and the temporary score starts
            // from the CurrentScore just assigned above. This step must therefore stay after those
            // assignments.
            if (_inputMode == MatchControlsMode.RackByRack)
            {
                PlayerVm_1.RackByRackInputRackScore = 0;
                PlayerVm_2.RackByRackInputRackScore = 0;
                PlayerVm_1.RackByRackTempScore = PlayerVm_1.CurrentScore;
                PlayerVm_2.RackByRackTempScore = PlayerVm_2.CurrentScore;
            }
            // When no rack is in play, ScoreChange.NONE is used instead of querying CurrentRack.
            ScoreChange scoreChangeCurrentRack = IsInRack ? CurrentRack.GetScoreChangeFromBallsMade() : ScoreChange.NONE;
            PlayerVm_1.RackScore = scoreChangeCurrentRack.ForPlayer1;
            PlayerVm_2.RackScore = scoreChangeCurrentRack.ForPlayer2;
            // HeapScore is the total minus the current rack's part. For example, a total of 57
            // with 9 from the current rack gives a heap of 48.
            PlayerVm_1.HeapScore = totalScoreChange.ForPlayer1 - scoreChangeCurrentRack.ForPlayer1;
            PlayerVm_2.HeapScore = totalScoreChange.ForPlayer2 - scoreChangeCurrentRack.ForPlayer2;
            // LiveFoulCount comes from PlayerFoulRunCount for each seat.
            PlayerVm_1.LiveFoulCount = PlayerFoulRunCount(PlayerPositionTag.ONE);
            PlayerVm_2.LiveFoulCount = PlayerFoulRunCount(PlayerPositionTag.TWO);

            #region fouls
            // Fouls are counted separately for each of the three shot intents (Make, Safe,
            // TakeFoul) and each player.
            PlayerVm_1.MakeIntentFoulCount = PlayerByIntentFoulCount(PlayerPositionTag.ONE, ShotIntent.Make);
            PlayerVm_2.MakeIntentFoulCount = PlayerByIntentFoulCount(PlayerPositionTag.TWO, ShotIntent.Make);
            PlayerVm_1.SafeIntentFoulCount = PlayerByIntentFoulCount(PlayerPositionTag.ONE, ShotIntent.Safe);
            PlayerVm_2.SafeIntentFoulCount = PlayerByIntentFoulCount(PlayerPositionTag.TWO, ShotIntent.Safe);
            PlayerVm_1.TakeFoulIntentFoulCount = PlayerByIntentFoulCount(PlayerPositionTag.ONE, ShotIntent.TakeFoul);
            PlayerVm_2.TakeFoulIntentFoulCount = PlayerByIntentFoulCount(PlayerPositionTag.TWO, ShotIntent.TakeFoul);

            // Item1 of the returned pair becomes ReturnFoulCount and Item2 becomes
            // DefensiveFoulCount.
            Tuple<int, int> p1intentionals = PlayerIntentionalFoulCounts(PlayerPositionTag.ONE);
            Tuple<int, int> p2intentionals = PlayerIntentionalFoulCounts(PlayerPositionTag.TWO);
            PlayerVm_1.ReturnFoulCount = p1intentionals.Item1;
            PlayerVm_2.ReturnFoulCount = p2intentionals.Item1;
            PlayerVm_1.DefensiveFoulCount = p1intentionals.Item2;
            PlayerVm_2.DefensiveFoulCount = p2intentionals.Item2;

            // Total fouls, and the number of three-foul penalties, per player.
            PlayerVm_1.TotalFoulCount = PlayerTotalFoulCount(PlayerPositionTag.ONE);
            PlayerVm_2.TotalFoulCount = PlayerTotalFoulCount(PlayerPositionTag.TWO);
            PlayerVm_1.TotalThreeFoulsCount = PlayerTotalThreeFoulsPenaltyCount(PlayerPositionTag.ONE);
            PlayerVm_2.TotalThreeFoulsCount = PlayerTotalThreeFoulsPenaltyCount(PlayerPositionTag.TWO);
            #endregion

            // Fouls made on the break, counted per player.
            PlayerVm_1.BreakingFoulCount = PlayerBreakingFoulCount(PlayerPositionTag.ONE);
            PlayerVm_2.BreakingFoulCount = PlayerBreakingFoulCount(PlayerPositionTag.TWO);

            #region runs
            // Length of each player's run in progress.
            PlayerVm_1.CurrentRun = PlayerCurrentRun(PlayerPositionTag.ONE);
            PlayerVm_2.CurrentRun = PlayerCurrentRun(PlayerPositionTag.TWO);

            // PlayerRuns returns three parts. Item1 and Item2 go into Runs and into the runs text,
            // filtered by MinRunForInclusionInRunsStat. Item3 is a six-part tuple of run-ending
            // counts used in the end-of-run region below.
            var p1Runs = PlayerRuns(PlayerPositionTag.ONE);
            var p2Runs = PlayerRuns(PlayerPositionTag.TWO);
            PlayerVm_1.Runs = Tuple.Create(p1Runs.Item1, p1Runs.Item2);
            PlayerVm_2.Runs = Tuple.Create(p2Runs.Item1, p2Runs.Item2);
            PlayerVm_1.RunsString = CreateRunsString(p1Runs.Item1, p1Runs.Item2, MinRunForInclusionInRunsStat);
            PlayerVm_2.RunsString = CreateRunsString(p2Runs.Item1, p2Runs.Item2, MinRunForInclusionInRunsStat);

            // Missed shots, and shots marked lucky on a miss, per player.
            PlayerVm_1.Misses = PlayerMisses(PlayerPositionTag.ONE);
            PlayerVm_2.Misses = PlayerMisses(PlayerPositionTag.TWO);
            PlayerVm_1.LuckyOnMiss = PlayerLuckyOnMiss(PlayerPositionTag.ONE);
            PlayerVm_2.LuckyOnMiss = PlayerLuckyOnMiss(PlayerPositionTag.TWO);
            #endregion

            #region end of run stats
            // The six parts of Item3 are, in order: make intent with no ball, make intent with a
            // foul, safe intent with no ball, safe intent with a foul, take-foul intent ending in
            // a return foul, and take-foul intent ending in a defensive foul.
            PlayerVm_1.MakeIntentNoBallEndOfRunCount = p1Runs.Item3.Item1;
            PlayerVm_2.MakeIntentNoBallEndOfRunCount = p2Runs.Item3.Item1;
            PlayerVm_1.MakeIntentFoulEndOfRunCount = p1Runs.Item3.Item2;
            PlayerVm_2.MakeIntentFoulEndOfRunCount = p2Runs.Item3.Item2;
            PlayerVm_1.SafeIntentNoBallEndOfRunCount = p1Runs.Item3.Item3;
            PlayerVm_2.SafeIntentNoBallEndOfRunCount = p2Runs.Item3.Item3;
            PlayerVm_1.SafeIntentFoulEndOfRunCount = p1Runs.Item3.Item4;
            PlayerVm_2.SafeIntentFoulEndOfRunCount = p2Runs.Item3.Item4;
            PlayerVm_1.TakeFoulIntentReturnFoulEndOfRunCount = p1Runs.Item3.Item5;
            PlayerVm_2.TakeFoulIntentReturnFoulEndOfRunCount = p2Runs.Item3.Item5;
            PlayerVm_1.TakeFoulIntentDefensiveFoulEndOfRunCount = p1Runs.Item3.Item6;
            PlayerVm_2.TakeFoulIntentDefensiveFoulEndOfRunCount = p2Runs.Item3.Item6;
            // The smooth count leaves out the two make-intent endings (Item1, Item2), while
            // EndOfRunCount adds all six. For example, parts 2,1,3,0,1,0 give 4 smooth out of 7.
            PlayerVm_1.SmoothEndOfRunCount = p1Runs.Item3.Item3 + p1Runs.Item3.Item4 + p1Runs.Item3.Item5 + p1Runs.Item3.Item6;
            PlayerVm_2.SmoothEndOfRunCount = p2Runs.Item3.Item3 + p2Runs.Item3.Item4 + p2Runs.Item3.Item5 + p2Runs.Item3.Item6;
            PlayerVm_1.EndOfRunCount = p1Runs.Item3.Item1 + p1Runs.Item3.Item2 + p1Runs.Item3.Item3 + p1Runs.Item3.Item4 + p1Runs.Item3.Item5 + p1Runs.Item3.Item6;
            PlayerVm_2.EndOfRunCount = p2Runs.Item3.Item1 + p2Runs.Item3.Item2 + p2Runs.Item3.Item3 + p2Runs.Item3.Item4 + p2Runs.Item3.Item5 + p2Runs.Item3.Item6;
            // The division is done in double, so the result is a ratio from 0 to 1 (4/7 ≈ 0.571)
            // and is not scaled to 100. With no run endings, 0/0 in double gives NaN.
            PlayerVm_1.SmoothEndOfRunPct = (double)PlayerVm_1.SmoothEndOfRunCount / PlayerVm_1.EndOfRunCount;
            PlayerVm_2.SmoothEndOfRunPct = (double)PlayerVm_2.SmoothEndOfRunCount / PlayerVm_2.EndOfRunCount;
            #endregion

            // Best single run per player.
            PlayerVm_1.HighRun = PlayerHighRun(PlayerPositionTag.ONE);
            PlayerVm_2.HighRun = PlayerHighRun(PlayerPositionTag.TWO);

            #region shot intents
            // Item1, Item2 and Item3 are the Make, Safe and TakeFoul shot counts, in that order.
            Tuple<int, int, int> allIntentsCountsP1 = PlayerIntentsCount(PlayerPositionTag.ONE);
            Tuple<int, int, int> allIntentsCountsP2 = PlayerIntentsCount(PlayerPositionTag.TWO);
            PlayerVm_1.MakeIntentCount = allIntentsCountsP1.Item1;
            PlayerVm_2.MakeIntentCount = allIntentsCountsP2.Item1;
            PlayerVm_1.SafeIntentCount = allIntentsCountsP1.Item2;
            PlayerVm_2.SafeIntentCount = allIntentsCountsP2.Item2;
            PlayerVm_1.TakeFoulIntentCount = allIntentsCountsP1.Item3;
            PlayerVm_2.TakeFoulIntentCount = allIntentsCountsP2.Item3;
            #endregion

            #region ConclusionDescription

            // Balls still on the table, computed here in the same pass as the conclusion fields.
            BallsLeft = BallsLeftOnTable();

            // Short and long conclusion texts for each player come from their own helper methods.
            PlayerVm_1.ConclusionDescription = PlayerConclusionDescription(PlayerPositionTag.ONE);
            PlayerVm_2.ConclusionDescription = PlayerConclusionDescription(PlayerPositionTag.TWO);
            PlayerVm_1.ConclusionLongDescription = PlayerConclusionLongDescription(PlayerPositionTag.ONE);
            PlayerVm_2.ConclusionLongDescription = PlayerConclusionLongDescription(PlayerPositionTag.TWO);

            // Winner, disqualification and forfeit flags are each asked per seat, independently.
            PlayerVm_1.IsWinner = PlayerIsWinner(PlayerPositionTag.ONE);
            PlayerVm_2.IsWinner = PlayerIsWinner(PlayerPositionTag.TWO);
            PlayerVm_1.IsDisqualified = PlayerIsDisqualified(PlayerPositionTag.ONE);
            PlayerVm_2.IsDisqualified = PlayerIsDisqualified(PlayerPositionTag.TWO);
            PlayerVm_1.HasForfeited = PlayerHasForfeited(PlayerPositionTag.ONE);
            PlayerVm_2.HasForfeited = PlayerHasForfeited(PlayerPositionTag.TWO);

            // Event numbering counts every match element, plus every event inside every Rack
            // except RACK_ENDS. For example, three elements, two of them racks holding 10 and 5
            // events with one RACK_ENDS among them, give 3 + 14 = 17.
            int totalEvents = AllMatchElements.Count + AllMatchElements.Where(e => e is Rack).Cast<Rack>().SelectMany(r => r.AllEvents.Where(evt => evt.EventType != PlayEventType.RACK_ENDS)).Count();
            // When a rack is in play, its last event is described. Otherwise the last match
            // element is described.
            if (IsInRack)
            {
                if (CurrentRack.HasEvents)
                {
                    var lastEvent = CurrentRack.LastEvent;
                    // Score deltas and explanation are filled only for IN_RACK_ADJUSTMENT events.
                    // String.Format writes null arguments as empty text, so other event formats
                    // get blanks there.
                    var lastEventP1DeltaScoreOverWhole = lastEvent.EventType == PlayEventType.IN_RACK_ADJUSTMENT ? (int?)lastEvent.ScoreChangeParam.ForPlayer1 : null;
                    var lastEventP2DeltaScoreOverWhole = lastEvent.EventType == PlayEventType.IN_RACK_ADJUSTMENT ? (int?)lastEvent.ScoreChangeParam.ForPlayer2 : null;
                    var lastEventDescription = lastEvent.EventType == PlayEventType.IN_RACK_ADJUSTMENT ? lastEvent.Explanation : null;
                    var rackElementCount = AllMatchElements.Count(e => e is Rack);
                    // In this format, the rack element count is argument 9 and the count plus one
                    // is argument 10. Argument 0 is the event number and arguments 1 to 8 are
                    // player, names, deltas, explanation, intent and time span.
                    var rackIndex = rackElementCount + 1;
                    LastEventDescription =
                     String.Format(EventTypesData.Instance.PlayEventTypeToDescFormatStringDict[lastEvent.EventType],
                             totalEvents, GetPlayerName(lastEvent.Player), PlayerVm_1.Name, PlayerVm_2.Name,
                             lastEventP1DeltaScoreOverWhole, lastEventP2DeltaScoreOverWhole, lastEventDescription,
                             lastEvent.Intent, lastEvent.EventTimeSpan, rackElementCount, rackIndex);
                }
                else
                {
                    var rackElementCount = AllMatchElements.Count(e => e is Rack);
                    // A rack with no events yet uses the meta RACK format with the rack count
                    // minus one. Arguments 1 to 6 are null because there is no event to describe.
                    var rackIndex = rackElementCount - 1;
                    // Here rackIndex is passed before rackElementCount, the reverse of the other meta
                    // call below.
                    LastEventDescription = String.Format(EventTypesData.Instance.MetaPlayTypeToDescFormatStringDict[MetaPlayEventType.RACK], totalEvents, null, null, null, null, null, null, rackIndex, rackElementCount);
                }
            }
            else
            {
                if (HasElements)
                {
                    // The last element is described with the meta format chosen by its
                    // GetMetaPlayEventType(). Deltas and explanation are filled only for an
                    // Adjustment.
                    var lastElement = LastMatchElement;
                    var lastEventP1DeltaScoreOverWhole = (lastElement is Adjustment) ? (int?)lastElement.GetScoreChange().ForPlayer1 : null;
                    var lastEventP2DeltaScoreOverWhole = (lastElement is Adjustment) ? (int?)lastElement.GetScoreChange().ForPlayer2 : null;
                    var lastEventDescription = (lastElement is Adjustment) ? (lastElement as Adjustment).Explanation : null;
                    // Here the count is argument 7 and the count plus one is argument 8, since
                    // this format has no intent or time span.
                    var rackElementCount = AllMatchElements.Count(e => e is Rack);
                    var rackIndex = rackElementCount + 1;
                    LastEventDescription = String.Format(EventTypesData.Instance.MetaPlayTypeToDescFormatStringDict[lastElement.GetMetaPlayEventType()],
                        totalEvents,
                        GetPlayerName(lastElement.GetAssociatedPlayer()),
                        PlayerVm_1.Name, PlayerVm_2.Name, 
                        lastEventP1DeltaScoreOverWhole, lastEventP2DeltaScoreOverWhole, lastEventDescription,
                        rackElementCount, rackIndex);

                }
                else
                {
                    // With no elements at all, the description is empty text rather than null.
                    LastEventDescription = string.Empty;
                }
            }
            // The next event is read by peeking the redo stack without popping it. A null or empty
            // stack leaves NextEventDescription null.
            if (_redoStack != null && _redoStack.Count > 0)
            {
                // The top of the redo stack is treated as either a RackEvent or a MatchElement.
                // Anything else would fail the cast in the else branch.
                if (_redoStack.Peek() is RackEvent)
                {
                    var upcomingEvent = (RackEvent)_redoStack.Peek() ;
                    var upcomingEventP1DeltaScoreOverWhole = upcomingEvent.EventType == PlayEventType.IN_RACK_ADJUSTMENT ? (int?)upcomingEvent.ScoreChangeParam.ForPlayer1 : null;
                    var upcomingEventP2DeltaScoreOverWhole = upcomingEvent.EventType == PlayEventType.IN_RACK_ADJUSTMENT ? (int?)upcomingEvent.ScoreChangeParam.ForPlayer2 : null;
                    var upcomingEventDescription = upcomingEvent.EventType == PlayEventType.IN_RACK_ADJUSTMENT ? upcomingEvent.Explanation : null;
                    var rackElementCount = AllMatchElements.Count(e => e is Rack);
                    var rackIndex = rackElementCount + 1;
                    // The next event uses the same format and arguments as the last-event text,
                    // but is numbered totalEvents + 1.
                    NextEventDescription =
                         String.Format(EventTypesData.Instance.PlayEventTypeToDescFormatStringDict[upcomingEvent.EventType],
                             totalEvents + 1, GetPlayerName(upcomingEvent.Player), PlayerVm_1.Name, PlayerVm_2.Name,
                             upcomingEventP1DeltaScoreOverWhole, upcomingEventP2DeltaScoreOverWhole, upcomingEventDescription,
                             upcomingEvent.Intent, upcomingEvent.EventTimeSpan, rackElementCount, rackIndex);
                    // The shot timer restarts from the upcoming event's recorded time span, so
                    // redoing it continues from that time.
                    _shotTimer.ResetWithOffset(upcomingEvent.EventTimeSpan);
                }
                else
                {
                    // A whole match element on top of the stack is described with the meta format,
                    // in the same way as the last element above.
                    var upcomingElement = (MatchElement)_redoStack.Peek();
                    var upcomingEventP1DeltaScoreOverWhole = (upcomingElement is Adjustment) ? (int?)upcomingElement.GetScoreChange().ForPlayer1 : null;
                    var upcomingEventP2DeltaScoreOverWhole = (upcomingElement is Adjustment) ? (int?)upcomingElement.GetScoreChange().ForPlayer2 : null;
                    var upcomingEventDescription = (upcomingElement is Adjustment) ? (upcomingElement as Adjustment).Explanation : null;
                    var rackElementCount = AllMatchElements.Count(e => e is Rack);
                    var rackIndex = rackElementCount + 1;

                    NextEventDescription = 
                        String.Format(EventTypesData.Instance.MetaPlayTypeToDescFormatStringDict[upcomingElement.GetMetaPlayEventType()],
                        totalEvents + 1,
                        GetPlayerName(upcomingElement.GetAssociatedPlayer()),
                        PlayerVm_1.Name, PlayerVm_2.Name,
                        upcomingEventP1DeltaScoreOverWhole, upcomingEventP2DeltaScoreOverWhole, upcomingEventDescription,
                        rackElementCount, rackIndex);

                    // For a whole element there is no time span to resume, so the timer restarts
                    // from zero.
                    _shotTimer.Reset();
                }
            }
            else
            {
                NextEventDescription = null;
            }
            #endregion

            #region average shot time
            // Each of the six queries gathers time spans of events in every Rack whose type is in
            // ShotTimeContributingEventTypes, for one player. Defensive adds Safe or TakeFoul
            // intent; offensive adds Make intent. The queries are lazy, so every Count() or
            // Aggregate below enumerates them again.
            var p1ShotTimes = AllMatchElements
                    .Where(e => e is Rack).Cast<Rack>()
                    .SelectMany(r =>
                            r.AllEvents
                            .Where(re => EventTypesData.Instance.ShotTimeContributingEventTypes.Contains(re.EventType) && re.Player == PlayerPositionTag.ONE)
                            .Select(re => re.EventTimeSpan));
            var p2ShotTimes = AllMatchElements
                    .Where(e => e is Rack).Cast<Rack>()
                    .SelectMany(r =>
                            r.AllEvents
                            .Where(re => EventTypesData.Instance.ShotTimeContributingEventTypes.Contains(re.EventType) && re.Player == PlayerPositionTag.TWO)
                            .Select(re => re.EventTimeSpan));
            var p1DefensiveShotTimes = AllMatchElements
                    .Where(e => e is Rack).Cast<Rack>()
                    .SelectMany(r =>
                            r.AllEvents
                            .Where(re => EventTypesData.Instance.ShotTimeContributingEventTypes.Contains(re.EventType) && re.Player == PlayerPositionTag.ONE && (re.Intent == ShotIntent.Safe || re.Intent == ShotIntent.TakeFoul))
                            .Select(re => re.EventTimeSpan));
            var p2DefensiveShotTimes = AllMatchElements
                    .Where(e => e is Rack).Cast<Rack>()
                    .SelectMany(r =>
                            r.AllEvents
                            .Where(re => EventTypesData.Instance.ShotTimeContributingEventTypes.Contains(re.EventType) && re.Player == PlayerPositionTag.TWO && (re.Intent == ShotIntent.Safe || re.Intent == ShotIntent.TakeFoul))
                            .Select(re => re.EventTimeSpan));
            var p1OffensiveShotTimes = AllMatchElements
                    .Where(e => e is Rack).Cast<Rack>()
                    .SelectMany(r =>
                            r.AllEvents
                            .Where(re => EventTypesData.Instance.ShotTimeContributingEventTypes.Contains(re.EventType) && re.Player == PlayerPositionTag.ONE && re.Intent == ShotIntent.Make)
                            .Select(re => re.EventTimeSpan));
            var p2OffensiveShotTimes = AllMatchElements
                    .Where(e => e is Rack).Cast<Rack>()
                    .SelectMany(r =>
                            r.AllEvents
                            .Where(re => EventTypesData.Instance.ShotTimeContributingEventTypes.Contains(re.EventType) && re.Player == PlayerPositionTag.TWO && re.Intent == ShotIntent.Make)
                            .Select(re => re.EventTimeSpan));

            // Aggregate without a seed throws on an empty sequence, so the Count() check falls
            // back to TimeSpan.Zero.
            PlayerVm_1.TotalShotTime = p1ShotTimes.Count() > 0 ? p1ShotTimes.Aggregate((ts1, ts2) => ts1 + ts2) : TimeSpan.Zero;
            PlayerVm_2.TotalShotTime = p2ShotTimes.Count() > 0 ? p2ShotTimes.Aggregate((ts1, ts2) => ts1 + ts2) : TimeSpan.Zero;
            PlayerVm_1.TotalDefensiveShotTime = p1DefensiveShotTimes.Count() > 0 ? p1DefensiveShotTimes.Aggregate((ts1, ts2) => ts1 + ts2) : TimeSpan.Zero;
            PlayerVm_2.TotalDefensiveShotTime = p2DefensiveShotTimes.Count() > 0 ? p2DefensiveShotTimes.Aggregate((ts1, ts2) => ts1 + ts2) : TimeSpan.Zero;
            PlayerVm_1.TotalOffensiveShotTime = p1OffensiveShotTimes.Count() > 0 ? p1OffensiveShotTimes.Aggregate((ts1, ts2) => ts1 + ts2) : TimeSpan.Zero;
            PlayerVm_2.TotalOffensiveShotTime = p2OffensiveShotTimes.Count() > 0 ? p2OffensiveShotTimes.Aggregate((ts1, ts2) => ts1 + ts2) : TimeSpan.Zero;

            // The shot counts must be set before the averages below, which read them back from the
            // player view models.
            PlayerVm_1.ShotCount = p1ShotTimes.Count();
            PlayerVm_2.ShotCount = p2ShotTimes.Count();
            PlayerVm_1.DefensiveShotCount = p1DefensiveShotTimes.Count();
            PlayerVm_2.DefensiveShotCount = p2DefensiveShotTimes.Count();
            PlayerVm_1.OffensiveShotCount = p1OffensiveShotTimes.Count();
            PlayerVm_2.OffensiveShotCount = p2OffensiveShotTimes.Count();

            // Averages divide whole ticks, so the result is truncated. For example, 3 shots
            // totaling 10 seconds (100,000,000 ticks) give 33,333,333 ticks, about 3.333 seconds.
            // A zero count gives TimeSpan.Zero.
            PlayerVm_1.AverageShotTime = PlayerVm_1.ShotCount > 0 ? TimeSpan.FromTicks(PlayerVm_1.TotalShotTime.Ticks / PlayerVm_1.ShotCount) : TimeSpan.Zero;
            PlayerVm_2.AverageShotTime = PlayerVm_2.ShotCount > 0 ? TimeSpan.FromTicks(PlayerVm_2.TotalShotTime.Ticks / PlayerVm_2.ShotCount) : TimeSpan.Zero;
            PlayerVm_1.AverageDefensiveShotTime = PlayerVm_1.DefensiveShotCount > 0 ? TimeSpan.FromTicks(PlayerVm_1.TotalDefensiveShotTime.Ticks / PlayerVm_1.DefensiveShotCount) : TimeSpan.Zero;
            PlayerVm_2.AverageDefensiveShotTime = PlayerVm_2.DefensiveShotCount > 0 ? TimeSpan.FromTicks(PlayerVm_2.TotalDefensiveShotTime.Ticks / PlayerVm_2.DefensiveShotCount) : TimeSpan.Zero;
            PlayerVm_1.AverageOffensiveShotTime = PlayerVm_1.OffensiveShotCount > 0 ? TimeSpan.FromTicks(PlayerVm_1.TotalOffensiveShotTime.Ticks / PlayerVm_1.OffensiveShotCount) : TimeSpan.Zero;
            PlayerVm_2.AverageOffensiveShotTime = PlayerVm_2.OffensiveShotCount > 0 ? TimeSpan.FromTicks(PlayerVm_2.TotalOffensiveShotTime.Ticks / PlayerVm_2.OffensiveShotCount) : TimeSpan.Zero;
            #endregion

            #region offensive play index
            // Item1 is the index value and Item2 is the number of shots it was computed from.
            var offensivePlayIndex1T = CalculateOffensivePlayIndex(PlayerPositionTag.ONE);
            var offensivePlayIndex2T = CalculateOffensivePlayIndex(PlayerPositionTag.TWO);
            PlayerVm_1.OffensivePlayIndex = offensivePlayIndex1T.Item1;
            PlayerVm_2.OffensivePlayIndex = offensivePlayIndex2T.Item1;
            PlayerVm_1.OffensivePlayIndexApplicableShotCount = offensivePlayIndex1T.Item2;
            PlayerVm_2.OffensivePlayIndexApplicableShotCount = offensivePlayIndex2T.Item2;

            #endregion

            #region bpi
            // For both balls per inning and points per inning, Item1 is the rate and Item2 the
            // number of innings used.
            var ballsPerInning1T = CalculateBpi(PlayerPositionTag.ONE);
            var ballsPerInning2T = CalculateBpi(PlayerPositionTag.TWO);
            PlayerVm_1.BallsPerInning = ballsPerInning1T.Item1;
            PlayerVm_2.BallsPerInning = ballsPerInning2T.Item1;
            PlayerVm_1.BpiInnings = ballsPerInning1T.Item2;
            PlayerVm_2.BpiInnings = ballsPerInning2T.Item2;
            var ppi1T = CalculatePpi(PlayerPositionTag.ONE);
            var ppi2T = CalculatePpi(PlayerPositionTag.TWO);
            PlayerVm_1.PointsPerInning = ppi1T.Item1;
            PlayerVm_2.PointsPerInning = ppi2T.Item1;
            PlayerVm_1.PpiInnings = ppi1T.Item2;
            PlayerVm_2.PpiInnings = ppi2T.Item2;
            #endregion

            #region bpasi
            // Per attempted scoring inning, with the same layout: Item1 is the rate and Item2 the
            // number of attempted scoring innings.
            var ballsPerAttemptedScoringInning1T = CalculateBpasi(PlayerPositionTag.ONE);
            var ballsPerAttemptedScoringInning2T = CalculateBpasi(PlayerPositionTag.TWO);
            PlayerVm_1.BallsPerAttemptedScoringInning = ballsPerAttemptedScoringInning1T.Item1;
            PlayerVm_2.BallsPerAttemptedScoringInning = ballsPerAttemptedScoringInning2T.Item1;
            PlayerVm_1.BpasiAttemptedScoringInnings = ballsPerAttemptedScoringInning1T.Item2;
            PlayerVm_2.BpasiAttemptedScoringInnings = ballsPerAttemptedScoringInning2T.Item2;
            var ppasi1T = CalculatePpasi(PlayerPositionTag.ONE);
            var ppasi2T = CalculatePpasi(PlayerPositionTag.TWO);
            PlayerVm_1.PointsPerAttemptedScoringInning = ppasi1T.Item1;
            PlayerVm_2.PointsPerAttemptedScoringInning = ppasi2T.Item1;
            PlayerVm_1.PpasiAttemptedScoringInnings = ppasi1T.Item2;
            PlayerVm_2.PpasiAttemptedScoringInnings = ppasi2T.Item2;
            #endregion

            #region safety success
            // This tuple uses a different order: Item1 is the success percentage, Item2 the
            // success count and Item3 the applicable shot count.
            var safetySuccess1T = CalculateSafetySuccess(PlayerPositionTag.ONE);
            var safetySuccess2T = CalculateSafetySuccess(PlayerPositionTag.TWO);
            PlayerVm_1.SafetySuccessCount = safetySuccess1T.Item2;
            PlayerVm_2.SafetySuccessCount = safetySuccess2T.Item2;
            PlayerVm_1.SafetyApplicableShotCount = safetySuccess1T.Item3;
            PlayerVm_2.SafetyApplicableShotCount = safetySuccess2T.Item3;
            PlayerVm_1.SafetySuccessPct = safetySuccess1T.Item1;
            PlayerVm_2.SafetySuccessPct = safetySuccess2T.Item1;
            #endregion
        }
    }
}
