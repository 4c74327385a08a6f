/*
 * Runs the idle game's main loop and economy. Start wires sound, texts, leaderboards and ads,
 * forces the first world and its first kind to be owned, starts the selected world, and checks the
 * subscription and the time-away reward before setting started, which gates Update. Each frame
 * Update drives the current Environment, board taps and the level bar unless a world switch is
 * pending; it also spawns bubbles, refreshes the attack and spin badges once a second and saves
 * every saveInterval seconds. Coin rewards are seconds of total income, computed in
 * getIncomeReward, capped at a quarter of ulong.MaxValue and rounded down to three significant
 * digits. The attacking and switchingWorld flags keep taps, bubbles and world changes out while a
 * battle or a fade runs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Numerics;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using DG.Tweening;
using BRARIVEL.FaceGuess.Systems;
using obvenor;
using Vector2 = UnityEngine.Vector2;
using Vector3 = UnityEngine.Vector3;

/// <summary>
/// The game's centre: Start starts the game, Update runs it, and the other scripts and the scene's
/// buttons call its methods. Coins are BigInteger in PlayerVals; screens show them through
/// formatMoney.
/// </summary>
public class GameEngine : MonoBehaviour
{
    /// <summary>
    /// Set in Awake; onObvenorInitialized compares against it to ignore an engine that is no longer
    /// the current one.
    /// </summary>
    public static GameEngine instance;

    public PlayerVals           playerVals;
    public GUIController        guiController;
    public FollowCamera         followCamera;
    public AquariumContainer    aquariumContainer;
    public Purchaser            purchaser;
    public SoundEngine          soundEngine;
    public LocalsManager        localsManager;
    public BoostersContainer    boostersContainer;
    public AttackHandler        attackHandler;
    public AdvertsManager       advertsManager;
    public LeaderboardsAccessor leaderboardsAccessor;
    public Notifications        notifications;
    public Tutorial             tutorial;
    public BurstManager         burstManager;
    public TimedItem            spinTimer;          // the spin wheel's cooldown (isspin = true); the spin BonusButton's timedItem
    public TimedItem            attackTimer;        // the attack's cooldown (isspin = false); the attack BonusButton's timedItem
    public DailyItem            subscriptionDaily;  // once a day: the subscription's gems
    public DailyItem            freeBonusesDaily;   // once a day: refills the subscription's free bonuses

    /// <summary>
    /// NonSerialized keeps Unity from storing it; it stays null until startWorld runs from Start,
    /// which getCurrentSpeedFactor guards against.
    /// </summary>
    [NonSerialized]
    public Environment          environment;        // the current world's Environment, set when a world starts

    /// <summary>
    /// Levels at which onLevelUpPressed builds a new base, found with Array.IndexOf, so order does
    /// not matter: reaching 6 upgrades the base, reaching 7 does not.
    /// </summary>
    public int[]  baseUpgradeLevels = new int[] { 3, 6, 10, 15, 21, 28, 36, 45 };
    public int    diamondsOptionsLevel = 2;     // from this level gem prices show on the cards
    public int    multipliersLevel = 3;         // from this level the buy multiplier button shows
    public int    bonusesLevel = 2;             // from this level the bonuses button shows
    public int    levelDiamonds = 1;            // gems for each level up
    /// <summary>
    /// Worked: a total income of 1234 coins per second pays 74040 for a level, which roundMoney
    /// turns into 74000.
    /// </summary>
    public float  levelRewardSeconds = 60f;     // seconds of income a level-up pays
    /// <summary>
    /// Floor for the level reward and also for the income bonus in runBonus.
    /// </summary>
    public ulong  minLevelReward = 100;
    public float  babelInterval = 40f;          // seconds between bubbles
    /// <summary>
    /// Compared with Random.value in handleBabels, so 0.2 makes about one bubble in five a gem
    /// bubble.
    /// </summary>
    public float  diamondBabelChance = 0.2f;
    /// <summary>
    /// Gems in a gem bubble; a coin bubble pays babelIncomeSeconds of income, at least
    /// minBabelCoins, fixed when the bubble appears.
    /// </summary>
    public int    babelDiamonds = 1;
    public float  babelIncomeSeconds = 20f;
    public ulong  minBabelCoins = 50;
    public float  dragonRewardSeconds = 30f;    // a coin dragon pays this many seconds of income per reward unit
    /// <summary>
    /// Floor of a coin dragon's reward, applied after the seconds are multiplied out.
    /// </summary>
    public ulong  minDragonReward = 200;
    /// <summary>
    /// tapDragon scales this by the dragon's lossyScale.y, so a dragon at scale 2 accepts taps up
    /// to 3 units away.
    /// </summary>
    public float  dragonTapRadius = 1.5f;       // world units around the dragon that count as a tap on it
    public float  incomeBonusSeconds = 300f;    // the income bonus pays this many seconds of income
    /// <summary>
    /// attackRewardSeconds and minAttackReward pay both a won battle and a rescued one.
    /// </summary>
    public float  attackRewardSeconds = 120f;
    public ulong  minAttackReward = 500;
    /// <summary>
    /// Passed with the player's strength to getOpponentForRace when a battle starts.
    /// </summary>
    public float  attackWeakerProbability = 0.6f;
    /// <summary>
    /// checkWelcomeBack ignores absences shorter than the minimum and counts at most the maximum:
    /// 30 s away pays nothing, 5 hours away counts as 7200 s.
    /// </summary>
    public float  minWelcomeBackSeconds = 60f;
    public float  maxWelcomeBackSeconds = 7200f;
    /// <summary>
    /// subscriptionGems is paid by onCollectSubscriptionReward; subscriptionFreeBonuses is written
    /// into PlayerVals once per calendar day by checkSubscription, and each one replaces a gem
    /// price in handleBonusTaken.
    /// </summary>
    public int    subscriptionGems = 30;
    public int    subscriptionFreeBonuses = 4;
    /// <summary>
    /// With the defaults a level pays 3 gems instead of 1 and a collected reward triples.
    /// </summary>
    public int    subscriptionMultiplier = 3;   // level, gem and dragon rewards with a subscription
    /// <summary>
    /// Seconds after the first purchase before the speed-up hint; the hint closes after
    /// speedUpHintTaps board taps or after 9 s, checked in Update's once-a-second block.
    /// </summary>
    public float  speedUpHintDelay = 5f;
    public int    speedUpHintTaps = 3;
    public float  saveInterval = 10f;

    /// <summary>
    /// Texts shown through tutorial.showMessage for 2 or 3 seconds.
    /// </summary>
    public string noVideoMessage = "NO VIDEO AVAILABLE";
    public string purchaseFailedMessage = "PURCHASE FAILED";
    public string dragonWarningMessage = "A DRAGON IS COMING! TAP IT!";
    public string waitMessage = "WAIT A MOMENT";
    public string vipActiveMessage = "VIP ACTIVE";

    /// <summary>
    /// False until the last step of Start; Update does nothing before it, and isSpawning reports
    /// it.
    /// </summary>
    protected bool started;
    /// <summary>
    /// True from startAttack until endAttack; it stops bubbles, world switches, the speed-up hint
    /// and every board tap except the battle speed-up.
    /// </summary>
    protected bool attacking;
    /// <summary>
    /// True during the 0.4 s black fade; Update leaves the environment, input and level bar alone
    /// meanwhile.
    /// </summary>
    protected bool switchingWorld;
    /// <summary>
    /// Set once the bar reaches 1 so enableNextLevel fires once per level; cleared by
    /// onLevelUpPressed and startWorld.
    /// </summary>
    protected bool levelReady;
    /// <summary>
    /// Last factor sent to the level bar; -1 makes the next updateLevelBar redraw after a world
    /// start.
    /// </summary>
    protected float lastLevelFactor = -1f;
    /// <summary>
    /// Coins shown on the reward screen and not yet paid; 0 means nothing waits, which both reward
    /// buttons test first.
    /// </summary>
    protected ulong pendingReward;
    /// <summary>
    /// Whether pendingReward came from checkWelcomeBack rather than a level-up; it picks the popup
    /// in payReward and blocks the interstitial after collecting.
    /// </summary>
    protected bool pendingWelcomeBack;
    /// <summary>
    /// Gems from dragons still waiting on the gem reward screen; each further gem dragon adds to it
    /// until it is collected.
    /// </summary>
    protected ulong pendingDiamonds;
    /// <summary>
    /// lastBabelTime, lastSaveTime and lastBadgeTime are Time.time stamps for Update's bubble, save
    /// and once-a-second checks.
    /// </summary>
    protected float lastBabelTime;
    protected float lastSaveTime;
    protected float lastBadgeTime;
    /// <summary>
    /// Last tab given to onTabSelected; showUncovered adds the next covered card only on the
    /// creatures tab.
    /// </summary>
    protected TabType currentTab;
    /// <summary>
    /// True while the first-run finger shows; it locks card scrolling and ends with the first
    /// purchase.
    /// </summary>
    protected bool initialTutorial;
    protected bool speedUpActive;
    protected float speedUpStart;
    protected int speedUpTaps;
    /// <summary>
    /// Spin availability at the previous badge check, so the spin badge is raised only on the
    /// change from false to true.
    /// </summary>
    protected bool spinWasAvailable;
    /// <summary>
    /// Units for 1000 to the power 1 through 4 sit at indexes 1 to 4; getMoneyUnit continues past
    /// the last with two letters.
    /// </summary>
    protected string[] moneyUnits = new string[] { "", "K", "M", "B", "T" };

    private void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// Order matters here: sound and texts first, then leaderboards and ads, the forced first world
    /// before startWorld, the GUI before any counter update, and started last so Update waits for
    /// all of it.
    /// </summary>
    private void Start()
    {
        soundEngine.init(playerVals);
        soundEngine.playMusic(MusicType.MAIN);
        localsManager.init();

        // Registers the level board and two callbacks that only log; sign-in and achievements
        // follow.
        leaderboardsAccessor.initialize(leaderboardsAccessor.getLeaderboardName((int)LeaderboardType.LEVEL), onBestScoreLoaded, onFriendsLoaded);
        leaderboardsAccessor.authenticate();
        leaderboardsAccessor.loadAchievements();

        // Subscribed before initialize runs, so a completion raised during it still reaches
        // onObvenorInitialized.
        if (advertsManager.useObvenor)
        {
            Obvenor.OnInitializationCompleted += onObvenorInitialized;
        }
        advertsManager.initialize();
        advertsManager.setAdsTracking(playerVals.getAdsTracking());
        // The hidden-interstitial callback resumes the music and caches the next interstitial.
        advertsManager.setInterstitalHidden(onInterstitialHidden);
        advertsManager.cacheInterstitial();
        advertsManager.cacheVideo();

        // The first world and its first kind are always owned.
        AquariumData first = aquariumContainer.aquariums[0];
        playerVals.setAquariumBought(first.dataId);
        playerVals.setFishAvailable(first.fishes[0].dataId);
        // A saved index past the list, or pointing at a world not owned, falls back to the first;
        // the index test comes first so getCurrentAquarium is never read out of range.
        if (aquariumContainer.getSelectedAquarium() >= aquariumContainer.aquariums.Count || !aquariumContainer.getCurrentAquarium().wasBought())
        {
            aquariumContainer.setCurrentAquarium(first);
        }

        guiController.init();
        guiController.moreGems.init();
        updateOptionButtons();
        // The VIP button and the banner show only without a subscription.
        guiController.showVipButton(!HasSubscriptionBonuses());
        if (!HasSubscriptionBonuses())
        {
            advertsManager.showBanner();
        }

        // Every world's environment starts hidden; startWorld then shows only the current one.
        for (int i = 0; i < aquariumContainer.aquariums.Count; i++)
        {
            aquariumContainer.aquariums[i].aquariumEnvironment.gameObject.SetActive(false);
        }
        startWorld(aquariumContainer.getCurrentAquarium());

        guiController.updateCoins(playerVals.getTotalCoins());
        guiController.updateDiamonds(playerVals.getDiamonds());
        if (hasDiamondsOptions())
        {
            guiController.showDiamondsOptions(true);
        }
        if (playerVals.getCurrentLevel() >= multipliersLevel)
        {
            guiController.showMultipliers();
        }
        checkBonusesButtons();

        // First run: the finger points at the first card until the first creature is bought.
        initialTutorial = playerVals.getFishCount(first.fishes[0].dataId) == 0 && playerVals.getCurrentLevel() == 1;
        if (initialTutorial)
        {
            tutorial.showInitialFinger(true);
            guiController.cardsContainer.lockScrolling(true);
        }

        checkSubscription();
        // Runs before storeLastPlayTime, since the welcome-back reward reads the seconds since the
        // stored last play.
        checkWelcomeBack();
        playerVals.increaseRuns();
        playerVals.storeLastPlayTime();
        // The first bubble comes babelInterval seconds after start and the first periodic save
        // saveInterval seconds after.
        lastBabelTime = Time.time;
        lastSaveTime = Time.time;
        started = true;
    }

    private void Update()
    {
        if (!started)
        {
            return;
        }
        // During a world switch the environment is skipped, so the outgoing world neither moves
        // nor takes taps.
        if (!switchingWorld)
        {
            environment.handleEnvironment();
            handleInput();
            updateLevelBar();
        }
        handleBabels();

        if (Time.time - lastBadgeTime > 1f)
        {
            lastBadgeTime = Time.time;
            // Raised again every second while the attack cooldown is over and some world has
            // attack strength.
            if (attackTimer.isAvailable() && isAttackPossible())
            {
                guiController.showNewAttackNotif(true);
            }
            // The spin badge shows when the cooldown ends; opening the bonuses screen clears it.
            bool spinAvailable = spinTimer.isAvailable() && playerVals.getCurrentLevel() >= bonusesLevel;
            if (spinAvailable && !spinWasAvailable)
            {
                guiController.showNewSpinNotif(true);
            }
            spinWasAvailable = spinAvailable;
            // The 9 s limit closes the hint even when the player never taps enough.
            if (speedUpActive && Time.time - speedUpStart > 9f)
            {
                hideSpeedUpTutorial();
            }
        }

        // recordCurrentEnergy(false) writes only changed values just before the board is saved.
        if (Time.time - lastSaveTime > saveInterval)
        {
            lastSaveTime = Time.time;
            recordCurrentEnergy(false);
            playerVals.storeLastPlayTime();
            playerVals.saveBoard();
        }
    }

    // ---------------------------------------------------------------- worlds

    /// <summary>
    /// Makes aq the current world: builds its board from the saves the first time (rings, cleared
    /// share, base) and spawns the owned creatures; a world visited before just calls them home.
    /// </summary>
    protected void startWorld(AquariumData aq)
    {
        environment = aq.aquariumEnvironment;
        environment.gameObject.SetActive(true);
        // init runs once per Environment, rebuilding it from the saved rings and cleared share and
        // spawning every owned creature at the base; later visits keep the living creatures and
        // only send them home.
        if (!environment.isInited())
        {
            environment.init(playerVals.getLayersForWorld(aq.dataId), playerVals.getBoardEnergy(aq.dataId), aq);
            spawnOwnedFishes(aq);
        }
        else
        {
            environment.goAllToBase();
        }
        // The level bar goes on from its saved share of the level's total energy.
        environment.resetEnergyAchieved();
        // Worked: a saved level share of 0.4 with a level total of 5000 puts 2000 energy back on
        // the bar.
        environment.increaseEnergyAchieved(playerVals.getLevelEnergy() * environment.board.getBlockLevel().getTotalEnergy());
        // Forced, so both saves match the world just started even when nothing changed.
        recordCurrentEnergy(true);
        environment.setFishCollisions(true);
        followCamera.resetCamera();
        environment.fitCameraImmediate();
        guiController.mainTabs.switchTab(TabType.HEROES);
        guiController.updateMultiplier(getCurrentMultiplier());
        // -1 and false make updateLevelBar redraw and test readiness again for the new world.
        lastLevelFactor = -1f;
        levelReady = false;
        Debug.Log("World " + aq.aquariumName + " started, index " + aquariumContainer.getSelectedAquarium());
    }

    /// <summary>
    /// One creature per owned unit of each kind, in list order, each 0.03 s after the previous: 3
    /// of one kind and 2 of the next start at 0, 0.03, 0.06, 0.09 and 0.12 s.
    /// </summary>
    protected void spawnOwnedFishes(AquariumData aq)
    {
        Vector3 pos = environment.board.getBasePosition();
        float delay = 0f;
        for (int i = 0; i < aq.fishes.Count; i++)
        {
            int count = playerVals.getFishCount(aq.fishes[i].dataId);
            for (int k = 0; k < count; k++)
            {
                spawnHero(aq.fishes[i], pos, delay);
                delay += 0.03f;
            }
        }
    }

    /// <summary>
    /// A special hero starts its booster for its work time (heroTime minutes).
    /// </summary>
    protected void spawnHero(FishData f, Vector3 pos, float delay)
    {
        // A special hero without a booster spawns like any other creature.
        bool booster = f.isSpecialHero && f.booster != null;
        environment.spawnFish(f.fishPrefab, f, pos, booster, delay);
        if (booster)
        {
            // heroTime is in minutes: heroTime 2 gives a 120 s booster.
            boostersContainer.activateBooster(f.booster, 60f * f.heroTime);
        }
    }

    public void buyAqaurium(AquariumData aq)
    {
        // An owned world is never charged, because the || stops before decreaseCoins; a false
        // return from decreaseCoins stops the purchase.
        if (playerVals.hasBoughtAquarium(aq.dataId) || !playerVals.decreaseCoins(aq.aquariumPrice))
        {
            return;
        }
        // false tells checkLockedCards that coins went down.
        onCoinsChanged(false);
        onWorldBought(aq);
    }

    public void tryBuingAquariumForDiamonds(AquariumData aq)
    {
        // An owned world is just selected; otherwise spendDiamonds pays, or opens the gems shop
        // when gems are short.
        if (playerVals.hasBoughtAquarium(aq.dataId))
        {
            selectAquarium(aq);
            return;
        }
        if (spendDiamonds(aq.diamondsPrice))
        {
            onWorldBought(aq);
        }
    }

    protected void onWorldBought(AquariumData aq)
    {
        // Marks the world owned and its first kind available; the new-world screen's button then
        // calls goToNewAquarium.
        playerVals.setAquariumBought(aq.dataId);
        playerVals.setFishAvailable(aq.fishes[0].dataId);
        guiController.updateCards(true, true);
        guiController.showNewAquarium(aq, true);
        // The world leaderboard receives the count of owned worlds, not this world's index.
        leaderboardsAccessor.submitScore(LeaderboardType.WORLDS, playerVals.getBoughtAquariumsCount());
        leaderboardsAccessor.unlockAchievement(AchievementType.FIRST_WORLD);
    }

    /// <summary>
    /// The new-world screen's button: pays the world's unlock reward and goes there.
    /// </summary>
    public void goToNewAquarium(AquariumData aq)
    {
        guiController.showNewAquarium(aq, false);
        addCoins(aq.unlockReward);
        // The popup at the screen centre shows the amount just paid.
        guiController.showIncomeBonusForScreenPosition(getScreenCenter(), aq.unlockReward, true);
        switchWorld(aq);
    }

    public void selectAquarium(AquariumData aq)
    {
        guiController.showChangeWorld(false);
        // Choosing the current world or one not owned only closes the world chooser.
        if (aq == environment.aquariumData || !aq.wasBought())
        {
            return;
        }
        switchWorld(aq);
    }

    protected void switchWorld(AquariumData aq)
    {
        // Refused while another switch, a battle or a base upgrade runs; the player sees
        // waitMessage for 2 s.
        if (switchingWorld || attacking || environment.isUpgradingBase())
        {
            tutorial.showMessage(waitMessage, 2f);
            return;
        }
        switchingWorld = true;
        // The leaving world's energy is forced to the save and the play time stored before it
        // fades out.
        recordCurrentEnergy(true);
        playerVals.storeLastPlayTime();
        guiController.showBlack(true);
        // The black screen comes up first; the world changes 0.4 s later, behind it.
        StartCoroutine(scheduledSwitchWorld(aq, 0.4f));
    }

    IEnumerator scheduledSwitchWorld(AquariumData aq, float time)
    {
        // Hides the old world, stores the new selection and starts it, then lifts the black screen
        // and only then clears switchingWorld so Update resumes on the new environment.
        yield return new WaitForSeconds(time);
        environment.gameObject.SetActive(false);
        aquariumContainer.setCurrentAquarium(aq);
        startWorld(aq);
        guiController.showBlack(false);
        switchingWorld = false;
        if (!HasSubscriptionBonuses())
        {
            advertsManager.showInterstitialIfNeeded();
        }
    }

    public void onPrevWorldPressed()
    {
        // The arrows move to the container's neighbouring worlds only when hasMoreAquariums
        // allows.
        if (aquariumContainer.hasMoreAquariums())
        {
            selectAquarium(aquariumContainer.getLeftAquarium());
        }
    }

    public void onNextWorldPressed()
    {
        if (aquariumContainer.hasMoreAquariums())
        {
            selectAquarium(aquariumContainer.getRightAquarium());
        }
    }

    public int getPeopleForAquarium(AquariumData aq)
    {
        // Counts owned units over every kind of the world, special heroes included.
        int people = 0;
        for (int i = 0; i < aq.fishes.Count; i++)
        {
            people += playerVals.getFishCount(aq.fishes[i].dataId);
        }
        return people;
    }

    public ulong getIncomeForAquarium(AquariumData aq)
    {
        // calculateEnvData refreshes aq.incomePerSecond before it is read.
        aq.calculateEnvData();
        return aq.incomePerSecond;
    }

    /// <summary>
    /// Share of the world's kinds ever owned, in percent.
    /// </summary>
    public int getCompletnessForAquarium(AquariumData aq)
    {
        int found = 0;
        for (int i = 0; i < aq.fishes.Count; i++)
        {
            if (playerVals.isFishDiscovered(aq.fishes[i].dataId))
            {
                found++;
            }
        }
        // Integer percent rounded down; Max(1, ...) keeps a world without kinds from dividing by
        // zero: 3 of 7 found gives 42.
        return found * 100 / Mathf.Max(1, aq.fishes.Count);
    }

    // ---------------------------------------------------------------- income

    /// <summary>
    /// Income in tenths of a coin per second: each owned creature earns its hit income about
    /// startSpeed times per ten seconds.
    /// </summary>
    public ulong calculateFishIncome(List<FishData> fishes)
    {
        // BigInteger keeps the products from overflowing and the sum is clamped to ulong.MaxValue.
        // Worked: hit income 5, 4 owned and startSpeed 2 add 40 tenths, which
        // getTotalCurrentIncome turns into 4 coins per second.
        BigInteger sum = 0;
        for (int i = 0; i < fishes.Count; i++)
        {
            sum += fishes[i].getHitIncome() * playerVals.getFishCount(fishes[i].dataId) * (BigInteger)fishes[i].startSpeed;
        }
        return sum > ulong.MaxValue ? ulong.MaxValue : (ulong)sum;
    }

    /// <summary>
    /// Energy the creatures clear, in thirds per second (hit strength times speed).
    /// </summary>
    public ulong calculateFishDemage(List<FishData> fishes)
    {
        ulong sum = 0;
        for (int i = 0; i < fishes.Count; i++)
        {
            // Count times strength times speed per kind: 4 units of strength 3 at speed 2 add 24;
            // checkWelcomeBack divides the sum by 3.
            sum += (ulong)(playerVals.getFishCount(fishes[i].dataId) * fishes[i].hitStrength * fishes[i].startSpeed);
        }
        return sum;
    }

    /// <summary>
    /// Coins per second of the current world plus every other owned world.
    /// </summary>
    public BigInteger getTotalCurrentIncome()
    {
        // Refreshes every world's figures before getIncomePerSecondHalf reads them; the current
        // world's tenths become whole coins through integer division, so 47 tenths count as 4.
        aquariumContainer.calculateEnvIncomes();
        return (BigInteger)(calculateFishIncome(environment.aquariumData.fishes) / 10) + aquariumContainer.getIncomePerSecondHalf();
    }

    protected ulong getIncomeReward(float seconds, ulong min)
    {
        // The cast drops fractional seconds, so 2.5 s counts as 2.
        BigInteger v = getTotalCurrentIncome() * (BigInteger)seconds;
        if (v < min)
        {
            v = min;
        }
        // The cap at a quarter of ulong.MaxValue leaves room for the doubled and tripled payouts
        // made from this value.
        if (v > ulong.MaxValue / 4)
        {
            v = ulong.MaxValue / 4;
        }
        return roundMoney((ulong)v);
    }

    public void handleFishHit(Fish fish, Cell cl)
    {
        // The multiplier goes through ×100 and /100 so fractions survive integer math: hit income
        // 40 at ×1.5 pays 60; anything below a hundredth is dropped.
        BigInteger income = fish.fishData.getHitIncome() * (BigInteger)(boostersContainer.getCoinsMultiplier() * 100f) / 100;
        addCoins(income);
    }

    public void onResourceGot(Fish fi)
    {
        updateLevelBar();
    }

    /// <summary>
    /// Saves the board's cleared share and the level bar; unless forced, only when they changed.
    /// </summary>
    public void recordCurrentEnergy(bool force)
    {
        // The board reports the share still standing, so 1 minus it is the cleared share: 0.25
        // standing saves 0.75.
        float cleared = 1f - environment.board.getBlockLevel().getEnergyFactor();
        // Clamped so a bar past full saves as full.
        float level = Mathf.Clamp01(environment.getEnergyFactor());
        int id = environment.aquariumData.dataId;
        if (force || cleared != playerVals.getBoardEnergy(id))
        {
            playerVals.saveBoardEnergy(id, cleared);
        }
        if (force || level != playerVals.getLevelEnergy())
        {
            playerVals.saveLevelEnergy(level);
        }
    }

    protected void addCoins(BigInteger val)
    {
        // Every coin gain goes through here so the counter and the card locks follow it.
        playerVals.addCoins(val);
        onCoinsChanged(true);
    }

    protected void onCoinsChanged(bool moreCoins)
    {
        guiController.updateCoins(playerVals.getTotalCoins());
        guiController.cardsContainer.checkLockedCards(moreCoins, false);
    }

    protected void addDiamonds(int val)
    {
        playerVals.addDiamonds(val);
        guiController.updateDiamonds(playerVals.getDiamonds());
    }

    /// <summary>
    /// Too few gems opens the gems shop.
    /// </summary>
    protected bool spendDiamonds(int price)
    {
        // A failed decrease leaves the counter as it was and opens the gems shop.
        if (!playerVals.decreaseDiamonds(price))
        {
            guiController.showBuyMoreDiamonds(true);
            return false;
        }
        guiController.updateDiamonds(playerVals.getDiamonds());
        return true;
    }

    // ---------------------------------------------------------------- creatures and cards

    public bool isSpawning()
    {
        // False before Start ends, in battle and during a world switch.
        return started && !attacking && !switchingWorld;
    }

    public bool hasDiamondsOptions()
    {
        return playerVals.getCurrentLevel() >= diamondsOptionsLevel;
    }

    public int getFishCount(int dataId)
    {
        return playerVals.getFishCount(dataId);
    }

    public int getCurrentMultiplier()
    {
        return environment.getBuyMultiplier();
    }

    public bool areMultipliersVisible()
    {
        return guiController.isScreenVisible(ScreenType.MULTIPLIERS);
    }

    public float getCurrentSpeedFactor()
    {
        // 1 before the first world starts, while environment is still null.
        return environment != null ? environment.getCurrentSpeedFactor() : 1f;
    }

    /// <summary>
    /// Price of multiplier more creatures from count on, as FishCard computes it.
    /// </summary>
    protected ulong getFlockPrice(FishData f, int count, int multiplier)
    {
        // Each unit costs basePrice plus priceModifier per unit already owned: base 100, modifier
        // 10, owning 5 and buying 3 costs 150 + 160 + 170 = 480.
        ulong price = 0;
        for (int i = 0; i < multiplier; i++)
        {
            price += f.basePrice + (ulong)(count + i) * f.priceModifier;
        }
        return roundMoney(price);
    }

    protected bool hasMergeInputs(FishData f, int multiplier)
    {
        // Plain kinds need no inputs; a kind made from two of the same input needs twice the
        // multiplier of it, otherwise multiplier units of each input: A+A bought ×3 needs 6 A.
        if (f.fishOne == null)
        {
            return true;
        }
        if (f.fishOne == f.fishTwo)
        {
            return playerVals.getFishCount(f.fishOne.dataId) >= multiplier * 2;
        }
        return playerVals.getFishCount(f.fishOne.dataId) >= multiplier && playerVals.getFishCount(f.fishTwo.dataId) >= multiplier;
    }

    public bool canBuyAnyWithMultiplier(int multi)
    {
        // True at the first plain or merged, available, not-full kind with enough merge inputs
        // whose multi units are affordable; special heroes are skipped.
        List<FishData> fishes = environment.aquariumData.fishes;
        for (int i = 0; i < fishes.Count; i++)
        {
            FishData f = fishes[i];
            int count = playerVals.getFishCount(f.dataId);
            if (f.isSpecialHero || !playerVals.isFishAvailable(f.dataId) || count >= f.maxFishes || !hasMergeInputs(f, multi))
            {
                continue;
            }
            if (getFlockPrice(f, count, multi) <= playerVals.getTotalCoins())
            {
                return true;
            }
        }
        return false;
    }

    public void onMultiplierPressed()
    {
        SoundEngine.getInstance().playUIClip(UIClipType.CLICK);
        // The environment owns the multiplier; the label and every card price refresh after it
        // changes.
        environment.switchMultiplier();
        guiController.updateMultiplier(getCurrentMultiplier());
        guiController.updateCards(true, true);
    }

    /// <summary>
    /// A card's purchase: plain kinds spawn at the base, merged kinds consume their two inputs per
    /// unit and appear where the inputs meet.
    /// </summary>
    public void tryBuyingFish(FishData fish, ulong price, int multiplier, bool spawn)
    {
        // The price comes from the card; with too few coins nothing changes.
        if (!playerVals.decreaseCoins(price))
        {
            return;
        }
        Vector3 basePos = environment.board.getBasePosition();
        for (int i = 0; i < multiplier; i++)
        {
            // Merged kinds always appear at the merge point, even when spawn is false; spawn only
            // governs plain kinds.
            if (fish.fishOne != null)
            {
                // Units are staggered 0.05 s apart.
                mergeOne(fish, i * 0.05f);
            }
            else if (spawn)
            {
                spawnHero(fish, basePos, i * 0.05f);
            }
        }
        // The count rises by the whole multiplier after the spawns, before discovery and card
        // updates read it.
        playerVals.increaseFish(fish.dataId, multiplier);
        onCoinsChanged(false);
        onFishesObtained(fish);
        afterCountChange();
        // The first purchase ends the first-run tutorial.
        if (initialTutorial)
        {
            finishInitialTutorial();
        }
    }

    protected void mergeOne(FishData fish, float delay)
    {
        // performMerge takes the two inputs and returns the point where the new creature spawns
        // 0.35 s plus its stagger later.
        Vector3 pos = environment.performMerge(fish.fishOne, fish.fishTwo, true);
        spawnHero(fish, pos, 0.35f + delay);
    }

    /// <summary>
    /// Creatures given without coins (gems, the spin wheel).
    /// </summary>
    protected void giveFishes(FishData fish, int amount)
    {
        Vector3 basePos = environment.board.getBasePosition();
        for (int i = 0; i < amount; i++)
        {
            spawnHero(fish, basePos, i * 0.05f);
        }
        // Creatures come free of coins; the count rises by the full amount.
        playerVals.increaseFish(fish.dataId, amount);
        onFishesObtained(fish);
        afterCountChange();
    }

    protected void afterCountChange()
    {
        guiController.updateCards(false, true);
        // checkBonusesButtons reads calculateTotalAttack, so the attack button is tested again
        // whenever counts change.
        checkBonusesButtons();
    }

    /// <summary>
    /// A kind's first appearance uncovers the next kind (or the next world's first kind) and the
    /// special heroes that follow it, and a merged kind shows its info.
    /// </summary>
    protected void onFishesObtained(FishData fish)
    {
        // Only the first acquisition of a kind goes further; later purchases return here.
        if (playerVals.isFishDiscovered(fish.dataId))
        {
            return;
        }
        playerVals.setFishDiscovered(fish.dataId);
        playerVals.setFishAvailable(fish.dataId);
        AquariumData aq = environment.aquariumData;
        FishData next = aq.getNextFish(fish);
        // Special heroes in between are skipped, so the next plain or merged kind is uncovered.
        while (next != null && next.isSpecialHero)
        {
            next = aq.getNextFish(next);
        }
        if (next != null)
        {
            uncover(next);
        }
        else if (aquariumContainer.getNextAquarium() != null)
        {
            // With no further kind in this world the next world's first kind becomes available,
            // without a card flip.
            playerVals.setFishAvailable(aquariumContainer.getNextAquarium().fishes[0].dataId);
        }
        // Every special hero whose prefHero is this kind and that is still covered gets uncovered,
        // and the boosters hint shows.
        for (int i = 0; i < aq.fishes.Count; i++)
        {
            if (aq.fishes[i].isSpecialHero && aq.fishes[i].prefHero == fish && !playerVals.isFishAvailable(aq.fishes[i].dataId))
            {
                uncover(aq.fishes[i]);
                tutorial.showBoosters(true);
            }
        }
        // Only merged kinds show the new-kind info.
        if (fish.fishOne != null)
        {
            guiController.showNewFishInfo(fish);
        }
    }

    protected void uncover(FishData fish)
    {
        // Already available kinds do nothing, so a card flips once.
        if (playerVals.isFishAvailable(fish.dataId))
        {
            return;
        }
        playerVals.setFishAvailable(fish.dataId);
        showUncovered(fish, true);
    }

    /// <summary>
    /// Flips the kind's card when it is shown and, on the creatures tab, brings in the next covered
    /// card.
    /// </summary>
    protected void showUncovered(FishData fish, bool flip)
    {
        CardsScroller cs = guiController.cardsContainer;
        // Nothing to show when no cards are built or this kind's card is not on the current tab.
        if (cs.getCards() == null || cs.getCardByData(fish) == null)
        {
            return;
        }
        // FishCard shows a flipped or added card's merge info, so plain kinds refresh instead.
        if (flip && fish.fishOne != null)
        {
            cs.showCardFor(fish);
        }
        else
        {
            cs.getCardByData(fish).updateState(true, true);
        }
        // On the creatures tab the list ends at the first covered kind, so the next covered card
        // is added: a merged kind as one new card, a plain kind by rebuilding the tab.
        if (currentTab == TabType.HEROES)
        {
            FishData next = environment.aquariumData.getNextFish(fish);
            while (next != null && next.isSpecialHero)
            {
                next = environment.aquariumData.getNextFish(next);
            }
            if (next != null && cs.getCardByData(next) == null)
            {
                if (next.fishOne != null)
                {
                    cs.addCardFor(next);
                }
                else
                {
                    guiController.initFishCards(getCardsForTab(TabType.HEROES));
                }
            }
        }
        cs.scrollToCard(fish);
    }

    public bool uncoverCardForDiamonds(FishData fish, int price)
    {
        if (!spendDiamonds(price))
        {
            return false;
        }
        // Makes the kind available without discovering it; showUncovered refreshes its card
        // without a flip.
        playerVals.setFishAvailable(fish.dataId);
        showUncovered(fish, false);
        return true;
    }

    public bool tryBuyingForDiamonds(FishData fish, int price, int amount)
    {
        // Tested before paying: 8 owned with a max of 10 refuses 3 more with the locked sound and
        // no gems spent.
        if (playerVals.getFishCount(fish.dataId) + amount > fish.maxFishes)
        {
            SoundEngine.getInstance().playUIClip(UIClipType.LOCKED);
            return false;
        }
        if (!spendDiamonds(price))
        {
            return false;
        }
        giveFishes(fish, amount);
        if (fish.isSpecialHero)
        {
            tutorial.hideBoostersIfNeeded(true);
        }
        return true;
    }

    /// <summary>
    /// A special hero's work time is over: its booster ends and the hero leaves.
    /// </summary>
    public void deactivateBooster(Fish fish)
    {
        // The booster always ends; the hero is removed only while it is still in the environment's
        // list for its kind.
        boostersContainer.endBooster(fish.fishData.booster);
        List<Fish> list;
        if (environment.getFishes().TryGetValue(fish.fishData.dataId, out list) && list.Contains(fish))
        {
            environment.handleDied(fish, false);
            afterCountChange();
        }
    }

    public void onTabSelected(TabType type)
    {
        currentTab = type;
        // The card list is rebuilt for the tab, and scrolling stays locked while the first-run
        // tutorial runs.
        guiController.initFishCards(getCardsForTab(type));
        if (type == TabType.SPECIALS)
        {
            tutorial.hideBoostersIfNeeded(true);
        }
        guiController.cardsContainer.lockScrolling(initialTutorial);
    }

    /// <summary>
    /// Creatures: the current world's plain and merged kinds up to the first covered one; specials:
    /// its special heroes; worlds: every other world.
    /// </summary>
    protected List<CardData> getCardsForTab(TabType type)
    {
        List<CardData> cards = new List<CardData>();
        AquariumData aq = environment.aquariumData;
        if (type == TabType.WORLDS)
        {
            for (int i = 0; i < aquariumContainer.aquariums.Count; i++)
            {
                if (aquariumContainer.aquariums[i] != aq)
                {
                    cards.Add(aquariumContainer.aquariums[i]);
                }
            }
            return cards;
        }
        for (int i = 0; i < aq.fishes.Count; i++)
        {
            FishData f = aq.fishes[i];
            // The specials tab keeps only special heroes, the others only non-special kinds.
            if (f.isSpecialHero != (type == TabType.SPECIALS))
            {
                continue;
            }
            cards.Add(f);
            // The first covered kind is still listed, as a covered card, and ends the list.
            if (type == TabType.HEROES && !playerVals.isFishAvailable(f.dataId))
            {
                break;
            }
        }
        return cards;
    }

    public FishData getRandomUnlockedHero(out int amount)
    {
        // Candidates are available, non-special kinds with room left; when none qualifies the
        // world's first kind is used.
        List<FishData> cands = new List<FishData>();
        List<FishData> fishes = environment.aquariumData.fishes;
        for (int i = 0; i < fishes.Count; i++)
        {
            if (!fishes[i].isSpecialHero && playerVals.isFishAvailable(fishes[i].dataId) && playerVals.getFishCount(fishes[i].dataId) < fishes[i].maxFishes)
            {
                cands.Add(fishes[i]);
            }
        }
        if (cands.Count == 0)
        {
            cands.Add(fishes[0]);
        }
        // Random.value can be 1, so Min keeps the index inside the list.
        FishData f = cands[Mathf.Min(cands.Count - 1, (int)(UnityEngine.Random.value * cands.Count))];
        // 1 to 3 units, at most the room left but never under 1: room 2 with a roll of 3 gives 2,
        // a full kind still gives 1.
        amount = Math.Max(1, Math.Min(1 + (int)(UnityEngine.Random.value * 3f), f.maxFishes - playerVals.getFishCount(f.dataId)));
        return f;
    }

    // ---------------------------------------------------------------- input and tapping

    protected void handleInput()
    {
        if (attacking)
        {
            // In battle a press that followCamera.checkShakeAtPos accepts speeds the battle up,
            // and the board takes no taps.
            if (Input.GetMouseButtonDown(0) && followCamera.checkShakeAtPos(Input.mousePosition))
            {
                attackHandler.handleSpeedUp();
            }
            return;
        }
        Vector2 pos;
        SwipeState swipe;
        // Only the position is used; the swipe state is ignored.
        if (followCamera.checkShake(out pos, out swipe))
        {
            onBoardTapped(pos);
        }
    }

    /// <summary>
    /// A press on the board: a tap on the dragon hurts it; otherwise the board shakes, the
    /// creatures speed up and the tap pays its income.
    /// </summary>
    protected void onBoardTapped(Vector2 pos)
    {
        // Any board press closes the boosters hint.
        tutorial.hideBoostersIfNeeded(false);
        // A hit on the dragon uses up the tap: no shake and no coins.
        if (tapDragon(pos))
        {
            return;
        }
        environment.handleShake();
        followCamera.playShake(0.2f);
        // Tap pay is the world's tapIncomeModifier times the tap booster multiplier: 20 with a
        // multiplier of 3 pays 60.
        ulong tapIncome = environment.aquariumData.tapIncomeModifier * (ulong)boostersContainer.getTapsMultiplier();
        addCoins(tapIncome);
        guiController.showIncomeBonusForScreenPosition(pos, tapIncome, true);
        if (speedUpActive)
        {
            // Passes whether the tap was in the lower half of the screen, since screen y grows
            // upwards.
            guiController.showHintForTap(pos.y < Screen.height * 0.5f);
            speedUpTaps++;
            if (speedUpTaps >= speedUpHintTaps)
            {
                hideSpeedUpTutorial();
            }
        }
    }

    protected bool tapDragon(Vector2 pos)
    {
        AnimatedSmok smok = environment.smokManager.getCurrentSmok();
        // Only a live dragon can be hit.
        if (smok == null || !smok.isAlive())
        {
            return false;
        }
        Vector3 world = followCamera.cam.ScreenToWorldPoint(pos);
        Vector3 sp = smok.transform.position;
        // Distance is measured in the x-y plane between the tap's world point and the dragon.
        float dist = Vector3.Distance(new Vector3(world.x, world.y, 0f), new Vector3(sp.x, sp.y, 0f));
        if (dist > dragonTapRadius * Mathf.Abs(smok.transform.lossyScale.y))
        {
            return false;
        }
        smok.handleTapped(1f);
        followCamera.playShake(0.5f);
        return true;
    }

    public void fitCameraToTransform(Transform element, bool immediate)
    {
        followCamera.updateToElement(element, 0f, immediate);
    }

    public void playHitSound()
    {
        SoundEngine.getInstance().playEffectClip(GameplayEffect.SWORD);
    }

    public static void SetLayerRecursively(GameObject obj, int layer)
    {
        // Depth first over the whole child tree, the object itself first.
        obj.layer = layer;
        for (int i = 0; i < obj.transform.childCount; i++)
        {
            SetLayerRecursively(obj.transform.GetChild(i).gameObject, layer);
        }
    }

    // ---------------------------------------------------------------- levels

    protected void updateLevelBar()
    {
        float factor = environment.getEnergyFactor();
        // Redraws only when the factor changes; the bar shows it clamped while the raw factor may
        // pass 1.
        if (factor != lastLevelFactor)
        {
            lastLevelFactor = factor;
            guiController.updateLevelFactor(Mathf.Clamp01(factor));
        }
        // The next-level button is enabled once per level.
        if (factor >= 1f && !levelReady)
        {
            levelReady = true;
            guiController.enableNextLevel(true, playerVals.getCurrentLevel() == 1);
        }
    }

    /// <summary>
    /// The level-up button: raises the level, pays its gems and shows the coin reward, starts the
    /// dragon and on baseUpgradeLevels the base upgrade.
    /// </summary>
    public void onLevelUpPressed()
    {
        // Ignored unless the bar filled since the last level-up.
        if (!levelReady)
        {
            return;
        }
        SoundEngine.getInstance().playUIClip(UIClipType.CLICK);
        levelReady = false;
        playerVals.increaseLevel();
        int level = playerVals.getCurrentLevel();
        guiController.updateLevelLabel(level);
        guiController.enableNextLevel(false);
        // The bar and its saved share start again from zero for the new level.
        environment.resetEnergyAchieved();
        playerVals.clearLevelEnergy();
        updateLevelBar();

        // 1 gem per level, or 3 with a subscription, with the defaults.
        addDiamonds(levelDiamonds * (HasSubscriptionBonuses() ? subscriptionMultiplier : 1));
        // The coin reward waits on the reward screen until collected.
        showReward(getIncomeReward(levelRewardSeconds, minLevelReward), false);

        environment.handleLevelIncreased(level);
        if (Array.IndexOf(baseUpgradeLevels, level) >= 0)
        {
            // Environment builds the new base once every creature is home; with none it starts now.
            followCamera.zoomIn(environment.board.getBasePosition());
            if (environment.getFishesNumber() == 0)
            {
                environment.upgradeBase();
            }
            else
            {
                environment.setCanUpgradeBase();
                environment.goAllToBaseForUpgrade();
            }
        }
        // Only at the exact level; Start shows the gem prices with true on later runs.
        if (level == diamondsOptionsLevel)
        {
            guiController.showDiamondsOptions(false);
        }
        if (level >= multipliersLevel)
        {
            guiController.showMultipliers();
        }
        guiController.updateCards(true, true);
        checkBonusesButtons();
        leaderboardsAccessor.submitScore(LeaderboardType.LEVEL, level);
        // The reminder notification is scheduled only when none is pending.
        if (!notifications.HasScheduled())
        {
            notifications.ScheduleNotification();
        }
        playerVals.saveBoard();
    }

    /// <summary>
    /// The new base is built: the creatures go back to work.
    /// </summary>
    public void onUpgradeDone()
    {
        environment.goAllFromBase();
        followCamera.zoomOut();
        followCamera.playShake(1f);
        // The board is saved once the new base stands.
        playerVals.saveBoard();
    }

    protected void showReward(ulong rew, bool welcomeBack)
    {
        // A new reward arriving before the last is collected pays the last outright, so none is
        // lost; the screen offers rew and twice rew.
        if (pendingReward > 0)
        {
            addCoins(pendingReward);
        }
        pendingReward = rew;
        pendingWelcomeBack = welcomeBack;
        guiController.showRewardScreen(rew, rew * 2, welcomeBack);
    }

    /// <summary>
    /// The reward screen's collect button (a subscription multiplies it).
    /// </summary>
    public void onCollectRewardPressed()
    {
        // 0 means the reward was already paid, so a second press does nothing.
        if (pendingReward == 0)
        {
            return;
        }
        // Read before payReward; only level rewards may be followed by an interstitial.
        bool wasLevel = !pendingWelcomeBack;
        // With a subscription the payout triples: 2220 pending pays 6660.
        payReward(pendingReward * (ulong)(HasSubscriptionBonuses() ? subscriptionMultiplier : 1));
        if (wasLevel && !HasSubscriptionBonuses())
        {
            advertsManager.showInterstitialIfNeeded();
        }
    }

    /// <summary>
    /// The reward screen's double button: pays twice after a rewarded video.
    /// </summary>
    public void onDoubleRewardPressed()
    {
        if (pendingReward == 0)
        {
            return;
        }
        // Computed before the video starts; the subscription multiplier does not apply to the
        // doubled amount.
        ulong doubled = pendingReward * 2;
        showRewardedVideo(() => payReward(doubled));
    }

    protected void payReward(ulong paid)
    {
        SoundEngine.getInstance().playUIClip(UIClipType.CLICK);
        // Cleared before paying so the buttons cannot pay it twice.
        pendingReward = 0;
        addCoins(paid);
        guiController.Hide(guiController.rewardScreen);
        playerVals.saveBoard();
        // Time-away rewards pop up at the screen centre, level rewards as the level bonus.
        if (pendingWelcomeBack)
        {
            guiController.showIncomeBonusForScreenPosition(getScreenCenter(), paid, true);
        }
        else
        {
            guiController.showNewLevelBonus(paid);
        }
    }

    protected void showDiamondsReward(ulong diamonds)
    {
        // Adds to the gems already waiting and shows the running total.
        pendingDiamonds += diamonds;
        guiController.showRewardDiamondsScreen(pendingDiamonds);
    }

    public void onCollectDiamondsPressed()
    {
        // A subscription multiplies the waiting gems as it does coins.
        payDiamondsReward(pendingDiamonds * (ulong)(HasSubscriptionBonuses() ? subscriptionMultiplier : 1));
    }

    public void onDoubleDiamondsPressed()
    {
        ulong doubled = pendingDiamonds * 2;
        showRewardedVideo(() => payDiamondsReward(doubled));
    }

    protected void payDiamondsReward(ulong paid)
    {
        SoundEngine.getInstance().playUIClip(UIClipType.CLICK);
        // Cleared first, then the ulong total is cast to int for PlayerVals.
        pendingDiamonds = 0;
        addDiamonds((int)paid);
        guiController.Hide(guiController.rewardDiamondsScreen);
        playerVals.saveBoard();
        guiController.showIncomeBonusForScreenPosition(getScreenCenter(), paid, false);
    }

    /// <summary>
    /// After time away the owned worlds pay their income for that time (up to
    /// maxWelcomeBackSeconds) and the creatures' work fills the level bar.
    /// </summary>
    protected void checkWelcomeBack()
    {
        double away = playerVals.getSecondsFromLastPlay();
        // Shorter absences pay nothing and leave the bar as it was.
        if (away < minWelcomeBackSeconds)
        {
            return;
        }
        // Clamped: 5 hours away counts as 7200 s with the defaults.
        float seconds = (float)Math.Min(away, maxWelcomeBackSeconds);
        BigInteger reward = getTotalCurrentIncome() * (BigInteger)seconds;

        // Energy per second is the current world's creature damage divided by 3, as
        // calculateFishDemage counts thirds, plus the other worlds' rate.
        float energy = (calculateFishDemage(environment.aquariumData.fishes) / 3 + aquariumContainer.getDemagePerSecondHalf()) * seconds;
        float total = environment.board.getBlockLevel().getTotalEnergy();
        // The added energy never passes what the level still needs: a bar at 0.8 of 5000 takes at
        // most 1000.
        environment.increaseEnergyAchieved(Mathf.Min(energy, total * Mathf.Max(0f, 1f - environment.getEnergyFactor())));
        // Not forced, so only changed values are written.
        recordCurrentEnergy(false);

        Debug.Log("Welcome back after " + seconds + " s: " + reward);
        // With no income the reward is 0 and no screen shows.
        if (reward > 0)
        {
            // Capped and rounded like getIncomeReward, but without a minimum.
            showReward(roundMoney(reward > ulong.MaxValue / 4 ? ulong.MaxValue / 4 : (ulong)reward), true);
        }
    }

    // ---------------------------------------------------------------- dragon

    public void showSmokWarning()
    {
        tutorial.showMessage(dragonWarningMessage, 3f);
    }

    /// <summary>
    /// Sends the dragon defender (the given one, or any on the board) at a live dragon nobody
    /// attacks yet.
    /// </summary>
    public void checkDragonAttack(Fish defender)
    {
        AnimatedSmok smok = environment.smokManager.getCurrentSmok();
        // Nothing to do without a live dragon or when one is already under attack.
        if (smok == null || !smok.isAlive() || smok.isAttacked())
        {
            return;
        }
        if (defender == null)
        {
            defender = environment.getDragonDefender();
        }
        // A dead or missing defender sends nobody.
        if (defender != null && defender.isAlive())
        {
            defender.attack(smok);
        }
    }

    /// <summary>
    /// The flames kill a creature unless the dragon-defender booster runs; defenders never burn.
    /// </summary>
    public void checkHeroBurnt(Fish fish, AnimatedSmok smok)
    {
        // Also ignored for a dead dragon or a creature already dead.
        if (!smok.isAlive() || boostersContainer.hasDragonDefender() || fish.isDragonDefender() || !fish.isAlive())
        {
            return;
        }
        List<Fish> list;
        // Only a creature still listed for its kind dies, so a second burn of the same creature is
        // ignored.
        if (environment.getFishes().TryGetValue(fish.fishData.dataId, out list) && list.Contains(fish))
        {
            environment.handleDied(fish, false);
            afterCountChange();
        }
    }

    /// <summary>
    /// The dragon pays coins (seconds of income per reward unit) or gems, as its rewardType says.
    /// </summary>
    public void handleSmokDied(AnimatedSmok smok)
    {
        // The dragon's world position turned into a screen point for the burst and the popup.
        Vector3 scr = RectTransformUtility.WorldToScreenPoint(followCamera.cam, smok.transform.position);
        burstManager.showBurstForTouch(scr, smok.rewardType);
        followCamera.playShake(1f);
        if (smok.rewardType == BabelType.DIAMONDS)
        {
            // A gem dragon puts its coins value, as gems, on the gem reward screen.
            showDiamondsReward(smok.coins);
        }
        else
        {
            // coins counts reward units: 3 units at 30 s pay 90 s of income, at least
            // minDragonReward.
            ulong rew = getIncomeReward(dragonRewardSeconds * smok.coins, minDragonReward);
            addCoins(rew);
            guiController.showIncomeBonusForScreenPosition(scr, rew, true);
        }
    }

    // ---------------------------------------------------------------- bubbles

    protected void handleBabels()
    {
        // At most one bubble per babelInterval and none in battle; the clock is not reset while
        // blocked, so a bubble due during a battle shows right after it.
        if (attacking || Time.time - lastBabelTime < babelInterval)
        {
            return;
        }
        lastBabelTime = Time.time;
        if (UnityEngine.Random.value < diamondBabelChance)
        {
            guiController.showRandomBabel((ulong)babelDiamonds, BabelType.DIAMONDS);
        }
        else
        {
            guiController.showRandomBabel(getIncomeReward(babelIncomeSeconds, minBabelCoins), BabelType.COINS);
        }
    }

    public void onBabelPressed(Babel babel)
    {
        // Hidden bubbles pay nothing, so each bubble pays once.
        if (!babel.isVisible())
        {
            return;
        }
        // The press's screen position places the burst and the popup.
        Vector3 pos = Input.mousePosition;
        bool coins = babel.babelType == BabelType.COINS;
        if (coins)
        {
            addCoins(babel.coins);
        }
        else
        {
            addDiamonds((int)babel.coins);
        }
        burstManager.showBurstForTouch(pos, babel.babelType);
        guiController.showIncomeBonusForScreenPosition(pos, babel.coins, coins);
        babel.hide();
    }

    // ---------------------------------------------------------------- bonuses, spin wheel, attack

    protected void checkBonusesButtons()
    {
        // Only ever shows these buttons; the attack button and info appear once
        // calculateTotalAttack is above 0.
        if (playerVals.getCurrentLevel() >= bonusesLevel)
        {
            guiController.showBonusesButton();
        }
        int attack = aquariumContainer.calculateTotalAttack();
        if (attack > 0)
        {
            guiController.showAttackInfo(attack);
            guiController.showAttackButton();
        }
    }

    /// <summary>
    /// A bonus button: video bonuses are free the first time, then cost a rewarded video;
    /// the others use a subscription's free bonus or cost gems.
    /// </summary>
    public void handleBonusTaken(BonusButton button)
    {
        SoundEngine.getInstance().playUIClip(UIClipType.CLICK);
        // An attack with no strength is refused before anything is spent.
        if (button.bonType == BonusType.ATTACK_PLAYER && !isAttackPossible())
        {
            return;
        }
        if (!button.forVideo)
        {
            // A subscription's free bonus is used first, else gems; too few gems opens the shop
            // and runs nothing.
            if (playerVals.getRemainingFreeBonuses() > 0 && HasSubscriptionBonuses())
            {
                playerVals.useFreeBonus();
            }
            else if (!spendDiamonds(button.diamondsPrice))
            {
                return;
            }
            runBonus(button);
            return;
        }
        // Each video bonus type has a one-time free use; after that the cooldown must be over and
        // a video watched, otherwise nothing happens.
        if (playerVals.hasInitialFreeBonus(button.bonType))
        {
            playerVals.useInitialFreeBonus(button.bonType);
            runBonus(button);
        }
        else if (button.timedItem.isAvailable())
        {
            showRewardedVideo(() => runBonus(button));
        }
    }

    protected void runBonus(BonusButton button)
    {
        if (button.forVideo)
        {
            // Video bonuses start their cooldown here, free first uses included.
            button.timedItem.setTaken();
        }
        if (button.bonType == BonusType.SPIN_WHEEL)
        {
            guiController.showBonusesScreen(false);
            guiController.showSpinScreen(true);
        }
        else if (button.bonType == BonusType.ATTACK_PLAYER)
        {
            startAttack();
        }
        else
        {
            ulong rew = getIncomeReward(incomeBonusSeconds, minLevelReward);
            addCoins(rew);
            guiController.showIncomeBonusForScreenPosition(getScreenCenter(), rew, true);
        }
    }

    public void handleSpinStopped(WheelField win)
    {
        // A copy of the winning field flies to its counter: it moves for 0.5 s after 0.3 s,
        // shrinks from 0.9 s to 1.1 s and is destroyed at 1.2 s; the screen closes at 1.5 s.
        RectTransform icon = win.copy();
        icon.SetParent(guiController.spinScreen.transform);
        icon.DOAnchorPos(guiController.getDestAnchoredPosition(win.currentType), 0.5f).SetDelay(0.3f);
        icon.DOScale(Vector3.zero, 0.2f).SetDelay(0.9f);
        Destroy(icon.gameObject, 1.2f);
        if (win.currentType == FieldType.COINS)
        {
            addCoins(win.amount);
        }
        else if (win.currentType == FieldType.DIAMONDS)
        {
            addDiamonds((int)win.amount);
        }
        else
        {
            // The hero field gives amount units of win.fish, free of coins.
            giveFishes(win.fish, (int)win.amount);
        }
        StartCoroutine(scheduledHideSpin(1.5f));
    }

    IEnumerator scheduledHideSpin(float time)
    {
        yield return new WaitForSeconds(time);
        guiController.showSpinScreen(false);
    }

    public bool isAttackPossible()
    {
        return aquariumContainer.calculateTotalAttack() > 0;
    }

    /// <summary>
    /// Builds a battle against an opponent near the player's strength: a leaderboard player when
    /// signed in, else one of the built-in players.
    /// </summary>
    protected void startAttack()
    {
        int strength = aquariumContainer.calculateTotalAttack();
        // Without sign-in or loaded players built-in opponents are filled in: 3/4 of the strength
        // (at least 1) and half of it (at least 10), so strength 400 passes 300 and 200.
        if (!leaderboardsAccessor.isSigned() || !leaderboardsAccessor.arePlayersLoaded())
        {
            leaderboardsAccessor.fillStubbedPlayers(Mathf.Max(1, strength * 3 / 4), Mathf.Max(10, strength / 2));
        }
        UserScoreData opponent = leaderboardsAccessor.getOpponentForRace(strength, attackWeakerProbability);
        guiController.showAttackScreen(false);
        guiController.showBonusesScreen(false);
        // Set before the battle scene starts, which stops bubbles, world switches and board taps.
        attacking = true;
        // Collisions and the booster icons go off for the battle; endAttack brings both back.
        environment.setFishCollisions(false);
        boostersContainer.hideAllBoosters();
        guiController.showOpponentInfo(opponent.name, (int)opponent.playerStrength, true);
        Vector3 camPos = attackHandler.startAttack(environment, strength, (int)opponent.playerStrength, playerVals.getCurrentLevel());
        // The camera moves to the height attackHandler returns for the battle.
        followCamera.goToY(camPos.y, true);
        followCamera.setAttackZoom();
        tutorial.showBattleSpeedUp();
        leaderboardsAccessor.submitScore(LeaderboardType.STRENGTH, strength);
    }

    public void handleOpponentLostBattle()
    {
        // A win pays at once and ends the battle 2.5 s later.
        payAttackReward(getIncomeReward(attackRewardSeconds, minAttackReward));
        StartCoroutine(scheduledEndAttack(2.5f));
    }

    protected void payAttackReward(ulong rew)
    {
        Vector3 scr = RectTransformUtility.WorldToScreenPoint(followCamera.cam, attackHandler.getBurstPosition());
        burstManager.showBurstForTouch(scr, BabelType.COINS);
        addCoins(rew);
        guiController.showIncomeBonusForScreenPosition(scr, rew, true);
    }

    public void handlePlayerLostBattle()
    {
        // A loss opens the rescue screen; the battle ends when that screen closes.
        guiController.showRescueScreen(true);
    }

    /// <summary>
    /// The rescue screen's video button: after the video the battle pays as if won.
    /// </summary>
    public void onRescuePressed()
    {
        // After the video the win's reward is paid and the rescue screen closes, which ends the
        // battle.
        showRewardedVideo(() =>
        {
            payAttackReward(getIncomeReward(attackRewardSeconds, minAttackReward));
            onRescueClosed();
        });
    }

    public void onRescueClosed()
    {
        guiController.showRescueScreen(false);
        endAttack();
    }

    IEnumerator scheduledEndAttack(float time)
    {
        yield return new WaitForSeconds(time);
        endAttack();
    }

    protected void endAttack()
    {
        // Guarded by attacking, so the timed end and the rescue screen cannot end the same battle
        // twice.
        if (!attacking)
        {
            return;
        }
        attackHandler.deactivate();
        attacking = false;
        environment.setFishCollisions(true);
        followCamera.resetCamera();
        environment.fitCameraImmediate();
        // Active boosters get their icons back, with the coin multiplier cast to int.
        for (int i = 0; i < boostersContainer.boosters.Count; i++)
        {
            if (boostersContainer.boosters[i].isActive())
            {
                boostersContainer.uihandler.showNewBooster(boostersContainer.boosters[i], (int)boostersContainer.getCoinsMultiplier());
            }
        }
        leaderboardsAccessor.loadOpponentsForCurrentRank();
        if (!HasSubscriptionBonuses())
        {
            advertsManager.showInterstitialIfNeeded();
        }
    }

    // ---------------------------------------------------------------- tutorial

    protected void finishInitialTutorial()
    {
        initialTutorial = false;
        tutorial.showInitialFinger(false);
        guiController.cardsContainer.lockScrolling(false);
        // Unlocks the cards and schedules the speed-up hint speedUpHintDelay seconds later.
        StartCoroutine(scheduledShowSpeedUp(speedUpHintDelay));
    }

    IEnumerator scheduledShowSpeedUp(float time)
    {
        yield return new WaitForSeconds(time);
        // Skipped when a battle runs as the delay ends; the mask focuses on the base.
        if (!attacking)
        {
            speedUpActive = true;
            speedUpStart = Time.time;
            speedUpTaps = 0;
            tutorial.showSpeedUp();
            guiController.showFocusScreenSpeedUp(true);
            guiController.showMaskOnGameplayPosition(environment.board.getBasePosition());
        }
    }

    protected void hideSpeedUpTutorial()
    {
        speedUpActive = false;
        tutorial.hideSpeedUp();
        guiController.showFocusScreenSpeedUp(false);
        guiController.hideMaskFocus();
    }

    // ---------------------------------------------------------------- shop, subscription, ads

    public bool HasSubscriptionBonuses()
    {
        // Every subscription perk in this class is decided through this call.
        return purchaser.isSubscriptionActive();
    }

    protected void checkSubscription()
    {
        // Without a subscription leftover free bonuses are cleared.
        if (!HasSubscriptionBonuses())
        {
            if (playerVals.getRemainingFreeBonuses() > 0)
            {
                playerVals.clearFreeBonuses();
            }
            return;
        }
        // The gem gift screen shows when subscriptionDaily allows it.
        if (subscriptionDaily.checkShouldGive())
        {
            guiController.showSubscriptionReward(true);
        }
        // Free bonuses refill on the first check of each local calendar day, which storeLastTime
        // records.
        if (freeBonusesDaily.getLastTime().Date != DateTime.Now.Date)
        {
            playerVals.setFreeBonuses(subscriptionFreeBonuses);
            freeBonusesDaily.storeLastTime();
        }
    }

    public void onCollectSubscriptionReward()
    {
        SoundEngine.getInstance().playUIClip(UIClipType.CLICK);
        addDiamonds(subscriptionGems);
        guiController.showSubscriptionReward(false);
    }

    public void onVipPressed()
    {
        SoundEngine.getInstance().playUIClip(UIClipType.CLICK);
        string price = purchaser.getSubscriptionPrice();
        // With no price string the cannot-load screen shows instead of the offer.
        if (string.IsNullOrEmpty(price))
        {
            guiController.showCannotLoadSubscription(true);
            return;
        }
        guiController.updateSubscriptionPrice(price);
        guiController.showVipOffer(true);
    }

    public void onSubscribePressed()
    {
        purchaser.buySubscription(onSubscriptionBought, onPurchaseFailed);
    }

    protected void onSubscriptionBought(int val)
    {
        guiController.showVipOffer(false);
        guiController.showVipButton(false);
        tutorial.showMessage(vipActiveMessage, 2f);
        // The banner is hidden and checkSubscription runs at once, so the daily gift and free
        // bonuses can apply without a restart.
        if (advertsManager.useObvenor)
        {
            ObvenorAdsManager.HideBanner();
        }
        checkSubscription();
    }

    public void handleBuyProduct(ProductsConsumable product)
    {
        purchaser.buyProduct(product, onGemsBought, onPurchaseFailed);
    }

    protected void onGemsBought(int gems)
    {
        addDiamonds(gems);
        // The gem popup at the screen centre shows the amount added.
        guiController.showIncomeBonusForScreenPosition(getScreenCenter(), (ulong)gems, false);
    }

    protected void onPurchaseFailed(int val)
    {
        tutorial.showMessage(purchaseFailedMessage, 2f);
    }

    public void showVideoForGems(int diamVal)
    {
        showRewardedVideo(() => onGemsBought(diamVal));
    }

    /// <summary>
    /// Runs onWatched once a rewarded video was watched; the music resumes either way and the
    /// player is told when no video could be shown.
    /// </summary>
    protected void showRewardedVideo(Action onWatched)
    {
        // Both callbacks are set before the video shows: the first runs onWatched, the second
        // reports failure; both resume the music and cache the next video.
        advertsManager.setRewardedVideoCompleted(v =>
        {
            soundEngine.resumeMusic();
            advertsManager.cacheVideo();
            onWatched();
        }, v =>
        {
            soundEngine.resumeMusic();
            advertsManager.cacheVideo();
            tutorial.showMessage(noVideoMessage, 2f);
        });
        // A showVideo result of 0 is handled like the failure callback.
        if (advertsManager.showVideo() == 0)
        {
            soundEngine.resumeMusic();
            advertsManager.cacheVideo();
            tutorial.showMessage(noVideoMessage, 2f);
        }
    }

    protected void onInterstitialHidden(int val)
    {
        soundEngine.resumeMusic();
        advertsManager.cacheInterstitial();
    }

    protected void onObvenorInitialized(bool success)
    {
        // The event is static, so an engine from an earlier scene may still be subscribed.
        if (instance != this)
        {
            return;
        }
        // Preloads both ad kinds; the banner shows only without a subscription.
        ObvenorAdsManager.PreloadInterstitial();
        ObvenorAdsManager.PreloadRewarded();
        if (!HasSubscriptionBonuses())
        {
            ObvenorAdsManager.ShowBanner();
        }
    }

    // ---------------------------------------------------------------- options, leaderboards

    public void onMusicPressed()
    {
        soundEngine.setMusic(!soundEngine.getMusic());
        // Turning music on restarts the main track when it was stopped.
        if (soundEngine.getMusic() && soundEngine.isMusicStopped())
        {
            soundEngine.playMusic(MusicType.MAIN);
        }
        updateOptionButtons();
    }

    public void onSoundPressed()
    {
        soundEngine.setSound(!soundEngine.getSound());
        // The click plays after the toggle, under the new setting.
        SoundEngine.getInstance().playUIClip(UIClipType.CLICK);
        updateOptionButtons();
    }

    public void onPinchZoomPressed()
    {
        playerVals.setPinchZoom(!playerVals.getPinchZoom());
        // Turning pinch zoom off puts the camera back to fit the world.
        if (!playerVals.getPinchZoom())
        {
            followCamera.resetCamera();
            environment.fitCameraImmediate();
        }
        updateOptionButtons();
    }

    public void onAdsTrackingPressed()
    {
        bool flag = !playerVals.getAdsTracking();
        // The flag is stored and passed to the ads manager at once.
        playerVals.setAdsTracking(flag);
        advertsManager.setAdsTracking(flag);
        updateOptionButtons();
    }

    protected void updateOptionButtons()
    {
        OptionsScreen options = guiController.optionsScreen;
        options.getButton(OptionButton.MUSIC).setTurned(soundEngine.getMusic());
        options.getButton(OptionButton.SOUND).setTurned(soundEngine.getSound());
        options.getButton(OptionButton.PINCH_ZOOM).setTurned(playerVals.getPinchZoom());
        options.getButton(OptionButton.ADS_TRACKING).setTurned(playerVals.getAdsTracking());
        // Every option button mirrors the stored settings after each toggle.
        options.setAdsTracking(playerVals.getAdsTracking());
    }

    /// <summary>
    /// The back key: closes the open window, or saves when none is open (the player may quit).
    /// </summary>
    public void onBackPressed()
    {
        if (!guiController.canQuit())
        {
            guiController.showOptions(false);
            guiController.showBuyMoreDiamonds(false);
            guiController.showChangeWorld(false);
            guiController.showBonusesScreen(false);
            guiController.showAttackScreen(false);
            return;
        }
        // A forced energy write and the play time, so time away is measured from here.
        recordCurrentEnergy(true);
        playerVals.storeLastPlayTime();
        playerVals.saveBoard();
    }

    public void onLeaderboardsPressed()
    {
        leaderboardsAccessor.submitScore(LeaderboardType.LEVEL, playerVals.getCurrentLevel());
        // Total earned coins are clamped to the long range the board takes.
        leaderboardsAccessor.submitScore(LeaderboardType.COINS, (long)Math.Min(playerVals.getTotalCoinsEarned(), (ulong)long.MaxValue));
        leaderboardsAccessor.submitScore(LeaderboardType.INCOME, (long)getTotalCurrentIncome());
        leaderboardsAccessor.loadMyBestScore(leaderboardsAccessor.getLeaderboardName((int)LeaderboardType.LEVEL), onBestScoreLoaded);
        leaderboardsAccessor.showLeaderboards();
    }

    protected void onBestScoreLoaded(string leaderboard, IScore[] scores)
    {
        Debug.Log("Best scores loaded: " + leaderboard + " " + scores.Length);
    }

    protected void onFriendsLoaded(ILeaderboard board)
    {
        Debug.Log("Friends scores loaded: " + board.id);
    }

    // ---------------------------------------------------------------- formatting

    /// <summary>
    /// Short form keeps three significant digits with a unit: 999, 1.23K, 45.6M, 789B, then T and
    /// aa, ab, ...; the long form is all digits.
    /// </summary>
    public string formatMoney(BigInteger val, bool shortForm)
    {
        if (!shortForm || BigInteger.Abs(val) < 1000)
        {
            return val.ToString();
        }
        int unit = 0;
        BigInteger div = 1;
        // div ends as the largest power of 1000 not above the value, unit as its exponent:
        // 45678900 gives div 1000000 and unit 2.
        while (BigInteger.Abs(val) / div >= 1000)
        {
            div *= 1000;
            unit++;
        }
        // Two decimals are kept in integer math before the double: 45678900 × 100 / 1000000 =
        // 4567, so 45.67.
        double scaled = (double)(val * 100 / div) / 100.0;
        // Three digits: from 100 the whole part, from 10 one decimal rounded down, below 10 up to
        // two decimals; 45.67 shows as 45.6, giving 45.6M.
        string num = scaled >= 100 ? ((long)scaled).ToString() : scaled >= 10 ? (Math.Floor(scaled * 10) / 10).ToString("0.#", System.Globalization.CultureInfo.InvariantCulture) : scaled.ToString("0.##", System.Globalization.CultureInfo.InvariantCulture);
        return num + getMoneyUnit(unit);
    }

    public string formatMoney(ulong val, bool shortForm)
    {
        return formatMoney((BigInteger)val, shortForm);
    }

    protected string getMoneyUnit(int unit)
    {
        if (unit < moneyUnits.Length)
        {
            return moneyUnits[unit];
        }
        // Past the listed units two letters count up from aa: unit 5 gives aa, 6 ab, 31 ba; past
        // zz the letters wrap.
        int k = unit - moneyUnits.Length;
        return ((char)('a' + (k / 26) % 26)).ToString() + (char)('a' + k % 26);
    }

    /// <summary>
    /// Prices under 1000 show as bare digits, larger ones in short form.
    /// </summary>
    public string formatPrice(ulong val)
    {
        return formatMoney(val, true);
    }

    public string formatTime(float seconds)
    {
        return TimedItem.formatTime(seconds);
    }

    /// <summary>
    /// Keeps three significant digits, rounding down: 12345 gives 12300, 999 stays.
    /// </summary>
    public ulong roundMoney(ulong val)
    {
        ulong p = 1;
        // p grows by tens until val / p is under 1000, so 0 stays 0 and the result keeps the top
        // three digits.
        while (val / p >= 1000)
        {
            p *= 10;
        }
        return val / p * p;
    }

    protected Vector3 getScreenCenter()
    {
        // Screen centre in pixels, where reward and purchase popups appear.
        return new Vector3(Screen.width * 0.5f, Screen.height * 0.5f, 0f);
    }
}
