/*
 * Keeps a bonus button's visible state in step with whether its bonus can be taken, checking every
 * frame from Update, and forwards presses on the active child to the game engine. The attack bonus
 * is handled first: when an attack is impossible, both buttons hide and the attack info shows
 * instead. A video bonus follows its timed item and shows a progress fill and remaining-time text
 * while it waits. Any other bonus shows the active child. setVip and setFreeDefault choose which
 * price option is visible, and the bonuses screen drives both.
 */
using UnityEngine;
using UnityEngine.UI;

public class BonusButton : MonoBehaviour {

    public BonusType bonType;

    public GameObject activeButton;
    public GameObject inactiveButton;

    public TimedItem timedItem;

    public Image progressImage;

    public Text toGoTime;

    public GameObject attackInfo;

    public GameObject vipOption;
    public GameObject normalOption;

    public bool forVideo = true;

    public int diamondsPrice = 3;

    /// <summary>
    /// Each SetActive call is guarded by activeInHierarchy, so it is skipped when the object
    /// already shows in the wanted state.
    /// </summary>
    protected void updateState()
    {
        if (bonType == BonusType.ATTACK_PLAYER)
        {
            if (!GameEngine.instance.isAttackPossible())
            {
                if (activeButton.activeInHierarchy)
                {
                    activeButton.SetActive(false);
                }
                if (inactiveButton.activeInHierarchy)
                {
                    inactiveButton.SetActive(false);
                }

                if (attackInfo != null && !attackInfo.activeInHierarchy)
                {
                    attackInfo.SetActive(true);
                }
                // Returning here leaves both buttons hidden and skips the timer update, so the
                // fill and the time text keep their last values until an attack becomes possible.
                return;
            }
            else
            {
                if (attackInfo != null && attackInfo.activeInHierarchy)
                {
                    attackInfo.SetActive(false);
                }
                
            }
        }
        if (forVideo)
        {
            if (timedItem.isAvailable())
            {
                //show available
                if (!activeButton.activeInHierarchy)
                {
                    activeButton.SetActive(true);
                    // The spin notification fires only on the frame the active button is switched
                    // on, because it sits inside the not-yet-active branch.
                    if (bonType == BonusType.INCOME_GAIN)
                    {

                        GameEngine.instance.guiController.showNewSpinNotif(true);
                    }
                }

                if (inactiveButton.activeInHierarchy)
                {
                    inactiveButton.SetActive(false);
                }
            }
            else
            {
                if (activeButton.activeInHierarchy)
                {
                    activeButton.SetActive(false);
                }
                if (!inactiveButton.activeInHierarchy)
                {
                    inactiveButton.SetActive(true);
                }
                //show timer

                float val = timedItem.getCompletedFactor();

                // Image.fillAmount clamps to 0..1, so the completed factor shows as the fraction
                // of the wait that has passed.
                progressImage.fillAmount = val;

                toGoTime.text = timedItem.getRemainingTime();
            }
        } else
        {
            if (!activeButton.activeInHierarchy)
            {
                activeButton.SetActive(true);
            }
            if (inactiveButton.activeInHierarchy)
            {
                inactiveButton.SetActive(false);
            }
        }
    }

	public void setVip(bool fl)
    {
        vipOption.SetActive(fl);
        // The two options stay mutually exclusive: true shows the VIP option and hides the normal
        // one.
        normalOption.SetActive(!fl);
    }

    public void setFreeDefault(bool fl)
    {
        // Only video buttons react. True hides the normal option, false shows it, and the VIP
        // option is left untouched.
        if (forVideo)
        {
            normalOption.SetActive(!fl);
        }
    }
	// Update is called once per frame
	void Update () {
        updateState();
	}

    public void onActivePressed()
    {
        GameEngine.instance.handleBonusTaken(this);
    }

    public void onInactivePressed()
    {
    }
}
