/*
 * Bobs an object forever between maxMoveDelta above and below its start, chaining DOTween moves
 * through move, with a random initial delay.
 */
using UnityEngine;
using DG.Tweening;

public class MovingBAck : MonoBehaviour {

    protected Vector3 upPos;
    protected Vector3 downPos;

    public Ease ease;

    public float maxDelay;
    public float maxMoveDelta = 3.0f;

    protected bool up = true;

    public float moveTime = 3.0f;

    public float movePrabability = 1.0f;

    // Use this for initialization
    void Start() {
        // With probability 0.3, about 70% of objects return here and never move.
        if(movePrabability < 1.0f) {
            float chance = Random.value;

            if (chance > movePrabability) {
                return;
            }
        }

        upPos = transform.position + Vector3.up * maxMoveDelta;
        downPos = transform.position - Vector3.up * maxMoveDelta;

        transform.DOMoveY(upPos.y, moveTime).OnComplete(move).SetEase(ease).SetDelay(maxDelay * Random.value);
    }

    void move() {
        up = !up;

        transform.DOMoveY(up ? upPos.y : downPos.y, moveTime).OnComplete(move).SetEase(ease);
    }

}
