/*
 * Checks the main loop of buying, working, merging and levelling up. Tests use a fresh save unless
 * StartWith writes creatures, level and bar energy into vals and restarts. A Lumberjack costs 10,
 * 15, 20, 25 and so on, hits pay hit income times the coin multiplier, board taps pay tap income
 * and speed creatures up, and merges consume their inputs. A full bar leads through the level up,
 * reward and base upgrade steps. WaitUntil steps frame by frame, so each condition is caught on
 * the first frame it holds.
 */
using System;
using System.Numerics;
using System.Linq;
using System.Reflection;
using DG.Tweening;
using UnityEngine;
using Xunit;
using Vector2 = UnityEngine.Vector2;
using Vector3 = UnityEngine.Vector3;
using Random = UnityEngine.Random;

namespace Tests
{
    public class CoreLoopTests : GameTest
    {
        /// <summary>Restarts on saves holding count creatures of kind, the level and the level bar.</summary>
        void StartWith(string kind, int count, int level = 1, float bar = 0f)
        {
            Random.InitState(11);
            vals.increaseFish(scene.Kind(kind).dataId, count);
            // Each increaseLevel raises the saved level by one, so level 3 takes two calls.
            for (int l = 1; l < level; l++) vals.increaseLevel();
            vals.saveLevelEnergy(bar);
            Start();
        }

        void WaitUntil(Func<bool> done, float seconds)
        {
            // Steps one frame at a time up to the limit and then asserts, so a condition that is
            // never met fails with the time in the message.
            for (float t = 0; t < seconds && !done(); t += Frame) EngineLoop.Step(Frame);
            Assert.True(done(), "not within " + seconds + " s");
        }

        FishCard Card(string kind) => (FishCard)scene.Gui.cardsContainer.getCardByData(scene.Kind(kind));
        int Count(string kind) => vals.getFishCount(scene.Kind(kind).dataId);
        BigInteger Coins => vals.getTotalCoins();
        /// <summary>
        /// Holds the clip last set on the UI sound bank, or null when none is set; locked presses
        /// are detected through it.
        /// </summary>
        string LastUiClip => scene.Sound.getBank(ClipType.UI_EFFECT).audSource.clip?.name;
        float HomeDistance(Fish f) => Vector3.Distance(f.transform.position, engine.environment.board.getBasePosition());

        [Fact]
        public void BuyingACreatureSpendsItsPriceSpawnsItAtTheBaseAndRaisesThePrice()
        {
            Press("Lumberjack");
            // The fresh save's coins pay exactly for the first Lumberjack, and its price then goes
            // from 10 to 15.
            Assert.Equal(0, (int)Coins);
            Assert.Equal(1, Count("Lumberjack"));
            Assert.True(HomeDistance(engine.environment.getFishes()[scene.Kind("Lumberjack").dataId][0]) < 0.5f);
            Assert.Equal("15", Card("Lumberjack").price.text);
            Assert.Equal("1", Card("Lumberjack").counter.text);
            Assert.Equal("0", scene.Gui.coinsCounter.text);
        }

        [Fact]
        public void ACardWithTooFewCoinsOrAtItsMaxCountPlaysLockedAndBuysNothing()
        {
            Press("Lumberjack");
            Press("Lumberjack");
            Assert.Equal(1, Count("Lumberjack"));
            // The second press finds 0 coins, buys nothing and plays the locked clip.
            Assert.Equal("UI_EFFECT_LOCKED", LastUiClip);

            scene.Kind("Lumberjack").maxFishes = 2;
            vals.addCoins(100);
            Press("Lumberjack");
            Assert.True(Card("Lumberjack").maxObj.activeSelf);
            Assert.False(Card("Lumberjack").priceObj.activeSelf);
            // Clearing the clip shows that the press at the maximum sets the locked clip again.
            scene.Sound.getBank(ClipType.UI_EFFECT).audSource.clip = null;
            Press("Lumberjack");
            Assert.Equal(2, Count("Lumberjack"));
            // The 100 coins minus the second Lumberjack's price of 15 leave 85.
            Assert.Equal(85, (int)Coins);
            Assert.Equal("UI_EFFECT_LOCKED", LastUiClip);
        }

        [Fact]
        public void ACoveredPlainCardWhosePreviousHeroIsOwnedBuysNothing()
        {
            scene.Kind("Miner").prefHero = scene.Kind("Lumberjack");
            Assert.False(vals.isFishAvailable(scene.Kind("Miner").dataId));
            // The Miner is still covered, so pressing its plain card buys nothing.
            Press("Miner");
            Assert.Equal(0, Count("Miner"));
        }

        [Fact]
        public void TheMultiplierBuysAFlockAndFallsBackToOneWhenNothingCanBeBoughtWithIt()
        {
            StartWith("Lumberjack", 0, level: 3);
            // At level 3 the multiplier control is shown.
            Assert.Contains("Multipliers", scene.VisibleScreens());
            vals.addCoins(90);
            Press("Multiplier");
            Assert.Equal("x2", scene.Gui.buyMultiplier.text);
            // At x2 the card shows the next two prices summed, 10 + 15 = 25. The starting 10 plus
            // 90 coins buy both and leave 75.
            Assert.Equal("25", Card("Lumberjack").price.text);
            Press("Lumberjack");
            Assert.Equal(2, Count("Lumberjack"));
            Assert.Equal(75, (int)Coins);
            // x5 would cost 150 for the cheapest kind.
            Press("Multiplier");
            Assert.Equal("x1", scene.Gui.buyMultiplier.text);
            // Prices 20, 25, 30, 35 and 40 sum to 150, more than the 75 held. The control
            // therefore falls back to x1, and the card shows the single price of 20.
            Assert.Equal("20", Card("Lumberjack").price.text);
        }

        [Fact]
        public void ACreatureLeavesTheBaseAndEachHitPaysItsHitIncomeTimesTheCoinMultiplier()
        {
            Press("Lumberjack");
            WaitUntil(() => Coins > 0, 10);
            // The first hit pays the Lumberjack's hit income of 2.
            Assert.Equal(2, (int)Coins);
            WaitUntil(() => engine.environment.getEnergyFactor() > 0, 10);

            scene.Boosters.activateBooster(scene.Kind("Wizard").booster, 60f);
            var before = Coins;
            WaitUntil(() => Coins != before, 10);
            // Under the Wizard's x2 coin booster the next hit pays 4.
            Assert.Equal(before + 4, Coins);
        }

        [Fact]
        public void AClearedLevelRegrowsEveryCellAddsARingRefitsTheCameraAndSaves()
        {
            // On a first run the base's cells are still in the inner ring's list.
            vals.addCoins(1200);
            // The 1200 added coins plus the starting 10 buy 20 Lumberjacks priced 10 up to 105,
            // which cost 1150 in all.
            for (int i = 0; i < 20; i++) Press("Lumberjack");
            var env = engine.environment;
            var level = env.board.getBlockLevel();
            float size = scene.MainCamera.orthographicSize;
            int gen = level.getGeneratedLayers();
            WaitUntil(() => level.getGeneratedLayers() != gen, 60);
            // Right after the regrowth every cell left in the rings is fresh; the base's are gone.
            for (int x = -4; x <= 4; x++)
                for (int y = -4; y <= 4; y++)
                {
                    var c = env.board.getCellForPosition(new Vector3(x, y, 0), true);
                    // Cells within one step of the origin, where the base stands, are gone. Every
                    // other cell out to 4 is present, usable and not yet cleared.
                    Assert.True(c == null ? Math.Max(Math.Abs(x), Math.Abs(y)) <= 1 : c.isUsable() && !c.isCleared(), "cell " + x + "," + y);
                }
            // There are four layers after the first regrowth and five after the second.
            Assert.Equal(4, level.getLayers());
            gen = level.getGeneratedLayers();
            WaitUntil(() => level.getGeneratedLayers() != gen, 60);
            Assert.Equal(5, level.getLayers());
            Wait(2);
            Assert.True(scene.MainCamera.orthographicSize > size + 0.5f);
            // The restart reads the layer count back from the save.
            Start();
            Assert.Equal(5, engine.environment.board.getBlockLevel().getLayers());
            var cells = UnityEngine.Object.FindObjectsOfType<Cell>().Select(c => c.gameObject).ToList();
            engine.environment.board.getBlockLevel().clear();
            EngineLoop.Step(Frame);
            // Destroyed Unity objects compare equal to null, so every cell object is gone one
            // frame after clear.
            Assert.All(cells, c => Assert.True(c == null));
        }

        [Fact]
        public void MergingConsumesOneOfEachInputAndUncoversTheNextCard()
        {
            vals.addCoins(1000);
            Press("Lumberjack");
            Press("Miner");
            Wait(1);
            var env = engine.environment;
            Press("Knight");
            // One Lumberjack and one Miner make one Knight, and both inputs leave the save and the
            // board.
            Assert.Equal(new[] { 0, 0, 1 }, new[] { Count("Lumberjack"), Count("Miner"), Count("Knight") });
            Assert.Empty(env.getFishes()[scene.Kind("Lumberjack").dataId]);
            Assert.Empty(env.getFishes()[scene.Kind("Miner").dataId]);
            // The knight appears where the two met, below the base.
            var knight = env.getFishes()[scene.Kind("Knight").dataId][0];
            Assert.Equal(-0.6f, knight.transform.position.y, 2);
            Assert.Contains("NewFishInfo", scene.VisibleScreens());
            // The merge uncovers the next card, the Archer.
            Assert.True(vals.isFishAvailable(scene.Kind("Archer").dataId));
        }

        [Fact]
        public void AMergeOfOneKindNeedsTwoOfItPerUnit()
        {
            vals.addCoins(2000);
            // Each new kind's card flips over for a moment before it can be pressed.
            foreach (var k in new[] { "Lumberjack", "Miner", "Knight", "Archer" }) { Press(k); Wait(1); }
            // With only one Knight the Archer press is locked and buys nothing.
            Assert.Equal(0, Count("Archer"));
            Assert.Equal("UI_EFFECT_LOCKED", LastUiClip);
            foreach (var k in new[] { "Lumberjack", "Miner", "Knight", "Archer" }) Press(k);
            // The second round adds a second Knight, and the two Knights make one Archer.
            Assert.Equal(new[] { 1, 0 }, new[] { Count("Archer"), Count("Knight") });
            Assert.Empty(engine.environment.getFishes()[scene.Kind("Knight").dataId]);
        }

        [Fact]
        public void ATapOnTheBoardShakesAndPaysTapIncomeButATapOnTheUiDoesNot()
        {
            Tap(540, 1000);
            // The starting 10 coins plus a tap income of 1 make 11. The tap also raises the speed
            // factor, which falls back to 1 within 1.2 s.
            Assert.Equal(11, (int)Coins);
            Assert.True(engine.getCurrentSpeedFactor() > 1.1f);
            Wait(1.2f);
            Assert.Equal(1f, engine.getCurrentSpeedFactor(), 3);

            scene.Boosters.activateBooster(scene.Kind("Tapper").booster, 60f);
            Tap(540, 1000);
            // With the Tapper booster a tap pays 100, so 11 + 100 = 111.
            Assert.Equal(111, (int)Coins);

            Wait(1.2f);
            var options = scene.Buttons()["Options"].transform.position;
            // A tap on the Options button, mapped to screen pixels through the GUI camera, pays
            // nothing and does not speed creatures up.
            Example.Program.Tap(RectTransformUtility.WorldToScreenPoint(scene.GuiCamera, options));
            Assert.Equal(111, (int)Coins);
            Assert.Equal(1f, engine.getCurrentSpeedFactor(), 3);
        }

        [Fact]
        public void AShakeThatWrapsSpeedsUpTheLastCreatures()
        {
            StartWith("Lumberjack", 60);
            Wait(3);
            // Reads the creature's private tween by reflection, so renaming that field breaks this
            // test.
            var field = typeof(Fish).GetField("currentTweener", BindingFlags.NonPublic | BindingFlags.Instance);
            var fishes = engine.environment.getFishes()[scene.Kind("Lumberjack").dataId];
            // Each shake speeds up 50: the first 59..10, the second 9..0 and then 59..20.
            Tap(540, 1000);
            Tap(540, 1000);
            for (int i = 20; i < 60; i++)
            {
                var tween = (Tween)field.GetValue(fishes[i]);
                // Creatures 20 to 59 are sped up by at least one of the two shakes; a null tween
                // also passes.
                Assert.True(tween == null || tween.timeScale > 1.25f, "creature " + i);
            }
        }

        [Fact]
        public void AFullBarLevelsUpPaysTheRewardOnceAndEmptiesTheBar()
        {
            engine.onLevelUpPressed();
            // With an empty bar the level up handler does nothing.
            Assert.Equal(1, vals.getCurrentLevel());

            StartWith("Lumberjack", 0, bar: 1f);
            Assert.Contains("LevelUp", scene.VisibleScreens());
            Press("LevelUpButton");
            Assert.Equal(2, vals.getCurrentLevel());
            Assert.Equal("2", scene.Gui.levelLabel.text);
            // The level reward adds one diamond to the starting 5.
            Assert.Equal(6, vals.getDiamonds());
            Assert.Equal(0f, engine.environment.getEnergyFactor());
            Assert.Equal(0f, vals.getLevelEnergy());
            Assert.DoesNotContain("LevelUp", scene.VisibleScreens());
            Assert.Contains("RewardScreen", scene.VisibleScreens());
            Press("Collect");
            // Collect pays 100 coins on top of the starting 10. Calling the collect handler again
            // pays nothing more.
            Assert.Equal(110, (int)Coins);
            Assert.DoesNotContain("RewardScreen", scene.VisibleScreens());
            engine.onCollectRewardPressed();
            Assert.Equal(110, (int)Coins);
            Start();
            // The new level survives a restart.
            Assert.Equal(2, vals.getCurrentLevel());
        }

        [Fact]
        public void TheDoubleButtonPaysTwiceAfterTheVideo()
        {
            StartWith("Lumberjack", 0, bar: 1f);
            Press("LevelUpButton");
            Press("Double");
            Wait(0.5f);
            // The doubled reward of 200 plus the starting 10 coins.
            Assert.Equal(210, (int)Coins);
        }

        [Fact]
        public void OnAnUpgradeLevelAllGoHomeTheNewBaseIsBuiltAndTheyGoBackToWork()
        {
            CellModel.currentAnims = 0;   // a fresh process: no cell animates yet
            StartWith("Lumberjack", 5, level: 2, bar: 1f);
            Wait(2);
            var env = engine.environment;
            var fishes = env.getFishes()[scene.Kind("Lumberjack").dataId];
            Press("LevelUpButton");
            Assert.True(env.isUpgradingBase());
            WaitUntil(() => !env.isUpgradingBase(), 10);
            // During the upgrade every creature comes home to within 1.2 units of the base
            // position.
            Assert.All(fishes, f => Assert.True(HomeDistance(f) < 1.2f));
            Assert.Equal(1, vals.getBaseLevel(env.aquariumData.dataId));
            Assert.StartsWith("Base1", env.board.getCurrentBase().name);
            // The cell at x 2 now lies under the larger base and is no longer usable.
            Assert.False(env.board.getCellForPosition(new Vector3(2, 0, 0), true).isUsable());
            Wait(3);
            // The cells under the new base gave back their animation slots.
            Assert.Equal(UnityEngine.Object.FindObjectsOfType<CellModel>().Count(m => m.normalModel.GetComponent<Spine.Unity.SkeletonAnimation>()?.AnimationState.GetCurrent(0) != null), CellModel.currentAnims);
            // After the upgrade at least one creature is out working again.
            Assert.Contains(fishes, f => HomeDistance(f) > 1.5f);
        }
    }
}
