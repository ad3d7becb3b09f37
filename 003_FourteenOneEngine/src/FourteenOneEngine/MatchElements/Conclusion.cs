/*
 * Records how a match ended as a serializable match element: a conclusion type, the player it
 * applies to, and the end time. It moves no points, reports that player, and returns its
 * conclusion type as the meta event type. The ISerializable constructor reads the same three keys
 * that GetObjectData writes.
 */
using System;
using System.Runtime.Serialization;

namespace FourteenOneEngine.MatchElements {
  [Serializable]
  public class Conclusion : MatchElement, ISerializable {
    // WINS, FORFEITS or IS_DISQUALIFIED
    private MetaPlayEventType _conclusionType;
    private PlayerPositionTag _player;
    public DateTime MatchEndTime { get; private set; }

    public Conclusion(MetaPlayEventType conclusionType, PlayerPositionTag player, DateTime matchEndTime) {
      this._conclusionType = conclusionType;
      this._player = player;
      this.MatchEndTime = matchEndTime;
    }

    // ISerializable constructor
    public Conclusion(SerializationInfo info, StreamingContext context) {
      // The stored keys "ConclusionType" and "Player" differ from the field names, so these reads
      // and the writes in GetObjectData must change together.
      this._conclusionType = (MetaPlayEventType)info.GetValue("ConclusionType", typeof(MetaPlayEventType));
      this._player = (PlayerPositionTag)info.GetValue("Player", typeof(PlayerPositionTag));
      this.MatchEndTime = (DateTime)info.GetValue("MatchEndTime", typeof(DateTime));
    }

    // ISerializable method
    public void GetObjectData(SerializationInfo info, StreamingContext context) {
      // Writes the keys that the ISerializable constructor reads back.
      info.AddValue("ConclusionType", this._conclusionType);
      info.AddValue("Player", this._player);
      info.AddValue("MatchEndTime", this.MatchEndTime);
    }

    public override ScoreChange GetScoreChange() {
      // Ending a match moves no points.
      return ScoreChange.NONE;
    }
    public override PlayerPositionTag? GetAssociatedPlayer() {
      return this._player;
    }
    public override MetaPlayEventType GetMetaPlayEventType() {
      return this._conclusionType;
    }
    public override string ToString() {
      // "f" is the standard full date with short time format, so the text follows the current
      // culture.
      return string.Format("Player {0}: {1} on {2:f}", this._player, this._conclusionType, this.MatchEndTime);
    }
  }
}
