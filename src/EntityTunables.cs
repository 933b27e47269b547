using System;
using UnityEngine;

/// <summary>
/// Difficulty-specific limits for how many enemies may attack together.
/// </summary>
[Serializable]
public class EntityTunables
{
    public EnemyAttackControl DefaultAttackControl; // Script to hold settings for a base enemy attack control to allow X number of enemies to attack
    public int SimultaneousAttackingEnemies = 1; // Number of enemies allowed to attack at the same time
    public int MaxEnemiesInInnerCircle = 2; // Number of enemies the entity manager will allow into the inner circle.
    /// <summary>
    /// Both values are only declared here; the code shown does not read them.
    /// </summary>
    public int MaxContinuousEnemies = 2;
    public float ContinuousCooldown = 5;
}
