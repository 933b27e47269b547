/*
 * A PlayMaker action that, on entering its state, passes the inverse of enableAI to
 * SetDisableFocusAI on each listed enemy's FocusController and then finishes. Null enemies and
 * enemies without a FocusController are skipped.
 */
using HutongGames.PlayMaker;
using UnityEngine;
using TooltipAttribute = HutongGames.PlayMaker.TooltipAttribute;

[ActionCategory("Shuyan Custom Actions")]
public class ToggleEnemyFocusAI : FsmStateAction
{
    [Tooltip("Enemy's AI enabled/disabled")]
    public bool enableAI;

    [Tooltip("Enemy whose Focus AI needs to be enabled/disabled")]
    public EnemyBase[] enemies = new EnemyBase[1];

    public override void OnEnter()
    {
        if (enemies.Length > 0)
        {
            for (int i = 0; i < enemies.Length; i++)
            {
                if (enemies[i] && enemies[i].FocusController)
                {
                    enemies[i].FocusController.SetDisableFocusAI(!enableAI);
                }
            }
        }

        Finish();
    }
}
