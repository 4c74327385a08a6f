/*
 * Animates a finger pointer that taps a screen point. It slides in from below, or from the nearer
 * side edge, presses by shrinking and restoring, then slides back out. Every call first kills any
 * running tweens so a new hint restarts cleanly, and calls during multi-touch are ignored. The
 * timeline runs move 0–0.1 s, shrink 0.1–0.2 s, grow 0.2–0.3 s and return 0.3–0.4 s.
 */
using UnityEngine;
using DG.Tweening;

public class HintFinger : MonoBehaviour
{
    public Canvas   canvas;
    public Camera   cam;
    public RectTransform tr;
    protected Tweener moveTween;
    protected Tweener moveTween2;
    protected Tweener scaleTween;
    protected Tweener scaleTween2;
    public Transform    botFinger;
    /// <summary>
    /// The scale for the press. The second scale tween returns the finger to Vector3.one.
    /// </summary>
    protected Vector3   smallScale = new Vector3(0.9f, 0.9f, 1f);
    protected float     moveTime = 0.10f;
    protected float     bottomRot = 10f;
    protected float     rightRot = 50f;

    public void showTo(Vector2 screenPos, bool bottom)
    {
        // Skipped during multi-touch so pinch or multi-finger input shows no hint.
        if(Input.touchCount > 1)
        {
            return;
        }
        if(moveTween != null)
        {
            moveTween.Kill();
            moveTween = null;
        }
        if (moveTween2 != null)
        {
            moveTween2.Kill();
            moveTween2 = null;
        }
        if (scaleTween != null)
        {
            scaleTween.Kill();
            scaleTween = null;
        }
        if (scaleTween2 != null)
        {
            scaleTween2.Kill();
            scaleTween2 = null;
        }
        Vector2 destPos =  mapScreenPointToCanvas(screenPos);
        // The default start is 80 pixels below the bottom edge at the target's x. Side starts are
        // 100 pixels past the nearer edge, with the finger rotated 50° on the right and -50° on
        // the left. The bottom start uses 10°.
        Vector2 startPos = new Vector2(screenPos.x, -80);
        if (!bottom)
        {
            float orot = rightRot;
            if (screenPos.x < Screen.width / 2)
            {
                orot = -orot;
                startPos = new Vector2(-100, screenPos.y);
            }else
            {
                startPos = new Vector2(Screen.width + 100, screenPos.y);
            }
            botFinger.rotation = Quaternion.Euler(0,0, orot);
        }else
        {
            botFinger.rotation = Quaternion.Euler(0, 0, bottomRot);
        }
        startPos = mapScreenPointToCanvas(startPos);
        tr.anchoredPosition = startPos;
        moveTween = tr.DOAnchorPos(destPos, moveTime).SetEase(Ease.Linear);
        scaleTween = tr.DOScale(smallScale, 0.10f).SetDelay(moveTime).SetEase(Ease.Linear);
        scaleTween2 = tr.DOScale(Vector3.one, 0.10f).SetDelay(moveTime + 0.1f).SetEase(Ease.Linear);
        moveTween2 = tr.DOAnchorPos(startPos, moveTime).SetDelay(moveTime + 0.2f).SetEase(Ease.Linear);

    }

    /// <summary>
    /// Uses the same centre-origin mapping as GUIController.mapWorldPointToCanvas, but from screen
    /// pixels. For example, on a 1080x1920 screen and canvas, pixel (540, 0) maps to (0, -960).
    /// </summary>
    protected Vector2 mapScreenPointToCanvas(Vector2 pos)
    {
        Vector3 posInViewport = cam.ScreenToViewportPoint(pos);
        RectTransform rt = canvas.GetComponent<RectTransform>();

        return new Vector2(
            (posInViewport.x * rt.sizeDelta.x) - (rt.sizeDelta.x * 0.5f),
            (posInViewport.y * rt.sizeDelta.y) - (rt.sizeDelta.y * 0.5f));
    }
}
