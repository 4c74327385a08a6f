/*
 * Shows a newly unlocked fish: init replaces the two smaller fish models and the large one,
 * spawning copies at placeholder rects, and sets the name label.
 */
using UnityEngine;
using UnityEngine.UI;
using PRIVINO;
using DG.Tweening;

public class NewFishInfo : UICanvas
{
    public RectTransform      sm1;
    public RectTransform      sm2;
    public RectTransform      big;
    protected GameObject    sfish1;
    protected GameObject    sfish2;
    protected GameObject    large;
    public FishData          fdata = null;
    public Text             fishName;
    protected Vector3       modelScale = new Vector3(1.6f, 1.6f, 1f);
    protected Vector3       smallFishScale = new Vector3(0.8f, 0.8f, 1f);

    public void init(FishData data)
    {
        fdata = data;
        // Only sfish1 is checked because all three models are always created together.
        if (sfish1 != null)
        {
            Destroy(sfish1);
            Destroy(sfish2);
            Destroy(large);
        }
        sfish1 = spawnFish(data.fishOne.fishModel, sm1, smallFishScale);
        sfish2 = spawnFish(data.fishTwo.fishModel, sm2, smallFishScale);
        large = spawnFish(data.fishModel, big, modelScale);
        fishName.text = data.getOrderName() + " " + data.fishName;
    }

    /// <summary>
    /// The copy takes the placeholder's parent, sibling index and anchored position, so it draws at
    /// the placeholder's depth. Taking that index pushes the placeholder one step later.
    /// </summary>
    protected GameObject spawnFish(GameObject mod, RectTransform pos, Vector3 scale)
    {
        GameObject newFish = Instantiate(mod);
        newFish.transform.SetParent(pos.parent);
        RectTransform rt_n = newFish.GetComponent<RectTransform>();
        newFish.transform.SetSiblingIndex(pos.GetSiblingIndex());
        rt_n.anchoredPosition = pos.anchoredPosition;
        newFish.transform.localScale = scale;
        return newFish;
    }
}
