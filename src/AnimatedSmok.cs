/*
 * Runs one flying enemy from spawn to removal. init places it just off one side edge and sends it
 * on linear tweens between random points, alternating sides. After maxDests points it flies off
 * and destroys itself. Update toggles fire breathing on a timer while it is alive. Taps lower its
 * energy; reaching zero plays the death sequence and reports the death to GameEngine.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;
using Spine.Unity;

public class AnimatedSmok : MonoBehaviour {
	protected float currentEnergy;

	public SkeletonAnimation anim;
	public AnimationDefine[] anims;
	protected bool startOnLeft = false;
	protected Vector3 blCell = Vector3.zero;
	protected Vector3 trCell = Vector3.zero;
	protected Vector3 leftS = Vector3.zero;
	protected Vector3 rightS = Vector3.zero;
	protected Vector3 nextDest;
	protected int destInd;
	protected DragonState currentState;
	protected float smokZ = -0.2f;
	protected float defXScale;
	public EnergyBar energyBar;
	public BabelType rewardType;
	protected bool alive = true;
	public ulong coins = 10;
	public float enemySpeed = 0.5f;
	public float defaultEnergy = 5;
	public float placeMargin = 1f;
	public float minYFactor = 0.3f;
	public float maxYFactor = 0.6f;
	public float minDestY = 0.2f;
	public float maxDestY = 0.5f;
	public int maxDests = 3;
	protected float tappedScale = 0.1f;
	public GameObject clickableLapka;
	public ParticleSystem flames;
	public GameObject flamesCollider;
	protected bool zieje = false;
	protected float nextZiejeTime;
	protected Fish attacking = null;
	protected float handTimeout = 2;
	protected float baseFlamesTimeout = 1;
	protected float randTimeout = 0.3f;
	public float initialFlameTimeout = 5;
	protected bool lastLeft;
	public AudioSource audioSrc;

	public string diamondsSkin = "default";
	public string coinsSkin = "default";

	/// <summary>
	/// Must be called once after spawning; it sets the reward skin on every animation entry and
	/// starts movement, the hint coroutine and the flame timer.
	/// </summary>
	public void init(Vector3 botLeftCell, Vector3 topRightCell, Vector3 leftSide, Vector3 rightSide, int energy, ulong diamonds, bool hasDiams) {
		rewardType = hasDiams ? BabelType.DIAMONDS : BabelType.COINS;
		for (int i = 0; i < anims.Length; i++) {
			anims [i].animSkin = hasDiams ? diamondsSkin : coinsSkin;
		}
		defaultEnergy = energy;
		coins = diamonds;
		currentEnergy = defaultEnergy;
		defXScale = anim.transform.localScale.x;

		if (Random.value < 0.5f) {
			startOnLeft = true;
		}

		blCell = botLeftCell;
		trCell = topRightCell;
		leftS = leftSide;
		rightS = rightSide;
			
		transform.position = getRandomStartPos(startOnLeft);

		nextDest = getNextDest();
		goToDest (nextDest);
		currentState = DragonState.FLYING;

		playFly ();
		StartCoroutine (scheduledShowLapka (handTimeout));

		// The extra initialFlameTimeout delays the first flames, e.g. 5 + 1..1.3 = 6 to 6.3
		// seconds after init with the defaults.
		nextZiejeTime = Time.time + getNextFlamesTimeout (true) + initialFlameTimeout;
	}

	public void setAttackedBy(Fish ds) {
		attacking = ds;
	}

	public bool isAttacked() {
		return attacking != null && attacking.isAlive ();
	}

	/// <summary>
	/// Any collider with a Fish component on it or on a parent is reported to GameEngine.
	/// </summary>
	void OnTriggerEnter2D(Collider2D collid) {
		Debug.Log ("COLLIDED "+collid.gameObject.name);
		Fish fishComp = collid.gameObject.GetComponentInParent<Fish> ();
		if (fishComp != null) {
			GameEngine.instance.checkHeroBurnt (fishComp, this);
		}
	}

	/// <summary>
	/// With the defaults this returns 1 to 1.3 seconds, whatever the flag.
	/// </summary>
	protected float getNextFlamesTimeout(bool start) {
		return baseFlamesTimeout + Random.value * randTimeout;

	}

	protected void playFlames() {
		zieje = true;
		flamesCollider.gameObject.SetActive (true);
		flames.Play ();
		nextZiejeTime = Time.time + getNextFlamesTimeout (false);
		if (SoundEngine.getInstance ().isPlayingSound ()) {
			audioSrc.Play ();
		}
	}

	protected void stopFlames() {
		zieje = false;
		flamesCollider.gameObject.SetActive (false);
		flames.Stop ();
		nextZiejeTime = Time.time + getNextFlamesTimeout (true);
	}

	/// <summary>
	/// Flames alternate on and off; each switch schedules the next switch time, so both phases last
	/// one timeout.
	/// </summary>
	private void handleZieje() {
		if (alive) {
			if (!zieje) {
				if (Time.time >= nextZiejeTime) {
					playFlames ();
				}
			} else {
				if (Time.time >= nextZiejeTime) {
					stopFlames ();
				}
			}
		}
	}

	void Update() {
		handleZieje ();
	}

	private IEnumerator scheduledShowLapka(float t) {
		yield return new WaitForSeconds (t);
		if (clickableLapka != null) {
			clickableLapka.transform.DOScale (Vector3.one * 1f, 0.2f);
		}
	}

	protected void goToDest(Vector3 dest) {
		float dist = Vector3.Distance (transform.position, dest);
		// Duration grows with distance so every leg moves at enemySpeed, e.g. 3 units at 0.5 take
		// 6 seconds.
		float timeout = dist / enemySpeed;
		setWatchLeft (dest.x < transform.position.x);

		transform.DOMove (dest, timeout).OnComplete(onDest).SetEase(Ease.Linear);
	}

	public void handleDied() {
		// Passing the whole remaining energy drives it exactly to zero and through the death path.
		handleTapped (currentEnergy);
	}

	public bool isAlive() {
		return currentEnergy > 0;
	}

	public void handleTapped(float energyDecrease) {
		// Once dead, further taps and handleDied calls do nothing, so the death sequence runs
		// once.
		if (alive) {
			currentEnergy -= energyDecrease;
			Debug.Log ("New energy: " + currentEnergy);
			if (currentEnergy < 0) {
				currentEnergy = 0;
			}
			// Fraction of full energy for the bar, e.g. 2 left of 5 gives 0.4.
			float energyVal = currentEnergy / defaultEnergy;
			energyBar.updateEnergy (energyVal);

			if (currentEnergy == 0) {
				alive = false;
				stopFlames ();
				GameEngine.instance.handleSmokDied (this);
				playPuff ();
				energyBar.transform.DOScale (Vector3.zero, 0.2f);
				// The body shrinks only after the 0.26s delay, and the object is destroyed at
				// 0.7s, after both tweens finish.
				transform.DOScale (0f, 0.2f).SetDelay (0.26f);
				Destroy (gameObject, 0.7f);
				// Stops the pending hint and return-to-fly coroutines so they do not act on a
				// dying enemy.
				StopAllCoroutines ();
				SoundEngine.getInstance ().playEnvClip(EnvironmentEffect.DRAGON_EXPLODE);
				SoundEngine.getInstance ().playSpecialClip (GameplaySpecialEffect.CROWD_CLAPS);
			} else {
				SoundEngine.getInstance ().playEnvClip(EnvironmentEffect.DRAGON_HIT);
				playTap ();
				// Restores the facing recorded by the last setWatchLeft before the punch effects
				// start.
				setWatchLeft (lastLeft);
				// X uses the signed default scale so the punch follows the current facing; Y uses
				// its magnitude so it always grows upward.
				anim.transform.DOPunchScale (new Vector3 (defXScale * tappedScale, Mathf.Abs (defXScale) * tappedScale, 1.0f), 0.2f);
				anim.transform.DOPunchRotation (new Vector3 (0, 0, 10),0.2f, 10);
				StartCoroutine(scheduledPlayNormal(0.2f));
			}
			// The tap hint is removed on the first tap, whether or not that tap kills.
			if (clickableLapka != null && clickableLapka.activeInHierarchy) {
				clickableLapka.transform.DOScale (Vector3.zero, 0.1f);
				Destroy (clickableLapka, 0.1f);
				clickableLapka = null;
			}
		}
	}

	private IEnumerator scheduledPlayNormal(float time) {
		yield return new WaitForSeconds (time);

		if (alive) {
			playFly ();
		}
	}

	protected void setWatchLeft(bool left) {
		lastLeft = left;
		// The default X scale means facing left; its negation mirrors the skeleton to face right.
		float rightScale = left ? defXScale : -defXScale;
		anim.transform.localScale = new Vector3 (rightScale, anim.transform.localScale.y, anim.transform.localScale.z);
	}

	protected void onDest() {
		Debug.Log ("Dest achieved " + Time.time);
		if (currentState == DragonState.FLYING) {
			nextDest = getNextDest ();
			// destInd was already advanced by getNextDest. With maxDests 3, the spawn call makes
			// it 1, the first arrival 2, and the second arrival 3, which turns that leg into the
			// exit, so two inner points are visited before leaving.
			if (destInd >= maxDests) {
				// Keeps the side chosen by the random point but moves X past that screen edge by
				// placeMargin.
				float destX = nextDest.x > 0 ? rightS.x + placeMargin : leftS.x - placeMargin;
				nextDest = new Vector3 (destX, nextDest.y, nextDest.z);
				currentState = DragonState.LEAVING;
			}
			goToDest (nextDest);
		} else {
			Destroy(gameObject);
		}
	}


	protected Vector3 getNextDest() {
		bool active = false;
		// Sides alternate by destInd parity, starting with the side opposite the spawn side.
		if ((destInd % 2 == 0 && startOnLeft) || (!startOnLeft && destInd % 2 == 1)) {
			active = true;
		}

		float rangeY = trCell.y - blCell.y;
		float rangeX = trCell.x - blCell.x;

		float nextY = Random.value * rangeY * (maxDestY - minDestY) + blCell.y + rangeY * minDestY;
		// E.g. blCell.x -5 and trCell.x 5 give X between 3 and 5, negated to -5 to -3 on the other
		// side.
		float nextX = Random.value * rangeX * (1.0f - 0.8f) + blCell.x + rangeX * 0.8f; // from 0.8 to 1.0 of x

		if (!active) {
			nextX = -nextX;
		}

		destInd++;

		return new Vector3 (nextX, nextY, smokZ);
	}

	protected Vector3 getRandomStartPos(bool onLeft) {

		float rangeY = trCell.y - blCell.y;
		float nextY = Random.value * rangeY * (maxYFactor - minYFactor) + blCell.y + rangeY * minYFactor;
		float startX = onLeft ? leftS.x - placeMargin : rightS.x + placeMargin;

		return new Vector3 (startX, nextY, smokZ);
	}

	public void playFly() {
		// playFly, playTap and playPuff index anims 0 to 2, so anims needs at least three entries.
		anims [0].applyTo (anim);
	}

	public void playTap() {
		anims [1].applyTo (anim);
	}

	public void playPuff() {
		anims [2].applyTo (anim);
	}

}
