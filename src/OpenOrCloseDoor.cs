using UnityEngine;

using HutongGames.PlayMaker;
using TooltipAttribute = HutongGames.PlayMaker.TooltipAttribute;

[ActionCategory("Shuyan Custom Actions")]
public class OpenOrCloseDoor : FsmStateAction
{
    public enum DoorStatus
    {
        Close,      // This will close the door
        Open        // This will open the door
    }

    // Properties
    [RequiredField]
    [TooltipAttribute("Door object that should be opened or closed")]
    public Animator door;
    public DoorStatus status;

    public OpenOrCloseDoor()
    {
        // Empty Constructor
    }

    /// <summary>
    /// Drives the animator's "Active" bool: true for Open, false for Close. The name must match a
    /// bool parameter on the door's animator controller.
    /// </summary>
    public override void OnEnter()
    {
        if (door != null)
        {
            // Figure out the door status
            bool isOpen = false;
            if (status == DoorStatus.Open)
            {
                isOpen = true;
            }

            // Set the door status on the animator
            door.SetBool("Active", isOpen);
        }
        Finish();

    }
}
