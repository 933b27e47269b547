/*
 * Applies one idle type to a Shuyan reference, an enemy reference, or both, and then finishes.
 */
using HutongGames.PlayMaker;
using UnityEngine;

[ActionCategory("Shuyan Custom Actions")]
public class SetIdleType : FsmStateAction
{
    public enum IdleTypes
    {
        Normal,
        Relax = 3
    }
    public Shuyan ShuyanReference;
    public EnemyBase EnemyReference;
    public IdleTypes IdleType;

    public bool DisableBoredIdle;

    public override void OnEnter()
    {
        // Shuyan receives the enum as a float, so Relax becomes 3.0; the enemy receives it as an
        // int.
        if (ShuyanReference != null)
            ShuyanReference.SetIdleType((float)IdleType, true);

        if (EnemyReference != null)
            EnemyReference.SetIdleType((int)IdleType);

        Finish();
    }
}
