/*
 * A serializable snapshot of a match that BinarySerializer and PersistenceManager write and read
 * as one object graph. It holds the details of two players, the input mode, display text and the
 * element and redo lists.
 */
using System;
using System.Collections.Generic;

namespace FourteenOneEngine.Serialization
{
    [Serializable]
    public class MatchState
    {
        public LiveEventParameters LiveEvtParams { get; set; }
        public string Match_Unique_Id { get; set; }
        public string P1_Name { get; set; }
        public string P1_CountryCode { get; set; }
        public string P1_Nick { get; set; }
        public string P1_RankHcp { get; set; }
        /// <summary>
        /// The value is nullable, so a target can be absent for either player.
        /// </summary>
        public int? P1_GoingTo { get; set; }
        public string P2_Name { get; set; }
        public string P2_CountryCode { get; set; }
        public string P2_Nick { get; set; }
        public string P2_RankHcp { get; set; }
        public int? P2_GoingTo { get; set; }
        public MatchControlsMode InputMode { get; set; }
        public string PresentedMatchStartTime { get; set; }
        public string PresentedMatchDate { get; set; }
        public string EventText { get; set; }
        public string AdditionalText { get; set; }
        /// <summary>
        /// BinaryFormatter serializes these lists with the object, so every MatchElement and
        /// Redoable in them must be serializable too.
        /// </summary>
        public List<MatchElement> Elements { get; set; }
        public List<Redoable> RedoableElements { get; set; }
    }
}
