/*
 * Checks the engine's file persistence: a match state saved and loaded back, the results for a
 * missing, unreadable or foreign file, and the application state kept at its fixed place. Each
 * test instance gets its own folder under the temp path. The constructor creates that folder, and
 * Dispose deletes it with everything in it. The app-state test works outside that folder and puts
 * back whatever file it finds there.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using FourteenOneEngine;
using FourteenOneEngine.MatchElements;
using FourteenOneEngine.Serialization;
using Xunit;

namespace FourteenOne.Tests
{
	public class PersistenceTests : IDisposable
	{
		/// <summary>
		/// xUnit builds a new instance for every test, so the new GUID gives each test its own
		/// folder.
		/// </summary>
		private readonly string _folder = Path.Combine(Path.GetTempPath(), "FourteenOne.Tests." + Guid.NewGuid().ToString("N"));
		private readonly PersistenceManager _manager = new PersistenceManager();

		public PersistenceTests()
		{
			Directory.CreateDirectory(_folder);
		}

		public void Dispose()
		{
			Directory.Delete(_folder, true);
		}

		[Fact]
		public void SavedMatchLoadsBack()
		{
			var rack = new Rack(1);
			rack.AddEvent(new RackEvent(PlayEventType.POCKET_3_BALLS, ShotIntent.Make, PlayerPositionTag.TWO, TimeSpan.FromSeconds(9)));
			var state = new MatchState
			{
				P1_Name = "Ann",
				P2_Name = "Bob",
				P1_CountryCode = "ULS",
				Elements = new List<MatchElement> { new MatchStart(new DateTime(2026, 1, 2)), rack },
				RedoableElements = new List<Redoable> { new Conclusion(MetaPlayEventType.WINS, PlayerPositionTag.ONE, new DateTime(2026, 1, 3)) },
			};
			string file = Path.Combine(_folder, "match.dat");

			_manager.PersistMatch(file, state);
			// Saving twice to one path checks that an existing file is overwritten and still loads
			// as one match.
			_manager.PersistMatch(file, state);
			Assert.Equal(LoadingResult.OK, _manager.LoadMatch(file, out MatchState loaded));

			Assert.Equal("Bob", loaded.P2_Name);
			Assert.Equal("ULS", loaded.P1_CountryCode);
			// Element 1 is the rack, where TWO's three balls give (0, 3).
			Assert.Equal(new ScoreChange(0, 3), loaded.Elements[1].GetScoreChange());
			Assert.IsType<Conclusion>(loaded.RedoableElements[0]);
		}

		[Fact]
		public void MissingOrUnreadableMatchFilesAreReported()
		{
			// A file that does not exist gives NoHistory and leaves the out value null.
			Assert.Equal(LoadingResult.NoHistory, _manager.LoadMatch(Path.Combine(_folder, "none.dat"), out MatchState missing));
			Assert.Null(missing);

			string garbage = Path.Combine(_folder, "garbage.dat");
			File.WriteAllText(garbage, "not a match");
			// Plain text that holds no serialized data gives ErrorDeserializing.
			Assert.Equal(LoadingResult.ErrorDeserializing, _manager.LoadMatch(garbage, out MatchState unreadable));
			Assert.Null(unreadable);

			string foreign = Path.Combine(_folder, "foreign.dat");
			using (var stream = File.Create(foreign))
				new BinaryFormatter().Serialize(stream, new Version(1, 2));
			// A well-formed BinaryFormatter stream of a foreign type is rejected the same way.
			Assert.Equal(LoadingResult.ErrorDeserializing, _manager.LoadMatch(foreign, out MatchState refused));
			Assert.Null(refused);
		}

		[Fact]
		public void AppStateIsSavedAndRestored()
		{
			var state = new AppState
			{
				P1_Name = "Ann",
				P2_Country = "Ulster",
				InputMode = MatchControlsMode.RackByRack,
				ShowShotTimerThreshold = 45,
				PointerColor = new byte[] { 255, 1, 2, 3 },
				Elements = new List<MatchElement> { new MatchStart(new DateTime(2026, 1, 2)) },
				// A ScoreboardState reads its default opacity from the WPF view model, which
				// does not load under Mono; the boards' list stays empty here.
				Scoreboards = new List<ScoreboardState>(),
			};

			// The app state has one place, in the user's documents: whatever stands there is put
			// back afterwards.
			string file = _manager.GetAppStateFilePath();
			string folder = Path.GetDirectoryName(file);
			// The earlier bytes, or null when there was no file, decide what the finally block
			// does.
			byte[] previous = File.Exists(file) ? File.ReadAllBytes(file) : null;
			try
			{
				_manager.PersistAppState(state);
				Assert.True(File.Exists(_manager.GetAppStateFilePath()));
				Assert.Equal(LoadingResult.OK, _manager.LoadAppState(out AppState loaded));

				Assert.Equal("Ulster", loaded.P2_Country);
				Assert.Equal(MatchControlsMode.RackByRack, loaded.InputMode);
				Assert.Equal(45, loaded.ShowShotTimerThreshold);
				Assert.Equal(new byte[] { 255, 1, 2, 3 }, loaded.PointerColor);
				Assert.IsType<MatchStart>(loaded.Elements[0]);
				Assert.Empty(loaded.Scoreboards);
			}
			finally
			{
				if (previous != null)
				{
					File.WriteAllBytes(file, previous);
				}
				else
				{
					// With no earlier file, the test's file is deleted, and its folder only when
					// nothing else is left in it.
					File.Delete(file);
					if (Directory.GetFileSystemEntries(folder).Length == 0)
						Directory.Delete(folder);
				}
			}
		}
	}
}
