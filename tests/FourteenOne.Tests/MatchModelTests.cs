/*
 * Exercises the engine's match model: racks built from rack events and scored per player, the meta
 * elements that describe a match's lag, break choice and ending, and a binary round trip of a
 * whole match state. Two helpers keep racks and shots short to write. Every test builds its own
 * objects and checks them through public members only. The serializer test compares the original
 * and the copy element by element.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using FourteenOneEngine;
using FourteenOneEngine.MatchElements;
using FourteenOneEngine.Serialization;
using Xunit;

namespace FourteenOne.Tests
{
	public class MatchModelTests
	{
		/// <summary>
		/// Builds rack number 1 and adds the events in the given order, so the last argument is the
		/// newest event that undo removes first.
		/// </summary>
		private static Rack RackWith(params RackEvent[] events)
		{
			var rack = new Rack(1);
			foreach (var e in events)
				rack.AddEvent(e);
			return rack;
		}

		/// <summary>
		/// Every shot is a Make with a fixed 12-second shot time, which the serialization test
		/// later expects to find unchanged in the copy.
		/// </summary>
		private static RackEvent Shot(PlayEventType type, PlayerPositionTag player)
		{
			return new RackEvent(type, ShotIntent.Make, player, TimeSpan.FromSeconds(12));
		}

		[Fact]
		public void RackScoresEachPlayersEventsAndAdjustments()
		{
			var rack = RackWith(
				Shot(PlayEventType.POCKET_5_BALLS, PlayerPositionTag.ONE),
				Shot(PlayEventType.FOUL, PlayerPositionTag.ONE),
				Shot(PlayEventType.POCKET_3_BALLS, PlayerPositionTag.TWO),
				new RackEvent(PlayEventType.BREAK_FOUL, PlayerPositionTag.TWO),
				new RackEvent(PlayEventType.IN_RACK_ADJUSTMENT, new ScoreChange(2, -1), "referee"));

			// ONE's 5 balls plus the adjustment's 2 make 7, so the expected 6 takes one point for
			// the foul; TWO's 3 balls less the adjustment's 1 make 2, so the expected 0 takes two
			// for the break foul.
			Assert.Equal(new ScoreChange(6, 0), rack.GetScoreChange());
			// Counting balls alone leaves out both fouls and the adjustment.
			Assert.Equal(new ScoreChange(5, 3), rack.GetScoreChangeFromBallsMade());
			Assert.Equal(8, rack.PocketedBallsCount);
			// Five events were added but only four belong to players; the referee's adjustment is
			// not among them.
			Assert.Equal(4, new List<RackEvent>(rack.AllEventsByPlayers).Count);
		}

		[Fact]
		public void RackEndsWithItsRackEndsEventAndUndoesNewestFirst()
		{
			var rack = RackWith(Shot(PlayEventType.POCKET_4_BALLS, PlayerPositionTag.TWO));
			Assert.False(rack.HasEnded);

			// RACK_ENDS has no player, so it ends the rack without joining the player events
			// checked below.
			var end = new RackEvent(PlayEventType.RACK_ENDS);
			rack.AddEvent(end);
			Assert.True(rack.HasEnded);
			Assert.True(rack.HasEventsByPlayers);
			Assert.Equal(PlayEventType.POCKET_4_BALLS, new List<RackEvent>(rack.AllEventsByPlayers)[0].EventType);
			Assert.Same(end, rack.LastEvent);

			// Removal returns the newest event first, and the rack counts as open again once its
			// end event is gone.
			Assert.Same(end, rack.RemoveEvent());
			Assert.False(rack.HasEnded);
			rack.RemoveEvent();
			Assert.False(rack.HasEvents);
			Assert.False(rack.HasEventsByPlayers);
			Assert.Equal(ScoreChange.NONE, rack.GetScoreChange());
		}

		[Fact]
		public void ElementsNameTheirTypeAndPlayer()
		{
			var end = new DateTime(2026, 5, 1, 20, 30, 0);
			// Each tuple pairs an element with the meta type, player and text it should report;
			// none of these elements carries a score.
			var cases = new (MatchElement element, MetaPlayEventType type, PlayerPositionTag? player, string text)[]
			{
				(new Rack(3), MetaPlayEventType.RACK, null, "Rack #3"),
				(new Lag(PlayerPositionTag.TWO), MetaPlayEventType.WINS_LAG, PlayerPositionTag.TWO, "Player TWO wins the lag"),
				(new BreakshotDecision(PlayerPositionTag.ONE, MetaPlayEventType.GIVE_BREAKSHOT), MetaPlayEventType.GIVE_BREAKSHOT, PlayerPositionTag.ONE, "Player ONE chose to give the break"),
				(new Conclusion(MetaPlayEventType.FORFEITS, PlayerPositionTag.TWO, end), MetaPlayEventType.FORFEITS, PlayerPositionTag.TWO, string.Format("Player TWO: FORFEITS on {0:f}", end)),
			};
			foreach (var c in cases)
			{
				Assert.Equal(c.type, c.element.GetMetaPlayEventType());
				Assert.Equal(c.player, c.element.GetAssociatedPlayer());
				Assert.Equal(ScoreChange.NONE, c.element.GetScoreChange());
				// The Conclusion's expected text uses the same {0:f} format as the element, so the
				// culture-dependent date wording matches on both sides.
				Assert.Equal(c.text, c.element.ToString());
			}
			Assert.Equal(end, new Conclusion(MetaPlayEventType.WINS, PlayerPositionTag.ONE, end).MatchEndTime);
		}

		[Fact]
		public void MatchStateSurvivesTheLanFormat()
		{
			var start = new DateTime(2026, 5, 1, 19, 0, 0);
			var rack = RackWith(Shot(PlayEventType.POCKET_2_BALLS, PlayerPositionTag.ONE), new RackEvent(PlayEventType.RACK_ENDS));
			var state = new MatchState
			{
				Match_Unique_Id = "m-1",
				P1_Name = "Ann",
				P2_GoingTo = 100,
				InputMode = MatchControlsMode.RackByRack,
				LiveEvtParams = new LiveEventParameters { IsPlayerFoulLiveEvent = true, PlayerThatFouled = PlayerPositionTag.TWO, LiveFoulCount = 2 },
				Elements = new List<MatchElement>
				{
					new MatchStart(start),
					new Lag(PlayerPositionTag.ONE),
					new BreakshotDecision(PlayerPositionTag.ONE, MetaPlayEventType.TAKE_BREAKSHOT),
					rack,
					new Adjustment(3, -2, "table", false),
					new Conclusion(MetaPlayEventType.WINS, PlayerPositionTag.ONE, start.AddHours(2)),
				},
				RedoableElements = new List<Redoable> { Shot(PlayEventType.FOUL, PlayerPositionTag.TWO), new Rack(2) },
			};

			var serializer = new BinarySerializer();
			var copy = serializer.DeserializeMatchState(serializer.SerializeMatchState(state));

			Assert.Equal("m-1", copy.Match_Unique_Id);
			Assert.Equal(100, copy.P2_GoingTo);
			Assert.Equal(MatchControlsMode.RackByRack, copy.InputMode);
			Assert.Equal(PlayerPositionTag.TWO, copy.LiveEvtParams.PlayerThatFouled);
			Assert.Equal(state.Elements.Count, copy.Elements.Count);
			// Elements are compared by type, text, player and score rather than by reference.
			for (int i = 0; i < state.Elements.Count; i++)
			{
				Assert.IsType(state.Elements[i].GetType(), copy.Elements[i]);
				Assert.Equal(state.Elements[i].ToString(), copy.Elements[i].ToString());
				Assert.Equal(state.Elements[i].GetAssociatedPlayer(), copy.Elements[i].GetAssociatedPlayer());
				Assert.Equal(state.Elements[i].GetScoreChange(), copy.Elements[i].GetScoreChange());
			}
			// Index 3 is the rack in the list above; its shot time, intent and player-less end
			// event must survive.
			var copiedRack = (Rack)copy.Elements[3];
			Assert.True(copiedRack.HasEnded);
			Assert.Equal(TimeSpan.FromSeconds(12), copiedRack.AllEvents[0].EventTimeSpan);
			Assert.Equal(ShotIntent.Make, copiedRack.AllEvents[0].Intent);
			Assert.Null(copiedRack.AllEvents[1].Player);
			var redo = (RackEvent)copy.RedoableElements[0];
			Assert.Equal(PlayerPositionTag.TWO, redo.Player);
			Assert.Equal(redo.ToString(), state.RedoableElements[0].ToString());
			Assert.IsType<Rack>(copy.RedoableElements[1]);

			// Discovery info has its own pair of methods, checked here with an InterestInfo.
			var interest = serializer.DeserializeDiscoveryInfo(serializer.SerializeDiscoveryInfo(new InterestInfo { IsInterested = true, CreationTime = start }));
			Assert.True(interest.IsInterested);
			Assert.Equal(start, interest.CreationTime);

			// Bytes that hold anything but the program's own kinds of data are refused.
			byte[] foreign;
			// A System.Version written by BinaryFormatter is a well-formed stream, so the refusal
			// comes from the kind of object it holds, not from broken bytes.
			using (var stream = new MemoryStream())
			{
				new BinaryFormatter().Serialize(stream, new Version(1, 2));
				foreign = stream.ToArray();
			}
			Assert.Throws<SerializationException>(() => serializer.DeserializeMatchState(foreign));
			Assert.Throws<SerializationException>(() => serializer.DeserializeDiscoveryInfo(foreign));
		}
	}
}
