/*
 * Runs the game's interface layer: it shows and hides panels through the inherited Show and Hide,
 * writes counters and labels, and turns world or screen positions into canvas coordinates for
 * masks, hints and floating income labels. Awake runs the aspect check on the shifted elements,
 * and init must then be called once GameEngine.instance is ready, because init reads player values
 * and aquarium data. init also sets the scaler match that getCardsFullVisible reads later. The
 * engine's subscription state decides which reward button set is active each time a reward screen
 * opens.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using PRIVINO;

public class GUIController : UIMasterCanvas
{
    public RectTransform    canvasRect;
    public Camera           guiCamera;
    /// <summary>
    /// Indexed by casting ScreenType to int, so the array order must follow the enum order for
    /// every value used here (MAIN, MERGE, PETS, MULTIPLIERS).
    /// </summary>
    public UICanvas[]       screens;
    /// <summary>
    /// Set only by showScreen, to the last screen it was asked to show.
    /// </summary>
    protected ScreenType    currentScreen;
    public CardsScroller    cardsContainer;
    public CanvasScaler     scaller;
    public ProgressBar      levelProgress;
    public Text             levelLabel;
    public LevelUpBut       nextLevelButton;
    public Text             coinsCounter;
    public Text             diamondsCounter;
    /// <summary>
    /// Each element's applyIPhoneX is called by checkIPhoneX when the screen is taller than 17:9.
    /// </summary>
    public ShiftedElement[] shifted;
    public GameObject       incomePrefab;
    public GameObject       incomeDiamondsPRefab;
    public Text             buyMultiplier;
    public UICanvas         rewardScreen;
    public NewWorldScreen   newAquarium;
    public UICanvas         blackScreen;
    public Text             rewardVal;
    public Text             doubledRewardVal;
    public UICanvas         rewardDiamondsScreen;
    public Text             rewardDiamondsVal;
    public NewFishInfo      fishInfo;
    /// <summary>
    /// showRandomBabel reads only indexes 0 and 1, so at least two entries are needed.
    /// </summary>
    public Babel[]          babels;
    public GameObject       levelHand;
    public Image            imLocked;
    public Text             rewardTitle;
    public Tabs             mainTabs;
    public UICanvas         focusScreen;
    public UICanvas         focusScreenSpeedUp;
    public UICanvas         maskGameplayScreen;
    public Camera           gameplayCam;
    public Canvas           canvas;
    public UICanvas         diamondsCounterScreen;
    public UICanvas         attackValueScreen;
    public Text             attackValue;
    /// <summary>
    /// Set by checkIPhoneX and never reset to false here.
    /// </summary>
    protected bool          iphoneX;
    public MoreGemsScreen   moreGems;
    public ChangeWorldScreen changeWorld;
    public HintFinger       hintFinger;
    public UICanvas         hintScreen;
    public SpinScreen       spinScreen;
    /// <summary>
    /// Canvas units by which showDiamondsOptions moves the merge and pets screens and the
    /// next-level button.
    /// </summary>
    protected int diamondButtonsShiftY = 80;
    public GameObject[]     mergeObjects;
    public GameObject[]     petsObjects;
    public UICanvas         bonusesButton;
    public UICanvas         attackButton;
    public UICanvas         bonusesScreen;
    public UICanvas         attackScreen;
    public UICanvas         rescueScreen;
    public UIElement        opponentInfo;
    public Text             opponentStr;
    public Text             opponentName;
    public OptionsScreen    optionsScreen;
    public GameObject       newSpinNotif;
    public GameObject       newAttackNotif;
    public GameObject       newWorldNotif;
    public GameObject       noSubscriptionButsCoins;
    public GameObject       subscriptionButsCoins;
    public GameObject       noSubscriptionButsDiamonds;
    public GameObject       subscriptionButsDiamonds;
    public UICanvas         subscriptionReward;
    public UICanvas         offlineWarning;
    public UICanvas         vipOffer;
    public UICanvas         vipButton;
    public Text             subscriptionPrice;
    public Text             sybscriptionDescription;
    /// <summary>
    /// updateSubscriptionPrice inserts the store price between desc1 and desc2 to build the full
    /// description text.
    /// </summary>
    protected string        desc1 = "Merge Empire Subscription offers a weekly auto-renewable subscription, you will have a 3-days FREE trial period, after this period you will be charged ";
    protected string        desc2 = " After buying this subscription, you will unlock following features: 30 gems every day, 4 free bonuses (spin wheels or player attacks) every day, 3x coins diamonds from leveling up, 3x diamonds from dragons and monsters, no forced ads. This is an Auto-renewable subscription. Payment will be charged to your iTunes Account at confirmation of purchase. This subscription is renewed unless you turn it off 24 hours before the period ends. Your account will be charged for renewal as well. You can turn it off in your account settings. Any unused portion of a free trial period, if offered, will be fortfeited when the user purchases a subscription to that publication, where applicable. For more information check the following links:";
    /// <summary>
    /// Runs the aspect check at Awake, so the shifted elements are already adjusted before init or
    /// any screen is shown.
    /// </summary>
    private void Awake()
    {
        checkIPhoneX();
    }

    public void showVipButton(bool fl)
    {
        if (fl)
        {
            Show(vipButton);
        }
        else
        {
            Hide(vipButton);
        }
    }

    public void showVipOffer(bool fl)
    {
        if (fl)
        {
            Show(vipOffer);
        }
        else
        {
            Hide(vipOffer);
        }
    }

    public void updateSubscriptionPrice(string price)
    {
        // For example, a price of "1.99" becomes "1.99/ WEEK", with no space before the slash.
        subscriptionPrice.text = price + "/ WEEK";
        sybscriptionDescription.text = desc1 + price + desc2;
    }

    public void showCannotLoadSubscription(bool flag)
    {
        if (flag)
        {
            Show(offlineWarning);
        }
        else
        {
            Hide(offlineWarning);
        }
    }

    public void showNewSpinNotif(bool flag)
    {
        if (flag)
        {
            // The check uses activeInHierarchy, so under an inactive parent SetActive(true) is
            // still called, which is harmless.
            if (!newSpinNotif.activeInHierarchy)
            {
                newSpinNotif.SetActive(true);
            }
        }
        else
        {
            if (newSpinNotif.activeInHierarchy)
            {
                newSpinNotif.SetActive(false);
            }
        }
    }

    public void showNewAttackNotif(bool flag)
    {
        if (flag)
        {
            if (!newAttackNotif.activeInHierarchy)
            {
                newAttackNotif.SetActive(true);
            }
        }
        else
        {
            if (newAttackNotif.activeInHierarchy)
            {
                newAttackNotif.SetActive(false);
            }
        }
    }

    public void showNewWorldNotif(bool flag)
    {
        if (flag)
        {
            if (!newWorldNotif.activeInHierarchy)
            {
                newWorldNotif.SetActive(true);
            }
        }
        else
        {
            if (newWorldNotif.activeInHierarchy)
            {
                newWorldNotif.SetActive(false);
            }
        }
    }

    public bool canQuit()
    {
        // Quitting is allowed only when none of these five overlays is visible. Other panels, such
        // as spin or reward, do not block it.
        return !optionsScreen.isVisible() && !moreGems.isVisible() && !changeWorld.isVisible() && !bonusesScreen.isVisible() && !attackScreen.isVisible();
    }

    public void showOptions(bool flag)
    {
        if (flag)
        {
            Show(optionsScreen);
        }
        else
        {
            Hide(optionsScreen);
        }
    }

    /// <summary>
    /// Animates the panel in on every call. With hide set, an out animation follows 2 seconds
    /// later, so two quick calls schedule two separate hides.
    /// </summary>
    public void showOpponentInfo(string name, int strength, bool hide = false)
    {
        opponentName.text = name;
        opponentStr.text = strength.ToString();
        StartCoroutine(opponentInfo.AnimateIn());
        if (hide)
        {
            StartCoroutine(scheduledHideOpponent(2f));
        }
    }

    public IEnumerator scheduledHideOpponent(float time)
    {
        yield return new WaitForSeconds(time);
        StartCoroutine(opponentInfo.AnimateOut());
    }

    public void showBonusesButton()
    {
        if (!bonusesButton.isVisible())
        {
            Show(bonusesButton);
        }
    }
    public void showAttackButton()
    {
        if (!attackButton.isVisible())
        {
            Show(attackButton);
        }
    }

    public void hideBonusesScreen()
    {
        // Plays the click sound and then hides. showBonusesScreen(false) plays no sound itself.
        SoundEngine.getInstance().playUIClip(UIClipType.CLICK);
        showBonusesScreen(false);
    }

    public void hideAttackScreen()
    {
        SoundEngine.getInstance().playUIClip(UIClipType.CLICK);
        showAttackScreen(false);
    }

    public void showBonusesScreen(bool flag)
    {
        if (flag)
        {
            if (!bonusesScreen.isVisible())
            {
                // Opening the bonuses screen clears the spin notification badge.
                showNewSpinNotif(false);
                Show(bonusesScreen);
            }
        }
        else
        {
            if (bonusesScreen.isVisible())
            {
                Hide(bonusesScreen);
            }
        }
        
    }

    public void showAttackScreen(bool flag)
    {
        if (flag)
        {
            if (!attackScreen.isVisible())
            {
                Show(attackScreen);
            }
        }
        else
        {
            if (attackScreen.isVisible())
            {
                Hide(attackScreen);
            }
        }
    }

    public void showHintForTap(bool bottom)
    {
        // Passes the current pointer position in screen pixels; HintFinger maps it to the canvas
        // itself.
        hintFinger.showTo(Input.mousePosition, bottom);
    }

    public void showMergeHint()
    {
    }

    public void showSpinScreen(bool flag)
    {
        if (flag)
        {
            if (!spinScreen.isVisible())
            {
                Show(spinScreen);
            }
        }
        else
        {
            if (spinScreen.isVisible())
            {
                Hide(spinScreen);
            }
        }
    }

    /// <summary>
    /// Waits the given seconds and then hides the hint screen. hideHintScreen does nothing if the
    /// hint screen is already hidden.
    /// </summary>
    protected IEnumerator scheduledHideMergeHint(float time)
    {
        yield return new WaitForSeconds(time);
        hideHintScreen();
    }

    public void hideHintScreen()
    {
        if (hintScreen.isVisible())
        {
            Hide(hintScreen);
        }
    }

    public void showBuyMoreDiamonds(bool show)
    {
        if (show)
        {
            if (!moreGems.isVisible())
            {
                Show(moreGems);
            }
        }
        else
        {
            // Unlike the show branch, hiding is called without checking visibility first.
            Hide(moreGems);
        }
    }

    public void showChangeWorld(bool fl)
    {
        if (fl)
        {
            Show(changeWorld);
        }
        else
        {
            if (changeWorld.isVisible())
            {
                Hide(changeWorld);
            }
        }
    }

    /// <summary>
    /// Positions the mask at the canvas point under a world position. This assumes the mask is
    /// anchored at the canvas centre, because mapWorldPointToCanvas returns centre-origin
    /// coordinates.
    /// </summary>
    public void showMaskOnGameplayPosition(Vector3 pos)
    {
        Vector2 canvasPos = mapWorldPointToCanvas(pos);
        RectTransform rt = maskGameplayScreen.GetComponent<RectTransform>();
        rt.anchoredPosition = canvasPos;
        Show(maskGameplayScreen);
    }


    public void showDiamondsOptions(bool immediate = false)
    {
       
        // Refreshes the cards with both flags set, then slides three elements by
        // diamondButtonsShiftY over 0.2 s, or at once when immediate is true.
        cardsContainer.updateCards(true, true);
        int shiftAmmount = diamondButtonsShiftY;
        if (iphoneX)
        {
        }
        screens[(int)ScreenType.MERGE].shift(shiftAmmount, 0.20f, immediate);
        nextLevelButton.shift(shiftAmmount, 0.20f, immediate);
        screens[(int)ScreenType.PETS].shift(shiftAmmount, 0.20f, immediate);
        Show(diamondsCounterScreen);
    }

    /// <summary>
    /// Returns true only when this call made the panel visible. The value text is updated on every
    /// call.
    /// </summary>
    public bool showAttackInfo(int val)
    {
        bool shown = false;
        if (!attackValueScreen.isVisible())
        {
            Show(attackValueScreen);
            shown = true;
        }
        attackValue.text = val.ToString();
        return shown;
    }

    public void hideMaskFocus()
    {
        Hide(maskGameplayScreen);
    }

    /// <summary>
    /// Converts a screen point to the local space of rect, as seen through guiCamera.
    /// </summary>
    public Vector2 mapScreenPointToRectTransformPoint(RectTransform rect, Vector2 pos)
    {
        Vector2 localPoint = Vector2.zero;
        RectTransformUtility.ScreenPointToLocalPointInRectangle(rect, pos, guiCamera, out localPoint);
        return localPoint;

    }

    public Vector2 getDestAnchoredPosition(FieldType type)
    {
        return spinScreen.getDestPos(type);
    }

    /// <summary>
    /// Viewport coordinates run from 0 to 1, and they are scaled by the canvas size and shifted by
    /// half of it to get centre-origin units. For example, on a 1080x1920 canvas, viewport (0.25,
    /// 0.5) gives (270-540, 960-960) = (-270, 0). Points outside the view give values beyond half
    /// the size.
    /// </summary>
    public Vector2 mapWorldPointToCanvas(Vector3 pos)
    {
        Vector3 posInViewport = gameplayCam.WorldToViewportPoint(pos);
        RectTransform rt = canvas.GetComponent<RectTransform>();

        return new Vector2(
            (posInViewport.x * rt.sizeDelta.x) - (rt.sizeDelta.x * 0.5f),
            (posInViewport.y * rt.sizeDelta.y) - (rt.sizeDelta.y * 0.5f));

    }

    public void showFocusScreen(bool fl)
    {
        if (fl)
        {
            if (!focusScreen.isVisible())
            {
                Show(focusScreen);
            }
        }
        else
        {
            if (focusScreen.isVisible())
            {
                Hide(focusScreen);
            }
        }
    }

    public void showFocusScreenSpeedUp(bool fl)
    {
        if (fl)
        {
            Show(focusScreenSpeedUp);
        }
        else
        {
            Hide(focusScreenSpeedUp);
        }
    }

    public void showNewAquarium(AquariumData adata, bool fl)
    {
        if (fl)
        {
            // init runs before Show so the reward text is filled in before the panel appears.
            showNewWorldNotif(true);
            newAquarium.init(adata);
            Show(newAquarium);
        }
        else
        {
            Hide(newAquarium);
        }
    }

    public void showBlack(bool fl)
    {
        if (fl)
        {
            Show(blackScreen);
        }
        else
        {
            Hide(blackScreen);
        }
    }


    public void showNewFishInfo(FishData data)
    {
        fishInfo.init(data);
        Show(fishInfo);
    }

    public void showMultipliers()
    {
        if (!isScreenVisible(ScreenType.MULTIPLIERS))
        {
            showScreen(ScreenType.MULTIPLIERS);
        }
    }

    public bool isScreenVisible(ScreenType typ)
    {
        return screens[(int)typ].isVisible();
    }

    public void hideNewFish()
    {
        Hide(fishInfo);
    }

    private void Update()
    {
    }

    /// <summary>
    /// Picks babel 0 or 1 at random, and switches to the other one if the pick is already active.
    /// For example, if pick 1 is active, (1+1)%2 gives 0. If both are active, the other one is
    /// restarted with the new value.
    /// </summary>
    public void showRandomBabel(ulong val, BabelType tt)
    {
        int selected = UnityEngine.Random.value > 0.5f ? 1 : 0;
        if (babels[selected].gameObject.activeInHierarchy)
        {
            selected = (selected + 1) % 2;
        }
        babels[selected].gameObject.SetActive(true);
        babels[selected].coins = val;
        babels[selected].start(tt);
    }

    /// <summary>
    /// force shows the subscription button set even without subscription bonuses. The two sets are
    /// always opposite to each other.
    /// </summary>
    public void updateRewardObjects(bool force = false)
    {
        if (GameEngine.instance.HasSubscriptionBonuses() || force)
        {
            noSubscriptionButsCoins.SetActive(false);
            subscriptionButsCoins.SetActive(true);
        }
        else
        {
            noSubscriptionButsCoins.SetActive(true);
            subscriptionButsCoins.SetActive(false);
        }
    }

    public void showRewardScreen(ulong rew, ulong doubledRew, bool welcomeBack)
    {
        // Same panel for two cases. welcomeBack only picks the title, and the coin values are
        // formatted the same way in both.
        rewardTitle.text = (welcomeBack) ? "WELCOME BACK" : "LEVEL UP BONUS";
        updateRewardObjects();
        rewardVal.text = GameEngine.instance.formatMoney(rew, true);
        doubledRewardVal.text = GameEngine.instance.formatMoney(doubledRew, true);
        Show(rewardScreen);
    }

    public void showRescueScreen(bool flag)
    {
        if (flag)
        {
            Show(rescueScreen);
        }
        else
        {
            Hide(rescueScreen);
        }
    }

    public void showRewardDiamondsScreen(ulong rew)
    {
        if (GameEngine.instance.HasSubscriptionBonuses())
        {
            noSubscriptionButsDiamonds.SetActive(false);
            subscriptionButsDiamonds.SetActive(true);
        }
        else
        {
            noSubscriptionButsDiamonds.SetActive(true);
            subscriptionButsDiamonds.SetActive(false);
        }
        // Diamonds go through formatPrice, while coin rewards use formatMoney.
        rewardDiamondsVal.text = GameEngine.instance.formatPrice(rew);
        Show(rewardDiamondsScreen);
    }

    public void showSubscriptionReward(bool show)
    {
        if (show)
        {
            Show(subscriptionReward);
        }
        else
        {
            Hide(subscriptionReward);
        }
    }

    /// <summary>
    /// Compares height/width with 17/9 (about 1.889). For example, 2436x1125 gives about 2.165 and
    /// triggers the shift, while 1920x1080 gives about 1.778 and does not.
    /// </summary>
    public void checkIPhoneX()
    {
        if ((float)Screen.height/(float)Screen.width > (17f/9f))
        {
            iphoneX = true;
            foreach (ShiftedElement sh in shifted)
            {
                sh.applyIPhoneX();
            }
        }
    }

    public void showNewLevelBonus(ulong v)
    {
        // Shows the floating income label above the next-level button.
        RectTransform rt = nextLevelButton.GetComponent<RectTransform>();
        showIncomeBonusForRectTransform(rt, v);
    }

    public void showIncomeBonusForRectTransform(RectTransform rt, ulong v, bool coins = true)
    {
        // Goes from the rect's world position to screen pixels and then to canvasRect local space.
        // The label is then placed 100 units above that point.
        Vector3 screenPos = RectTransformUtility.WorldToScreenPoint(guiCamera, rt.position);
        Debug.Log("SCR POS: " + screenPos);
        Vector2 anchp;
        RectTransformUtility.ScreenPointToLocalPointInRectangle(canvasRect, screenPos, guiCamera, out anchp);
        showIncomeBonus(v, anchp + Vector2.up * 100f, coins);
    }

    public void showIncomeBonusForScreenPosition(Vector3 scrpos, ulong v, bool coins = true)
    {
        Debug.Log("SCR POS: " + scrpos);
        Vector2 anchp;
        RectTransformUtility.ScreenPointToLocalPointInRectangle(canvasRect, scrpos, guiCamera, out anchp);
        showIncomeBonus(v, anchp + Vector2.up * 100f, coins);
    }

    protected void showIncomeBonus(ulong val, Vector2 anchp, bool coins)
    {
        // Picks the coin or diamond prefab. Scale is reset after SetParent because SetParent keeps
        // the world transform by default, and SetAsLastSibling draws the label above its siblings.
        // IncomeBonus.show destroys the object when its animation ends.
        GameObject income = Instantiate((coins) ? incomePrefab : incomeDiamondsPRefab);
        income.transform.SetParent(canvasRect.transform);
        income.transform.localScale = Vector3.one;
        income.transform.SetAsLastSibling();
        income.GetComponent<RectTransform>().anchoredPosition = anchp;
        income.GetComponent<IncomeBonus>().show(val);
    }

    public void updateMultiplier(int multiplier)
    {
        // For example, a multiplier of 10 shows as "x10".
        buyMultiplier.text = "x" + multiplier;
    }

    public void updateLevelFactor(float factor)
    {
        levelProgress.setValue(factor);
    }

    public void updateCoins(System.Numerics.BigInteger coins)
    {
        coinsCounter.text = GameEngine.instance.formatMoney(coins, true);
    }

    public void updateDiamonds(int diam)
    {
        diamondsCounter.text = diam.ToString();
    }

    public void updateLevelLabel(int level)
    {
        levelLabel.text = level.ToString();
    }

    public void enableNextLevel(bool flag, bool firstLevel = false)
    {
        if (flag)
        {
            if (!nextLevelButton.isVisible())
            {
                Show(nextLevelButton);
            }
        }
        else
        {
            if (nextLevelButton.isVisible())
            {
                Hide(nextLevelButton);
            }
        }
        // The hint hand follows the button: it is active exactly when flag is true.
        if (flag)
        {
            if (!levelHand.activeInHierarchy)
            {
                levelHand.SetActive(true);
            }
        }
        else
        {
            if (levelHand.activeInHierarchy)
            {
                levelHand.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Below a 14:9 height/width ratio, for example 4:3 at about 1.333, the scaler matches height
    /// (1). Otherwise it keeps its inspector value.
    /// </summary>
    protected void applyToScreen()
    {
        if((float)Screen.height/(float)Screen.width < (14f/9f))
        {
            scaller.matchWidthOrHeight = 1;
        }
    }

    /// <summary>
    /// Returns 5 cards when the scaler matches height and 3 otherwise. This depends on
    /// applyToScreen having run in init.
    /// </summary>
    public int getCardsFullVisible()
    {
        if(scaller.matchWidthOrHeight == 1)
        {
	        return 5;
	    }
	    
	    return 3;
    }

    public void updateCards(bool moreCoins, bool force)
    {
	    cardsContainer.updateCards(moreCoins, force);
    }

    public void init()
    {
        // The scaler is set first, before screens are shown and laid out. The remaining steps read
        // data from GameEngine.instance.
        applyToScreen();
        setPets();
        showScreen(ScreenType.MAIN);
        updateLevelLabel(GameEngine.instance.playerVals.getCurrentLevel());
        changeWorld.init(GameEngine.instance.aquariumContainer.aquariums);
        optionsScreen.init();
    }

    protected void setPets()
    {
        // Merge objects and pets objects are always set to opposite states, chosen by the player's
        // petsEmpire flag.
        bool pets = GameEngine.instance.playerVals.petsEmpire;
        for(int i = 0; i < mergeObjects.Length; i++)
        {
            mergeObjects[i].SetActive(!pets);
        }
        for(int i = 0; i < petsObjects.Length; i++)
        {
            petsObjects[i].SetActive(pets);
        }
    }

    public void initFishCards(List<CardData> data)
    {
	    cardsContainer.init(data);
    }

    public void showScreen(ScreenType scr)
    {
        // Records the screen as current, then shows it by its enum index in screens.
        Debug.Log("Showing screen " + scr);
        currentScreen = scr;
        Show(screens[(int)currentScreen]);
    }

}
