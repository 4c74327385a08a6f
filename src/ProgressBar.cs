/*
 * Displays a 0-to-1 value either as an image fill or as the x scale of a transform, and animates
 * the fill toward new targets. When the target is lower than the current value, or is zero, the
 * fill can run to full, punch the bar's scale, then restart from empty toward the target.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class ProgressBar : MonoBehaviour {

    public Transform progress;

    public bool filled = false;

    public Image progressImg;

    protected float currentVal = 0f;

    protected float destVal = 0f;

    protected float animTime = 0f;

	public void setValue(float val)
    {
        currentVal = val;

        if (filled)
        {
            progressImg.fillAmount = val;
        }
        else
        {
            progress.localScale = new Vector3(val, 1f, 1f);
        }
    }

    public float getCurrentVal()
    {
        return currentVal;
    }

    public void animateTo(float value, bool fillOnLower = true, float time = 0.7f)
    {
        animTime = time;

        // A wrap still punching ends first; the last target's fill tweens are dropped.
        transform.DOKill(true);
        progressImg.DOKill();
        destVal = value;

        // Going down or to zero is treated as a wrap. For example, 0.8 to 0.3 fills to 1, punches,
        // then fills 0 to 0.3. With fillOnLower false, the fill simply tweens down.
        if (currentVal > value || value == 0f)
        {
            if (fillOnLower)
            {
                progressImg.DOFillAmount(1f, animTime).OnComplete(onFilledFull);
            }
            else
            {
                progressImg.DOFillAmount(destVal, animTime);
            }
        }
        else
        {
            progressImg.DOFillAmount(destVal, animTime);
        }
        // currentVal takes the target at once, before the tween ends, so the next call compares
        // against this target rather than the shown fill.
        currentVal = destVal;
    }

    protected void onFilledFull()
    {
        transform.DOPunchScale(new Vector3(0.1f, 0.1f, 0.1f), 1f, 4, 1).OnComplete(onPunched);
    }

    private void onPunched()
    {
        progressImg.fillAmount = 0f;
        progressImg.DOFillAmount(destVal, animTime);
    }
}
