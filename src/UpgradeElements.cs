using UnityEngine;

/// <summary>
/// Values applied to Shuyan by the unlocked upgrades
/// </summary>
public class UpgradeElements
{
    public float MoreHealth1;
    public bool SweepKickEnabled;
    public bool GreetFlurryEnabled;
    public float MoreHealth2;
    /// <summary>
    /// Multipliers default to 1 and the health bonuses to 0, so anything not yet unlocked leaves
    /// Shuyan's stats unchanged.
    /// </summary>
    public float MoreStamina = 1f;
    public float FrenzyPenaltyMultiplier = 1f;
    public float ResourceGainMultiplier = 1f;
    public float DamageReductionMultiplier = 1f;
    public float LastComboMultiplier = 1f;
    public float GreetDamageMultiplier = 1f;
}
