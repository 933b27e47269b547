/*
 * Gates a decision on enemy health: the base requirement always fails, and the health variant
 * passes when current health as a percentage of MaxHealth lies between LowerPercent and
 * UpperPercent.
 */
using UnityEngine;
using System;

public abstract class DecisionRequirement
{
    public virtual bool IsRequirementMet(EnemyBase Enemy)
    {
        return false;
    }
}

[System.Serializable]
public class HealthDecisionRequirement : DecisionRequirement
{
    [Range(0, 100)]
    public float UpperPercent;
    [Range(0, 100)]
    public float LowerPercent;

    public HealthDecisionRequirement()
    {
        UpperPercent = 100;
        LowerPercent = 0;
    }

    public HealthDecisionRequirement(HealthDecisionRequirement NewHealthDecisionRequirement)
    {
        UpperPercent = NewHealthDecisionRequirement.UpperPercent;
        LowerPercent = NewHealthDecisionRequirement.LowerPercent;
    }

    public override bool IsRequirementMet(EnemyBase Enemy)
    {
        if (Enemy == null)
        {
            return true;
        }

        float healthPercent = (Enemy.GetCurrentHealth() / Enemy.MaxHealth) * 100;
        
        // The upper bound gets one point of slack, so UpperPercent 50 still accepts 50.8 percent,
        // while the lower bound is exact; a null enemy passes without any check.
        return healthPercent <= (UpperPercent+1)  && healthPercent >= LowerPercent;
    }
}
