/*
 * Swings the object back and forth about its Z axis by maxRot degrees for as long as it exists,
 * and keeps any held resource pinned to resourcePos while animating. Each finished rotation tween
 * starts the next one in the opposite direction, so the swing continues until stopAnimation kills
 * the tween.
 */
using UnityEngine;
using DG.Tweening;

public class AnimRotatedModel : AnimatedModel {

	private Tweener tween;
	private Vector3 rotVect = new Vector3(0,0,1);
	public float maxRot = 10;
	public float rotTime = 0.2f;
	protected bool inRot = true;

	void Start()
	{
		// Done once in Start, so with the default maxRot of 10 the swing target becomes (0,0,10).
		rotVect *= maxRot;
		tween = transform.DORotate(rotVect, rotTime).OnComplete(rotBack);
	}

	/// <summary>
	/// inRot starts true, so the first callback rotates to -rotVect, the next back to +rotVect, and
	/// so on.
	/// </summary>
	protected void rotBack() {
		inRot = !inRot;
		tween = transform.DORotate(inRot ? rotVect : -rotVect, rotTime).OnComplete(rotBack);
	}

	public override void animate() {
		if (currentResource != null) {
			currentResource.position = resourcePos.position;
		}
	}

	public override void stopAnimation() {
		if (tween != null) {
			tween.Kill();
			tween = null;
		}
	}

	public override void playHit() {

	}

}
