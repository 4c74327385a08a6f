/*
 * Checks the first start of a new save and what a restart keeps. On the first start it checks the
 * first world's board and counters and the tutorial finger. On a restart it checks that owned
 * creatures respawn and that a partly cleared board comes back with its level bar. Each test
 * begins from the state GameTest sets up and calls Start again to restart over the same save.
 */
using UnityEngine;
using Xunit;

namespace Tests
{
    public class StartTests : GameTest
    {
        [Fact]
        public void FirstRunShowsTheBoardTheCountersTheCardsAndTheTutorialFinger()
        {
            var board = engine.environment.board;
            Assert.Equal("FOREST", engine.environment.aquariumData.aquariumName);
            // The first world's board has 4 layers of blocks.
            Assert.Equal(4, board.getBlockLevel().getLayers());
            // The base stands on the inner ring: its cells are out of play.
            Assert.False(board.getCellForPosition(new Vector3(0, 1, 0), true).isUsable());
            Assert.True(board.getCellForPosition(new Vector3(0, 2, 0), true).isUsable());
            Assert.Equal(0, engine.environment.getFishesNumber());
            var gui = scene.Gui;
            // A new save starts with 10 coins, 5 gems, level 1 and a buy multiplier of x1.
            Assert.Equal(new[] { "10", "5", "1", "x1" }, new[] { gui.coinsCounter.text, gui.diamondsCounter.text, gui.levelLabel.text, gui.buyMultiplier.text });
            Assert.Contains("Main", scene.VisibleScreens());
            Assert.Contains("Lumberjack", scene.Buttons().Keys);
            Assert.True(scene.Sound.isPlayingMusic());
            Assert.True(scene.Tutorial.initialFinger.isVisible());
        }

        [Fact]
        public void RestartSpawnsTheOwnedCreaturesAtTheBaseWithoutTheTutorial()
        {
            Press("Lumberjack");
            Assert.False(scene.Tutorial.initialFinger.isVisible());
            Start();
            Assert.Equal(1, engine.environment.getFishesNumber());
            Assert.Equal(1, vals.getFishCount(scene.Kind("Lumberjack").dataId));
            // The first Lumberjack costs all 10 starting coins, so the counter reads 0 after the
            // restart.
            Assert.Equal("0", scene.Gui.coinsCounter.text);
            Assert.False(scene.Tutorial.initialFinger.isVisible());
        }

        [Fact]
        public void RestartKeepsThePartlyClearedBoardAndTheLevelBar()
        {
            // The same seed gives both starts the same kinds of blocks.
            Random.InitState(3);
            Start();
            float total = engine.environment.board.getBlockLevel().getTotalEnergy();
            vals.addCoins(1000);
            // 1000 coins buy four Lumberjacks, which then work on the board for 10 seconds.
            for (int i = 0; i < 4; i++) Press("Lumberjack");
            Wait(10);
            float bar = engine.environment.getEnergyFactor(), board = engine.environment.board.getBlockLevel().getEnergyFactor();
            // The bar must be partway, neither empty nor full, for the restored value to be a
            // meaningful check.
            Assert.InRange(bar, 0.1f, 0.99f);
            engine.onBackPressed();

            Random.InitState(3);
            Start();
            var level = engine.environment.board.getBlockLevel();
            // The third argument compares the values to 3 decimal places.
            Assert.Equal(board, level.getEnergyFactor(), 3);
            // The bar goes on from its share of the level's full energy, not of what is left.
            Assert.Equal(total, level.getTotalEnergy());
            Assert.Equal(bar, engine.environment.getEnergyFactor(), 3);
            Assert.Equal(bar, scene.Gui.levelProgress.getCurrentVal(), 3);
        }
    }
}
