/*
 * Base class for the scroller's cards. init keeps the data and resets the scale. The remaining
 * hooks do nothing here and are overridden by card types such as AquariumCard and BoosterCard.
 */
using UnityEngine;

public class Card : MonoBehaviour
{
    protected CardData cardData;
    public virtual void init(CardData data)
    {
        cardData = data;
        // Resets the scale after the card is parented under the scroll container.
        transform.localScale = Vector3.one;
    }

    public CardData getData()
    {
        return cardData;
    }

    public virtual void onPressed()
    {
        
    }

    public virtual void checkLocked(bool moreCoins, bool force)
    {

    }

    public virtual void updateState(bool moreCoins, bool force)
    {

    }

    public virtual void showAvailable()
    {

    }

    public virtual void showInfo()
    {

    }

}
