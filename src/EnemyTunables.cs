/*
 * Serializable enemy settings for one difficulty: health, damage and attack-speed multipliers,
 * plus the defense, arena-attack and focus-attack decision lists. The copy constructor gives each
 * copy its own arrays.
 */
using System;
using UnityEngine;

[Serializable]
public class EnemyTunables {
   
    public int MaxHealth = 100;
    public float DamageMultiplier = 1f;
    public float ArenaAttackSpeedMultiplier = 1f;
    public float FocusAttackSpeedMultiplier = 1f;

    /// <summary>
    /// These default to empty arrays rather than null, matching what the copy constructor does for
    /// a null source array.
    /// </summary>
    public DefenseDecision[] DefenseDecisions = new DefenseDecision[0];
    public AttackDecision[] AttackDecisions = new AttackDecision[0];
    public FocusAttackDecision[] FocusAttackDecisions = new FocusAttackDecision[0];

    public EnemyTunables () {}

    /// <summary>
    /// Scalars are copied directly, and each decision array is rebuilt element by element through
    /// that decision type's copy constructor, so replacing elements in the new arrays leaves the
    /// source's arrays alone. A null source array becomes an empty one, and a null NewEnemyTunables
    /// throws on the first read.
    /// </summary>
    public EnemyTunables (EnemyTunables NewEnemyTunables)
    {
        MaxHealth = NewEnemyTunables.MaxHealth;
        DamageMultiplier = NewEnemyTunables.DamageMultiplier;
        ArenaAttackSpeedMultiplier = NewEnemyTunables.ArenaAttackSpeedMultiplier;
        FocusAttackSpeedMultiplier = NewEnemyTunables.FocusAttackSpeedMultiplier;

        if (NewEnemyTunables.DefenseDecisions != null)
        {
            DefenseDecisions = new DefenseDecision[NewEnemyTunables.DefenseDecisions.Length];
            for (int i = 0; i < NewEnemyTunables.DefenseDecisions.Length; i++)
            {
                DefenseDecisions[i] = new DefenseDecision(NewEnemyTunables.DefenseDecisions[i]);
            }
        }
        else
            DefenseDecisions = new DefenseDecision[0];

        if (NewEnemyTunables.AttackDecisions != null)
        {
            AttackDecisions = new AttackDecision[NewEnemyTunables.AttackDecisions.Length];
            for (int i = 0; i < NewEnemyTunables.AttackDecisions.Length; i++)
            {
                AttackDecisions[i] = new AttackDecision(NewEnemyTunables.AttackDecisions[i]);
            }
        }
        else
            AttackDecisions = new AttackDecision[0];

        if (NewEnemyTunables.FocusAttackDecisions != null)
        {
            FocusAttackDecisions = new FocusAttackDecision[NewEnemyTunables.FocusAttackDecisions.Length];
            for (int i = 0; i < NewEnemyTunables.FocusAttackDecisions.Length; i++)
            {
                FocusAttackDecisions[i] = new FocusAttackDecision(NewEnemyTunables.FocusAttackDecisions[i]);
            }
        }
        else
            FocusAttackDecisions = new FocusAttackDecision[0];
    }
}
