/*
 * Checks the worlds: buying the next world with coins and collecting its reward, switching between
 * owned worlds on the change-world screen, refusing a locked world, and what owned worlds earn
 * while the game is closed. The helpers look up a kind's data id, the first two worlds, and how
 * many creatures of a kind stand on the current board. Switching worlds replaces
 * engine.environment, which the tests compare by reference to each world's environment.
 */
using System;
using Xunit;

namespace Tests
{
    public class WorldTests : GameTest
    {
        int Id(string kind) => scene.Kind(kind).dataId;
        AquariumData Forest => scene.Worlds.aquariums[0];
        AquariumData Ocean => scene.Worlds.aquariums[1];
        bool Shown(string screen) => scene.VisibleScreens().Contains(screen);
        /// <summary>
        /// Creatures on the current board are grouped by data id, and a kind with none there counts
        /// as 0.
        /// </summary>
        int OnBoard(string kind) => engine.environment.getFishes().TryGetValue(Id(kind), out var l) ? l.Count : 0;

        [Fact]
        public void NextWorldBoughtWithCoinsPaysItsRewardAndBecomesTheSavedCurrentWorld()
        {
            // The next world's first kind is uncovered, as a save holds it once the last kind is owned.
            vals.setFishAvailable(Id("Fisherman"));
            Start();
            Press("TabWorlds");
            Press("Ocean");
            // Without the price in coins, the press opens the gems screen and buys nothing.
            Assert.True(Shown("GemsScreen"));
            Assert.False(vals.hasBoughtAquarium(Ocean.dataId));
            Press("GemsClose");

            vals.addCoins(Ocean.aquariumPrice);
            Press("Ocean");
            Assert.True(vals.hasBoughtAquarium(Ocean.dataId));
            // Adding exactly the price and then paying it leaves the starting 10 coins.
            Assert.Equal(10, (int)vals.getTotalCoins());
            Assert.True(Shown("NewWorldScreen"));
            Assert.Equal("+20K", scene.Gui.newAquarium.reward.text);

            Press("NewWorldGo");
            // Going to the new world pays its reward: 10 + 20000 = 20010.
            Assert.Equal(20010, (int)vals.getTotalCoins());
            Wait(0.5f);
            Assert.Same(Ocean.aquariumEnvironment, engine.environment);
            Assert.False(Forest.aquariumEnvironment.gameObject.activeSelf);
            Assert.Contains("Fisherman", scene.Buttons().Keys);
            // The creature cards follow the world, so Ocean's Fisherman replaces Forest's
            // Lumberjack.
            Assert.DoesNotContain("Lumberjack", scene.Buttons().Keys);

            Start();
            // The restart loads the saved current world.
            Assert.Same(Ocean.aquariumEnvironment, engine.environment);
        }

        [Fact]
        public void ChangeWorldScreenShowsEachOwnedWorldAndSwitchesBetweenThem()
        {
            vals.setAquariumBought(Ocean.dataId);
            vals.increaseFish(Id("Lumberjack"), 2);
            vals.increaseFish(Id("Fisherman"), 3);
            vals.setFishDiscovered(Id("Lumberjack"));
            vals.setFishDiscovered(Id("Fisherman"));
            Start();
            Press("ChangeWorld");
            var buttons = scene.Gui.changeWorld.buttons;
            Assert.Equal(new[] { "2", "1", "14% COMPLETED" }, new[] { buttons[0].peopleCounter.text, buttons[0].income.text, buttons[0].completed.text });
            // Ocean's income of 27 is 3 Fishermen at 9 coins a second each.
            Assert.Equal(new[] { "3", "27", "25% COMPLETED" }, new[] { buttons[1].peopleCounter.text, buttons[1].income.text, buttons[1].completed.text });

            // The current world only closes the screen.
            Press("SelectWorld0");
            Assert.False(Shown("ChangeWorldScreen"));
            // No switch happens, so the Black screen is not shown.
            Assert.False(Shown("Black"));

            Press("ChangeWorld");
            Press("SelectWorld1");
            Wait(0.5f);
            Assert.Same(Ocean.aquariumEnvironment, engine.environment);
            // Switching spawns the chosen world's owned creatures: 3 Fishermen here, and 2
            // Lumberjacks after the switch back to Forest.
            Assert.Equal(3, OnBoard("Fisherman"));

            Press("ChangeWorld");
            Press("SelectWorld0");
            Wait(0.5f);
            Assert.Same(Forest.aquariumEnvironment, engine.environment);
            Assert.Equal(2, OnBoard("Lumberjack"));
            Assert.Equal(0, scene.Worlds.getSelectedAquarium());
        }

        [Fact]
        public void ALockedWorldCannotBeChosen()
        {
            Press("ChangeWorld");
            Assert.True(scene.Gui.changeWorld.buttons[1].lockedBack.activeSelf);
            Press("SelectWorld1");
            Wait(0.5f);
            Assert.Same(Forest.aquariumEnvironment, engine.environment);
            // Pressing the locked world keeps the current world and leaves the screen open.
            Assert.True(Shown("ChangeWorldScreen"));
        }

        [Fact]
        public void OwnedWorldsEarnAndWorkWhileAway()
        {
            vals.setAquariumBought(Ocean.dataId);
            vals.increaseFish(Id("Fisherman"), 2);
            vals.lastPlayTime.setValue((object)DateTime.Now.AddHours(-1).ToFileTime());
            Start();
            // Only the other world has creatures: 2 Fishermen earn 30 x 3 / 10 = 9 coins a second each.
            Assert.True(Shown("RewardScreen"));
            Press("Collect");
            // 2 Fishermen at 9 coins a second earn 18 a second. Over 3600 seconds that is 64800,
            // plus the starting 10.
            Assert.Equal(10 + 18 * 3600, (int)vals.getTotalCoins());
            Assert.True(engine.environment.getEnergyFactor() >= 1f);
        }
    }
}
