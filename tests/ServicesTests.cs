/*
 * Checks the game's sign-in, score submission and local notification by driving the whole game
 * through the GameTest helpers and reading what it writes to the console. A sign-in that fails at
 * one start is not tried again at the next start, but the leaderboards and achievements buttons
 * try it each time they are pressed. Level and world scores are submitted as soon as they are
 * reached. The first level-up schedules one daily local notification, and a restart schedules it
 * again without adding a second. Log wraps any action so the messages each step prints can be
 * searched.
 */
using System;
using System.IO;
using UnityEngine;
using VoxelBusters.NativePlugins;
using Xunit;

namespace Tests
{
    /// <summary>Leaderboards and achievements on the platform where nobody is signed in, and the local notification.</summary>
    public class ServicesTests : GameTest
    {
        /// <summary>What the game logs while the action runs.</summary>
        static string Log(Action action)
        {
            // Console output goes to a StringWriter and is restored in finally, so an action that
            // throws still leaves Console.Out as it was for later tests.
            var old = Console.Out;
            var w = new StringWriter();
            Console.SetOut(w);
            try { action(); } finally { Console.SetOut(old); }
            return w.ToString();
        }

        [Fact]
        public void AFailedSignInIsNotRetriedAtStartButTheLeaderboardsAndAchievementsButtonsRetryIt()
        {
            // This message is printed at each sign-in attempt, so whether it appears in a captured
            // log tells whether sign-in was tried.
            const string tries = "GC Authenticating";
            // The flag is already 1 when the test begins, so this Start must skip the automatic
            // attempt.
            Assert.Equal(1, PlayerPrefs.GetInt("skipAutoAuthentication"));
            string start = Log(() => Start());
            Assert.DoesNotContain(tries, start);
            Assert.Contains("Google Play Game Services activated", start);
            // Not signed in, opponents come from the built-in players.
            Assert.Equal(7, engine.leaderboardsAccessor.sortedPlayers.Count);

            Press("Options");
            // One press submits the current level and coins, tries to sign in, then shows the
            // boards.
            string log = Log(() => Press("Leaderboards"));
            Assert.Contains("Submiting: LEVEL 1", log);
            Assert.Contains("Submiting: COINS 0", log);
            Assert.Contains(tries, log);
            Assert.Contains("Showing leaderboards", log);
            Assert.Contains(tries, Log(() => Press("Achievements")));
            // After both retries the player is still not signed in.
            Assert.False(engine.leaderboardsAccessor.isSigned());

            // Cleared, the key lets the next start try again.
            PlayerPrefs.DeleteKey("skipAutoAuthentication");
            // With the key gone the start tries again, and the failed try writes the flag back to
            // 1.
            Assert.Contains(tries, Log(() => Start()));
            Assert.Equal(1, PlayerPrefs.GetInt("skipAutoAuthentication"));
        }

        [Fact]
        public void TheLevelAndWorldScoresAreSubmittedWhenReached()
        {
            // Making the Fisherman available and adding the Ocean's price in coins let the second
            // world be bought later in the test.
            vals.setFishAvailable(scene.Kind("Fisherman").dataId);
            vals.addCoins(scene.Worlds.aquariums[1].aquariumPrice);
            Start();
            // One huge energy gain and a single frame fill the level, so the level-up button can
            // be pressed.
            engine.environment.increaseEnergyAchieved(1e9f);
            EngineLoop.Step(Frame);
            // Going from level 1 to level 2 submits the new level straight away.
            Assert.Contains("Submiting: LEVEL 2", Log(() => Press("LevelUpButton")));
            Press("Collect");
            Press("TabWorlds");
            // Buying the second world submits the number of worlds owned, 2.
            Assert.Contains("Submiting: WORLDS 2", Log(() => Press("Ocean")));
        }

        [Fact]
        public void TheFirstLevelUpSchedulesTheNotificationAndLaterStartsScheduleItAgain()
        {
            var service = NPBinding.NotificationService;
            // The test starts with nothing scheduled, either in the game's own state or in the
            // notification service.
            Assert.False(engine.notifications.HasScheduled());
            Assert.Empty(service.ScheduledNotifications);

            engine.environment.increaseEnergyAchieved(1e9f);
            EngineLoop.Step(Frame);
            Press("LevelUpButton");
            Assert.True(engine.notifications.HasScheduled());
            // Exactly one notification is scheduled. It repeats daily and fires 3 to 6 seconds
            // from now, alerts are the registered type, and the "notif" pref records it.
            var n = Assert.Single(service.ScheduledNotifications);
            Assert.Equal(eNotificationRepeatInterval.DAY, n.RepeatInterval);
            Assert.InRange((n.FireDate - DateTime.Now).TotalSeconds, 3, 6);
            Assert.Equal(NotificationType.Alert, service.RegisteredTypes);
            Assert.Equal(1, PlayerPrefs.GetInt("notif"));

            // A second start schedules it again without adding another, so the service still holds
            // a single one.
            Start();
            Assert.True(engine.notifications.HasScheduled());
            Assert.Single(NPBinding.NotificationService.ScheduledNotifications);
        }
    }
}
