/*
 * Checks the boosters that special heroes run. A Wizard bought for diamonds doubles what each hit
 * pays while any Wizard lives, a Tapper multiplies tap income, and a Guardian keeps dragon flames
 * from burning creatures. A locked special card shows its hint only for a short time. Each test
 * writes the save through vals before restarting, presses buttons by name, steps the engine loop
 * and reads coins, counts and the first booster timer back. StartWithUncovered restarts the game,
 * so every other save change must come before it.
 */
using UnityEngine;
using Xunit;

namespace Tests
{
    public class BoosterTests : GameTest
    {
        FishData Kind(string name) => scene.Kind(name);
        /// <summary>
        /// The tests read the Wizard's coin booster timer from the first slot of the booster UI.
        /// </summary>
        BoosterUI Timer => scene.Boosters.uihandler.boosters[0];
        int Count(string kind) => vals.getFishCount(Kind(kind).dataId);

        /// <summary>The coins one hit of a creature of this kind pays now (the hook Fish calls on a hit).</summary>
        long HitPays(string kind)
        {
            var before = vals.getTotalCoins();
            // Calls the hit handler directly on the first live creature of the kind, so at least
            // one must be on the board or the index throws. The change in total coins is the pay:
            // 2 for a Lumberjack, 4 under the x2 booster.
            engine.handleFishHit(engine.environment.getFishes()[Kind(kind).dataId][0], null);
            return (long)(vals.getTotalCoins() - before);
        }

        /// <summary>Restarts with the given special heroes' cards uncovered, as a save holds them.</summary>
        void StartWithUncovered(params string[] kinds)
        {
            foreach (var k in kinds) vals.setFishAvailable(Kind(k).dataId);
            // A fixed seed makes the run after Start repeatable, so the lifetimes measured later
            // land inside the asserted ranges.
            UnityEngine.Random.InitState(3);
            Start();
        }

        /// <summary>Plays until fewer heroes of the kind are left (at most two minutes); returns the seconds it took.</summary>
        float RunUntilOneEnds(string kind)
        {
            int count = Count(kind);
            float t0 = Time.time;
            while (Count(kind) == count && Time.time - t0 < 120f) EngineLoop.Step(0.2f);
            return Time.time - t0;
        }

        [Fact]
        public void SpecialHeroBoughtForDiamondsRunsItsCoinBoosterForItsTime()
        {
            vals.increaseFish(Kind("Lumberjack").dataId, 1);
            StartWithUncovered("Wizard");
            Assert.Equal(2, HitPays("Lumberjack"));
            Press("TabSpecials");
            Press("Wizard");
            // The Wizard's price takes the whole starting diamond balance.
            Assert.Equal(0, vals.getDiamonds());
            Assert.Equal(1, Count("Wizard"));
            Assert.True(Timer.isVisible());
            Assert.Equal("x2", Timer.boosterMulti.text);
            Wait(1);
            // After one second the timer reads 0:58 or 0:59, so the booster runs for about a
            // minute.
            Assert.Matches("^0:5[89]$", Timer.boosterTime.text);
            Assert.Equal(4, HitPays("Lumberjack"));

            // The Wizard lives between 59 and 90 seconds from here. Its booster ends with it,
            // hiding the timer, and a hit pays 2 again.
            Assert.InRange(RunUntilOneEnds("Wizard"), 59f, 90f);
            Assert.Equal(0, Count("Wizard"));
            Assert.False(Timer.isVisible());
            Assert.Equal(2, HitPays("Lumberjack"));
        }

        [Fact]
        public void BoosterRunsUntilTheLastOfItsHeroesEnds()
        {
            vals.addDiamonds(5);
            StartWithUncovered("Wizard");
            Press("TabSpecials");
            Press("Wizard");
            // The second Wizard is bought about 30 s after the first, so the first ends while the
            // second still has time left.
            EngineLoop.Run(30f, 0.2f);
            Press("Wizard");
            RunUntilOneEnds("Wizard");
            Assert.Equal(1, Count("Wizard"));
            // With one Wizard left the multiplier is still 2, which shows the booster lasts until
            // the last hero of its kind is gone.
            Assert.Equal(2f, scene.Boosters.getCoinsMultiplier());
            Assert.True(Timer.isVisible());
            Assert.InRange(RunUntilOneEnds("Wizard"), 10f, 60f);
            Assert.Equal(0, Count("Wizard"));
            Assert.Equal(1f, scene.Boosters.getCoinsMultiplier());
            Assert.False(Timer.isVisible());
        }

        [Fact]
        public void TapMasterMultipliesTheTapIncome()
        {
            vals.increaseLevel();
            StartWithUncovered("Tapper");
            var coins = vals.getTotalCoins();
            Tap(540, 1000);
            // One board tap pays 1 coin; with the Tapper running the next pays 100, for 101 in
            // all.
            Assert.Equal(coins + 1, vals.getTotalCoins());
            Press("TabSpecials");
            Press("Tapper");
            Tap(540, 1000);
            Assert.Equal(coins + 101, vals.getTotalCoins());
        }

        [Fact]
        public void DragonDefenderKeepsTheFlamesFromBurningCreatures()
        {
            vals.increaseFish(Kind("Lumberjack").dataId, 2);
            vals.addDiamonds(1);
            StartWithUncovered("Guardian");
            // The level change makes the smok manager create a live dragon, fetched on the next
            // line.
            engine.environment.handleLevelIncreased(3);
            var dragon = engine.environment.smokManager.getCurrentSmok();
            Assert.True(dragon.isAlive());
            var jacks = engine.environment.getFishes()[Kind("Lumberjack").dataId];
            // A direct burn check without the defender removes one of the two Lumberjacks.
            engine.checkHeroBurnt(jacks[0], dragon);
            Assert.Equal(1, Count("Lumberjack"));

            Press("TabSpecials");
            Press("Guardian");
            Assert.True(scene.Boosters.hasDragonDefender());
            // With the defender running, the same burn check leaves the count at 1.
            engine.checkHeroBurnt(jacks[0], dragon);
            Assert.Equal(1, Count("Lumberjack"));
        }

        [Fact]
        public void LockedSpecialCardShowsItsHintOnlyOnceItsPreviousHeroIsUncovered()
        {
            vals.setFishAvailable(Kind("Archer").dataId);
            Start();
            Press("TabSpecials");
            var guardian = (FishCard)scene.Gui.cardsContainer.getCardByData(Kind("Guardian"));
            var wizard = (FishCard)scene.Gui.cardsContainer.getCardByData(Kind("Wizard"));
            // Pressing the locked faces buys nothing, so the diamonds stay at 5. Only the
            // Guardian, whose previous hero is the uncovered Archer, shows its hint.
            Press("Guardian/Locked");
            Press("Wizard/Locked");
            Assert.True(guardian.moreNeededUncovered.activeSelf);
            Assert.False(wizard.moreNeededUncovered.activeSelf);
            Assert.Equal(5, vals.getDiamonds());
            // The hint hides itself within 2.5 seconds.
            Wait(2.5f);
            Assert.False(guardian.moreNeededUncovered.activeSelf);
        }
    }
}
