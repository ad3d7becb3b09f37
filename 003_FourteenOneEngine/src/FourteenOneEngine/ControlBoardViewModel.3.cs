using System;
using System.Windows;
using System.Windows.Input;
using System.Collections.Generic;
using System.Linq;
using ca.veltania.extensions;
using ca.veltania.wpf;
using ca.veltania.wpf.data;
using ca.veltania.wpf.mvvm;
using Microsoft.Win32;
using System.Text;
using System.Reflection;
using FourteenOneEngine.Observability;
using FourteenOneEngine.Scoreboards;
using FourteenOneEngine.Notifications;
using FourteenOneEngine.Serialization;
using FourteenOneEngine.Api;
using System.Windows.Controls;
using FourteenOneEngine.Exports;
using FourteenOneEngine.Lans;
using System.Runtime.CompilerServices;
using System.Threading;
using FourteenOneEngine.Api.Dto;
using FourteenOneEngine.Api.Settings;
using FourteenOneEngine.Resources;
using FourteenOneEngine.Views;

namespace FourteenOneEngine
{
    public partial class ControlBoardViewModel : ViewModelBase
    {
        #region Undo/Redo


        /// <summary>
        /// Redo is offered only while the redo stack exists and holds at least one entry.
        /// </summary>
        private bool RedoEventCmdCanExecute(object parameter) => _redoStack != null && _redoStack.Count > 0;


        private void RedoEventCmdExecute()
        {
            Redo();

            // Screenshots are skipped when stepping through history, and peers get the state only
            // after it has been processed.
            ProcessAfterAction(suppressScreenshotCapture: true);
            SendMatchState();
        }


        /// <summary>
        /// Ten undos are offered only when at least ten elements exist, so the loop below never
        /// runs past an empty history.
        /// </summary>
        public bool Undo10EventCmdCanExecute(object parameter) => TotalElementsCount >= 10;


        private void Undo10EventCmdExecute()
        {
            // Processing and broadcasting run once after the whole batch, not after each single
            // undo.
            for (int i = 0; i < 10; i++)
            {
                Undo();
            }

            ProcessAfterAction(suppressScreenshotCapture: true);
            SendMatchState();
        }


        /// <summary>
        /// Ten redos need at least ten entries on the redo stack, so every pass of the loop has one
        /// to take.
        /// </summary>
        private bool Redo10EventCmdCanExecute(object parameter) => _redoStack != null && _redoStack.Count >= 10;


        private void Redo10EventCmdExecute()
        {
            for (int i = 0; i < 10; i++)
            {
                Redo();
            }

            ProcessAfterAction(suppressScreenshotCapture: true);
            SendMatchState();
        }


        public bool UndoAllEventCmdCanExecute(object parameter) => HasElements;


        private void UndoAllEventCmdExecute()
        {
            // Undoes until no elements remain. Post-processing and the broadcast happen once, at
            // the end.
            while (HasElements)
            {
                Undo();
            }

            ProcessAfterAction(suppressScreenshotCapture: true);
            SendMatchState();
        }


        private bool RedoAllEventCmdCanExecute(object parameter) => _redoStack != null && _redoStack.Count > 0;


        private void RedoAllEventCmdExecute()
        {
            // The null check is repeated here because the loop condition is evaluated again after
            // every redo.
            while (_redoStack != null && _redoStack.Count > 0)
            {
                Redo();
            }

            ProcessAfterAction(suppressScreenshotCapture: true);
            SendMatchState();
        }


        #endregion



        #region Mode switch commands


        private void SwitchToFullInputModeCmdExecute() => InputMode = MatchControlsMode.Full;


        private void SwitchToByInningsInputModeCmdExecute() => InputMode = MatchControlsMode.ByInnings;


        private void SwitchToRackByRackInputModeCmdExecute() => InputMode = MatchControlsMode.RackByRack;

        #endregion

        private void SaveMatchCmdExecute()
        {
            // Hour, minute and second are separated by literal h, m and s (e.g. 14h05m09s) because
            // ':' cannot appear in a file name. The player names are then made filename-safe and
            // stripped of spaces.
            string proposedFileName = $"{PlayerVm_1.Name}_{PlayerVm_2.Name}_{DateTime.Now:yyyy-MM-dd_HH\\hmm\\mss\\s}".ToValidFilename().RemoveSpaces();
            SaveFileDialog dlg = new SaveFileDialog
            {
                AddExtension = true,
                InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + @"\FourteenOneEngine",
                DefaultExt = ".dat",
                FileName = proposedFileName,
                Filter = "Match state files (*.dat)|*.dat|All files (*.*)|*.*",
            };

            if (dlg.ShowDialog() == true)
            {
                SaveMatch(dlg.FileName);
            }
        }


        /// <summary>
        /// Loading is disabled while a remote match is being observed.
        /// </summary>
        private bool LoadMatchCmdCanExecute(object param) => ObservedMatch == null;


        private void LoadMatchCmdExecute()
        {
            MessageBoxResult result = MessageBoxResult.OK;

            // The warning appears only when at least one rack is complete and there is unsaved
            // data. Otherwise the dialog opens without asking.
            if (CompletedRacks > 0 && HasUnsavedMatchData)
            {
                result = MessageBox.Show("The current match contains unsaved data. If you load another match now, this data will be lost. Are you sure you want to proceed?",
                    "Unsaved data", MessageBoxButton.OKCancel, MessageBoxImage.Exclamation, MessageBoxResult.Cancel);
            }

            if (result == MessageBoxResult.OK)
            {
                OpenFileDialog dlg = new OpenFileDialog
                {
                    AddExtension = true,
                    InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + @"\FourteenOneEngine",
                    DefaultExt = ".dat",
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
            sb.AppendLine($"Fourteen-One Engine version {Assembly.GetExecutingAssembly().GetName().Version.ToString()}");
            sb.AppendLine();
            // An empty nickname or handicap interpolates as nothing, so the line keeps its
            // separating spaces.
            sb.AppendLine($"Player {PlayerPositionTag.ONE}: {PlayerVm_1.Name} {(string.IsNullOrWhiteSpace(PlayerVm_1.Nickname) ? null : $"'{PlayerVm_1.Nickname}'")} {(string.IsNullOrWhiteSpace(PlayerVm_1.RankingHandicap) ? null : $"[{PlayerVm_1.RankingHandicap}]")}");
            sb.AppendLine($"Player {PlayerPositionTag.TWO}: {PlayerVm_2.Name} {(string.IsNullOrWhiteSpace(PlayerVm_2.Nickname) ? null : $"'{PlayerVm_2.Nickname}'")} {(string.IsNullOrWhiteSpace(PlayerVm_2.RankingHandicap) ? null : $"[{PlayerVm_2.RankingHandicap}]")}");
            // GoingTo values are compared as they are. Equal targets give an even match; anything
            // else is listed as handicapped with both targets.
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

            sb.AppendLine($"{"Start time",-28}{ActualMatchStartTime}");
            sb.AppendLine($"{"End time",-28}{ActualMatchEndTime}");
            // The hh specifier shows only the hours part of a TimeSpan, so any whole days in the
            // duration are not shown.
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
            // Line index 0 of each player's run list goes on the labelled row. The loop below
            // prints the following lines.
            sb.AppendLine($"{"Runs (10 balls min)",-28}{CreateRunsString(PlayerVm_1.Runs.Item1, PlayerVm_1.Runs.Item2, 10, 0, 6),-28}{CreateRunsString(PlayerVm_2.Runs.Item1, PlayerVm_2.Runs.Item2, 10, 0, 6),-28}");

            int i = 1;
            var p1Runs = CreateRunsString(PlayerVm_1.Runs.Item1, PlayerVm_1.Runs.Item2, 10, i, 6);
            var p2Runs = CreateRunsString(PlayerVm_2.Runs.Item1, PlayerVm_2.Runs.Item2, 10, i, 6);

            // Continues while either player still has a run line. A player who has run out gets a
            // blank column.
            while (p1Runs != null || p2Runs != null)
            {
                sb.AppendLine($"{"",-28}{p1Runs,-28}{p2Runs,-28}");
                i++;
                p1Runs = CreateRunsString(PlayerVm_1.Runs.Item1, PlayerVm_1.Runs.Item2, 10, i, 6);
                p2Runs = CreateRunsString(PlayerVm_2.Runs.Item1, PlayerVm_2.Runs.Item2, 10, i, 6);
            }

            sb.AppendLine();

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
            
            int index = 0;
            int score1 = 0;
            int score2 = 0;
            int p1FoulsStreak = 0;
            int p2FoulsStreak = 0;

            // Running scores and foul streaks are rebuilt from the events themselves, so each line
            // shows the totals as of that event.
            if (_matchElements != null)
            {
                foreach (MatchElement me in AllMatchElements)
                {
                    // An adjustment element changes the scores before its own line is printed.
                    if (me is FourteenOneEngine.MatchElements.Adjustment)
                    {
                        score1 += me.GetScoreChange().ForPlayer1;
                        score2 += me.GetScoreChange().ForPlayer2;
                    }

                    // One counter numbers both elements and the events inside racks, so numbering
                    // runs on without a break across racks.
                    sb.AppendLine($"#{++index:d3}: {me.ToString()}");

                    if (me is FourteenOneEngine.MatchElements.Rack)
                    {
                        foreach (RackEvent rackEvent in ((FourteenOneEngine.MatchElements.Rack)me).AllEvents)
                        {
                            // In-rack adjustments carry explicit per-player changes and leave both
                            // foul streaks untouched.
                            if (rackEvent.EventType == PlayEventType.IN_RACK_ADJUSTMENT)
                            {
                                score1 += rackEvent.ScoreChangeParam.ForPlayer1;
                                score2 += rackEvent.ScoreChangeParam.ForPlayer2;
                            }
                            else
                            {
                                if (rackEvent.Player == PlayerPositionTag.ONE)
                                {
                                    // All other events score points from the per-type table,
                                    // credited only to the player who made the event.
                                    score1 += EventTypesData.Instance.PointsPerPlayEventType[rackEvent.EventType];
                                }
                                else
                                {
                                    score2 += EventTypesData.Instance.PointsPerPlayEventType[rackEvent.EventType];
                                }

                                // A foul raises that player's streak. A run-ending event from the
                                // set resets it. Every other event leaves the streak as it is.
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

                            // The format keeps each score three characters wide: 7 prints as 007,
                            // 0 as 000 and -5 as -05. An explanation line is added only for
                            // in-rack adjustments whose explanation is not blank.
                            sb.AppendLine($"#{++index:d3}: {rackEvent.ToString()}  {$"{score1:000;-00;000}|{score2:000;-00;000}",3}  {p1FoulsStreak,1}|{p2FoulsStreak,1}{(rackEvent.EventType == PlayEventType.IN_RACK_ADJUSTMENT && !string.IsNullOrWhiteSpace(rackEvent.Explanation) ? Environment.NewLine + $"  Explanation: '{rackEvent.Explanation}'" : null)}");
                            
                        }
                    }
                }
            }

            sb.AppendLine($"================================================================================");
            sb.AppendLine($"================================================================================");

            Clipboard.SetText(sb.ToString());
            MessageBox.Show("Current game data copied to clipboard.", "Fourteen-One Engine", MessageBoxButton.OK, MessageBoxImage.Information);
        }


        private void ExportWikiFormatSummaryToClipboardCmdExecute()
        {
            // These country codes are swapped for the flag names the wiki expects. Every other
            // code is used as it is.
            Dictionary<string, string> customCountryCodeToWikiFlagNameDict = new Dictionary<string, string>
            {
                { "ULS", "Ulster" },
                { "SPS", "GBR" }
            };

            FourteenOneEngine.Converters.RunListToRunStringConverter runListToRunStringConverter = new FourteenOneEngine.Converters.RunListToRunStringConverter();

            // The template's placeholders are positional. Each player adds 20 values, so the first
            // player listed fills {0}-{19} and the second fills {20}-{39}. Any change to the list
            // below must be matched in the template.
            string wikiTemplate = ExportTemplates.Instance.ExportTemplateContents[WIKI_TEMPLATE_RESOURCE_NAME];
            List<object> paramsForTemplate = new List<object>();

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

            // The higher score is listed first. On a tie, player 1 comes first.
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

            Clipboard.SetText(string.Format(wikiTemplate, paramsForTemplate.ToArray()));
            MessageBox.Show("Current game summary in wikipedia format copied to clipboard.", "Fourteen-One Engine", MessageBoxButton.OK, MessageBoxImage.Information);
        }


        private void SaveStateCmdExecute() => SaveState();


        private void PauseTimerByUserCmdExecute()
        {
            // The live event is flagged as stopping time, so peers can halt their clocks as well.
            _shotTimer.Stop();
            TimerPausedByUser = true;

            SendMatchState(new LiveEventParameters
            {
                IsTimeStoppingLiveEvent = true
            });
        }


        private void UnpauseTimerByUserCmdExecute()
        {
            // Mirrors the pause: the timer restarts and peers receive a time-resuming live event.
            _shotTimer.Start();
            TimerPausedByUser = false;

            SendMatchState(new LiveEventParameters
            {
                IsTimeResumingLiveEvent = true
            });
        }


        private void PlayerDataChangedCmdExecute()
        {
            // Any edit to player data marks the match as unsaved, which the load prompt checks.
            HasUnsavedMatchData = true;

            TakeScreenshotForTypesIfTurnedOn(ScoreboardType.LiveScoring, ScoreboardType.RackByRackScoring, ScoreboardType.FullScreen, ScoreboardType.Stats, ScoreboardType.Presentation);

            if (DoBroadcastMatchState)
            {
                AddLocalAreNetworkLoggingLine($"Player data changed. Sending update to {_localNetworkMessaging.InterestsCount} interested peers.");
                SendMatchState();
            }
        }


        private void GoingToValueChangedCmdExecute(Tuple<PlayerViewModel, int> param)
        {
            var (player, goingTo) = param;
            player.GoingTo = goingTo;
            // State is recalculated before screenshots and the broadcast, so both reflect the new
            // target.
            RecalculateState();

            TakeScreenshotForTypesIfTurnedOn(ScoreboardType.LiveScoring, ScoreboardType.RackByRackScoring, ScoreboardType.FullScreen, ScoreboardType.Stats, ScoreboardType.Presentation);

            if (DoBroadcastMatchState)
            {
                AddLocalAreNetworkLoggingLine($"The value of 'Going to' changed for player {player.PlayerPositionLabel} to {goingTo}. Sending update match state to {_localNetworkMessaging.InterestsCount} interested peers.");
                SendMatchState();
            }
        }

        /// <summary>
        /// Only these three scoreboard types are refreshed when optional features change.
        /// </summary>
        private void OptionalScoreboardsFeaturesChangedCmdExecute() => TakeScreenshotForTypesIfTurnedOn(ScoreboardType.LiveScoring, ScoreboardType.FullScreen, ScoreboardType.Stats);

        #region Rack by rack stuff

        private void BallsCountInputCmdExecute(int p1BallScore)
        {
            PlayerVm_1.RackByRackInputRackScore += p1BallScore;
            // A rack holds 14 balls shared between the players, so player 2 gets the remainder.
            // Entering 9 for player 1 adds 9 and 5.
            PlayerVm_2.RackByRackInputRackScore += 14 - p1BallScore;

            // The temporary scores preview the committed score: current score plus the pending
            // rack input.
            PlayerVm_1.RackByRackTempScore = PlayerVm_1.CurrentScore + PlayerVm_1.RackByRackInputRackScore;
            PlayerVm_2.RackByRackTempScore = PlayerVm_2.CurrentScore + PlayerVm_2.RackByRackInputRackScore;
        }


        private void BallsCountEraseInputCmdExecute(int p1BallScoreToErase)
        {
            // This reverses an earlier input exactly only when it is given the same player-1 value
            // that was entered.
            PlayerVm_1.RackByRackInputRackScore -= p1BallScoreToErase;
            PlayerVm_2.RackByRackInputRackScore -= 14 - p1BallScoreToErase;

            PlayerVm_1.RackByRackTempScore = PlayerVm_1.CurrentScore + PlayerVm_1.RackByRackInputRackScore;
            PlayerVm_2.RackByRackTempScore = PlayerVm_2.CurrentScore + PlayerVm_2.RackByRackInputRackScore;
        }


        private void P1FoulInputCmdExecute(int p1Foul)
        {
            // A foul entry changes only the fouling player's pending score. The other player's
            // share stays as it was.
            PlayerVm_1.RackByRackInputRackScore += p1Foul;
            PlayerVm_1.RackByRackTempScore = PlayerVm_1.CurrentScore + PlayerVm_1.RackByRackInputRackScore;
        }


        private void P2FoulInputCmdExecute(int p2Foul)
        {
            PlayerVm_2.RackByRackInputRackScore += p2Foul;
            PlayerVm_2.RackByRackTempScore = PlayerVm_2.CurrentScore + PlayerVm_2.RackByRackInputRackScore;
        }


        /// <summary>
        /// Both players must still be below their targets. After the rack, one player may reach the
        /// target exactly, but neither may pass it and both may not reach it together. Going to 100
        /// from 90 and 95: adding 10 and 4 gives 100 and 99, which is allowed; adding 10 and 5
        /// gives 100 and 100, which is not.
        /// </summary>
        private bool CommitRackInputCmdCanExecute(object obj)
        {
            int p1CandidateScore = PlayerVm_1.CurrentScore + PlayerVm_1.RackByRackInputRackScore;
            int p2CandidateScore = PlayerVm_2.CurrentScore + PlayerVm_2.RackByRackInputRackScore;

            // A null target counts as 0 here, which blocks the commit for any score of zero or
            // more.
            int p1GoingTo = PlayerVm_1.GoingTo.GetValueOrDefault();
            int p2GoingTo = PlayerVm_2.GoingTo.GetValueOrDefault();

            return PlayerVm_1.CurrentScore < p1GoingTo && PlayerVm_2.CurrentScore < p2GoingTo &&
                ((p1CandidateScore < p1GoingTo && p2CandidateScore <= p2GoingTo) || (p1CandidateScore <= p1GoingTo && p2CandidateScore < p2GoingTo));
        }


        private void CommitRackInputCmdExecute()
        {
            // The whole pending rack is recorded as a single end-of-rack adjustment.
            FourteenOneEngine.MatchElements.Adjustment adjustment = new FourteenOneEngine.MatchElements.Adjustment(PlayerVm_1.RackByRackInputRackScore, PlayerVm_2.RackByRackInputRackScore, $"Rack by rack mode. Rack #{CurrentRackByRackNumber}", endOfRackAdjustment: true);
            _matchElements.Push(adjustment);

            // Processing must come before the reset below so that CurrentScore already includes
            // the adjustment when the temporary scores are reset to it.
            ProcessAfterAction(suppressScreenshotCapture: false);
            SendMatchState();

            // The call is skipped when nothing is subscribed.
            UnselectAllBallsScoreButtonRequested?.Invoke();

            PlayerVm_1.RackByRackInputRackScore = PlayerVm_2.RackByRackInputRackScore = 0;
            PlayerVm_1.RackByRackTempScore = PlayerVm_1.CurrentScore;
            PlayerVm_2.RackByRackTempScore = PlayerVm_2.CurrentScore;

            // Reaching a target ends the match, so the match is auto-saved if that option is on
            // and the state is saved in every case.
            if (PlayerVm_1.CurrentScore == PlayerVm_1.GoingTo.Value || PlayerVm_2.CurrentScore == PlayerVm_2.GoingTo.Value)
            {
                if (AutoSaveMatchAtConclusion)
                {
                    AutoSaveMatch();
                }

                SaveState();
            }
        }


        private void ResetRackInputCmdExecute()
        {
            // Discards the pending rack input without recording anything.
            UnselectAllBallsScoreButtonRequested?.Invoke();

            PlayerVm_1.RackByRackInputRackScore = PlayerVm_2.RackByRackInputRackScore = 0;
            PlayerVm_1.RackByRackTempScore = PlayerVm_1.CurrentScore;
            PlayerVm_2.RackByRackTempScore = PlayerVm_2.CurrentScore;
        }


        private void AddScoreboardCmdExecute()
        {
            ScoreboardViewModel newScoreboardVm = new ScoreboardViewModel(this);
            // The removal handler is attached before the scoreboard is listed, so it can ask to be
            // removed from the start.
            newScoreboardVm.RemovalRequested += ScoreboardDescriptorViewModel_RemovalRequested;
            ScoreboardVms.Add(newScoreboardVm);
        }


        /// <summary>
        /// The match already being observed cannot be selected again.
        /// </summary>
        private bool ObserveRemoteMatchCmdCanExecute(object param) => DoListenToRemoteMatches && SelectedRemoteMatch != null && SelectedRemoteMatch != ObservedMatch;

        #endregion
    }
}
