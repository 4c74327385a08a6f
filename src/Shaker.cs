/*
 * Keeps a speed factor that performShake raises, capped at maxSpeedShaker, and that each
 * handleShaker call eases back to 1 over one second, starting from the boosted value.
 */
using UnityEngine;
#pragma warning disable

using DG.Tweening;

public class Shaker : MonoBehaviour {
    protected float fromShakeSpeed;

    protected float baseShakeSpeed = 1.0f;

    protected float currentFishScaleFactor = 1.0f;

    protected float currentSpeedShaker = 1.0f;

    protected float maxSpeedShaker = 2.0f;

    protected float shakerDecreaseSpeed = 1.0f;

    protected float shakerAdding = 0.2f;

    protected float shakeTime = 1.0f;

    public void performShake() {
        // The boost shrinks relative to the value: 1 becomes about 1.167, while 1.9 would reach
        // about 2.16 and is capped at 2.
        currentSpeedShaker += Mathf.Pow(currentSpeedShaker, 0.7f) / 6;

        if (currentSpeedShaker > maxSpeedShaker) {
            currentSpeedShaker = maxSpeedShaker;
        }

        fromShakeSpeed = currentSpeedShaker;
        shakeTime = 0;
    }

    public void handleShaker() {
        if(shakeTime < 1.0f) {
            shakeTime += Time.deltaTime * shakerDecreaseSpeed;

            currentSpeedShaker = Mathf.Lerp(fromShakeSpeed, baseShakeSpeed, shakeTime);
        }
    }

    public float getCurrentSpeedFactor() {
        return currentSpeedShaker;
    }
}
