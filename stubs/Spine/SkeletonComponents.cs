// Stand-in for Spine-Unity (namespace Spine.Unity): skeleton components whose state is ready on first use (no Awake needed).
using UnityEngine;
using UnityEngine.UI;

namespace Spine.Unity
{
    public class SkeletonAnimation : MonoBehaviour
    {
        // Starting animation on track 0 and starting skin, as set on the prefab.
        public string AnimationName = "animation";
        public bool loop = true;
        public string initialSkinName;
        Spine.AnimationState state;
        Skeleton skeleton;

        public Spine.AnimationState AnimationState
        {
            get
            {
                if (state == null)
                {
                    state = new Spine.AnimationState();
                    if (!string.IsNullOrEmpty(AnimationName)) state.SetAnimation(0, AnimationName, loop);
                }
                return state;
            }
        }

        public Skeleton Skeleton => skeleton ??= new Skeleton(initialSkinName);

        void Update() => AnimationState.Update(Time.deltaTime);
    }

    public class SkeletonGraphic : Graphic
    {
        // Read when the skeleton is first used.
        public string initialSkinName;
        Spine.AnimationState state;
        Skeleton skeleton;

        public Spine.AnimationState AnimationState => state ??= new Spine.AnimationState();
        public Skeleton Skeleton => skeleton ??= new Skeleton(initialSkinName);

        void Update() => AnimationState.Update(Time.deltaTime);
    }
}
