/*
 * A PlayMaker action that sends EventToTrigger once one entity's health falls to HealthPercentage
 * percent of its maximum, or once the entity dies. OnEnter resolves the target to an Attackable or
 * a Shuyan, records which one in isShuyan, and finishes at once when it finds neither. OnUpdate
 * then reads health and death through that choice.
 */
using HutongGames.PlayMaker;
using UnityEngine;

[ActionCategory("Shuyan Custom Actions")]
public class TriggerEventBasedWhenHealthAt : FsmStateAction 
{
	public FsmEvent EventToTrigger;
	public GameObject TargetEntity;
	public FsmFloat HealthPercentage;

	private Attackable attackable;
	private Shuyan shuyan;
	private bool isShuyan;

	public override void OnEnter()
	{
		isShuyan = false;
		attackable = null;
		shuyan = null;

		if (!HasTarget(TargetEntity))
		{
			Finish();
			return;
		}
	}

	public override void OnExit()
	{
		shuyan = null;
		attackable = null;
	}

	public override void OnUpdate()
	{
		// Death is checked first and short-circuits the ratio test. Example: a max health of 200
		// and a HealthPercentage of 25 give a threshold of 50, so the event fires once health is
		// 50 or less.
		if (IsTargetDead() || GetTargetHealth() <= GetTargetMaxHealth() * HealthPercentage.Value * 0.01f)
		{
			if (EventToTrigger != null)
			{
				Fsm.Event(EventToTrigger);
			}
			Finish();
		}
	}

	private bool HasTarget(GameObject entity)
	{
		if (entity != null)
		{
			// Attackable is tried first, so an object carrying both components is treated as an
			// Attackable.
			attackable = entity.GetComponent<Attackable>();
			if (attackable != null)
			{
				isShuyan = false;
				return true;
			}

			shuyan = entity.GetComponent<Shuyan>();
			if (shuyan != null)
			{
				isShuyan = true;
				return true;
			}
		}

		return false;
	}

	private float GetTargetHealth()
	{
		return isShuyan ? shuyan.CurrentHealth : attackable.GetCurrentHealth();
	}

	private bool IsTargetDead()
	{
		return isShuyan ? shuyan.isDead() : attackable == null || attackable.GetCurrentHealth() <= 0 || (attackable is EnemyCombatController && (attackable as EnemyCombatController).Enemy.isDead());
	}

	private float GetTargetMaxHealth()
	{
		return isShuyan ? shuyan.MaxHealth : attackable.GetMaxHealth();
	}
}
