/*
 * Keeps the list of aquariums and saves which one is selected through ObscuredPrefs under
 * storeKey, so the choice lasts between sessions. It also sums figures over the aquariums the
 * player has bought. Awake loads the stored index. setCurrentAquarium finds an aquarium by
 * reference and saves its index. The left and right lookups step around the list as a ring and
 * skip aquariums that were not bought. calculateEnvIncomes must run before the two per-second
 * getters, which only return the totals it cached for bought aquariums other than the selected
 * one.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using CodeStage.AntiCheat.ObscuredTypes;

public class AquariumContainer : MonoBehaviour{
	public List<AquariumData> aquariums;
	public int currentAquarium = 1;
	protected ObscuredString storeKey = "fvuivdbivivbiwr444430990w";

	private void Awake() {
		// Replaces the field's initial value with the stored index at startup.
		currentAquarium = ObscuredPrefs.GetInt(storeKey);
	}

	public int getSelectedAquarium() {
		return currentAquarium;
	}

	public AquariumData getCurrentAquarium() {
		return aquariums[currentAquarium];
	}

	public AquariumData getNextAquarium() {
		// Returns the aquarium after the selected one in list order, bought or not, and null when
		// the selected one is last.
		if (currentAquarium + 1 < aquariums.Count) {
			return aquariums [currentAquarium + 1];		
		} else {
			return null;
		}
	}

	public void setCurrentAquarium(AquariumData aq) {
		// Compares by reference, so if aq is not in the list nothing changes and nothing is saved.
		for (int i=0; i<aquariums.Count; i++) {
			if (aquariums[i] == aq) {
				currentAquarium = i;
				ObscuredPrefs.SetInt(storeKey, currentAquarium);
                ObscuredPrefs.Save();
				return;
			}
		}	
	}

	protected ulong currentInactiveIncomePerSeconds = 0;
	protected ulong currentInactiveDemagePerSeconds = 0;
	public ulong getIncomePerSecondHalf() {
		return currentInactiveIncomePerSeconds;
	}
	public ulong getDemagePerSecondHalf() {
		return currentInactiveDemagePerSeconds;
	}

	public bool hasMoreAquariums() {
		for (int i=0; i<aquariums.Count; i++) {
			if (i!=currentAquarium && aquariums[i].wasBought()) return true;
		}
		return false;
	}

	public AquariumData getLeftAquarium() {
		// Example with 4 aquariums, current 0, and only 0 and 2 bought: start at 3 after the wrap,
		// 3 is not bought, step to 2 and return it. maxAtt caps the walk at Count steps, so if
		// none is bought the loop ends on whatever index it reached.
		int newA = currentAquarium - 1;
		int maxAtt = aquariums.Count;
		if (newA < 0) newA = aquariums.Count-1;
		while ((!aquariums[newA].wasBought()) && maxAtt>0) {
			newA--;
			if (newA < 0) newA = aquariums.Count - 1;
			maxAtt--;
		}

		return aquariums [newA];
	}

	public AquariumData getRightAquarium() {
		int newA = currentAquarium +1;
		int maxAtt = aquariums.Count;
		if (newA >aquariums.Count-1) newA = 0;
		while ((!aquariums[newA].wasBought()) && maxAtt>0)  {
			newA++;
			if (newA > aquariums.Count - 1) newA = 0;
			maxAtt--;
		}
		return aquariums [newA];
	}

	public int calculateTotalAttack() {
		int toRet = 0;

		for (int i=0; i<aquariums.Count; i++) {
			if (aquariums [i].wasBought ()) {
				toRet += aquariums [i].getCurrentAttack ();
			}
		}
		return toRet;
	}

	/// <summary>
	/// Resets both totals. Then, for each bought aquarium except the selected one, it recomputes
	/// that aquarium's per-second figures and adds them in.
	/// </summary>
	public void calculateEnvIncomes() {
		currentInactiveIncomePerSeconds = 0;
		currentInactiveDemagePerSeconds = 0;
		for (int i=0; i<aquariums.Count; i++) {
			if (i!=currentAquarium && aquariums[i].wasBought()) {
				aquariums[i].calculateEnvData();

				currentInactiveIncomePerSeconds += aquariums[i].incomePerSecond;
				currentInactiveDemagePerSeconds += aquariums[i].demagePerSecond;
			}
		}
	}
}
