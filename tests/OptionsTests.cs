/*
 * Checks the options screen, language switching, card rebuilding, the back key and the sound banks
 * by pressing buttons by name. Each check reads the option's on and off objects, the saved
 * PlayerVals, the Localization instance or a bank's AudioSource. Several tests call Start again,
 * which rebuilds the scene on the same save folder, to check what a restart restores.
 */
using GameToolkit.Localization;
using UnityEngine;
using UnityEngine.Advertisements;
using Xunit;

namespace Tests
{
    public class OptionsTests : GameTest
    {
        /// <summary>
        /// Pressing each of these once turns every OptionButton off, as asserted right after the
        /// presses.
        /// </summary>
        static readonly string[] Switches = { "Music", "Sound", "PinchZoom", "AdsTracking" };

        /// <summary>The state an option's OnOffObject shows; exactly one of its two objects is on.</summary>
        bool Shown(OptionButton b)
        {
            var o = scene.Gui.optionsScreen.getButton(b);
            // Requiring exactly one active object makes the returned state unambiguous.
            Assert.NotEqual(o.onObject.activeSelf, o.offObject.activeSelf);
            return o.onObject.activeSelf;
        }

        AudioSource Bank(ClipType t) => scene.Sound.getBank(t).audSource;

        string CardName(string kind) => scene.Buttons()[kind].GetComponent<FishCard>().fishName.text;

        [Fact]
        public void SwitchesShowTheirStateAndAreSavedForTheNextStart()
        {
            Press("Options");
            Assert.Contains("OptionsScreen", scene.VisibleScreens());
            foreach (OptionButton b in System.Enum.GetValues(typeof(OptionButton))) Assert.True(Shown(b));
            // The AdsTracking switch drives the advertising consent flag.
            Assert.True(Advertisement.userConsent);
            foreach (var s in Switches) Press(s);
            foreach (OptionButton b in System.Enum.GetValues(typeof(OptionButton))) Assert.False(Shown(b));
            Assert.False(Advertisement.userConsent);

            // After a restart on the same saves the switches, stored values and consent stay off,
            // and music does not play.
            Start();
            foreach (OptionButton b in System.Enum.GetValues(typeof(OptionButton))) Assert.False(Shown(b));
            Assert.False(vals.getMusic() || vals.getSound() || vals.getPinchZoom() || vals.getAdsTracking());
            Assert.False(Advertisement.userConsent);
            Assert.False(Bank(ClipType.MUSIC).isPlaying);
        }

        [Fact]
        public void LanguageChangesTheNamesAndIsRestoredAtTheNextStart()
        {
            // English is the starting language in a fresh save folder.
            Assert.Equal(SystemLanguage.English, Localization.Instance.CurrentLanguage);
            Assert.Equal("LUMBERJACK", CardName("Lumberjack"));
            Press("Options");
            Press("LanguageNext");
            Assert.Equal(SystemLanguage.Polish, Localization.Instance.CurrentLanguage);
            Assert.Equal("DRWAL", CardName("Lumberjack"));

            Start();
            Assert.Equal(SystemLanguage.Polish, Localization.Instance.CurrentLanguage);
            Assert.Equal("DRWAL", CardName("Lumberjack"));
            // Previous wraps from the first language to the last; German has no name, so the default one shows.
            Press("Options");
            // Worked case: from Polish, the first Previous goes to English, the first language,
            // and the second wraps to German, the last. Next then wraps from German back to
            // English.
            Press("LanguagePrev");
            Press("LanguagePrev");
            Assert.Equal(SystemLanguage.German, Localization.Instance.CurrentLanguage);
            Assert.Equal("LUMBERJACK", CardName("Lumberjack"));
            Press("LanguageNext");
            Assert.Equal(SystemLanguage.English, Localization.Instance.CurrentLanguage);
        }

        [Fact]
        public void CardsRebuiltForATabNoLongerFollowTheLanguage()
        {
            // Reads the private LocaleChanged event by reflection, so the number of subscribed
            // handlers can be counted.
            var field = typeof(Localization).GetField("LocaleChanged", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
            int Followers() => ((System.Delegate)field.GetValue(Localization.Instance))?.GetInvocationList().Length ?? 0;
            int followers = Followers();
            // Switching tabs rebuilds the cards; an equal handler count afterwards means the
            // rebuilt cards add no subscribers.
            Press("TabSpecials");
            Press("TabHeroes");
            EngineLoop.Step(Frame);
            Assert.Equal(followers, Followers());
            Press("Options");
            Press("LanguageNext");
            Assert.Equal("DRWAL", CardName("Lumberjack"));
        }

        [Fact]
        public void BackKeyClosesAnOpenWindowBeforeTheGameMayQuit()
        {
            // With no window open the game may quit.
            Assert.True(scene.Gui.canQuit());
            foreach (var (button, screen) in new[] { ("Options", "OptionsScreen"), ("ChangeWorld", "ChangeWorldScreen") })
            {
                Press(button);
                Assert.False(scene.Gui.canQuit());
                engine.onBackPressed();
                // The wait lets the window close before its screen is checked.
                Wait(0.5f);
                Assert.DoesNotContain(screen, scene.VisibleScreens());
                Assert.True(scene.Gui.canQuit());
            }
        }

        [Fact]
        public void SoundEnginePlaysMusicAndEachBanksClips()
        {
            Assert.True(Bank(ClipType.MUSIC).isPlaying);
            Assert.Equal("MUSIC_MAIN", Bank(ClipType.MUSIC).clip.name);
            Assert.Equal("UI_EXTERNAL_HINT", Bank(ClipType.UI_EXTERNAL).clip.name);   // the king's first hint
            Press("Lumberjack");
            Press("Miner");                                                             // too few coins
            Assert.Equal("UI_EFFECT_LOCKED", Bank(ClipType.UI_EFFECT).clip.name);
            // Six seconds give the Lumberjack bought above time to play its sword effect.
            Wait(6f);
            Assert.Equal("GAMEPLAY_EFFECT_SWORD", Bank(ClipType.GAMEPLAY_EFFECT).clip?.name);
        }

        [Fact]
        public void SwitchedOffSoundAndMusicPlayNothingUntilSwitchedOn()
        {
            Press("Options");
            Press("Sound");
            Press("Music");
            Assert.False(Bank(ClipType.MUSIC).isPlaying);

            // With both switches off from the start, the banks are never given a clip at all,
            // which is why these clips are null rather than stopped.
            Start();
            Assert.Null(Bank(ClipType.MUSIC).clip);
            Assert.Null(Bank(ClipType.UI_EXTERNAL).clip);
            Press("Lumberjack");
            Press("Miner");
            Wait(6f);
            Assert.Null(Bank(ClipType.UI_EFFECT).clip);
            Assert.Null(Bank(ClipType.GAMEPLAY_EFFECT).clip);
            // Music switched back on starts the main tune.
            Press("Options");
            Press("Music");
            Assert.True(Bank(ClipType.MUSIC).isPlaying);
            Assert.Equal("MUSIC_MAIN", Bank(ClipType.MUSIC).clip.name);
        }
    }
}
