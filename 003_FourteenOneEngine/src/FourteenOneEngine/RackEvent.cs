/*
 * Records one event of a rack as a serializable value: a play by a player, a shot with its intent
 * and time, or a score adjustment. It also renders the event as one fixed-width log line. Each
 * constructor fills only the fields its kind of event needs and leaves the rest at null, zero or
 * default. Serialization writes and reads the six properties under matching key strings, so
 * renaming a key on one side breaks the other.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using ca.veltania;
using FourteenOneEngine;

namespace FourteenOneEngine {

    [Serializable]
    public class RackEvent : Redoable, ISerializable {

	public PlayerPositionTag? Player {get; private set;}
	public PlayEventType EventType {get; private set;}
	public ShotIntent? Intent {get; private set;}
	public ScoreChange ScoreChangeParam {get; private set;}
	public string Explanation {get; private set;}
	public TimeSpan EventTimeSpan {get; private set;}

	/// <summary>
	/// Deserialization constructor: reads back the six values that GetObjectData writes, under the
	/// same keys.
	/// </summary>
	public RackEvent(SerializationInfo info, StreamingContext context)
	{
	    Player = (PlayerPositionTag?) info.GetValue("Player", typeof(PlayerPositionTag?));
	    EventType = (PlayEventType) info.GetValue("EventType", typeof(PlayEventType));
	    Intent = (ShotIntent?) info.GetValue("Intent", typeof(ShotIntent));
	    ScoreChangeParam = (ScoreChange) info.GetValue("ScoreChangeParam", typeof(ScoreChange));
	    Explanation = (string) info.GetValue("Explanation", typeof(string));
	    EventTimeSpan = (TimeSpan) info.GetValue("EventTimeSpan", typeof(TimeSpan));
	}

	public new void GetObjectData(SerializationInfo info, StreamingContext context) {
	    info.AddValue("Player", Player);
	    info.AddValue("EventType", EventType);
	    info.AddValue("Intent", Intent);
	    info.AddValue("ScoreChangeParam", ScoreChangeParam);
	    info.AddValue("Explanation", Explanation);
	    info.AddValue("EventTimeSpan", EventTimeSpan);
	}

	public RackEvent(PlayEventType evt) {
	    EventType = evt;
	    Intent = null;
	    Player = null;
	    EventTimeSpan = TimeSpan.Zero;
	}

	public RackEvent(PlayEventType evt, PlayerPositionTag pl) {
	    EventType = evt;
	    Intent = null;
	    Player = pl;
	    EventTimeSpan = TimeSpan.Zero;
	    Explanation = null;
	}

	public RackEvent(PlayEventType evt, ShotIntent intent, PlayerPositionTag pl, TimeSpan evtTimeSpan) {
	    EventType = evt;
	    Intent = intent;
	    Player = pl;
	    EventTimeSpan = evtTimeSpan;
	    Explanation = null;
	}

        /// <summary>
        /// Used for score adjustments. Player is not assigned and stays null, so ToString shows
        /// '---' for the player.
        /// </summary>
        public RackEvent(PlayEventType evt, ScoreChange scoreChangeParam, string explanation) {
	    EventType = evt;
	    Intent = null;
	    ScoreChangeParam = scoreChangeParam;
	    EventTimeSpan = TimeSpan.Zero;
	    Explanation = explanation;
	}

	public override string ToString() {
	    int score1 = 0;
	    int score2 = 0;

	    // Adjustments carry explicit per-player points. Every other event puts the table's points
	    // for its type in the acting player's column, and a null Player leaves both columns at
	    // zero.
	    if (EventType == PlayEventType.IN_RACK_ADJUSTMENT) {
		score1 = ScoreChangeParam.ForPlayer(PlayerPositionTag.ONE);
		score2 = ScoreChangeParam.ForPlayer(PlayerPositionTag.TWO);
	    } else {
		if (Player == PlayerPositionTag.ONE)
		    score1 = EventTypesData.Instance.PointsPerPlayEventType[EventType];
		if (Player == PlayerPositionTag.TWO)
		    score2 = EventTypesData.Instance.PointsPerPlayEventType[EventType];		
	    }

	    // Columns are time as m:ss.f, then player padded to 4, intent to 9, type to 21, then the
	    // two scores. The +#;-#; format prints positives as +N, negatives as -N and zero as
	    // blanks, so a 1-point play by player ONE ends ' +1|   '.
	    return String.Format("{0:m\\:ss\\.f}  Player {1,-4} {2,-9} {3,-21} {4,3:+#;-#;  }|{5,-3:+#;-#;  }",
				 EventTimeSpan, (Player == null ? "---" : Player.ToString()), Intent, EventType, score1, score2);

	}
    } //class RackEvent
} //namespace FourteenOneEngine
