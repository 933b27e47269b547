/*
 * NodeCanvas action that keeps an enemy following its motor's path and ends any combo
 * AttackManager has for it on start. Each update checks the path is still active, ending with
 * failure otherwise, and the motor is stopped while movement is disabled and when the task stops.
 */
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using UnityEngine;

public class FollowPathTask : ActionTask
{
	private EnemyBase enemy = null;

	protected override void OnExecute()
	{
		enemy = agent.GetComponent<EnemyBase>();
		if (CheckExitConditions(enemy))
		{
			return;
		}
		
		if (EntityManager.Instance && EntityManager.Instance.AttackManager != null)
		{
			EntityManager.Instance.AttackManager.EndedCombo(enemy);
		}

		enemy.AI.Motor.StartFollowPath();
	}
	
	protected override void OnUpdate()
	{
		if (enemy == null)
		{
			enemy = agent.GetComponent<EnemyBase>();
		}
		
		if (CheckExitConditions(enemy))
		{
			return;
		}

		if (enemy.AI.IsMovementDisabled())
		{
			enemy.AI.Motor.ForceStop();
		}
		else
		{
			enemy.AI.Motor.FollowGivenPath();
		}
	}

	protected override void OnStop()
	{
		if (agent != null)
		{
			if (enemy == null)
			{
				enemy = agent.GetComponent<EnemyBase>();
			}

			enemy.AI.Motor.ForceStop();
		}
	}
	
	private bool CheckExitConditions(EnemyBase enemy)
	{
		// A null enemy, AI or motor counts as not following, so the task fails instead of
		// proceeding.
		if (enemy != null && enemy.AI != null && enemy.AI.Motor != null && enemy.AI.Motor.IsFollowingPath())
		{
			return false;
		}
		
		EndAction(false);
		return true;
	}
}
