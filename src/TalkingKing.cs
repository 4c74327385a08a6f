/*
 * Shows a talking king beside a hint bubble, then hides after a delay. showHint makes this canvas
 * visible and shows only the hints of the tutorial type. It then shifts the bubble by the hint's
 * offset, plays idle, and switches to the talk animation after half a second. A hint time other
 * than -1 schedules a two-stage hide: idle at the end of that time, then a hide half a second
 * later if the canvas is still visible. hide stops the pending hide, hides the canvas and the
 * focus screen, and hides the current hint.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TalkingKing : PRIVINO.UICanvas {

    public Spine.Unity.SkeletonGraphic kingAnim;

    public PRIVINO.UIMasterCanvas mcanvas;

    public List<Hint> hints;

    private Hint currentHint;

    // The pending hide of the hint shown last; a manual hide stops it.
    protected Coroutine hideRoutine;

    public RectTransform chmurka;

    protected float defChmurkaY = -562f;

	public void showHint(TutorialHint hint)
    {
        Debug.Log("SHOW HINT KING");
        mcanvas.Show(this);
        currentHint = activateHint(hint);
        if (currentHint != null)
            chmurka.anchoredPosition = new Vector2(chmurka.anchoredPosition.x, defChmurkaY + currentHint.churkaYModif);
        kingAnim.AnimationState.SetAnimation(0, "idle", true);
        StartCoroutine(scheduledStartTalk(0.5f));
        if (currentHint != null && currentHint.time != -1)
        {
            hideRoutine = StartCoroutine(scheduledHide(currentHint.time));
        }
    }

    protected Hint activateHint(TutorialHint h)
    {
        Hint hnt = null;
        for (int i = 0; i < hints.Count; ++i)
        {
            if (hints[i].hintType == h)
            {
                // If several hints share the type, all show and the last one becomes current.
                hints[i].show();
                hnt = hints[i];
            }
            else
            {
                hints[i].hide();
            }
        }
        return hnt;
    }

    /// <summary>
    /// Plays the talk sequence with an optional timed hide, leaving the hints and currentHint as
    /// they are.
    /// </summary>
    public void show(string text, float showTime)
    {
        kingAnim.AnimationState.SetAnimation(0, "idle", true);
        StartCoroutine(scheduledStartTalk(0.5f));
        mcanvas.Show(this);
        if (showTime != -1)
        {
            hideRoutine = StartCoroutine(scheduledHide(showTime));
        }
    }

    protected IEnumerator scheduledHide(float t)
    {
        yield return new WaitForSeconds(t);
        if (isVisible())
        {
            kingAnim.AnimationState.SetAnimation(0, "idle", true);
            // Storing the second stage in hideRoutine lets a manual hide cancel it too.
            hideRoutine = StartCoroutine(scheduledHideFinal(0.5f));
        }
    }


    public void hide()
    {
        Debug.Log("Hiding hint " + Time.time);
        if (hideRoutine != null)
            StopCoroutine(hideRoutine);
        mcanvas.Hide(this);
        GameEngine.instance.guiController.showFocusScreen(false);
        if (currentHint != null)
        {
            currentHint.hide();
        }
    }


    private IEnumerator scheduledHideFinal(float t)
    {
        yield return new WaitForSeconds(t);
        if (isVisible())
        {
            hide();
        }
    }

    private IEnumerator scheduledStartTalk(float t)
    {
        Debug.Log("WAITING!");
        yield return new WaitForSeconds(t);
        Debug.Log("PLAYING MOVAAA!");
        kingAnim.AnimationState.SetAnimation(0, "mowa", true);
    }
}
