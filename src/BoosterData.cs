/*
 * Tracks a timed booster. activate sets a countdown, and while the booster is active each Update
 * subtracts the frame time and calls performBooster, which subclasses override.
 */
using UnityEngine;

public class BoosterData : CardData {
	public string boosterName="BOOSTER";
	public float boosterMultiplier = 2;

	protected float boosterStart;
	protected bool active = false;
	public BoosterType boosterType;
	protected float remainingTime;

	private void Update() {
		if (active == true) {
			remainingTime -= Time.deltaTime;
			// performBooster still runs once on the frame the timer reaches zero.
			if (remainingTime <= 0) {
				remainingTime = 0;
				active = false;
			}
			performBooster();
		}
	}

	public bool isActive() {
		return active;
	}

	public float getRemainingTime() {
		return remainingTime;
	}

	public virtual void activate(float time) {
		active = true;
		remainingTime = time;
	}

	public virtual void stop() {
		active = false;
	}

	protected virtual void performBooster() {

	}
}
