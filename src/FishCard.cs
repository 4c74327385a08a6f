/*
 * Displays one fish kind as a buyable card. init builds the visuals from FishData: it picks the
 * background from dataId, spawns copies of the models and subscribes to locale changes.
 * updateState then recomputes the price for the current multiplier and calls checkLocked, which
 * switches between locked and unlocked visuals. onPressed buys through GameEngine, or, when the
 * purchase is not possible, shows a merge-requirement panel that Update hides after showTimeout
 * seconds. A covered card can be uncovered for diamonds through a two-stage horizontal flip, and
 * the flipping flag blocks input until the flip ends.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;
using DG.Tweening;

public class FishCard : Card{

	public Text income;
	public Text counter;
	public Text fishName;
	public Text price;
	public RectTransform singleFishPos;
	public RectTransform merdedFishPos;
	public RectTransform firstFishPos;
	public RectTransform secondFishPos;
	public GameObject mergedObject;
	protected FishData fish;
	/// <summary>
	/// Total cost of the next purchase at the current multiplier, rounded by GameEngine; it is set
	/// only in updateState, so canBuyWithMultiplier and checkLocked read the value from the last
	/// update.
	/// </summary>
	protected ulong currentPrice;
	protected Vector3 modelScale = new Vector3(1.2f, 1.2f, 1f);
	protected Vector3 modelInfoScale = new Vector3(0.6f, 0.6f, 1f);
	protected Vector3 smallFishScale = new Vector3(0.5f, 0.5f, 1f);
	protected Vector3 infoFishScale = new Vector3(0.5f, 0.5f, 1f);
	public GameObject[] unlockedObjs;
	public GameObject[] lockedObjs;
	public Text multiply;
	public GameObject moreNeeded;
	public GameObject moreNeededUncovered;
	public RectTransform infoBigPos;
	public RectTransform infoSmallPos;
	public RectTransform infoUncoveredSmallPos;
	public Text multiInfo;
	public Text multiInfo2;
	private int multiplier = 1;
	/// <summary>
	/// Starts true, so the forced checkLocked from init still sets up the visuals for whichever
	/// state applies.
	/// </summary>
	private bool locked = true;
	protected bool infoInited;
	protected bool infoUncoveredInited;
	protected float lastshowTime;
	/// <summary>
	/// Both timestamps are in Time.time seconds and only throttle the info panels.
	/// </summary>
	protected float lastClickTIme;
	protected int bilion = 1000000000;
	protected int milion = 1000000;
	protected int tousand = 1000;
	protected float showTimeout = 2f;
	public GameObject priceObj;
	public GameObject maxObj;
	protected bool hasMax;
	public GameObject multiplyInfo;
	public RectTransform availableCard;
	public RectTransform notAvailableCard;
	public RectTransform hitIncome;
	public RectTransform iconPos;
	public GameObject backNormal;
	public GameObject backFirst;
	public GameObject diamondsButton;
	public Text diamondsPrice;
	public Text diamondsMulti;
	public Color lockedColor;
	public Color unlockedColor;

	public List<Text> toColorUnlocked = new List<Text>();
	public List<Image> toColorIcons = new List<Image>();

	public GameObject uncoveredInfo;
	public GameObject coveredInfo;
	public Text uncoverPrice;
	protected float flipTime = 0.3f;
	/// <summary>
	/// True from showAvailable until onFliped; presses and diamond purchases are ignored while it
	/// is set.
	/// </summary>
	protected bool flipping;


	/// <summary>
	/// Parallel arrays indexed by background index; setBackFirstAndNormal indexes all of them up to
	/// backNormals.Length.
	/// </summary>
	public GameObject[] backNormals;
	public GameObject[] backFirsts;
	public GameObject[] lockedBacks;

	public GameObject[] backNormalsPets;
	public GameObject[] backFirstsPets;

	protected int scalling;
	protected Tweener tweener;

	protected void setBackFirstAndNormal(FishData data)
	{
		// Integer division, so ten consecutive ids share a background, e.g. dataId 23 gives index
		// 2.
		int backIndex = data.dataId / 10;
		for(int i = 0; i < backNormals.Length; ++i)
		{
			backNormals[i].SetActive(false);
			backFirsts[i].SetActive(false);
			// In pets mode the array entries are replaced in place by the pet objects, after the
			// regular ones have been deactivated, so the selection below picks the pet version.
			if (GameEngine.instance.playerVals.petsEmpire)
			{
				backNormals[i] = backNormalsPets[i];
				backFirsts[i] = backFirstsPets[i];
			}

			if(i == backIndex)
			{
				backNormal = backNormals[backIndex];
				backFirst = backFirsts[backIndex];
			}
			lockedBacks[i].SetActive(i == backIndex);
		}
	}

	public override void init (CardData data)
	{
		base.init(data);
		fish = (FishData)data;
		income.text = "+" + GameEngine.instance.formatPrice(fish.hitIncome);

		setBackFirstAndNormal(fish);

		// A null fishOne marks a base kind that is not made by merging; such cards use backFirst,
		// merged kinds use backNormal.
		if(fish.fishOne == null)
		{
			backFirst.SetActive(true);
			backNormal.SetActive(false);
		}
		else
		{
			backFirst.SetActive(false);
			backNormal.SetActive(true);
		}

		// Shifts the income label by text length, e.g. "+5" moves to x -27 and "+50" to -13, while
		// longer text stays at 0; y is kept.
		if(income.text.Length == 2)
		{
			hitIncome.anchoredPosition = new Vector2(-27, hitIncome.anchoredPosition.y);
		}
		else if(income.text.Length == 3)
		{
			hitIncome.anchoredPosition = new Vector2(-13, hitIncome.anchoredPosition.y);
		}
		else
		{
			hitIncome.anchoredPosition = new Vector2(0, hitIncome.anchoredPosition.y);
		}

		if (fish.localizedName != null)
		{
			fishName.text = fish.localizedName.Value;
			// Subscribed once per card and removed when the card is destroyed.
			GameToolkit.Localization.Localization.Instance.LocaleChanged -= onLocaleChanged;
			GameToolkit.Localization.Localization.Instance.LocaleChanged += onLocaleChanged;
		}
		else
		{
			fishName.text = fish.fishName;
		}
		// A merged kind shows its own model at merdedFishPos plus both ingredient models scaled
		// down; a base kind shows only its own model.
		RectTransform wantedPos = singleFishPos;
		if(fish.fishOne != null)
		{
			wantedPos = merdedFishPos;
			spawnFish(fish.fishOne.fishModel, firstFishPos, smallFishScale);
			spawnFish(fish.fishTwo.fishModel, secondFishPos, smallFishScale);
		}
		else
		{
			mergedObject.SetActive(false);
		}
		spawnFish(fish.fishModel, wantedPos, modelScale);

		moreNeeded.SetActive(false);
		moreNeededUncovered.SetActive(false);

		// Forced so that the faces, price and lock visuals are applied regardless of the initial
		// state.
		updateState(true, true);

		if (fish.icon != null)
		{
			// The icon is placed as a sibling at iconPos's index and position, and its first child
			// Image is registered so checkLocked tints it with the lock colours.
			GameObject newIcon = Instantiate(fish.icon);
			newIcon.transform.SetParent(iconPos.parent);
			newIcon.transform.localScale = Vector3.one;
			RectTransform rt = newIcon.GetComponent<RectTransform>();
			rt.SetSiblingIndex(iconPos.GetSiblingIndex());
			rt.anchoredPosition = iconPos.anchoredPosition;

			toColorIcons.Add(newIcon.transform.GetComponentInChildren<Image>());
		}

		// The attack counter is hidden when the strength is zero or negative.
		if(fish.attackStrength > 0)
		{
			attackValue.text = fish.attackStrength.ToString();
		}
		else
		{
			attackCounter.SetActive(false);
		}
	}

	/// <summary>
	/// Parents the copy to pos's parent at pos's sibling index so it draws in the same order, then
	/// copies the anchored position; the model needs a RectTransform.
	/// </summary>
	protected void spawnFish(GameObject mod, RectTransform pos, Vector3 scale)
	{
		GameObject fish = Instantiate(mod);
		fish.transform.position = transform.position;
		fish.transform.SetParent(pos.parent);
		RectTransform rt = fish.GetComponent<RectTransform>();
		fish.transform.SetSiblingIndex(pos.GetSiblingIndex());
		rt.anchoredPosition = pos.anchoredPosition;
		fish.transform.localScale = scale;
	}

	/// <summary>
	/// Needs enough coins for currentPrice, enough ingredient fish and the max not reached; it also
	/// refreshes hasMax.
	/// </summary>
	public bool canBuyWithMultiplier(int mult)
	{
		hasMax = checkMax();
		return (GameEngine.instance.playerVals.getTotalCoins() >= currentPrice && checkMerge(mult) && !hasMax);
	}

	/// <summary>
	/// Resets the scale and kills any running tween first, so repeated taps do not stack punch
	/// scaling.
	/// </summary>
	public void showPlayAnim()
	{
		transform.localScale = Vector3.one;
		if(tweener != null)
		{
			tweener.Kill(false);
			tweener = null;
		}
		tweener = transform.DOPunchScale(new Vector3(0.05f, 0.05f, 0), 0.3f, 5, 1f);
	}

	void setOne()
	{
		scalling--;
		if(scalling <= 0)
		{
			scalling = 0;
			transform.localScale = Vector3.one;
		}
	}

	/// <summary>
	/// Raycasts are disabled so the card cannot be pressed during its exit; it is destroyed after
	/// 0.4 s, once the 0.3 s rotation is done.
	/// </summary>
	public void hide()
	{
		Destroy(diamondsButton);
		PRIVINO.UIElement el = GetComponent<PRIVINO.UIElement>();
		el.init ();
		Image[] imags = GetComponentsInChildren<Image>();
		foreach(Image img in imags)
		{
			img.raycastTarget = false;
		}
		StartCoroutine(el.AnimateOut());
		transform.DORotate(new Vector3(0, 0, -30), 0.3f).SetEase(Ease.Linear);
		Destroy(this.gameObject, 0.4f);
	}

	public override void onPressed ()
	{
		if (!GameEngine.instance.isSpawning())
		{
			return;
		}

		base.onPressed ();
		if(flipping)
		{
			return;
		}
		// A card that is still covered cannot be bought. A merged kind's card only shows its info
		// when the previous hero is already available.
		if(!GameEngine.instance.playerVals.isFishAvailable(fish.dataId))
		{
			if(fish.fishOne != null && fish.prefHero != null && GameEngine.instance.playerVals.isFishAvailable(fish.prefHero.dataId))
			{
				lastClickTIme = Time.time;
				showInfo ();
			}
			return;
		}
		// After a purchase the update passes moreCoins false, because coins dropped and
		// checkLocked may need to lock the card.
		if(canBuyWithMultiplier(multiplier))
		{
			GameEngine.instance.tryBuyingFish((FishData)cardData, currentPrice, multiplier, true);
			showPlayAnim();
			updateState(false, true);
			lastClickTIme = Time.time;
		}
		else
		{
			SoundEngine.getInstance().playUIClip(UIClipType.LOCKED);
			// On a failed purchase of a merged kind the panel shows only if more than 1 s has
			// passed since the last click and 0.3 s since the last show; faster taps only play the
			// locked sound.
			if(fish.fishOne != null && Time.time - lastClickTIme > 1 && Time.time - lastshowTime > 0.3f && !moreNeeded.activeInHierarchy)
			{
				showInfo(fish);
				lastClickTIme = Time.time;
			}
		}
	}

	public override void showInfo ()
	{
		base.showInfo ();
		showInfo(fish);
		lastClickTIme = Time.time;
	}

	/// <summary>
	/// Reads fish.fishOne, so it needs a merged kind. Models are spawned only the first time each
	/// panel is shown, which the init flags track.
	/// </summary>
	protected void showInfo(FishData fish)
	{
		if (GameEngine.instance.playerVals.isFishAvailable (fish.dataId))
		{
			moreNeeded.SetActive(true);
			// With multiplier 5 this shows "10 x" and "5 x".
			multiInfo.text = (multiplier*2).ToString() + " x";
			multiInfo2.text = multiplier.ToString() + " x";
			if(!infoInited)
			{
				spawnFish(fish.fishModel, infoBigPos, modelInfoScale);
				spawnFish(fish.fishOne.fishModel, infoSmallPos, modelInfoScale);
				infoInited = true;
			}
		}
		else
		{
			moreNeededUncovered.SetActive(true);
			if(!infoUncoveredInited)
			{
			spawnFish(fish.fishOne.fishModel, infoUncoveredSmallPos, modelInfoScale);
				infoUncoveredInited = true;
			}
		}
		lastshowTime = Time.time;
	}

	/// <summary>
	/// When no mouse press happens this frame and more than showTimeout has passed since the last
	/// show, both panels are hidden and the timer restarts.
	/// </summary>
	void Update()
	{
		if (Input.GetMouseButtonDown(0))
		{

		}
		else if(Time.time - lastshowTime > showTimeout)
		{
			lastshowTime = Time.time;
			if(moreNeeded.activeInHierarchy)
				moreNeeded.SetActive(false);
			if(moreNeededUncovered.activeInHierarchy)
				moreNeededUncovered.SetActive(false);
		}
	} 

	/// <summary>
	/// Base kinds always pass. Two different ingredients each need at least multipl owned fish; one
	/// ingredient used twice needs double, e.g. multiplier 3 needs 6.
	/// </summary>
	protected bool checkMerge(int multipl)
	{
		PlayerVals vals = GameEngine.instance.playerVals;
		if(fish.fishOne == null)
		{
			return true;
		}
		if(fish.fishOne != fish.fishTwo)
		{
			return vals.getFishCount(fish.fishOne.dataId) >= multipl && vals.getFishCount(fish.fishTwo.dataId) >= multipl;
		}
		else
		{
			return vals.getFishCount(fish.fishOne.dataId) >= multipl * 2;
		}
	}

	protected bool checkMax()
	{
		if(GameEngine.instance.playerVals.getFishCount(fish.dataId) >= fish.maxFishes)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Without force, it only re-evaluates when the state could flip: a locked card when coins
	/// rose, an unlocked card when they fell. A locked card returns at the first failing condition
	/// before changing any visuals.
	/// </summary>
	public override void checkLocked (bool moreCoins, bool force)
	{
		if((locked  && moreCoins) || (!locked && !moreCoins) || force)
		{
			bool enoughMoney = currentPrice <= GameEngine.instance.playerVals.getTotalCoins();
			if(locked && !enoughMoney && !force)
			{
				return;
			}
			bool havePre = checkMerge(multiplier);
			if(locked && !havePre && !force)
			{ 
				return ;
			}
			hasMax = checkMax();
			if(locked && hasMax && !force)
			{
				return;
			}
			priceObj.SetActive(!hasMax);
			maxObj.SetActive(hasMax);
			bool unlock = enoughMoney && havePre && !hasMax;
			// Visuals are rewritten only when the lock state changes, or when forced.
			if(unlock == locked || force)
			{
				locked = ! unlock;
				if(!locked)
				{
					foreach(GameObject obj in unlockedObjs)
					{
						if(!obj.activeInHierarchy)
						{
							obj.SetActive(true);
						}
					}
					foreach(GameObject obj in lockedObjs)
					{
						if(obj.activeInHierarchy)
						{
							obj.SetActive(false);
						}
					}

					if(diamondsButton.activeInHierarchy)
					{
						diamondsButton.SetActive(false);
					}
				}
				else
				{
					foreach(GameObject obj in unlockedObjs)
					{
						if(obj.activeInHierarchy)
						{
							obj.SetActive(false);
						}
					}
					foreach(GameObject obj in lockedObjs)
					{
						if(!obj.activeInHierarchy)
						{
							obj.SetActive(true);
						}
					}
					// While locked, the diamond button is shown with its prices only when diamond
					// options exist.
					if(GameEngine.instance.hasDiamondsOptions())
					{

						if(!diamondsButton.activeInHierarchy)
						{
							diamondsButton.SetActive(true);
						}
						diamondsPrice.text = fish.diamondsPrice.ToString();
						diamondsMulti.text = "" + (fish.amountForDiamonds);
						uncoverPrice.text = fish.diamondsPrice.ToString();
					}
					else if(diamondsButton.activeInHierarchy)
					{
						diamondsButton.SetActive(false);
					}
				}
				for(int i = 0; i < toColorUnlocked.Count; ++i)
				{
					toColorUnlocked[i].color = locked ? lockedColor : unlockedColor;
				}	
				for(int i = 0; i < toColorIcons.Count; ++i)
				{
					toColorIcons[i].color = locked ? lockedColor : unlockedColor;
				}	


				// Multiplier info follows GameEngine's visibility setting whenever the lock
				// visuals are reapplied.
				if(!GameEngine.instance.areMultipliersVisible())
				{
					if(multiplyInfo.activeInHierarchy)
					{
						multiplyInfo.SetActive(false);
					}
				}
				else
				{
				if(!multiplyInfo.activeInHierarchy)
					{
						multiplyInfo.SetActive(true);
					}
				}
			}
		}
	}

	public override void showAvailable ()
	{
		base.showAvailable ();
		flipping = true;
		// First half of the flip: the covered face shrinks to zero width over flipTime.
		notAvailableCard.DOScaleX(0, flipTime).OnComplete(onFlipHalf) ;
	}

	/// <summary>
	/// Swaps faces at the midpoint and grows the uncovered face back from zero width.
	/// </summary>
	void onFlipHalf()
	{
		notAvailableCard.gameObject.SetActive(false);
		availableCard.gameObject.SetActive(true);
		availableCard.localScale = new Vector3(0, 1, 1);
		availableCard.DOScaleX(1, flipTime).OnComplete(onFliped);
	}

	protected void onLocaleChanged(object sender, GameToolkit.Localization.LocaleChangedEventArgs e)
	{
		fishName.text = fish.localizedName.Value;
	}

	/// <summary>
	/// Removes the locale handler added in init.
	/// </summary>
	void OnDestroy()
	{
		GameToolkit.Localization.Localization.Instance.LocaleChanged -= onLocaleChanged;
	}

	void onFliped()
	{
		// Only merged kinds have merge info to show (showInfo reads fishOne).
		if(fish.fishOne != null)
			showInfo();
		// Forced so the newly available state and price are applied before input is unblocked.
		updateState(true, true);
		flipping = false;
	}

	
	public override void updateState (bool moreCoins, bool force)
	{
		if(force)
		{
			// A forced update re-shows the diamond button whenever diamond options exist;
			// checkLocked may hide it again for an unlocked card.
			if(GameEngine.instance.hasDiamondsOptions() && !diamondsButton.activeInHierarchy)
			{
				diamondsButton.SetActive(true);
			}
		}
		if(GameEngine.instance.playerVals.isFishAvailable(fish.dataId))
		{
			if(!availableCard.gameObject.activeInHierarchy)
			{
				availableCard.gameObject.SetActive(true);
			}
			if(notAvailableCard.gameObject.activeInHierarchy)
			{
				notAvailableCard.gameObject.SetActive(false);
			}

			if(!uncoveredInfo.activeInHierarchy)
			{
				uncoveredInfo.SetActive(true);
			}
			if(coveredInfo.activeInHierarchy)
			{
				coveredInfo.SetActive(false);
			}
		}
		else
		{ 

			if(availableCard.gameObject.activeInHierarchy)
			{
				availableCard.gameObject.SetActive(false);
			}
			if(!notAvailableCard.gameObject.activeInHierarchy)
			{
				notAvailableCard.gameObject.SetActive(true);
			}

			if(uncoveredInfo.activeInHierarchy)
			{
				uncoveredInfo.SetActive(false);
			}
			if(!coveredInfo.activeInHierarchy)
			{
				coveredInfo.SetActive(true);
			}
		}
		multiplier = GameEngine.instance.getCurrentMultiplier();
		multiply.text = "x" + multiplier;
		// Price is computed from the owned count at the current multiplier, then rounded and
		// formatted.
		int count = GameEngine.instance.getFishCount(fish.dataId);
		currentPrice = getFlockPrice(count, multiplier);
		currentPrice = GameEngine.instance.roundMoney(currentPrice);
		string costStr = GameEngine.instance.formatPrice(currentPrice);
		price.text = costStr;
		counter.text = "" + count;
		checkLocked(moreCoins, force);
	}

	public void buyForDiamonds()
	{
		if (!GameEngine.instance.isSpawning())
		{
			return;
		}
		Debug.Log("Buying for diamonds");
		handleBuingForDiamonds();
	}

	/// <summary>
	/// While the covered face is shown, diamonds uncover the card and start the flip; otherwise
	/// they buy amountForDiamonds fish.
	/// </summary>
	protected virtual void handleBuingForDiamonds()
	{
		if(flipping)
		{
			return;
		}
		if(coveredInfo.activeInHierarchy)
		{
			if(GameEngine.instance.uncoverCardForDiamonds(fish, fish.diamondsPrice))
			{
				showAvailable();
			}
		}
		else
		{
			if(GameEngine.instance.tryBuyingForDiamonds(fish, fish.diamondsPrice, fish.amountForDiamonds))
			{
				showPlayAnim();
			}
		}
	}

	/// <summary>
	/// Waits t seconds, then runs a forced updateState.
	/// </summary>
	IEnumerator scheduledUpdateState(float t)
	{
		yield return new WaitForSeconds(t);
		updateState(true, true);
	}

	/// <summary>
	/// Sums one unit price per successive count, e.g. count 4, multiplier 3, basePrice 10 and
	/// modifier 2 give 18+20+22 = 60; a multiplier of zero or less gives 0.
	/// </summary>
	protected ulong getFlockPrice(int count, int multiplier)
	{
		ulong wantedPrice = 0;
		for(int i =0; i < multiplier;++i)
		{
			wantedPrice += calculatePrice(count + i);
		}
		return wantedPrice;
	}

	/// <summary>
	/// Linear price in ulong: each owned fish adds priceModifier to basePrice.
	/// </summary>
	protected ulong calculatePrice(int count)
	{
		return fish.basePrice + (ulong)count * fish.priceModifier;
	}

	public GameObject attackCounter;

	public Text attackValue;
}
