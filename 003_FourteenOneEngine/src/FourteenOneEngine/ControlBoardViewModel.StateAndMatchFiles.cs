/*
 * Saves and restores two kinds of data through _persManager. App state covers window positions,
 * player details, every display option, the match element and redo stacks, and the open
 * scoreboards, and it is stored in the persistence manager's app-state file. A match file holds
 * only the player details, texts and element history, and is saved or loaded by path. Both stacks
 * are written with Reverse().ToList(), which puts the oldest element first, and are rebuilt with
 * the Stack constructor, which pushes the items in list order, so the newest element ends up on
 * top again. Each restore finishes by recalculating through ProcessAfterAction with the redo stack
 * kept, then clears HasUnsavedMatchData.
 */
using FourteenOneEngine.MatchElements;
using FourteenOneEngine.Resources;
using FourteenOneEngine.Serialization;
using ca.veltania.extensions;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace FourteenOneEngine
{
    public partial class ControlBoardViewModel : ViewModelBase
    {
        /// <summary>
        /// Builds a complete AppState snapshot from the current view-model values, hands it to the
        /// persistence manager, and records when that happened in LastStateSaveTime.
        /// </summary>
        private void SaveState()
        {
            AppState st = new AppState();

            // The control board window's position is saved so that RestoreState can put the window
            // back where it was.
            st.ControlBoardTop = _view.Top;
            st.ControlBoardLeft = _view.Left;
            st.Match_Unique_Id = MatchUniqueId.ToString();
            st.P1_Name = PlayerVm_1.Name;
            // A player with no country selected is stored as null. On restore the country is found
            // again by this Name, and a missing match leaves the selection null.
            st.P1_Country = PlayerVm_1.SelectedCountry?.Name;
            st.P1_Nick = PlayerVm_1.Nickname;
            st.P1_RankHcp = PlayerVm_1.RankingHandicap;
            st.P1_GoingTo = PlayerVm_1.GoingTo;
            st.P2_Name = PlayerVm_2.Name;
            st.P2_Country = PlayerVm_2.SelectedCountry?.Name;
            st.P2_Nick = PlayerVm_2.Nickname;
            st.P2_RankHcp = PlayerVm_2.RankingHandicap;
            st.P2_GoingTo = PlayerVm_2.GoingTo;
            st.PresentedMatchStartTime = PresentedMatchStartTime;
            st.PresentedMatchDate = PresentedMatchDate;
            st.EventText = EventText;
            st.AdditionalText = AdditionalText;
            st.InputMode = InputMode;
            st.AutoSaveMatchAtConclusion = AutoSaveMatchAtConclusion;
            st.AutoStartTimerOnPlayerChange = AutoStartTimerOnPlayerChange;
            st.ScoreboardsScreenshotsEnabled = ScoreboardsScreenshotsEnabled;
            st.ShowCountdownToMatchStart = ShowCountdownToMatchStart;
            st.ShowAdditionalText = ShowAdditionalText;
            st.ShowCountryFlagOnPresentationBoards = ShowCountryFlagOnPresentationBoards;
            // Only Item2 of the logo tuple is stored; RestoreState matches on Item2 to find the
            // entry again.
            st.SelectedPresentationLogoValue = SelectedPresentationLogo.Item2;
            st.ShowCountryFlags = ShowCountryFlags;
            st.ShowNickname = ShowNickname;
            st.ShowRankingHandicap = ShowRankingHandicap;
            st.ShowShotTimer = ShowShotTimer;
            st.ShowShotTimerConditional = ShowShotTimerConditional;
            st.ShowShotTimerThreshold = ShowShotTimerThreshold;
            st.ShowShotTimeAverage = ShowShotTimeAverage;
            st.ShowShotTimeAverageBetweenRack = ShowShotTimeAverageBetweenRack;
            st.ShowMatchDuration = ShowMatchDuration;
            st.ShowMatchDurationBetweenRack = ShowMatchDurationBetweenRack;
            st.EnablePointerCanvas = EnablePointerCanvas;
            // The colour is stored as four bytes in A, R, G, B order. RestoreState reads indices 0
            // to 3 back in the same order for Color.FromArgb.
            st.PointerColor = new[] { PointerColor.A, PointerColor.R, PointerColor.G, PointerColor.B };
            st.ShowPlayingFor = ShowPlayingFor;
            st.ShowPlayingForConditional = ShowPlayingForConditional;
            st.ShowPlayingForThreshold = ShowPlayingForThreshold;
            st.ShowStatsDependentOnShotTime = ShowStatsDependentOnShotTime;
            st.ShowStatsDependentOnShotIntent = ShowStatsDependentOnShotIntent;
            st.ShowMatchDurationOnStatsBoards = ShowMatchDurationOnStatsBoards;
            st.MinRunForInclusionInRunsStat = MinRunForInclusionInRunsStat;
            st.SelectedStatsLogoValue = SelectedStatsLogo.Item2;
            st.ShowCountryFlagsOnFullScreenBoards = ShowCountryFlagsOnFullScreenBoards;
            st.ShowShotTimerOnFullScreenBoards = ShowShotTimerOnFullScreenBoards;
            st.ShowMatchDurationOnFullScreenBoards = ShowMatchDurationOnFullScreenBoards;
            st.ShowShotTimeAverageOnFullScreenBoards = ShowShotTimeAverageOnFullScreenBoards;
            st.ShowStatsDependentOnShotIntentOnFullScreenBoards = ShowStatsDependentOnShotIntentOnFullScreenBoards;
            // Stack enumeration starts at the top, so Reverse gives the oldest-first order. For
            // example, with A pushed and then B, enumeration gives B, A, and the saved list is A,
            // B.
            st.Elements = (_matchElements == null) ? null : _matchElements.Reverse().ToList();
            st.RedoableElements = (_redoStack == null) ? null : _redoStack.Reverse().ToList();
            // Only scoreboards that have an open window are saved. Width and height are stored
            // only when the descriptor asks to preserve them, and are null otherwise.
            st.Scoreboards = ScoreboardVms
                .Where(sbvm => sbvm.ScoreboardWindow != null)
                .Select(sbvm =>
                {
                    var sbs = new ScoreboardState()
                    {
                        Identifier = sbvm.SelectedDescriptor.Id,
                        Top = sbvm.ScoreboardWindow.Top,
                        Left = sbvm.ScoreboardWindow.Left,
                        ThemeName = sbvm.SelectedThemeName,
                        Opacity = sbvm.SelectedOpacity,
                        ScreenshotFilePath = sbvm.ScreenshotFilePath,
                        DoSaveScreenshot = sbvm.ScreenshotEnabled,
                        Width = sbvm.SelectedDescriptor.PreserveWidth ? sbvm.ScoreboardWindow.Width : (double?)null,
                        Height = sbvm.SelectedDescriptor.PreserveHeight ? sbvm.ScoreboardWindow.Height : (double?)null
                    };
                    // Reads SelectedDescriptor without a null check, so every board with an open
                    // window is expected to have a descriptor selected.
                    return sbs;
                })
                .ToList();

            _persManager.PersistAppState(st);
            LastStateSaveTime = DateTime.Now;
        }
        private void RestoreState()
        {
            // On any of the failure results handled below, the method returns before anything is
            // assigned, so the current values stay as they are.
            var loadResult = _persManager.LoadAppState(out AppState loadedState);
            switch (loadResult)
            {
                // A missing state file or folder is treated as having no earlier session and ends
                // the restore without a message.
                case LoadingResult.NoHistory:
                case LoadingResult.DirectoryNotFound:
                    return;
                // Permission and deserialization failures show an error box naming the app-state
                // file, then stop the restore.
                case LoadingResult.NoPermission:
                    MessageBox.Show($"Expected to have permission to open file '{_persManager.GetAppStateFilePath()}'.", 
                        "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                case LoadingResult.ErrorDeserializing:
                    MessageBox.Show($"Error deserializing previous state file '{_persManager.GetAppStateFilePath()}'.",
                        "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
            }

            _view.Top = loadedState.ControlBoardTop;
            _view.Left = loadedState.ControlBoardLeft;
            // A missing or empty ID gets a fresh Guid. A non-empty value that is not a valid Guid
            // makes Guid.Parse throw.
            MatchUniqueId = string.IsNullOrEmpty(loadedState.Match_Unique_Id) ? Guid.NewGuid() : Guid.Parse(loadedState.Match_Unique_Id);
            PlayerVm_1.Name = loadedState.P1_Name;
            // The country is looked up by display Name here, while match files look it up by Code.
            PlayerVm_1.SelectedCountry = CountryFlagsCollection.FirstOrDefault(c => c.Name == loadedState.P1_Country);
            PlayerVm_1.Nickname = loadedState.P1_Nick;
            PlayerVm_1.RankingHandicap = loadedState.P1_RankHcp;
            PlayerVm_1.GoingTo = loadedState.P1_GoingTo;
            PlayerVm_2.Name = loadedState.P2_Name;
            PlayerVm_2.SelectedCountry = CountryFlagsCollection.FirstOrDefault(c => c.Name == loadedState.P2_Country);
            PlayerVm_2.Nickname = loadedState.P2_Nick;
            PlayerVm_2.RankingHandicap = loadedState.P2_RankHcp;
            PlayerVm_2.GoingTo = loadedState.P2_GoingTo;
            PresentedMatchStartTime = loadedState.PresentedMatchStartTime;
            PresentedMatchDate = loadedState.PresentedMatchDate;
            EventText = loadedState.EventText;
            AdditionalText = loadedState.AdditionalText;
            InputMode = loadedState.InputMode;
            AutoSaveMatchAtConclusion = loadedState.AutoSaveMatchAtConclusion;
            AutoStartTimerOnPlayerChange = loadedState.AutoStartTimerOnPlayerChange;
            ScoreboardsScreenshotsEnabled = loadedState.ScoreboardsScreenshotsEnabled;
            ShowCountdownToMatchStart = loadedState.ShowCountdownToMatchStart;
            ShowAdditionalText = loadedState.ShowAdditionalText;
            ShowCountryFlagOnPresentationBoards = loadedState.ShowCountryFlagOnPresentationBoards;
            // Falls back to the first logo when the saved value no longer matches any entry.
            SelectedPresentationLogo = _presentationLogos.FirstOrDefault(item => loadedState.SelectedPresentationLogoValue == item.Item2) ?? _presentationLogos[0];
            ShowCountryFlags = loadedState.ShowCountryFlags;
            ShowNickname = loadedState.ShowNickname;
            ShowRankingHandicap = loadedState.ShowRankingHandicap;
            ShowShotTimer = loadedState.ShowShotTimer;
            ShowShotTimerConditional = loadedState.ShowShotTimerConditional;
            ShowShotTimerThreshold = loadedState.ShowShotTimerThreshold;
            ShowShotTimeAverage = loadedState.ShowShotTimeAverage;
            ShowShotTimeAverageBetweenRack = loadedState.ShowShotTimeAverageBetweenRack;
            ShowMatchDuration = loadedState.ShowMatchDuration;
            ShowMatchDurationBetweenRack = loadedState.ShowMatchDurationBetweenRack;
            EnablePointerCanvas = loadedState.EnablePointerCanvas;
            // The saved colour array must hold at least four bytes, read in A, R, G, B order.
            PointerColor = Color.FromArgb(loadedState.PointerColor[0], loadedState.PointerColor[1], loadedState.PointerColor[2], loadedState.PointerColor[3]);
            ShowPlayingFor = loadedState.ShowPlayingFor;
            ShowPlayingForConditional = loadedState.ShowPlayingForConditional;
            ShowPlayingForThreshold = loadedState.ShowPlayingForThreshold;
            ShowStatsDependentOnShotTime = loadedState.ShowStatsDependentOnShotTime;
            ShowStatsDependentOnShotIntent = loadedState.ShowStatsDependentOnShotIntent;
            ShowMatchDurationOnStatsBoards = loadedState.ShowMatchDurationOnStatsBoards;
            MinRunForInclusionInRunsStat = loadedState.MinRunForInclusionInRunsStat;
            SelectedStatsLogo = _presentationLogos.FirstOrDefault(item => loadedState.SelectedStatsLogoValue == item.Item2) ?? _presentationLogos[0];
            ShowCountryFlagsOnFullScreenBoards = loadedState.ShowCountryFlagsOnFullScreenBoards;
            ShowShotTimerOnFullScreenBoards = loadedState.ShowShotTimerOnFullScreenBoards;
            ShowMatchDurationOnFullScreenBoards = loadedState.ShowMatchDurationOnFullScreenBoards;
            ShowShotTimeAverageOnFullScreenBoards = loadedState.ShowShotTimeAverageOnFullScreenBoards;
            ShowStatsDependentOnShotIntentOnFullScreenBoards = loadedState.ShowStatsDependentOnShotIntentOnFullScreenBoards;
            // A null list becomes an empty stack. Otherwise the constructor pushes the
            // oldest-first list in order, so the last saved element becomes the top.
            _matchElements = loadedState.Elements == null ? new Stack<MatchElement>() : new Stack<MatchElement>(loadedState.Elements);
            _redoStack = loadedState.RedoableElements == null ? new Stack<Redoable>() : new Stack<Redoable>(loadedState.RedoableElements);

            foreach (var sbState in loadedState.Scoreboards)
            {
                // A new view model is created for each saved board, and the removal handler is
                // attached before the descriptor is checked.
                var sbvm = new ScoreboardViewModel(this);
                sbvm.RemovalRequested += ScoreboardViewModel_RemovalRequested;
                // Boards whose saved descriptor Id no longer matches any descriptor are not
                // reopened or added.
                if (sbvm.Descriptors.Any(k => k.Id == sbState.Identifier))
                {
                    sbvm.SelectedDescriptor = sbvm.Descriptors.First(k => k.Id == sbState.Identifier);
                    sbvm.SelectedThemeName = sbState.ThemeName;
                    sbvm.SelectedOpacity = sbState.Opacity;
                    sbvm.ScreenshotFilePath = sbState.ScreenshotFilePath;
                    sbvm.ScreenshotEnabled = sbState.DoSaveScreenshot;
                    // The window must be launched before its position and size are set, because
                    // ScoreboardWindow is used right after this call.
                    sbvm.LaunchWindow();
                    sbvm.ScoreboardWindow.Top = sbState.Top;
                    sbvm.ScoreboardWindow.Left = sbState.Left;
                    // When no size was saved, the window keeps the size it opened with.
                    if (sbvm.SelectedDescriptor.PreserveWidth) sbvm.ScoreboardWindow.Width = sbState.Width ?? sbvm.ScoreboardWindow.Width;
                    if (sbvm.SelectedDescriptor.PreserveHeight) sbvm.ScoreboardWindow.Height = sbState.Height ?? sbvm.ScoreboardWindow.Height;
                    ScoreboardVms.Add(sbvm);
                }
            }

            // Recalculates the state and takes screenshots without clearing the restored redo
            // history.
            ProcessAfterAction(preserveRedoStack: true);
            // Set after the recalculation so that a just-restored session does not start out
            // flagged as unsaved.
            HasUnsavedMatchData = false;
        }
        private void AutoSaveMatch()
        {
            // Autosaves go into a FourteenOneEngine folder under the user's Documents folder.
            var docs = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            var path = Path.Combine(docs, "FourteenOneEngine");
            // The backslashes make h, m and s literal text in the format, so the time part reads
            // like 14h05m09s. The player names and timestamp are then passed through
            // ToValidFilename and RemoveSpaces.
            var fname = $"{PlayerVm_1.Name}_{PlayerVm_2.Name}_autosave_{DateTime.Now:yyyy-MM-dd_HH\\hmm\\mss\\s}".ToValidFilename().RemoveSpaces();
            // The folder and file name are joined with a hard-coded backslash, and the match-file
            // extension constant is added.
            string filepath = $"{path}\\{fname}.{PersistenceManager.EXTENSION_SAVED_MATCH_STATE}";
            SaveMatch(filepath);
        }
        /// <summary>
        /// Builds the portable match snapshot used both for saving match files and for network
        /// broadcasts. It holds players, texts and element history, but no display settings or
        /// window data.
        /// </summary>
        private MatchState CreateMatchStateObject()
        {
            return new MatchState
            {
                Match_Unique_Id = MatchUniqueId.ToString(),
                P1_Name = PlayerVm_1.Name,
                P1_CountryCode = PlayerVm_1.SelectedCountry == null ? null : PlayerVm_1.SelectedCountry.Code,
                P1_Nick = PlayerVm_1.Nickname,
                P1_RankHcp = PlayerVm_1.RankingHandicap,
                P1_GoingTo = PlayerVm_1.GoingTo,
                P2_Name = PlayerVm_2.Name,
                P2_CountryCode = PlayerVm_2.SelectedCountry == null ? null : PlayerVm_2.SelectedCountry.Code,
                P2_Nick = PlayerVm_2.Nickname,
                P2_RankHcp = PlayerVm_2.RankingHandicap,
                P2_GoingTo = PlayerVm_2.GoingTo,
                InputMode = InputMode,
                PresentedMatchStartTime = PresentedMatchStartTime,
                PresentedMatchDate = PresentedMatchDate,
                EventText = EventText,
                AdditionalText = AdditionalText,
                Elements = _matchElements == null ? null : _matchElements.Reverse().ToList(),
                RedoableElements = _redoStack == null ? null : _redoStack.Reverse().ToList(),
            };
        }
        /// <summary>
        /// Only assigns values; it does not recalculate, so callers must run ProcessAfterAction
        /// afterwards.
        /// </summary>
        private void RestoreMatchStateObject(MatchState match)
        {
            // Same ID rule as RestoreState: an empty value gets a new Guid, and a malformed value
            // makes Guid.Parse throw.
            MatchUniqueId = string.IsNullOrEmpty(match.Match_Unique_Id) ? Guid.NewGuid() : Guid.Parse(match.Match_Unique_Id);
            PlayerVm_1.Name = match.P1_Name;
            // The country is matched by Code; an unknown code leaves no country selected.
            PlayerVm_1.SelectedCountry = CountryFlagsCollection.FirstOrDefault(c => match.P1_CountryCode == c.Code);
            PlayerVm_1.Nickname = match.P1_Nick;
            PlayerVm_1.RankingHandicap = match.P1_RankHcp;
            PlayerVm_1.GoingTo = match.P1_GoingTo;
            PlayerVm_2.Name = match.P2_Name;
            PlayerVm_2.SelectedCountry = CountryFlagsCollection.FirstOrDefault(c => match.P2_CountryCode == c.Code);
            PlayerVm_2.Nickname = match.P2_Nick;
            PlayerVm_2.RankingHandicap = match.P2_RankHcp;
            PlayerVm_2.GoingTo = match.P2_GoingTo;
            InputMode = match.InputMode;
            PresentedMatchStartTime = match.PresentedMatchStartTime;
            PresentedMatchDate = match.PresentedMatchDate;
            EventText = match.EventText;
            AdditionalText = match.AdditionalText;
            // Replaces both stacks outright, so any history held before loading is discarded.
            _matchElements = match.Elements == null ? new Stack<MatchElement>() : new Stack<MatchElement>(match.Elements);
            _redoStack = match.RedoableElements == null ? new Stack<Redoable>() : new Stack<Redoable>(match.RedoableElements);
        }
        private void SaveMatch(string filepath)
        {
            // After a successful persist call the match counts as saved, which clears the unsaved
            // flag.
            _persManager.PersistMatch(filepath, CreateMatchStateObject());
            HasUnsavedMatchData = false;
        }
        private void LoadMatch(string filepath)
        {
            // Handles load results the same way as RestoreState, but error messages name the given
            // match file path.
            var loadResult = _persManager.LoadMatch(filepath, out MatchState match);
            switch (loadResult)
            {
                case LoadingResult.NoHistory:
                case LoadingResult.DirectoryNotFound:
                    return;
                case LoadingResult.NoPermission:
                    MessageBox.Show($"Expected to have permission to open match file '{filepath}'.",
                        "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                case LoadingResult.ErrorDeserializing:
                    MessageBox.Show($"Error deserializing match file '{filepath}'.",
                        "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                // Any other result means the load succeeded, and the match is applied.
                default:
                    break;
            }

            // Order matters: the values are applied first, then the state is recalculated with the
            // loaded redo history kept, then the result is broadcast to peers, and finally the
            // unsaved flag is cleared.
            RestoreMatchStateObject(match);
            ProcessAfterAction(preserveRedoStack: true);
            SendMatchState();
            HasUnsavedMatchData = false;
        }
    }
}
