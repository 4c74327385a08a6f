/*
 * Runs one board unit as a state machine that Update advances each frame: while sleeping it polls
 * for a random cell, tweens next to it, hits it through two timed coroutines, carries the
 * harvested resource, and then returns toward the base. In attack mode it instead walks to an
 * AnimatedSmok or to another Fish and trades energy with it through the AttackScene. Every DOTween
 * move only raises the moveDone flag, and the next Update handles the arrival according to the
 * current state. start must run before Update, and setAttackScene must run before any
 * Fish-versus-Fish attack, because energy starts at zero.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
#pragma warning disable

using DG.Tweening;

public class Fish : MonoBehaviour {

    public AnimatedModel model;

    /// <summary>
    /// Static, so it is shared by every Fish: the sword sound plays at most once per 0.3 s across
    /// all units together.
    /// </summary>
    protected static float lastSwordTime = 0;


    /// <summary>
    /// Distance short of a target cell where the move stops; goToNewTarget passes it to
    /// achieveResourceAtPos.
    /// </summary>
    public float approachMargin = 0.5f;
    protected float baseMargin = 1.0f;

    protected Environment environment;

    public FishData fishData;
    /// <summary>
    /// Cells visited per trip. setNewTargets copies it into destTargets, and
    /// scheduledGoToNextTarget counts that down; with 1, the first hit drops it to 0 and the unit
    /// heads home.
    /// </summary>
    protected int defTargets = 1;

    /// <summary>
    /// Delay before searching again after arriving home: lastCheckTime = now - 0.5 + 0.01, so the
    /// SLEEP check in Update (&gt; 0.5 s) fires about 0.01 s later.
    /// </summary>
    protected float atHomeTimeout = 0.01f;
    /// <summary>
    /// Wait between finishing a cut and choosing the next target.
    /// </summary>
    protected float hitTimeout = 0.01f;

    protected int hitsNum;
    protected Cell currentTarget;

    protected HeroState state;

    protected int destTargets;

    protected float defScale = 1.0f;

    /// <summary>
    /// Reference time for the SLEEP polling and for the length of the UPGRADING_IN_BASE phase.
    /// </summary>
    protected float lastCheckTime;

    protected Tweener currentTweener;

    /// <summary>
    /// Time of the last hit animation while upgrading in base; Update repeats the hit every 0.4 s.
    /// </summary>
    protected float lastHitTime;

    /// <summary>
    /// Seconds between automatic performAttack calls while in ATTACKING_STAY.
    /// </summary>
    protected float nextHitTimeout = 0.5f;

    /// <summary>
    /// Booster lifetime in seconds (fishData.heroTime × 60), compared with the deltaTime summed in
    /// currentWorkTime.
    /// </summary>
    protected float workTime;

    protected float currentWorkTime;

    protected AnimatedSmok smok;

    /// <summary>
    /// Set from the tween's OnComplete and consumed at the top of Update, so arrival logic runs
    /// inside Update rather than inside the DOTween callback.
    /// </summary>
    protected bool moveDone;

    protected bool hasBooster;

    protected Fish attackedHero;

    protected AttackScene attackScene;

    protected float currentEnergy;

    /// <summary>
    /// Gate for counterattacks; setCanRespond opens it and death closes it.
    /// </summary>
    protected bool canResponse;
    protected float lastResponseTime;


    protected float lastAttackTime;

    /// <summary>
    /// Units currently attacking this one; only the first entry is hit back in
    /// handleAttackResponse.
    /// </summary>
    protected List<Fish> attackingHeroes = new List<Fish>();

    /// <summary>
    /// The scale-in ends at delTimeout (delay delTimeout - 0.1, clamped at 0, plus 0.1 s of tween),
    /// and the first target search also waits delTimeout. Example: delTimeout 1 gives a 0.9 s
    /// delay, growth done at 1.0 s, and lastCheckTime = now + 0.5, so the SLEEP check passes after
    /// 1 s.
    /// </summary>
    public void start(float sc, FishData f, Environment env, bool canRunBooster = false, float delTimeout = 0.0f) {
        fishData = f;
        environment = env;

        // Captured before any flip so goToPos and setWatchLeft can mirror the model with
        // ±defScale.
        defScale = model.transform.localScale.x;


        // Read before the scale is zeroed so the tween can grow the unit back to it.
        Vector3 endScale = transform.lossyScale;
        transform.localScale = Vector3.zero;

        float timeout = Mathf.Max(0, delTimeout - 0.1f);

        transform.DOScale(endScale, 0.1f).SetDelay(timeout);

        if(environment != null) {
           // Update takes no action in UPGRADE_WAIT_END; setReadyForWork puts the unit back into
           // SLEEP.
           if(environment.isUpgradingBase()) {
                state = HeroState.UPGRADE_WAIT_END;
            } else {
                state = HeroState.SLEEP;
            }

            environment.handleHeroInBase(this, false);
        }

        lastCheckTime = Time.time - 0.5f + delTimeout;

        workTime = 60 * f.heroTime;

        // The booster is armed only when the caller allows it and the data carries one; Update
        // also requires isSpecialHero before timing it.
        if(canRunBooster) {
            hasBooster = fishData.booster != null;
        }
    }

    /// <summary>
    /// Sets starting energy to attackStrength × energyMultiplayer; without this call energy stays 0
    /// and the unit can neither respond nor be attacked.
    /// </summary>
    public void setAttackScene(AttackScene ac) {
        attackScene = ac;
        currentEnergy = fishData.attackStrength * AttackScene.energyMultiplayer;
    }

    /// <summary>
    /// Returns true whenever a hit leaves energy at or below zero, and clamps energy to 0 before
    /// handleDied. Example: energy 5, hit 3 leaves 2 (false); a second hit of 3 gives -1, which
    /// becomes 0 and returns true. Callers check getEnergy() &gt; 0 first so the death is not
    /// triggered twice.
    /// </summary>
    public bool decreaseEnergy(float val) {
        currentEnergy -= val;
        if(currentEnergy <= 0) {
            canResponse = false;
            currentEnergy = 0;

            handleDied();
            return true;
        }

        return false;
    }

    public float getEnergy() {
        return currentEnergy;
    }

    public void waitForResource() {
        state = HeroState.UPGRADE_WAIT_END;
    }

    public bool isDragonDefender() {
        if(fishData.booster != null) {
            return fishData.booster.boosterType == BoosterType.DRAGON_DEFENDER;
        }

        return false;
    }


    /// <summary>
    /// Moves straight onto the smok's position. On arrival, handleMoveDone kills the smok and, with
    /// no attackedHero set, sends the unit home.
    /// </summary>
    public void attack(AnimatedSmok sm) {
        smok = sm;

        environment.handleHeroLeftBase(this);

        state = HeroState.ATTACKING;

        smok.setAttackedBy(this);

        goToPos(smok.transform.position);
    }

    public bool isAttacked() {
        return attackingHeroes.Count > 0;
    }

    public void setAttacked(Fish attacked) {
        attackingHeroes.Add(attacked);
    }

    /// <summary>
    /// Counterattacks at most once per 0.5 s, and only against attackingHeroes[0]. An attacker
    /// killed this way is removed from the list and reported to the scene, so the next entry
    /// becomes the one that is hit back.
    /// </summary>
    protected void handleAttackResponse() {
        if (canResponse && (attackingHeroes.Count > 0) && (getEnergy() > 0) && (Time.time - lastResponseTime) > 0.5f) {
            lastResponseTime = Time.time;
            Fish attackingHero = attackingHeroes[0];
            
            if(attackingHero != null && attackingHero.getEnergy() > 0) {
                playHit(false);

                if (attackingHero.decreaseEnergy(fishData.attackStrength)) {
                    attackingHeroes.Remove(attackingHero);
                    attackScene.handlePlayerHeroLost(attackingHero);
                }
            }
        }
    }

    /// <summary>
    /// Registers itself on the target first so the target can hit back, then stops 0.5 short of it.
    /// Arrival switches the state to ATTACKING_STAY, where Update calls performAttack every
    /// nextHitTimeout.
    /// </summary>
    public void attack(Fish fs) {
        attackedHero = fs;
        fs.setAttacked(this);
        state = HeroState.ATTACKING;
        achieveResourceAtPos(fs.transform.position, 0.5f);

        setWatchLeft(false);
    }

    public bool isIdleAttacking() {
        return state == HeroState.ATTACKING_STAY;
    }

    /// <summary>
    /// In ATTACKING_STAY, strikes at once and restarts the timer so the next automatic hit waits a
    /// full nextHitTimeout. Otherwise, if no target is set, it asks the scene to assign one.
    /// </summary>
    public void speedUpAttack() {
        if(state == HeroState.ATTACKING_STAY) {
            performAttack();

            lastAttackTime = Time.time;
        } else {
            if(attackedHero == null) {
                attackScene.goToNextHero(this);
            }
        }
    }

    public bool isAttacking() {
        return (state == HeroState.ATTACKING) || (state == HeroState.ATTACKING_STAY);
    }

    /// <summary>
    /// goToPos sets the time scale only when a tween is created, so a running move needs this call
    /// to pick up a new game speed.
    /// </summary>
    public void updateSpeed() {
        if (currentTweener != null) {
            currentTweener.timeScale = GameEngine.instance.getCurrentSpeedFactor();
        }
    }

    /// <summary>
    /// Returns false only when no cell was found; it then heads home unless the unit is in NONE,
    /// dead or attacking. With no environment it returns true without moving.
    /// </summary>
    protected bool setNewTargets() {
        destTargets = defTargets;

        if(environment != null) {

            if (!goToNewTarget()) {
                if (state != HeroState.NONE && isAlive() && !isAttacking()) {
                    goBackToBase();
                }

                return false;
            }
        }

        return true;
    }

    protected bool goToNewTarget() {
        BlocksLevel blockLevel = environment.board.getBlockLevel();

       // The uncleared cell under the unit has its collider off only while getRandomCell runs, and
       // the collider is switched back on right after the pick.
       Cell c = environment.board.getCellForPosition(transform.position, false);
        if (c != null && !c.isCleared()) {
            c.setColliderActive(false);
        }
        Cell newTarget = blockLevel.getRandomCell(fishData.hitStrength, transform.position);

        if (c != null && !c.isCleared()) {
            c.setColliderActive(true);
        }

        if (newTarget != null) {

            // addTimber registers this unit on the cell; the removeTimber calls on arrival, merge,
            // kill and death undo it.
            newTarget.addTimber(this);
            currentTarget = newTarget;

            state = HeroState.TO_RESOURCE;
            achieveResourceAtPos(currentTarget.transform.position, approachMargin);

            environment.handleHeroLeftBase(this);
            return true;
        }

        return false;
    }

    /// <summary>
    /// Stops approachM short of dpos along the straight line from the unit. Example: from (0,0,0)
    /// to (3,4,0) with margin 0.5, del becomes (0.6,0.8,0), so the unit stops at (2.7,3.6,0). If
    /// the unit already stands on dpos, Normalize yields zero and the stop point is dpos itself.
    /// </summary>
    protected void achieveResourceAtPos(Vector3 dpos, float approachM, bool faster = false) {
        Vector3 del = dpos - transform.position;

        del.Normalize();

        Vector3 achievePos = dpos - del * approachM;
        goToPos(achievePos, faster);
    }

    /// <summary>
    /// Depth z is taken from the board for the target's y. Duration is distance / startSpeed;
    /// faster uses 4× speed and clamps the time to 0.1–0.4 s. Example: distance 2 at speed 1 takes
    /// 2 s, while faster gives 0.5 s, clamped to 0.4 s. The model faces left when the target lies
    /// to the left.
    /// </summary>
    protected void goToPos(Vector3 pos, bool faster = false) {
        float speed = fishData.startSpeed;

        if (environment != null) {
            pos = new Vector3(pos.x, pos.y, environment.board.getZPos(pos.y));
        }

        if (faster) {
            speed *= 4;
        }

        float timeout = Vector3.Distance(transform.position, pos) / speed;

        if(faster) {
            timeout = Mathf.Clamp(timeout, 0.1f, 0.4f);
        }

        currentTweener = transform.DOMove(pos, timeout).OnComplete(onMoveDone).SetEase(Ease.Linear);
        currentTweener.timeScale = GameEngine.instance.getCurrentSpeedFactor();

        if (pos.x < transform.position.x) {

            model.transform.localScale = new Vector3(-defScale, defScale, 1.0f);
        } else {
            model.transform.localScale = new Vector3(defScale, defScale, 1.0f);
        }
    }

    public void setWatchLeft(bool fl) {
        if(fl) {
            model.transform.localScale = new Vector3(-defScale, defScale, 1.0f);
        } else {
            model.transform.localScale = new Vector3(defScale, defScale, 1.0f);
        }
    }

    protected void onMoveDone() {
        moveDone = true;
    }

    /// <summary>
    /// Clears the flag first, then dispatches on the state the unit had while moving.
    /// </summary>
    protected void handleMoveDone() {
        moveDone = false;

        if (state == HeroState.TO_RESOURCE) {
            if (currentTarget != null && !currentTarget.isCleared()) {
                // The unit unregisters from the cell before the hit; the actual damage follows
                // 0.05 s later in scheduledCutCell.
                currentTarget.removeTimber(this);

                playHit();

                StartCoroutine(scheduledCutCell(0.05f));
            } else {
                goBackToBase();
            }
        } else if(state == HeroState.TO_HOME) {
            state = HeroState.SLEEP;
            environment.handleHeroInBase(this);
            lastCheckTime = Time.time - 0.5f + atHomeTimeout;
        } else if(state == HeroState.UPGRADING) {
            // Enters the upgrade phase: Update plays a hit every 0.4 s and, after 1.3 s, switches
            // to UPGRADE_WAIT_END.
            state = HeroState.UPGRADING_IN_BASE;
            lastCheckTime = Time.time;
            lastHitTime = Random.value * 0.3f;

            environment.handleHeroInBase(this, true);
        } else if (state == HeroState.ATTACKING) {
            if(smok != null && smok.isAlive()) {
                playHit(false);
                smok.handleDied();
            }

            // With a Fish target the unit stays and keeps fighting; after a smok alone it returns
            // home.
            if(attackedHero != null) {
                state = HeroState.ATTACKING_STAY;
            } else {
                goBackToBase();
            }
        }
    }

    public void setCanRespond() {
        canResponse = true;
    }

    public List<Fish> getAttackingHeroes() {
        return attackingHeroes;
    }

    /// <summary>
    /// Hits a living target and reports the damage to the scene. If the hit kills the target, each
    /// of its attackers is sent on to the next one, and a false result from the scene lets a
    /// surviving target strike back. With no living target, it asks for a new one and reports to
    /// the scene only if none is given.
    /// </summary>
    protected void performAttack() {
        if (attackedHero != null && attackedHero.getEnergy() > 0) {
            playHit(false);

            // Keeps the original target for the report below, because goToNextHero is also called
            // for this unit, which is in the target's attacker list.
            Fish attackedHeroTmp = attackedHero;
            if(attackedHero.decreaseEnergy(fishData.attackStrength)) {
                // This local shadows the field: it is the target's attacker list, not this unit's.
                List<Fish> attackingHeroes = attackedHero.getAttackingHeroes();
                for(int i = 0; i < attackingHeroes.Count; i++) {
                    attackScene.goToNextHero(attackingHeroes[i]);
                }
            }

            if (!attackScene.handleOpponentEnergyDecrease(fishData.attackStrength, attackedHeroTmp)) {
                attackedHeroTmp.setCanRespond();
            }
        } else {
            if (!attackScene.goToNextHero(this)) {
                attackScene.handleOpponentEnergyDecrease(fishData.attackStrength, attackedHero);
            }
        }
    }

    public bool hasResource() {
        return model.hasResource();
    }

    public Transform getResource() {
        return model.getResource();
    }

    public Cell getLastTarget() {
        return currentTarget;
    }

    /// <summary>
    /// Kills the move tween and the cut coroutines so no callback or delayed step runs on a
    /// disabled unit.
    /// </summary>
    private void OnDisable() {
        if(currentTweener != null) {
            currentTweener.Kill();
            currentTweener = null;
        }

        StopAllCoroutines();
    }

    /// <summary>
    /// CUTTING_CELL acts as a token. If a merge, death or upgrade changes the state during the
    /// wait, the cut is skipped. The harvested amount becomes a resource object carried by the
    /// model, and the next target is chosen after hitTimeout.
    /// </summary>
    IEnumerator scheduledCutCell(float time) {
        state = HeroState.CUTTING_CELL;
        yield return new WaitForSeconds(time);

        if(state == HeroState.CUTTING_CELL) {
            if (currentTarget != null && !currentTarget.isCleared()) {
                float harvested = currentTarget.decreaseEnergy(fishData.hitStrength);

                GameObject res = currentTarget.createResource(harvested);
                model.setResource(res);

                environment.handleFishHitted(this, currentTarget);

                state = HeroState.NEED_GO_TO_NEXT;
                StartCoroutine(scheduledGoToNextTarget(hitTimeout));
            } else {
                goBackToBase();
            }
        }
    }

    /// <summary>
    /// Pushes lastCheckTime into the future, so the SLEEP search waits timeout + 0.5 s. Example:
    /// timeout 2 means the search starts after 2.5 s.
    /// </summary>
    public void setReadyForWork(float timeout) {
        state = HeroState.SLEEP;

        lastCheckTime = Time.time + timeout;
    }

    private void Update() {

        // A pending arrival is handled alone in its frame, so the other state checks see the state
        // it leaves behind.
        if (moveDone && isAlive()) {
            handleMoveDone();
            return;
        }

        // Polls for a new target twice per second while asleep, whether or not a target is found.
        if (state == HeroState.SLEEP && (Time.time - lastCheckTime) > 0.5f) {
            setNewTargets();

            lastCheckTime = Time.time;
        }

        if(state == HeroState.UPGRADING_IN_BASE) {
            if((Time.time - lastHitTime) > 0.4f) {
                lastHitTime = Time.time;

                playHit();
            }

            if((Time.time - lastCheckTime) > 1.3f) {
                state = HeroState.UPGRADE_WAIT_END;
            }
        }

        // Dead units neither animate nor attack nor respond.
        if (isAlive()) {
            model.animate();

            if(state == HeroState.ATTACKING_STAY && (Time.time - lastAttackTime) >= nextHitTimeout) {
                lastAttackTime = Time.time;
                performAttack();
            }

            handleAttackResponse();
        }

        // Sums frame time until workTime is exceeded, then deactivates the booster once; clearing
        // hasBooster stops further counting.
        if (fishData.isSpecialHero && hasBooster) {
            currentWorkTime += Time.deltaTime;

            if (currentWorkTime > workTime) {
                hasBooster = false;
                GameEngine.instance.deactivateBooster(this);
            }
        }
    }

    public bool isAlive() {
        return state != HeroState.DIED;
    }

    IEnumerator scheduledGoToNextTarget(float time) {

        yield return new WaitForSeconds(time);

        // Skipped if the unit started upgrading, died or switched to attacking during the wait;
        // otherwise it uses up one cell of the trip.
        if (state != HeroState.UPGRADING && isAlive() && !isAttacking()) {
            destTargets--;

            if (destTargets > 0) {
                if (!goToNewTarget()) {
                    goBackToBase();
                }
            } else {
                goBackToBase();
            }

        }

    }

    /// <summary>
    /// A merge, death or attack takes priority over being called in for an upgrade.
    /// </summary>
    public void goToBaseForUpgrade() {
        if(state != HeroState.MERGING && isAlive() && !isAttacking()) {
            if(currentTweener != null) {
                currentTweener.Kill();
                currentTweener = null;
            }

            goBackForUpgrade();
        }
    }

    /// <summary>
    /// Kills the current tween first, because DOTween's Kill does not fire OnComplete, so the old
    /// move cannot raise moveDone. Without a board the unit stays where it is with its state
    /// unchanged. It stops 0.7–0.8 short of the base point.
    /// </summary>
    public void goBackToBase(bool faster = false) {
        if(currentTweener != null) {
            currentTweener.Kill();
            currentTweener = null;
        }

        if(environment == null || environment.board == null) {
            return;
        }

        Vector3 pos = environment.board.getBaseUpgradePosition(transform.position);
        state = HeroState.TO_HOME;
        achieveResourceAtPos(pos, 0.7f + Random.value * 0.1f, faster);
    }

    /// <summary>
    /// Always uses the fast move, so the trip takes 0.1–0.4 s.
    /// </summary>
    protected void goBackForUpgrade() {
        Vector3 pos = environment.board.getBaseUpgradePosition(transform.position);
        state = HeroState.UPGRADING;
        achieveResourceAtPos(pos, 0.7f + Random.value * 0.1f, true);
    }

    /// <summary>
    /// A coin hit plays its sound on every call; the sword sound is throttled through the static
    /// lastSwordTime.
    /// </summary>
    protected void playHit(bool coinHit = true) {
        model.playHit();

        if(coinHit) {
            GameEngine.instance.playHitSound();
        } else {
            if ((Time.time - lastSwordTime) > 0.3f) {
                lastSwordTime = Time.time;
                SoundEngine.getInstance().playEffectClip(GameplayEffect.SWORD);
            }
        }
    }

    protected void onCeneterd() {

    }

    /// <summary>
    /// MERGING blocks goToBaseForUpgrade and makes a pending cut skip its work. Any carried
    /// resource is handed to the environment before the unit glides to the point. The move uses its
    /// own callback, so moveDone stays untouched.
    /// </summary>
    public void mergeTo(Vector3 point, bool sc) {
        state = HeroState.MERGING;

        if (currentTweener != null) {
            currentTweener.Kill();
            currentTweener = null;
        }

        if(currentTarget != null) {
            currentTarget.removeTimber(this);
        }

        if (hasResource()) {
            environment.addResource(this);
        }

        environment.handleHeroLeftBase(this);

        transform.DOMove(point, 0.3f).OnComplete(onMerged);
    }

    /// <summary>
    /// Removes the unit without animation, after the same unregistering that handleDied does.
    /// </summary>
    public void killImmediate() {
        if (currentTarget != null) {
            currentTarget.removeTimber(this);
        }

        if(environment != null) {
            environment.handleHeroLeftBase(this);
        }

        Destroy(gameObject);
    }

    /// <summary>
    /// DIED makes isAlive false, which stops Update's work and the pending coroutines' steps. The
    /// 0.3 s flatten tween matches the Destroy delay.
    /// </summary>
    public void handleDied() {
        state = HeroState.DIED;

        if (currentTweener != null) {
            currentTweener.Kill();
            currentTweener = null;
        }

        if (currentTarget != null) {
            currentTarget.removeTimber(this);
        }

        if (hasResource() && environment != null) {
            environment.addResource(this);
        }

        if (environment != null) {
            environment.handleHeroLeftBase(this);
        }

        transform.DOScale(new Vector3(1.0f, 0.0f, 1.0f), 0.3f);

        Destroy(gameObject, 0.3f);

        SoundEngine.getInstance().playEnvClip(EnvironmentEffect.HERO_DIE);
    }

    /// <summary>
    /// The 0.1 s shrink matches the Destroy delay.
    /// </summary>
    private void onMerged() {
        transform.DOScale(Vector3.zero, 0.1f);

        Destroy(gameObject, 0.1f);
    }
}
