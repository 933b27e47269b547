/*
 * PlayMaker action that branches on a stored narrative decision. It reads the decision saved under
 * narrativeKey from the player data, either for the current episode or, with AnyEpisode set, from
 * the first of episodes 1 to 3 that has one, and compares it as text with narrativeValueToCheck. A
 * match sends decisionMetEvent, anything else sends decisionNotMetEvent, and the action then
 * finishes.
 */
using UnityEngine;

using HutongGames.PlayMaker;
using TooltipAttribute = HutongGames.PlayMaker.TooltipAttribute;

// Create a new ActionCategory to easily identify new custom actions
[ActionCategory("Shuyan Custom Actions")]
public class LoadNarrativeKey : FsmStateAction
{
    // Properties
    [TooltipAttribute("Enter the value to check for")]
    public int narrativeValueToCheck = 0;
    [TooltipAttribute("Enter the key to load")]
    public string narrativeKey = string.Empty;
    [RequiredField]
    [TooltipAttribute("The Event that will be triggered when the decision is met")]
    public FsmEvent decisionMetEvent;
    [RequiredField]
    [TooltipAttribute("The Event that will be triggered when the decision is not met")]
    public FsmEvent decisionNotMetEvent;
    public bool AnyEpisode = false;

    /// <summary>
    /// Kept between entries; when the scene manager or its player data is missing it is not
    /// re-read, so the value from an earlier entry decides the branch.
    /// </summary>
    private string narrativeValue = string.Empty;

    public LoadNarrativeKey()
    {
        // Empty Constructor
    }

    public override void OnEnter()
    {
        if (Singleton<ShuyanSceneManager>.Instance != null && Singleton<ShuyanSceneManager>.Instance.PlayerData != null)
        {
            if(AnyEpisode == false)
             {
                narrativeValue = Singleton<ShuyanSceneManager>.Instance.PlayerData.GetDecision(narrativeKey, Singleton<ShuyanSceneManager>.Instance.currentEpisodeNumber);
            }else
            {
                // Episodes are tried in order 1, 2, 3 and the loop stops at the first non-empty
                // decision; if all are empty, the last value read is kept.
                for (int i = 1; i < 4; i++)
                {
                    narrativeValue = Singleton<ShuyanSceneManager>.Instance.PlayerData.GetDecision(narrativeKey, i);
                    if(!string.IsNullOrEmpty(narrativeValue))
                    {
                        break;
                    }
                }
            }
        }

        // The number is turned into its text form, so a value of 2 matches only the stored string
        // "2"; an empty or null decision never matches and takes the not-met branch.
        if(!string.IsNullOrEmpty(narrativeValue) && narrativeValue == narrativeValueToCheck.ToString())
        {
            Fsm.Event(decisionMetEvent);
        }else
        {
            Fsm.Event(decisionNotMetEvent);
        }

        Finish();

    }
}
