/*
 * A base on the board. It records the cells it covers and their neighbours that must be cleared.
 * It shows an energy bar that drains toward zero and animates incoming resources. It can also play
 * a collapse-and-regrow model animation around an upgrade.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class Base : MonoBehaviour {

    public Transform baseDestPosition;
    protected Board board;
    public Transform model;
    protected EnergyBar energyBar;
    protected float totalEnergy;
    protected float currentEnergy;
    protected List<Transform> resources = new List<Transform>();
    protected float speed = 10;

    public Vector2[] baseCells = new Vector2[] { new Vector2(0, 0) };
    public bool clearAround = true;
    public List<Vector2> toClearCells = new List<Vector2>();
    protected float timberYDiff = 0.1f;

    public void init(Board br) {
        board = br;
        // Each base cell adds itself and its eight neighbours, without duplicates. A single cell
        // at (0,0) yields the nine cells from (-1,-1) to (1,1).
        if (clearAround) {
            for (int i = 0; i < baseCells.Length; i++) {
                for (int k = -1; k < 2; k++) {
                    for (int m = -1; m < 2; m++) {
                        Vector2 v = baseCells[i] + new Vector2(k, m);
                        if (!toClearCells.Contains(v)) {
                            toClearCells.Add(v);
                        }
                    }
                }
            }
        }
    }

    public void addProgressBar(EnergyBar progressBar, float totalEn) {
        energyBar = progressBar;
        totalEnergy = totalEn;
        // The total is clamped to at least 1, so the energy ratio never divides by zero.
        if (totalEnergy < 1) {
            totalEnergy = 1;
        }
        currentEnergy = totalEnergy;
        energyBar.transform.parent = transform;
        energyBar.transform.position = transform.position + new Vector3(0, 1.5f, -3);
        energyBar.updateEnergy(currentEnergy / totalEnergy);
    }

    /// <summary>
    /// Energy is clamped at zero. The return is true once it is used up.
    /// </summary>
    public bool decreaseEnergy(float val) {
        currentEnergy -= val;
        if (currentEnergy <= 0) {
            currentEnergy = 0;
        }
        energyBar.updateEnergy(currentEnergy / totalEnergy);
        return currentEnergy <= 0;
    }

    /// <summary>
    /// Each stored resource flies to the base after a random delay of up to 0.5 s and then shrinks.
    /// The model flattens at 0.9 s. The returned 1.4 s is the length of the whole animation.
    /// </summary>
    public float startUpgrade() {
        float maxDelta = 0;
        for (int i = 0; i < resources.Count; i++) {
            float delta = Random.value * 0.5f;
            if (delta > maxDelta) {
                maxDelta = delta;
            }
            resources[i].DOMove(transform.position - Vector3.forward * 0.0001f, 0.2f).SetDelay(delta).SetEase(Ease.Linear);
            resources[i].DOScale(Vector3.zero, 0.2f).SetDelay(delta + 0.1f).SetEase(Ease.Linear);
        }

        model.DOScale(new Vector3(1f, 0, 1f), 0.2f).SetDelay(0.9f).SetEase(Ease.Linear);
        return 1.4f;
    }
    public void showModel() {
        // The world scale is read before flattening, and the local scale is tweened back to it.
        Vector3 sc = model.lossyScale;
        model.localScale = new Vector3(1f, 0, 1f);
        model.DOScale(sc, 0.2f).SetEase(Ease.Linear);
    }

    public void addResource(Transform tr, Fish fi = null) {
        Vector3 pos = Vector3.zero;
        // When the board shows resources, the target is the given fish's model or a point 0.7 to
        // 0.8 short of the nearest base cell. Otherwise the target is just above that cell.
        if (board.showResources) {
            if (fi != null) {
                pos = fi.model.transform.position;
            }
            else {
                pos = getRandomTimberPosition(tr.position);
                Vector3 diff = pos - tr.position;
                diff.Normalize();
                pos = pos - diff * (0.7f + Random.value * 0.1f) + Vector3.up * 0.3f;
            }
            pos = new Vector3(pos.x, pos.y, board.getZPos(pos.y));
        }
        else {
            pos = getRandomTimberPosition(tr.position);
            pos = pos + Vector3.up * 0.3f;
            pos = pos - Vector3.forward * 0.1f;
        }

        tr.parent = transform;

        // Travel time is distance divided by speed, so 5 units take 0.5 s.
        float tM = Vector3.Distance(tr.position, pos) / speed;

        tr.DOMove(pos, tM).SetEase(Ease.Linear);
        if (!board.showResources) {
            tr.DOScale(Vector3.zero, 0.1f).SetDelay(tM).SetEase(Ease.Linear);
            Destroy(tr.gameObject, tM + 0.1f);
        }
        else {
            // Shown resources are kept, up to 100. Beyond that the oldest is destroyed.
            resources.Add(tr);
            if (resources.Count > 100) {
                Transform oldest = resources[0];
                resources.RemoveAt(0);
                Destroy(oldest.gameObject);
            }
        }
    }

    /// <summary>
    /// The choice has no randomness: it takes the base cell nearest to srcPos, read as z = 0, and
    /// offsets it 0.3 down.
    /// </summary>
    public Vector3 getRandomTimberPosition(Vector3 srcPos) {
        Vector3 offset = new Vector3(0, -0.3f, 0);
        float minDist = Mathf.Infinity;
        Vector3 v = Vector3.zero;
        for (int i = 0; i < baseCells.Length; i++) {
            float dist = Vector3.Distance(srcPos, baseCells[i]);
            if (dist < minDist) {
                minDist = dist;
                v = baseCells[i];
            }
        }
        return v + offset;
    }

    /// <summary>
    /// x falls within half a unit of the cell centre. y falls on one side of the centre, between
    /// 0.1 and 0.5 away from it, and z comes from the board for that y.
    /// </summary>
    protected Vector3 getRandomPositionInCell(Vector2 cellP, bool upPart) {
        float x = Random.Range(cellP.x - 0.5f, cellP.x + 0.5f);
        float y = 0;
        if (upPart) {
            y = Random.Range(cellP.y - 0.5f, cellP.y - timberYDiff);
        }
        else {
            y = Random.Range(cellP.y + timberYDiff, cellP.y + 0.5f);
        }
        return new Vector3(x, y, board.getZPos(y));
    }
}
