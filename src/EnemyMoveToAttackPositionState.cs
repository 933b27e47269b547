/*
 * Moves an enemy to a standoff distance from its attack target and decides when to hand off to the
 * attack, focus-mode, circling, anchored or default state. OnEnter sets the distance: for a Shuyan
 * target it reads the AI's current distance threshold after choosing the next arena attack,
 * otherwise it uses attack range or a fixed 6 units for ranged attackers. Each OnUpdate runs the
 * exit checks first and, if none fires, steers with Arrive toward a point at that distance or
 * switches to Hold once inside it. For Shuyan targets the AI's attack status decides, with
 * PerformAttack handling the Attack status, while other targets are attacked after a random delay.
 */
using UnityEngine;


public class EnemyMoveToAttackPositionState : State <EnemyStateMachine>
{
    private float distanceFromTarget = float.MaxValue;
    /// <summary>
    /// Standoff distance the enemy steers to, starting at -1. EnemyStateMachine reuses one instance
    /// of this state, and only some paths replace the value, so it can carry over from an earlier
    /// visit.
    /// </summary>
    private float distanceThreshold = -1f;
    private float timer = -1f;
    private float maxNonShuyanAttackTime = 4;
    private float minNonShuyanAttackTime = 4;
    
    const float distanceOffset = 0.15f;
    private EnemyBase enemy = null;
    private EnemySteeringBehaviours steering = null;
    private AttackStatus status;
    private GameObject target = null;
    private bool hasRangedAttack;
    private float elapsedTime = 0;
    private float notShuyanTargetAttackRate = 0;
    private const float rangedAttackDistanceThreshold = 6f;
    public override void OnEnter(EnemyStateMachine owner)
    { 
        enemy = owner.enemy;
        steering = enemy.AI.Motor.SteeringBehaviours;
        target = enemy.AI.AttackTarget;
        minNonShuyanAttackTime = enemy.MinAttackTime;
        maxNonShuyanAttackTime = enemy.MaxAttackTime;
        // Seconds that must pass in this state before a non-Shuyan target is attacked. Float
        // Random.Range can return either bound, so with 2 and 5 the delay is anywhere from 2 to 5.
        notShuyanTargetAttackRate = Random.Range(minNonShuyanAttackTime, maxNonShuyanAttackTime);
        hasRangedAttack = enemy.AI.hasRangedAttack;
        distanceFromTarget = Vector3.Distance(enemy.EnemyTransform.position, this.enemy.AI.AttackTarget.transform.position);

        if (enemy.IsAttackTargetShuyan())
        {
            // inCooldown is read before ResetAttack. So FindNextAttack runs exactly once when a
            // pattern had started, whatever the cooldown, and not at all when none had started and
            // the AI is in cooldown, which keeps the earlier threshold.
            bool inCooldown = enemy.AI.IsInCooldown();

            if (enemy.AI.patternStarted)
            {
                enemy.AI.ResetAttack();

                if (inCooldown)
                    FindNextAttack();
            }

            if (!inCooldown)
                FindNextAttack();
        }
        else
            distanceThreshold = (!hasRangedAttack || enemy.AI.cautiousRetreatSpecialCase) ? enemy.CombatController.AttackRange : rangedAttackDistanceThreshold;
		
        timer = -1f;

        // The exit checks run before steering is set up, and a state change here skips the
        // steering and elapsed-time resets below.
        if (ExitIfConditionsMet(owner))
            return;

        if (steering == null)
            return;

        steering.ResetEnabledBehaviours();
        steering.EnableDefaultBehaviours();
        elapsedTime = 0;
    }
    public override void OnUpdate(EnemyStateMachine owner)
    {
        elapsedTime += Time.deltaTime;

        if (enemy == null)
            enemy = owner.enemy;

        if (ExitIfConditionsMet(owner))
            return;

        // Steering stays null when OnEnter returned before reading it successfully. It is fetched
        // again here, and if still missing the error is logged and the enemy drops to the default
        // state.
        if (steering == null)
        {
            steering = enemy.AI.Motor.SteeringBehaviours;

            if (steering == null)
            {
                Debug.LogError("MoveToAttackPosition - steering behaviours is null");

                owner.GetFSM().ChangeState(owner.GetDefaultState());
                return;
            }
        }

        Transform attackTargetTransform = enemy.AI.AttackTarget.transform;
        Vector3 directionToAttackTarget = (enemy.EnemyTransform.position - attackTargetTransform.position);
        distanceFromTarget = directionToAttackTarget.magnitude;

        if (NotInAttackRange())
        {
            // Behaviours are only reset when Arrive is not already on, so steering is not
            // re-initialised every frame while approaching. The Hold branch below follows the same
            // rule.
            if (!steering.isOn(EnemySteeringBehaviours.Behaviours.Arrive))
            {
                steering.ResetEnabledBehaviours();
                steering.EnableDefaultBehaviours();
                steering.SetBehaviourEnabled(EnemySteeringBehaviours.Behaviours.Arrive, true);
            }

            // normalize target orientation vector
            // multiply by the distance the enemy should stay away from the target
            // add to the position of the target
            // Seek
        
            directionToAttackTarget.Normalize();
            // The seek point lies on the line from the target toward the enemy, at the standoff
            // distance. Example: target at (0,0,0), enemy at (10,0,0) and threshold 2 give
            // (1,0,0)*2 + (0,0,0) = (2,0,0). A zero offset stays zero after Normalize, so the seek
            // point is then the target itself.
            directionToAttackTarget *= distanceThreshold;
            directionToAttackTarget += attackTargetTransform.position;

            steering.SeekTarget = directionToAttackTarget;
        }
        else
        {
            if (!steering.isOn(EnemySteeringBehaviours.Behaviours.Hold))
            {
                steering.ResetEnabledBehaviours();
                steering.EnableDefaultBehaviours();
                steering.SetBehaviourEnabled(EnemySteeringBehaviours.Behaviours.Hold, true);
            }
        }
    }
    public override void OnExit(EnemyStateMachine owner)
    {
        owner.enemyAI.Motor.ForceStop();
        // Steering may be null here; the early return on a null steering in OnEnter leaves it
        // null.
        if (steering != null)
            steering.ResetEnabledBehaviours();
        elapsedTime = 0;
    }

    bool NotInAttackRange()
    {
        // Out of range means farther than threshold plus 0.15. During a special attack while the
        // motor moves, being more than 0.15 too close also counts. Example with threshold 2: 2.2
        // is out, 2.1 is in, and 1.8 is out only in the special-attack case.
        if (distanceFromTarget > (distanceThreshold + distanceOffset))
            return true;
        else 
        {
            if(enemy.AI.IsSpecialAttack() && enemy.AI.Motor.isMoving && Mathf.Abs(distanceFromTarget - distanceThreshold) > distanceOffset)
                return true;
        }
            
        return false;
    }

    void FindNextAttack()
    {
        AttackTypes attackType = enemy.AI.GetNextArenaAttack();
        distanceThreshold = enemy.AI.GetCurrentDistanceThreshold();
    }

    bool ExitIfConditionsMet(EnemyStateMachine owner)
    {
        status = owner.enemyAI.GetAttackStatus();

        if (enemy.IsAttackTargetShuyan())
            return ShuyanTargetConditionsMet(owner);
        else
            return NotShuyanTargetConditionsMet(owner);
    }
    bool NotShuyanTargetConditionsMet(EnemyStateMachine owner)
    {
        switch (status)
        {
        case AttackStatus.FocusMode:
        case AttackStatus.FocusModeEnemy:
            {
                owner.GetFSM().ChangeState(owner.GetFocusModeState());
                return true;
            }
        default:
            {
                // Besides a focus status, the game-wide Focus mode or a triggered focus also sends
                // the enemy to focus mode. Only after those checks does the random delay from
                // OnEnter start the attack.
                if (Singleton<GameManager>.Instance.GameMode == GameManager.GameModes.Focus || Singleton<GameManager>.Instance.FocusModeTriggered)
                {
                    owner.GetFSM().ChangeState(owner.GetFocusModeState());
                    return true;
                }
                if (elapsedTime > notShuyanTargetAttackRate)
                {
                    owner.GetFSM().ChangeState(owner.GetAttackState());
                    return true;
                }
            }
            return false;
        }
    }
    bool ShuyanTargetConditionsMet(EnemyStateMachine owner)
    {
        switch (status)
        {
            case AttackStatus.FocusModeEnemy:
            case AttackStatus.FocusMode:
            {
                owner.GetFSM().ChangeState(owner.GetFocusModeState());
                return true;
            }
            // The Attack status runs PerformAttack. Circle statuses go to the circling state,
            // except in the cautious-retreat special case, which attacks instead. Any other status
            // keeps this state.
            case AttackStatus.Attack:
                return PerformAttack(owner);
            case AttackStatus.InnerCircle:
            case AttackStatus.OuterCircle:
            {
                if(enemy.AI.cautiousRetreatSpecialCase)
                    return PerformAttack(owner);

                owner.GetFSM().ChangeState(owner.GetInnerAndOuterCircleState());
                return true;
            }
        }

        return false;
    }
    bool PerformAttack(EnemyStateMachine owner)
    {
        // Checks run in order, and the first one that changes state wins: disabled movement
        // outside a special attack, then an anchored enemy losing sight of the target, then a
        // changed target, cooldown cleanup, and finally range.
        if (enemy.AI.IsMovementDisabled() && !enemy.AI.IsSpecialAttack())
        {
            owner.GetFSM().ChangeState(owner.GetDefaultState());
            return true;
        }
        
        if (enemy.AI.anchorPoint != null && !enemy.AI.IsTargetInViewRange())
        {
            enemy.AI.shouldAttack = false;
            owner.GetFSM().ChangeState(owner.GetStayAtAnchoredPosState());
            return true;
        }
        
        // A new target updates the threshold only when it is Shuyan. Either way the method returns
        // false, so this check stays in the current state.
        if (target != enemy.AI.AttackTarget)
        {
            target = enemy.AI.AttackTarget;
            
            if (enemy.IsAttackTargetShuyan())
                distanceThreshold = enemy.AI.GetCurrentDistanceThreshold();
                
                return false;
            }
			
        if (enemy.AI.IsInCooldown() && Singleton<EntityManager>.Instance != null && Singleton<EntityManager>.Instance.AttackManager != null && Singleton<EntityManager>.Instance.AttackManager.IsComboing(enemy))
            Singleton<EntityManager>.Instance.AttackManager.EndedCombo(enemy);
        
        if (enemy.AI.IsInCooldown() && enemy.AI.cautiousRetreatSpecialCase)
        {
            owner.GetFSM().ChangeState(owner.GetInnerAndOuterCircleState());
            
            return true;
        }
        
        if (NotInAttackRange() == false)
        {
            EnemyAttackControl attackControl = Singleton<EntityManager>.Instance.AttackManager.GetAttackControl();

            // Because of short-circuiting, StartCombo is tried only outside cooldown and outside
            // the special case, and CanAttack is asked only after StartCombo returns true.
            if (!enemy.AI.IsInCooldown() && (enemy.AI.cautiousRetreatSpecialCase || (!enemy.AI.cautiousRetreatSpecialCase && Singleton<EntityManager>.Instance.AttackManager.StartCombo(enemy) && attackControl.CanAttack())))
            {
                owner.GetFSM().ChangeState(owner.GetAttackState());
                
                return true;
            }
        }
        else if (!enemy.AI.Motor.isMoving)
        {
            // While the enemy is out of range and stopped, a 3.5 second deadline is armed once.
            // Each call ends the combo and runs a physics cast about half the time. Once the
            // deadline passes outside cooldown, the motor is force-stopped and the deadline
            // disarmed. Example: armed at level time 10, the stop comes on the first call after
            // 13.5.
            if (timer < 0)
                timer = Time.timeSinceLevelLoad + 3.5f;
            
            if (Singleton<EntityManager>.Instance != null && Singleton<EntityManager>.Instance.AttackManager != null)
                Singleton<EntityManager>.Instance.AttackManager.EndedCombo(enemy);
            
            if (Random.value > .5f)
                enemy.AI.Motor.DoPhysicsCast();

            if (!enemy.AI.IsInCooldown())
            {
                if (timer < Time.timeSinceLevelLoad)
                {
                    timer = -1f;
                    enemy.AI.Motor.ForceStop();
                }
            }
        }

        return false;
    }
}
