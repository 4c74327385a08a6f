/*
 * Floating "+amount" label. It rises 150 units over 2.1 s, fades text and image over 1 s after a
 * 1.1 s delay, and destroys itself when the rise ends.
 */
using DG.Tweening;
using PRIVINO;
using UnityEngine;
using UnityEngine.UI;

public class IncomeBonus : MonoBehaviour
{
    public Text     income;
    public Image    im;
    protected float moveDel = 150f;
    protected float fadeTime = 1f;
    protected float fadeDelay = 1.1f;

    public void show(ulong val)
    {
        income.text = "+" + GameEngine.instance.formatMoney(val, true);
        RectTransform rt = GetComponent<RectTransform>();
        income.DOFade(0, fadeTime).SetDelay(fadeDelay);
        im.DOFade(0, fadeTime).SetDelay(fadeDelay);
        rt.DOAnchorPosY(rt.anchoredPosition.y + moveDel, fadeTime + fadeDelay);
        Destroy(gameObject, fadeTime + fadeDelay);
    }

}
