/*
 * Next-level button. Show and Hide switch its pulsing, its clickable object and its looping Spine
 * animation before the base animation runs.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using PRIVINO;
using Spine.Unity;

public class LevelUpBut : UICanvas
{
    public SkeletonGraphic    animat;
    public PulsingButton       pulsing;
    public GameObject       clickable;
    protected string        onAnim = "on";
    protected string        offAnim = "idle";
    public override IEnumerator Show()
    {
        pulsing.enabled = true;
        clickable.SetActive(true);
        animat.AnimationState.SetAnimation(0, onAnim, true);
        return base.Show();
    }

    public override IEnumerator Hide()
    {
	    clickable.SetActive(false);
	    pulsing.enabled = false;
        animat.AnimationState.SetAnimation(0, offAnim, true);
        return base.Hide();
    }
}
