/*
 * Plays a one-shot tap effect. Over one second, the image fades and doubles in scale. The optional
 * coin sprite fades in the second half, and the optional up object rises 1.5 local units. The
 * object is destroyed when the fade ends.
 */
using DG.Tweening;
using UnityEngine;

public class Tap : MonoBehaviour {

    public SpriteRenderer image;
    public GameObject upObj;

    public SpriteRenderer moneta;

    protected float fadeTime = 1f;
    protected float destScaleF = 2f;

    protected float delta = 1.5f;

	// Use this for initialization
	void Start () {
        image.DOFade(0, fadeTime);
        if (moneta != null)
        {
            moneta.DOFade(0, 0.5f).SetDelay(0.5f);
        }
        Vector3 destScale = image.transform.localScale * destScaleF;
        image.transform.DOScale(destScale, fadeTime);
        Destroy(gameObject, fadeTime);
        if (upObj != null)
        {
            upObj.transform.DOLocalMoveY(upObj.transform.localPosition.y + delta, fadeTime);
        }
	}
	
	// Update is called once per frame
	void Update () {
		
	}
}
