/*
 * PlayMaker action that makes the player's combat controller roll toward TargetLocation, then
 * finishes.
 */
using UnityEngine;

using HutongGames.PlayMaker;

[ActionCategory("Shuyan Custom Actions")]
public class PlayCombatRoll : FsmStateAction
{
    // Properties
    public GameObject TargetLocation;

    public PlayCombatRoll()
    {
        // Empty Constructor
    }

    public override void OnEnter()
    {
        // The roll happens only when both the player and the target are set.
        if (Singleton<GameManager>.Instance.Shuyan && TargetLocation)
        {
            Singleton<GameManager>.Instance.Shuyan.CombatController.CombatRoll(GetLookingAngle());
        }
        Finish();

    }

    private float GetLookingAngle()
    {
        Vector3 delta = TargetLocation.transform.position - Singleton<GameManager>.Instance.Shuyan.ShuyanTransform.position;
        // Atan2 gives the angle from the +X axis in the XZ plane; negating it and adding 90
        // measures it from +Z instead. A target along +X gives 90, along +Z gives 0, and along -X
        // gives -90.
        float angle = Mathf.Atan2(delta.z, delta.x) * Mathf.Rad2Deg;
        angle = -angle + 90.0f;

        return angle;
    }
}
