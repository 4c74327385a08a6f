/*
 * Describes one aquarium as a card: its fish list, prices and rewards, and the per-second income
 * and damage worked out from its fishes through GameEngine. Ownership and fish counts are not
 * stored here. They are read from GameEngine.instance.playerVals on every call, so wasBought and
 * getCurrentAttack follow the player's current state.
 */
using System.Collections.Generic;
using UnityEngine;

/**
Aquarium container which content fishes
*/
public class AquariumData : CardData {
    // attack strength and other specifik stuff reside in the fish Data
    public List<FishData> fishes;
    public FishData prevFish;

	public Environment aquariumEnvironment;
	public ulong incomePerSecond = 0;
	public ulong demagePerSecond = 0;
	public string aquariumName="BOWL";
	public ulong aquariumPrice=10000000;
	public int diamondsPrice = 30;
	public ulong tapIncomeModifier = 1;

	public ulong unlockReward = 100000;
	public AquariumData nextAquariumData = null;

	public FishData getNextFish(FishData fi) {
		int ind = fishes.IndexOf (fi);
		// Returns the fish after fi in list order, and null when fi is the last one or is not in
		// the list.
		if (ind >= 0 && fishes.Count > ind + 1) {
			return fishes [ind + 1];
		}
		return null;
	}

	public int getCurrentAttack() {
		int toRet = 0;

		for (int i=0; i<fishes.Count; i++) {
			if (fishes [i].attackStrength > 0) {
				// Adds the number owned times attackStrength for each fish, so 3 owned at strength
				// 5 adds 15. Fishes with zero or negative strength are skipped.
				toRet += GameEngine.instance.playerVals.getFishCount (fishes [i].dataId) * fishes [i].attackStrength;
			}
		}	
			
		return toRet;
	}

	public bool wasBought() {
		return GameEngine.instance.playerVals.hasBoughtAquarium(dataId);
	}

	public void calculateEnvData() {
		// Integer division truncates: a fish income of 25 gives 2 per second, and a damage of 10
		// gives 3.
		incomePerSecond = GameEngine.instance.calculateFishIncome (fishes) / 10;
		demagePerSecond = GameEngine.instance.calculateFishDemage(fishes) / 3;

		Debug.Log ("Calculated env data: "+this.gameObject.name+" "+demagePerSecond+Time.time);
	}
}
