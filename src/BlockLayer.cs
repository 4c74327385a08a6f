/*
 * Builds one square ring of cells, the border of an n by n grid, for a blocks level. It keeps two
 * lists: every cell, and the cells still to clear. Cells report clearing through onCellCleared,
 * which drives isCleared and the half-cleared test. Energy sums over cells give a factor relative
 * to the energy recorded at build or respawn time. Prefab choice is limited by an allowed level
 * set before any cell is spawned.
 */
using System.Collections.Generic;
using UnityEngine;

public class BlockLayer : MonoBehaviour {
    protected int number;
    protected int layersNum;
    protected float cellSize;
    protected BlocksLevel blocksLevel;
    protected List<Cell> cells = new List<Cell>();
    protected List<Cell> cellsToClear = new List<Cell>();
    protected float initialEnergy;
    protected int layerIndex;
    protected List<Cell> toRandom = new List<Cell>();
    protected List<Cell> cellPrefabs;
    protected int allowedCellLevel;

    public void init(List<Cell> cellPrefs, int elems, float cellS, Vector3 firstPos, BlocksLevel blev, float clearFactor, int index, int allowedLevel) {
        cellPrefabs = cellPrefs;
        // The allowed level must be applied first, because getCellPrefab draws from the list it
        // builds.
        initForAllowedLevel(allowedLevel);
        layerIndex = index;
        number = elems;
        cellSize = cellS;
        blocksLevel = blev;
        Vector3 pos = firstPos;
        Vector3 p2 = firstPos + Vector3.down * (number - 1) * cellSize;
        Vector3 diff = cellSize * Vector3.right;
        // The top and bottom rows get n cells each and the side columns n - 2 each, so n of 4
        // yields 12 cells.
        for (int i = 0; i < number; i++) {
            spawnCell(getCellPrefab(), pos, cellSize, clearFactor, i == 0);
            spawnCell(getCellPrefab(), p2, cellSize, clearFactor);
            pos = pos + diff;
            p2 = p2 + diff;
        }

        pos = firstPos + Vector3.down * cellSize;
        p2 = pos + Vector3.right * (number - 1) * cellSize;
        diff = cellSize * Vector3.down;
        for (int k = 0; k < number - 2; k++) {
            spawnCell(getCellPrefab(), pos, cellSize, clearFactor);
            spawnCell(getCellPrefab(), p2, cellSize, clearFactor);
            pos = pos + diff;
            p2 = p2 + diff;
        }
        calculateInitialEnergy();
    }

    /// <summary>
    /// The default energies summed here are the baseline used by getEnergyFactor.
    /// </summary>
    protected void calculateInitialEnergy() {
        initialEnergy = 0;
        for (int i = 0; i < cells.Count; i++) {
            initialEnergy += cells[i].getDefaultEnergy();
        }
    }

    public float calculateEnergy() {
        float val = 0;
        for (int i = 0; i < cells.Count; i++) {
            val += cells[i].getEnergy();
        }
        return val;
    }

    /// <summary>
    /// A cell replaces the current pick only when it is neither further right nor higher. Ties go
    /// to the later cell.
    /// </summary>
    public Cell getBottomLeftCell() {
        Cell cl = cells[0];
        for (int i = 1; i < cells.Count; i++) {
            if (cells[i] != null) {
                if (cells[i].transform.position.x <= cl.transform.position.x) {
                    if (cells[i].transform.position.y <= cl.transform.position.y) {
                        cl = cells[i];
                    }
                }
            }
        }
        return cl;
    }

    public Cell getTopRightCell() {
        Cell cl = cells[0];
        for (int i = 1; i < cells.Count; i++) {
            if (cells[i] != null) {
                if (cells[i].transform.position.x >= cl.transform.position.x) {
                    if (cells[i].transform.position.y >= cl.transform.position.y) {
                        cl = cells[i];
                    }
                }
            }
        }
        return cl;
    }

    /// <summary>
    /// The tracking list is emptied so that only freshly spawned cells must be cleared again. The
    /// energy baseline is then recomputed.
    /// </summary>
    public void generateNewResources(int alloweL) {
        allowedCellLevel = alloweL;
        initForAllowedLevel(allowedCellLevel);
        cellsToClear.Clear();
        // Backwards, so removing a cell does not shift an unvisited one into its slot.
        for (int i = cells.Count - 1; i >= 0; i--) {
            respawnResource(i, cells);
        }

        calculateInitialEnergy();
    }

    /// <summary>
    /// A usable cell is replaced at the same position by a new cell with energy factor 1, and the
    /// old one is hidden. A cell that is not usable is removed from the list.
    /// </summary>
    protected void respawnResource(int index, List<Cell> cells) {
        Cell oldCell = cells[index];
        if (oldCell.isUsable()) {
            Cell newCell = getNewCell(getCellPrefab(), cells[index].transform.position, 1f, cellSize);
            cells[index] = newCell;
            oldCell.hide();
            cellsToClear.Add(newCell);
        }
        else {
            cells.Remove(oldCell);
        }
    }

    public void onCellCleared(Cell cl) {
        if (cellsToClear.Contains(cl)) {
            cellsToClear.Remove(cl);
        }
    }

    protected void initForAllowedLevel(int lev) {
        allowedCellLevel = lev;
        toRandom = new List<Cell>();
        // Takes prefab indices 0 through lev inclusive, limited to the prefab count. Level 2 with
        // five prefabs allows the first three.
        for (int i = 0; i <= allowedCellLevel && i < cellPrefabs.Count; i++) {
            toRandom.Add(cellPrefabs[i]);
        }
    }

    protected GameObject getCellPrefab() {
        int ri = Random.Range(0, toRandom.Count);
        return toRandom[ri].gameObject;
    }

    public bool isCleared() {
        return cellsToClear.Count == 0;
    }

    public bool isMoreThanHalfCleared() {
        // Uses integer division. With 12 cells this is true once fewer than 6 still need clearing.
        return cellsToClear.Count < cells.Count / 2;
    }

    /// <summary>
    /// A match is the first cell whose x and y distances together are under 0.5. all chooses
    /// between every cell and only the cells still to clear.
    /// </summary>
    public Cell getCellAtPosition(Vector3 p, bool all) {
        if (all) {
            for (int i = 0; i < cells.Count; i++) {
                if (Mathf.Abs(cells[i].transform.position.x - p.x) + Mathf.Abs(cells[i].transform.position.y - p.y) < 0.5f) {
                    return cells[i];
                }
            }
        }
        else {
            for (int i = 0; i < cellsToClear.Count; i++) {
                if (Mathf.Abs(cellsToClear[i].transform.position.x - p.x) + Mathf.Abs(cellsToClear[i].transform.position.y - p.y) < 0.5f) {
                    return cellsToClear[i];
                }
            }
        }
        return null;
    }

    public Cell getRandomCell(int hitStr, bool exactValue, bool onlyFree, Vector3 raySrc) {
        if (cellsToClear.Count == 0) {
            return null;
        }
        int toIterateNum = cellsToClear.Count;
        // Random.value can be exactly 1, which would give an index equal to the count. The guard
        // wraps that case to 0.
        int ri = (int)(Random.value * cellsToClear.Count);
        if (ri > cellsToClear.Count - 1) {
            ri = 0;
        }

        // Walks the list once in a circle from the random start. It returns the first usable cell
        // that passes the filters: exact default energy when exactValue is set, and no approaching
        // timber when onlyFree is set.
        while (toIterateNum > 0) {
            if (cellsToClear[ri] != null && cellsToClear[ri].isUsable()) {
                if (exactValue) {
                    if (cellsToClear[ri].getDefaultEnergy() == hitStr) {
                        if (!onlyFree || !cellsToClear[ri].hasApproachingTimber()) {
                            return cellsToClear[ri];
                        }
                    }
                }
                else {
                    if (!onlyFree || !cellsToClear[ri].hasApproachingTimber()) {
                        return cellsToClear[ri];
                    }
                }
            }
            ri++;
            if (ri > cellsToClear.Count - 1) {
                ri = 0;
            }
            toIterateNum--;
        }
        return null;
    }

    public Cell getNonEmptyCell() {
        for (int i = 0; i < cells.Count; i++) {
            if (cells[i] != null) {
                return cells[i];
            }
        }
        return null;
    }

    public float getEnergyFactor() {
        float val = 0;
        for (int i = 0; i < cells.Count; i++) {
            if (cells[i] != null) {
                val += cells[i].getEnergy();
            }
        }
        // Returns remaining energy over the baseline, or 0 when the baseline is below 1.
        if (initialEnergy < 1) {
            return 0;
        }
        return val / initialEnergy;
    }

    /// <summary>
    /// Destroys the cell objects but leaves both lists holding their references.
    /// </summary>
    public void clear() {
        for (int i = 0; i < cells.Count; i++) {
            if (cells[i] != null) {
                Destroy(cells[i].gameObject);
            }
        }
    }

    public void applyDemage(float clearFactor) {
    }

    public float getInitialEnergy() {
        return initialEnergy;
    }

    public BlocksLevel getBlockLevel() {
        return blocksLevel;
    }

    public int getNumber() {
        return number;
    }

    public Cell getFirstCell() {
        return cells.Count > 0 ? cells[0] : null;
    }

    public BlockLayer getOuterLayer() {
        return blocksLevel.getNextLayer(this);
    }

    /// <summary>
    /// Every new cell goes into cells. It is added to cellsToClear only if it does not start out
    /// cleared.
    /// </summary>
    protected Cell spawnCell(GameObject pref, Vector3 pos, float scale, float energyFactor, bool first = false) {
        Cell cl = getNewCell(pref, pos, energyFactor, scale);
        cells.Add(cl);
        if (!cl.isCleared()) {
            cellsToClear.Add(cl);
        }
        return cl;
    }

    protected Cell getNewCell(GameObject pref, Vector3 pos, float energyFactor, float scale) {
        GameObject clon = Instantiate(pref);
        clon.transform.parent = transform;
        Board b = blocksLevel.getBoard();
        // The given z is replaced by the board's depth for the cell's y.
        pos = new Vector3(pos.x, pos.y, b.getZPos(pos.y));
        clon.transform.position = pos;
        Cell cl = clon.GetComponent<Cell>();
        cl.init(this, scale, energyFactor);
        return cl;
    }
}
