/*
 * While enabled, tweens between the Awake scale and maxScale, each tween starting the next on
 * completion. Disabling kills the tween and restores the original scale, so re-enabling starts
 * small.
 */
using UnityEngine;
using DG.Tweening;

public class PulsingButton : MonoBehaviour {

    protected Vector3 initialSc;

    public Vector3 maxScale = new Vector3(1.2f, 1.2f, 1f);

    public float pulseTime = 0.7f;

    protected bool small = true;

    // Use this for initialization
    void Awake () {
        initialSc = transform.localScale;
	}

    private void OnEnable()
    {
        handleSwitchScale();
    }

    private void OnDisable()
    {
        transform.DOKill();
        transform.localScale = initialSc;
        small = true;
    }

    private void handleSwitchScale()
    {
        transform.DOScale(small ? maxScale : initialSc, pulseTime).OnComplete(handleSwitchScale);
        small = !small;
    }
}
