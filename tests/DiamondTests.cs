/*
 * Checks what diamonds buy once the save is at level 2: uncovering a card, creatures up to the
 * kind's maximum, and the next world. When diamonds run short, the gems screen opens instead. A
 * fresh save holds 5 diamonds, so each cost can be read from the balances. At level 1 no gem
 * button appears, even after a hero's end refreshes every card.
 */
using UnityEngine;
using Xunit;

namespace Tests
{
    public class DiamondTests : GameTest
    {
        int Id(string kind) => scene.Kind(kind).dataId;
        bool Pressable(string button) => scene.Buttons().ContainsKey(button);
        bool Shown(string screen) => scene.VisibleScreens().Contains(screen);

        /// <summary>Restarts at level 2, where the diamond options begin, as a save holds it.</summary>
        void StartWithDiamondOptions()
        {
            vals.increaseLevel();
            Start();
        }

        [Fact]
        public void DiamondsUncoverACardThenBuyItsCreaturesUntilTheGemsRunOut()
        {
            StartWithDiamondOptions();
            var miner = (FishCard)scene.Gui.cardsContainer.getCardByData(scene.Kind("Miner"));
            Press("Miner/Gems");
            // Uncovering the Miner costs 2 of the 5 diamonds.
            Assert.Equal(3, vals.getDiamonds());
            Assert.True(vals.isFishAvailable(Id("Miner")));
            Wait(0.7f);
            Assert.True(miner.availableCard.gameObject.activeSelf);
            Assert.False(miner.notAvailableCard.gameObject.activeSelf);

            Press("Miner/Gems");
            // A Miner costs 2 more, leaving 1. That is too few for another, so the next press
            // opens the gems screen and changes nothing.
            Assert.Equal(1, vals.getDiamonds());
            Assert.Equal(1, vals.getFishCount(Id("Miner")));
            Assert.Single(engine.environment.getFishes()[Id("Miner")]);

            Press("Miner/Gems");
            Assert.True(Shown("GemsScreen"));
            Assert.Equal(1, vals.getDiamonds());
            Assert.Equal(1, vals.getFishCount(Id("Miner")));
        }

        [Fact]
        public void NoMoreThanTheKindsMaximumIsSoldForDiamonds()
        {
            vals.addDiamonds(15);
            vals.setFishAvailable(Id("Wizard"));
            StartWithDiamondOptions();
            Press("TabSpecials");
            for (int i = 0; i < 4; i++) Press("Wizard/Gems");
            // The 20 diamonds buy Wizards at 5 each up to the maximum of 3, leaving 5. The fourth
            // press buys nothing and opens no gems screen.
            Assert.Equal(3, vals.getFishCount(Id("Wizard")));
            Assert.Equal(5, vals.getDiamonds());
            Assert.False(Shown("GemsScreen"));
        }

        [Fact]
        public void NextWorldIsBoughtForDiamondsOnceThereAreEnough()
        {
            StartWithDiamondOptions();
            var ocean = scene.Worlds.aquariums[1];
            Press("TabWorlds");
            Press("Ocean/Gems");
            Assert.True(Shown("GemsScreen"));
            Assert.False(vals.hasBoughtAquarium(ocean.dataId));
            Press("GemsClose");

            // Adding exactly the world's price to the starting 5 leaves 5 after the purchase.
            vals.addDiamonds(ocean.diamondsPrice);
            Press("Ocean/Gems");
            Assert.True(vals.hasBoughtAquarium(ocean.dataId));
            Assert.Equal(5, vals.getDiamonds());
            Assert.True(Shown("NewWorldScreen"));
            // A world that is bought no longer offers its gem button.
            Assert.False(Pressable("Ocean/Gems"));
        }

        [Fact]
        public void WithoutDiamondOptionsNoGemButtonShowsEvenAfterACardRefresh()
        {
            vals.setFishAvailable(Id("Wizard"));
            // The seed makes the run repeatable, so the Wizard ends within the loop's 150 s limit.
            UnityEngine.Random.InitState(3);
            Start();
            Assert.False(Pressable("Miner/Gems"));
            Press("TabSpecials");
            Press("Wizard");
            Press("TabWorlds");
            Assert.False(Pressable("Ocean/Gems"));
            // The hero's work ends: the creature count changes and every card refreshes.
            float t0 = Time.time;
            while (vals.getFishCount(Id("Wizard")) > 0 && Time.time - t0 < 150f) EngineLoop.Step(0.4f);
            Assert.Equal(0, vals.getFishCount(Id("Wizard")));
            Assert.False(Pressable("Ocean/Gems"));
        }
    }
}
