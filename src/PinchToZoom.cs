/*
 * Turns touches into camera drag and pinch zoom on a FollowCamera, only when the player's
 * pinch-zoom setting is on; handlePinchAndZoom is the entry point, because Start does nothing. One
 * finger drags the camera by the world offset from where the touch began. Two fingers enter a
 * PINCHING state that fixes the starting finger distance, and each later call passes the ratio of
 * the current distance to it, along with the world midpoint. currentState persists between calls
 * and returns to NONE when fewer than two active touches remain or handleEndPinch runs.
 */
using System.Collections.Generic;
using UnityEngine;

public class PinchToZoom : MonoBehaviour
{
    protected PinchState currentState;

    /// <summary>
    /// Finger distance at the start of a pinch, floored at 0.1 so that the scale division never
    /// uses a value near zero.
    /// </summary>
    protected float initialDest = 0.1f;
    protected float newDest;

    private Vector3 moveStart;
    private Vector2 tapPos;

    public FollowCamera cam;

    List<Vector2> touchPoints = new List<Vector2>();

    /// <summary>
    /// Minimum world distance a finger must travel before the camera is moved.
    /// </summary>
    protected float minMove = 0.3f;

    void Start()
    {

    }

    public void handlePinchAndZoom()
    {
        if (GameEngine.instance.playerVals.getPinchZoom())
        {
            handleMove();
            handlePinch();
        }
    }
    private void handleMove()
    {
        if (Input.touchCount == 1)
        {
            for (int i = 0; i < Input.touchCount; ++i)
            {
                if (Input.touches[i].phase == TouchPhase.Began)
                {
                    tapPos = Input.touches[i].position;
                    moveStart = cam.cam.ScreenToWorldPoint(Input.touches[i].position);
                    cam.startMoving();
                }
                else if (Input.touches[i].phase == TouchPhase.Moved && cam.isMoving())
                {
                    Vector3 posInWorld = cam.cam.ScreenToWorldPoint(Input.touches[i].position);
                    // The offset is measured from the original tap every frame, not from the
                    // previous frame, so moveCam receives the total displacement; a finger moved 2
                    // world units right gives (-2, 0, 0).
                    Vector3 tapPosInWorld = cam.cam.ScreenToWorldPoint(tapPos);
                    Vector3 distTotap = tapPosInWorld - posInWorld;
                    if (distTotap.magnitude >= minMove)
                    {
                        cam.moveCam(distTotap);
                    }
                }
                else if (Input.touches[i].phase == TouchPhase.Ended)
                {
                    cam.endMoving();
                }
            }
        }
        else if (cam.isMoving())
        {
            cam.endMoving();
        }
    }

    public void handleEndPinch()
    {
        if (cam.isMoving())
        {
            cam.endMoving();
        }
        currentState = PinchState.NONE;
    }

    private void handlePinch()
    {
        if (Input.touchCount < 2)
        {
            currentState = PinchState.NONE;
            return;
        }
        touchPoints.Clear();
        for (int i = 0; i < Input.touchCount; ++i)
        {
            // Only touches that are still down count, and at most the first two are used.
            if (Input.touches[i].phase == TouchPhase.Began || Input.touches[i].phase == TouchPhase.Moved || Input.touches[i].phase == TouchPhase.Stationary)
            {
                touchPoints.Add(Input.touches[i].position);
                if (touchPoints.Count == 2)
                {
                    break;
                }
            }
        }
        if (touchPoints.Count >= 2)
        {
            Vector3 p1 = cam.cam.ScreenToWorldPoint(touchPoints[0]);
            Vector3 p2 = cam.cam.ScreenToWorldPoint(touchPoints[1]);
            if (currentState == PinchState.NONE)
            {
                currentState = PinchState.PINCHING;
                initialDest = Vector3.Distance(p1, p2);
                if (initialDest < 0.1f)
                {
                    initialDest = 0.1f;
                }
                // We have just entered pinch mode
                Debug.Log("Starting PINCH " + initialDest);
                Vector3 worldMid = (p1 + p2) * 0.5f;
                cam.startPinchZoom(worldMid);
            }
            else if (currentState == PinchState.PINCHING)
            {
                newDest = Vector3.Distance(p1, p2);
                // Ratio to the starting distance: fingers that started 2 units apart and are now 3
                // apart give 1.5.
                float scale = newDest / initialDest;
                Vector3 worldMid = (p1 + p2) * 0.5f;
                Debug.Log("UPDATE PINCH " + scale);
                cam.updatePinchZoom(scale, worldMid);
            }
        }
        else
        {
            currentState = PinchState.NONE;
        }
    }

}
