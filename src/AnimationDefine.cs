using System;
using Spine.Unity;

/// <summary>
/// A Spine animation with its loop flag and skin, set on track 0 of a skeleton. An empty animSkin
/// keeps the skeleton's current skin.
/// </summary>
[Serializable]
public class AnimationDefine
{
    public string animName;
    public bool loop = true;
    public string animSkin;

    public void applyTo(SkeletonAnimation anim)
    {
        apply(anim.Skeleton, anim.AnimationState);
    }

    public void applyTo(SkeletonGraphic anim)
    {
        apply(anim.Skeleton, anim.AnimationState);
    }

    protected void apply(Spine.Skeleton skeleton, Spine.AnimationState state)
    {
        if (!string.IsNullOrEmpty(animSkin))
        {
            skeleton.SetSkin(animSkin);
            skeleton.SetToSetupPose();
        }
        state.SetAnimation(0, animName, loop);
    }
}
