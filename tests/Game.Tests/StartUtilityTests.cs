/*
 * Checks three start-part utilities against fixed inputs. The first is the server-fed game clock:
 * it keeps counting frame time even with the time scale at zero, and it is fetched again on
 * resume. The second is the level lookup over the experience table, and the third is the
 * seconds-to-clock-string formatter.
 */
using System;
using DinosaurLib;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// The utilities of the start part that have rules of their own.
	public class StartUtilityTests
	{
		[Fact]
		public void ServerClockGoesOnWithTheFramesAndIsRefetchedOnResume()
		{
			EngineLoop.Reset();
			var server = TestServer.Server;
			var serverNow = new DateTime(2026, 3, 1, 12, 0, 0);
			var clock = server.Clock;
			// The shared server's clock is pinned so the fetched time is known, and it is restored
			// in the finally block.
			server.Clock = () => serverNow;
			try
			{
				new GameObject("DinoDateTimeReceiver").AddComponent<DinoDateTime>();
				Assert.True(DinoDateTime.getFlag);
				EngineLoop.RunSeconds(90f);
				Assert.InRange((DinoDateTime.GetDinosaurPstTime() - serverNow).TotalSeconds, 89.9, 90.1);
				// Game time stopped (as while the Facebook page is up) does not stop the clock.
				Time.timeScale = 0f;
				EngineLoop.RunSeconds(30f);
				Time.timeScale = 1f;
				Assert.InRange((DinoDateTime.GetDinosaurPstTime() - serverNow).TotalSeconds, 119.9, 120.1);

				EngineLoop.Pause(true);
				Assert.False(DinoDateTime.getFlag);
				// The server moves three hours during the pause, and the value read after resume
				// equals it exactly.
				serverNow = serverNow.AddHours(3);
				EngineLoop.Pause(false);
				Assert.True(DinoDateTime.getFlag);
				Assert.Equal(serverNow, DinoDateTime.GetDinosaurPstTime(true));
			}
			finally { server.Clock = clock; }
		}

		[Fact]
		public void PlayerLevelComesFromTheExpTable()
		{
			DApiReceiverData.masterPlayerLvUpTotalExpeLists = new[] {
				new MasterPlayerLvUpTotalExp { level = 1, nesExp = 0 },
				new MasterPlayerLvUpTotalExp { level = 2, nesExp = 100 },
				new MasterPlayerLvUpTotalExp { level = 3, nesExp = 250 },
			};
			Assert.Equal(1, CalcPlayerLv.CalcLv(99));
			Assert.Equal(2, CalcPlayerLv.CalcLv(100));
			Assert.Equal(3, CalcPlayerLv.CalcLv(1000));
			// Level 2 starts at 100, so 120 gives 20; the next level needs 250 - 100 = 150; level
			// 3 is the table's last, giving -1.
			Assert.Equal(20, CalcPlayerLv.CalcNowExp(2, 120));
			Assert.Equal(150, CalcPlayerLv.CalcNextExp(2));
			Assert.Equal(-1, CalcPlayerLv.CalcNextExp(3));
		}

		[Fact]
		public void SecondsAreShownAsHoursMinutesSeconds()
		{
			Assert.Equal("01:02:05", CalcDateTime.IntToString(3725));
			// Hours do not wrap at 24: 90061 s is 25 h 1 min 1 s.
			Assert.Equal("25:01:01", CalcDateTime.IntToString(90061));
		}
	}
}
