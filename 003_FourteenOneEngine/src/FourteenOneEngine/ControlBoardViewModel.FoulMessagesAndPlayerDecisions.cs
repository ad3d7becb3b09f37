/*
 * Shows and later hides the foul and three-foul-penalty banners on the two player view models, and
 * provides the Can/Do method pairs for the lag, breakshot and match-ending decisions. A foul
 * banner is chosen by the player and by the foul count taken before the state is recalculated: 0
 * selects the first-foul flag, 1 the second-foul flag, and 2 or more the third-foul flag. The
 * timed variants set the flag, then sleep on a background task and switch back through _dispatcher
 * to clear it, because these flags drive the UI. Each decision pushes a match element onto
 * _matchElements, runs ProcessAfterAction to recalculate, and then broadcasts with SendMatchState,
 * so peers receive the updated state.
 */
using FourteenOneEngine.MatchElements;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System;

namespace FourteenOneEngine
{
    public partial class ControlBoardViewModel : ViewModelBase
    {
        /// <summary>
        /// Returns as soon as the background task is started, without waiting for the hide. The
        /// same count must reach the hide step so that it clears the flag it set. For example, a
        /// count of 1 raises Show2ndFoulMessage now and clears the same flag showTimeMs later.
        /// </summary>
        private void ShowThenHideFoulMessage(PlayerPositionTag playerThatFouled, int liveFoulCountBeforeRecalc, int showTimeMs)
        {
            ShowFoulMessage(playerThatFouled, liveFoulCountBeforeRecalc);

            Task.Factory.StartNew(() =>
            {
                // The sleep blocks a thread-pool thread, not the UI thread, so the board stays
                // responsive while the banner shows.
                Thread.Sleep(showTimeMs);
                // Invoke runs the lambda on the dispatcher's thread and waits for it to finish, so
                // the bound view-model properties are changed on the UI thread.
                _dispatcher.Invoke(new Action(() =>
                {
                    HideFoulMessage(playerThatFouled, liveFoulCountBeforeRecalc);

                    // Screenshots are taken after the hide so that the saved images no longer show
                    // the banner.
                    TakeScreenshotForTypesIfTurnedOn(ScoreboardType.LiveScoring, ScoreboardType.FullScreen);
                }));
            });
        }
        private void ShowFoulMessage(PlayerPositionTag playerThatFouled, int liveFoulCountBeforeRecalc)
        {
            // Any tag other than ONE is handled as player two.
            if (playerThatFouled == PlayerPositionTag.ONE)
            {
                // A negative count matches none of the branches, so no flag is raised.
                if (liveFoulCountBeforeRecalc == 0) { PlayerVm_1.ShowFoulMessage = true; return; }
                else if (liveFoulCountBeforeRecalc == 1) { PlayerVm_1.Show2ndFoulMessage = true; return; }
                else if (liveFoulCountBeforeRecalc >= 2) { PlayerVm_1.Show3rdFoulMessage = true; return; }
            }
            else
            {
                if (liveFoulCountBeforeRecalc == 0) { PlayerVm_2.ShowFoulMessage = true; return; }
                else if (liveFoulCountBeforeRecalc == 1) { PlayerVm_2.Show2ndFoulMessage = true; return; }
                else if (liveFoulCountBeforeRecalc >= 2) { PlayerVm_2.Show3rdFoulMessage = true; return; }
            }
        }
        /// <summary>
        /// Mirrors ShowFoulMessage exactly, so it must receive the same player and count to clear
        /// the matching flag.
        /// </summary>
        private void HideFoulMessage(PlayerPositionTag playerThatFouled, int liveFoulCountBeforeRecalc)
        {
            if (playerThatFouled == PlayerPositionTag.ONE)
            {
                if (liveFoulCountBeforeRecalc == 0) { PlayerVm_1.ShowFoulMessage = false; return; }
                else if (liveFoulCountBeforeRecalc == 1) { PlayerVm_1.Show2ndFoulMessage = false; return; }
                else if (liveFoulCountBeforeRecalc >= 2) { PlayerVm_1.Show3rdFoulMessage = false; return; }
            }
            else
            {
                if (liveFoulCountBeforeRecalc == 0) { PlayerVm_2.ShowFoulMessage = false; return; }
                else if (liveFoulCountBeforeRecalc == 1) { PlayerVm_2.Show2ndFoulMessage = false; return; }
                else if (liveFoulCountBeforeRecalc >= 2) { PlayerVm_2.Show3rdFoulMessage = false; return; }
            }
        }
        /// <summary>
        /// Works like ShowThenHideFoulMessage, but with the single three-foul penalty flag, so no
        /// count is needed.
        /// </summary>
        private void ShowThenHideThirdFoulRerackMessage(PlayerPositionTag playerThatGetsPenalty, int showTimeMs)
        {
            ShowThirdFoulRerackMessage(playerThatGetsPenalty);

            Task.Factory.StartNew(() =>
            {
                Thread.Sleep(showTimeMs);
                _dispatcher.Invoke(new Action(() =>
                {
                    HideThirdFoulRerackMessage(playerThatGetsPenalty);
                    TakeScreenshotForTypesIfTurnedOn(ScoreboardType.LiveScoring, ScoreboardType.FullScreen);
                }));
            });
        }
        private void ShowThirdFoulRerackMessage(PlayerPositionTag playerThatGetsPenalty)
        {
            if (playerThatGetsPenalty == PlayerPositionTag.ONE)
            {
                PlayerVm_1.Show3FoulPenaltyMessage = true;
            }
            else
            {
                PlayerVm_2.Show3FoulPenaltyMessage = true;
            }
        }
        private void HideThirdFoulRerackMessage(PlayerPositionTag playerThatGetsPenalty)
        {
            if (playerThatGetsPenalty == PlayerPositionTag.ONE)
            {
                PlayerVm_1.Show3FoulPenaltyMessage = false;
            }
            else
            {
                PlayerVm_2.Show3FoulPenaltyMessage = false;
            }
        }
        #region CanExecute/Execute
        /// <summary>
        /// Allowed once the match has started and only until a lag result has been recorded.
        /// </summary>
        public bool CanWinLag(PlayerPositionTag pl)
        {
            return MatchStarted && !LagDone;
        }
        public void WinsLag(PlayerPositionTag pl)
        {
            // The Lag element records the winner; later checks read it back through LagElement.
            _matchElements.Push(new Lag(pl));
            ProcessAfterAction();
            SendMatchState();
        }
        /// <summary>
        /// Only the lag winner may decide, and only while LagWasJustDone holds, which is right
        /// after the lag was recorded.
        /// </summary>
        public bool CanGiveBreakshot(PlayerPositionTag pl)
        {
            return LagWasJustDone && LagElement.Winner == pl;
        }
        public void GiveBreakShot(PlayerPositionTag pl)
        {
            _matchElements.Push(new BreakshotDecision(pl, MetaPlayEventType.GIVE_BREAKSHOT));
            ProcessAfterAction();
            SendMatchState();
        }
        public bool CanTakeBreakshot(PlayerPositionTag pl)
        {
            return LagWasJustDone && LagElement.Winner == pl;
        }
        public void TakeBreakShot(PlayerPositionTag pl)
        {
            _matchElements.Push(new BreakshotDecision(pl, MetaPlayEventType.TAKE_BREAKSHOT));
            ProcessAfterAction();
            SendMatchState();
        }
        /// <summary>
        /// Allowed only when the player's score has reached the target. For example, a player going
        /// to 100 qualifies at 100 or more.
        /// </summary>
        public bool CanWinMatch(PlayerPositionTag pl)
        {
            return MatchStarted
                && !MatchEnded
                && PlayerCurrentScore(pl) >= PlayerGoingTo(pl);
        }
        /// <summary>
        /// Any user pause is cleared and the shot timer is reset before the conclusion is recorded.
        /// The optional autosave runs before SaveState persists the app state.
        /// </summary>
        public void WinMatch(PlayerPositionTag pl)
        {
            TimerPausedByUser = false;
            _shotTimer.Reset();
            _matchElements.Push(new Conclusion(MetaPlayEventType.WINS, pl, DateTime.Now));
            ProcessAfterAction();
            SendMatchState();
            if (AutoSaveMatchAtConclusion) AutoSaveMatch();
            SaveState();
        }
        public bool CanForfeitMatch(PlayerPositionTag pl)
        {
            return MatchStarted && !MatchEnded;
        }
        /// <summary>
        /// Same sequence as WinMatch, but recorded as FORFEITS and with no score condition.
        /// </summary>
        public void ForfeitMatch(PlayerPositionTag pl)
        {
            TimerPausedByUser = false;
            _shotTimer.Reset();
            _matchElements.Push(new Conclusion(MetaPlayEventType.FORFEITS, pl, DateTime.Now));
            ProcessAfterAction();
            SendMatchState();
            if (AutoSaveMatchAtConclusion) AutoSaveMatch();
            SaveState();
        }
        /// <summary>
        /// Uses the same condition as CanForfeitMatch: the match has started and has not ended.
        /// </summary>
        public bool CanBeDisqualified(PlayerPositionTag pl)
        {
            return MatchStarted
                && !MatchEnded;
        }
        #endregion
    }
}
