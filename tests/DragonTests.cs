/*
 * Checks the dragon that appears on certain levels. It warns, eight taps kill it for coins, and
 * its flames burn creatures unless the dragon defender booster runs. A Guardian kills it for
 * diamonds, and only one dragon exists at a time. StartAt writes the level and creatures into the
 * save before Start and then seeds Random. LevelUp fills the bar and presses through the level up
 * and reward screens, which leads the smok manager to create a dragon. Taps on the dragon use its
 * screen position and go through the same input path as a player's taps.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class DragonTests : GameTest
    {
        AnimatedSmok Dragon => engine.environment.smokManager.getCurrentSmok();

        /// <summary>Restarts at the given level (saved), with the given creatures; seeds Random (the dragon's path).</summary>
        void StartAt(int level, params (string kind, int count)[] creatures)
        {
            for (int i = 1; i < level; i++) vals.increaseLevel();
            foreach (var c in creatures) vals.increaseFish(scene.Kind(c.kind).dataId, c.count);
            Start();
            // Seeding after Start still comes before LevelUp creates the dragon.
            UnityEngine.Random.InitState(1);
        }

        /// <summary>Fills the level bar, presses level up and collects the level reward.</summary>
        void LevelUp()
        {
            // A huge energy gain fills the bar at once, and the short wait lets the level up
            // screen show.
            engine.environment.increaseEnergyAchieved(1e9f);
            Wait(0.1f);
            Press("LevelUpButton");
            Press("Collect");
        }

        void TapDragon()
        {
            Vector3 p = scene.MainCamera.WorldToScreenPoint(Dragon.transform.position);
            Tap(p.x, p.y);
        }

        void WaitFor(Func<bool> done, float max = 10f)
        {
            for (float t = 0; t < max && !done(); t += Frame) EngineLoop.Step(Frame);
            Assert.True(done());
        }

        [Fact]
        public void LevelEightDragonWarnsAndEightTapsKillItForCoins()
        {
            StartAt(7);
            LevelUp();
            AnimatedSmok smok = Dragon;
            Assert.NotNull(smok);
            Assert.Equal(BabelType.COINS, smok.rewardType);
            Assert.Equal(engine.dragonWarningMessage, scene.Tutorial.messg.text);
            Wait(3f);

            // A tap away from it is a board tap (tap income); seven taps on it leave it alive.
            var coins = vals.getTotalCoins();
            Tap(100, 1800);
            Assert.Equal(coins + 1, vals.getTotalCoins());
            // Seven taps leave the dragon alive; the eighth kills it and pays the minimum dragon
            // reward.
            for (int i = 0; i < 7; i++) TapDragon();
            Assert.True(smok.isAlive());
            TapDragon();
            Assert.False(smok.isAlive());
            // No income: the coin reward is its minimum.
            Assert.Equal(coins + 1 + engine.minDragonReward, vals.getTotalCoins());
            Wait(1f);
            // A second later the manager holds no dragon.
            Assert.True(Dragon == null);
        }

        [Fact]
        public void FlamesBurnCreaturesUnlessTheDragonGuardRuns()
        {
            StartAt(7, ("Lumberjack", 2));
            LevelUp();
            AnimatedSmok smok = Dragon;
            // The flames reach the whole board.
            smok.flamesCollider.GetComponent<BoxCollider2D>().size = new Vector2(40, 40);
            BoosterData guard = scene.Boosters.boosters.Find(b => b.boosterType == BoosterType.DRAGON_DEFENDER);
            // With the guard running, a full flame pass leaves both Lumberjacks alive.
            scene.Boosters.activateBooster(guard, 60f);
            WaitFor(() => smok.flamesCollider.activeSelf);
            Wait(0.2f);
            Assert.Equal(2, vals.getFishCount(scene.Kind("Lumberjack").dataId));

            scene.Boosters.endBooster(guard);
            // Waiting for the flames to go out and come back gives one pass without the guard,
            // which burns both Lumberjacks.
            WaitFor(() => !smok.flamesCollider.activeSelf);
            WaitFor(() => smok.flamesCollider.activeSelf);
            Wait(0.2f);
            Assert.Equal(0, vals.getFishCount(scene.Kind("Lumberjack").dataId));
            Assert.Equal(0, engine.environment.getFishesNumber());
        }

        [Fact]
        public void GuardianFliesAtTheDragonAndKillsItForDiamonds()
        {
            StartAt(12, ("Guardian", 1));
            LevelUp();
            AnimatedSmok smok = Dragon;
            // StartAt(12) followed by LevelUp gives a level 13 dragon, which carries diamonds.
            Assert.Equal(BabelType.DIAMONDS, smok.rewardType);
            // Energy 10: no warning.
            Assert.NotEqual(engine.dragonWarningMessage, scene.Tutorial.messg.text);
            WaitFor(() => !smok.isAlive(), 8f);
            Wait(0.5f);
            Assert.Contains("RewardDiamondsScreen", scene.VisibleScreens());
            int diamonds = vals.getDiamonds();
            Press("CollectDiamonds");
            // The Guardian's kill pays 6 diamonds, and the Guardian itself survives.
            Assert.Equal(diamonds + 6, vals.getDiamonds());
            Assert.Equal(1, vals.getFishCount(scene.Kind("Guardian").dataId));
        }

        [Fact]
        public void ALaterLevelMakesANewDragonOnlyOnceTheOldOneIsGone()
        {
            StartAt(7);
            LevelUp();
            AnimatedSmok first = Dragon;
            for (int i = 0; i < 4; i++) vals.increaseLevel();
            LevelUp();
            Assert.Equal(13, vals.getCurrentLevel());
            // Levels 9 to 13 pass while the first dragon lives, so it stays the same one.
            Assert.Same(first, Dragon);

            // After it dies and a second passes, going from level 16 to 17 makes a new dragon.
            first.handleDied();
            Wait(1f);
            for (int i = 0; i < 3; i++) vals.increaseLevel();
            LevelUp();
            Assert.Equal(17, vals.getCurrentLevel());
            Assert.NotNull(Dragon);
            Assert.NotSame(first, Dragon);
        }

        [Fact]
        public void PastIndexFiveEvenLevelsCarryDiamondsHalfTheTime()
        {
            // Level 28 is index 6 of levelsForSmok: it used to count as odd (coins only).
            var types = new HashSet<BabelType>();
            SmokManager manager = engine.environment.smokManager;
            for (int seed = 0; seed < 10; seed++)
            {
                UnityEngine.Random.InitState(seed);
                // Each seed makes one dragon at level 28, which is destroyed a frame later so the
                // next check can create another. Over ten seeds both reward types appear.
                Assert.True(manager.checkCreateSmok(28, engine.environment.board));
                types.Add(manager.getCurrentSmok().rewardType);
                UnityEngine.Object.Destroy(manager.getCurrentSmok().gameObject);
                Wait(Frame);
            }
            Assert.Equal(2, types.Count);
            // Level 29 makes no dragon.
            Assert.False(manager.checkCreateSmok(29, engine.environment.board));
        }
    }
}
