/*
 * A PlayMaker action that, on entering its state, calls EnableResourceButton or
 * DisableResourceButton on the FocusInterfaceManager singleton according to interactable, then
 * finishes. A missing singleton only produces a warning.
 */
using HutongGames.PlayMaker;
using UnityEngine;

[ActionCategory("Shuyan Custom Actions")]
public class ToggleResourceBarInteractable : FsmStateAction
{
    public bool interactable;

    public override void OnEnter()
    {
        if (FocusInterfaceManager.Instance != null)
        {
            if (this.interactable)
            {
                FocusInterfaceManager.Instance.EnableResourceButton();
            }
            else
            {
                FocusInterfaceManager.Instance.DisableResourceButton();
            }
        }
        else
        {
            Debug.LogWarning("FocusInterfaceManager.Instance or FocusInterfaceManager.Instance.FocusBar wasn't set, this is probably an issue");
        }
        Finish();
    }
}
