/*
 * Tests two support pieces: the evented stopwatch behind the shot timer, and the country list
 * behind the flags.
 */
using System;
using System.Linq;
using System.Threading;
using FourteenOneEngine.Resources;
using FourteenOneEngine.Util;
using Xunit;

namespace FourteenOne.Tests
{
	public class ProgramSupportTests
	{
		[Fact]
		public void ShotTimerRestartsFromARecordedShotTime()
		{
			var timer = new EventedStopwatch();
			int changes = 0;
			timer.StateChanged += () => changes++;

			timer.Start();
			Thread.Sleep(20);
			// ResetWithOffset is expected to stop the timer and set its elapsed time to the
			// offset, so the next Start continues from a recorded shot time.
			timer.ResetWithOffset(TimeSpan.FromSeconds(42));
			Assert.False(timer.IsRunning);
			Assert.Equal(TimeSpan.FromSeconds(42), timer.Elapsed);

			timer.Start();
			Thread.Sleep(20);
			Assert.True(timer.Elapsed > TimeSpan.FromSeconds(42));
			timer.Restart();
			Assert.True(timer.Elapsed < TimeSpan.FromSeconds(1));
			timer.Reset();
			Assert.Equal(TimeSpan.Zero, timer.Elapsed);
			// Five calls change state (two Starts, ResetWithOffset, Restart and Reset), and the
			// count expects one event from each.
			Assert.Equal(5, changes);
		}

		[Fact]
		public void CountriesAreFoundByTheirCode()
		{
			var countries = new Flags().CountryInfos;

			// Codes must be unique three-letter keys, each also listed among its own
			// abbreviations.
			Assert.Equal(countries.Count, countries.Select(c => c.Code).Distinct().Count());
			Assert.All(countries, c => Assert.Equal(3, c.Code.Length));
			Assert.All(countries, c => Assert.Contains(c.Code, c.Abbrevs));
			Assert.Equal("Ulster", countries.Single(c => c.Code == "ULS").Name);
			Assert.Contains("CA", countries.Single(c => c.Code == "CAN").Abbrevs);
		}
	}
}
