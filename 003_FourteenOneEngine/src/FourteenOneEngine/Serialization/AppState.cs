/*
 * Holds a flat snapshot of match identity, player details, display settings and recovery lists as
 * public auto-properties. It is marked [Serializable] so that a whole instance can be written out
 * and read back. The class has no constructor, logic or validation, so every value is whatever the
 * caller last assigned. Reference-typed properties that are never assigned stay null.
 */
using System;
using System.Collections.Generic;

namespace FourteenOneEngine.Serialization
{
    /// <summary>
    /// Can be serialized into a file to restore application state in the future
    /// </summary>
    [Serializable]
    public class AppState
    {
        #region Match Identifiers Related Properties

        /// <summary>
        /// Plain string with no format or uniqueness check here; if never set it is null.
        /// </summary>
        public string Match_Unique_Id { get; set; }

        #endregion

        #region Top/Left properties of Controls Board

        /// <summary>
        /// Doubles default to 0 when never set, so a state without a stored position yields a top
        /// and left of 0,0.
        /// </summary>
        public double ControlBoardTop { get; set; }
        public double ControlBoardLeft { get; set; }

        #endregion


        #region Player related properties

        // P1
        // ------
        public string P1_Name { get; set; }
        public string P1_Country { get; set; }
        public string P1_Nick { get; set; }
        public string P1_RankHcp { get; set; }

        /// <summary>
        /// Nullable, so an unset value stays null and is kept apart from an explicit 0; P2_GoingTo
        /// behaves the same way.
        /// </summary>
        public int? P1_GoingTo { get; set; }

        // P2
        // ------
        public string P2_Name { get; set; }
        public string P2_Country { get; set; }
        public string P2_Nick { get; set; }
        public string P2_RankHcp { get; set; }

        public int? P2_GoingTo { get; set; }

        #endregion


        #region Basic Match Information

        /// <summary>
        /// Kept as display strings rather than date or time types, so nothing is parsed or
        /// format-checked when these are stored.
        /// </summary>
        public string PresentedMatchStartTime { get; set; }
        public string PresentedMatchDate { get; set; }

        public string EventText { get; set; }
        public string AdditionalText { get; set; }

        #endregion


        #region Settings related to match controls

        public MatchControlsMode InputMode { get; set; }

        public bool AutoSaveMatchAtConclusion { get; set; }
        public bool AutoStartTimerOnPlayerChange { get; set; }
        public bool ScoreboardsScreenshotsEnabled { get; set; }

        #endregion

        #region Settings related to presentation boards

        /// <summary>
        /// Like every bool in this class, this is false when never assigned.
        /// </summary>
        public bool ShowCountdownToMatchStart { get; set; }
        public bool ShowAdditionalText { get; set; }
        public bool ShowCountryFlagOnPresentationBoards { get; set; }
        public string SelectedPresentationLogoValue { get; set; }

        #endregion

        #region Settings related to Scoreboards & FullScreen boards

        // ------ Scoreboards Related (Not matching FullScreen Boards Related)
        public bool ShowCountryFlags { get; set; }
        public bool ShowNickname { get; set; }
        public bool ShowRankingHandicap { get; set; }
        public bool ShowShotTimer { get; set; }
        public bool ShowShotTimerConditional { get; set; }
        /// <summary>
        /// No range or unit is enforced here; any long, including a negative one, is stored as
        /// given. ShowPlayingForThreshold is handled the same way.
        /// </summary>
        public long ShowShotTimerThreshold { get; set; }
        public bool ShowShotTimeAverage { get; set; }
        public bool ShowShotTimeAverageBetweenRack { get; set; }
        public bool ShowMatchDuration { get; set; }
        public bool ShowMatchDurationBetweenRack { get; set; }
        public bool EnablePointerCanvas { get; set; }

        // ------ Scoreboards Specific (no complement in FullScreen boards)
        public byte[] PointerColor { get; set; }
        public bool ShowPlayingFor { get; set; }
        public bool ShowPlayingForConditional { get; set; }
        public long ShowPlayingForThreshold { get; set; }

        // ------ FullScreen Boards (No Scoreboard complements)
        public bool ShowStatsDependentOnShotTime { get; set; }
        public bool ShowStatsDependentOnShotIntent { get; set; }
        public bool ShowMatchDurationOnStatsBoards { get; set; }
        /// <summary>
        /// Stored as any int; no lower bound such as zero is checked here.
        /// </summary>
        public int MinRunForInclusionInRunsStat { get; set; }
        public string SelectedStatsLogoValue { get; set; }

        // ------ Fullscreen boards (across all fullscreen boards)
        public bool ShowCountryFlagsOnFullScreenBoards { get; set; }
        public bool ShowShotTimerOnFullScreenBoards { get; set; }
        public bool ShowMatchDurationOnFullScreenBoards { get; set; }
        public bool ShowShotTimeAverageOnFullScreenBoards { get; set; }
        public bool ShowStatsDependentOnShotIntentOnFullScreenBoards { get; set; }

        #endregion

        #region State For Auto Recovery
        /// <summary>
        /// These three lists have no initializer, so they are null until assigned; code reading a
        /// restored state has to allow for null as well as empty lists.
        /// </summary>
        public List<MatchElement> Elements { get; set; }
        public List<Redoable> RedoableElements { get; set; }
        public List<ScoreboardState> Scoreboards { get; set; }
        public bool PointerCanvasToolWindowOpened { get; set; }
        #endregion
    }
}
