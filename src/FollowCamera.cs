/*
 * Controls an orthographic camera. Update blends size and position from a start to a destination
 * while animTime climbs from 0 to 1, and several methods just set those endpoints and reset
 * animTime. Dragging anchors on startMoving, and moveCam offsets from that anchor while keeping
 * the screen corners within ±currentMaxBoardSize. Pinch zoom and DOTween zoom in and out share
 * destPos and destCameraSize, and a UI raycast decides whether a touch goes to the pinch handler.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

#pragma warning disable
using DG.Tweening;

public class FollowCamera : MonoBehaviour {
    public Camera cam;

    /// <summary>
    /// 8 by default; Awake lowers it to 6 on screens narrower than 5:3.
    /// </summary>
    protected float defCameraSize = 8.0f;
    protected float destCameraSize = 8.0f;

    protected float startSize;

    protected Vector3 defPos;
    protected Vector3 destPos;
    protected Vector3 startPos;


    protected float animTime = 1.0f;
    protected float animSpeed = 1.0f;

    protected Vector3 visibilityMargin = Vector3.zero;

    public GraphicRaycaster m_Raycaster;

    private PointerEventData m_PointerEventData;
    public EventSystem m_EventSystem;

    protected int layerShakeMask = 1 << 10;

    public CameraShaker shaker;

    protected int ignoreHitLayer = 12;

    public float diffy;

    /// <summary>
    /// World point of the bottom-left screen corner at Awake; currentScale is the current corner's
    /// x divided by this one's.
    /// </summary>
    protected Vector3 initWorldSide;
    protected float currentScale;

    protected SwipeState swipeState;
    protected Vector3 swipePos;

    protected float swipeDist = 1.3f;

    protected float swipeTime = 2.0f;

    protected float swipeStartT;

    protected float zoomInSize = 6.0f;

    protected float zoomInTime = 0.4f;

    protected float defYDelta = 0;

    protected Tweener tweener;
    protected Tweener zoomTween;

    /// <summary>
    /// Lower size limit for pinch zoom; the upper limit used there is destCameraSize.
    /// </summary>
    protected float minZoom = 4.0f;
    protected float maxZoom = 10.0f;

    protected float referenceSize;

    protected Vector3 destPinchLoc;
    protected Vector3 startPinchLoc;

    public PinchToZoom pinch;

    protected float pinchEven = 3.0f;

    /// <summary>
    /// Half-extent of the area the drag may show, set to the board's layer count + 1 in
    /// updateToElement.
    /// </summary>
    protected float currentMaxBoardSize = 5.0f;

    protected Vector3 moveStartPos;

    protected bool moving;

    /// <summary>
    /// The lower drag bound is sampled at 40% of the screen height, so the part of the screen below
    /// that may pass the board edge.
    /// </summary>
    protected float scrHeightFactor = 0.4f;

    /// <summary>
    /// Last accepted drag offset; an axis that would cross a bound falls back to it.
    /// </summary>
    protected Vector3 lastMoveDel;

    protected float attackZoom = 8.0f;

    /// <summary>
    /// If the element, shifted 0.5 to the left, lies past the left edge, the destination size grows
    /// by twice the overflow and the view moves down by 0.4 × half the growth. Example: size 8
    /// (default 8), left edge x -10, element x -10.5 gives an overflow of 1, so the destination
    /// size is 10, diffy is 1, and destPos = defPos - 0.4 in y. Update then animates there, or
    /// immediate jumps at once.
    /// </summary>
    public void updateToElement(Transform element, float margin, bool immediate = false) {
        Vector2 screen = new Vector2(0, 0);
        Vector3 leftTB = cam.ScreenToWorldPoint(screen);

        currentScale = leftTB.x / initWorldSide.x;
        currentMaxBoardSize = GameEngine.instance.environment.board.getBlockLevel().getLayers() + 1;

        if (immediate) {
            margin = currentScale;
        }


        Vector3 fishPosAgjust = element.position + new Vector3(-0.5f, 0.0f, 0.0f);
        if (fishPosAgjust.x < leftTB.x) {
            float diffx = leftTB.x - fishPosAgjust.x;
            destCameraSize = cam.orthographicSize + 2.0f*diffx;
            startSize = cam.orthographicSize;
            animTime = 0;
            diffy = (destCameraSize - defCameraSize) / 2.0f;
            destPos = defPos + Vector3.down * diffy * 0.4f;
            startPos = transform.position;

            if (immediate) {
                animTime = 1.0f;
                cam.orthographicSize = destCameraSize;
                transform.position = destPos;
            }
        }
    }

    /// <summary>
    /// Drag offsets are measured from this anchor, not added up frame by frame.
    /// </summary>
    public void startMoving() {
        lastMoveDel = Vector3.zero;
        moveStartPos = transform.position;
        moving = true;
    }

    public void setAttackZoom() {
        cam.orthographicSize = attackZoom;
    }

    /// <summary>
    /// Kills the DOTween move so it cannot fight the Update blend, which also eases the size back
    /// to destCameraSize.
    /// </summary>
    public void goToY(float y, bool immediate) {
        if(zoomTween != null) {
            zoomTween.Kill();
            zoomTween = null;
        }

        destPos = new Vector3(defPos.x, y, defPos.z);

        if(immediate) {
            transform.position = destPos;
            startPos = transform.position;
        } else {
            startPos = transform.position;
            startSize = cam.orthographicSize;
            animTime = 0;
        }
    }

    public bool isMoving() {
        return moving;
    }

    public void endMoving() {
        moving = false;
    }

    /// <summary>
    /// Applies the offset, then checks the top-left and bottom-right corners (the latter at 40%
    /// height). Each axis that crosses ±currentMaxBoardSize is reverted to its last accepted value.
    /// Example: bound 5 with the top-left x at -5.2 keeps the previous x offset.
    /// </summary>
    public void moveCam(Vector3 del) {

        Debug.Log("Move delta " + del);
        transform.position = moveStartPos + del;

        Vector2 screen = new Vector2(0, Screen.height);
        Vector3 lt = cam.ScreenToWorldPoint(screen);

        float newDelX = del.x;
        float newDelY = del.y;

        if (lt.x < -currentMaxBoardSize) {
            newDelX = lastMoveDel.x;
        }

        if (lt.y > currentMaxBoardSize) {
            newDelY = lastMoveDel.y;
        }

        screen = new Vector2(Screen.width, Screen.height * scrHeightFactor);
        Vector3 rb = cam.ScreenToWorldPoint(screen);
        if (rb.x > currentMaxBoardSize) {
            newDelX = lastMoveDel.x;
        }

        if(rb.y < -currentMaxBoardSize) {
            newDelY = lastMoveDel.y;
        }

        lastMoveDel = new Vector3(newDelX, newDelY, 0);

        transform.position = moveStartPos + lastMoveDel;
    }

    /// <summary>
    /// Stores the size the pinch scale is applied to, and the point the view pans toward.
    /// </summary>
    public void startPinchZoom(Vector3 center) {
        referenceSize = cam.orthographicSize;
        destPinchLoc = new Vector3(center.x, center.y, transform.position.z);

        startPinchLoc = transform.position;
    }

    /// <summary>
    /// The target size is referenceSize / sc, so sc 2 turns 8 into 4; it is approached smoothly and
    /// clamped to minZoom..destCameraSize. factor = destCameraSize / size controls the pan toward
    /// the pinch start point, which is capped at 3 units from the origin and scaled by factor - 1
    /// clamped to 0..1. Example: size 4 of 8 gives the full offset; at factor 1 the view eases back
    /// to defPos.
    /// </summary>
    public void updatePinchZoom(float sc, Vector3 center) {

        float targSc = referenceSize/sc;
        Debug.Log("New cam size: " + targSc + " " + sc + " " + referenceSize);
        cam.orthographicSize = Mathf.Lerp(cam.orthographicSize, targSc, Time.deltaTime * pinchEven);

        if (cam.orthographicSize < minZoom) {
            cam.orthographicSize = minZoom;
        }

        if(cam.orthographicSize > destCameraSize) {
            cam.orthographicSize = destCameraSize;
        }

        float factor = destCameraSize / cam.orthographicSize;
        Debug.Log("CURRENT FACTOR: " + factor);

        float pointWorldDistance = 3.0f;

       center = destPinchLoc;

        float distance = Mathf.Min(center.magnitude, pointWorldDistance);

        center = new Vector3(center.x, center.y, 0);



        Vector3 clampedPoint = center.normalized * distance;


        float needfactor = Mathf.Clamp01(factor - 1);

        Vector3 addpos = clampedPoint * needfactor;

        Vector3 glpos = destPos + addpos;

        glpos = new Vector3(glpos.x, glpos.y, transform.position.z);

        if (factor > 1.0f) {
            transform.position = Vector3.Lerp(transform.position, glpos, Time.deltaTime * 2.0f);
        } else {
            transform.position = Vector3.Lerp(transform.position, defPos, Time.deltaTime * 4.0f);
        } 
    }

    /// <summary>
    /// Top-left screen corner in world space.
    /// </summary>
    public Vector3 getLeftSide() {
        Vector2 leftTop = new Vector2(0, (float)Screen.height);
        
        Vector3 leftTB = cam.ScreenToWorldPoint(leftTop);

        return leftTB;
    }

    /// <summary>
    /// Top-right screen corner in world space.
    /// </summary>
    public Vector3 getRightSide() {
        Vector2 rightS = new Vector2((float)Screen.width, (float)Screen.height);
        Vector3 rightTRB = cam.ScreenToWorldPoint(rightS);

        return rightTRB;
    }

    /// <summary>
    /// Tweens to 1 below pos at size 6 over 0.4 s; both tweens are stored so resetCamera can kill
    /// them.
    /// </summary>
    public void zoomIn(Vector3 pos) {
        Vector3 zoomInPos = new Vector3(pos.x, pos.y - 1.0f, defPos.z);

        zoomTween = transform.DOMove(zoomInPos, zoomInTime);
        tweener = cam.DOOrthoSize(zoomInSize, zoomInTime);
    }

    /// <summary>
    /// Returns to the same destination that the Update blend targets.
    /// </summary>
    public void zoomOut() {
        zoomTween =  transform.DOMove(destPos, 0.3f);
        tweener = cam.DOOrthoSize(destCameraSize, zoomInTime);
    }

    public float getScaleFactor() {
        return currentScale;
    }

    public void playShake(float f) {
        shaker.playShake(f);
    }

    /// <summary>
    /// Returns true only on the press frame over no UI element. While the button is held, it
    /// forwards to the pinch handler or ends the pinch, depending on the same check.
    /// </summary>
    public bool checkShake(out Vector2 pos, out SwipeState swipe) {
        pos = Input.mousePosition;
        swipe = SwipeState.NONE;

        if (Input.GetMouseButtonDown(0)) {
            if (checkShakeAtPos(pos)) {
                pinch.handlePinchAndZoom();

                return true;
            }
        } else if (Input.GetMouseButton(0)) {
            if (checkShakeAtPos(pos)) {
                pinch.handlePinchAndZoom();
            } else {
                pinch.handleEndPinch();
            }
        }

        return false;
    }

    /// <summary>
    /// True when the UI raycaster finds no graphic under the current mouse position.
    /// </summary>
    public bool checkShakeAtPos(Vector3 pos) {
        // Set up the new Pointer Event
        m_PointerEventData = new PointerEventData(m_EventSystem);         //Set the Pointer Event Position to that of the mouse position
        m_PointerEventData.position = Input.mousePosition;

        //Create a list of Raycast Results
        List<RaycastResult> results = new List<RaycastResult>();
        m_Raycaster.Raycast(m_PointerEventData, results);

        return results.Count == 0;
    }

    private void Awake() {
        // Example: 16:10 is 1.6, below 1.667, so such screens get size 6.
        if ((float)Screen.width / (float)Screen.height < 5.0f / 3.0f) {
            defCameraSize = 6;

            cam.orthographicSize = defCameraSize;
        }

        destCameraSize = defCameraSize;

        destPos = transform.position;
        defPos = destPos;

        startPos = defPos;

        Vector2 screen = new Vector2(0, 0);
        initWorldSide = cam.ScreenToWorldPoint(screen);
        currentScale = 1.0f;

        defYDelta = defPos.y;
    }

    /// <summary>
    /// Kills both zoom tweens before snapping to the defaults so they cannot overwrite them.
    /// </summary>
    public void resetCamera() {
        if(tweener != null) {
            tweener.Kill();
            tweener = null;
        }
        if(zoomTween != null) {
            zoomTween.Kill();
            zoomTween = null;
        }

        destCameraSize = defCameraSize;
        cam.orthographicSize = defCameraSize;
        transform.position = defPos;

        destCameraSize = defCameraSize;
    }

    // Update is called once per frame
    void Update() {
        // animTime starts at 1, so nothing blends until a method resets it; at animSpeed 1 a blend
        // lasts 1 s, and Lerp clamps any overshoot.
        if(animTime < 1.0f) {
            animTime += Time.deltaTime * animSpeed;

            cam.orthographicSize = Mathf.Lerp(startSize, destCameraSize, animTime);

            transform.position = Vector3.Lerp(startPos, destPos, animTime);
        }
    }
}
