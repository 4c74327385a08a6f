/*
 * Registers every spawned creature, both by its data id and in one flat list, and passes their
 * hits, deaths, merges and trips to the base on to Board and GameEngine. It also cycles the buy
 * multiplier, speeds up part of the creatures on each shake, and adds up the energy collected.
 * inBaseHeroes is checked against fishesList to tell when every creature is home. That triggers a
 * pending base upgrade, or new resources once the level is cleared. Call init before the board is
 * used.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Environment : MonoBehaviour {

    public Board board;

    // fish stuff
    protected Dictionary<int, List<Fish>> fishes = new Dictionary<int, List<Fish>>();
    protected List<Fish> fishesList = new List<Fish>();
    /// <summary>
    /// Creatures now at the base. Its count against fishesList.Count means all are home.
    /// </summary>
    protected List<Fish> inBaseHeroes = new List<Fish>();

    public Shaker shakerHandler;
    protected int multiplierIndex;
    protected int[] buyMultipliers = new int[] { 1, 2, 5, 10, 25, 50, 100 };

    protected float initialBackScale;

    protected int currentCounter;

    protected BlockLayer maxLayer;

    // speed
    protected int fishesSpeedPerHit = 50;

    public AquariumData aquariumData;
    protected bool inited;

    protected float newFactor;

    protected bool scalling;

    protected bool canUpgradeBase;

    /// <summary>
    /// Creatures are put on layer 9 when collisions are on and layer 11 when off, through
    /// setFishCollisions.
    /// </summary>
    protected int fishLay1 = 9;
    protected int fishLay2 = 11;

    public float getEnergyFactor() {
        // Fraction of the level's total energy collected so far. For example, 50 of 200 gives
        // 0.25.
        return energyAchieved / board.getBlockLevel().getTotalEnergy();
    }

    protected float energyAchieved;
    public SmokManager smokManager;

    protected float currentFishScale = 1f;

    // Use this for initialization
    public virtual void init(int startLevel, float clearFactor, AquariumData aq) {
        aquariumData = aq;
        board.init(startLevel, clearFactor, aq);
        inited = true;
    }

    public Dictionary<int, List<Fish>> getFishes() {
        return fishes;
    }
    
    public bool isInited() {
        return inited;
    }

    public void setFishCollisions(bool cols) {
        for (int i = 0; i < fishesList.Count; i++) {
            GameEngine.SetLayerRecursively(fishesList[i].gameObject, cols ? fishLay1 : fishLay2);
        }
    }

    public void switchMultiplier() {
        multiplierIndex++;
        alignMultiplier();
    }

    public void alignMultiplier() {
        // Indices 0 and 1 are never reset for cost. From index 2 on, an index the player cannot
        // afford goes back to 0, so with x5 unaffordable the cycle is x1, x2, x1. Going past the
        // end also wraps to 0.
        if (multiplierIndex > 1 && multiplierIndex < buyMultipliers.Length && !canBuyAnyFishes(getBuyMultiplier())) {
            multiplierIndex = 0;
        }

        if (multiplierIndex > buyMultipliers.Length - 1) {
            multiplierIndex = 0;
        }
    }

    public void handleLevelIncreased(int newLevel) {

        // When smoke is created, the dragon attack check runs 2 s later.
        if (smokManager.checkCreateSmok(newLevel, board)) {
            StartCoroutine(scheduledCheckDragonAttack(2f));
        }
    }

    public Fish getDragonDefender() {

        // Only the first creature of each kind is checked.
        foreach (KeyValuePair<int, List<Fish>> pair in fishes) {
            if (pair.Value.Count > 0) {
                Fish f = pair.Value[0];
                if (f.isDragonDefender()) {
                    return f;
                }
            }
        }

        return null;
    }

    IEnumerator scheduledCheckDragonAttack(float time) {
        yield return new WaitForSeconds(time);
        GameEngine.instance.checkDragonAttack(null);
    }
    

    protected bool canBuyAnyFishes(int multi) {
        return GameEngine.instance.canBuyAnyWithMultiplier(multi);
    }

    public int getBuyMultiplier() {
        return buyMultipliers[multiplierIndex];
    }

    /// <summary>
    /// The creature is parented to the board and registered in both collections before start runs.
    /// A defender at once sets off the dragon check.
    /// </summary>
    public void spawnFish(GameObject fishPrefab, FishData fi, Vector3 pos, bool canRunBooster = false, float delTime = 0f) {
        GameObject go1 = GameObject.Instantiate(fishPrefab);
        Fish fi1 = go1.GetComponent<Fish>();

        fi1.transform.parent = board.transform;
        fi1.transform.position = pos;

        if (!fishes.ContainsKey(fi.dataId)) {
            fishes.Add(fi.dataId, new List<Fish>());
        }

        fishes[fi.dataId].Add(fi1);
        fishesList.Add(fi1);

        fi1.start(1, fi, this, canRunBooster, delTime);

        if (fi1.isDragonDefender()) {
            GameEngine.instance.checkDragonAttack(fi1);
        }
    }

    /// <summary>
    /// Walks backwards through fishesList in blocks of fishesSpeedPerHit, carrying on from where
    /// the last shake stopped. With 120 creatures, shakes update 119..70, then 69..20, then wrap.
    /// With 10 creatures the wrap repeats inside a single shake, so each creature is updated five
    /// times.
    /// </summary>
    public void handleShake() {
        shakerHandler.performShake();

        if (currentCounter <= 0) {
            currentCounter = fishesList.Count - 1;
        }

        // Clamped because creatures may have been removed since the last shake.
        currentCounter = Mathf.Min(fishesList.Count - 1, currentCounter);
        for (int i = 0; i < fishesSpeedPerHit; i++) {
            if (currentCounter - i < 0) {
                currentCounter = fishesList.Count - 1 + i;
            }

            // Still negative after wrapping means the list is empty, so stop.
            if (currentCounter - i < 0) {
                break;
            }

            if (fishesList[currentCounter - i] != null) {
                fishesList[currentCounter - i].updateSpeed();
            }
        }
        // May go negative. The reset above then starts the next shake from the end of the list.
        currentCounter = currentCounter - fishesSpeedPerHit;
    }

    public void resetEnergyAchieved() {
        energyAchieved = 0f;
    }

    public void handleEnvironment() {
        shakerHandler.handleShaker();

        checkNeedRespawnResources();
    }

    public float getCurrentSpeedFactor() {
        return shakerHandler.getCurrentSpeedFactor();
    }

    public int getFishesNumber() {
        return fishesList.Count;
    }

    public Vector3 performMerge(FishData f1, FishData f2, bool sc) {
        List<Fish> fis = new List<Fish>();
        // Needs one creature of each kind, two when both kinds are the same. A kind never spawned
        // has no key, so the indexer throws instead of returning null.
        List<Fish> l1 = fishes[f1.dataId];
        List<Fish> l2 = fishes[f2.dataId];
        if (l1 == null || l1.Count < (f1 == f2 ? 2 : 1) || l2.Count < 1) {
            return Vector3.zero;
        }

        fis.AddRange(l1);

        Fish f11 = getRandomFish(fis);
        // The second pick comes from f2's kind, without the first creature so it cannot be picked
        // twice.
        fis = new List<Fish>(l2);
        fis.Remove(f11);
        Fish f22 = getRandomFish(fis);

        // Only this method takes the pair out of both collections. The protected overload updates
        // the player's counts and starts the tweens.
        l1.Remove(f11);
        l2.Remove(f22);
        fishesList.Remove(f11);
        fishesList.Remove(f22);

        return performMerge(f11, f22, sc);
    }

    public void handleDied(Fish f1, bool immediate = false) {

        // Expects that a creature of this kind was spawned here, so that its key exists.
        List<Fish> l1 = fishes[f1.fishData.dataId];
        l1.Remove(f1);
        fishesList.Remove(f1);
        GameEngine.instance.playerVals.decreaseFish(f1.fishData.dataId);

        if (immediate) {
            f1.killImmediate();
        }
        else {
            f1.handleDied();
        }
    }

    public bool willSpawnFirstFish() {
        // True when there are no creatures, or when the only one is of kind 0.
        return (fishesList.Count == 1 && fishesList[0].fishData.dataId == 0) || fishesList.Count == 0;
    }

    protected Vector3 performMerge(Fish f1, Fish f2, bool sc) {

        float yShift = -0.6f;
        // Both creatures tween to the base's destination x, at the fixed height -0.6 and the depth
        // the board gives for it. The point is returned to the caller.
        Vector3 posTo = new Vector3(board.getCurrentBase().baseDestPosition.position.x, yShift,
            board.getZPos(yShift));

        GameEngine.instance.playerVals.decreaseFish(f1.fishData.dataId);
        GameEngine.instance.playerVals.decreaseFish(f2.fishData.dataId);
        f1.mergeTo(posTo, sc);
        f2.mergeTo(posTo, sc);

        return posTo;
    }

    protected Fish getRandomFish(List<Fish> fis) {
        // Random.Range with ints leaves out the upper bound, so any index is valid for a list that
        // is not empty.
        int index = Random.Range(0, fis.Count);
        return fis[index];
    }

    public void fitCameraImmediate() {
        // Each step is null-checked, so nothing happens until the level and its layers exist. The
        // camera snaps at once, unlike the eased fit in generateNewResources.
        BlocksLevel currentLevel = board.getBlockLevel();
        if (currentLevel != null) {
            Debug.Log("Initiating get outer " + Time.time);
            BlockLayer almostLastLayer = currentLevel.getAlmostLastLayer();

            if (almostLastLayer != null) {
                Cell firstCell = almostLastLayer.getFirstCell();
                if (firstCell != null) {
                    GameEngine.instance.fitCameraToTransform(firstCell.transform, true);
                }
            }
        }
    }

    protected bool upgradingBase;
    protected bool shouldGoFromBase;

    public void goAllToBaseForUpgrade() {
        // While this is set, checkNeedRespawnResources does nothing. goAllFromBase clears it.
        upgradingBase = true;
        for (int i = 0; i < fishesList.Count; i++) {
            fishesList[i].goToBaseForUpgrade();
        }
    }

    public void goAllToBase() {
        Debug.Log("ALL GO TO BASE " + Time.time);
        for (int i = 0; i < fishesList.Count; i++) {
            fishesList[i].goBackToBase(false);
        }
    }

    public void goAllFromBase() {
        upgradingBase = false;
        // Departures are staggered by 0.03 s, so the tenth creature waits 0.27 s.
        float delay = 0f;
        float increment = 0.03f;

        for (int i = 0; i < fishesList.Count; i++) {
            fishesList[i].setReadyForWork(delay);
            delay += increment;
        }
    }

    public bool isScalling() {
        return scalling;
    }

    protected void updateSpeed() {
        for (int i = 0; i < fishesList.Count; i++) {
            fishesList[i].updateSpeed();
        }
    }

    public float getCurrentFishScale() {
        float ret = 1f;

        // Only the first creature of each kind is sampled. minScale is used only to find that no
        // creatures were found.
        float minScale = float.MaxValue;
        float maxScale = float.MinValue;
        float curScale;
        foreach (KeyValuePair<int, List<Fish>> pair in fishes) {
            if (pair.Value != null) {
                if (pair.Value.Count > 0) {
                    curScale = pair.Value[0].fishData.fishRelativeScale;
                    if (curScale < minScale) {
                        minScale = curScale;
                    }
                    if (curScale > maxScale) {
                        maxScale = curScale;
                    }
                }
            }
        }

        if (minScale == float.MaxValue) {
            minScale = 1f;
            maxScale = 1f;
        }

        // The largest relative scale shrinks everything. A max of 8 gives 8^-0.3, about 0.536,
        // which is then divided by the board's x scale.
        float ssc = Mathf.Pow(1 / maxScale, 0.3f);
        Debug.Log("SCALE SCOPE: " + ssc);

        ret = (ssc / board.transform.localScale.x) * currentFishScale;

        return ret;
    }

    public void handleFishHitted(Fish fish, Cell cl) {
        BlocksLevel level = cl.getLayer().getBlockLevel();
        GameEngine.instance.handleFishHit(fish, cl);
    }

    public void setCanUpgradeBase() {
        canUpgradeBase = true;
    }

    public void handleHeroInBase(Fish fi, bool shouldUpgradeBase = false) {
        // The resource is deposited and credited before the creature counts as home.
        if (fi.hasResource()) {
            addResource(fi);

            GameEngine.instance.onResourceGot(fi);
        }

        // The Contains check keeps one creature from being counted twice.
        if (!inBaseHeroes.Contains(fi)) {
            inBaseHeroes.Add(fi);
        }

        // A requested upgrade starts once, when the last creature arrives home (called for the
        // upgrade, or back late from fighting the dragon).
        if (canUpgradeBase && inBaseHeroes.Count >= fishesList.Count) {
            canUpgradeBase = false;
            upgradeBase();
        }
    }

    public bool isUpgradingBase() {
        return upgradingBase;
    }

    public void upgradeBase() {
        board.upgradeBase();
    }

    public void increaseEnergyAchieved(float ener) {
        energyAchieved += ener;
    }

    public void addResource(Fish fi) {
        Transform ent = fi.getResource();
        Resource res = ent.GetComponent<Resource>();

        // Energy is taken from the resource's own currentEnergy before it goes to the base.
        energyAchieved += res.currentEnergy;

        Base crBase = board.getCurrentBase();
        crBase.addResource(ent, fi);
    }

    public void addResource(Cell cl, float val) {
        Base crBase = board.getCurrentBase();
        // A resource made straight from a cell is passed to the base with no owning creature.
        GameObject ent = cl.createResource(val);

        energyAchieved += val;
        crBase.addResource(ent.transform, null);
    }

    public void checkNeedRespawnResources() {
        // Runs from handleEnvironment. It does nothing during an upgrade, or while any creature is
        // away from the base.
        if (!upgradingBase && inBaseHeroes.Count >= fishesList.Count) {
            onNeedGenerateResources();
        }
    }

    public void handleHeroLeftBase(Fish fi) {
        if (inBaseHeroes.Contains(fi)) {
            inBaseHeroes.Remove(fi);
        }
    }

    public void onNeedGenerateResources() {
        BlocksLevel currentLevel = board.getBlockLevel();

        // New resources are made and creatures sent out only after the current level is cleared.
        if (currentLevel.isCleared()) {
            Debug.Log("LEVEL IS CLEARED!");
            generateNewResources(false, currentLevel);
            goAllFromBase();
        }
    }

    public bool generateNewResources(bool clearEnergy, BlocksLevel lev = null) {
        bool isNewLayer = false;

        if (lev == null) {
            lev = board.getBlockLevel();
        }

        // Saves the generated layers before adding resources. When a new layer is added, the
        // camera eases to the first cell of the layer before the last one.
        GameEngine.instance.playerVals.saveLayersForWorld(aquariumData.dataId, lev.getGeneratedLayers());
        if (lev.addNewResources()) {
            BlockLayer lastHiddenLayer = lev.getAlmostLastLayer();
            GameEngine.instance.fitCameraToTransform(lastHiddenLayer.getFirstCell().transform, false);
            isNewLayer = true;
        }

        // The caller decides whether to reset energy. onNeedGenerateResources keeps it.
        if (clearEnergy) {
            energyAchieved = 0f;
        }

        // After that, energy, play time and the board are saved every time, whether or not a layer
        // was added.
        GameEngine.instance.recordCurrentEnergy(true);
        GameEngine.instance.playerVals.storeLastPlayTime();
        GameEngine.instance.playerVals.saveBoard();

        return isNewLayer;
    }
}
