/*
 * Spawns particles at a fixed interval while producing. Each particle is a random prefab placed at
 * a random point between two anchors, tweened straight down and destroyed after the move time.
 * showProduction starts the stream, optionally for a limited duration, and stop ends it. Update
 * checks the interval and the end time each frame.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

/*
Produces vertical moving paricles
*/
public class ParticlesProducer : MonoBehaviour
{
    public float nextPartTimeout = 0.02f;

    protected bool producing = false;

    public RectTransform leftTransform;
    public RectTransform rightTransform;

    public float moveTime = 1f;
    public Vector3 baseScale = new Vector3(2f, 2f, 2f);
    public float maxScaleDiff = 1f;
    public float maxMove = 2000f;

    protected float startTime = 0f;
    protected float endTime = 0f;

    protected float lastProd = 0f;

    public GameObject[] particles;

    public void showProduction(float time = -1)
    {
        producing = true;
        startTime = Time.time;

        // A time of -1, the default, keeps production running until stop. Any other value ends it
        // that many seconds from now: 3 at Time.time 10 gives endTime 13.
        if (time != -1)
        {
            endTime = Time.time + time; 
        }
        else
        {
            endTime = -1;
        }
    }

    public void stop()
    {
        producing = false;
    }

    void Update()
    {
        if (producing)
        {
            // At most one particle is made per frame, so a timeout shorter than a frame still
            // gives only one particle each frame.
            if (Time.time - lastProd >= nextPartTimeout)
            {
                lastProd = Time.time;
                createParticle();
            }

            if (endTime != -1 && Time.time > endTime)
            {
                producing = false;
            }
        }
    }

    private GameObject createParticle()
    {
        // The array must be non-empty.
        int type = UnityEngine.Random.Range(0, particles.Length);
        GameObject go = Instantiate(particles[type]);
        go.transform.position = GameEngine.instance.guiController.transform.position;
        go.transform.SetParent(transform);
        go.transform.rotation = Quaternion.Euler(0, 0, UnityEngine.Random.value * 360f);
        // Every axis grows by the same random share of maxScaleDiff: with 2 and 1, a random value
        // of 0.5 gives a scale of 2.5.
        go.transform.localScale = baseScale + Vector3.one * maxScaleDiff * UnityEngine.Random.value;
        RectTransform rtr = go.GetComponent<RectTransform>();
        // A random point on the line from the left anchor to the right one spreads particles
        // across that span.
        rtr.anchoredPosition = leftTransform.anchoredPosition + UnityEngine.Random.value * (rightTransform.anchoredPosition - leftTransform.anchoredPosition);
        rtr.DOAnchorPosY(rtr.anchoredPosition.y - maxMove, moveTime).SetEase(Ease.Linear);
        // Destruction is timed to the tween length, so each particle vanishes as its fall ends.
        Destroy(go, moveTime);

        return go;
    }
}
