/*
 * NodeCanvas action that moves an enemy to attack distance from its target and decides when it may
 * attack. OnExecute sets the distance threshold: for Shuyan from the AI after advancing to the
 * next arena attack, otherwise 6 m for ranged enemies or the combat attack range. Each update
 * first runs the exit checks, which may end the task to start a combo, then steers to the point at
 * that threshold on the target–enemy line, or holds once inside it. Non-Shuyan targets end after a
 * random attack time; focus statuses end the task with failure.
 */
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using UnityEngine;

public class MoveToAttackPosition : ActionTask
{
	private BBParameter<GameObject> target;
	/// <summary>
	/// Stored on the blackboard and refreshed each update with the current distance to the target.
	/// </summary>
	private BBParameter<float> distanceFromTarget = float.MaxValue;

	private EnemyBase enemy = null;
	private EnemySteeringBehaviours steering;
	private AttackStatus status;

	private const float distanceOffset = .15f;
	private const float rangedAttackDistanceThreshold = 6f;

	/// <summary>
	/// -1 until set by OnExecute, FindNextAttack or a target change in PerformAttack.
	/// </summary>
	private float 					distanceThreshold = -1f;
	/// <summary>
	/// Stall timer: -1 when unused, otherwise the level time at which a stalled enemy is
	/// force-stopped.
	/// </summary>
	private float 					timer = -1f;
	/// <summary>
	/// Random duration between the enemy's MinAttackTime and MaxAttackTime; a non-Shuyan target
	/// ends the task once elapsedTime passes it.
	/// </summary>
	private float 					attackTime;
	private float 					maxAttackTime = 4;
	private float 					minAttackTime = 4;
	/// <summary>
	/// OnStop skips ForceStop while this is true; it starts true and OnExecute clears it once the
	/// exit checks pass.
	/// </summary>
	private BBParameter<bool> 		skippedAction = true;
	private BBParameter<bool> 		hasRangedAttack = false;
	
	protected override void OnExecute()
	{
		enemy = agent.GetComponent<EnemyBase>();
		minAttackTime = enemy.MinAttackTime;
		maxAttackTime = enemy.MaxAttackTime;
		attackTime = Random.Range(minAttackTime, maxAttackTime);
		
		steering = enemy.AI.Motor.SteeringBehaviours;
		target.value = enemy.AI.AttackTarget;
		hasRangedAttack.value = enemy.AI.hasRangedAttack;
		distanceFromTarget.value = Vector3.Distance(enemy.EnemyTransform.position, enemy.AI.AttackTarget.transform.position);

		if (enemy.IsAttackTargetShuyan())
		{
			bool enemyIsInCooldown = enemy.AI.IsInCooldown();
			// FindNextAttack runs at most once: here after a reset during cooldown, or below when
			// not in cooldown.
			if (enemy.AI.patternStarted)
			{
				enemy.AI.ResetAttack();

				if (enemyIsInCooldown)
				{
					// User can still win against a series of attacks so as long as they aren't completing an
					// attack then we will move on. Otherwise if he attacks during combo we shouldn't count that
					// in this attack's volley count.
					FindNextAttack();
				}
			}
			
			if (!enemyIsInCooldown)
			{
				FindNextAttack();
			}
		}
		else
		{
			// Ranged enemies stand off at 6 m unless in the cautious case.
			distanceThreshold = (hasRangedAttack.value && !enemy.AI.cautiousRetreatSpecialCase) ? rangedAttackDistanceThreshold : enemy.CombatController.AttackRange;
		}

		// Clears any stall timer left from a previous run.
		timer = -1f;
		
		if (ExitIfConditionsMet(enemy))
		{
			return;
		}
		
		skippedAction.value = false;
		
		if (steering == null)
		{
			return;
		}
		
		steering.ResetEnabledBehaviours();
		steering.EnableDefaultBehaviours();
		steering.SetBehaviourEnabled (EnemySteeringBehaviours.Behaviours.Arrive, true);
		// Seeking its own position leaves the enemy in place until OnUpdate sets a real seek
		// point.
		steering.SeekTarget = enemy.EnemyTransform.position;
	}
	
	protected override void OnUpdate()
	{
		if (enemy == null)
		{
			enemy = agent.GetComponent<EnemyBase>();
		}

		if (ExitIfConditionsMet(enemy))
		{
			return;
		}
		
		if (steering == null)
		{
			steering = enemy.AI.Motor.SteeringBehaviours;
			if (steering == null)
			{
				Debug.LogError("MoveToAttackPosition - steering behaviours is null");
				EndAction(false);
				return;
			}
		}

        Transform inCombatPosition = enemy.AI.AttackTarget.transform;

        Vector3 enemyPosition   = enemy.EnemyTransform.position;
        Vector3 moveDir         = enemyPosition - inCombatPosition.position;
		
		// Recomputed before NotInAttackRange reads it.
		distanceFromTarget.value = moveDir.magnitude;

        if (NotInAttackRange())
        {
            if (!steering.isOn(EnemySteeringBehaviours.Behaviours.Arrive))
            {
                steering.ResetEnabledBehaviours();
                steering.EnableDefaultBehaviours();
                steering.SetBehaviourEnabled(EnemySteeringBehaviours.Behaviours.Arrive, true);
            }

            // The seek point sits on the target-to-enemy line at distanceThreshold from the
            // target: enemy 5 m north with threshold 1.5 gives a point 1.5 m north of the target.
            moveDir.Normalize();
            moveDir *= distanceThreshold;
            moveDir += inCombatPosition.position;

            steering.SeekTarget = moveDir;
        }
        else if (!steering.isOn(EnemySteeringBehaviours.Behaviours.Hold))
        {
            // Inside range the enemy switches to Hold, re-applied only when Hold is off.
            steering.ResetEnabledBehaviours();
            steering.EnableDefaultBehaviours();
            steering.SetBehaviourEnabled(EnemySteeringBehaviours.Behaviours.Hold, true);
        }
	}
	
	protected override void OnStop()
	{
		if (agent != null && !skippedAction.value)
		{
			if (enemy == null)
			{
				enemy = agent.GetComponent<EnemyBase>();
			}

			enemy.AI.Motor.ForceStop();
		}
	}
	
	private bool NotInAttackRange()
	{
		// Out of range beyond threshold plus 0.15; for a special attack while moving, also when
		// closer than threshold minus 0.15. With threshold 2, a distance of 2.2 is out, and 1.8 is
		// out only for a moving special attack.
		if (distanceFromTarget.value > distanceThreshold + distanceOffset)
		{
			return true;
		}
		
		if (enemy.AI.IsSpecialAttack() && enemy.AI.Motor.isMoving && Mathf.Abs((distanceFromTarget.value - distanceThreshold)) > distanceOffset)
		{
			return true;
		}
		
		return false;
		
	}

	private void FindNextAttack()
	{
		// Advances the AI's arena attack, then takes the distance threshold the AI reports.
		AttackTypes attackType = enemy.AI.GetNextArenaAttack();
		distanceThreshold = enemy.AI.GetCurrentDistanceThreshold();
	}

	private bool ExitIfConditionsMet(EnemyBase enemy)
	{
		// Status is refreshed on every check before branching on whether Shuyan is the target.
		status = EntityManager.Instance.AttackManager.GetAttackStatus(enemy);

		if (enemy.IsAttackTargetShuyan())
		{
			return Shuyan_ConditionsMet(enemy);
		}

		return IfNotShuyan_ConditionsMet(enemy);
	}

	/// <summary>
	/// All possible exit conditions for this task based on if the target is not Shuyan.
	/// </summary>
	private bool IfNotShuyan_ConditionsMet(EnemyBase enemy)
	{
		switch (status)
		{
			case AttackStatus.FocusMode:
			case AttackStatus.FocusModeEnemy:
			{
				EndAction(false);
				return true;
			}
			default:
			{
				if (GameManager.Instance.GameMode == GameManager.GameModes.Focus || GameManager.Instance.FocusModeTriggered)
				{
					EndAction(false);
					return true;
				}
				
				if (elapsedTime > attackTime)
				{
					EndAction(true);
					return true;
				}
				return false;
			}
		}
	}

	/// <summary>
	/// All possible exit conditions for this task based on if the target is Shuyan.
	/// </summary>
	private bool Shuyan_ConditionsMet(EnemyBase enemy)
	{
		switch (status)
		{
			case AttackStatus.FocusModeEnemy:
			case AttackStatus.FocusMode:
			{
				EndAction(false);
                return true;
			}
			case AttackStatus.Attack:
			{
				// Attack status tries to attack; circle statuses let only the cautious case try.
				return PerformAttack(true);
			}
			case AttackStatus.InnerCircle:
			case AttackStatus.OuterCircle:
			{
                if (enemy.AI.cautiousRetreatSpecialCase)
                {
                    return PerformAttack(false);
                }
				
				EndAction(false);
				return true;
			}
			default:
			{
				return false;
			}
		}
	}

    /// <summary>
    /// Attack based on status and cool down checks.
    /// </summary>
    /// <param name="attackStatus">bool whether the status is Attack</param>
    private bool PerformAttack(bool attackStatus)
    {
        // Don't start if movement is disabled
        if (enemy.AI.IsMovementDisabled() && !enemy.AI.IsSpecialAttack())
        {
            EndAction(false);
            return true;
        }

        if (enemy.AI.anchorPoint != null && !enemy.AI.IsTargetInViewRange())
        {
            enemy.AI.shouldAttack = false;
            EndAction(false);
            return true;
        }

        // A changed target keeps the task running with a fresh threshold, and range is checked
        // again on the next update.
        if (target.value != enemy.AI.AttackTarget)
        {
            target.value = enemy.AI.AttackTarget;
            if (enemy.IsAttackTargetShuyan())
            {
                distanceThreshold = enemy.AI.GetCurrentDistanceThreshold();
            }
            return false;
        }

        // During cooldown any combo still registered for this enemy is ended.
        if (enemy.AI.IsInCooldown() && EntityManager.Instance != null && EntityManager.Instance.AttackManager != null && EntityManager.Instance.AttackManager.IsComboing(enemy))
        {
            EntityManager.Instance.AttackManager.EndedCombo(enemy);
        }

        if (enemy.AI.IsInCooldown() && enemy.AI.cautiousRetreatSpecialCase)
        {
            EndAction(false);
            return true;
        }

        if (!NotInAttackRange())
        {
            if (!enemy.AI.IsInCooldown())
            {
                // A normal enemy needs AttackManager to accept StartCombo; the cautious case ends
                // successfully without registering a combo.
                if ((!enemy.AI.cautiousRetreatSpecialCase && EntityManager.Instance.AttackManager.StartCombo(enemy)) || enemy.AI.cautiousRetreatSpecialCase)
                {
                    EndAction(true);
                    return true;
                }
            }
        }
        else if (!enemy.AI.Motor.isMoving)
        {
            // Out of range but not moving counts as stalled: a 3.5 s timer starts, so one started
            // at level time 10 expires at 13.5.
            if (timer < 0f)
            {
                timer = Time.timeSinceLevelLoad + 3.5f;
            }

            if (EntityManager.Instance != null && EntityManager.Instance.AttackManager != null)
            {
                EntityManager.Instance.AttackManager.EndedCombo(enemy);
            }

            // Runs the motor's physics cast on about half the updates.
            if (Random.value > 0.5f)
            {
                // This will do a cast to see if there is a wall within 1-1.2 m, then move in the opposite dir if there is and swap that value
                enemy.AI.Motor.DoPhysicsCast();
            }

            // Once the timer has passed and no cooldown is active, the motor is force-stopped and
            // the timer cleared so a new stall can be timed.
            if (!enemy.AI.IsInCooldown() && timer < Time.timeSinceLevelLoad)
            {
                timer = -1f;
                enemy.AI.Motor.ForceStop();
            }
        }
        return false;
    }
}
