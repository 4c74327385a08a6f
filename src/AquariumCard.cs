/*
 * Drives one aquarium card in the shop scroller. init stores the AquariumData, fills the diamond
 * price and forces a lock check. It also spawns the previous fish's model as a preview while the
 * card is locked. checkLocked sets the locked, bought or buyable visuals. onPressed then buys with
 * coins or diamonds, or selects the aquarium, depending on those flags. Every press is ignored
 * unless GameEngine.instance.isSpawning() returns true.
 */
using UnityEngine;
using UnityEngine.UI;
using Spine.Unity;


public class AquariumCard : Card
{
    public GameObject owned;
    public Text aquariumPrice;
    public Text ownedLabel;
    public GameObject price;
    public GameObject fishRequired;
    public GameObject lockObj;
    protected AquariumData aqData;
    protected bool bought;
    public RectTransform fishPos;
    protected bool locked = true;
    protected Vector3 modelScale = new Vector3(0.6f,0.6f,1.0f);
    /// <summary>
    /// Makes the first checkLocked call apply the visuals even when the lock state has not changed.
    /// </summary>
    protected bool firstTime = true;

    public AnimationDefine[] anims;
    public SkeletonGraphic anim;
    public Text diamondsPrice;
    public GameObject diamondsButton;

    public override void init(CardData data)
    {
        base.init(data);

        aqData = (AquariumData)data;
        diamondsPrice.text = aqData.diamondsPrice.ToString();
        // Forced, so the lock state and visuals are worked out right away instead of waiting for a
        // coin change.
        checkLocked(true,true);

        if (locked && aqData.prevFish != null)
        {
            // The preview is placed in the slot marked by fishPos and scaled to 0.6 on x and y.
            spawnFish(aqData.prevFish.fishModel, fishPos, modelScale);
        }
        
    }

    /// <summary>
    /// Puts the new object under fishPos's parent at fishPos's sibling index and anchored position,
    /// so it takes the marker's place in draw order and layout.
    /// </summary>
    protected void spawnFish(GameObject mod, RectTransform pos, Vector3 scale)
    {
        GameObject fishObj = Instantiate(mod);
        fishObj.transform.SetParent(pos.parent);
        RectTransform fishRt = fishObj.GetComponent<RectTransform>();
        fishObj.transform.SetSiblingIndex(pos.GetSiblingIndex());
        fishRt.anchoredPosition = pos.anchoredPosition;
        fishObj.transform.localScale = scale;
    }

    public void onDiamondsPressed()
    {
        if(!GameEngine.instance.isSpawning()) {
            return;
        }
        GameEngine.instance.tryBuingAquariumForDiamonds(aqData);
    }

    public override void onPressed()
    {
        if(!GameEngine.instance.isSpawning()) {
            return;
        }
        base.onPressed();
        Debug.Log("Pressing aquarium!");

        if (!locked)
        {
            if (!bought)
            {
                Debug.Log("Trykng byung aq: "+ aqData.dataId);
                // With too few coins the press falls through to the diamond purchase path.
                if (GameEngine.instance.playerVals.getTotalCoins() >= aqData.aquariumPrice) {
                    GameEngine.instance.buyAqaurium(aqData);
                }else{
                    onDiamondsPressed();
                }
                
            }
            else
            {
                Debug.Log("Selecting aquarium!");
                GameEngine.instance.selectAquarium(aqData);
            }
        }else{
            // A locked card can still be bought with diamonds, but only when diamond options are
            // on.
            if(GameEngine.instance.hasDiamondsOptions()) {
                onDiamondsPressed();
            }
        }

    }

    public override void updateState(bool moreCoins, bool force)
    {
        base.updateState(moreCoins, force);
        checkLocked(moreCoins, force);
    }

    protected void setBackground(int id, bool locked)
    {

    }

    public override void checkLocked(bool moreCoins, bool force)
    {
        base.checkLocked(moreCoins, force);

        // Skips the work unless a locked card may have become available after a coin gain, or the
        // caller forces it. Once unlocked, only a forced call re-evaluates.
        if ((locked && moreCoins) || force)
        {
            // Locked means the first fish in aqData.fishes is not yet available to the player.
            bool newLock = !GameEngine.instance.playerVals.isFishAvailable(aqData.fishes[0].dataId);
            if (newLock != locked || firstTime || force)
            {
                locked = newLock;
                firstTime = false;
                setBackground(aqData.dataId, locked);
                fishRequired.SetActive(locked);
                // Shown only while diamond options are on.
                if(!GameEngine.instance.hasDiamondsOptions() && diamondsButton.activeInHierarchy) {
                    diamondsButton.SetActive(false);
                }else if(GameEngine.instance.hasDiamondsOptions() && !diamondsButton.activeInHierarchy) {
                    diamondsButton.SetActive(true);
                }
                if (!locked)
                {
                    // Ownership is read only for unlocked cards. A locked card shows neither price
                    // nor owned panel.
                    bought = GameEngine.instance.playerVals.hasBoughtAquarium(aqData.dataId);
                    price.SetActive(!bought);
                    owned.SetActive(bought);

                    // An owned card offers PLAY, hides the diamond button and clears the animation
                    // on track 0.
                    if (bought)
                    {
                        ownedLabel.text = "PLAY";
                        diamondsButton.SetActive(false);
                        anim.AnimationState.ClearTrack(0);
                    }
                    else
                    {
                        Debug.Log("PLAYING ANIM "+Time.time);
                        ownedLabel.text = "TO UNLOCK";
                        aquariumPrice.text = GameEngine.instance.formatPrice(aqData.aquariumPrice);
                        // An unlocked but unbought card plays the first animation definition to
                        // draw attention.
                        anims[0].applyTo(anim);
                    }
                }
                else
                {
                    price.SetActive(false);
                    owned.SetActive(false);
                }
            }
        }
    }

}
