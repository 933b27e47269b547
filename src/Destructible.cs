using UnityEngine;

/// <summary>
/// Breakable object on the Destructibles layer. Hits take health away and at zero the object is
/// destroyed, leaving DestroyedVersion (when set) in its place. With AllowShuyanAttack off, only
/// hits from others (enemies charging into it, scripted actions) count.
/// </summary>
public class Destructible : Attackable
{
    public float MaxHealth = 100f;
    public GameObject DestroyedVersion;

    private float CurrentHealth;

    private void Awake()
    {
        CurrentHealth = MaxHealth;
    }

    public override void TakeHit(BaseAttackMove AttackObj, Transform TargetTransform)
    {
        if (AttackObj)
        {
            TakeDamage(AttackObj.Damage, TargetTransform);
        }
    }

    /// <summary>
    /// TargetTransform is the attacker. Damage to an object already at zero is ignored.
    /// </summary>
    public void TakeDamage(float Damage, Transform TargetTransform)
    {
        if (CurrentHealth <= 0f)
        {
            return;
        }
        if (!AllowShuyanAttack && TargetTransform != null && GameManager.Instance != null &&
            GameManager.Instance.Shuyan != null && TargetTransform == GameManager.Instance.Shuyan.ShuyanTransform)
        {
            return;
        }

        CurrentHealth = Mathf.Max(0f, CurrentHealth - Damage);
        if (CurrentHealth <= 0f)
        {
            if (DestroyedVersion)
            {
                Instantiate(DestroyedVersion, transform.position, transform.rotation);
            }
            Destroy(gameObject);
        }
    }

    public override float GetCurrentHealth()
    {
        return CurrentHealth;
    }

    public override float GetMaxHealth()
    {
        return MaxHealth;
    }
}
