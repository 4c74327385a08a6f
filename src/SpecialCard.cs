/*
 * Shows a special fish card. init fills the labels, spawns the fish model, enables the descriptor
 * for the fish's booster and refreshes the card. updateState switches between available and
 * unavailable visuals from the player's unlock state. It also shows the diamonds button with its
 * price when the engine offers diamonds. Pressing a locked card whose preferred hero is owned
 * briefly shows a requirement panel, which Update hides after showTimeout. Presses on the card go
 * to diamond buying only while the engine is spawning. showInfo and checkLocked do nothing here.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class SpecialCard : FishCard
{

    public GameObject[] specialDescriptors;

    [SerializeField]
    public Text timeLabel;

   
	// Use this for initialization
	public override void init (CardData data) {
        cardData = data;

        transform.localScale = Vector3.one;

        // The cast throws if the data is not FishData, so this card accepts only fish data.
        fish = (FishData) data;

        timeLabel.text = "" + fish.heroTime +" MIN";

        income.text = "+" + GameEngine.instance.formatPrice(fish.hitIncome);
        // The x offset depends on the label's length, plus sign included: two characters move it
        // to -27, three to -13, and anything longer to 0.
        if (income.text.Length == 2)
        {
            hitIncome.anchoredPosition = new Vector2(-27, hitIncome.anchoredPosition.y);
        } else if (income.text.Length == 3)
        {
            hitIncome.anchoredPosition = new Vector2(-13, hitIncome.anchoredPosition.y);
        } else
        {
            hitIncome.anchoredPosition = new Vector2(0, hitIncome.anchoredPosition.y);
        }

        if (fish.localizedName != null)
        {
            fishName.text = fish.localizedName.Value;
            // Removing the handler before adding it keeps a single subscription when init runs
            // more than once on this card.
            GameToolkit.Localization.Localization.Instance.LocaleChanged -= onLocaleChanged;
            GameToolkit.Localization.Localization.Instance.LocaleChanged += onLocaleChanged;
        }
        else
        {
            fishName.text = fish.fishName;
        }

        spawnFish(fish.fishModel, singleFishPos, modelScale);

        activateSpecialDescriptor();
        updateState(true, true);

        if (fish.attackStrength > 0)
        {
            attackValue.text = fish.attackStrength.ToString();
        }
        else
        {
            attackCounter.SetActive(false);
        }
	}

    protected void activateSpecialDescriptor()
    {
        // Descriptors are indexed by the booster's data id. Without a booster the id stays -1, so
        // every descriptor hides; an id past the array end also shows none.
        int id = -1;
        if (fish.booster != null)
        {
            id = fish.booster.dataId;
        }
        for (int i = 0; i < specialDescriptors.Length; ++i)
        {
            specialDescriptors[i].SetActive(i == id);
        }
    }

    public override void showInfo()
    {
    }

    public void onLockedPressed()
    {
        if (flipping)
        {
            return;
        }
        if (!GameEngine.instance.playerVals.isFishAvailable(fish.dataId))
        {
            // The panel and the preferred hero's model appear only when that hero is owned. The
            // model is spawned once per card, guarded by infoUncoveredInited.
            if (fish.prefHero != null && GameEngine.instance.playerVals.isFishAvailable(fish.prefHero.dataId))
            {
                lastClickTIme = Time.time;
                moreNeededUncovered.SetActive(true);
                if (!infoUncoveredInited)
                {
                    spawnFish(fish.prefHero.fishModel, infoUncoveredSmallPos, modelInfoScale);
                    infoUncoveredInited = true;
                }
            }
            // Resetting lastshowTime restarts the timeout Update uses, so the panel stays up
            // showTimeout seconds after the last press.
            lastshowTime = Time.time;
        }
    }

    public override void onPressed()
    {
        // Presses are ignored unless the engine reports spawning.
        if (!GameEngine.instance.isSpawning())
        {
            return;
        }

        handleBuingForDiamonds();
    }

	// Update is called once per frame
	void Update () {
		// Each time showTimeout elapses, the timer restarts and an open panel is closed.
		if (Time.time - lastshowTime > showTimeout)
        {
            lastshowTime = Time.time;
            if (moreNeededUncovered.activeInHierarchy)
            {
                moreNeededUncovered.SetActive(false);
            }
        }
	}

    public override void checkLocked(bool moreCoins, bool force)
    {
    }

    public override void updateState(bool moreCoins, bool force)
    {
        int count = GameEngine.instance.getFishCount(fish.dataId);
        bool isAvail = GameEngine.instance.playerVals.isFishAvailable(fish.dataId);
        // The count shows whether or not the fish is unlocked.
        counter.text = "" + count;

        if (isAvail)
        {
            if (!availableCard.gameObject.activeInHierarchy)
            {
                availableCard.gameObject.SetActive(true);
            }
            if (notAvailableCard.gameObject.activeInHierarchy)
            {
                notAvailableCard.gameObject.SetActive(false);
            }

            if (!uncoveredInfo.activeInHierarchy)
            {
                uncoveredInfo.SetActive(true);
            }
            if (coveredInfo.activeInHierarchy)
            {
                coveredInfo.SetActive(false);
            }
        }
        else
        {
            if (availableCard.gameObject.activeInHierarchy)
            {
                availableCard.gameObject.SetActive(false);
            }
            if (!notAvailableCard.gameObject.activeInHierarchy)
            {
                notAvailableCard.gameObject.SetActive(true);
            }
            if (uncoveredInfo.activeInHierarchy)
            {
                uncoveredInfo.SetActive(false);
            }
            if (!coveredInfo.activeInHierarchy)
            {
                coveredInfo.SetActive(true);
            }
        }


        if (GameEngine.instance.hasDiamondsOptions())
        {
            if (!diamondsButton.activeInHierarchy)
            {
                diamondsButton.SetActive(true);
            }

            // Both price labels show the same diamonds price.
            diamondsPrice.text = fish.diamondsPrice.ToString();
            uncoverPrice.text = fish.diamondsPrice.ToString();
        }
        else
        {
            if (diamondsButton.activeInHierarchy)
            {
                diamondsButton.SetActive(false);
            }
        }
    }
}
