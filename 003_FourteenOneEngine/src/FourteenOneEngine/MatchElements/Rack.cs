using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace FourteenOneEngine.MatchElements {
  [Serializable]
  public class Rack : MatchElement, ISerializable {
    private int _rackNumber;
    public List<RackEvent> AllEvents { get; private set; }

    public Rack(int rackNumber) {
      this._rackNumber = rackNumber;
      this.AllEvents = new List<RackEvent>();
    }

    // ISerializable constructor
    public Rack(SerializationInfo info, StreamingContext context) {
      this._rackNumber = (int)info.GetValue("RackNumber", typeof(int));
      this.AllEvents = (List<RackEvent>)info.GetValue("AllEvents", typeof(List<RackEvent>));
    }

    // ISerializable method
    public void GetObjectData(SerializationInfo info, StreamingContext context) {
      info.AddValue("RackNumber", this._rackNumber);
      info.AddValue("AllEvents", this.AllEvents);
    }

    /// <summary>
    /// The events made by a player, so without the RACK_ENDS event that closes the rack.
    /// </summary>
    public IEnumerable<RackEvent> AllEventsByPlayers {
      get { return AllEvents.Where(e => e.Player != null); }
    }

    public bool HasEventsByPlayers {
      get { return AllEventsByPlayers.Any(); }
    }

    public bool HasEvents {
      get { return AllEvents.Count > 0; }
    }

    public RackEvent LastEvent {
      get { return AllEvents.Last(); }
    }

    public bool HasEnded {
      get { return AllEvents.Any(e => e.EventType == PlayEventType.RACK_ENDS); }
    }

    public int PocketedBallsCount {
      get { return AllEvents.Sum(e => EventTypesData.Instance.BallsPocketedPerPlayEventType[e.EventType]); }
    }

    public void AddEvent(RackEvent rackEvent) {
      AllEvents.Add(rackEvent);
    }

    /// <summary>
    /// Removes and returns the newest event.
    /// </summary>
    public RackEvent RemoveEvent() {
      var rackEvent = LastEvent;
      AllEvents.RemoveAt(AllEvents.Count - 1);
      return rackEvent;
    }

    /// <summary>
    /// Each event's points go to its player; in-rack adjustments add their own changes.
    /// </summary>
    public override ScoreChange GetScoreChange() {
      return AllEvents.Select(e => e.EventType == PlayEventType.IN_RACK_ADJUSTMENT ? e.ScoreChangeParam : PointsOf(e)).Sum();
    }

    /// <summary>
    /// Only the points of pocketed balls, so fouls and adjustments stay out of the rack score.
    /// </summary>
    public ScoreChange GetScoreChangeFromBallsMade() {
      return AllEvents.Where(e => EventTypesData.Instance.BallMakingEventTypes.Contains(e.EventType)).Select(PointsOf).Sum();
    }

    private static ScoreChange PointsOf(RackEvent rackEvent) {
      int points = EventTypesData.Instance.PointsPerPlayEventType[rackEvent.EventType];
      if (rackEvent.Player == PlayerPositionTag.ONE)
        return new ScoreChange(points, 0);
      if (rackEvent.Player == PlayerPositionTag.TWO)
        return new ScoreChange(0, points);
      return ScoreChange.NONE;
    }

    public override MetaPlayEventType GetMetaPlayEventType() {
      return MetaPlayEventType.RACK;
    }
    public override PlayerPositionTag? GetAssociatedPlayer() {
      return null;
    }
    public override string ToString() {
      return string.Format("Rack #{0}", this._rackNumber);
    }
  }
}
