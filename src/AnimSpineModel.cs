/*
 * Drives a Spine skeleton as a model that can carry a resource, and freezes it by zeroing the
 * animation time scale.
 */
using UnityEngine;
using Spine.Unity;

public class AnimSpineModel : AnimatedModel {
	public SkeletonAnimation anim;


	public override void animate() {
		if (currentResource != null) {
			currentResource.position = resourcePos.position;
		}
	}

	public override void stopAnimation() {
		// Setting the time scale to zero halts playback in place rather than clearing the track.
		anim.AnimationState.TimeScale = 0.0f;
	}

	public override void playHit() {

	}

}
