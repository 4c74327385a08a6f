/*
 * Checks the floating bubbles that the engine sends every babelInterval seconds. A coin bubble
 * pays once and bursts, a diamond bubble pays diamonds, and an unpressed bubble leaves at the end
 * of its path. The tests set the engine's public bubble fields and then drive time with Wait.
 */
using System.Linq;
using Xunit;

namespace Tests
{
    public class BubbleTests : GameTest
    {
        Babel[] Bubbles => scene.Gui.babels;
        /// <summary>
        /// Single throws unless exactly one bubble is visible, so it also proves that only one has
        /// come.
        /// </summary>
        Babel Shown => Bubbles.Single(b => b.isVisible());

        [Fact]
        public void CoinBubbleComesAtItsIntervalPaysOnceAndBursts()
        {
            UnityEngine.Random.InitState(1);
            Wait(engine.babelInterval - 1f);
            Assert.DoesNotContain(Bubbles, b => b.isVisible());
            Wait(1.5f);
            Babel bubble = Shown;
            Assert.Equal(BabelType.COINS, bubble.babelType);
            // No income yet: the bubble's value is its minimum.
            Assert.Equal(engine.minBabelCoins, bubble.coins);

            var coins = vals.getTotalCoins();
            Press(bubble.gameObject.name);
            // The direct second press stands for a double tap; the coin total shows it pays
            // nothing more.
            bubble.onPressed();   // a second tap while it shrinks
            Assert.Equal(coins + engine.minBabelCoins, vals.getTotalCoins());
            Assert.True(scene.Burst.bursts[(int)BabelType.COINS].isPlaying);
            Wait(0.5f);
            Assert.False(bubble.gameObject.activeSelf);
            // Once hidden, the bubble is no longer among the pressable buttons.
            Assert.DoesNotContain(bubble.gameObject.name, scene.Buttons().Keys);
        }

        [Fact]
        public void DiamondBubblePaysDiamonds()
        {
            // A chance of 1 makes every bubble a diamond one.
            engine.diamondBabelChance = 1f;
            Wait(engine.babelInterval + 0.5f);
            Babel bubble = Shown;
            Assert.Equal(BabelType.DIAMONDS, bubble.babelType);
            int diamonds = vals.getDiamonds();
            var coins = vals.getTotalCoins();
            Press(bubble.gameObject.name);
            Assert.Equal(diamonds + engine.babelDiamonds, vals.getDiamonds());
            Assert.Equal(coins, vals.getTotalCoins());
        }

        [Fact]
        public void AnUnpressedBubbleLeavesAtItsPathEndAndTheNextUsesTheFreeOne()
        {
            engine.babelInterval = 5f;
            Wait(5.5f);
            Assert.Single(Bubbles, b => b.isVisible());
            Wait(5f);
            // The second bubble floats beside the first.
            Assert.All(Bubbles, b => Assert.True(b.isVisible()));
            // A long interval keeps a third bubble from coming while the first two reach their
            // path ends, and they pay nothing on the way out.
            engine.babelInterval = 1000f;
            var coins = vals.getTotalCoins();
            Wait(40f);
            Assert.All(Bubbles, b => Assert.False(b.isVisible() || b.gameObject.activeSelf));
            Assert.Equal(coins, vals.getTotalCoins());
        }
    }
}
