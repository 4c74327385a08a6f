/*
 * Moves a collectible object with a coin or diamond skin along a smooth path through the waypoint
 * markers at a constant speed. init samples a Catmull-Rom path through the waypoints once into
 * anchposes. It uses a throwaway GameObject and DOTween only to compute the points. start places
 * the object on point 2 and tweens to each following point in turn through onNextWay, then
 * deactivates it at the end. Pressing forwards the object to GameEngine.onBabelPressed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Spine.Unity;
using DG.Tweening;
public class Babel : MonoBehaviour
{
    public SkeletonGraphic skeleton;
    public RectTransform[] waypoints;
    protected Vector3[] anchposes;
    public RectTransform rt;
    protected int currentWayPoint;
    protected bool visible;
    public BabelType babelType;
    /// <summary>
    /// Indexed by the BabelType value cast to int, so the enum order must match this array.
    /// </summary>
    protected string[] skins = new[] { "moneta", "diament" };
    public float moveTime = 5;
    protected int resolution = 3;
    protected int subdivision = 3;
    protected float anchSpeed = 100;
    public ulong coins = 10;

    void Awake()
    {
        init();
    }

    public void init()
    {
        Vector3[] pos = new Vector3[waypoints.Length];
        for (int i = 0; i < pos.Length; i++)
        {
            pos[i] = new Vector3(waypoints[i].anchoredPosition.x, waypoints[i].anchoredPosition.y, 0.0f);
        }
        GameObject go = new GameObject();
        Transform getter = go.GetComponent<Transform>();
        // The tween only exists to compute path geometry. It is initialised, sampled and then
        // killed along with the temporary object.
        var tween = getter.DOPath(pos, moveTime, PathType.CatmullRom, PathMode.Ignore, resolution);
        tween.ForceInit();
        float len = tween.PathLength();
        Debug.Log("PAth: "+len);
        // With subdivision 3 the path is split into finely spaced points that the object follows
        // one straight segment at a time.
        anchposes=tween.PathGetDrawPoints(subdivision);
        Debug.Log("WaypointS: " + anchposes.Length);
        getter.DOKill(false);
        Destroy(go);
    }

    public void start(BabelType bt)
    {
        setType(bt);
        rt.localScale = Vector3.one;
        rt = GetComponent<RectTransform>();
        // Starting at point 2 and heading to point 3 keeps currentWayPoint - 1 valid inside
        // calculateTime.
        currentWayPoint = 3;
        rt.anchoredPosition = (Vector2)anchposes[2];
        float time = calculateTime();
        rt.DOAnchorPos((Vector2)anchposes[currentWayPoint], time).OnComplete(onNextWay).SetEase(Ease.Linear);
        visible = true;
    }

    public bool isVisible()
    {
        return visible;
    }

    void onNextWay()
    {
        if (currentWayPoint < anchposes.Length - 1)
        {
            currentWayPoint++;
            float time = calculateTime();
            rt.DOAnchorPos((Vector2)anchposes[currentWayPoint], time).OnComplete(onNextWay).SetEase(Ease.Linear);
        }
        else
        {
            visible = false;
            gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Duration of the next segment at anchSpeed units per second. For example, points 250 units
    /// apart give 250 / 100 = 2.5 seconds.
    /// </summary>
    protected float calculateTime()
    {
        float dist = Vector3.Distance(anchposes[currentWayPoint], anchposes[currentWayPoint - 1]);
        return dist / anchSpeed;
    }

    protected void setType(BabelType type)
    {
        babelType = type;
        string skin = skins[(int)type];
        skeleton.initialSkinName = skin;
        // The skin is only swapped when a skin is already set and its name differs, and the
        // skeleton is then reset to its setup pose.
        if (skeleton.Skeleton.Skin != null && skeleton.Skeleton.Skin.Name != skin)
        {
            skeleton.Skeleton.SetSkin(skin);
            skeleton.Skeleton.SetToSetupPose();
        }
    }

    /// <summary>
    /// Stops the path movement, shrinks the object to zero over 0.3 s, then deactivates it when
    /// that time has passed.
    /// </summary>
    public void hide()
    {
        visible = false;
        rt.DOKill(false);
        rt.DOScale(Vector3.zero, 0.3f);
        StartCoroutine(scheduledHide(0.3f));
        
    }

    IEnumerator scheduledHide(float time)
    {
        yield return new WaitForSeconds(time);
        gameObject.SetActive(false);
    }
    public void onPressed()
    {
        GameEngine.instance.onBabelPressed(this);
    }

}
