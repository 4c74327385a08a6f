/*
 * Owns at most one attack scene at a time: startAttack replaces any existing scene with a fresh
 * instance from the prefab and returns where the camera should go. deactivate hands the scene's
 * background to the environment's board and removes the scene. deactivate and getBurstPosition
 * need a started scene.
 */
using UnityEngine;
using DG.Tweening;

public class AttackHandler : MonoBehaviour {

	public GameObject attackScenePrefab;
	protected AttackScene currentAttackScene;
	protected Environment currentEnv;
	public Transform scenePosition;


	public Vector3 startAttack(Environment env, int playerStrength, int opponentStrength, int opponentLevel) {
		currentEnv = env;
		// Removing the old scene first keeps only one instance alive.
		if (currentAttackScene != null) {
			Destroy(currentAttackScene.gameObject);
		}
		var go = Instantiate(attackScenePrefab, scenePosition.position, Quaternion.identity);
		currentAttackScene = go.GetComponent<AttackScene>();
		currentAttackScene.init(env, playerStrength, opponentStrength, opponentLevel);
		return currentAttackScene.cameraPosition.position;
	}

	public void handleSpeedUp() {
		if (currentAttackScene != null) {
			currentAttackScene.speedUpAttack ();
		}
	}

	public void deactivate() {
		// Needs a prior startAttack, which sets both currentEnv and currentAttackScene.
		currentEnv.board.setBackground (currentAttackScene.getBackground());
		Destroy(currentAttackScene.gameObject);
		// Clearing the reference lets handleSpeedUp become a no-op until the next attack.
		currentAttackScene = null;
	}

	public Vector3 getBurstPosition() {
		return currentAttackScene.basePosition.position;
	}
}
