/*
 * Shakes the object by tweening its local position through a short chain of random offsets and
 * then back to rest. playShake builds the points and starts the first DOTween move, and each
 * move's completion calls shaked, which starts the move to the next point until the final zero
 * point is reached. handleShaking is a frame-driven variant that lerps toward the current point
 * and advances to the next one on a timed schedule.
 */
using UnityEngine;
using DG.Tweening;

public class CameraShaker : MonoBehaviour {
    protected bool shaking;
    protected float shakeStart;
    public float shakeTimeout;
    protected Vector3[] shakePoints;
    protected int nextShakeIndex;
    protected float shakeBaseT = 0.05f;
    protected float shakeRandom = 0.05f;

    public int shakePointsNumber = 3;
    public float shakeRadius = 0.3f;
    protected float shakeSpeed = 10f;

    public Ease ease = Ease.InExpo;
    public float basePointTime = 0.05f;

    Tween tw;

    public void playShake(float factor){
        // Kills any running shake so that two move chains never drive the position at once.
        if(tw!=null){
            tw.Kill();
            tw = null;
        }

        shaking = true;
        shakeStart = Time.time;
        nextShakeIndex = 0;
        float radius = shakeRadius * factor;

        // One extra slot holds the resting position. For example, shakePointsNumber 3, shakeRadius
        // 0.3 and factor 2 give offsets of length 0.6, 0.54 and 0.486, then zero.
        shakePoints = new Vector3[shakePointsNumber+1];
        for(int i = 0; i < shakePoints.Length - 1; i++){
            shakePoints[i] = Random.insideUnitCircle.normalized * radius;
            radius = radius * 0.9f;
        }
        shakePoints[shakePoints.Length-1] = Vector3.zero;

        float baseT = basePointTime + Random.value * 0.01f ;

        tw = transform.DOLocalMove(shakePoints[nextShakeIndex],baseT).OnComplete(shaked)
            .SetEase(ease);
    }

    private void shaked(){
        if(nextShakeIndex < shakePoints.Length - 1){
            nextShakeIndex++;
            float baseT = basePointTime + Random.value * 0.01f;
            tw = transform.DOLocalMove(shakePoints[nextShakeIndex],baseT).OnComplete(shaked)
                .SetEase(ease); 
        }else{
            shaking = false;
        }
    }

    void Update()
    {
        
    }

    protected void handleShaking(){
        if(shaking){
            if(Time.time - shakeStart >= shakeTimeout){
                if(nextShakeIndex < shakePoints.Length - 1){
                    nextShakeIndex++;
                    shakeStart = Time.time;
                    shakeTimeout = shakeBaseT + shakeRandom * Random.value;
                }else{
                    shaking = false;
                }
            }

            transform.localPosition = Vector3.Lerp(transform.localPosition, shakePoints[nextShakeIndex],Time.deltaTime * shakeSpeed);
        }
    }
}
