/*
 * Checks the tutorial hints: the finger pointing at the first creature card, the talking king with
 * a text per hint, the tap-to-speed-up finger, the boosters finger and the timed message. The
 * tests meet the hints in the order a new player does. They buy cards with Press, tap one fixed
 * board point and let time pass with Idle. At each step they assert which fingers, focus overlays
 * and king hints are visible.
 */
using UnityEngine;
using Xunit;

namespace Tests
{
    public class TutorialTests : GameTest
    {
        Tutorial tut => scene.Tutorial;

        /// <summary>
        /// Looks up the king's hint entry of the given type and reports whether its object is
        /// active.
        /// </summary>
        bool HintShown(TutorialHint h) => tut.king.hints.Find(x => x.hintType == h).gameObject.activeSelf;

        /// <summary>
        /// One fixed screen point on the board, used for every tap.
        /// </summary>
        void TapBoard() => Tap(540, 1100);

        /// <summary>Lets time pass in coarse frames: the hints run on timers.</summary>
        static void Idle(float seconds) => EngineLoop.Run(seconds, 0.1f);

        [Fact]
        public void FirstRunGuidesToTheFirstCreatureThenToTapping()
        {
            Assert.True(tut.initialFinger.isVisible());
            Assert.Contains("Focus", scene.VisibleScreens());
            Assert.Contains("TalkingKing", scene.VisibleScreens());
            Assert.True(HintShown(TutorialHint.TUTORIAL1_LUMBERJACK));
            Press("Lumberjack");
            Wait(0.5f);
            Assert.False(tut.initialFinger.isVisible());
            Assert.DoesNotContain("Focus", scene.VisibleScreens());
            Assert.DoesNotContain("TalkingKing", scene.VisibleScreens());

            // Within 5 seconds of the first purchase, the speed-up hint comes up in place of the
            // first hint.
            Idle(5f);
            Assert.True(tut.speedUpFinger.isVisible());
            Assert.Contains("FocusSpeedUp", scene.VisibleScreens());
            Assert.Contains("TalkingKing", scene.VisibleScreens());
            Assert.True(HintShown(TutorialHint.TUTORIAL2_TAP_TO_SPEEDUP));
            Assert.False(HintShown(TutorialHint.TUTORIAL1_LUMBERJACK));
            var fish = tut.speedUp.fish.anchoredPosition;
            Wait(0.3f);
            // The fish in the speed-up hint is animated, so its position changes over 0.3 s.
            Assert.NotEqual(fish, tut.speedUp.fish.anchoredPosition);
            // Exactly engine.speedUpHintTaps taps dismiss the hint.
            for (int i = 0; i < engine.speedUpHintTaps; i++) TapBoard();
            Wait(0.5f);
            Assert.False(tut.speedUpFinger.isVisible());
            Assert.DoesNotContain("FocusSpeedUp", scene.VisibleScreens());
            Assert.DoesNotContain("TalkingKing", scene.VisibleScreens());
        }

        [Fact]
        public void TheFirstHintReturnsAtEachStartUntilACreatureIsBought()
        {
            Start();
            Assert.True(tut.initialFinger.isVisible());
            Press("Lumberjack");
            Start();
            Idle(6f);
            // With a creature already owned, a restart followed by 6 idle seconds brings back no
            // finger, focus or king.
            Assert.False(tut.initialFinger.isVisible() || tut.speedUpFinger.isVisible());
            Assert.DoesNotContain("Focus", scene.VisibleScreens());
            Assert.DoesNotContain("TalkingKing", scene.VisibleScreens());
        }

        [Fact]
        public void TheSpeedUpHintGoesByItselfWhenTooFewTaps()
        {
            Press("Lumberjack");
            Idle(5.5f);
            // The loop starts at 1, so this is one tap short of the count that dismisses the hint.
            for (int i = 1; i < engine.speedUpHintTaps; i++) TapBoard();
            Assert.True(tut.speedUpFinger.isVisible());
            // The king's hint has its own time (6 s), the finger and the focus stay 9 s.
            Idle(6.5f);
            Assert.DoesNotContain("TalkingKing", scene.VisibleScreens());
            Assert.True(tut.speedUpFinger.isVisible());
            Idle(3f);
            // Idle time since the purchase totals 5.5 + 6.5 + 3 = 15 s: the king was gone by 12 s,
            // and the finger and focus are gone by 15 s.
            Assert.False(tut.speedUpFinger.isVisible());
            Assert.DoesNotContain("FocusSpeedUp", scene.VisibleScreens());
        }

        [Fact]
        public void TheBoostersHintShowsWithTheFirstHeroesGuardAndHidesOnTapsOrTheSpecialsTab()
        {
            vals.addCoins(100000);
            Press("Lumberjack");
            Press("Miner");
            Wait(1f);                             // the next card flips over
            Press("Knight");                      // Wizard's and Tapper's preferred hero: they uncover, the hint shows
            Wait(0.5f);
            Press("NewFishClose");
            Wait(0.5f);
            Assert.True(tut.boostersFinger.isVisible());
            TapBoard();                           // too soon to hide it
            Assert.True(tut.boostersFinger.isVisible());
            // After three more seconds, the next tap does hide the hint.
            Wait(3f);
            TapBoard();
            Wait(0.5f);
            Assert.False(tut.boostersFinger.isVisible());

            Press("Lumberjack");
            Press("Miner");
            Press("Knight");
            Wait(0.5f);
            Press("Archer");
            Wait(0.5f);
            Press("NewFishClose");
            Wait(0.5f);
            // Buying through to the Archer brings the hint back, and switching to the specials tab
            // hides it without any tap.
            Assert.True(tut.boostersFinger.isVisible());
            Press("TabSpecials");
            Wait(0.5f);
            Assert.False(tut.boostersFinger.isVisible());
        }

        [Fact]
        public void AHintShownAfterAManualHideIsNotHiddenByTheEarlierHintsTimer()
        {
            tut.king.showHint(TutorialHint.TUTORIAL2_TAP_TO_SPEEDUP);   // hides itself after 6 s
            Idle(3f);
            // Hiding by hand must stop the first hint's 6-second timer. 3 + 5 = 8 s later the
            // second hint is still up, although the first timer would have run out at 6 s.
            tut.king.hide();
            tut.king.showHint(TutorialHint.TUTORIAL1_LUMBERJACK);       // stays until hidden
            Idle(5f);
            Assert.Contains("TalkingKing", scene.VisibleScreens());
            Assert.True(HintShown(TutorialHint.TUTORIAL1_LUMBERJACK));

            // A hint type the king has no text for shows the king alone.
            tut.king.hints.RemoveAt(1);
            tut.king.showHint(TutorialHint.TUTORIAL2_TAP_TO_SPEEDUP);
            // The new hint still replaces the lumberjack hint shown before it.
            Assert.False(HintShown(TutorialHint.TUTORIAL1_LUMBERJACK));
        }

        [Fact]
        public void AMessageShowsItsTextForItsTime()
        {
            Press("Vip");
            Press("VipBuy");                      // the store refuses payment
            Wait(0.5f);
            Assert.True(tut.messageEl.isVisible());
            // The message shows the engine's purchase-failed text.
            Assert.Equal(engine.purchaseFailedMessage, tut.messg.text);
            Wait(2f);
            // Within 2 seconds the message hides again.
            Assert.False(tut.messageEl.isVisible());
        }
    }
}
