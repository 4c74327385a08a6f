/*
 * Checks what a restart keeps and the welcome-back reward for time away. Each test plays, then
 * calls Start, which rebuilds the scene on the same save folder, and asserts the restored state.
 * RestartAfter backdates the saved last play time first, so the reward sees a long absence without
 * any waiting.
 */
using System;
using UnityEngine;
using Xunit;
using Random = UnityEngine.Random;

namespace Tests
{
    /// <summary>Saves kept over a restart, and the welcome-back reward for the time away.</summary>
    public class SaveTests : GameTest
    {
        int Id(string kind) => scene.Kind(kind).dataId;
        bool Shown(string screen) => scene.VisibleScreens().Contains(screen);
        AquariumData Forest => scene.Worlds.aquariums[0];
        AquariumData Ocean => scene.Worlds.aquariums[1];

        void LevelUp()
        {
            // Enough energy to fill the bar at once; the frame lets the level-up button appear
            // before it is pressed.
            engine.environment.increaseEnergyAchieved(1e9f);
            EngineLoop.Step(Frame);
            Press("LevelUpButton");
            Press("Collect");
        }

        /// <summary>Restarts as if the last save was written the given time ago (the save holds a local file time).</summary>
        void RestartAfter(TimeSpan away)
        {
            // A local file time, the form the summary says the save holds.
            vals.lastPlayTime.setValue((object)DateTime.Now.Subtract(away).ToFileTime());
            Start();
        }

        [Fact]
        public void WhatWasPlayedSurvivesARestart()
        {
            vals.addCoins(100);
            Press("Lumberjack");
            Press("Lumberjack");
            LevelUp();
            Press("Bonuses");
            Press("SpinBonus");
            Press("SpinClose");
            Press("Options");
            Press("Music");
            Press("PinchZoom");
            Press("LanguageNext");
            Press("OptionsClose");
            Wait(1);
            engine.environment.increaseEnergyAchieved(0.3f);
            string coins = vals.getTotalCoins().ToString();
            float bar = engine.environment.getEnergyFactor();
            engine.onBackPressed();

            Start();
            var gui = scene.Gui;
            Assert.Equal(new[] { coins, "6", "2" }, new[] { gui.coinsCounter.text, gui.diamondsCounter.text, gui.levelLabel.text });
            Assert.Equal(2, vals.getFishCount(Id("Lumberjack")));
            Assert.Equal(2, engine.environment.getFishesNumber());
            Assert.True(vals.isFishAvailable(Id("Miner")));
            Assert.Equal(bar, engine.environment.getEnergyFactor(), 3);
            Assert.False(vals.getMusic() || vals.getPinchZoom() || scene.Sound.isPlayingMusic());
            Assert.Equal(SystemLanguage.Polish, vals.getStoredLanguage());
            Assert.Equal(2, vals.getRuns());
            // The free first spin was used and its cooldown (the second wait, 30 s) goes on.
            Assert.False(vals.hasInitialFreeBonus(BonusType.SPIN_WHEEL));
            // The spin's cooldown timer is still running after the restart.
            Assert.False(scene.SpinTimer.isAvailable());
            Press("Bonuses");
            Wait(0.5f);
            Assert.Contains("SpinBonusWait", scene.Buttons().Keys);
            // About 30 s minus the few seconds played and waited, so the remaining time still
            // reads 0:2x.
            Assert.StartsWith("0:2", scene.SpinTimer.getRemainingTime());
        }
        [Fact]
        public void EachWorldKeepsItsOwnBaseAndTheCurrentWorldIsRestored()
        {
            // Level, the Fisherman and enough coins for the Ocean are set directly, and Start then
            // reloads them from the save.
            vals.increaseLevel();
            vals.setFishAvailable(Id("Fisherman"));
            vals.addCoins(Ocean.aquariumPrice);
            Start();
            // Level 3 upgrades the base; with no creatures it is built at once.
            LevelUp();
            Wait(2);
            Assert.StartsWith("Base1", engine.environment.board.getCurrentBase().name);
            Press("TabWorlds");
            Press("Ocean");
            Press("NewWorldGo");
            Wait(0.5f);
            Assert.Same(Ocean.aquariumEnvironment, engine.environment);

            // After the restart the Ocean is current and keeps Base0, while the Forest keeps the
            // Base1 it was upgraded to.
            Start();
            Assert.Same(Ocean.aquariumEnvironment, engine.environment);
            Assert.StartsWith("Base0", engine.environment.board.getCurrentBase().name);
            Press("ChangeWorld");
            Press("SelectWorld0");
            Wait(0.5f);
            Assert.Same(Forest.aquariumEnvironment, engine.environment);
            Assert.StartsWith("Base1", engine.environment.board.getCurrentBase().name);
        }

        [Fact]
        public void WelcomeBackShowsTheIncomeForAtMostTwoHoursAwayAndPaysItOnCollect()
        {
            // 4 Miners earn 5 x 4 x 2 / 10 = 4 coins a second; 5 hours away count as 7200 s.
            vals.increaseFish(Id("Miner"), 4);
            // Worked case: 4 coins a second times the 7200 s cap gives 28800, shown as 28.8K and
            // doubled as 57.6K.
            RestartAfter(TimeSpan.FromHours(5));
            var gui = scene.Gui;
            Assert.True(Shown("RewardScreen"));
            Assert.Equal(new[] { "WELCOME BACK", "28.8K", "57.6K" }, new[] { gui.rewardTitle.text, gui.rewardVal.text, gui.doubledRewardVal.text });
            float bar = engine.environment.getEnergyFactor();
            Assert.True(bar > 0f);
            // Pressed between frames, so no creature's hit adds to the count.
            Assert.True(scene.Press("Collect"));
            // 10 is the starting balance, as the last test also shows.
            Assert.Equal(10 + 28800, (int)vals.getTotalCoins());
            Assert.False(Shown("RewardScreen"));
            // A second collect after the screen has closed pays nothing more.
            engine.onCollectRewardPressed();
            Assert.Equal(10 + 28800, (int)vals.getTotalCoins());

            // The start saved the play time and the bar: back at once, nothing more.
            Start();
            Assert.False(Shown("RewardScreen"));
            Assert.Equal(bar, engine.environment.getEnergyFactor(), 3);
        }

        [Fact]
        public void AClearedListOrMapHoldsNothingAfterwards()
        {
            // Standalone components on new objects; load(null) readies each before use.
            var list = new GameObject("List").AddComponent<StoredIntList>();
            var map = new GameObject("Map").AddComponent<StoredIntDictionary>();
            list.storeKey = "testList";
            map.storeKey = "testMap";
            list.load(null);
            map.load(null);
            list.setValue(new System.Collections.Generic.List<int> { 4, 8 });
            map.setValue(new System.Collections.Generic.Dictionary<int, int> { { 1, 2 } });
            list.clear();
            map.clear();
            // Saved after clearing and then reloaded, so the emptiness also holds for what was
            // written.
            list.save();
            map.save();
            Assert.Empty((System.Collections.IEnumerable)list.getValue());
            Assert.Empty((System.Collections.IEnumerable)map.getValue());
            list.load(null);
            Assert.Empty((System.Collections.IEnumerable)list.getValue());
        }

        [Fact]
        public void WelcomeBackDoublesThroughARewardedVideo()
        {
            vals.increaseFish(Id("Miner"), 4);
            // Three hours also exceed the two-hour cap, so the doubled reward is 2 × 28800.
            RestartAfter(TimeSpan.FromHours(3));
            Assert.True(scene.Press("Double"));
            Assert.Equal(10 + 2 * 28800, (int)vals.getTotalCoins());
            Assert.False(Shown("RewardScreen"));
        }

        [Fact]
        public void NoWelcomeBackUnderAMinuteAwayOrWithoutIncome()
        {
            // Without Miners there is no income, so five hours away still show no screen.
            RestartAfter(TimeSpan.FromHours(5));
            Assert.False(Shown("RewardScreen"));
            vals.increaseFish(Id("Miner"), 4);
            // 50 s is under the minute, so no screen appears and the balance stays 10; 70 s is
            // enough.
            RestartAfter(TimeSpan.FromSeconds(50));
            Assert.False(Shown("RewardScreen"));
            Assert.Equal(10, (int)vals.getTotalCoins());
            RestartAfter(TimeSpan.FromSeconds(70));
            Assert.True(Shown("RewardScreen"));
        }
    }
}
