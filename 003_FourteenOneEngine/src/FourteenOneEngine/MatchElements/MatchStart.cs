/*
 * Marks the start of a match by its start time; it changes no score, belongs to no player and
 * reports the match-starts event type. Its one field is serialized under a single key that the
 * serialization constructor reads back.
 */
using System;
using System.Runtime.Serialization;

namespace FourteenOneEngine.MatchElements {
  [Serializable]
  public class MatchStart : MatchElement, ISerializable {
    public DateTime MatchStartTime { get; private set; }

    public MatchStart(DateTime matchStartTime) {
      this.MatchStartTime = matchStartTime;
    }

    // ISerializable constructor
    public MatchStart(SerializationInfo info, StreamingContext context) {
      this.MatchStartTime = (DateTime)info.GetValue("MatchStartTime", typeof(DateTime));
    }

    // ISerializable method
    public void GetObjectData(SerializationInfo info, StreamingContext context) {
      info.AddValue("MatchStartTime", this.MatchStartTime);
    }

    public override ScoreChange GetScoreChange() {
      return ScoreChange.NONE;
    }
    public override PlayerPositionTag? GetAssociatedPlayer() {
      return null;
    }
    public override MetaPlayEventType GetMetaPlayEventType() {
      return MetaPlayEventType.MATCH_STARTS;
    }
    public override string ToString() {
      // The f specifier gives the full date with a short time in the current culture's pattern.
      return string.Format("Match starts on {0:f}", this.MatchStartTime);
    }
  }
}
