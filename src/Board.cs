/*
 * Sets up one board: a 25 by 25 grid of random background tiles, a BlocksLevel of cell rings, and
 * a Base chosen from the player's stored level for this aquarium. Creating a base marks the cells
 * it covers as unusable, so the block level must exist first, as init arranges. An upgrade raises
 * the stored level and spawns timed build particles over the new base's cells. After the upgrade
 * time it swaps in the new base and notifies GameEngine. Particle objects are kept in buildParts
 * so they can be removed on hide, on a new upgrade or on disable.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Board : MonoBehaviour {

    protected int initialBlocks = 2;

    private int defNumberInLayer = 3;

    public List<Cell> cellPrefabs;
    public GameObject blocksLevel;

    private int layersPassed;

    protected BlocksLevel level;
    private AquariumData aquarium;
    private float startScale = 1;

    private int startLevel;

    public List<Base> bases;
    protected Base currentBase;
    public Transform basePosition;
    protected int currentBaseIndex;

    public Transform backgroundPos;
    public List<GameObject> backgroundPrefabs;
    protected int backgroundSize = 25;

    protected Vector3 topLeft = new Vector3(-10, 10, 1);
    protected Vector3 bottomRight = new Vector3(10, -10, -1);

    /// <summary>
    /// After init, BlocksLevel holds this same array, so changes here also change that level's
    /// thresholds.
    /// </summary>
    public int[] alloweLevelIncrease = new int[] { 2, 6, 15, 25, 33, 45, 57, 70, 85, 100, 120 };

    public bool showResources = true;

    public GameObject buildParticles;

    protected List<GameObject> buildParts = new List<GameObject>();

    protected Vector3 savedBackgroundPos;

    /// <summary>
    /// removeFactor goes to BlocksLevel as the share of rings to start cleared; startLevel keeps
    /// the layer count the board began with.
    /// </summary>
    public virtual void init(int layersPass, float removeFactor, AquariumData aq) {
        aquarium = aq;
        float size = 1;
        startScale = size;
        layersPassed = layersPass;
        startLevel = layersPassed;
        int numberInlayer = defNumberInLayer;
        createBackground();
        level = createBlockLevel(size, layersPassed, numberInlayer, removeFactor);
        currentBaseIndex = GameEngine.instance.playerVals.getBaseLevel(aq.dataId);
        createBase(currentBaseIndex);
    }

    public void setBaseIndex(int index) {
        currentBaseIndex = index;
    }

    public Cell getBottomLeftPlayableCell() {
        return level.getAlmostLastLayer().getBottomLeftCell();
    }

    public Cell getTopRightPlayableCell() {
        return level.getAlmostLastLayer().getTopRightCell();
    }

    public Base getCurrentBase() {
        return currentBase;
    }

    public float getZPos(Vector3 pos) {
        return getZPos(pos.y);
    }

    public float getZPos(float y) {
        // Depth from height: y = 5 gives z = 0.05, so lower objects get a smaller z.
        return y / 100f;
    }

    public void upgradeBase() {

        // The value returned by startUpgrade is how long scheduledNewBase waits before swapping
        // bases.
        float time = currentBase.startUpgrade();
        StartCoroutine(scheduledNewBase(time));


    }

    protected GameObject showParticles(Vector3 pos) {
        // Moved 0.2 along negative z and grown from zero scale over 0.1 s.
        pos -= Vector3.forward * 0.2f;
        GameObject createdParts = Instantiate(buildParticles, pos, Quaternion.identity);
        createdParts.transform.parent = transform;
        createdParts.transform.localScale = Vector3.zero;
        createdParts.transform.DOScale(Vector3.one, 0.1f).SetEase(Ease.Linear);
        return createdParts;
    }

    protected IEnumerator scheduledShowParticles(float t, float hideTimeout, Vector3 pos) {
        yield return new WaitForSeconds(t);
        GameObject parts = showParticles(pos);
        buildParts.Add(parts);
        StartCoroutine(scheduledHideParticles(parts, hideTimeout));
    }

    IEnumerator scheduledHideParticles(GameObject obj, float hidet) {
        yield return new WaitForSeconds(hidet);
        hideBuildParts(obj);
    }

    void OnDisable() {
        // Stopping coroutines first keeps pending particle spawns from adding objects after the
        // list is cleared.
        StopAllCoroutines();
        for (int a = 0; a < buildParts.Count; a++) {
            Destroy(buildParts[a]);
        }
        buildParts.Clear();
    }

    protected void hideBuildParts(GameObject obj) {
        if (obj != null) {
            // Only objects still in the list are hidden, so ones already removed by a new upgrade
            // or OnDisable are skipped. A tracked object shrinks after 0.3 s and is destroyed
            // after 1 s.
            if (buildParts.Contains(obj)) {
                buildParts.Remove(obj);
                ParticleSystem parts = obj.GetComponentInChildren<ParticleSystem>();
                parts.Stop();
                obj.transform.DOScale(Vector3.zero, 0.2f).SetDelay(0.3f).SetEase(Ease.Linear);
                Destroy(obj, 1f);
            }
        }
    }

    IEnumerator scheduledNewBase(float time) {
        // The stored level is raised first and then reread; the index used for particles is
        // clamped, so extra upgrades reuse the last base.
        GameEngine.instance.playerVals.increaseBaseLevel(aquarium.dataId);
        currentBaseIndex = GameEngine.instance.playerVals.getBaseLevel(aquarium.dataId);
        int ind = currentBaseIndex;
        if (ind > bases.Count - 1) {
            ind = bases.Count - 1;
        }

        for (int a = 0; a < buildParts.Count; a++) {
            Destroy(buildParts[a]);
        }

        buildParts.Clear();



        for (int a = 0; a < bases[ind].baseCells.Length; a++) {
            Vector2 cellP = bases[ind].baseCells[a];
            // Farther cells start later: a cell at (3, 4) gets 0.5 + 0.6 = 1.1 s, and its
            // particles are hidden 1.1 s after they appear.
            float timeFactor = cellP.magnitude / 10f;
            StartCoroutine(scheduledShowParticles(timeFactor + 0.6f, 1.1f, cellP));
        }


        yield return new WaitForSeconds(time);

        // Passes the unclamped index; getBaseObject does the clamping.
        createBase(currentBaseIndex);
        currentBase.showModel();
        GameEngine.instance.onUpgradeDone();
    }

    public Cell getCellForPosition(Vector3 pos, bool all) {
        return level.getCellForPosition(pos, all);
    }

    public Base getBaseObject(int index) {
        if (index > bases.Count - 1) {
            index = bases.Count - 1;
        }
        GameObject created = Instantiate(bases[index].gameObject);
        return created.GetComponent<Base>();
    }

    /// <summary>
    /// Replaces the current base, then marks every cell listed in toClearCells as unusable,
    /// searching all cells of the level.
    /// </summary>
    protected void createBase(int index) {
        if (currentBase != null) {
            Destroy(currentBase.gameObject);
        }
        currentBase = getBaseObject(index);

        currentBase.transform.parent = transform;
        currentBase.transform.position = basePosition.position;
        currentBase.init(this);

        for (int a = 0; a < currentBase.toClearCells.Count; a++) {
            Vector2 pos = currentBase.toClearCells[a];
            Debug.Log("Trying to clear cell " + pos);
            Cell cell = getCellForPosition(pos, true);
            if (cell != null) {
                Debug.Log("Setting non usable cell for: " + pos + " " + cell);
                cell.setNonUsable();
            }
        }

    }

    public void setBackground(GameObject obj) {
        obj.transform.parent = transform;
        obj.transform.position = savedBackgroundPos;
    }

    public GameObject getBackground() {
        // Records the background position before handing the object out, so setBackground can put
        // it back there; getBackground must be called first.
        savedBackgroundPos = backgroundPos.transform.position;
        return backgroundPos.gameObject;
    }

    protected void createBackground() {

        // Integer division gives 12, so unit tiles cover -12 to 12 on both axes, laid out row by
        // row from the top.
        int startOffset = backgroundSize / 2;
        Vector3 startC = new Vector3(-startOffset, startOffset, backgroundPos.position.z);

        Vector3 currPos = startC;
        for (int a = 0; a < backgroundSize; a++) {
            currPos = startC + a * Vector3.down;
            for (int b = 0; b < backgroundSize; b++) {
                GameObject created = Instantiate(getRandomBack(), currPos, Quaternion.identity);
                created.transform.parent = backgroundPos;
                currPos += Vector3.right;
            }

        }

    }

    protected GameObject getRandomBack() {
        int ind = Random.Range(0, backgroundPrefabs.Count);

        return backgroundPrefabs[ind];
    }

    public Vector3 getBasePosition() {
        return currentBase.baseDestPosition.position;
    }

    public Vector3 getBaseUpgradePosition(Vector3 srcPos) {
        return currentBase.getRandomTimberPosition(srcPos);
    }

    public int getStartLevelIndex() {
        return startLevel;
    }

    public float getStartScale() {
        return startScale;
    }

    public AquariumData getAquarium() {
        return aquarium;
    }

    public BlocksLevel getBlockLevel() {
        return level;
    }

    protected BlocksLevel createBlockLevel(float size, int index, int numberInLayer, float factor) {
        Debug.Log("Creating block with size: " + size);
        GameObject created = Instantiate(blocksLevel);
        BlocksLevel level = created.GetComponent<BlocksLevel>();
        level.transform.parent = transform;
        level.transform.localScale = Vector3.one;
        // Centres the first ring: with size 1 and 3 cells, the offset of 1 puts its top-left cell
        // at (-1, 1).
        float offsetCell = (size) * (numberInLayer - 1) / 2f;
        Vector3 initialPos = new Vector3(-offsetCell, offsetCell, 0);
        level.init(cellPrefabs, numberInLayer, initialPos, size, index, this, factor);
        return level;
    }

}
