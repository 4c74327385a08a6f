/*
 * Animates a working model by flipping its Y scale between two values no more often than
 * scaleTimeout, keeping the tool and any resource snapped to their anchor points. playHit swings
 * the tool to hitedRot and, via a completion callback, back to rest.
 */
using UnityEngine;
using DG.Tweening;

public class AnimatedTimber : AnimatedModel {

	public Transform tool;
	public Transform toolPos;
	public Transform scalledModel;
	public Vector3 hitedRot = new Vector3(0,0,-35);
	protected float lastScaleTime = 0;
	public float lowerScale = 0.9f;
	public float higherScale = 1f;
	public float scaleTimeout = 0.1f;
	protected bool large = true;

	protected float hitTime = 0.05f;

	void Start()
	{
		// Recorded so AnimatedModel.show restores this model's own height instead of 1.
		normalScaleY = transform.localScale.y;
	}

	public override void stopAnimation() {
		// Resetting to the higher scale with large set means the next animate call starts by
		// shrinking.
		large = true;
		scalledModel.localScale = new Vector3(scalledModel.localScale.x, higherScale, scalledModel.localScale.z);
		if (tool != null) {
			tool.transform.position = toolPos.position;
		}
	}

	public override void animate() {
		// Throttles the flip, e.g. with 0.1s the scale alternates 0.9 and 1 at most ten times a
		// second.
		if (Time.time - lastScaleTime > scaleTimeout) {
			lastScaleTime = Time.time;
			float val = large ? lowerScale : higherScale;
			scalledModel.localScale = new Vector3(scalledModel.localScale.x, val, scalledModel.localScale.z);
			large = !large;
			if (tool != null) {
				tool.transform.position = toolPos.position;
			}
			if (currentResource != null) {
				currentResource.position = resourcePos.position;
			}
		}
	}

	public override void playHit() {
		if (tool != null) {
			// Each half of the swing takes hitTime, so a full hit lasts about 0.1 seconds.
			tool.DOLocalRotate (hitedRot, hitTime).OnComplete (onRotated).SetEase (Ease.Linear);
		}
	}

	private void onRotated() {
		if (tool != null) {
			tool.DOLocalRotate (Vector3.zero, hitTime);
		}
	}

}
