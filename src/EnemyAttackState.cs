/*
 * Runs an enemy's attack combo against Shuyan as one state of the enemy state machine. OnEnter
 * lets ExitIfConditionsMet redirect the machine first. If the shared attack control allows it,
 * OnEnter then takes the AI's current attack and arms owner.performCombo. A target other than
 * Shuyan gets one attack and is sent straight back to the move-to-attack-position state. While
 * Shuyan is the target, each OnUpdate checks ShouldEndCombo, waits for Idle when owner.waitForIdle
 * is set, and otherwise issues the stored attack and fetches the next one until the pattern's last
 * attack. OnExit starts the AI cooldown if an attack was performed and reports the combo as ended.
 */
using UnityEngine;

public class EnemyAttackState : State<EnemyStateMachine>
{
    private EnemyBase enemy;
    /// <summary>
    /// Attack for the next combo step. OnEnter seeds it from GetCurrentAttack, and
    /// GetNextArenaAttack replaces it after each step that isn't the pattern's last.
    /// </summary>
    private AttackTypes attack;
    /// <summary>
    /// Last attack status read by ExitIfConditionsMet. OnEnter's non-Shuyan branch reads it after
    /// that call to skip attacking in focus mode.
    /// </summary>
    private AttackStatus status;
    /// <summary>
    /// Set once the pattern's last attack has been issued, so the next armed step leaves the state
    /// instead of attacking.
    /// </summary>
    private bool isLastAttack;
    /// <summary>
    /// Set when any step counted as performed, so OnExit starts the AI cooldown only if this visit
    /// actually acted.
    /// </summary>
    private bool startCooldown;

    public EnemyAttackState() { }

    public override void OnEnter(EnemyStateMachine owner)
    {
        // Reset on every entry so flags from an earlier visit to this state don't carry over.
        enemy = owner.enemy;
        isLastAttack = false;
        startCooldown = false;

        // Besides possibly redirecting, this call refreshes status, which the else branch below
        // depends on.
        if (ExitIfConditionsMet(owner)) return;

        if (enemy.IsAttackTargetShuyan())
        {
            var attackControl = Singleton<EntityManager>.Instance.AttackManager.GetAttackControl();
            // cautiousRetreatSpecialCase enemies bypass the shared attack control limit here, as
            // they do in the per-step check.
            if (!attackControl.CanAttack() && !enemy.AI.cautiousRetreatSpecialCase)
            {
                owner.GetFSM().ChangeState(owner.GetMoveToAttackPosState());
                return;
            }

            attack = enemy.AI.GetCurrentAttack();
            // Arms the first combo step; ShuyanIsTargetOnUpdate performs it and clears the flag.
            owner.performCombo = true;
        }
        else
        {
            // Any other target gets a single attack unless the AI reports a focus mode status. The
            // state is then always left for the move-to-attack-position state.
            if (status != AttackStatus.FocusMode && status != AttackStatus.FocusModeEnemy)
            {
                AttackNonShuyanTarget();
            }
            owner.GetFSM().ChangeState(owner.GetMoveToAttackPosState());
        }
    }

    public override void OnUpdate(EnemyStateMachine owner)
    {
        // Falls back to owner.enemy when enemy hasn't been filled yet.
        if (enemy == null)
        {
            enemy = owner.enemy;
        }

        if (enemy.IsAttackTargetShuyan())
        {
            ShuyanIsTargetOnUpdate(owner);
        }
    }

    public override void OnExit(EnemyStateMachine owner)
    {
        // Each step aborts when IsInCooldown is true, so the cooldown is started on leaving rather
        // than at every attack.
        if (startCooldown)
        {
            owner.enemyAI.StartAttackCooldown();
        }

        // EndedCombo is reported on every exit, including early redirects from OnEnter. The guard
        // skips the call when the singleton or its AttackManager is absent.
        if (Singleton<EntityManager>.Instance && Singleton<EntityManager>.Instance.AttackManager != null)
        {
            Singleton<EntityManager>.Instance.AttackManager.EndedCombo(enemy);
        }
    }

    /// <summary>
    /// Runs one combo step. It leaves when ShouldEndCombo holds, holds while waitForIdle is set and
    /// the enemy isn't Idle, and issues the stored attack only when performCombo is armed. Every
    /// exit below goes to the inner-and-outer circle state for cautiousRetreatSpecialCase enemies
    /// and to the default state otherwise.
    /// </summary>
    private void ShuyanIsTargetOnUpdate(EnemyStateMachine owner)
    {
        if (ExitIfConditionsMet(owner)) return;

        if (ShouldEndCombo(enemy))
        {
            owner.performCombo = false;
            owner.waitForIdle = false;

            if (enemy.AI.cautiousRetreatSpecialCase)
            {
                owner.GetFSM().ChangeState(owner.GetInnerAndOuterCircleState());
            }
            else
            {
                owner.GetFSM().ChangeState(owner.GetDefaultState());
            }
            return;
        }

        var state = enemy.GetState();
        var shouldInterupt = owner.waitForIdle;
        if (shouldInterupt)
        {
            // Idle or the enum's default value both count as settled, which clears the wait so an
            // armed step can run.
            if (state == EnemyBase.EnemyState.Idle || state == default(EnemyBase.EnemyState))
            {
                shouldInterupt = false;
                owner.waitForIdle = false;
            }
        }

        bool shouldAttack = owner.performCombo && !shouldInterupt;
        if (shouldAttack)
        {
            // Clearing performCombo limits each armed step to a single attack.
            owner.performCombo = false;
            // The last attack was issued on an earlier step, so this step ends the combo instead
            // of attacking.
            if (isLastAttack)
            {
                if (enemy.AI.cautiousRetreatSpecialCase)
                {
                    owner.GetFSM().ChangeState(owner.GetInnerAndOuterCircleState());
                }
                else
                {
                    owner.GetFSM().ChangeState(owner.GetDefaultState());
                }
                return;
            }

            var attackControl = Singleton<EntityManager>.Instance.AttackManager.GetAttackControl();
            // Re-checked on every step: an exhausted attack control or an active AI cooldown ends
            // the combo. Cautious enemies skip only the attack control limit.
            if ((!attackControl.CanAttack() && !enemy.AI.cautiousRetreatSpecialCase) || enemy.AI.IsInCooldown())
            {
                if (enemy.AI.cautiousRetreatSpecialCase)
                {
                    owner.GetFSM().ChangeState(owner.GetInnerAndOuterCircleState());
                }
                else
                {
                    owner.GetFSM().ChangeState(owner.GetDefaultState());
                }
                return;
            }

            // performedAttack marks a successful action and shouldCancelCombo a failed one.
            // FocusMode counts as performed and also switches to the focus mode state at the end.
            bool performedAttack = false;
            bool shouldCancelCombo = false;
            bool shouldTriggerFocusMode = false;
            switch (attack)
            {
                case AttackTypes.Fake:
                    if (enemy.AI.FakeAttack())
                        performedAttack = true;
                    else
                        shouldCancelCombo = true;
                    break;
                case AttackTypes.Block:
                    if (enemy.AI.Block(false))
                        performedAttack = true;
                    else
                        shouldCancelCombo = true;
                    break;
                case AttackTypes.None:
                    owner.GetFSM().ChangeState(owner.GetDefaultState());
                    return;
                case AttackTypes.Dodge:
                    // Dodge direction is a coin flip, because the integer Random.Range(0, 2)
                    // returns 0 or 1.
                    if (enemy.AI.Dodge(Random.Range(0, 2) == 0 ? EnemyAI.DODGE_LEFT : EnemyAI.DODGE_RIGHT))
                        performedAttack = true;
                    else
                        shouldCancelCombo = true;
                    break;
                case AttackTypes.BackFlip:
                    if (enemy.AI.BackFlip())
                        performedAttack = true;
                    else
                        shouldCancelCombo = true;
                    break;
                case AttackTypes.FocusMode:
                    performedAttack = true;
                    if (Singleton<EntityManager>.Instance && Singleton<EntityManager>.Instance.AttackManager != null)
                    {
                        Singleton<EntityManager>.Instance.AttackManager.TriggerFocusMode(enemy);
                    }
                    shouldTriggerFocusMode = true;
                    break;
                case AttackTypes.RangedAttack:
                    if (enemy.AI.ThrowProjectile())
                        performedAttack = true;
                    else
                        shouldCancelCombo = true;
                    break;
                // Any other type is issued as an arena attack at the AI's current index. Unlike
                // the cases above, a failure goes straight to the default state whatever
                // cautiousRetreatSpecialCase says.
                default:
                    if (enemy.AI.ArenaAttack(attack, enemy.AI.GetCurrentAttackIndex()))
                        performedAttack = true;
                    else
                    {
                        owner.GetFSM().ChangeState(owner.GetDefaultState());
                        return;
                    }
                    break;
            }

            if (performedAttack)
                startCooldown = true;
            else if (shouldCancelCombo)
            {
                if (enemy.AI.cautiousRetreatSpecialCase)
                {
                    owner.GetFSM().ChangeState(owner.GetInnerAndOuterCircleState());
                }
                else
                {
                    owner.GetFSM().ChangeState(owner.GetDefaultState());
                }
                return;
            }

            // The volley count advances once per pattern, on its first attack.
            if (enemy.AI.IsFirstAttackInPattern())
            {
                enemy.AI.IncrementVolley();
            }

            if (enemy.AI.IsLastAttackInPattern())
            {
                isLastAttack = true;
                // Only a performed last attack consumes a slot from the shared attack control.
                // Cautious enemies never consume one, matching their bypass of CanAttack.
                if (performedAttack && !enemy.AI.cautiousRetreatSpecialCase)
                {
                    attackControl.UseAttack();
                }

                // If the enemy is still busy, the step that ends the combo waits until it returns
                // to Idle.
                if (state != EnemyBase.EnemyState.Idle)
                {
                    owner.waitForIdle = true;
                }
            }
            else
            {
                // Not the last attack, so the attack for the next step is fetched now.
                attack = enemy.AI.GetNextArenaAttack();
            }

            // The focus mode switch comes after the pattern bookkeeping, so the volley and
            // last-attack updates still apply to this step.
            if (shouldTriggerFocusMode)
            {
                owner.GetFSM().ChangeState(owner.GetFocusModeState());
            }
        }
    }

    /// <summary>
    /// Ends the combo when Shuyan is dead, the target is beyond the threshold, or the AI is
    /// disabled. It also ends it when movement is disabled outside a special attack, the game is in
    /// focus mode, or the enemy is taking damage. Example: a current threshold of 2 gives 2.145.
    /// Special attacks and back flips use SpecialRangeMax plus the same 0.145 margin instead.
    /// </summary>
    private bool ShouldEndCombo(EnemyBase enemy)
    {
        var distance = Vector3.Distance(enemy.EnemyTransform.position, enemy.AI.AttackTarget.transform.position);
        float threshold = enemy.AI.GetCurrentDistanceThreshold() + 0.145f;

        if (enemy.AI.IsSpecialAttack() || attack == AttackTypes.BackFlip)
        {
            threshold = enemy.CombatController.SpecialRangeMax + 0.145f;
        }

        return Singleton<GameManager>.Instance.Shuyan.isDead() ||
               distance > threshold ||
               enemy.AI.IsAIDisabled() ||
               (enemy.AI.IsMovementDisabled() && !enemy.AI.IsSpecialAttack()) ||
               Singleton<GameManager>.Instance.GameMode == GameManager.GameModes.Focus ||
               enemy.GetState() == EnemyBase.EnemyState.TakingDamage;
    }

    /// <summary>
    /// Returns true only after redirecting the machine, so callers must return at once. A
    /// non-cautious enemy with no active combo goes to move-to-attack-position. An anchored enemy
    /// that can't see its target stops attacking and returns to its anchor. Otherwise the status
    /// selects the circle state (non-cautious only) or focus mode. For non-Shuyan targets it only
    /// refreshes status and returns false.
    /// </summary>
    private bool ExitIfConditionsMet(EnemyStateMachine owner)
    {
        status = owner.enemyAI.GetAttackStatus();
        if (enemy.IsAttackTargetShuyan())
        {
            if (!enemy.AI.cautiousRetreatSpecialCase && !Singleton<EntityManager>.Instance.AttackManager.IsComboing(enemy))
            {
                owner.GetFSM().ChangeState(owner.GetMoveToAttackPosState());
                return true;
            }

            if (enemy.AI.anchorPoint != null && !enemy.AI.IsTargetInViewRange())
            {
                enemy.AI.shouldAttack = false;
                owner.GetFSM().ChangeState(owner.GetStayAtAnchoredPosState());
                return true;
            }

            switch (status)
            {
                case AttackStatus.Attack:
                    break;
                case AttackStatus.InnerCircle:
                case AttackStatus.OuterCircle:
                    if (!enemy.AI.cautiousRetreatSpecialCase)
                    {
                        owner.GetFSM().ChangeState(owner.GetInnerAndOuterCircleState());
                        return true;
                    }
                    break;
                case AttackStatus.FocusModeEnemy:
                case AttackStatus.FocusMode:
                    owner.GetFSM().ChangeState(owner.GetFocusModeState());
                    return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Fires one attack with no combo bookkeeping: a projectile when the AI has one and isn't a
    /// cautious special case, otherwise a fixed arena attack at index 0. Both return values are
    /// ignored.
    /// </summary>
    private void AttackNonShuyanTarget()
    {
        if (enemy.AI.hasRangedAttack && !enemy.AI.cautiousRetreatSpecialCase)
        {
            enemy.AI.ThrowProjectile();
        }
        else
        {
            enemy.AI.ArenaAttack(AttackTypes.Thug_Light_Jap_HeadLeft, 0);
        }
    }
}
