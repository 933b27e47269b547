using UnityEngine;

/// <summary>
/// Base for objects the fighter can hit. The defaults ignore hits and report zero health, so
/// subclasses override what they need.
/// </summary>
public class Attackable : Interactable
{
	public bool AllowShuyanAttack					= true;	// Shuyan might use any means to attack the objects. Depending on what's available.

	public virtual void TakeHit(BaseAttackMove AttackObj, Transform TargetTransform)
	{
		
	}

	public virtual float GetCurrentHealth()
	{
		return 0.0f;
	}

	public virtual float GetMaxHealth()
	{
		return 0.0f;
	}
}
