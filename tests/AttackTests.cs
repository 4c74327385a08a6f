/*
 * Tests attacks on other players from start to finish. StartWith restarts the game one level up
 * with a chosen number of Knight and Archer fish and seeds Random, and Battle presses the attack
 * button and its bonus, then runs frames until the battle ends or the rescue screen appears.
 * Whether a battle is on is read from the main camera's height alone. The tests cover a won battle
 * and its payout, a lost battle and the rescue screen, taps shortening a battle, and the case with
 * no attackers.
 */
using System.Linq;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class AttackTests : GameTest
    {
        GameObject Badge => scene.Gui.newAttackNotif;
        /// <summary>
        /// The tests take any main camera y below -50 as the battle view, so this is the only
        /// battle check they use.
        /// </summary>
        bool InBattle => scene.MainCamera.transform.position.y < -50f;

        /// <summary>Restarts at level 2 with the given attackers; seeds Random (the battle).</summary>
        void StartWith(int knights, int archers)
        {
            // The level and fish are changed before Start so the restarted game reads them;
            // seeding after Start gives the battle the same random draws in every run, whatever
            // Start itself drew.
            vals.increaseLevel();
            vals.increaseFish(scene.Kind("Knight").dataId, knights);
            vals.increaseFish(scene.Kind("Archer").dataId, archers);
            Start();
            UnityEngine.Random.InitState(0);
        }

        /// <summary>Opens the attack screen and starts the battle; returns the seconds it lasted.</summary>
        float Battle(bool tapping = false)
        {
            Press("Attack");
            Press("AttackPlayerBonus");
            Wait(0.5f);
            Assert.True(InBattle);
            float start = Time.time;
            // 30 * 30 caps the loop at 900 frames, so a battle that never ends fails the caller's
            // asserts instead of hanging; a loss stops the loop early at the rescue screen.
            for (int i = 0; i < 30 * 30 && InBattle && !scene.VisibleScreens().Contains("RescueScreen"); i++)
            {
                // A tapping run taps at pixel (540, 1000) in place of the plain step;
                // TapsSpeedTheBattleUp compares the two kinds of run.
                if (tapping) Tap(540, 1000);
                else EngineLoop.Step(Frame);
            }
            return Time.time - start;
        }

        [Fact]
        public void AStrongArmyWinsAgainstABuiltInPlayerIsPaidAndComesBack()
        {
            StartWith(1, 3);
            // One knight and three archers are expected to show 2 + 3 * 5 = 17 on the attack
            // button.
            int strength = 2 + 3 * 5;
            Assert.Contains("AttackButton", scene.VisibleScreens());
            Assert.Equal(strength.ToString(), scene.Gui.attackValue.text);
            Wait(1.5f);
            Assert.True(Badge.activeSelf);

            var coins = vals.getTotalCoins();
            Press("Attack");
            Press("AttackPlayerBonus");
            Assert.True(InBattle);
            Assert.NotNull(Object.FindObjectOfType<AttackScene>());
            Assert.False(scene.AttackTimer.isAvailable());
            Assert.False(Badge.activeSelf);
            // Not signed in: a built-in player near the player's strength (3/4 of it, up to 10 more).
            Assert.NotEmpty(scene.Gui.opponentName.text);
            // With strength 17, 17 * 3 / 4 is 12 in integer division, so the opponent's strength
            // must lie between 12 and 22.
            Assert.InRange(int.Parse(scene.Gui.opponentStr.text), strength * 3 / 4, strength * 3 / 4 + 10);

            // This uses the same 900-frame cap as Battle, without stopping at the rescue screen,
            // since this battle must be won.
            for (int i = 0; i < 30 * 30 && InBattle; i++) EngineLoop.Step(Frame);
            Assert.False(InBattle);
            Assert.DoesNotContain("RescueScreen", scene.VisibleScreens());
            // Paid once: 120 s of income (and what the board earned meanwhile).
            double reward = engine.roundMoney((ulong)engine.getTotalCurrentIncome() * 120), paid = (double)(vals.getTotalCoins() - coins);
            // The upper bound of 1.5 times the reward leaves room for the board's income but fails
            // if the reward were paid twice.
            Assert.InRange(paid, reward, reward * 1.5);
            Wait(Frame);
            Assert.Null(Object.FindObjectOfType<AttackScene>());
            // The count of 4 matches the one knight and three archers that went to battle.
            Assert.Equal(4, engine.environment.getFishesNumber());
        }

        [Fact]
        public void ALostBattleShowsTheRescueScreenWhereOnlyTheVideoPays()
        {
            StartWith(1, 0);
            // No bubbles during a battle.
            engine.babelInterval = 1f;
            Battle();
            // Even with a bubble due every second, none may be visible while the battle runs.
            Assert.DoesNotContain(scene.Gui.babels, b => b.isVisible());
            Assert.Contains("RescueScreen", scene.VisibleScreens());
            var coins = vals.getTotalCoins();
            Press("RescueClose");
            Assert.False(InBattle);
            // Closing the rescue screen pays less than the minimum attack reward, while the video
            // below must pay at least that.
            Assert.True(vals.getTotalCoins() - coins < engine.minAttackReward);
            Wait(1.5f);
            Assert.Contains(scene.Gui.babels, b => b.isVisible());
            // A long interval again keeps bubbles out of the rest of the test.
            engine.babelInterval = 1000f;

            // After the cooldown the badge is back and the next attack costs a video.
            Wait(30f);
            Assert.True(Badge.activeSelf);
            // Random is not reseeded, so this battle continues the first one's sequence; with a
            // single knight it must still be lost.
            Battle();
            Assert.Contains("RescueScreen", scene.VisibleScreens());
            coins = vals.getTotalCoins();
            Press("RescueVideo");
            Assert.True(vals.getTotalCoins() - coins >= engine.minAttackReward);
            Assert.False(InBattle);
            Assert.DoesNotContain("RescueScreen", scene.VisibleScreens());
        }

        [Fact]
        public void TapsSpeedTheBattleUp()
        {
            StartWith(1, 10);
            float plain = Battle();
            Wait(30f);
            // Reseeding gives the tapped battle the same random draws as the plain one, so only
            // the taps differ.
            UnityEngine.Random.InitState(0);
            float tapped = Battle(true);
            // The message reports both times if taps save one second or less.
            Assert.True(tapped < plain - 1f, tapped + " s tapped, " + plain + " s not");
        }

        [Fact]
        public void WithoutAttackersThereIsNoAttack()
        {
            StartWith(0, 0);
            Wait(1.5f);
            Assert.DoesNotContain("AttackButton", scene.VisibleScreens());
            Assert.False(Badge.activeSelf);
            // Single() also checks that the attack screen holds exactly one BonusButton, inactive
            // ones included.
            var attack = scene.Gui.attackScreen.GetComponentsInChildren<BonusButton>(true).Single();
            engine.handleBonusTaken(attack);
            Wait(0.5f);
            Assert.False(InBattle);
            // A refused attack must leave both the attack timer and the initial free attack
            // unused.
            Assert.True(scene.AttackTimer.isAvailable());
            Assert.True(vals.hasInitialFreeBonus(BonusType.ATTACK_PLAYER));
        }
    }
}
