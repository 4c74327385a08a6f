/*
 * Announces a newly unlocked world. init stores the aquarium and its reward text, Show plays the
 * intro animation and then the idle one after 1.33 s, and goToNextAquarium sends the stored
 * aquarium to the engine, so init must come first.
 */
using PRIVINO;

using UnityEngine;
using System.Collections;
using Spine.Unity;

public class NewWorldScreen : UICanvas
{
    private AquariumData        newWorld;
    public  AnimationDefine     inAnim;
    public  AnimationDefine     idleAnim;
    public  SkeletonGraphic     anim;
    public  UnityEngine.UI.Text reward;

    public void init(AquariumData newW)
    {
        newWorld = newW;
        reward.text = "+" + GameEngine.instance.formatPrice(newW.unlockReward);
    }

    public override IEnumerator Show()
    {
        inAnim.applyTo(anim);
        StartCoroutine(scheduledPlayAnimIdle(1.33f));
        return base.Show();
    }

    private IEnumerator scheduledPlayAnimIdle(float t)
    {
        yield return new WaitForSeconds(t);
        idleAnim.applyTo(anim);
    }

    public void goToNextAquarium()
    {
        GameEngine.instance.goToNewAquarium(newWorld);
    }

}
