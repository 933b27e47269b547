/*
 * PlayMaker action that stores failedOption as the level objectives manager's failed screen
 * options, then finishes.
 */
using UnityEngine;

using HutongGames.PlayMaker;
using TooltipAttribute = HutongGames.PlayMaker.TooltipAttribute;

// Create a new ActionCategory to easily identify new custom actions
[ActionCategory("Shuyan Custom Actions")]
public class ModifyFailureScreenOption : FsmStateAction
{
    [TooltipAttribute("Modify the Failure screen options")]
    public LevelObjectivesManager.FailedScreenOptions failedOption;

    public ModifyFailureScreenOption()
    {
        // Empty Constructor
    }

    public override void OnEnter()
    {
        // Without the objectives manager the value is not stored, and the setting already in place
        // stays.
        if (Singleton<LevelObjectivesManager>.Instance)
        {
            Singleton<LevelObjectivesManager>.Instance.failedScreenOptions = failedOption;
        }
        Finish();

    }
}
