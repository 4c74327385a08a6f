/*
 * Adds shiftDelta to the anchored position on each applyIPhoneX call, so repeated calls stack.
 */
using UnityEngine;

public class ShiftedElement : MonoBehaviour {

    public Vector2 shiftDelta;

    public void applyIPhoneX()
    {
        RectTransform rtr = GetComponent<RectTransform>();
        rtr.anchoredPosition = rtr.anchoredPosition + shiftDelta;
    }
}
