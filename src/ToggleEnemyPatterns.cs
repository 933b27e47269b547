/*
 * A PlayMaker action that calls Finish as soon as its state is entered and does no other work.
 */
using HutongGames.PlayMaker;
using UnityEngine;
using TooltipAttribute = HutongGames.PlayMaker.TooltipAttribute;

[ActionCategoryAttribute("Shuyan Custom Actions")]
public class ToggleEnemyPatterns : FsmStateAction
{
    [Tooltip("if true patterns are enabled if false patterns are disabled")]
    public bool SetPatternsEnabled = false;

    public override void OnEnter()
    {
        Finish();
    }
}
