/*
 * Sets up and runs one battle. init places the board's background and a chosen opponent base, lays
 * a grid of decoration cells, compresses both strengths, spawns both armies and, after two
 * seconds, starts staggered attacks. Fish report back through goToNextHero,
 * handleOpponentEnergyDecrease and handlePlayerHeroLost. These shrink the two hero lists and set
 * verdict once, passing the outcome to GameEngine.instance. init must run before any of these
 * callbacks, because the hero lists are only created by the spawn methods.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class AttackScene : MonoBehaviour {
    public Transform backgroundPosition;
    public Transform basePosition;
    protected GameObject background;
    public Transform cameraPosition;
    protected Environment currentEnv;
    protected Base opponentBase;
    public Transform playerPos;
    public Transform opponentPos;
    protected List<Fish> playerHeroes;
    protected List<Fish> opponentHeroes;
    public GameObject progressPrefab;
    protected float maxHeroesDist = 6f;
    protected float maxDelta = 1f;
    public static float energyMultiplayer = 8;
    protected float minDecorX = -5f;
    protected int ylays = 6;
    protected BattleVerdict verdict;
    protected int maxInRow = 20;
    protected int maxStr = 500;
    protected int maxOpponentStr = 400;

    public void init(Environment env, int playerStrength, int opponentStrength, int opponentLevel) {
        currentEnv = env;
        background = currentEnv.board.getBackground();
        background.transform.parent = transform;
        background.transform.position = backgroundPosition.position;

        if (playerStrength > maxStr) {
            // Strength above maxStr is compressed to its 0.3 power. For 600 the excess of 100
            // gives about 3.98, truncated to 3, so 503. The cap of maxStr + 50 is reached only for
            // an excess above roughly 460,000.
            playerStrength = maxStr + (int)Mathf.Pow((playerStrength - maxStr), 0.3f);
            if (playerStrength > maxStr + 50) {
                playerStrength = maxStr + 50;
            }
        }

        // The soft ceiling is 50 half the time. Otherwise it is 50 minus a random 0 to 45, so it
        // always lies between 5 and 50.
        int randomMaxS = 50;
        if (Random.value < 0.5f) {
            randomMaxS -= (int)(Random.value * 45f);
        }
        if (opponentStrength > randomMaxS) {
            // Only the strength above the ceiling is scaled, by a random factor from 0.5 to 1. For
            // 150 with ceiling 50 and factor 0.75 this gives 50 + 75 = 125.
            opponentStrength = randomMaxS + (int)((opponentStrength - randomMaxS) * (0.5f + Random.value * 0.5f));
        }

        if (opponentStrength > maxOpponentStr) {
            // This uses the same 0.3-power compression as the player, applied after the random
            // scaling. The result is capped at maxOpponentStr + 30.
            opponentStrength = maxOpponentStr + (int)Mathf.Pow((opponentStrength - maxOpponentStr), 0.3f);
            if (opponentStrength > maxOpponentStr + 30) {
                opponentStrength = maxOpponentStr + 30;
            }
        }

        int oppBaseNum = getOpponentBase(opponentLevel, env.aquariumData.dataId);
        opponentBase = currentEnv.board.getBaseObject(oppBaseNum);
        opponentBase.transform.parent = transform;
        opponentBase.transform.position = basePosition.position;

        spawnDecors();

        GameObject pb = Instantiate(progressPrefab, opponentBase.transform.position, Quaternion.identity);
        // The base's energy bar total is the final opponent strength times energyMultiplayer, so
        // 100 strength gives 800 energy.
        opponentBase.addProgressBar(pb.GetComponent<EnergyBar>(), opponentStrength * energyMultiplayer);

        spawnPlayerHeroes(playerStrength);
        spawnOpponentHeroes(opponentStrength);
        StartCoroutine(scheduledAttack(2f));
    }

    protected void spawnDecors() {
        // With minDecorX at -5 this makes 11 columns, from 5 units left to 5 units right of the
        // base. There are ylays rows starting 2 units above it, and each row is pushed 0.01
        // further back on z.
        int x_num = (int)Mathf.Abs(2f * minDecorX) + 1;
        Vector3 firstPos = new Vector3(minDecorX, 2, -0.1f) + basePosition.position;

        float z_base = 0.01f;
        for (int y = 0; y < ylays; y++) {
            for (int x = 0; x < x_num; x++) {
                Vector3 pos = firstPos + new Vector3(x, y, y * z_base);

                createCell(pos).GetComponent<Cell>().createModel(false);
            }
        }
    }

    protected GameObject createCell(Vector3 pos) {
        // Any of the board's cell prefabs may be picked with equal chance. The clone is parented
        // to the scene object.
        int ri = Random.Range(0, currentEnv.board.cellPrefabs.Count);
        GameObject pref = currentEnv.board.cellPrefabs[ri].gameObject;

        GameObject cell = GameObject.Instantiate(pref, pos, Quaternion.identity);
        cell.transform.parent = transform;
        return cell;
    }

    public GameObject getBackground() {
        return background;
    }

    IEnumerator scheduledAttack(float time) {
        yield return new WaitForSeconds(time);
        // One attack is launched per player hero, 0.4 s apart. With three heroes they start 0, 0.4
        // and 0.8 s after the initial delay. Nothing starts if either side is already empty.
        if (playerHeroes.Count > 0 && opponentHeroes.Count > 0) {
            float dTime = 0;
            float timeStep = 0.4f;
            for (int k = 0; k < playerHeroes.Count; k++) {
                StartCoroutine(scheduledNextAttack(dTime));
                dTime += timeStep;
            }
        }
    }

    protected IEnumerator scheduledNextAttack(float time) {
        yield return new WaitForSeconds(time);

        performNextAttack();
    }

    /// <summary>
    /// The attacker is a random player hero that is not already attacking. Its target is the
    /// nearest opponent that still has energy. If either lookup returns null, no attack happens.
    /// </summary>
    protected void performNextAttack() {
        Fish playerChosen = getRandomHero(playerHeroes);
        if (playerChosen != null) {
            Fish opponentChosen = getNearestHero(playerChosen, opponentHeroes);
            if (opponentChosen != null) {
                playerChosen.attack(opponentChosen);
            }
        }
    }

    /// <summary>
    /// Returns true when the fish was sent at a new target, and false when no opponent has energy
    /// left.
    /// </summary>
    public bool goToNextHero(Fish fs) {
        Debug.Log("Player looks for opponents : " + fs.gameObject.name);
        Fish opp = getNearestHero(fs, opponentHeroes);
        if (opp != null) {
            Debug.Log("Player found opponent");
            fs.attack(opp);
            return true;
        }
        return false;
    }

    /// <summary>
    /// Dead opponents are dropped from the list, and the base is drained by value on every call.
    /// The win is declared only on the first call that finds fs null or no opponents left while the
    /// battle is still in progress. Only that call returns true.
    /// </summary>
    public bool handleOpponentEnergyDecrease(float value, Fish fs) {
        if (fs != null && fs.getEnergy() <= 0) {
            if (opponentHeroes.Contains(fs)) {
                opponentHeroes.Remove(fs);
            }
        }

        opponentBase.decreaseEnergy(value);

        Debug.Log("CHECK OPPONENTS COUNT : " + opponentHeroes.Count);
        if (fs == null || opponentHeroes.Count == 0) {
            if (verdict == BattleVerdict.IN_PROGRESS) {
                Debug.Log("Opponent lost!");
                verdict = BattleVerdict.WON;
                GameEngine.instance.handleOpponentLostBattle();
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// The loss is reported once, when the last player hero is removed while the battle is still in
    /// progress.
    /// </summary>
    public void handlePlayerHeroLost(Fish fish) {
        if (playerHeroes.Contains(fish)) {
            playerHeroes.Remove(fish);
        }

        if (playerHeroes.Count == 0) {
            if (verdict == BattleVerdict.IN_PROGRESS) {
                verdict = BattleVerdict.LOST;
                Debug.Log("Player lost!");
                GameEngine.instance.handlePlayerLostBattle();
            }
        }
    }

    public void speedUpAttack() {
        if (verdict != BattleVerdict.IN_PROGRESS) {
            return;
        }

        // Candidates come from two passes. A hero that is alive, idle-attacking and not attacking
        // is added twice, which doubles its odds of being picked.
        List<Fish> avail = new List<Fish>();
        Fish sup = null;
        for (int i = 0; i < playerHeroes.Count; i++) {
            if (playerHeroes[i].isAlive() && playerHeroes[i].isIdleAttacking()) {
                avail.Add(playerHeroes[i]);
            }
        }
        for (int i = 0; i < playerHeroes.Count; i++) {
            if (!playerHeroes[i].isAttacking()) {
                avail.Add(playerHeroes[i]);
            }
        }
        if (avail.Count > 0) {
            int ri = Random.Range(0, avail.Count);
            sup = avail[ri];
        }
        if (sup != null) {
            sup.speedUpAttack();
        }
    }

    /// <summary>
    /// Picks uniformly among heroes that are not attacking. Returns null when every hero is busy or
    /// the list is empty.
    /// </summary>
    protected Fish getRandomHero(List<Fish> heroes) {
        List<Fish> avail = new List<Fish>();
        for (int i = 0; i < heroes.Count; i++) {
            if (!heroes[i].isAttacking()) {
                avail.Add(heroes[i]);
            }
        }
        if (avail.Count > 0) {
            int ri = Random.Range(0, avail.Count);
            return avail[ri];
        }
        return null;
    }
    /// <summary>
    /// Only heroes with energy above zero count. The scan keeps the strictly closer one, so on a
    /// tie the earlier hero in the list wins. Returns null when none qualify.
    /// </summary>
    protected Fish getNearestHero(Fish her, List<Fish> heroes) {
        List<Fish> avail = new List<Fish>();
        for (int i = 0; i < heroes.Count; i++) {
            if (heroes[i].getEnergy() > 0) {
                avail.Add(heroes[i]);
            }
        }

        float minDist = Mathf.Infinity;
        if (avail.Count == 0) {
            return null;
        }
        Fish fish = avail[0];
        for (int i = 0; i < avail.Count; i++) {
            float dist = Vector3.Distance(avail[i].transform.position, her.transform.position);
            if (dist < minDist) {
                minDist = dist;
                fish = avail[i];
            }
        }
        return fish;
    }
    protected void spawnOpponentHeroes(int opponentStrength) {
        List<FishData> prefs = new List<FishData>();
        int minS = opponentStrength;
        if (minS <= 0) {
            minS = 1;
        }
        // Each fish type with attack strength gets weighted copies in the pool. Special heroes get
        // one copy. Ordinary types get 20, 15, 10, 7, 4, then 1 from there on, in list order, so
        // earlier types are drawn more often.
        int randomUnits = 20;
        for (int i = 0; i < currentEnv.aquariumData.fishes.Count; i++) {
            if (currentEnv.aquariumData.fishes[i].attackStrength > 0) {
                int maxS = currentEnv.aquariumData.fishes[i].isSpecialHero ? 1 : randomUnits;
                for (int k = 0; k < maxS; k++) {
                    prefs.Add(currentEnv.aquariumData.fishes[i]);
                }
                if (!currentEnv.aquariumData.fishes[i].isSpecialHero) {
                    if (randomUnits > 10) {
                        randomUnits -= 5;
                    }
                    else if (randomUnits > 3) {
                        randomUnits -= 3;
                    }
                    if (randomUnits < 1) {
                        randomUnits = 1;
                    }
                }
            }
        }


        List<FishData> randomHeroes = new List<FishData>();
        // Types are drawn until the strength budget is used up. A draw stronger than what remains
        // falls back to prefs[0], the first pooled type. With 10 left, drawing 4 leaves 6; a later
        // draw of 8 is then swapped for prefs[0]. The total can overshoot when prefs[0] is also
        // stronger than what remains.
        while (minS > 0 && prefs.Count > 0) {
            int ri = Random.Range(0, prefs.Count);
            FishData pref = prefs[ri];
            if (pref.attackStrength > minS) {
                pref = prefs[0];
            }
            randomHeroes.Add(pref);
            minS -= pref.attackStrength;
        }

        prefs = randomHeroes;

        opponentHeroes = new List<Fish>();
        // Spacing is the smaller of maxDelta and maxHeroesDist divided by the count. An even count
        // is shifted half a step so the line is centred. For 4 heroes at spacing 1 the x offsets
        // are -1.5, -0.5, 0.5 and 1.5.
        float maxDeltaX = maxHeroesDist / prefs.Count;
        maxDeltaX = Mathf.Min(maxDelta, maxDeltaX);
        Vector3 deltaX = new Vector3(maxDeltaX, 0, 0);
        Vector3 correction = prefs.Count % 2 == 0 ? deltaX / 2f : Vector3.zero;
        Vector3 pos = opponentPos.position - deltaX * (prefs.Count / 2) + correction;
        for (int i = 0; i < prefs.Count; i++) {
            Fish fish = spawnHero(pos, prefs[i]);
            opponentHeroes.Add(fish);
            fish.transform.parent = opponentPos.transform;
            fish.start(1, prefs[i], null);
            fish.setWatchLeft(true);
            fish.setAttackScene(this);
            pos += deltaX;
        }
    }
    protected void spawnPlayerHeroes(int playerStrength) {
        int minS = playerStrength;
        if (minS <= 0) {
            minS = 1;
        }
        List<FishData> prefs = new List<FishData>();
        FishData minAttackPref = null;
        // One entry is added for each owned fish of every attack type, and its strength is
        // subtracted from the budget. The first attack type found is kept as filler.
        for (int i = 0; i < currentEnv.aquariumData.fishes.Count; i++) {
            if (currentEnv.aquariumData.fishes[i].attackStrength > 0) {
                if (minAttackPref == null) {
                    minAttackPref = currentEnv.aquariumData.fishes[i];
                }
                int maxS = GameEngine.instance.playerVals.getFishCount(currentEnv.aquariumData.fishes[i].dataId);
                for (int k = 0; k < maxS; k++) {
                    prefs.Add(currentEnv.aquariumData.fishes[i]);
                    minS -= currentEnv.aquariumData.fishes[i].attackStrength;
                }
            }
        }

        // If owned fish fall short of the strength, the first attack type is added repeatedly
        // until the budget is reached or passed.
        while (minS > 0 && minAttackPref != null) {
            prefs.Add(minAttackPref);
            minS -= minAttackPref.attackStrength;
        }

        // Heroes are laid out in rows of at most maxInRow. Spacing and the even-count correction
        // come from the first row's size.
        int maxInLine = Mathf.Min(prefs.Count, maxInRow);
        float maxDeltaX = maxHeroesDist / maxInLine;
        maxDeltaX = Mathf.Min(maxDelta, maxDeltaX);
        Vector3 deltaX = new Vector3(maxDeltaX, 0, 0);
        Vector3 correction = maxInLine % 2 == 0 ? deltaX / 2f : Vector3.zero;

        int layNum = 0;
        Vector3 pos = playerPos.position - deltaX * (maxInLine / 2) + correction + new Vector3(0, -layNum * 0.4f, -layNum * 0.01f);
        playerHeroes = new List<Fish>();
        prefs = randomizeList(prefs);
        int newLayer;
        int toSpawnNum = prefs.Count;
        for (int i = 0; i < prefs.Count; i++) {
            newLayer = i / maxInRow;
            // Each new row is recentred for the heroes still left, 0.4 lower and 0.01 further back
            // on z. With 45 heroes the rows hold 20, 20 and 5.
            if (newLayer != layNum) {
                toSpawnNum -= maxInRow;
                layNum = newLayer;
                maxInLine = Mathf.Min(toSpawnNum, maxInRow);
                pos = playerPos.position - deltaX * (maxInLine / 2) + correction + new Vector3(0, -layNum * 0.4f, -layNum * 0.01f);
            }
            Fish fish = spawnHero(pos, prefs[i]);
            playerHeroes.Add(fish);
            fish.transform.parent = playerPos.transform;
            fish.start(1, prefs[i], null);
            fish.setAttackScene(this);
            pos += deltaX;
            Vector3 p = fish.transform.position;
            // Each fish starts 4 units below its slot and rises over one second. The delay is 0.3
            // s per row plus 0.01 s per place in the row, so the third row starts at 0.6 s.
            fish.transform.position = p + Vector3.down * 4f;
            int sub = i % maxInRow;

            Tweener mv = fish.transform.DOMove(p, 1f).SetEase(Ease.Linear);
            mv.SetDelay(layNum * 0.3f + sub * 0.01f);
        }
    }

    /// <summary>
    /// The input list is emptied as its items are moved into the returned list in random order.
    /// </summary>
    private List<FishData> randomizeList(List<FishData> prefs) {
        List<FishData> newPrefs = new List<FishData>();
        while (prefs.Count > 0) {
            int ri = Random.Range(0, prefs.Count);
            newPrefs.Add(prefs[ri]);
            prefs.RemoveAt(ri);
        }
        return newPrefs;
    }

    Fish spawnHero(Vector3 pos, FishData pref) {

        GameObject fishObj = GameObject.Instantiate(pref.fishPrefab, pos, Quaternion.identity);
        return fishObj.GetComponent<Fish>();
    }

    protected int getOpponentBase(int level, int envId) {
        // The level is lowered by 20 per environment id, then cut by a random amount up to half of
        // itself. For level 70 and id 2 this gives 30, and with Random.value at 0.4 it becomes 30
        // - 6 = 24. Any result below 3 is replaced by 1 + (int)(Random.value * 3).
        level = level - envId * 20;
        if (level > 0) {
            level -= (int)(Random.value * level / 2f);
        }
        if (level < 3) {
            level = 1 + (int)(Random.value * 3f);
        }
        return level;
    }
}
