/*
 * Reacts to user commands, network-messaging events, shot-timer changes and property changes in
 * the control board, and fills the board with sample defaults. Network handlers log each event.
 * Received match states are kept in a list of remote-match view models, one per match id, and only
 * the observed one is restored into the local board. The property-changed handler dispatches on
 * the property name: visibility changes re-capture the affected scoreboard screenshots, the
 * broadcast and listen switches start or stop the messaging services, and setting ObservedMatch
 * restores that match's state. Several commands only assign a property and leave the work to that
 * dispatcher.
 */
using ca.veltania.extensions;
using ca.veltania.wpf;
using FourteenOneEngine.Resources;
using FourteenOneEngine.Serialization;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Net.Sockets;
using System.Runtime.Serialization.Formatters.Binary;
using System.Windows;
using System.Windows.Media;

namespace FourteenOneEngine
{
   public partial class ControlBoardViewModel : ViewModelBase
   {
     #region COMMANDS

     private void ObserveRemoteMatchCmdExecute()
     {
        MessageBoxResult answer = MessageBoxResult.OK;
        // The warning appears only when nothing is being observed yet, at least one rack is
        // complete and there is unsaved data. In every other case answer stays OK and observation
        // starts without asking. Cancel is the default button.
        if ((ObservedMatch == null) && (CompletedRacks > 0) && (HasUnsavedMatchData))
        {
           answer = MessageBox.Show("The current match contains unsaved data. If you start observing " +
           "another match now, this data will be lost. Are you sure you want to proceed?", "Unsaved data", MessageBoxButton.OKCancel, MessageBoxImage.Warning, MessageBoxResult.Cancel);
        }

        // Assigning ObservedMatch is what loads the remote state: the ObservedMatch branch of the
        // property-changed handler restores it and marks which list entry is observed.
        if (answer == MessageBoxResult.OK)
        {        
           ObservedMatch = SelectedRemoteMatch;
           AddLocalAreaNetworkLoggingLine("Started observing match id '" + SelectedRemoteMatch.ShortMatchUniqueId + "'. " +
              SelectedRemoteMatch.P1_Name + " - " + SelectedRemoteMatch.P2_Name + ".");
        }
     }

     /// <summary>
     /// Guards the stop command, so StopObservingRemoteMatchCmdExecute can read ObservedMatch
     /// without a null check.
     /// </summary>
     private bool StopObservingRemoteMatchCmdCanExecute(object param)
     {
        return ObservedMatch != null;
     }

     private void StopObservingRemoteMatchCmdExecute()
     {
        AddLocalAreaNetworkLoggingLine("Stopped observing match id '" + ObservedMatch.ShortMatchUniqueId + "'. " +  
           ObservedMatch.P1_Name + " - " + ObservedMatch.P2_Name);

        // Clearing the field runs the ObservedMatch branch of the property-changed handler, which
        // resets IsObserved on every remote entry.
        ObservedMatch = null;   
     }

      private void AppClosingCmdExecute()
      {
         SaveState();
      }

     #endregion COMMANDS

     #region EVENT HANDLERS

      /// <summary>
      /// These lifecycle handlers only write a log line and change no state.
      /// </summary>
      private void _localNetworkMessaging_DiscoveryUdpServiceCreating()
      {
         AddLocalAreaNetworkLoggingLine("Discovery UDP service created.");
      }

      private void _localNetworkMessaging_DiscoveryTurnedOn()
      {
         AddLocalAreaNetworkLoggingLine("Discovery turned on.");
      }

      private void _localNetworkMessaging_DiscoveryTurnedOff()
      {
         AddLocalAreaNetworkLoggingLine("Discovery turned off.");
      }

      private void _localNetworkMessaging_MatchStateListenerTcpListenerCreating()
      {
         AddLocalAreaNetworkLoggingLine("Match state network listener created.");
      }

      private void _localNetworkMessaging_InterestAdvertisingTurnedOn()
      {
         AddLocalAreaNetworkLoggingLine("Interest advertising turned on.");
      }

      private void _localNetworkMessaging_InterestAdvertisingTurnedOff()
      {
         AddLocalAreaNetworkLoggingLine("Interest advertising turned off.");
      }

      private void _localNetworkMessaging_EndOfInterestAdvertised()
      {
         AddLocalAreaNetworkLoggingLine("End of interest advertised.");
      }

      private void _localNetworkMessaging_NewRemoteInterestDiscovered(InterestInfo newInterest)
      {
         AddLocalAreaNetworkLoggingLine(string.Format("Discovered interested peer at {0}. Sending current match state to it.", newInterest.IpAddfressFrom));
         // The new peer gets a fresh snapshot from CreateMatchStateObject at once, sent to that
         // peer alone rather than to every peer.
         _localNetworkMessaging.SendMatchState(CreateMatchStateObject(), newInterest);
      }

      private void _localNetworkMessaging_RemoteInterestHasEnded(InterestInfo endedInterest)
      {
         // Only logs; nothing here changes which peers receive match state.
         AddLocalAreaNetworkLoggingLine(string.Format("Interest for a peer has ended: {0}. Will no longer send match state to it.", endedInterest.IpAddfressFrom));
      }

      private void _localNetworkMessaging_InterestBroadcasted(InterestInfo broadcastedInterest)
      {
         AddLocalAreaNetworkLoggingLine("Interest broadcasted.");
      }

      private void _localNetworkMessaging_MatchStateSent(MatchState state, InterestInfo interest)
      {
         AddLocalAreaNetworkLoggingLine(string.Format("Match state sent to interested peer at {0}", interest.IpAddfressFrom));
      }

      /// <summary>
      /// Incoming states are used only when this instance is not broadcasting; otherwise they are
      /// logged and dropped, so a broadcasting board is never overwritten by a remote one.
      /// </summary>
      private void _localNetworkMessaging_MatchStateReceived(MatchState transmittedMatchState)
      {
        if (!DoBroadcastMatchState)
        {
           // Entries are keyed by Match_Unique_Id, so repeated states for one match update a
           // single entry instead of adding duplicates.
           RemoteMatchStateViewModel matchVm = _lanRemoteMatches.FirstOrDefault(m => m.MatchUniqueId == transmittedMatchState.Match_Unique_Id);
           if (matchVm == null)
           {
              AddLocalAreaNetworkLoggingLine("Received FIRST match state for match id '" + ShortenMatchId(transmittedMatchState.Match_Unique_Id)
                 + "', " + transmittedMatchState.P1_Name + " - " + transmittedMatchState.P2_Name + ".");

              matchVm = new RemoteMatchStateViewModel();
              matchVm.MatchUniqueId = transmittedMatchState.Match_Unique_Id;
              matchVm.ShortMatchUniqueId = ShortenMatchId(transmittedMatchState.Match_Unique_Id);

              _lanRemoteMatches.Add(matchVm);
           }
           else
           {
              AddLocalAreaNetworkLoggingLine("Received match state for match id '" + ShortenMatchId(transmittedMatchState.Match_Unique_Id)
                 + "', " + transmittedMatchState.P1_Name + " - " + transmittedMatchState.P2_Name + ".");

           }

           matchVm.P1_Name = transmittedMatchState.P1_Name;
           matchVm.P2_Name = transmittedMatchState.P2_Name;
           // An unknown or missing country code finds no flag and leaves the country null.
           matchVm.P1_Country = CountryFlagsCollection.FirstOrDefault(c => c.Code == transmittedMatchState.P1_CountryCode);
           matchVm.P2_Country = CountryFlagsCollection.FirstOrDefault(c => c.Code == transmittedMatchState.P2_CountryCode);
           matchVm.LastUpdated = DateTime.Now;
          
           // The whole transmitted state replaces the previous one; a later restore uses only this
           // latest snapshot.
           matchVm.State = transmittedMatchState;

           // States for matches that are not observed only refresh their list entry; just the
           // observed one drives the local board.
           if (ObservedMatch != null && ObservedMatch == matchVm)
           {
              RestoreMatchStateObject(ObservedMatch.State);

              // preserveRedoStack is true here, as in the ObservedMatch branch of the
              // property-changed handler, so a remote update runs the usual post-action processing
              // while keeping the redo stack.
              ProcessAfterAction(preserveRedoStack: true);

              // Live event parameters are optional. At most one message is shown (foul, else
              // three-foul penalty), and independently at most one timer action runs, checked in
              // the order stop, restart, reset, resume. A flag that is null or false is skipped.
              if (ObservedMatch.State.LiveEvtParams != null)
              {
                 if (ObservedMatch.State.LiveEvtParams.IsPlayerFoulLiveEvent == true)
                 {
                    // Both the fouling player and the foul count are needed; if either is missing,
                    // no message is shown.
                    if (ObservedMatch.State.LiveEvtParams.PlayerThatFouled.HasValue && ObservedMatch.State.LiveEvtParams.LiveFoulCount.HasValue)
                       ShowThenHideFoulMessage(ObservedMatch.State.LiveEvtParams.PlayerThatFouled.Value, ObservedMatch.State.LiveEvtParams.LiveFoulCount.Value, 3000);
                 }
                 else if (ObservedMatch.State.LiveEvtParams.IsPlayerThreeFoulPenaltyLiveEvent == true)
                 { 
                    if (ObservedMatch.State.LiveEvtParams.PlayerThatGetsPanelty.HasValue)
                       ShowThenHideThirdFoulRerackMessage(ObservedMatch.State.LiveEvtParams.PlayerThatGetsPanelty.Value, 3000);
                 }

                 if (ObservedMatch.State.LiveEvtParams.IsTimeStoppingLiveEvent == true)
                 {
                    _shotTimer.Stop();
                 }
                 else if (ObservedMatch.State.LiveEvtParams.IsTimeRestartingLiveEvent == true)
                 {
                    _shotTimer.Restart();
                 } 
                 else if (ObservedMatch.State.LiveEvtParams.IsTimeResettingLiveEvent == true)
                 {
                    _shotTimer.Reset();
                 }
                 else if (ObservedMatch.State.LiveEvtParams.IsTimeResumingLiveEvent == true)
                 {
                     _shotTimer.Start();
                 }
              }
           }
        }
        else
        {
           AddLocalAreaNetworkLoggingLine("Received match state for match id '" + ShortenMatchId(transmittedMatchState.Match_Unique_Id)
                 + "'. " + transmittedMatchState.P1_Name + " - " + transmittedMatchState.P2_Name + ". Ignored because this instance is currently broadcasting.");
        }
      }

      /// <summary>
      /// Failures of the long-running services (discovery, interest advertising, the listener) also
      /// show a dialog. Per-peer send and receive errors below are only logged.
      /// </summary>
      private void _localNetworkMessaging_DiscoveryError()
      {
         AddLocalAreaNetworkLoggingLine("WARNING: Discovery service has unexpectedly ended.");
         MessageBox.Show("Discovery process has unexpectedly ended.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
      }

      private void _localNetworkMessaging_InterestAdvertisingError()
      {
         AddLocalAreaNetworkLoggingLine("WARNING: Interest advertising service has unexpectedly ended.");
         MessageBox.Show("Interest advertising process has unexpectedly ended.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
      }

      private void _localNetworkMessaging_EndOfInterestAdvertisingError()
      {
         AddLocalAreaNetworkLoggingLine("WARNING: End of interest advertising messafe has caused an error.");
         MessageBox.Show("End of interest advertising has caused an error.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
      }

      private void _localNetworkMessaging_MatchStateReceivingError(string addressInfo, string matchId)
      {
         // ShortenMatchId turns a null id into an empty string, so this line still builds.
         AddLocalAreaNetworkLoggingLine("WARNING: Error receiving match state from '" + addressInfo + "'. Match id: '" + ShortenMatchId(matchId) + "'.");
      }

      private void _localNetworkMessaging_MatchStateSendingError(string addressInfo)
      {
         AddLocalAreaNetworkLoggingLine("WARNING: Error sending match state to '" + addressInfo + "'.");
      }

      private void _localNetworkMessaging_MatchStateListenerError()
      {
         AddLocalAreaNetworkLoggingLine("Match state listener service has unexpectedly ended.");
         MessageBox.Show("Match state listener process has unexpectedly ended.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
      }

      private void ShotTimer_StateChanged()
      {
        // Refreshes the timer display first, then copies IsRunning into ShotTimerRunning.
        UpdateTimer();

        ShotTimerRunning = _shotTimer.IsRunning;
      }

      /// <summary>
      /// Dispatches on the exact property-name string, so a renamed property no longer reaches its
      /// branch.
      /// </summary>
      private void ControlBoardViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
      {
         if (e.PropertyName == "Blinker") 
         {
            // Only while the current player has two or more live fouls does each Blinker change
            // re-capture the live and full-screen boards, so the images follow the blinking
            // warning.
            if ((CurrentPlayer == PlayerPositionTag.ONE && PlayerVm_1.LiveFoulCount >= 2) ||
                (CurrentPlayer == PlayerPositionTag.TWO && PlayerVm_2.LiveFoulCount >= 2))
            {
               TakeScreenshotForTypesIfTurnedOn(ScoreboardType.LiveScoring, ScoreboardType.FullScreen);
            }
         }
         else if (e.PropertyName == "MatchUniqueId")
         {
            // Guid.ToString gives the hyphenated form, so for example "a1b2c3d4-..." becomes
            // "a1b2c".
            MatchShortUniqueIdString = MatchUniqueId.ToString().Substring(0, 5);
         }
         else if (e.PropertyName == "DoBroadcastMatchState")
         {
            // The broadcast switch drives discovery directly: on starts it, off ends it.
            if (DoBroadcastMatchState == true)
            {
               AddLocalAreaNetworkLoggingLine("Match broadcasting enabled by user.");

               _localNetworkMessaging.StartDiscovery();
            }
            else
            {
               AddLocalAreaNetworkLoggingLine("Match broadcasting disabled by user.");

               _localNetworkMessaging.EndDiscovery();
            }
         }
         else if (e.PropertyName == "DoListenToRemoteMatches")
         {
            if (DoListenToRemoteMatches == true)
            {
               // Listening turns broadcasting off. When that change is raised, the
               // DoBroadcastMatchState branch ends discovery. Turning broadcasting on does not
               // turn listening off.
               DoBroadcastMatchState = false;

               AddLocalAreaNetworkLoggingLine("Remote matches listener enabled by user.");

               _localNetworkMessaging.StartAdvertisingInterest();
            }
            else
            {
               // ObservedMatch is cleared before the list so that its branch resets IsObserved
               // while the entries still exist.
               ObservedMatch = null;
               _lanRemoteMatches.Clear();

               AddLocalAreaNetworkLoggingLine("Remote matches listener disabled by user.");

               _localNetworkMessaging.StopAdvertisingInterest();
            }
         }
         else if (e.PropertyName == "SelectedPresentationLogo")
         {
            // Item2 holds the resource key; `as Style` yields null if the found resource is not a
            // Style.
            SelectedPresentationLogoStyle = _view.FindResource(SelectedPresentationLogo.Item2) as Style;
         }
         else if (e.PropertyName == "ShowCountdownToMatchStart")
         {
            TakeScreenshotForTypesIfTurnedOn(ScoreboardType.Presentation);
         }
         else if (e.PropertyName == "CountdownToEventStart")
         {
            if (ShowCountdownToMatchStart == true)
               TakeScreenshotForTypesIfTurnedOn(ScoreboardType.Presentation);
         }
         else if (e.PropertyName == "ShowShotTimer" || e.PropertyName == "ShowShotTimerConditional" || e.PropertyName == "ShowShotTimerThreshold")
         {
            TakeScreenshotForTypesIfTurnedOn(ScoreboardType.LiveScoring);
         }
         else if (e.PropertyName == "ShowShotTimerOnFullScreenBoards")
         {
            TakeScreenshotForTypesIfTurnedOn(ScoreboardType.FullScreen);
         }
         else if (e.PropertyName == "CurrentShotTimer")
         {
            // A capture happens only when the timer can be visible: it is always shown, or it is
            // conditional and above the threshold. With the default threshold of 60, a time of 61
            // s captures and exactly 60 s does not, because the test is strictly greater.
            if (ShowShotTimer || (ShowShotTimerConditional && CurrentShotTimer > TimeSpan.FromSeconds(ShowShotTimerThreshold)))
            {
               TakeScreenshotForTypesIfTurnedOn(ScoreboardType.LiveScoring);
            }

            if (ShowShotTimerOnFullScreenBoards)
            {
               TakeScreenshotForTypesIfTurnedOn(ScoreboardType.FullScreen);
            }
         }
         else if (e.PropertyName == "ShowMatchDuration" || e.PropertyName == "ShowMatchDurationBetweenRack")
         {
            TakeScreenshotForTypesIfTurnedOn(ScoreboardType.LiveScoring);
         }
         else if (e.PropertyName == "ActualMatchDuration")
         {
            // Same rule for match duration: always shown, or shown between racks while play is
            // outside a normal rack. Stats and full-screen boards have their own switches.
            if (ShowMatchDuration || (ShowMatchDurationBetweenRack && IsOutOfNormalRackAction)) 
            {
               TakeScreenshotForTypesIfTurnedOn(ScoreboardType.LiveScoring);
            }

            if (ShowMatchDurationOnStatsBoards)
            {
               TakeScreenshotForTypesIfTurnedOn(ScoreboardType.Stats);
            }

            if (ShowMatchDurationOnFullScreenBoards)
            {
               TakeScreenshotForTypesIfTurnedOn(ScoreboardType.FullScreen);
            }
         }
         else if (e.PropertyName == "CurrentPlayer")
         {
            // No current player gives a null CurrentPlayerVm; otherwise ONE maps to PlayerVm_1 and
            // anything else to PlayerVm_2.
            CurrentPlayerVm = CurrentPlayer.HasValue ? CurrentPlayer.Value == PlayerPositionTag.ONE ? PlayerVm_1 : PlayerVm_2 : null;
         }
         else if (e.PropertyName == "ShowStatsDependentOnShotTime")
         {
            UpdateStatsShowing();
         }
         else if (e.PropertyName == "ShowStatsDependentOnShotIntent")
         {
            UpdateStatsShowing();
         }
         else if (e.PropertyName == "SelectedStatsLogo")
         {
            SelectedStatsLogoStyle = _view.FindResource(SelectedStatsLogo.Item2) as Style;
         }
        else if (e.PropertyName == "AutoStartTimerOnPlayerChange")
        {
          // Recalculation runs only once _matchElements exists, so these settings can be set
          // before any match data is loaded.
          if (_matchElements != null)
            RecalculateState();
        }
        else if (e.PropertyName == "MinRunForInclusionInRunsStat")
        {
          if (_matchElements != null)
            RecalculateState();
        }
        else if (e.PropertyName == "ObservedMatch")
        {
          if (ObservedMatch != null)
          {
            // The entry marked observed is SelectedRemoteMatch, not ObservedMatch; the two agree
            // because ObserveRemoteMatchCmdExecute assigns one from the other.
            LanRemoteMatches.ForEach(m => m.IsObserved = m == SelectedRemoteMatch);

            RestoreMatchStateObject(ObservedMatch.State);

            ProcessAfterAction(preserveRedoStack: true);
          }
          else
          {
            LanRemoteMatches.ForEach(m => m.IsObserved = false) ;
          }
        }
      }

      private void PlayerVm_PropertyChanged(object sender, PropertyChangedEventArgs e)
      {
         if (e.PropertyName == "GoingTo")
         {
            // Equal race lengths make an even match; the defaults 125 and 150 give false.
            IsEvenMatch = PlayerVm_1.GoingTo == PlayerVm_2.GoingTo;
         }
         else if (e.PropertyName == "SelectedCountry")
         {
            // A country change is treated as a player data change and re-captures all five board
            // types, since flags can appear on each of them.
            PlayerDataChangedCmd.Execute(null);

            TakeScreenshotForTypesIfTurnedOn(ScoreboardType.LiveScoring, ScoreboardType.FullScreen, ScoreboardType.RackByRackScoring,
                                             ScoreboardType.Stats, ScoreboardType.Presentation);
         }
         else if (e.PropertyName == "ShowFoulMessage" || e.PropertyName == "Show2ndFoulMessage" ||
                  e.PropertyName == "Show3rdFoulMessage" || e.PropertyName == "Show3FoulPenaltyMessage")
         {
            // A foul message appearing or going away changes what the live boards show.
            TakeScreenshotForTypesIfTurnedOn(ScoreboardType.LiveScoring);
         }
      }

      /// <summary>
      /// Drops the scoreboard view model that asked to be removed from ScoreboardVms.
      /// </summary>
      private void ScoreboardViewModel_RemovalRequested(ScoreboardViewModel sbvm)
      {
         ScoreboardVms.Remove(sbvm);
      }

     #endregion EVENT HANDLERS

     /// <summary>
     /// Fills the board with sample players, texts and display settings. Each assignment can run
     /// its branch in the property-changed handlers, for example the new MatchUniqueId setting the
     /// short id string.
     /// </summary>
     private void LoadDefaultData()
     {
        PlayerVm_1.Name = "Alice Anderson";
        PlayerVm_1.Nickname = "full of malice";
        PlayerVm_1.RankingHandicap = "200";
        PlayerVm_1.GoingTo = 125;

        PlayerVm_2.Name = "Bob Brown";
        PlayerVm_2.Nickname = "the slob";
        PlayerVm_2.RankingHandicap = "250";
        PlayerVm_2.GoingTo = 150;

        PresentedMatchStartTime = "7:00 PM";
        IsPresentedMatchStartTimeParsable = true;
        PresentedMatchDate = "2017-07-09";

        EventText = "NATIONAL 14.1 CHAMPIONSHIP 2017";
        AdditionalText = "Commentary by Tom Backspin and Jerry Combo";

        MatchUniqueId = Guid.NewGuid();
        InputMode = MatchControlsMode.Full;
        AutoSaveMatchAtConclusion = true;

        AutoStartTimerOnPlayerChange = false;
        ScoreboardsScreenshotsEnabled = true;
        ShowCountdownToMatchStart = false;
        ShowAdditionalText = true;
        ShowCountryFlagOnPresentationBoards = true;
        // The first entry of _presentationLogos is used for both presentation and stats logos, so
        // the list must not be empty.
        SelectedPresentationLogo = _presentationLogos[0];
        ShowCountryFlags = true;
        ShowNickname = true;
        ShowRankingHandicap = true;
        // Together with the next two values, the shot timer is hidden until a shot passes 60 s and
        // then appears.
        ShowShotTimer = false;
        ShowShotTimerConditional = true;
        ShowShotTimerThreshold = 60;
        ShowShotTimeAverage = false;
        ShowShotTimeAverageBetweenRack = true;
        ShowMatchDuration = false;
        ShowMatchDurationBetweenRack = true;
        EnablePointerCanvas = false;
        PointerColor = Colors.Firebrick; 
        ShowPlayingFor = false;
        ShowPlayingForConditional = true;
        ShowPlayingForThreshold = 10;
        ShowStatsDependentOnShotTime = true;
        ShowStatsDependentOnShotIntent = true;
        ShowMatchDurationOnStatsBoards = true;
        // As a trigger property, this assignment reaches RecalculateState only if _matchElements
        // is already set.
        MinRunForInclusionInRunsStat = 10;
        SelectedStatsLogo = _presentationLogos[0];

        ShowCountryFlagsOnFullScreenBoards = true;
        ShowShotTimerOnFullScreenBoards = true;
        ShowMatchDurationOnFullScreenBoards = true;
        ShowShotTimeAverageOnFullScreenBoards = true;
        ShowStatsDependentOnShotIntentOnFullScreenBoards = true;

     }

     /// <summary>
     /// Returns an empty string for null, the id itself when it has five characters or fewer (for
     /// example "abc"), and otherwise its first five characters.
     /// </summary>
     private static string ShortenMatchId(string matchId)
     {
        if (matchId == null)
           return string.Empty;
        return matchId.Length > 5 ? matchId.Substring(0, 5) : matchId;
     }
   }
}
