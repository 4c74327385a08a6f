/*
 * Runs the look of one board cell, which has a normal model and a destroyed model. init adds a
 * random offset and a random flip to both models. It also gives the Spine animation to only part
 * of the cells, counted by a static counter that all cells share. show and hide use DOTween to pop
 * the normal model in and out. setDestroyed swaps in the destroyed model. Call init before show,
 * and show before hide, because hide reuses the rest height that show records.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using Spine.Unity;

public class CellModel : MonoBehaviour {

    /// <summary>
    /// Static, so the cap covers every cell in the scene together.
    /// </summary>
    public static int maxAnims = 30;    // Max animations at the game

    /// <summary>
    /// How far short of toGoTransform the point from getApproachPosition stops.
    /// </summary>
    public float approachMargin = 0.5f;

    /// <summary>
    /// This is the full width of the random offset range, centred on zero, so 0.3 gives an offset
    /// between -0.15 and +0.15.
    /// </summary>
    public float allowedVertMove = 0.3f;
    public float allowedHorMove = 0.3f;
    public bool allowFlip = true;
    public Transform toGoTransform;

    // Models
    public GameObject normalModel;
    public GameObject destroyedModel;

    /// <summary>
    /// playHit shakes the model by 5 degrees around Z.
    /// </summary>
    protected Vector3 rotVector = new Vector3(0f, 0f, 5f);

    // Show and Hide params
    protected float showHeight = 0.3f;
    protected float showSpeed = 0.2f;

    protected Vector3 defPosition;
    protected Vector3 destModPos;

    protected SkeletonAnimation anim;
    /// <summary>
    /// Static count of cells that hold an animation slot. init adds to it and releaseAnimSlot takes
    /// from it.
    /// </summary>
    public static int currentAnims;
    public float animProbability = 0.8f;    // Probability of a sprite to be animated
    protected bool animWorking;

    protected float lastHitTime;

    public void init() {
        normalModel.SetActive(true);
        destroyedModel.SetActive(false);

        // With allowedHorMove 0.3 and a random value of 0.9, x moves by 0.27 - 0.15 = 0.12. The
        // same offset goes on both models, so the destroyed model sits where the normal one was.
        Vector3 vecVal = new Vector3(allowedHorMove * Random.value - allowedHorMove / 2, allowedVertMove * Random.value - allowedVertMove / 2, 0);
        normalModel.transform.localPosition = normalModel.transform.localPosition + vecVal;
        destroyedModel.transform.localPosition = destroyedModel.transform.localPosition + vecVal;

        // Recorded after the offset, so it keeps the offset position.
        defPosition = normalModel.transform.localPosition;

        if (allowFlip) {
            if (Random.value < 0.5f) {
                normalModel.transform.localScale = new Vector3(-normalModel.transform.localScale.x, normalModel.transform.localScale.y, normalModel.transform.localScale.z);
            }

            if (Random.value < 0.5f) {
                destroyedModel.transform.localScale = new Vector3(-destroyedModel.transform.localScale.x, destroyedModel.transform.localScale.y, destroyedModel.transform.localScale.z);
            }
        }

        anim = normalModel.GetComponent<SkeletonAnimation>();

        if (anim != null) {
            // A cell is animated only while slots are free, and then only with a chance of
            // animProbability. A cell that is not animated has track 0 cleared.
            if (currentAnims < maxAnims && Random.value < animProbability) {
                animWorking = true;
                currentAnims++;

                Spine.TrackEntry ent = anim.AnimationState.GetCurrent(0);
                // A random start point within the clip keeps animated cells out of step with each
                // other.
                ent.TrackTime = Random.value * ent.AnimationEnd;
            }
            else {
                anim.AnimationState.ClearTrack(0);
            }
        }
    }

    /// <summary>
    /// Stores the real scale, including a flipped negative x, then flattens the model. After the
    /// timeout the scale tween brings back that stored scale, flip and all.
    /// </summary>
    public void show(float timeout) {
        Vector3 dscale = normalModel.transform.localScale;

        // This world position is the rest height for both the bounce in scheduledShow and the sink
        // in hide.
        destModPos = normalModel.transform.position;
        normalModel.transform.localScale = new Vector3(1, 0, 1);

        StartCoroutine(scheduledShow(timeout, dscale));
    }

    IEnumerator scheduledShow(float timeout, Vector3 dscale) {
        yield return new WaitForSeconds(timeout);

        // Scale ends at 70% of showSpeed. With showSpeed 0.2 the model rises 0.3 over 0.2 s and
        // then falls back over the next 0.2 s.
        normalModel.transform.DOScale(dscale, showSpeed * 0.7f).SetEase(Ease.Linear);
        normalModel.transform.DOMoveY(destModPos.y + showHeight, showSpeed).SetEase(Ease.Linear);
        normalModel.transform.DOMoveY(destModPos.y, showSpeed).SetEase(Ease.Linear).SetDelay(showSpeed);

        SpriteRenderer spr = normalModel.GetComponent<SpriteRenderer>();

        if (spr != null) {
            spr.color = new Color(1, 1, 1, 0);
            spr.DOFade(1, showSpeed);
        }
    }

    public void hide() {
        // Rises by showHeight, then falls to 0.4 below rest while flattening over a second
        // showSpeed window. The fade starts at showSpeed/2 and lasts 2*showSpeed, so it ends at
        // 0.5 s with the defaults.
        normalModel.transform.DOMoveY(destModPos.y + showHeight, showSpeed).SetEase(Ease.Linear);
        normalModel.transform.DOMoveY(destModPos.y - 0.4f, showSpeed).SetEase(Ease.Linear).SetDelay(showSpeed);
        normalModel.transform.DOScaleY(0, showSpeed).SetDelay(showSpeed).SetEase(Ease.Linear);

        SpriteRenderer spr = normalModel.GetComponent<SpriteRenderer>();
        if (spr != null) {
            spr.DOFade(0, showSpeed * 2).SetDelay(showSpeed / 2);
        }

        // Only cells that took an animation slot give one back.
        if (anim != null && animWorking) {
            releaseAnimSlot();
            anim.AnimationState.ClearTrack(0);
        }
    }

    // A model destroyed without hide, under a new base or with its cell, gives its slot back too.
    void OnDestroy() {
        if (animWorking) {
            releaseAnimSlot();
        }
    }

    // The clamp keeps the shared counter from going negative.
    protected void releaseAnimSlot() {
        animWorking = false;
        currentAnims--;

        if (currentAnims < 0) {
            currentAnims = 0;
        }
    }

    public virtual void playHit() {
        float limit_time = 0.7f;
        // Hits that come within 0.7 s of the last accepted hit are ignored. Rotation is reset
        // first so that punches overlapping each other do not add up.
        if (Time.time - lastHitTime > limit_time) {
            lastHitTime = Time.time;
            normalModel.transform.rotation = Quaternion.identity;

            // Punch lasts 0.1 s, with vibrato 6 and elasticity 1.
            normalModel.transform.DOPunchRotation(rotVector, 0.1f, 6, 1);
        }
    }

    IEnumerator scheduledNormal(float time) {
        yield return new WaitForSeconds(time);
        normalModel.transform.localPosition = defPosition;
    }

    /// <summary>
    /// The non-immediate path animates the normal model away while the destroyed model tweens to
    /// full Y scale. The immediate path sets Y to 1 at once and turns the normal model off.
    /// </summary>
    public void setDestroyed(bool immediate) {
        destroyedModel.SetActive(true);
        if (!immediate) {
            hide();
            destroyedModel.transform.DOScaleY(1, 0.1f);
        }
        else {
            destroyedModel.transform.localScale = new Vector3(destroyedModel.transform.localScale.x, 1, destroyedModel.transform.localScale.z);
            normalModel.SetActive(false);
        }
    }

    protected void onScaledNormal() {
        normalModel.SetActive(false);
    }

    /// <summary>
    /// Returns the point on the line from srcPos to the target that stops approachMargin short of
    /// the target. For example, target (0,0,0) and src (2,0,0) give direction (-1,0,0), which gives
    /// (0.5,0,0).
    /// </summary>
    public Vector3 getApproachPosition(Vector3 srcPos) {
        Vector3 srcVector = toGoTransform.position - srcPos;
        srcVector.Normalize();

        Vector3 ret = toGoTransform.position - srcVector * approachMargin;
        return ret;
    }
}
