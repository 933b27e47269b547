/*
 * A NodeCanvas action that runs an enemy's attack combo. When the target is Shuyan, OnExecute
 * checks that the shared AttackManager allows an attack, takes the AI's current attack and raises
 * the blackboard flag _performCombo. OnUpdate consumes that flag to perform the attack, advances
 * to the next attack in the pattern, and ends the task when ShouldEndCombo or the exit checks say
 * so. For any other target it fires one ranged or light attack and ends at once. OnStop starts the
 * attack cooldown if an attack call succeeded and tells AttackManager the combo ended.
 */
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using UnityEngine;

public class Attack : ActionTask {

	private EnemyBase enemy = null;
	/// <summary>
	/// Attack for the next step; taken from GetCurrentAttack in OnExecute and advanced with
	/// GetNextArenaAttack after each non-final attack.
	/// </summary>
	private AttackTypes attack;
	/// <summary>
	/// Refreshed from AttackManager on every ExitIfConditionsMet call; OnExecute's non-Shuyan
	/// branch reads the value that call just stored.
	/// </summary>
	private AttackStatus status;
	/// <summary>
	/// Set once the pattern's last attack has been performed, so the next performCombo pass ends
	/// the task instead of attacking again.
	/// </summary>
	private bool isLastAttack = false;
    /// <summary>
    /// Set when any attack call reported success; OnStop reads it to start the enemy's attack
    /// cooldown.
    /// </summary>
    private bool startCooldown = false;

	protected override void OnExecute()
	{
		enemy = agent.GetComponent<EnemyBase>();
		// Cleared each run so flags from an earlier execution of this task don't carry over.
		isLastAttack = false;
        startCooldown = false;
        if (ExitIfConditionsMet(enemy))
        {
			return;
		}
		
		if (enemy.IsAttackTargetShuyan())
		{
			EnemyAttackControl attackControl = EntityManager.Instance.AttackManager.GetAttackControl();
            // The AttackManager limit is bypassed in the cautious case; otherwise a refused attack
            // ends the task as a success without attacking.
            if (!attackControl.CanAttack() && !enemy.AI.cautiousRetreatSpecialCase)
            {
                EndAction(true);
                return;
            }

			attack = enemy.AI.GetCurrentAttack();
            // Raising _performCombo makes the first OnUpdate perform this attack.
            blackboard.SetValue("_performCombo", true);
		}
		else
		{
            // Focus statuses skip the attack, but a non-Shuyan target always ends the task here.
            if (status != AttackStatus.FocusMode && status != AttackStatus.FocusModeEnemy)
            {
                AttackNonShuyanTarget();
            }
            EndAction(true);
		}
	}
	
	protected override void OnUpdate()
	{
		if (enemy == null)
		{
			enemy = agent.GetComponent<EnemyBase>();
		}

		if (enemy.IsAttackTargetShuyan())
        {
            ShuyanIsTargetOnUpdate(enemy);
        }
        else
        {
            // Target is no longer Shuyan: both combo flags are cleared before ending so the next
            // run starts from OnExecute's values.
            blackboard.SetValue("_performCombo", false);
            blackboard.SetValue("_waitForIdle", false);
            EndAction(true);
        }
	}

    /// <summary>
    /// Updates Attack logic if target was Shuyan
    /// </summary>
    private void ShuyanIsTargetOnUpdate(EnemyBase enemy)
    {
        if (ExitIfConditionsMet(enemy))
        {
            return;
        }

        if (ShouldEndCombo(enemy))
        {
            blackboard.SetValue("_performCombo", false);
            blackboard.SetValue("_waitForIdle", false);

            // With cautiousRetreatSpecialCase the task reports failure instead of success; the
            // same choice recurs at each exit below.
            if (enemy.AI.cautiousRetreatSpecialCase)
            {
                EndAction(false);
            }
            else
            {
                EndAction(true);
            }
            return;
        }

        EnemyBase.EnemyState state = enemy.GetState();

        bool waitForIdle = blackboard.GetValue<bool>("_waitForIdle");
        if (waitForIdle)
        {
            // Reaching Idle or Death releases the wait set after a pattern's last attack.
            if (state == EnemyBase.EnemyState.Idle || state == EnemyBase.EnemyState.Death)
            {
                waitForIdle = false;
                blackboard.SetValue("_waitForIdle", false);
            }
        }

        // An attack happens only on an update where _performCombo is raised and no idle wait is
        // pending; the flag is consumed right away.
        bool performCombo = blackboard.GetValue<bool>("_performCombo") && !waitForIdle;
        if (performCombo)
        {
            blackboard.SetValue("_performCombo", false);

            if (isLastAttack)
            {
                if (enemy.AI.cautiousRetreatSpecialCase)
                {
                    EndAction(false);
                }
                else
                {
                    EndAction(true);
                }
                return;
            }

            EnemyAttackControl attackControl = EntityManager.Instance.AttackManager.GetAttackControl();
            // Cooldown blocks even the cautious case, which otherwise ignores CanAttack.
            if ((!attackControl.CanAttack() && !enemy.AI.cautiousRetreatSpecialCase) || enemy.AI.IsInCooldown())
            {
                if (enemy.AI.cautiousRetreatSpecialCase)
                {
                    EndAction(false);
                }
                else
                {
                    EndAction(true);
                }
                return;
            }
            
            #region Decide on Attack Type
            bool attacked = false;
            bool didNotAttack = false;
            // Utility moves return whether they happened, and a false return ends the task under
            // Determine Flags. FocusMode ends the task and hands off to AttackManager; any other
            // type is an arena attack at the current pattern index.
            switch (attack)
            {
                case AttackTypes.Fake:
                    if (enemy.AI.FakeAttack())
                    {
                        attacked = true;
                    }
                    else
                    {
                        didNotAttack = true;
                    }
                    break;
                case AttackTypes.Block:
                    if (enemy.AI.Block(false))
                    {
                        attacked = true;
                    }
                    else
                    {
                        didNotAttack = true;
                    }
                    break;
                case AttackTypes.None:
                    EndAction(true);
                    return;
                case AttackTypes.Dodge:
                    // Integer Random.Range excludes its upper bound, so this passes 0 or 1 with
                    // even odds.
                    if (enemy.AI.Dodge(Random.Range(0, 2) == 0 ? 0 : 1))
                    {
                        attacked = true;
                    }
                    else
                    {
                        didNotAttack = true;
                    }
                    break;
                case AttackTypes.BackFlip:
                    if (enemy.AI.BackFlip())
                    {
                        attacked = true;
                    }
                    else
                    {
                        didNotAttack = true;
                    }
                    break;
                case AttackTypes.FocusMode:
                    EndAction(true);
                    // Counted as an attack so OnStop starts the cooldown.
                    attacked = true;
                    if (EntityManager.Instance && EntityManager.Instance.AttackManager != null)
                    {
                        EntityManager.Instance.AttackManager.TriggerFocusMode(enemy);
                    }
                    break;
                case AttackTypes.RangedAttack:
                    if (enemy.AI.ThrowProjectile())
                    {
                        attacked = true;
                    }
                    else
                    {
                        didNotAttack = true;
                    }
                    break;
                default:
                    if (!enemy.AI.ArenaAttack(attack, enemy.AI.GetCurrentAttackIndex()))
                    {
                        // Basically we failed at the attack because the targeting switched on the player and we hit no one.
                        // Kind of a hack because I have to return out at this point but it avoids some states needed to track
                        // attack failure on decisions
                        EndAction(true);
                        return;
                    }
                    else
                    {
                        attacked = true;
                    }
                    break;
            }
            #endregion

            #region Determine Flags
            if (attacked)
            {
                startCooldown = true;
            }
            else if (didNotAttack)
            {
                if (enemy.AI.cautiousRetreatSpecialCase)
                {
                    EndAction(false);
                }
                else
                {
                    EndAction(true);
                }
                return;
            }
            #endregion

            // The volley count rises once per pattern, on its first attack.
            if (enemy.AI.IsFirstAttackInPattern())
            {
                enemy.AI.IncrementVolley();
            }
			
			if (enemy.AI.IsLastAttackInPattern())
			{
				isLastAttack = true;

                // Only a non-cautious combo that actually attacked spends an AttackManager attack,
                // and only once per completed pattern.
                if (attacked && !enemy.AI.cautiousRetreatSpecialCase)
                {
                    attackControl.UseAttack();
                }

                // If the enemy is still busy, later updates hold off attacking until it returns to
                // Idle.
                if (state != EnemyBase.EnemyState.Idle)
                {
                    blackboard.SetValue("_waitForIdle", true);
                }
			}
			else
			{
                // Queue the next pattern entry for the following performCombo pass.
                attack = enemy.AI.GetNextArenaAttack();
			}
        }
    }

    private bool ShouldEndCombo(EnemyBase enemy)
	{
		float distance = Vector3.Distance (enemy.EnemyTransform.position, enemy.AI.AttackTarget.transform.position);
        // A 0.145 margin is added: with a threshold of 1.5 the combo ends once the target is more
        // than 1.645 away.
        float distanceThreshold = enemy.AI.GetCurrentDistanceThreshold() + .145f;

        // Special attacks and back flips are measured against the combat controller's maximum
        // special range instead.
        if (enemy.AI.IsSpecialAttack() || attack == AttackTypes.BackFlip)
        {
			distanceThreshold = enemy.CombatController.SpecialRangeMax + .145f;
		}
		
		// Any one of these ends the combo: Shuyan dead, target out of range, AI disabled, movement
		// disabled outside a special attack, Focus game mode, or the enemy taking damage.
		if (GameManager.Instance.Shuyan.isDead() || distance > distanceThreshold || 
			 enemy.AI.IsAIDisabled() ||
			(enemy.AI.IsMovementDisabled() && !enemy.AI.IsSpecialAttack()) ||
			(GameManager.Instance.GameMode == GameManager.GameModes.Focus || enemy.GetState() == EnemyBase.EnemyState.TakingDamage))
		{
			return true;
		}
		
		return false;
	}
	
	protected override void OnStop ()
	{
		if (agent != null)
        {
            if (enemy == null)
            {
                // Fetched here if it was never cached, since OnStop needs the enemy even without a
                // prior OnExecute.
                enemy = agent.GetComponent<EnemyBase>();
            }

            if (startCooldown)
            {
                enemy.AI.StartAttackCooldown();
            }

            if (EntityManager.Instance && EntityManager.Instance.AttackManager != null)
			{
				EntityManager.Instance.AttackManager.EndedCombo(enemy);
			}
		}
	}

    /// <summary>
    /// Determine's if certain exit conditions are met and then exit the task.
    /// </summary>
    private bool ExitIfConditionsMet(EnemyBase enemy)
    {
        // Status is refreshed even for non-Shuyan targets, where this method returns false.
        status = EntityManager.Instance.AttackManager.GetAttackStatus(enemy);

        if (enemy.IsAttackTargetShuyan())
        {
            // Without a combo registered in AttackManager, a normal enemy has nothing to continue.
            if (!enemy.AI.cautiousRetreatSpecialCase && !EntityManager.Instance.AttackManager.IsComboing(enemy))
            {
                EndAction(false);
                return true;
            }

            // Anchored enemies whose target has left view range stop attacking and clear
            // shouldAttack.
            if (enemy.AI.anchorPoint != null && !enemy.AI.IsTargetInViewRange())
            {
                enemy.AI.shouldAttack = false;
                EndAction(false);
                return true;
            }

            switch (status)
            {
                // Circle statuses end a normal enemy's attack while the cautious case carries on;
                // focus statuses end the task as a success.
                case AttackStatus.InnerCircle:
                case AttackStatus.OuterCircle:
                    {
                        if (!enemy.AI.cautiousRetreatSpecialCase)
                        {
                            EndAction(false);
                            return true;
                        }

                        return false;
                    }
                case AttackStatus.FocusModeEnemy:
                case AttackStatus.FocusMode:
                    {
                        EndAction(true);
                        return true;
                    }
            }

            return false;
        }
        return false;
    }

    private void AttackNonShuyanTarget()
    {
        if (enemy == null)
        {
            enemy = agent.GetComponent<EnemyBase>();
        }

        // Ranged enemies throw unless in the cautious case; everyone else uses a fixed light arena
        // attack at index 0.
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
