/*
 * PlayMaker action that sets an assigned enemy's current health, then finishes.
 */
using UnityEngine;

using HutongGames.PlayMaker;

[ActionCategory("Shuyan Custom Actions")]
public class ModifyEnemyCurrentHealth : FsmStateAction
{
    // Properties
    public EnemyBase enemy;
    public float newHealth;

    public ModifyEnemyCurrentHealth()
    {
        // Empty Constructor
    }

    public override void OnEnter()
    {
        if (enemy != null)
        {
            // Only the upper bound is clamped: with MaxHealth 100, a newHealth of 150 sets 100,
            // while 40 sets 40.
            enemy.SetCurrentHealth(Mathf.Min(newHealth, enemy.MaxHealth));
        }
        Finish();
    }
}
