/*
 * A serializable set of flags describing one live event: a foul, a three-foul penalty, a timer
 * change or a lost turn.
 */
using System;

namespace FourteenOneEngine.Serialization
{
    [Serializable]
    public class LiveEventParameters
    {
        // Fouls
        public bool IsPlayerFoulLiveEvent { get; set; }
        /// <summary>
        /// The player and count values are nullable, so an instance can leave them unset.
        /// </summary>
        public PlayerPositionTag? PlayerThatFouled { get; set; }
        public int? LiveFoulCount { get; set; }
        public bool IsPlayerThreeFoulPenaltyLiveEvent { get; set; }
        public PlayerPositionTag? PlayerThatGetsPanelty { get; set; }

        // Match Timer Events
        public bool IsTimeResumingLiveEvent { get; set; }
        public bool IsTimeRestartingLiveEvent { get; set; }
        public bool IsTimeStoppingLiveEvent { get; set; }
        /// <summary>
        /// Each timer action has its own flag, and nothing in this class stops several from being
        /// true together.
        /// </summary>
        public bool IsTimeResettingLiveEvent { get; set; }

        // Player turn losing event
        public bool IsPlayerTurnLosingEvent { get; set; }
    }
}
