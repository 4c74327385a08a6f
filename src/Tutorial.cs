/*
 * Drives the tutorial overlays: three pointer fingers, a text message panel and hints voiced
 * through the king, each UIElement animated in or out by a coroutine. Timed hides are coroutines
 * that wait and then call the matching hide method. The boosters finger records when it was shown,
 * so hideBoostersIfNeeded removes it only after three seconds unless forced. The initial finger
 * also switches the focus screen and the first hint, based on the player's fish count at index 0.
 */
using System.Collections;
using System.Collections.Generic;
using PRIVINO;
using UnityEngine;
using UnityEngine.UI;

public class Tutorial : MonoBehaviour
{
    public UIElement initialFinger;
    public UIElement speedUpFinger;
    public UIElement boostersFinger;
    public Text messg;
    public UIElement messageEl;

    protected float boostersShowTime;
    protected bool bshown;

    public SpeedUpFish speedUp;
    public TalkingKing king;

    public void showHint(TutorialHint hint)
    {
        king.showHint(hint);
        SoundEngine.getInstance().playUIExternal(UIExternal.HINT);
    }

    public void hideHint()
    {
        king.hide();
    }

    /// <summary>
    /// A time of -1 keeps the message up until hideMessage is called. For example, showMessage("x",
    /// 2) animates it in and hides it two seconds later.
    /// </summary>
    public void showMessage(string mess, float time = -1.0f)
    {
        Debug.Log("Showing "+mess+" "+Time.time);
        messg.text = mess;
        StartCoroutine(messageEl.AnimateIn());
        if (time != -1)
        {
            StartCoroutine(scheduledHideMessage(time));
        }
    }

    IEnumerator scheduledHideMessage(float time)
    {
        yield return new WaitForSeconds(time);

        hideMessage();
    }

    public void hideMessage()
    {
        StartCoroutine(messageEl.AnimateOut());
    }

    public void hideBoostersIfNeeded(bool force)
    {
        // Hides only while bshown is set. If it was shown at 10.0, a call at 12.0 does nothing
        // unless forced, and a call at 13.5 hides it.
        if ((Time.time - boostersShowTime > 3.0f) || (force))
        {
            if (bshown)
            {
                showBoosters(false);
            }
        }
    }

    public void showBoosters(bool flag)
    {
        if (flag)
        {
            if (!boostersFinger.isVisible())
            {
                StartCoroutine(boostersFinger.AnimateIn());
            }

            // Each call with true resets the timestamp, even if the finger is already visible,
            // which restarts the three-second window.
            boostersShowTime = Time.time;
            bshown = true;
        }
        else
        {
            Debug.Log("Hiding boosters");
            // Clearing the flag first makes later hideBoostersIfNeeded calls no-ops until boosters
            // are shown again.
            bshown = false;
            if (!boostersFinger.isHidden())
            {
                Debug.Log("Hiding finger and message");
                StartCoroutine(boostersFinger.AnimateOut());
            }
        }
    }

    public void showInitialFinger(bool fl)
    {
        if (fl)
        {
            // The visibility guard keeps repeated calls from replaying the animation, the focus
            // screen and the hint.
            if (!initialFinger.isVisible())
            {
                StartCoroutine(initialFinger.AnimateIn());
                // The focus screen appears while fewer than two fish of index 0 are owned, and the
                // lumberjack hint only when there are none.
                if (GameEngine.instance.playerVals.getFishCount(0) < 2)
                {
                    GameEngine.instance.guiController.showFocusScreen(true);
                }

                if (GameEngine.instance.playerVals.getFishCount(0) == 0)
                {
                    showHint(TutorialHint.TUTORIAL1_LUMBERJACK);
                }
            }
        }
        else
        {
            if (!initialFinger.isHidden())
            {
                Debug.Log("Hidig tutorial: "+Time.time);
                StartCoroutine(initialFinger.AnimateOut());
                GameEngine.instance.guiController.showFocusScreen(false);
                hideHint();
            }
        }
    }

    /// <summary>
    /// The boosters finger is not counted here.
    /// </summary>
    public bool isVisible()
    {
        return speedUpFinger.isVisible() || initialFinger.isVisible();
    }

    public void showSpeedUp()
    {
        StartCoroutine(speedUpFinger.AnimateIn());
        showHint(TutorialHint.TUTORIAL2_TAP_TO_SPEEDUP);
        // The tutorial version keeps the finger for nine seconds and shows a hint, while the
        // battle version keeps it for three seconds without a hint.
        StartCoroutine(scheduledHideSpeedUp(9.0f));
        speedUp.start();
    }

    public void showBattleSpeedUp()
    {
        StartCoroutine(speedUpFinger.AnimateIn());

        StartCoroutine(scheduledHideSpeedUp(3.0f));
        speedUp.start();

    }

    public void hideSpeedUp()
    {
        // Because of this guard, a scheduled hide that fires after a manual hide does nothing.
        if (speedUpFinger.isVisible())
        {
            Debug.Log("Hiding speed UP "+Time.time);
            hideHint();
            StartCoroutine(speedUpFinger.AnimateOut());
        }
    }

    IEnumerator scheduledHideSpeedUp(float time)
    {
        yield return new WaitForSeconds(time);

        hideSpeedUp();
    }

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
