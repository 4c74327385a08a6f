/*
 * One field of the spin wheel. init stores its type, amount and fish data, writes the formatted
 * amount and shows the icon for the type, spawning a fish model for hero fields. setPosition puts
 * the field at the initial anchor and rotates it about the wheel center. copy clones the field at
 * the same place under the same parent.
 */
using UnityEngine;
using UnityEngine.UI;

public class WheelField : MonoBehaviour {

    public Text multiplier;

    public Image coinImage;
    public Image diamondImage;

    public RectTransform heroPos;

    public FishData fish;

    public System.Numerics.BigInteger amount;

    public FieldType currentType;

    protected RectTransform currentIcon;

    protected Vector3 modelScale = new Vector3(1.2f, 1.2f, 1.2f);

    public void init(FieldType type, System.Numerics.BigInteger val, FishData dat)
    {
        fish = dat;
        currentType = type;
        amount = val;

        multiplier.text = GameEngine.instance.formatMoney(val, true);

        if (type == FieldType.HERO)
        {
            // Hero amounts read as a count with an x suffix and both currency icons hide. dat must
            // be non-null here, because its model is spawned.
            multiplier.text += "x";
            coinImage.gameObject.SetActive(false);
            diamondImage.gameObject.SetActive(false);
            spawnFish(dat.fishModel, heroPos, modelScale);
        }
        else if (type == FieldType.COINS)
        {
            diamondImage.gameObject.SetActive(false);
        }
        else
        {
            // Any type other than hero or coins shows as diamonds.
            coinImage.gameObject.SetActive(false);
        }
    }

    public RectTransform copy()
    {
        // The clone gets the same world position, rotation, parent, local scale and anchored
        // position, so it lies exactly over the original.
        GameObject go = Instantiate(gameObject, transform.position, transform.rotation);
        go.transform.SetParent(transform.parent);
        go.transform.localScale = transform.localScale;
        RectTransform rtr = go.GetComponent<RectTransform>();
        rtr.anchoredPosition = GetComponent<RectTransform>().anchoredPosition;
        return rtr;
    }

    protected void spawnFish(GameObject mod, RectTransform pos, Vector3 scale)
    {
        GameObject go = Instantiate(mod);
        go.transform.position = transform.position;
        // The model starts at this field's position, then is placed beside pos, taking pos's
        // sibling index and anchored position.
        go.transform.SetParent(pos.parent);
        go.transform.localRotation = Quaternion.Euler(0, 0, 0);
        RectTransform rtr = go.GetComponent<RectTransform>();
        go.transform.SetSiblingIndex(pos.GetSiblingIndex());
        rtr.anchoredPosition = pos.anchoredPosition;
        go.transform.localScale = scale;
    }

    public void setPosition(float angle, RectTransform inpos, RectTransform cent)
    {
        transform.localScale = Vector3.one;
        RectTransform rtr = GetComponent<RectTransform>();
        rtr.anchoredPosition = inpos.anchoredPosition;
        // Rotating about the center turns both the field's position and its orientation by the
        // angle. The scale is reset to one first.
        rtr.RotateAround(cent.position, Vector3.forward, angle);
    }
}
