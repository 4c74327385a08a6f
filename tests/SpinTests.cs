/*
 * Covers the spin bonus from level 2. The first spin is free, and later ones cost a video and
 * start a cooldown that grows and survives a restart. The VIP spin costs gems and starts no
 * cooldown. The badge on the bonuses button shows while a bonus is ready. Each spin's outcome is
 * read by finding the wheel field nearest the pointer once the wheel stops, then checking that
 * only the matching counter changed, and by that field's amount.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;
using BigInteger = System.Numerics.BigInteger;

namespace Tests
{
    public class SpinTests : GameTest
    {
        /// <summary>
        /// The badge on the bonuses button that marks a ready bonus.
        /// </summary>
        GameObject Badge => scene.Gui.newSpinNotif;
        /// <summary>
        /// The first button on the bonuses screen belongs to the spin.
        /// </summary>
        BonusButton SpinBonus => ((BonusesScreen)scene.Gui.bonusesScreen).buttons[0];

        /// <summary>Restarts at level 2 (the bonuses level) with no creatures: no income.</summary>
        void StartAtLevelTwo()
        {
            vals.increaseLevel();
            Start();
            // Seeding after Start makes the wheel give the same result on every run.
            UnityEngine.Random.InitState(1);
        }

        [Fact]
        public void FreeFirstSpinPaysTheFieldUnderThePointerThenCoolsDown()
        {
            StartAtLevelTwo();
            Assert.Contains("BonusesButton", scene.VisibleScreens());
            // The badge needs a moment after the start before it turns on.
            Wait(1.5f);
            Assert.True(Badge.activeSelf);
            Press("Bonuses");
            Assert.False(Badge.activeSelf);
            Assert.False(SpinBonus.normalOption.activeSelf);   // free: no "watch video"
            Press("SpinBonus");
            Assert.Contains("SpinScreen", scene.VisibleScreens());
            Assert.DoesNotContain("BonusesScreen", scene.VisibleScreens());
            Assert.False(vals.hasInitialFreeBonus(BonusType.SPIN_WHEEL));

            SpinWheel wheel = scene.Gui.spinScreen.spinWheel;
            WheelField[] fields = wheel.GetComponentsInChildren<WheelField>();
            Assert.Equal(8, fields.Length);
            BigInteger coins = vals.getTotalCoins();
            int diamonds = vals.getDiamonds(), lumberjacks = vals.getFishCount(0);
            Press("Spin");
            Wait(1f);
            Assert.NotEqual(Quaternion.identity, wheel.transform.rotation);
            // Steps at most 20 * 30 = 600 frames and stops as soon as the coins, the gems or the
            // count of kind 0 change, that is, once the prize is paid.
            for (int i = 0; i < 20 * 30 && vals.getTotalCoins() == coins && vals.getDiamonds() == diamonds && vals.getFishCount(0) == lumberjacks; i++)
                EngineLoop.Step(Frame);

            Vector3 pointer = wheel.pointer.position;
            // The winning field is the one whose centre is nearest the pointer after the wheel
            // stops.
            WheelField won = fields.OrderBy(f => Vector3.Distance(pointer, f.transform.position)).First();
            // Each counter must rise by the field's amount when its type matches and stay the same
            // otherwise. For example, a COINS field of 50 raises the coins by 50 and leaves the
            // gems and creature count unchanged.
            Assert.Equal(won.currentType == FieldType.COINS ? won.amount : 0, vals.getTotalCoins() - coins);
            Assert.Equal(won.currentType == FieldType.DIAMONDS ? (int)won.amount : 0, vals.getDiamonds() - diamonds);
            Assert.Equal(won.currentType == FieldType.HERO ? (int)won.amount : 0, vals.getFishCount(0) - lumberjacks);
            Wait(2f);
            // Two seconds after the prize, the spin screen has closed by itself.
            Assert.DoesNotContain("SpinScreen", scene.VisibleScreens());

            // Waiting: the button shows the progress and the time left.
            Press("Bonuses");
            Assert.Contains("SpinBonusWait", scene.Buttons().Keys);
            Assert.DoesNotContain("SpinBonus", scene.Buttons().Keys);
            Assert.InRange(SpinBonus.progressImage.fillAmount, 0.01f, 0.99f);
            // The bar is partly filled, and the time left reads as minutes:seconds with under 30
            // seconds remaining.
            Assert.Matches("^0:[0-2][0-9]$", SpinBonus.toGoTime.text);
            Press("SpinBonusWait");
            // Pressing the waiting button does not open the wheel.
            Assert.DoesNotContain("SpinScreen", scene.VisibleScreens());
        }

        [Fact]
        public void LaterSpinsCostAVideoAndTheCooldownGrows()
        {
            StartAtLevelTwo();
            Press("Bonuses");
            Press("SpinBonus");
            Press("SpinClose");
            Assert.False(scene.SpinTimer.isAvailable());
            // The income bonus shares the badge: take it too (free, its minimum with no income).
            var coins = vals.getTotalCoins();
            Press("Bonuses");
            Press("IncomeBonus");
            // With no creatures, the income bonus pays its minimum, engine.minLevelReward.
            Assert.Equal(coins + engine.minLevelReward, vals.getTotalCoins());
            Wait(28f);
            Assert.False(scene.SpinTimer.isAvailable());
            Assert.False(Badge.activeSelf);
            Wait(3f);
            // The spin is not ready after 28 s but is ready by 31 s, so the first cooldown ends
            // between those two times.
            Assert.True(scene.SpinTimer.isAvailable());
            Assert.True(Badge.activeSelf);

            Press("Bonuses");
            Assert.True(SpinBonus.normalOption.activeSelf);   // "watch video"
            Press("SpinBonus");
            Wait(0.5f);
            Assert.Contains("SpinScreen", scene.VisibleScreens());
            // The cooldown survives a restart and has grown to the next step, 45 s.
            Start();
            // 42 s is still short of the grown cooldown, and 45 s reaches it.
            Wait(42f);
            Assert.False(scene.SpinTimer.isAvailable());
            Wait(3f);
            Assert.True(scene.SpinTimer.isAvailable());
        }

        [Fact]
        public void VipSpinCostsDiamondsAndTooFewOpenTheGemsScreen()
        {
            StartAtLevelTwo();
            int price = ((BonusesScreen)scene.Gui.bonusesScreen).buttons[2].diamondsPrice;
            Assert.Equal(5, vals.getDiamonds());
            Press("Bonuses");
            Press("SpinVipBonus");
            Assert.Equal(5 - price, vals.getDiamonds());
            Assert.Contains("SpinScreen", scene.VisibleScreens());
            Assert.True(scene.SpinTimer.isAvailable());   // no cooldown for a paid spin

            Press("SpinClose");
            Press("Bonuses");
            Press("SpinVipBonus");
            // The second try has too few gems, so the count is unchanged and the gems screen opens
            // instead of the wheel.
            Assert.Equal(5 - price, vals.getDiamonds());
            Assert.Contains("GemsScreen", scene.VisibleScreens());
            Assert.DoesNotContain("SpinScreen", scene.VisibleScreens());
        }
    }
}
