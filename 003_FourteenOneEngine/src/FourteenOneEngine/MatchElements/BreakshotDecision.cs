/*
 * Records, as a serializable match element, which player made the breakshot choice and whether
 * they took or gave the break. It moves no points. It reports that player as its associated player
 * and its decision as its meta event type. It round-trips through the ISerializable constructor
 * and GetObjectData under the keys PlayerTakingDecision and Decision.
 */
using System;
using System.Runtime.Serialization;

namespace FourteenOneEngine.MatchElements {
  [Serializable]
  public class BreakshotDecision : MatchElement, ISerializable {
    public PlayerPositionTag PlayerTakingDecision { get; private set; }
    /// <summary>
    /// TAKE_BREAKSHOT or GIVE_BREAKSHOT.
    /// </summary>
    public MetaPlayEventType Decision { get; private set; }

    public BreakshotDecision(PlayerPositionTag playerTakingDecision, MetaPlayEventType decision) {
      this.PlayerTakingDecision = playerTakingDecision;
      this.Decision = decision;
    }

    // ISerializable constructor
    public BreakshotDecision(SerializationInfo info, StreamingContext context) {
      // These keys must match the ones GetObjectData writes, or reading the element back fails.
      this.PlayerTakingDecision = (PlayerPositionTag)info.GetValue("PlayerTakingDecision", typeof(PlayerPositionTag));
      this.Decision = (MetaPlayEventType)info.GetValue("Decision", typeof(MetaPlayEventType));
    }

    // ISerializable method
    public void GetObjectData(SerializationInfo info, StreamingContext context) {
      info.AddValue("PlayerTakingDecision", this.PlayerTakingDecision);
      info.AddValue("Decision", this.Decision);
    }

    public override ScoreChange GetScoreChange() {
      // A decision moves no points, so it gives the empty change.
      return ScoreChange.NONE;
    }
    public override PlayerPositionTag? GetAssociatedPlayer() {
      return this.PlayerTakingDecision;
    }
    public override MetaPlayEventType GetMetaPlayEventType() {
      return this.Decision;
    }
    public override string ToString() {
      // Any decision other than TAKE_BREAKSHOT prints "give", for example "Player ONE chose to
      // take the break".
      return string.Format("Player {0} chose to {1} the break", this.PlayerTakingDecision,
        this.Decision == MetaPlayEventType.TAKE_BREAKSHOT ? "take" : "give");
    }
  }
}
