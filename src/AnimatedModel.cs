/*
 * Base behaviour for models that can carry one resource object and can be hidden or shown by
 * squashing their Y scale. Subclasses supply animate, playHit and stopAnimation. A resource is
 * handed over with setResource and taken back with getResource, which also releases the model's
 * hold on it.
 */
using UnityEngine;
using DG.Tweening;


public abstract class AnimatedModel : MonoBehaviour {
	/// <summary>
	/// Target Y scale for show; stays 1 unless a subclass records its real scale, as AnimatedTimber
	/// does in Start.
	/// </summary>
	protected float normalScaleY = 1;
	protected Transform currentResource = null;
	public Transform resourcePos;

	public virtual void hide() {
		transform.DOScaleY(0, 0.1f);
	}

	public abstract void animate();

	public abstract void playHit();

	public abstract void stopAnimation();

	public virtual void show() {
		transform.DOScaleY(normalScaleY, 0.1f);
	}

	public virtual void setResource(GameObject obj) {
		this.currentResource = obj.transform;
		currentResource.parent = transform;
		// World scale is read before zeroing, so the pop-in tween grows the resource from nothing
		// back to that captured size over 0.1s.
		var origScale = currentResource.transform.lossyScale;
		currentResource.transform.localScale = Vector3.zero;
		currentResource.DOScale (origScale, 0.1f);
		currentResource.position = resourcePos.position;

	}

	public virtual bool hasResource() {
		return currentResource != null;
	}

	/// <summary>
	/// Requires a held resource, since a null one would throw here; clearing the field lets
	/// hasResource report false afterwards.
	/// </summary>
	public virtual Transform getResource() {
		var tmp = currentResource.transform;
		currentResource = null;
		return tmp;
	}

}
