/*
 * Coordinates one enemy's combat decisions. Awake collects sibling components. The combat
 * controller's callbacks then drive it, and either a NodeCanvas behaviour tree or an
 * EnemyStateMachine runs it, chosen by useStateMachine. The defense side keeps a cursor into a
 * random pattern list taken from the first health-qualified DefenseDecision: PeekNextDefenseAction
 * caches the action, IncomingAttack performs it, and UseNextDefenseAction advances the cursor. The
 * attack side keeps a decision, a pattern and an index, which GetNextArenaAttack steps through and
 * re-rolls when the pattern ends, a reset is requested or volleys are met. Start relies on Awake
 * having run, because it reads Tunables and enemyBase. EnemyAttackControl is an independent
 * counter of attacks followed by a random pause.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using Random = UnityEngine.Random;



public class EnemyAI : MonoBehaviour
{
    /// <summary>
    /// ReleasedProjectile is raised by ReleaseProjectile through SendAIEvent.
    /// </summary>
    public enum AIEventType
    {
        ReleasedProjectile,
        ProjectileStopMoving,
    };
    /// <summary>
    /// Subscribers receive the event type and this enemy's EnemyBase; OnDestroy clears all
    /// subscribers.
    /// </summary>
    public event Action<AIEventType, EnemyBase> AIEvent;

    /// <summary>
    /// Direction codes passed to CombatController.Dodge; IncomingAttack picks one of the two with
    /// an even roll.
    /// </summary>
    public const int DODGE_LEFT = 0;
    public const int DODGE_RIGHT = 1;
    /// <summary>
    /// Starting value of distanceThreshold, used until GetNextArenaAttack first recomputes it for a
    /// chosen attack.
    /// </summary>
    public const float DISTANCE_THRESHOLD = 0.15f;
    /// <summary>
    /// Inclusive radius used by GetEnemiesTooNear.
    /// </summary>
    public const float ENEMY_TOO_NEAR_DISTANCE = 0.95f;
    /// <summary>
    /// Bounds of the roll in WeightedRoll, so a weight reads as a percentage: a weight of 30 passes
    /// when the roll lands at or below 30.
    /// </summary>
    public const float ROLL_MIN = 0.0f;
    public const float ROLL_MAX = 100.0f;

    public const float HOLD_TIME_FINISH_ATTACK = 1.0f;
    /// <summary>
    /// Seconds passed to HoldPosition each time IncomingAttack handles an attack.
    /// </summary>
    public const float HOLD_TIME_INCOMING_ATTACK = 1.0f;

    /// <summary>
    /// Requires the EnemyTunablesComponent found in Awake; Awake only logs when it is missing, so
    /// access without it fails.
    /// </summary>
    public EnemyTunables Tunables
    {
        get { return enemyTunablesComponent.Tunables; }
    }

    /// <summary>
    /// Blackboard variable names that Awake registers; the combat callback sets them only in
    /// behaviour tree mode, while state machine mode sets matching fields instead.
    /// </summary>
    public const string PERFORM_COMBO = "_performCombo";
    public const string WAIT_FOR_IDLE = "_waitForIdle";

    private const float NEXT_ATTACK_COOLDOWN = 4.0f;
    /// <summary>
    /// Seconds without a pattern peek after which Update and PeekNextDefenseAction re-roll the
    /// defense pattern list.
    /// </summary>
    private const float DEFENSE_PATTERN_TIMEOUT = 4.0f;
    private const int INSTANCES_BY_NONTARGET_BEFORE_TARGET_SWITCH = 3;

    /// <summary>
    /// Fetched in Awake, or added when absent, so it is non-null after Awake; StartAI resumes it.
    /// </summary>
    public EnemyMotor Motor { get; private set; }
    /// <summary>
    /// Reports whichever driver useStateMachine selects: the state machine's enabled flag in that
    /// mode, otherwise the tree owner's, and false when there is no tree owner.
    /// </summary>
    public bool IsBehaviourTreeActive
    {
        get
        {
            if (useStateMachine == false && behaviourTreeOwner)
                return behaviourTreeOwner.enabled;
            else if (useStateMachine == true)
                return IsStateMachineActive;

            return false;
        }
    }
    /// <summary>
    /// False when no state machine exists.
    /// </summary>
    public bool IsStateMachineActive
    {
        get
        {
            if(enemyStateMachine != null)
                return enemyStateMachine.enabled;

            return false;
        }
    }

    /// <summary>
    /// A null prefab means no ranged attack (see CanPerformRangedAttack); its projectileType is
    /// sent to RangeAttack and decides the spawn rotation.
    /// </summary>
    public EnemyProjectile ProjectilePrefab;
    /// <summary>
    /// These per-enemy flags are OR'd with EntityManager's global flags in IsAIDisabled and
    /// IsMovementDisabled.
    /// </summary>
    public bool DisableAI;
    public bool DisableMovement;
    /// <summary>
    /// View and start-attack distances are measured from this point, not from this object's
    /// transform.
    /// </summary>
    public Transform anchorPoint;
    /// <summary>
    /// Both ranges are inclusive upper bounds checked in IsTargetInViewRange and
    /// IsTargetInStartAttackRange.
    /// </summary>
    public float viewRange = 4.0f;
    public float startAttackRange = 2.0f;

    [SpaceAttribute(10.0f)]
    public bool useStateMachine = false;

    #region "UseStateMachine"
    /// <summary>
    /// Computed once in Start from ContainsRangedAttack, after any default patterns are applied.
    /// </summary>
    internal bool hasRangedAttack = false;

    internal bool shouldAttack = false;

    /// <summary>
    /// Set by IncrementVolley and cleared by FindRandomAttackPattern and ResetAttack; while false,
    /// GetNextArenaAttack keeps returning the already chosen attack instead of advancing.
    /// </summary>
    internal bool patternStarted = false;

    /// <summary>
    /// True when the cautious-retreat branch of FindRandomAttackPattern found a pattern, false
    /// after any other pattern search.
    /// </summary>
    internal bool cautiousRetreatSpecialCase;
    #endregion

    #region Members
    /// <summary>
    /// Disabled in Awake so the tree does not run until StartAI or Recover enables it.
    /// </summary>
    private NodeCanvas.BehaviourTrees.BehaviourTreeOwner behaviourTreeOwner;
    private EnemyStateMachine enemyStateMachine;

    private EnemyTunablesComponent enemyTunablesComponent;
    private EnemyBase enemyBase = null;
    /// <summary>
    /// Chosen by CheckDefenseDecisionChanged; pattern lists are drawn from it.
    /// </summary>
    private DefenseDecision currentDefenseDecision = null;
    /// <summary>
    /// Defense cursor: currentPatternIndex is the entry UseNextDefenseAction will consume next
    /// within currentPatternList.
    /// </summary>
    private PatternList currentPatternList = null;
    /// <summary>
    /// Cached by PeekNextDefenseAction and executed by IncomingAttack.
    /// </summary>
    private DefenseAction nextDefenseAction;
    private int currentPatternIndex = 0;
    private NodeCanvas.Framework.Blackboard blackboard;

    private AttackDecision currentAttackDecision = null;
    private AttackPattern currentAttackPattern = null;
    private AttackTypes currentAttack = AttackTypes.None;
    /// <summary>
    /// -1 means no attack taken from the pattern yet; GetNextArenaAttack pre-increments, so the
    /// first call yields index 0.
    /// </summary>
    private int currentAttackIndex = -1;
    /// <summary>
    /// Stays -1 until the first decision is picked, which is the only time useAsFirst decisions are
    /// preferred.
    /// </summary>
    private int currentAttackDecisionIndex = -1;
    /// <summary>
    /// Set by ResetAttack; forces the next GetNextArenaAttack to pick a new pattern.
    /// </summary>
    private bool resetAttacks = false;
    /// <summary>
    /// Absolute time on the Time.timeSinceLevelLoad clock.
    /// </summary>
    private float nextAttackTime = 0.0f;
    /// <summary>
    /// Counts IncrementVolley calls under the current decision; FindRandomAttackDecision resets it.
    /// </summary>
    private int volleyCount = 0;
    /// <summary>
    /// Starts at float.MinValue, so adding frame deltas cannot reach the timeout until
    /// PeekNextDefenseAction sets it to zero.
    /// </summary>
    private float timeSinceLastPatternChange = float.MinValue;
    /// <summary>
    /// Absolute Time.time at which holding ends; float.MinValue means not holding.
    /// </summary>
    private float movementHoldReleaseTime = float.MinValue;
    /// <summary>
    /// Frame guard that lets ReleaseProjectile spawn at most one projectile per frame.
    /// </summary>
    private int lastFrameProjectileReleased = -1;
    private float distanceThreshold = DISTANCE_THRESHOLD;
    /// <summary>
    /// Set when the chosen defense is TakeHit, so the cursor advances only when the TakeHit
    /// callback arrives.
    /// </summary>
    private bool waitForTakeHit = false;
    /// <summary>
    /// Last status fetched by GetAttackStatus, returned again when the manager is unavailable.
    /// </summary>
    private AttackStatus status = AttackStatus.None;
    #endregion

    /// <summary>
    /// Each access re-validates the target through getAttackTarget, so the object can change
    /// between reads.
    /// </summary>
    public UnityEngine.GameObject AttackTarget
    {
        get
        {
            return getAttackTarget();
        }
    }

    #region Events

    /// <summary>
    /// Missing components are only logged here. The tree owner is switched off so it waits for
    /// StartAI, and a motor and state machine are added when absent.
    /// </summary>
    private void Awake()
    {
        enemyTunablesComponent = GetComponent<EnemyTunablesComponent>();
        if(enemyTunablesComponent == null)
        {
            AIDebugger.Error("Enemy does not have EnemyTunablesComponent");
        }

        enemyBase = GetComponent<EnemyBase>();
        if (enemyBase == null)
        {
            AIDebugger.Error("Enemy does not have EnemyBase Component");
        }

        // Initialize Combat Manager port
        EnemyCombatController combatManager = this.gameObject.GetComponent<EnemyCombatController>();
        if (combatManager == null)
        {
            AIDebugger.Error("Enemy does not have EnemyCombatController component");
        }

        behaviourTreeOwner = GetComponent<NodeCanvas.BehaviourTrees.BehaviourTreeOwner>();
        if (behaviourTreeOwner == null)
        {
            AIDebugger.Error("Enemy does not have BehaviourTreeOwner component");
        }
        else
            behaviourTreeOwner.enabled = false;

        blackboard = GetComponent<NodeCanvas.Framework.Blackboard>();
        if (blackboard == null)
        {
            AIDebugger.Error("Enemy does not have Blackboard component");
        }
        else
        {
            // Registers both bool variables so the later SetValue calls in the callback have
            // targets.
            blackboard.AddVariable(PERFORM_COMBO, typeof(bool));
            blackboard.AddVariable(WAIT_FOR_IDLE, typeof(bool));
        }

        // Unsubscribed in OnDestroy through enemyBase.CombatController.
        combatManager.CombatControllerCallBack += OnEnemyCombatManagerCallback;

        Motor = GetComponent<EnemyMotor>();
        if(Motor == null)
            Motor = this.gameObject.AddComponent<EnemyMotor>();

        enemyStateMachine = GetComponent<EnemyStateMachine>();
        if (enemyStateMachine == null)
        {
            enemyStateMachine = this.gameObject.AddComponent<EnemyStateMachine>();
            if (enemyStateMachine == null)
                AIDebugger.Error("Enemy does not have StateMachine component");
        }
    }

    /// <summary>
    /// Order matters: defaults are applied before ContainsRangedAttack and FindRandomAttackDecision
    /// read the tunables, and the target is validated before decisions that read it.
    /// </summary>
    void Start()
    {
        if(enemyTunablesComponent != null)
        {
            // Check if enemy has empty tunables
            if(Tunables.DefenseDecisions.Length <= 0 ||
               Tunables.DefenseDecisions[0].DefensePatterns.Length <= 0 ||
               Tunables.DefenseDecisions[0].DefensePatterns[0].Patterns.Length <= 0)
            {
                // Use default defense pattern
                enemyTunablesComponent.UseDefaultDefensePattern();
            }

            if(Tunables.AttackDecisions.Length <= 0 ||
               Tunables.AttackDecisions[0].AttackPatterns.Count <= 0 ||
               Tunables.AttackDecisions[0].AttackPatterns[0].Attacks.Count <= 0)
            {
                // Use default attack pattern
                enemyTunablesComponent.UseDefaultAttackPattern();
            }
        }

        hasRangedAttack = ContainsRangedAttack();

        // Force check on target because target could be invalid on start (if agent dies before combat start or agent is not visible)
        enemyBase.CheckCurrentAttackTargetValid();

        // Cleared so the "not the current decision" filter in FindRandomAttackDecision excludes
        // nothing on the first pick.
        currentAttackDecision = null;

        // First call, so currentAttackDecisionIndex is -1 and a useAsFirst decision can win.
        FindRandomAttackDecision();
        PeekNextDefenseAction();

        if(enemyStateMachine != null)
            enemyStateMachine.Init();
    }

    /// <summary>
    /// Sets Volleys on every non-null FocusAttackDecision whose name matches, not just the first
    /// match, then calls ClearCurrentDecision on the tunables component.
    /// </summary>
    public void SetAttackDecisionVolleys(string name, int volleyCount)
    {
        for(int i = 0; i < Tunables.FocusAttackDecisions.Length; ++i)
        {
            FocusAttackDecision decision = Tunables.FocusAttackDecisions[i];
            if(decision != null)
            {
                if (decision.DecisionName == name)
                    decision.Volleys = volleyCount;
            }
        }

        enemyTunablesComponent.ClearCurrentDecision();
    }

    private GameObject getAttackTarget ()
    {      
        // Check if current target still valid. If not, get new target to attack
        enemyBase.CheckCurrentAttackTargetValid();
        return enemyBase.AttackTarget;
    }

    /// <summary>
    /// Translates combat controller callbacks into AI reactions for whichever driver is active.
    /// </summary>
    public void OnEnemyCombatManagerCallback(EnemyCombatController.EnemyCallBackType callbackType)
    {
        switch (callbackType)
        {
            case EnemyCombatController.EnemyCallBackType.IncomingAttack:
                {
                    IncomingAttack();
                    break;
                }
            case EnemyCombatController.EnemyCallBackType.Death:
                {
                    OnDeath();
                    break;
                }
            case EnemyCombatController.EnemyCallBackType.Knockdown:
                {
                    Stun();
                    break;
                }
            case EnemyCombatController.EnemyCallBackType.Awake:
                {
                    // Recovered from knockdown
                    Recover();
                    break;
                }
            case EnemyCombatController.EnemyCallBackType.ReturnedToIdle:
                {
                    // Returning to idle both allows a combo and ends the wait for idle.
                    if(!useStateMachine && blackboard != null)
                    {
                        blackboard.SetValue(PERFORM_COMBO, true);
                        blackboard.SetValue(WAIT_FOR_IDLE, false);
                    }

                    if(useStateMachine && enemyStateMachine != null)
                    {
                        enemyStateMachine.performCombo = true;
                        enemyStateMachine.waitForIdle = false;
                    }

                    break;
                }
            case EnemyCombatController.EnemyCallBackType.ProjectileFired:
                {
                    ReleaseProjectile();
                    break;
                }
            case EnemyCombatController.EnemyCallBackType.AttackSuccess:
                {
                    // Perform combo whenever attack is successful
                    if (!useStateMachine && blackboard != null)
                    {
                        blackboard.SetValue(PERFORM_COMBO, true);
                    }
                    if(useStateMachine && enemyStateMachine != null)
                    {
                        enemyStateMachine.performCombo = true;
                    }
                    
                    break;
                }
            case EnemyCombatController.EnemyCallBackType.TakeHit:
                {
                    // Ordinary hits are ignored here; only a hit that follows a chosen TakeHit
                    // defense advances the defense cursor.
                    if(waitForTakeHit)
                    {
                        // Set the next defense action and start the decision level timers
                        waitForTakeHit = false;
                        UseNextDefenseAction();
                    }
                    break;
                }
            default:
                break;
        }
    }

    /// <summary>
    /// Sets both flags so IsAIDisabled and IsMovementDisabled report true, and tells AttackManager
    /// the combo ended; it does not disable the tree or state machine.
    /// </summary>
    public void StopAI()
    {
        DisableAI = true;
        DisableMovement = true;

        if (Singleton<EntityManager>.Instance != null && Singleton<EntityManager>.Instance.AttackManager != null)
        {
            Singleton<EntityManager>.Instance.AttackManager.EndedCombo(this.enemyBase);
        }
    }

    /// <summary>
    /// Enables only the driver matching useStateMachine and only if it is currently off; the motor
    /// is resumed in every case.
    /// </summary>
    public void StartAI()
    {
        DisableAI = false;
        DisableMovement = false;

        // Enable behaviour tree
        if (behaviourTreeOwner != null && behaviourTreeOwner.enabled == false && !useStateMachine)
        {
            behaviourTreeOwner.enabled = true;
        }
        // Enable state machine
        else if(useStateMachine && enemyStateMachine != null && enemyStateMachine.enabled == false)
        {
            enemyStateMachine.enabled = true;
        }

        Motor.Resume();
    }

    /// <summary>
    /// ORs the global EntityManager flag with the local flag; with no EntityManager instance only
    /// the local flag counts.
    /// </summary>
    public bool IsAIDisabled()
    {
        bool disableAI = false;
        if (Singleton<EntityManager>.Instance)
        {
            disableAI = Singleton<EntityManager>.Instance.DisableAllAI;
        }
        return disableAI || DisableAI;
    }

    public bool IsMovementDisabled()
    {
        bool disableMovement = false;
        if (Singleton<EntityManager>.Instance)
        {
            disableMovement = Singleton<EntityManager>.Instance.DisableAllMovement;
        }

        return disableMovement || DisableMovement;
    }


    private void OnDeath()
    {
        StopAI();
    }

    /// <summary>
    /// Unsubscribing and nulling AIEvent drop the references this object holds to other components
    /// and to listeners.
    /// </summary>
    void OnDestroy()
    {
        enemyBase.CombatController.CombatControllerCallBack -= OnEnemyCombatManagerCallback;
        behaviourTreeOwner = null;
        enemyStateMachine = null;
        enemyTunablesComponent = null;
        enemyBase = null;
        blackboard = null;

        AIEvent = null;
    }

    /// <summary>
    /// Runs only while the selected driver is enabled. Example: with list [Block, Dodge] and one
    /// Block consumed (index 1), four seconds without a peek re-rolls the list and resets the index
    /// to 0.
    /// </summary>
    void Update()
    {
        if ((!useStateMachine && behaviourTreeOwner != null && behaviourTreeOwner.enabled) ||
            (useStateMachine && enemyStateMachine != null && enemyStateMachine.enabled))
        {
            // check if need to pause
            if (!useStateMachine)
            {
                // The behaviour tree is paused and resumed to follow GameManager.IsPaused, while
                // the state machine is ticked by hand only when the game is not paused.
                if (GameManager.IsPaused && !behaviourTreeOwner.isPaused)
                    behaviourTreeOwner.PauseBehaviour();
                else if (!GameManager.IsPaused && behaviourTreeOwner.isPaused)
                    behaviourTreeOwner.StartBehaviour();
            }
            else if(!GameManager.IsPaused)
                enemyStateMachine.OnUpdate();

            timeSinceLastPatternChange += Time.deltaTime;

            if (!IsAIDisabled() && !IsMovementDisabled() && timeSinceLastPatternChange >= DEFENSE_PATTERN_TIMEOUT)
            {
                // At index 0 nothing has been consumed, so only the timer restarts; otherwise the
                // peek re-rolls, because its timeout test is also true.
                if (currentPatternIndex > 0)
                    PeekNextDefenseAction();

                timeSinceLastPatternChange = 0.0f;
            }
        }
    } // END Update()

    #endregion



    #region Actions

    /// <summary>
    /// The enum is cast to int for the combat controller; the bool result is the controller's.
    /// </summary>
    public bool ArenaAttack (AttackTypes attackType, int AttackNo)
    {
        return enemyBase.CombatController.ArenaAttack((int)attackType, AttackNo);
    }

    public bool Block (bool Deffensive)
    {
        return enemyBase.CombatController.Block(Deffensive);
    }

    public bool FakeAttack()
    {
        return enemyBase.CombatController.FakeAttack();
    }

    public bool CounterAttack()
    {
        return enemyBase.CombatController.CounterAttack();
    }

    /// <summary>
    /// Stun disables the active driver and Recover re-enables it; both are reached through the
    /// Knockdown and Awake callbacks.
    /// </summary>
    public void Stun()
    {
        if (!useStateMachine)
        {
            if (behaviourTreeOwner != null)
            {
                behaviourTreeOwner.enabled = false;
            }
        }
        else if (enemyStateMachine != null)
        {
            enemyStateMachine.enabled = false;
        }
    }

    public void Recover()
    {
        if (!useStateMachine)
        {
            if (behaviourTreeOwner != null)
            {
                behaviourTreeOwner.enabled = true;
            }
        }
        else if (enemyStateMachine != null)
        {
            enemyStateMachine.enabled = true;
        }
    }

    /// <summary>
    /// direction is expected to be DODGE_LEFT or DODGE_RIGHT.
    /// </summary>
    public bool Dodge (int direction)
    {
        return enemyBase.CombatController.Dodge(direction);
    }

    public bool BackFlip()
    {
        return enemyBase.CombatController.BackFlip();
    }

    public void ReleaseHoldPosition()
    {
        movementHoldReleaseTime = float.MinValue;
    }

    /// <summary>
    /// Strict comparison: after HoldPosition(1.0) at time 10, holding reports true until time
    /// reaches 11.
    /// </summary>
    public bool IsHoldingPosition()
    {
        return movementHoldReleaseTime > Time.time;
    }

    public void HoldPosition(float holdTime)
    {
        movementHoldReleaseTime = Time.time + holdTime;
    }

    /// <summary>
    /// Only starts the ranged attack on the controller; the projectile is spawned when the
    /// ProjectileFired callback reaches ReleaseProjectile. Requires a non-null ProjectilePrefab.
    /// </summary>
    public bool ThrowProjectile()
    {
        return enemyBase.CombatController.RangeAttack((int)ProjectilePrefab.projectileType);
    }

    void ReleaseProjectile()
    {
        // Skipped when there is no prefab, when focus mode is active, or when a projectile was
        // already spawned this frame.
        if (ProjectilePrefab != null && Singleton<GameManager>.Instance.FocusModeTriggered == false && lastFrameProjectileReleased != Time.frameCount)
        {
            Quaternion rot = Quaternion.identity;

            // A knife is aimed along the enemy's facing; other types spawn with identity rotation.
            if (ProjectilePrefab.projectileType == EnemyProjectile.ProjectileType.Knife)
                rot = Quaternion.LookRotation(enemyBase.EnemyTransform.forward, Vector3.up);

            EnemyProjectile projectile = Instantiate(ProjectilePrefab, enemyBase.LeftHandTrailPoint.position, rot) as EnemyProjectile;
            if (projectile != null)
            {
                // Thrown toward the target's position at the moment of release; the frame is
                // recorded only after a successful spawn.
                projectile.Throw(enemyBase, AttackTarget.transform.position, 6.0f);
                lastFrameProjectileReleased = Time.frameCount;

                SendAIEvent(AIEventType.ReleasedProjectile);
            }
            else
            {
                AIDebugger.ErrorFormat("{0}'s projectile prefab does not have EnemyProjectile Component", name);
            }
        }
    }

    #endregion



    #region Defense Logic

    /// <summary>
    /// Reacts only while the current target is GameManager's Shuyan object. It performs the cached
    /// defense and holds position. A failed defense leaves the cursor in place, so the same action
    /// is tried against the next attack.
    /// </summary>
    void IncomingAttack()
    {
        if(AttackTarget != Singleton<GameManager>.Instance.Shuyan.gameObject)
        {
            return;
        }

        if (Singleton<EntityManager>.Instance != null && Singleton<EntityManager>.Instance.AttackManager != null)
        {
            Singleton<EntityManager>.Instance.AttackManager.EndedCombo(this.enemyBase);
        }

        waitForTakeHit = false;

        // Starts true so any action not listed below still counts as success and advances the
        // cursor.
        bool defenseSuccess = true;
        switch (nextDefenseAction)
        {
            case DefenseAction.Block:
                {
                    defenseSuccess = Block(true);
                    break;
                }
            case DefenseAction.Counter:
                {
                    defenseSuccess = CounterAttack();
                    break;
                }
            case DefenseAction.Dodge:
                {
                    defenseSuccess = Dodge(Random.Range(0, 2) == 0 ? DODGE_LEFT : DODGE_RIGHT);
                    break;
                }
            case DefenseAction.BackFlip:
                {
                    defenseSuccess = BackFlip();
                    break;
                }
            // TakeHit reports failure and defers advancing the cursor to the TakeHit callback.
            case DefenseAction.TakeHit:
                {
                    defenseSuccess = false;
                    waitForTakeHit = true;
                    break;
                }
            default:
                break;
        }

        HoldPosition(HOLD_TIME_INCOMING_ATTACK);

        if (defenseSuccess)
        {
            // Set the next defense action and start the decision level timers
            UseNextDefenseAction();
        }
    } // END IncomingAttack()

    /// <summary>
    /// Picks the first decision, in array order, whose health requirement is met, and uses the last
    /// entry as a fallback even when unmet. Example: with three entries and none met, entry 2 is
    /// chosen. An empty array leaves the decision null and returns false.
    /// </summary>
    bool CheckDefenseDecisionChanged()
    {
        bool changed = false;
        DefenseDecision previousDefenseDecision = currentDefenseDecision;
        currentDefenseDecision = null;

        for (int i = 0; i < Tunables.DefenseDecisions.Length; ++i)
        {
            DefenseDecision defenseDecision = Tunables.DefenseDecisions[i];
            if((defenseDecision != null && defenseDecision.HealthRequirement.IsRequirementMet(enemyBase)) ||
                i == Tunables.DefenseDecisions.Length - 1)
            {
                changed = (previousDefenseDecision != defenseDecision);
                currentDefenseDecision = defenseDecision;
                return changed;
            }
        }

        return changed;
    } // END CheckDefenseDecisionChanged()

    /// <summary>
    /// Reads the action at the cursor without consuming it. The decision check is the first operand
    /// of the condition, so the decision is refreshed on every peek. With AI or movement disabled
    /// the result is TakeHit.
    /// </summary>
    DefenseAction PeekNextDefenseAction()
    {
        DefenseAction nextDefenseAction = DefenseAction.TakeHit;

        if (IsAIDisabled() == false && IsMovementDisabled() == false)
        {
            if (CheckDefenseDecisionChanged() == true || currentPatternList == null || currentPatternList.Patterns == null
                || timeSinceLastPatternChange >= DEFENSE_PATTERN_TIMEOUT || currentPatternIndex >= currentPatternList.Patterns.Length)
            {
                currentPatternList = currentDefenseDecision.GetRandomPatternList();
                currentPatternIndex = 0;
            }

            if (currentPatternList != null && currentPatternIndex < currentPatternList.Patterns.Length)
            {
                nextDefenseAction = currentPatternList.Patterns[currentPatternIndex];
            }

            timeSinceLastPatternChange = 0.0f;
        }

        // The local shadows the field, so the result is copied out explicitly; the controller is
        // also told whether the next defense is a block.
        this.nextDefenseAction = nextDefenseAction;
        enemyBase.CombatController.NextDefenseIsBlock(this.nextDefenseAction == DefenseAction.Block);

        return nextDefenseAction;
    } // END PeekNextDefenseAction()

    /// <summary>
    /// Consumes the action at the cursor, then peeks the next one. Example: with [Block, Counter],
    /// the first call returns Block and caches Counter; the second returns Counter, leaves the
    /// index at 2, and the peek re-rolls the list.
    /// </summary>
    DefenseAction UseNextDefenseAction()
    {
        DefenseAction nextDefenseAction = DefenseAction.TakeHit;

        if (IsAIDisabled() == false && IsMovementDisabled() == false &&
            currentPatternList != null && currentPatternIndex < currentPatternList.Patterns.Length)
        {
            nextDefenseAction = currentPatternList.Patterns[currentPatternIndex];
            ++currentPatternIndex;
        }

        PeekNextDefenseAction();

        return nextDefenseAction;
    } // END UseNextDefenseAction()

    #endregion



    #region Roll Logic
    public bool CanPerformRangedAttack()
    {
        return ProjectilePrefab != null;
    }

    /// <summary>
    /// Random.Range with floats includes both ends: a weight of 100 or more always passes, and a
    /// weight of 0 passes only on a roll of exactly 0.
    /// </summary>
    public static bool WeightedRoll (float weight)
    {
        return Random.Range(ROLL_MIN, ROLL_MAX) <= weight;
    }

    public void SendAIEvent(AIEventType type)
    {
        if (AIEvent != null)
            AIEvent(type, enemyBase);
    }

    /// <summary>
    /// Until IncrementVolley marks the pattern started, repeated calls return the same attack.
    /// Example: with pattern [A, B], the calls return A, then B after IncrementVolley, then the
    /// first attack of a freshly rolled pattern, because B was last.
    /// </summary>
    public AttackTypes GetNextArenaAttack ()
    {
        if (patternStarted == false && currentAttack != AttackTypes.None)
            return currentAttack;

        // Check if need to execute current attack decision or next decision
        if (currentAttackDecision != null &&
            currentAttackDecision.HealthRequirement.IsRequirementMet(enemyBase))
        {
            bool isLastAttack = IsLastAttackInPattern();
            if (!IsAttackPatternAndAttacksAvailable() || isLastAttack || resetAttacks)
            {
                if(resetAttacks)
                    resetAttacks = false;

                // Until the decision's volley requirement is met, the decision is kept and only
                // the pattern is re-rolled.
                if (currentAttackDecision.DidMeetVolleyRequirement(volleyCount))
                {
                    // Find a different attack decision
                    FindRandomAttackDecision();
                }

                // Find a random attack pattern from current attack decision
                FindRandomAttackPattern(currentAttackDecision.Positioning == EnemyPositioning.CautiousRetreat);
            }
        }
        else
        {
            // Do not continue this attack pattern and find a new attack decision for Enemy
            resetAttacks = false;
            FindRandomAttackDecision();

            // Find a random attack pattern from the new attack decision
            FindRandomAttackPattern(currentAttackDecision.Positioning == EnemyPositioning.CautiousRetreat);
        }

        // Get current attack
        AttackTypes attack = AttackTypes.None;
        if (IsAttackPatternAndAttacksAvailable())
        {
            // Pre-increment clamped to the pattern's bounds, so the index never exceeds the last
            // attack.
            currentAttackIndex = Mathf.Clamp(currentAttackIndex + 1, 0, currentAttackPattern.Attacks.Count - 1);
            attack = currentAttackPattern.Attacks[currentAttackIndex];
        }

        currentAttack = attack;
        // The approach distance is recomputed for each attack returned, including None.
        distanceThreshold = GetDistanceThresholdForAttack();

        return attack;
    }

    bool IsAttackPatternAndAttacksAvailable()
    {
        return currentAttackPattern != null && currentAttackPattern.Attacks != null && currentAttackPattern.Attacks.Count > 0;
    }

    /// <summary>
    /// Only index 0 counts as first; with no usable pattern the answer is true.
    /// </summary>
    public bool IsFirstAttackInPattern()
    {
        bool firstAttack = true;

        if (IsAttackPatternAndAttacksAvailable())
        {
            firstAttack = (currentAttackIndex == 0);
        }

        return firstAttack;
    }

    /// <summary>
    /// Example: with a single-attack pattern, index -1 gives false and index 0 gives true; a
    /// missing or empty pattern gives true.
    /// </summary>
    public bool IsLastAttackInPattern()
    {
        bool lastAttack = true;

        if (currentAttackPattern != null && currentAttackPattern.Attacks != null)
        {
            lastAttack = (currentAttackIndex + 1 >= currentAttackPattern.Attacks.Count);
        }

        return lastAttack;
    }

    /// <summary>
    /// Index and started flag are reset even when no pattern is found; in that case the previous
    /// pattern stays current. With cautious retreat and a target beyond SpecialRangeMin, a back-off
    /// pattern is requested; when the target is closer and nothing matches, the back-off variant is
    /// tried as a fallback.
    /// </summary>
    void FindRandomAttackPattern(bool cautiousRetreat)
    {
        // Reset attack index
        currentAttackIndex = -1;
        patternStarted = false;

        if (currentAttackDecision != null)
        {
            AttackPattern attackPattern = null;

            GameObject attackTarget = getAttackTarget();

            bool cautiousRetreat_shouldBackOff = false;
            if (cautiousRetreat && attackTarget)
            {
                float distanceFromTarget = Vector3.Distance(enemyBase.EnemyTransform.position, attackTarget.transform.position);
                if (distanceFromTarget > enemyBase.CombatController.SpecialRangeMin)
                    cautiousRetreat_shouldBackOff = true;

                attackPattern = currentAttackDecision.GetRandomAttackPattern(cautiousRetreat, cautiousRetreat_shouldBackOff);

                // go to cautious pattern without back off
                if (cautiousRetreat_shouldBackOff == false && attackPattern == null)
                    attackPattern = currentAttackDecision.GetRandomAttackPattern(cautiousRetreat, true);

                if (attackPattern != null)
                    cautiousRetreatSpecialCase = true;
                else
                    cautiousRetreatSpecialCase = false;
            }
            else
            {
                cautiousRetreatSpecialCase = false;
                attackPattern = currentAttackDecision.GetRandomAttackPattern(false, false);
            }

            // Will be null if no applicable attacks found do to class override (i.e. Blue Cook)
            if (attackPattern != null)
            {
                currentAttackPattern = attackPattern;
            }
        }
    }

    /// <summary>
    /// Candidates meet the health requirement, are not the current decision, and are not spent
    /// single-use decisions. On the very first pick, a useAsFirst decision wins at once, ahead of
    /// that single-use check. Example: with current 1 and spent 3 among 0..3, each of 0 and 2 has a
    /// 50% chance. With no candidates the decision is unchanged, but volleys still reset.
    /// </summary>
    void FindRandomAttackDecision()
    {
        // Reset volley count
        volleyCount = 0;

        List<int> qualifiedAttacks = new List<int>();
        // Go through all available attacks
        for (int i = 0; i < Tunables.AttackDecisions.Length; ++i)
        {
            AttackDecision attack = Tunables.AttackDecisions[i];
            if (attack != null && attack.HealthRequirement.IsRequirementMet(enemyBase)
                && attack != this.currentAttackDecision)
            {
                if (currentAttackDecisionIndex == -1 && attack.useAsFirst)
                {
                    // Set initial attack
                    currentAttackDecisionIndex = i;
                    currentAttackDecision = attack;

                    if (attack.useOnlyOnce)
                    {
                        attack.alreadyUsed = true;
                    }

                    return;
                }

                if(attack.useOnlyOnce && attack.alreadyUsed)
                {
                    continue;
                }

                qualifiedAttacks.Add(i);
            }
        }

        // Get a random key from qualifiedAttacks
        int randomIndex = -1;
        if (qualifiedAttacks.Count > 0)
        {
            int key = Random.Range(0, qualifiedAttacks.Count);
            randomIndex = Mathf.Clamp(qualifiedAttacks[key], 0, Tunables.AttackDecisions.Length - 1);
        }

        // Set random attack decision if randomIndex is not default value
        if (randomIndex >= 0)
        {
            AttackDecision attackDecision = Tunables.AttackDecisions[randomIndex];
            if (attackDecision.useOnlyOnce)
            {
                attackDecision.alreadyUsed = true;
            }

            // Set initial attack
            currentAttackDecisionIndex = randomIndex;
            currentAttackDecision = attackDecision;
        }
    }

    /// <summary>
    /// Special attacks reuse the current distance when it already lies in the special range, so no
    /// repositioning is needed. Otherwise a random distance within the range is used. Example: with
    /// range 3 to 6, a target at 4.2 gives 4.2 and one at 8 gives a random value from 3 to 6.
    /// </summary>
    float GetDistanceThresholdForAttack()
    {
        if(IsSpecialAttack())
        {
            GameObject attackTarget = getAttackTarget();
            if (attackTarget != null)
            {
                float distance = Vector3.Distance(enemyBase.EnemyTransform.position, attackTarget.transform.position);
                if(distance >= enemyBase.CombatController.SpecialRangeMin &&
                   distance <= enemyBase.CombatController.SpecialRangeMax)
                {
                    return distance;
                }
            }
            return Random.Range(enemyBase.CombatController.SpecialRangeMin, enemyBase.CombatController.SpecialRangeMax);
        }
            
        return enemyBase.CombatController.AttackRange;   // Base attack distance
    }

    /// <summary>
    /// Reads currentAttack, which is the attack last returned by GetNextArenaAttack, or None after
    /// ResetAttack.
    /// </summary>
    internal bool IsSpecialAttack()
    {
        // Relies on enum ordering: every value at or above Special_BullRush counts as special.
        return (int)currentAttack >= (int)AttackTypes.Special_BullRush || currentAttack == AttackTypes.RangedAttack;
    }

    public AttackDecision GetCurrentDecision()
    {
        return currentAttackDecision;
    }

    public AttackPattern GetCurrentAttackPattern()
    {
        return currentAttackPattern;
    }

    public AttackTypes GetCurrentAttack()
    {
        return currentAttack;
    }

    public int GetCurrentAttackIndex()
    {
        return currentAttackIndex;
    }

    /// <summary>
    /// Leaves the decision and the volley count intact; the next GetNextArenaAttack skips the
    /// repeat shortcut because the attack is None, and re-rolls a pattern.
    /// </summary>
    public void ResetAttack()
    {
        resetAttacks = true;
        currentAttack = AttackTypes.None;
        currentAttackIndex = -1;
        currentAttackPattern = null;
        patternStarted = false;
    }

    /// <summary>
    /// Uses the Time.timeSinceLevelLoad clock, unlike the Time.time hold timer; with no decision
    /// the previous cooldown end is kept.
    /// </summary>
    public void StartAttackCooldown()
    {
        if (currentAttackDecision != null)
        {
            nextAttackTime = Time.timeSinceLevelLoad + currentAttackDecision.GetCurrentDecisionCooldown();
        }
    }

    public bool IsInCooldown()
    {
        return nextAttackTime > Time.timeSinceLevelLoad;
    }

    /// <summary>
    /// Counts toward the decision's volley requirement and lets GetNextArenaAttack move past the
    /// current attack.
    /// </summary>
    public void IncrementVolley ()
    {
        ++volleyCount;
        patternStarted = true;
    }

    public float GetCurrentDistanceThreshold()
    {
        return distanceThreshold;
    }
    #endregion


    #region Enemy Check Methods

    /// <summary>
    /// Builds a new list on each call. It skips null or destroyed entries and this enemy itself,
    /// pairs each with its distance, and keeps EntityManager's order without sorting.
    /// </summary>
    public List<KeyValuePair<EnemyBase, float>> GetEnemiesTooNear()
    {
        Vector3 enemyPosition = transform.position;
        List<EnemyBase> enemies = Singleton<EntityManager>.Instance.GetActiveEnemies();
        List<KeyValuePair<EnemyBase, float>> tooNearList = new List<KeyValuePair<EnemyBase, float>>();
        for (int i = 0; i < enemies.Count; ++i)
        {
            EnemyBase enemy = enemies[i];
            if (enemy && enemy != enemyBase)
            {
                float dist = Vector3.Distance(enemy.transform.position, enemyPosition);
                if (dist <= ENEMY_TOO_NEAR_DISTANCE)
                {
                    tooNearList.Add(new KeyValuePair<EnemyBase, float>(enemy, dist));
                }
            }
        }

        return tooNearList;
    }

    /// <summary>
    /// True for Attack or InnerCircle status; unlike GetAttackStatus, it does not update the cached
    /// status.
    /// </summary>
    public bool InInnerCircle
    {
        get
        {
            AttackStatus attackStatus = Singleton<EntityManager>.Instance.AttackManager.GetAttackStatus(enemyBase);
            return (attackStatus == AttackStatus.Attack || attackStatus == AttackStatus.InnerCircle);
        }
    }
    #endregion // Enemy Check Methods

    /// <summary>
    /// Returns on the first RangedAttack found in any pattern of any decision.
    /// </summary>
    private bool ContainsRangedAttack ()
    {
        for (int i = 0; i < Tunables.AttackDecisions.Length; ++i)
        {
            AttackDecision attackDecision = Tunables.AttackDecisions[i];
            List<AttackPattern> attackPatterns = attackDecision.AttackPatterns;
            if (attackPatterns != null)
            {
                for (int j = 0; j < attackPatterns.Count; ++j)
                {
                    if (attackPatterns[j].Attacks.Contains(AttackTypes.RangedAttack))
                        return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Both range checks re-validate the target through AttackTarget and measure from anchorPoint.
    /// </summary>
    public bool IsTargetInViewRange()
    {
        float distance = Vector3.Distance(anchorPoint.position, AttackTarget.transform.position);

        return distance <= viewRange;
    }

    public bool IsTargetInStartAttackRange()
    {
        float distance = Vector3.Distance(anchorPoint.position, AttackTarget.transform.position);

        return distance <= startAttackRange;
    }

    /// <summary>
    /// Refreshes the cache when the manager is reachable; otherwise the last known status is
    /// returned, which is None before the first fetch.
    /// </summary>
    public AttackStatus GetAttackStatus()
    {
        if (Singleton<EntityManager>.Instance && Singleton<EntityManager>.Instance.AttackManager != null)
            status = Singleton<EntityManager>.Instance.AttackManager.GetAttackStatus(enemyBase);

        return status;
    }
}

/// <summary>
/// Allows AttackCount attacks, then starts one random pause between DelayMin and DelayMax; control
/// is complete once the count is reached and the pause has ended.
/// </summary>
[System.Serializable]
public class EnemyAttackControl
{
    public float DelayMin = 1.5f;
    public float DelayMax = 2.5f;
    public int AttackCount = 5;

    int attacksUsed = 0;
    /// <summary>
    /// Reset sets this below zero so a pause can start; from its starting 0 the below-zero test
    /// fails, so without Reset no pause is scheduled and completion needs only the count.
    /// </summary>
    float delayTimeEnd = 0;

    public void Reset()
    {
        attacksUsed = 0;
        delayTimeEnd = float.MinValue;
    }

    public void UseAttack()
    {
        attacksUsed++;
        StartDelayIfNeeded();
    }

    /// <summary>
    /// Example: with AttackCount 5, the fifth use at time 10 with a roll of 2 ends the pause at 12;
    /// the end time is then positive, so no second pause starts before Reset.
    /// </summary>
    void StartDelayIfNeeded()
    {
        if (attacksUsed >= AttackCount && delayTimeEnd < 0.0f)
        {
            delayTimeEnd = Time.time + UnityEngine.Random.Range(DelayMin, DelayMax);
        }
    }

    /// <summary>
    /// Strict comparison: it becomes false on the use that reaches AttackCount.
    /// </summary>
    public bool CanAttack ()
    {
        return attacksUsed < AttackCount;
    }

    public bool IsAttackControlComplete ()
    {
        if (attacksUsed >= AttackCount && delayTimeEnd <= Time.time)
            return true;

        return false;
    }
}
