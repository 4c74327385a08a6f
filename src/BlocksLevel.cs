/*
 * Builds a set of nested square rings of cells (BlockLayer objects) around the origin, where ring
 * index equals max(|x|, |y|) minus one. init works out the ring count from how many rings were
 * generated before, starts inner rings partly cleared by a factor, and sums their energy.
 * addNewResources later refills every ring and may add an outer ring. A running generatedLayers
 * count raises allowedLevel, which is passed to each ring. Lookups, random targeting and damage
 * all walk rings from the inside out.
 */
using System.Collections.Generic;
using UnityEngine;

public class BlocksLevel : MonoBehaviour {

    protected List<BlockLayer> layers = new List<BlockLayer>();
    public GameObject layerPrefab;
    protected Board currentBoard;
    protected float cellScale;
    protected int generatedLayers;
    protected int allowedLevel;

    protected Vector3 initialPos;
    protected List<Cell> cellPrefabs;

    /// <summary>
    /// init replaces this with the Board's array (the same array object); when allowedLevel is i
    /// and generatedLayers reaches entry i, allowedLevel moves to i + 1.
    /// </summary>
    protected int[] alloweLevelIncrease = new int[] { 2, 6, 15, 25, 33, 45, 57, 70, 85, 100, 120 };
    /// <summary>
    /// Thresholds on levelChanges at which one more ring is added, used in order through
    /// addLaysIndex, first by calculateLayersNumber and then by checkAddNewLayer.
    /// </summary>
    protected int[] addLayersNumbers = new int[] { 2, 5, 9, 15, 22, 34 };
    protected int maxLayers = 8;
    protected int addLaysIndex = 0;
    protected float totalEnergy;

    protected int levelChanges = 0;

    /// <summary>
    /// Board calls this once, right after it instantiates the level. factor is compared with
    /// cumulative shares of 1 / numberOfLayers to decide how far each ring starts cleared.
    /// </summary>
    public void init(List<Cell> cellPrefs, int numberInLayer, Vector3 initialP, float cellSize, int layersPassed, Board br, float factor) {
        alloweLevelIncrease = br.alloweLevelIncrease;
        cellPrefabs = cellPrefs;
        initialPos = initialP;
        currentBoard = br;
        cellScale = cellSize;
        Vector3 pos = initialPos;
        // Each ring starts one cell further up and to the left and is two cells wider (res), so
        // rings of side 3, 5, 7 and so on nest around the origin.
        Vector3 offset = new Vector3(-cellSize, cellSize, 0);
        generatedLayers = layersPassed;
        Debug.Log("HAS GENERATED LAYERS: " + generatedLayers);
        int numberOfLayers = calculateLayersNumber(generatedLayers);

        checkAllowedLevelChage();

        int res = 0;

        float factorLayer = 1f / numberOfLayers;

        float factorCalculator = factorLayer;

        float layerStartFactor = 0;

        // Set directly, after the threshold check above has already run.
        if (GameEngine.instance.playerVals.allItems) {
            allowedLevel = 10;
        }

        Debug.Log("Creating with layers: " + numberOfLayers);
        for (int a = 0; a < numberOfLayers; a++) {
            float percInClear = 0;
            
                // With 4 rings and factor 0.6, rings 0 and 1 reach their cumulative shares (0.25,
                // 0.5) and are fully cleared. Ring 2 gets (0.6 - 0.5) / 0.25 = 0.4, and ring 3 is
                // clamped to 0. addLayer receives 1 minus this, giving 0, 0, 0.6 and 1.
                if (factor - factorCalculator >= 0) {
                    percInClear = 1;    
                } else {
                    percInClear = Mathf.Max(0, (factor - layerStartFactor)/ factorLayer);
                }
                Debug.Log("LAYERS FACTOR: " + percInClear);
                addLayer(cellPrefabs, pos, cellSize, numberInLayer + res, 1 - percInClear, a, allowedLevel);
            
        
            pos += offset;
            res += 2;
            layerStartFactor = factorCalculator;
            factorCalculator += factorLayer;



            // The outermost ring is left out of totalEnergy; the others count at full energy, so a
            // restored, partly cleared board keeps the level's full total.
            if (a < numberOfLayers - 1) {
                totalEnergy += layers[a].getInitialEnergy();
            }
            
        }

    }

    public float getTotalEnergy() {
        return totalEnergy;
    }

    /// <summary>
    /// Replays earlier rounds to find the ring count. Each round subtracts the current count and
    /// bumps levelChanges; on reaching the next addLayersNumbers entry, the count grows and one
    /// extra unit is subtracted. For 10: 10 to 6, then 6 to 2 (threshold 2 is reached, count
    /// becomes 5, 2 to 1), then 1 to -4, giving 5 rings. Zero gives 4. Leaves levelChanges and
    /// addLaysIndex where checkAddNewLayer continues from.
    /// </summary>
    protected int calculateLayersNumber(int generatedLayers) {
        int layersNumber = 4;
        int numberOfLayersRes = 0;
        levelChanges = 0;
        addLaysIndex = 0 ;
        while (generatedLayers > 0) {
            generatedLayers -= layersNumber;
            levelChanges++;
            

            if (addLaysIndex < addLayersNumbers.Length - 1 && addLayersNumbers[addLaysIndex] <= levelChanges && layersNumber < maxLayers) {
                addLaysIndex++;
                layersNumber++;
                Debug.Log("Increasing layers " + layersNumber);
                generatedLayers--;
            } else {
            }

        }

        return layersNumber;
    }

    public Board getBoard() {
        return currentBoard;
    }

    public bool isCleared() {
        for (int a = 0; a < layers.Count; a++) {
            if (!layers[a].isCleared()) {
                return false;
            }
        }

        return true;
    }

    public BlockLayer getLastLayer() {
        return layers[layers.Count - 1];
    }

    public BlockLayer getAlmostLastLayer() {
        return layers[layers.Count - 2];
    }

    /// <summary>
    /// Refills each ring at the current allowedLevel and counts one generated ring per ring. This
    /// can raise allowedLevel mid-loop, so outer rings may be refilled at a higher level. Returns
    /// true only when a new outer ring was appended.
    /// </summary>
    public bool addNewResources() {
        bool created = false;
        totalEnergy = 0;
        levelChanges++;
        CellModel.currentAnims = 0;
        for (int a = 0; a < layers.Count; a++) {
            layers[a].generateNewResources(allowedLevel);
            if (a < layers.Count - 1) {
                totalEnergy += layers[a].calculateEnergy();
            }

            generatedLayers++;
            checkAllowedLevelChage();

        }

        if (checkAddNewLayer()) {
            // The old last ring becomes an inner ring, so its energy joins the total; the new
            // outermost ring is not counted.
            totalEnergy += layers[layers.Count - 1].calculateEnergy();
            Vector3 offset = new Vector3(-cellScale, cellScale, 0);
            Vector3 pos = initialPos + offset * layers.Count;
            int addedNumbers = layers[layers.Count - 1].getNumber() + 2;
            addLayer(cellPrefabs, pos, cellScale, addedNumbers, 1, layers.Count, allowedLevel);
            return true;
        }

        return false;
    }

    protected bool checkAddNewLayer() {
        if (layers.Count < maxLayers && addLaysIndex < addLayersNumbers.Length - 1 && levelChanges >= addLayersNumbers[addLaysIndex]) {
            addLaysIndex++;
            return true;

        }

        return false;
    }

    public int getGeneratedLayers() {
        return generatedLayers;
    }

    protected void checkAllowedLevelChage() {
        // Can advance several steps at once: from 0 with generatedLayers 7 and thresholds 2, 6,
        // 15, it passes 2 and 6 and stops at 2.
        while (allowedLevel < alloweLevelIncrease.Length - 1 && generatedLayers >= alloweLevelIncrease[allowedLevel]) {
            allowedLevel++;
        }
    }

    public Cell getCellForPosition(Vector3 pos, bool all) {
        // A position at (-2, 1) gives 2, so ring index 1 (side 5). Positions rounding to 0 give
        // index -1 and return null.
        float maxNumber = Mathf.Max(Mathf.Abs(pos.x), Mathf.Abs(pos.y));
        int index = (int)Mathf.Round(maxNumber) - 1;

        if (index >= 0 && layers.Count > index) {
            return layers[index].getCellAtPosition(pos, all);
        }

        return null;
    }

    public Cell getRandomCell(int hitStrength, Vector3 srcpos) {

        Cell foundCell = null;
        bool exactValue = true;
        bool checkUsed = true;

        // Runs once, with a == 1, so exactValue is always false and checkUsed is always false.
        for (int a = 1; a < 2; a++) {

            exactValue = (a == 0);
            checkUsed = false;


            for (int b = 0; b < layers.Count; b++) {
                if (!layers[b].isCleared()) {
                    BlockLayer l = layers[b];
                    // A ring more than half cleared hands the search to the next ring half of the
                    // time, but only when that ring still has uncleared cells.
                    if (layers[b].isMoreThanHalfCleared() && b < layers.Count - 1 && !layers[b + 1].isCleared() && Random.value > 0.5f) {
                        l = layers[b + 1];
                    }
                    foundCell = l.getRandomCell(hitStrength, exactValue, checkUsed, srcpos);
                    if (foundCell != null) {
                        return foundCell;
                    }
                }
            }
        }



        return null;
    }

    public void clear() {
        for (int a = 0; a < layers.Count; a++) {
            layers[a].clear();
        }
    }

    /// <summary>
    /// Only the innermost ring with an energy factor above zero takes the damage; if none has one,
    /// nothing happens.
    /// </summary>
    public void addDemage(float ff) {
        for (int a = 0; a < layers.Count; a++) {
            float factor = layers[a].getEnergyFactor();
            if (factor > 0) {
                layers[a].applyDemage(ff);
                return;
            }
        }
    }

    public AquariumData getAquarium() {
        return currentBoard.getAquarium();
    }

    public int getCellsNumber() {
        return layers[0].getNumber();
    }

    public float getScale() {
        return cellScale;
    }

    public int getLayers() {
        return layers.Count;
    }

    public BlockLayer getLayer(int ind) {
        return layers[ind];
    }

    public BlockLayer getNextLayer(BlockLayer lay) {
        int ind = layers.IndexOf(lay);
        if (ind < layers.Count - 1) {
            return layers[ind + 1];
        } else {
            return null;
        }
    }

    public float getEnergyFactor() {
        float sum = 0;
        for (int a = 0; a < layers.Count; a++) {
            sum += layers[a].getEnergyFactor();
        }
        Debug.Log("TOTAL LEVEL ENER: " + sum);
        return sum / layers.Count;

    }

    /// <summary>
    /// Each call counts as one generated ring and may raise allowedLevel for later rings; the ring
    /// being built keeps the level passed in.
    /// </summary>
    protected void addLayer(List<Cell> cellPrefabs, Vector3 pos, float cellS, int num, float clearFactor, int index, int allowedLev) {
        Debug.Log("Add layer " + clearFactor);
        GameObject layerObj = Instantiate(layerPrefab);
        BlockLayer layer = layerObj.GetComponent<BlockLayer>();
        layers.Add(layer);
        layer.transform.parent = transform;
        layer.init(cellPrefabs, num, cellS, pos, this, clearFactor, index, allowedLev);
        generatedLayers++;
        checkAllowedLevelChage();
    }

}
