/*
 * Builds and manages a horizontal row of cards inside a scrolled container. Card spacing is the
 * offset between the firstPos and secondPos markers, and the container width is that spacing times
 * the card count. Each card's prefab is chosen from its data type. After creation, cards are
 * looked up by their data reference to refresh state, reveal cards or scroll to them with a 0.3 s
 * tween.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class CardsScroller : MonoBehaviour
{
    public GameObject cardPrefab;
    public GameObject specialCardPrefab;
    public GameObject aquariumCardPrefab;
    protected List<Card> cards;
    public RectTransform scrolledCont;
    public RectTransform firstPos;
    public RectTransform secondPos;

    private ScrollRect scrollRect;

    protected Vector3 spawnDelta = new Vector3(1000,0,0);
    
    /// <summary>
    /// Destroys any cards from a previous call before rebuilding the list, so it can be called
    /// again with new data.
    /// </summary>
    public void init(List<CardData> datas)
    {
        scrollRect = GetComponent<ScrollRect>();
        if (cards != null)
        {
            for (int i = 0; i < cards.Count; i++)
            {
                Destroy(cards[i].gameObject);
            }
        }

        cards = new List<Card>();
        // For example, markers at x 100 and x 350 give a spacing of 250, so cards sit at x 100,
        // 350, 600 and so on.
        Vector2 delta = secondPos.anchoredPosition - firstPos.anchoredPosition;
        Vector2 nextPos = firstPos.anchoredPosition;

        for (int i = 0; i < datas.Count; i++)
        {
            addCard(datas[i], nextPos);
            nextPos += delta;
        }

        
        // Resets the horizontal scroll to the start and keeps the vertical position.
        scrolledCont.anchoredPosition = new Vector2(0, scrolledCont.anchoredPosition.y);
        updateWidth();
    }

    /// <summary>
    /// Passing true disables the ScrollRect and false enables it. The flag is written only when it
    /// differs.
    /// </summary>
    public void lockScrolling(bool fl) {
        if(scrollRect.enabled == fl) {
            scrollRect.enabled = !fl;    
        }
    }

    private void updateWidth()
    {
        Vector2 delta = secondPos.anchoredPosition - firstPos.anchoredPosition;
        // For example, a spacing of 250 with 6 cards gives a width of 1500.
        float wdiff = delta.x * cards.Count;
        Debug.Log("Setting width: " + wdiff);
        scrolledCont.sizeDelta = new Vector2(wdiff, scrolledCont.sizeDelta.y);
    }

    /// <summary>
    /// Sizes the container for val more cards than currently exist, without adding any.
    /// </summary>
    public void increaseWidth(int val)
    {
        Vector2 delta = secondPos.anchoredPosition - firstPos.anchoredPosition;
        float wdiff = delta.x * (cards.Count+val);
        Debug.Log("Setting width: " + wdiff);
        scrolledCont.sizeDelta = new Vector2(wdiff, scrolledCont.sizeDelta.y);
    }

    public void addCardFor(CardData data)
    {
        Vector2 delta = secondPos.anchoredPosition - firstPos.anchoredPosition;
        // The new card's slot comes right after the last existing card.
        Vector3 nextPos = firstPos.anchoredPosition + delta * cards.Count;
        // The card starts 1000 units to the right and slides into its slot over 0.3 s.
        Vector3 spawnPos = nextPos+spawnDelta;
        RectTransform nrt = addCard(data, spawnPos);
        nrt.DOAnchorPos(nextPos, 0.3f);
        updateWidth();
        cards[cards.Count - 1].showInfo();
    }

    public void showCardFor(CardData data)
    {
        if (cards == null)
        {
            return;
        }
        Card res = getCardByData(data);
        res.showAvailable();
    }

    /// <summary>
    /// Compares data by reference and returns null when no card holds it.
    /// </summary>
    public Card getCardByData(CardData cd)
    {
        for (int i = 0; i < cards.Count; i++)
        {
            if (cards[i].getData() == cd)
            {
                return cards[i];
            }
        }
        return null;
    }

    public void scrollToCard(CardData cd)
    {
        if (cards == null)
        {
            return;
        }
        Card res = getCardByData(cd);
        scrollTo(res);
    }

    public Card getNextCard(CardData cd)
    {
        Card cDataCard = getCardByData(cd);

        // A missing card gives an index of -1, so both a missing card and the last card return
        // null.
        int ind = cards.IndexOf(cDataCard);
        if (ind >= 0 && ind + 1 < cards.Count)
        {
            return cards[ind + 1];
        }
        return null;
    }

    public void scrollToLast()
    {
        scrollTo(cards[cards.Count - 1]);
    }

    /// <summary>
    /// Scrolls so the card ends up at the right edge of the fully visible area. diff is how many
    /// slots past that area the card lies. For example, index 5 with 3 fully visible cards gives
    /// diff 3, so the container moves left by 3 × spacing plus itemWidth. itemWidth is twice
    /// firstPos plus one unit. Cards already inside the visible area (diff below 0) cause no
    /// scroll, and a negative x offset is clamped to zero.
    /// </summary>
    protected void scrollTo(Card card)
    {
        Vector2 delta = secondPos.anchoredPosition - firstPos.anchoredPosition;
        Vector2 itemWidth = firstPos.anchoredPosition*2 + Vector2.right;

        int index = cards.IndexOf(card);
        int visIndex = GameEngine.instance.guiController.getCardsFullVisible();
        float diff = index - visIndex + 1;

        Debug.Log("Diff and delta: " + diff + " " + delta);

        if (diff >= 0)
        {
            Vector2 moveDel = diff * delta + itemWidth;

            if(moveDel.x < 0) {
                moveDel = Vector2.zero;
            }

            Vector2 newCont = -moveDel;
            newCont = new Vector2(newCont.x, scrolledCont.anchoredPosition.y);

            Debug.Log("Del is " + moveDel);
            scrolledCont.DOAnchorPos(newCont, 0.3f);
        }
    }

    public List<Card> getCards()
    {
        return cards;
    }

    public void updateCards(bool moreCoins, bool force)
    {
        if (cards == null)
        {
            return;
        }
        for (int i = 0; i < cards.Count; i++)
        {
            cards[i].updateState(moreCoins, force);
        }
    }

    public void checkLockedCards(bool moreCoins, bool force)
    {
        if (cards == null)
        {
            return;
        }
        for (int i = 0; i < cards.Count; i++)
        {
            cards[i].checkLocked(moreCoins, force);
        }
    }

    /// <summary>
    /// Special-hero fish get the special prefab and aquariums get the aquarium prefab. Everything
    /// else, including ordinary fish, uses cardPrefab.
    /// </summary>
    protected virtual GameObject getCardPrefabForData(CardData data)
    {
        if (data is FishData)
        {
            FishData fd = (FishData)data;
            if (fd.isSpecialHero)
            {
                return specialCardPrefab;
            }
        }else if(data is AquariumData)
        {
            return aquariumCardPrefab;
        }
        return cardPrefab;
    }

    protected RectTransform addCard(CardData data, Vector2 anchPos)
    {
        GameObject cardPref = getCardPrefabForData(data);
        Debug.Log("Data is " + data.gameObject.name);
        GameObject cardObj = Instantiate(cardPref);
        cardObj.transform.SetParent(scrolledCont.transform);
        cardObj.transform.localPosition = Vector3.zero;

        RectTransform crt = cardObj.GetComponent<RectTransform>();
        crt.anchoredPosition = anchPos;

        Card card = cardObj.GetComponent<Card>();
        // init runs before the card joins the list, so a card is never in the list without its
        // data.
        card.init(data);
        cards.Add(card);
        return crt;

    }

}
