/*
 * Computes per-player match statistics from the player's rack events and formats run lists for
 * display, as part of the control board view model. Every rate method fetches the player's events
 * through AllRackEventsByPlayer and classifies them with the shared EventTypesData.Instance
 * tables. Each returns a tuple that pairs the rate with a count it rests on; the safety rate
 * returns two counts. The four inning-based rates share one loop: it adds pocketed balls and
 * closes an inning on a qualifying event that is not ball-making. They differ only in what closes
 * an inning and whether fouls deduct points. The static CreateRunsString sorts, filters and pages
 * run lengths, an instance overload feeds it one player's runs, and three small methods bump
 * screenshot counters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using io.veltania.extensions;
using FourteenOneEngine.MatchElements;

namespace FourteenOneEngine
{
    public partial class ControlBoardViewModel : ViewModelBase
    {
        /// <summary>
        /// Looks only at the newest element whose exact type is Conclusion; Value assumes that
        /// conclusion has a player and throws if it has none.
        /// </summary>
        private bool PlayerHasForfeited(PlayerPositionTag pl)
        {
            var c = AllMatchElements.LastOrDefault(me => me.GetType() == typeof(MatchElements.Conclusion)) as
                    MatchElements.Conclusion;
            if (c != null)
            {
                if (c.GetAssociatedPlayer().Value == pl)
                {
                    // Only a FORFEITS conclusion for this exact player yields true; a WINS or any
                    // other meta type, a conclusion for the other player, or no Conclusion at all
                    // yields false.
                    if (c.GetMetaPlayEventType() == MetaPlayEventType.WINS)
                    {
                        return false;
                    }
                    else if (c.GetMetaPlayEventType() == MetaPlayEventType.FORFEITS)
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }

            return false;
        }

        // Offensive Play Index (OPI) strives to evaluate the effectiveness of a player's offense.
        private System.Tuple<double,int> CalculateOffensivePlayIndex(PlayerPositionTag pl)
        {
            // The weights sum to 1. If every make-intent event is ball-making and each is followed
            // by two more ball-making events, the weighted sum equals the divisor and OPI is 1.
            double W1 = 1.0 / 2.0;
            double W2 = 1.0 / 3.0;
            double W3 = 1.0 / 6.0;

            // Iterate through all the balls made by player and the shots that follow them.
            List<RackEvent> eventsByPlayer = AllRackEventsByPlayer(pl);

            // ballsMade keeps every make-intent event, potted or not, and is the divisor below;
            // eventsForBallsMade narrows it to ball-making types and gives the first-term count.
            var ballsMade = eventsByPlayer.Where(re => re.Intent == ShotIntent.Make).ToList();
            var eventsForBallsMade = ballsMade.Where(re => EventTypesData.Instance.BallMakingEventTypes.Contains(re.EventType)).ToList();
            var ballsMadeCount = eventsForBallsMade.Count;

            // For each made ball this takes the player's next event in their own list, or null
            // when the made ball is their last event; the filter after keeps nulls, so a final
            // made ball counts as followed by a make.
            List<RackEvent> eventsForSubsequentShots = eventsForBallsMade.Select(re => eventsByPlayer.IndexOf(re))
                    .Select(i => i >= eventsByPlayer.Count-1 ? null : eventsByPlayer[i+1]).ToList();
            List<RackEvent> subsequentShotMadeEvents = eventsForSubsequentShots.Where(
                re => re == null || EventTypesData.Instance.BallMakingEventTypes.Contains(re.EventType)).ToList();
            var subsequentShotsBallsMade = subsequentShotMadeEvents.Count;

            // Repeats the step from each first-level follow-up; a null from that level maps to -1
            // and becomes null again, so a made ball at the end of the list counts at both levels.
            List<RackEvent> subsequentShotsForSubsequentShotsMade = subsequentShotMadeEvents.Select(re => re == null ? -1 : eventsByPlayer.IndexOf(re))
                .Select(i => i == -1 || i >= eventsByPlayer.Count-1 ? null : eventsByPlayer[i+1]).ToList();
            var eventsForSubsequentShotSubsequentShotMadeEvents =
                subsequentShotsForSubsequentShotsMade.Where(
                    re => re == null || EventTypesData.Instance.BallMakingEventTypes.Contains(re.EventType)).ToList();
            var subsequentShotSubsequentShotsBallsMade = eventsForSubsequentShotSubsequentShotMadeEvents.Count;

            // Calculate OPI for the player
            var opi = Math.Pow((W1 * ballsMadeCount + W2 * subsequentShotsBallsMade + W3 * subsequentShotSubsequentShotsBallsMade)
                               / ballsMade.Count, 2);
            return Tuple.Create(opi, ballsMade.Count);
        }

        // Balls Per Inning – total balls made for the player divide by the number of innings;
        private System.Tuple<double,int> CalculateBpi(PlayerPositionTag pl)
        {
            // Filter out events that count as innings increments
            List<RackEvent> eventsByPlayer = AllRackEventsByPlayer(pl);

            // Keeps make-intent events, ball-making events and run-ending events; any other event
            // cannot affect the ball or inning counts.
            List<RackEvent> inningIncrementalEvents = eventsByPlayer.Where(re => re.Intent == ShotIntent.Make ||
                                                                              EventTypesData.Instance
                                                                                  .BallMakingEventTypes.Contains(re.EventType)
                                                                              || EventTypesData.Instance.RunEndingEventTypes
                                                                                  .Contains(re.EventType)).ToList();

            var firstBall = false;
            var ballsInInning = 0;
            var ballCount = 0;
            var inningCount = 0;
            foreach (var re in inningIncrementalEvents)
            {
                firstBall = true; // First ball is a ball per definitions
                if (EventTypesData.Instance.BallMakingEventTypes.Contains(re.EventType))
                {
                    var ballsPocketed = EventTypesData.Instance.BallsPocketedPerPlayEventType[re.EventType];
                    ballsInInning += ballsPocketed;
                    ballCount += ballsPocketed;
                }
                else
                {
                    // firstBall is set true at the top of every pass, so this test always holds:
                    // every kept event that is not ball-making closes an inning and clears the
                    // open ball count.
                    if (firstBall)
                    {
                        firstBall = false;
                        ballsInInning = 0;
                        inningCount++;
                    }
                }
            }

            // An inning still open with balls in it at the end is counted; with no kept events
            // inningCount stays 0 and the result is NaN.
            if (ballsInInning > 0)
            {
                inningCount++;
            }

            // Example, one ball per ball-making event: pot, pot, a make-intent miss, pot gives 3
            // balls. The miss closes inning 1 and the open final ball adds inning 2, so BPI is
            // 1.5.
            var bpi = (double)ballCount / inningCount;
            return Tuple.Create(bpi, inningCount);
        }

        // Points per Inning – points made for the player divided by the number of innings played;
        private System.Tuple<double,int> CalculatePpi(PlayerPositionTag pl)
        {
            // Filter out events that count as innings increments
            List<RackEvent> eventsByPlayer = AllRackEventsByPlayer(pl);

            List<RackEvent> inningIncrementalEvents = eventsByPlayer.Where(re => re.Intent == ShotIntent.Make ||
                                                                              EventTypesData.Instance
                                                                                  .BallMakingEventTypes.Contains(re.EventType)
                                                                              || EventTypesData.Instance.RunEndingEventTypes
                                                                                  .Contains(re.EventType)).ToList();

            var firstBall = false;
            var ballsInInning = 0;
            var ballCount = 0;
            var inningCount = 0;
            foreach (var re in inningIncrementalEvents)
            {
                firstBall = true; // First ball is a ball per definitions
                if (EventTypesData.Instance.BallMakingEventTypes.Contains(re.EventType))
                {
                    var ballsPocketed =EventTypesData.Instance.BallsPocketedPerPlayEventType[re.EventType];
                    ballsInInning += ballsPocketed;
                    ballCount += ballsPocketed;
                }
                else
                {
                    if (firstBall)
                    {
                        firstBall = false;
                        ballsInInning = 0;
                        inningCount++;
                        // Deductions apply only to a kept FOUL or BREAK_FOUL that closes an inning
                        // here, and ballCount can go negative, e.g. a lone kept BREAK_FOUL gives
                        // −2 points over one inning.
                        if (re.EventType == PlayEventType.FOUL)
                        {
                            ballCount--;
                        }
                        else if (re.EventType == PlayEventType.BREAK_FOUL)
                        {
                            ballCount -= 2;
                        }
                    }
                }
            }

            if (ballsInInning > 0)
            {
                inningCount++;
            }

            // Example: pot, pot, then a kept FOUL gives 2 − 1 = 1 point over one inning, so PPI is
            // 1.0; with no kept events the result is NaN.
            var ppi = (double)ballCount / inningCount;
            return Tuple.Create(ppi, inningCount);
        }

        // Balls per Safety Ball Attempts and Innings; For this indicator apply the same numerator counting rules as BPI.
        private System.Tuple<double,int> CalculateBpasi(PlayerPositionTag pl)
        {
            // Filter out events that count as innings increments
            List<RackEvent> eventsByPlayer = AllRackEventsByPlayer(pl);

            List<RackEvent> inningIncrementalEvents = eventsByPlayer.Where(re => re.Intent == ShotIntent.Make ||
                                                                              EventTypesData.Instance
                                                                                  .BallMakingEventTypes.Contains(re.EventType)
                                                                              || EventTypesData.Instance.RunEndingEventTypes
                                                                                  .Contains(re.EventType)).ToList();

            // attemptOpen replaces firstBall. Only a make-intent event sets it, so a kept event
            // that is not ball-making closes an inning only if a make-intent event came since the
            // last close (this includes the event itself).
            var attemptOpen = false;
            var ballsInInning = 0;
            var ballCount = 0;
            var inningCount = 0;
            foreach (var re in inningIncrementalEvents)
            {
                if (re.Intent == ShotIntent.Make)
                {
                    attemptOpen = true;
                }

                if (EventTypesData.Instance.BallMakingEventTypes.Contains(re.EventType))
                {
                    var ballsPocketed = EventTypesData.Instance.BallsPocketedPerPlayEventType[re.EventType];
                    ballsInInning += ballsPocketed;
                    ballCount += ballsPocketed;
                }
                else
                {
                    // Example: a run-ending event with Safe intent right after a closed inning is
                    // skipped and adds no inning. The same event after a potted make-intent shot
                    // closes that inning.
                    if (attemptOpen)
                    {
                        attemptOpen = false;
                        ballsInInning = 0;
                        inningCount++;
                    }
                }
            }

            if (ballsInInning > 0)
            {
                inningCount++;
            }

            // The second item is the inning count; with no counted innings the rate is NaN.
            var bpasi = (double)ballCount / inningCount;
            return Tuple.Create(bpasi, inningCount);
        }

        /// <summary>
        /// Uses the same inning rule as the previous method, plus the foul deductions of PPI: a
        /// FOUL or BREAK_FOUL that closes an inning removes 1 or 2 points.
        /// </summary>
        private System.Tuple<double,int> CalculatePpasi(PlayerPositionTag pl)
        {
            // Filter out events that count as innings increments
            List<RackEvent> eventsByPlayer = AllRackEventsByPlayer(pl);

            List<RackEvent> inningIncrementalEvents = eventsByPlayer.Where(re => re.Intent == ShotIntent.Make ||
                                                                              EventTypesData.Instance
                                                                                  .BallMakingEventTypes.Contains(re.EventType)
                                                                              || EventTypesData.Instance.RunEndingEventTypes
                                                                                  .Contains(re.EventType)).ToList();

            var attemptOpen = false;
            var ballsInInning = 0;
            var ballCount = 0;
            var inningCount = 0;
            foreach (var re in inningIncrementalEvents)
            {
                if (re.Intent == ShotIntent.Make)
                {
                    attemptOpen = true;
                }

                if (EventTypesData.Instance.BallMakingEventTypes.Contains(re.EventType))
                {
                    var ballsPocketed = EventTypesData.Instance.BallsPocketedPerPlayEventType[re.EventType];
                    ballsInInning += ballsPocketed;
                    ballCount += ballsPocketed;
                }
                else
                {
                    if (attemptOpen)
                    {
                        attemptOpen = false;
                        ballsInInning = 0;
                        inningCount++;
                        if (re.EventType == PlayEventType.FOUL)
                        {
                            ballCount--;
                        }
                        else if (re.EventType == PlayEventType.BREAK_FOUL)
                        {
                            ballCount -= 2;
                        }
                    }
                }
            }

            if (ballsInInning > 0)
            {
                inningCount++;
            }

            var ppasi = (double)ballCount / inningCount;
            return Tuple.Create(ppasi, inningCount);
        }

        private System.Tuple<double,int,int> CalculateSafetySuccess(PlayerPositionTag pl)
        {
            // Any tag other than ONE gets ONE as its opponent.
            var opp = pl == PlayerPositionTag.ONE ?
                PlayerPositionTag.TWO : PlayerPositionTag.ONE;
            var countedAttempts = 0;
            var successes = 0;

            // The combined list is searched for the opponent's reply after each safety; the
            // player's own list supplies their events before it.
            List<RackEvent> eventsByBothPlayers = AllRackEventsByPlayers;
            List<RackEvent> eventsByPlayer = AllRackEventsByPlayer(pl);

            foreach (var safetyEvent in eventsByPlayer.Where(
                         re => re.Intent.GetValueOrDefault() == ShotIntent.Safe).ToList())
            {
                var indexInAllEventsList = eventsByBothPlayers.IndexOf(safetyEvent);
                var indexInRackEventByPlayer = eventsByPlayer.IndexOf(safetyEvent);
                var eventsByPlayerUntilSafety = eventsByPlayer.Where((revt, i) => i < indexInRackEventByPlayer).ToList();
                var playerFoulCount = PlayerFoulRunCount(pl, eventsByPlayerUntilSafety);

                // If the foul count is 2 or more, any safety except LEGAL_NO_BALL counts as an
                // attempt that cannot succeed. Otherwise it counts only if the opponent has any
                // later event, and succeeds when the first such event is not ball-making. A safety
                // matching neither case is left out.
                if (playerFoulCount >= 2
                    && safetyEvent.EventType != PlayEventType.LEGAL_NO_BALL)
                {
                    countedAttempts++;
                }
                else if (eventsByBothPlayers.Any(evt =>
                             eventsByBothPlayers.IndexOf(evt) > indexInAllEventsList && evt.Player.HasValue &&
                             evt.Player.Value == opp))
                {
                    countedAttempts++; // opponent touches ball, successful defense, assuming opponent is required to shoot at least one ball after that
                    // First takes the opponent's earliest event after the safety; the Any test
                    // above ensures one exists.
                    var nextShot = eventsByBothPlayers.First(evt =>
                        eventsByBothPlayers.IndexOf(evt) > indexInAllEventsList && evt.Player.HasValue &&
                        evt.Player.Value == opp);

                    if (nextShot != null)
                    {
                        if (!EventTypesData.Instance.BallMakingEventTypes.Contains(nextShot.EventType))
                        {
                            successes++; // opponent is defensively forced to miss
                        }
                    }
                }
            }

            // %forcedDefensiveShots
            var forcedDefensiveShotsRatio = (double)successes / countedAttempts;

            return Tuple.Create(forcedDefensiveShotsRatio, successes, countedAttempts);
        }

        /// <summary>
        /// Player ONE reads PlayerVm_1 and any other tag reads PlayerVm_2; Runs.Item1 is passed as
        /// the run list and Item2 as the ongoing flag.
        /// </summary>
        private string CreateRunsString(PlayerPositionTag pl)
        {
            if (pl == PlayerPositionTag.ONE)
                return CreateRunsString(PlayerVm_1.Runs.Item1, PlayerVm_1.Runs.Item2, MinRunForInclusionInRunsStat);
            else
                return CreateRunsString(PlayerVm_2.Runs.Item1, PlayerVm_2.Runs.Item2, MinRunForInclusionInRunsStat);
        }

        /// <summary>
        /// Each of these three methods adds one to its own screenshot counter.
        /// </summary>
        public void IncrementScreenshotCount()
        {
            ScreenshotCount++;
        }

        public void IncrementScreenshotIoErrorCount()
        {
            ScreenshotIoErrorCount++;
        }

        public void IncrementScreenshotNotTaken()
        {
            ScreenshotNotTakenCount++;
        }

        /// <summary>
        /// Lists runs at or above minRun, largest first, separated by ", ", and marks the ongoing
        /// run with "+"; unless both page arguments are given, the whole list is one page.
        /// </summary>
        public static string CreateRunsString(List<int> runsInSequence, bool lastRunOngoing, int minRun,
            int? pageNumber = null, int? pageSize = null)
        {
            int lastRun = -1;
            bool isPageOfLastrun = false;
            // lastRun is read from the list before sorting, so it is the most recent run; Last
            // throws on an empty list when a run is ongoing.
            if (lastRunOngoing)
            {
                lastRun = runsInSequence.Last();
            }

            // Sorting a copy leaves the caller's list in its original order.
            var runs = runsInSequence.ToList();
            runs.Sort();
            runs.Reverse();

            var filteredRuns = runs.Where(r => r >= minRun).ToList();
            int pageStart;
            int pageEnd;

            if (pageNumber.HasValue && pageSize.HasValue)
            {
                // A page whose first index is past the end returns null. Example: with 7 runs and
                // page size 3, page 2 starts at index 6, and page 3 would start at 9, so it
                // returns null.
                if (((pageNumber.Value) * pageSize.Value) >= filteredRuns.Count)
                    return null;

                pageStart = pageNumber.Value * pageSize.Value;
                // pageEnd is a count, not an end index, because GetRange takes (start, count):
                // page 2 above gets min(3, 7 − 6) = 1 run.
                pageEnd = Math.Min(pageSize.Value, filteredRuns.Count - (pageNumber.Value * pageSize.Value));

                // isPageOfLastrun holds when the index IndexOfFirst returns for the ongoing run's
                // value falls inside this page's range, so "+" appears on that page only.
                var indexOfLastRun = filteredRuns.IndexOfFirst(r => r == lastRun);
                isPageOfLastrun = indexOfLastRun >= pageNumber.Value * pageSize.Value &&
                                  indexOfLastRun < ((pageNumber.Value + 1) * pageSize.Value);
            }
            else
            {
                pageStart = 0;
                pageEnd = filteredRuns.Count;
                isPageOfLastrun = true;
            }

            string runString = null;
            if (lastRunOngoing)
            {
                var relevantRuns = filteredRuns.GetRange(pageStart, pageEnd);
                // FindIndex marks the first equal value, so with ties the higher-placed copy gets
                // "+". An ongoing run below minRun is absent, which gives -1 and no mark. Example:
                // runs 3, 12, 5 with 5 ongoing and minRun 0 give "12, 5+, 3".
                int firstIndexOfOngoing = relevantRuns.FindIndex(r => r == lastRun);

                runString = string.Join(", ",
                    relevantRuns.Select((r, i) =>
                        i == firstIndexOfOngoing & isPageOfLastrun ? (r + "+") : (r + "")));
            }
            else
            {
                runString = string.Join(", ", filteredRuns.GetRange(pageStart, pageEnd));
            }

            return runString;
        }
    }
}
