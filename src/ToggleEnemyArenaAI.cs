/*
 * A PlayMaker action that, on entering its state, sets DisableAI and DisableMovement on each
 * listed enemy's AI to the inverses of enableAI and enableMovement, then finishes. Entries that
 * are null or have no AI are skipped.
 */
using HutongGames.PlayMaker;
using UnityEngine;
using TooltipAttribute = HutongGames.PlayMaker.TooltipAttribute;

[ActionCategory("Shuyan Custom Actions")]
public class ToggleEnemyArenaAI : FsmStateAction
{
    [Tooltip("Enemy's AI enabled/disabled")]
    public bool enableAI;

    [Tooltip("Enemy's Movement enabled/disabled")]
    public bool enableMovement;

    [Tooltip("Enemy whose Arena AI needs to be enabled/disabled")]
    public EnemyBase[] enemies = new EnemyBase[1];

    public override void OnEnter()
    {
        if (enemies.Length > 0)
        {
            for (int i = 0; i < enemies.Length; i++)
            {
                if (enemies[i] != null && enemies[i].AI != null)
                {
                    enemies[i].AI.DisableAI = !enableAI;
                    enemies[i].AI.DisableMovement = !enableMovement;

                    // StartAI runs only when both are enabled, and StopAI only when both are
                    // disabled. A mixed setting changes the two flags and calls neither.
                    if (enableAI && enableMovement)
                    {
                        enemies[i].AI.StartAI();
                    }

                    if (!enableAI && !enableMovement)
                    {
                        enemies[i].AI.StopAI();
                    }
                }
            }
        }
        Finish();
    }
}
