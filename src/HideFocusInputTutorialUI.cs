/*
 * PlayMaker action that hides the input tutorial UI through the feedback manager, then finishes.
 */
using UnityEngine;

using HutongGames.PlayMaker;

[ActionCategory("Shuyan Custom Actions")]
public class HideFocusInputTutorialUI : FsmStateAction
{

    public HideFocusInputTutorialUI()
    {
        // Empty Constructor
    }

    public override void OnEnter()
    {
        // If the feedback manager singleton is missing, only a warning is logged and the action
        // still finishes.
        if (Singleton<FeedbackManager>.Instance)
        {
            Singleton<FeedbackManager>.Instance.HideInputTutorialUI();
        }
        else
        {
            Debug.LogWarning("FeedbackManager.Instance wasn't set, this is probably an issue");
        }
        Finish();

    }
}
