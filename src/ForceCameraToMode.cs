/*
 * PlayMaker action that sets the follow mode of a FollowCamera found in the scene to ForceToMode,
 * then finishes.
 */
using UnityEngine;

using HutongGames.PlayMaker;

[ActionCategory("Shuyan Custom Actions")]
public class ForceCameraToMode : FsmStateAction
{
    // Properties
    public FollowCamera.CameraFollowMode ForceToMode;

    public ForceCameraToMode()
    {
        // Empty Constructor
    }

    public override void OnEnter()
    {
        // The camera is looked up on every entry; if none is found the mode stays as it was.
        var camera = Object.FindObjectOfType<FollowCamera>();
        if (camera != null)
        {
            camera.Mode = ForceToMode;
        }
        Finish();
    }
}
