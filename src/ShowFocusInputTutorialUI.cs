/*
 * Shows the focus input tutorial for a block or an attack at a high or low position, then
 * finishes. It uses a localized string stored under the state name plus
 * "_ShowFocusInputTutorialUI" when one exists, and the authored text otherwise.
 */
using UnityEngine;
using HutongGames.PlayMaker;

[ActionCategory ("Shuyan Custom Actions")]
public class ShowFocusInputTutorialUI : FsmStateAction
{
    public enum ActionType
    {
        Block,
        Attack
    }

    public enum PositionType
    {
        High,
        Low
    }

    public ActionType Action;
    public PositionType Position;
    public string TutorialText;

    public override void OnEnter()
    {
        string key = base.State.Name + "_ShowFocusInputTutorialUI";
        string localizedValue = LocalizationManager.Instance.GetValue (key);

        if (FeedbackManager.Instance) 
        {
            // The two enums become the block and high flags, so Attack with Low passes false and
            // false.
            if (localizedValue != string.Empty)
                FeedbackManager.Instance.ShowInputTutorialUI (Action == ActionType.Block, Position == PositionType.High, localizedValue);
            else
                FeedbackManager.Instance.ShowInputTutorialUI (Action == ActionType.Block, Position == PositionType.High, TutorialText);
        }
        else
        {
            // Without a FeedbackManager nothing is shown, but the action still finishes.
            Debug.LogWarning("FeedbackManager.Instance wasn't set, this is probably an issue");
        }

        Finish();
    }
}
