/*
 * Counts overlapping activations per booster and recomputes cached effects whenever one starts or
 * ends. These effects are a coin multiplier, a tap multiplier and a dragon-defender flag. The UI
 * handler is told of each change.
 */
using System.Collections.Generic;
using UnityEngine;

public class BoostersContainer : MonoBehaviour {
    public List<BoosterData> boosters;

    public int maxBoosters = 3;

    public BoostersUIHandler uihandler;

    protected bool dragonDefenders;

    protected float coinsMultiplier = 1;

    protected int tapsMultiplier = 1;

    /// <summary>
    /// Maps each booster to its number of overlapping activations; a booster is stopped only when
    /// its count returns to zero.
    /// </summary>
    protected Dictionary<BoosterData, int> activeBoosters = new Dictionary<BoosterData, int>();

    public bool activateBooster(BoosterData booster, float time) {


        if (activeBoosters.ContainsKey(booster)) {
            activeBoosters[booster] = activeBoosters[booster] + 1;
        } else {
            activeBoosters.Add(booster, 1);
        }

        booster.activate(time);
        coinsMultiplier = calculateCoinMultipliers();

        // The UI gets the multiplier truncated to an int, so 1.5 shows as 1.
        uihandler.showNewBooster(booster, (int)coinsMultiplier);
        return true;


    }

    public bool hasDragonDefender() {
        return dragonDefenders;
    }

    public void hideAllBoosters() {
        uihandler.hideAllBoosters();
    }

    public void endBooster(BoosterData booster) {
        if (activeBoosters.ContainsKey(booster) && activeBoosters[booster] > 0) {

            activeBoosters[booster] = activeBoosters[booster] - 1;
            if (activeBoosters[booster] == 0) {
                booster.stop();
                uihandler.hideBooster(booster);
            }
            coinsMultiplier = calculateCoinMultipliers();
            if (activeBoosters[booster] > 0) {
                uihandler.showNewBooster(booster, (int)coinsMultiplier);
            }

        }
    }


    /// <summary>
    /// Each active booster counts once, whatever its activation count, so active multipliers 2 and
    /// 3 give 6. TAP_MASTER sets taps to 100.
    /// </summary>
    protected float calculateCoinMultipliers() {


        float mul = 1;
        tapsMultiplier = 1;
        dragonDefenders = false;

        for (int a = 0; a < boosters.Count; a++) {
            if (boosters[a].isActive()) {
                int num = activeBoosters[boosters[a]];
                mul *= boosters[a].boosterMultiplier;
                if (boosters[a].boosterType == BoosterType.TAP_MASTER) {
                    tapsMultiplier = 100;
                }
                if (boosters[a].boosterType == BoosterType.DRAGON_DEFENDER) {
                    dragonDefenders = true;
                }

            }
        }

        return mul;
    }

    public float getCoinsMultiplier() {
        return coinsMultiplier;
    }

    public int getTapsMultiplier() {
        return tapsMultiplier;
    }
}
