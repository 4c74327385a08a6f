using UnityEngine;
using UnityEngine.Advertisements;
using Xunit;

namespace Tests
{
    /// <summary>AdvertsManager with the scene's Unity Ads network: caching, interstitial intervals, rewarded videos.</summary>
    public class AdsTests : GameTest
    {
        bool MusicPlaying => scene.Sound.soundBanks[0].isPlaying();
        string Message => scene.Tutorial.messg.text;

        /// <summary>Fills the level bar and presses the level-up button: the reward screen shows the level's reward (the minimum, 100, with no income).</summary>
        void LevelUp()
        {
            engine.environment.increaseEnergyAchieved(1e9f);
            EngineLoop.Step(Frame);
            Press("LevelUpButton");
            Assert.Contains("RewardScreen", scene.VisibleScreens());
        }

        [Fact]
        public void RewardedVideosPayTheDoubledLevelRewardTheGemsAndTheVideoBonus()
        {
            Assert.True(Advertisement.isInitialized);
            Assert.True(Advertisement.IsReady("video") && Advertisement.IsReady("rewardedVideo"));
            LevelUp();
            var coins = vals.getTotalCoins();
            Press("Double");
            Assert.Equal(coins + 200, vals.getTotalCoins());
            Assert.True(MusicPlaying);
            Assert.True(Advertisement.IsReady("rewardedVideo"));

            int diamonds = vals.getDiamonds();
            scene.Gui.showBuyMoreDiamonds(true);
            Press("GemsForVideo");
            Assert.Equal(diamonds + 5, vals.getDiamonds());

            // The income bonus is free once; then it costs a video while its timer is available.
            vals.useInitialFreeBonus(BonusType.INCOME_GAIN);
            scene.Gui.showBonusesScreen(true);
            coins = vals.getTotalCoins();
            Press("IncomeBonus");
            Assert.True(vals.getTotalCoins() > coins);
            Assert.False(scene.IncomeTimer.isAvailable());
        }

        [Fact]
        public void TheVideoRunsWithTheMusicPausedAndAMissingVideoPaysNothing()
        {
            bool pausedDuringVideo = false;
            scene.Adverts.setRewardedVideoCompleted(v => pausedDuringVideo = !MusicPlaying, v => { });
            Assert.Equal(1, scene.Adverts.showVideo());
            Assert.True(pausedDuringVideo);
            Assert.False(scene.Adverts.hasVideo());

            LevelUp();
            var coins = vals.getTotalCoins();
            Press("Double");
            Assert.Equal(coins, vals.getTotalCoins());
            Assert.Equal(engine.noVideoMessage, Message);
            Assert.True(MusicPlaying);
            Assert.Contains("RewardScreen", scene.VisibleScreens());
            // The failed attempt cached a new video, so the reward can still be doubled.
            Press("Double");
            Assert.Equal(coins + 200, vals.getTotalCoins());
        }

        [Fact]
        public void InterstitialsWaitTheMinimumIntervalFromStartAndBetweenShows()
        {
            int shown = 0;
            var ads = scene.Adverts;
            ads.interstitialMinTimeout = 3f;
            ads.setInterstitalHidden(v => shown++);
            ads.showInterstitialIfNeeded();
            Assert.Equal(0, shown);
            Assert.True(ads.hasInterstitial());

            Wait(3f);
            Advertisement.Show("video", r => { });
            ads.showInterstitialIfNeeded();
            Assert.Equal(0, shown);
            // A failed attempt does not restart the wait.
            ads.cacheInterstitial();
            ads.showInterstitialIfNeeded();
            Assert.Equal(1, shown);
            Assert.False(ads.hasInterstitial());

            ads.cacheInterstitial();
            LevelUp();
            Press("Collect");
            Assert.Equal(1, shown);
            Wait(3f);
            LevelUp();
            Press("Collect");
            Assert.Equal(2, shown);
        }
    }
}
