/*
 * A serializable match element that names the player who won the lag. It carries no points and
 * always reports WINS_LAG.
 */
using System;
using System.Runtime.Serialization;

namespace FourteenOneEngine.MatchElements {
  [Serializable]
  public class Lag : MatchElement, ISerializable {
    public PlayerPositionTag Winner { get; private set; }

    public Lag(PlayerPositionTag winner) {
      this.Winner = winner;
    }

    // ISerializable constructor
    public Lag(SerializationInfo info, StreamingContext context) {
      // Reads the key "Winner", which GetObjectData writes.
      this.Winner = (PlayerPositionTag)info.GetValue("Winner", typeof(PlayerPositionTag));
    }

    // ISerializable method
    public void GetObjectData(SerializationInfo info, StreamingContext context) {
      info.AddValue("Winner", this.Winner);
    }

    public override ScoreChange GetScoreChange() {
      return ScoreChange.NONE;
    }
    public override PlayerPositionTag? GetAssociatedPlayer() {
      return this.Winner;
    }
    public override MetaPlayEventType GetMetaPlayEventType() {
      // The event type is fixed, so it is not stored when the element is serialized.
      return MetaPlayEventType.WINS_LAG;
    }
    public override string ToString() {
      return string.Format("Player {0} wins the lag", this.Winner);
    }
  }
}
