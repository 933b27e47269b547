/*
 * A PlayMaker action that checks every frame whether all listed enemies are dead and, once they
 * are, sends EventToTrigger and finishes.
 */
using HutongGames.PlayMaker;
using UnityEngine;
using TooltipAttribute = HutongGames.PlayMaker.TooltipAttribute;

[ActionCategory("Shuyan Custom Actions")]
public class TriggerEventOnEnemyDefeat : FsmStateAction
{
    [RequiredField]
    [Tooltip("The Event that will be triggered when all the enemies are dead")]
    public FsmEvent EventToTrigger;

    [Tooltip("Enemies that need to be defeated")]
    public EnemyBase[] Enemies = new EnemyBase[1];

    public override void OnUpdate()
    {
        if (Enemies != null && Enemies.Length > 0)
        {
            bool isComplete = true;

            for (int i = 0; i < Enemies.Length; i++)
            {
                EnemyBase enemy = Enemies[i];
                // Null entries count as defeated, so an array holding only nulls fires on the
                // first update, while an empty or null array never fires.
                if (enemy != null && !(enemy.isDead()))
                {
                    isComplete = false;
                }
            }

            if (isComplete)
            {
                Fsm.Event(EventToTrigger);
                Finish();
            }
        }
    }
}
