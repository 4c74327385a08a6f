/*
 * Exercises the gem shop and the VIP subscription from level 2, with TestStore's flags deciding
 * whether payments are approved and whether a subscription is reported active. The prices on the
 * gems and VIP screens come from the store. A refused payment shows the failure message and
 * changes nothing, and an approved one pays the pack's gems. Restart rebuilds the scene over the
 * same save folder, so daily rewards, free bonuses and the subscription state can be checked
 * across starts. LevelUp forces a level-up to compare the rewards with and without the
 * subscription.
 */
using System;
using CodeStage.AntiCheat.ObscuredTypes;
using Example;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

namespace Tests
{
    /// <summary>The gems shop and the VIP subscription against the store stand-in, which takes no payment.</summary>
    public class ShopTests : GameTest
    {
        /// <summary>
        /// True when the named screen is among those currently visible.
        /// </summary>
        bool Shown(string screen) => scene.VisibleScreens().Contains(screen);
        string Message => scene.Tutorial.messg.text;

        public ShopTests()
        {
            // From level 2 the gems counter with its shop button and the bonuses button show.
            vals.increaseLevel();
            Start();
        }

        /// <summary>Restarts keeping the saves, with the store reporting an active subscription or not.</summary>
        void Restart(bool subscribed)
        {
            // The store flag is set after the reset and before the scene loads, so the new start
            // reads the chosen subscription state. Pointing the data path at saves keeps the
            // stored progress.
            EngineLoop.Reset();
            TestStore.subscriptionActive = subscribed;
            EngineLoop.SetDataPath(saves);
            scene = SceneBuilder.Build(false);
            EngineLoop.LoadScene();
            Wait(0.5f);
        }

        void LevelUp()
        {
            // One huge energy gain and one frame fill the level, so the level-up button appears.
            engine.environment.increaseEnergyAchieved(1e9f);
            EngineLoop.Step(Frame);
            Press("LevelUpButton");
        }

        [Fact]
        public void GemsScreenShowsTheStorePricesARefusedPaymentGivesNothingAndAVideoGivesGems()
        {
            Press("Shop");
            Assert.True(Shown("GemsScreen"));
            var labels = Array.ConvertAll(scene.Gui.moreGems.buttons, b => b.prizeLabel.text);
            // The first four labels are the store's prices, and the video option is shown as free.
            Assert.Equal(new[] { "$0.99", "$2.99", "$7.99", "$19.99", "FREE" }, labels);
            Press("BuyGemsSmall");
            // 5 is the starting gem count, unchanged after the refused payment.
            Assert.Equal(5, vals.getDiamonds());
            Assert.Equal("PURCHASE FAILED", Message);
            Press("GemsForVideo");
            // A watched video adds 5 gems (5 to 10), the counter shows the new total, and the gems
            // screen stays open.
            Assert.Equal(10, vals.getDiamonds());
            Assert.Equal("10", scene.Gui.diamondsCounter.text);
            Assert.True(Shown("GemsScreen"));
        }

        [Fact]
        public void AnApprovedPaymentPaysThePacksGems()
        {
            TestStore.approvePurchases = true;
            Press("Shop");
            Press("BuyGemsMedium");
            // 305 is the starting 5 plus the medium pack's 300, and the huge pack then adds 3000
            // to reach 3305.
            Assert.Equal(305, vals.getDiamonds());
            Press("BuyGemsHuge");
            Assert.Equal(3305, vals.getDiamonds());
        }

        [Fact]
        public void VipOfferShowsTheStorePriceAndARefusedSubscriptionLeavesNoBonuses()
        {
            Press("Vip");
            Assert.True(Shown("VipOffer"));
            Assert.Equal("$4.99/ WEEK", scene.Gui.subscriptionPrice.text);
            Press("VipBuy");
            Assert.Equal("PURCHASE FAILED", Message);
            // After a refused subscription the offer and its button stay up, and no bonuses or
            // daily reward appear.
            Assert.True(Shown("VipOffer") && Shown("VipButton"));
            Assert.False(engine.HasSubscriptionBonuses());
            Assert.False(Shown("SubscriptionReward"));
            Assert.Equal(0, vals.getRemainingFreeBonuses());
            // Rewards keep the plain buttons, and the gems-paid spin costs its gems.
            LevelUp();
            Assert.Contains("Double", scene.Buttons().Keys);
            Assert.DoesNotContain("CollectVip", scene.Buttons().Keys);
            Press("Collect");
            Press("Bonuses");
            Assert.True(((BonusesScreen)scene.Gui.bonusesScreen).buttons[2].normalOption.activeSelf);
            Press("SpinVipBonus");
            // 3 is the starting 5 plus the 3 gems a level-up pays, minus the spin's gem price,
            // since without the subscription this spin is paid in gems.
            Assert.Equal(3, vals.getDiamonds());
        }

        [Fact]
        public void ASubscriptionGivesItsDailyGemsFreeBonusesAndTripledRewards()
        {
            TestStore.approvePurchases = true;
            Press("Vip");
            Press("VipBuy");
            // An approved subscription hides the offer and its button and opens the daily reward
            // at once.
            Assert.False(Shown("VipOffer") || Shown("VipButton"));
            Assert.True(engine.HasSubscriptionBonuses());
            Assert.True(Shown("SubscriptionReward"));
            Press("SubscriptionCollect");
            // Collecting gives 30 gems (5 to 35) and 4 free bonuses.
            Assert.Equal(35, vals.getDiamonds());
            Assert.Equal(4, vals.getRemainingFreeBonuses());
            Press("Bonuses");
            Assert.True(((BonusesScreen)scene.Gui.bonusesScreen).buttons[2].vipOption.activeSelf);
            Press("SpinVipBonus");
            // With free bonuses left, the VIP spin uses one (4 to 3) instead of gems, which stay
            // at 35.
            Assert.Equal(35, vals.getDiamonds());
            Assert.Equal(3, vals.getRemainingFreeBonuses());
            Assert.True(Shown("SpinScreen"));

            // The same day gives no second reward; rewards are tripled with their own button.
            Restart(true);
            // On the same day there is no second daily reward, and the free bonuses keep their
            // count of 3 rather than refilling.
            Assert.False(Shown("SubscriptionReward") || Shown("VipButton"));
            Assert.Equal(3, vals.getRemainingFreeBonuses());
            LevelUp();
            // The level-up's 3 gems are paid just as they are without the subscription.
            Assert.Equal(35 + 3, vals.getDiamonds());
            Assert.DoesNotContain("Double", scene.Buttons().Keys);
            // 310 is the starting 10 coins plus the 300 paid through CollectVip.
            Assert.True(scene.Press("CollectVip"));
            Assert.Equal(10 + 300, (int)vals.getTotalCoins());

            // The next day gives both again.
            ObscuredPrefs.SetLong(engine.subscriptionDaily.itemKey, DateTime.Now.AddDays(-1).ToFileTime());
            ObscuredPrefs.SetLong(engine.freeBonusesDaily.itemKey, DateTime.Now.AddDays(-1).ToFileTime());
            Restart(true);
            Assert.True(Shown("SubscriptionReward"));
            Assert.Equal(4, vals.getRemainingFreeBonuses());

            // Without the subscription the free bonuses go and the offer is back.
            Restart(false);
            // When the store reports no subscription, the start drops the remaining free bonuses
            // to 0.
            Assert.Equal(0, vals.getRemainingFreeBonuses());
            Assert.True(Shown("VipButton"));
        }
    }
}
