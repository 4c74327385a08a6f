/*
 * A single destructible block in a ring, showing a randomly chosen model. Hits drain its energy,
 * and it reports to its BlockLayer once cleared, either by running out of energy or by being
 * marked unusable. It also tracks fish heading toward it and checks whether a ray from a point
 * reaches it unblocked.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;

public class Cell : MonoBehaviour {

    protected BlockLayer currentLayer;

    public CellModel[] modelsPrefabs;

    protected CellModel currentModel;

    public int maxEnergy = 1;

    protected float currentEnergy;

    protected Color defColor = Color.white;

    protected bool hitAnim;

    protected float hitTime = 0.11f;

    protected Tweener currentTw;

    protected Color trans = new Color(1, 1, 1, 0);

    public GameObject collid;

    protected bool cleared;

    /// <summary>
    /// Mask for physics layer 8, used by the reachability raycast.
    /// </summary>
    protected int layerMask = 1 << 8;

    protected float layerShowTime = 1;

    protected List<Fish> approachingTimbers = new List<Fish>();

    protected bool usable = true;

    protected float hideTimeout = 0.3f;

    public GameObject resourceMiniature;

    private Tweener currentTweener;

    public void init(BlockLayer blockLayer, float scale, float energyFactor) {

        currentLayer = blockLayer;
        transform.localScale = new Vector3(scale, scale, 1);

        // energyFactor scales maxEnergy; a factor of zero or less starts the cell cleared, with
        // its model destroyed immediately.
        currentEnergy = energyFactor * maxEnergy;

        createModel(currentEnergy > 0);
        if (currentEnergy <= 0) {
            currentEnergy = 0;
            handleCleared(true);
        }

    }
    /// <summary>
    /// Counts as cleared and reports zero energy from now on; the layer stops waiting for it.
    /// </summary>
    public void setNonUsable() {
        usable = false;
        cleared = true;
        currentLayer.onCellCleared(this);

        setColliderActive(false);

        if (currentTweener != null) {
            currentTweener.Kill();
            currentTweener = null;
        }

        if (currentModel != null) {
            // Any earlier tween is killed first; the model is squashed to zero height over 0.1 s
            // and destroyed at that same moment.
            currentTweener = currentModel.transform.DOScaleY(0, 0.1f);


            Destroy(currentModel.gameObject, 0.1f);
        }
    }

    public void hide() {

        setColliderActive(false);

        currentModel.hide();

        // The cell object is destroyed 0.3 s after the model starts hiding.
        Destroy(gameObject, hideTimeout);

    }

    public bool isUsable() {
        return usable;
    }

    public void addTimber(Fish f) {
        // Each fish is listed at most once.
        if (!approachingTimbers.Contains(f)) {
            approachingTimbers.Add(f);
        }
    }

    public bool hasApproachingTimber() {
        return approachingTimbers.Count > 0;
    }

    public void removeTimber(Fish f) {
        if (approachingTimbers.Contains(f)) {
            approachingTimbers.Remove(f);
        }
    }

    public GameObject createResource(float ener) {
        GameObject created = Instantiate(resourceMiniature);
        created.transform.position = transform.position;
        Resource res = created.AddComponent<Resource>();
        res.currentEnergy = ener;
        return created;
    }

    public Vector3 getApproachPosition(Vector3 srcPos) {
        return currentModel.getApproachPosition(srcPos);
    }

    public void createModel(bool shouldShow) {

        if (currentModel != null) {
            Destroy(currentModel.gameObject);
        }

        int modelIndex = Random.Range(0, modelsPrefabs.Length);

        GameObject created = Instantiate(modelsPrefabs[modelIndex].gameObject);
        created.transform.parent = transform;
        created.transform.localPosition = Vector3.zero;
        currentModel = created.GetComponent<CellModel>();
        currentModel.init();

        if (shouldShow) {
            float timeout = getTimeout();
            currentModel.show(timeout);
        }

    }

    protected float getTimeout() {
        // Show delay grows with the square of distance from the origin: at (3, 4) it is 25 / 30,
        // about 0.83 s.
        return Mathf.Pow(transform.position.magnitude,2)/30;
    }

    public bool checkCanBeReachedFrom(Vector3 pos) {
        Vector3 dir = transform.position - pos;
        // Casts on layer 8 only and returns true only if the first collider hit belongs to this
        // cell, so a cell in between blocks it.
        RaycastHit2D hit = Physics2D.Raycast(pos, dir, 1000, layerMask);

        if (hit) {

            if (hit.collider != null) {
                Cell c = hit.collider.gameObject.GetComponentInParent<Cell>();
                if (c != null && c == this) {

                    return true;
                }
            }

        }

        return false;
    }

    public bool isCleared() {
        return cleared;
    }

    public int getDefaultEnergy() {
        return maxEnergy;
    }

    protected void playHit() {
        currentModel.playHit();
    }

    public float getEnergy() {
        // Unusable cells report zero, so any energy they still hold is ignored.
        if (!usable) {
            return 0;
        }
        return currentEnergy;
    }

    protected void handleCleared(bool immediate) {

        cleared = true;

        collid.SetActive(false);

        currentModel.setDestroyed(immediate);

        currentLayer.onCellCleared(this);
    }

    /// <summary>
    /// Returns the energy actually taken. With 0.3 left and a hit of 1, energy drops to -0.7 and
    /// the return is 1 + (-0.7) = 0.3, and the cell is cleared. A cell already at zero returns 0.
    /// </summary>
    public float decreaseEnergy(float ener) {
        if (currentEnergy > 0) {
            currentEnergy -= ener;
            if (currentEnergy <= 0) {
                float filledEnergy = ener + currentEnergy;

                currentEnergy = 0;

                handleCleared(false);

                return filledEnergy;

            } else {

                // A partial hit only plays the hit animation; the cell stays.
                updateToEnergy();

                playHit();

                return ener;

            }
        }

        return 0;
    }

    public void setColliderActive(bool fl) {
        collid.SetActive(fl);
    }

    public BlockLayer getLayer() {
        return currentLayer;
    }

    public void updateToEnergy() {

    }

}
