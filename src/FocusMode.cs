/*
 * NodeCanvas action that moves an enemy during focus mode. ExitIfConditionsMet runs first in every
 * execute and update, refreshing the AttackManager status and ending the task when movement is
 * disabled, steering is missing, or the status is Attack or a circle. With FocusModeEnemy status
 * the enemy seeks Shuyan and, once within attack range, asks AttackManager to begin the focus
 * animation. With other statuses it holds, or keeps to a ring at the outer circle distance plus a
 * random offset.
 */
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using UnityEngine;

public class FocusMode : ActionTask
{
	private EnemyBase enemy = null;
	/// <summary>
	/// Stops BeginFocusAnimation being requested again after one call succeeds; reset on each
	/// execute.
	/// </summary>
	private BBParameter<bool> focusModeLaunched = false;
	private EnemySteeringBehaviours steering = null;
	private AttackStatus status;

	/// <summary>
	/// Slight offset seek distance so not all enemies get to Shuyan at once.
	/// </summary>
	private BBParameter<float> distanceOffset = 0;
	
	protected override void OnExecute()
	{
		enemy = agent.GetComponent<EnemyBase>();
		steering = enemy.AI.Motor.SteeringBehaviours;

		if (ExitIfConditionsMet(enemy))
		{
			return;
		}
		
		steering.ResetEnabledBehaviours();
        steering.EnableDefaultBehaviours();
        steering.SetBehaviourEnabled (EnemySteeringBehaviours.Behaviours.Arrive, true);
		
		focusModeLaunched.value = false;
		// Drawn once per run and kept for the whole task.
		distanceOffset.value = Random.Range(0f, .75f);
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
		
		if (status == AttackStatus.FocusModeEnemy)
		{
            Vector3 shuyanPos = GameManager.Instance.Shuyan.ShuyanTransform.position;
            enemy.AI.Motor.SteeringBehaviours.SeekTarget = shuyanPos;

			Vector3 enemyPosition = agent.transform.position;
			float distance = Vector3.Distance(shuyanPos, enemyPosition);
			float attackDistance = enemy.CombatController.AttackRange;
			
			if (!focusModeLaunched.value && distance <= attackDistance)
			{
				bool didSucceed = EntityManager.Instance.AttackManager.BeginFocusAnimation(enemy);
				if (didSucceed)
				{
					focusModeLaunched.value = true;
				}
			}
            else if (!steering.isOn(EnemySteeringBehaviours.Behaviours.Arrive))
            {
                // Arrive is restored whenever it has been turned off and no launch is due this
                // update.
                steering.ResetEnabledBehaviours();
                steering.EnableDefaultBehaviours();
                steering.SetBehaviourEnabled(EnemySteeringBehaviours.Behaviours.Arrive, true);
            }
		}
		else
        {
            // While following a path or targeting someone other than Shuyan, the enemy only holds.
            if (enemy.AI.Motor.IsFollowingPath() || !enemy.IsAttackTargetShuyan())
            {
                steering.ResetEnabledBehaviours();
                steering.SetBehaviourEnabled(EnemySteeringBehaviours.Behaviours.Hold, true);
                return;
            }

            steering.SetBehaviourEnabled(EnemySteeringBehaviours.Behaviours.Arrive, true);
            steering.SetBehaviourEnabled(EnemySteeringBehaviours.Behaviours.Flee, false);
            steering.SetBehaviourEnabled(EnemySteeringBehaviours.Behaviours.Hold, false);

			Transform shuyanTransform = enemy.AI.AttackTarget.transform; 

            Vector3 	enemyPosition	= enemy.EnemyTransform.position;
            // The seek point lies on the line from the target through the enemy: enemy 6 m east,
            // outer circle 3 and offset 0.4 give a point 3.4 m east of the target.
            Vector3 	moveDir   		= enemyPosition - shuyanTransform.position;
			moveDir.Normalize();
            moveDir *=	EntityManager.Instance.OuterCircleDistance + distanceOffset.value;
			moveDir += 	shuyanTransform.position;
			
			steering.SeekTarget = moveDir;

		}
	}
	
	private bool ExitIfConditionsMet(EnemyBase enemy)
	{
        // Disabled movement or missing steering ends the task as a success; Attack and circle
        // statuses end it as a failure.
        if (enemy.AI.IsMovementDisabled())
        {
            EndAction(true);
            return true;
        }

        if (steering == null)
		{
			steering = enemy.AI.Motor.SteeringBehaviours;
			if (steering == null)
			{
				Debug.LogError("FocusMode Task - steering behaviours is null");
				EndAction(true);
				return true;
			}
		}
		
		status = EntityManager.Instance.AttackManager.GetAttackStatus(enemy);
		
		switch (status)
		{
			case AttackStatus.Attack:
			case AttackStatus.InnerCircle:
			case AttackStatus.OuterCircle:
			{
				EndAction(false);
				return true;
			}
		}
		return false;
	}
}
