/*
 * A PlayMaker action that, on entering its state, finds the scene's AmbientLightSwitch and either
 * switches the light off for switchOffDuration or switches it on. It then sends eventTotrigger and
 * finishes. With no switch in the scene it logs a warning, skips the event and still finishes.
 */
using HutongGames.PlayMaker;
using UnityEngine;

[ActionCategory("Shuyan Custom Actions")]
public class ToggleAmbientLight : FsmStateAction
{
    public FsmEvent eventTotrigger;

    public LightStatus lightStatus;

    /// <summary>
    /// Passed unchanged to SwitchOffLight, and ignored when lightStatus is SwitchOn.
    /// </summary>
    public float switchOffDuration = -1f;

    public enum LightStatus
    {
        SwitchOff,

        SwitchOn
    }

    public override void OnEnter()
    {
        AmbientLightSwitch ambientLightSwitch = Object.FindObjectOfType<AmbientLightSwitch>();
        if (ambientLightSwitch)
        {
            switch (lightStatus)
            {
                case LightStatus.SwitchOff:
                    ambientLightSwitch.SwitchOffLight(switchOffDuration);
                    break;
                case LightStatus.SwitchOn:
                    ambientLightSwitch.SwitchOnLight();
                    break;
            }
            if (eventTotrigger != null)
            {
                Fsm.Event(eventTotrigger);
            }
        }
        else
        {
            Debug.LogWarning("Cannot find ambient light switch");
        }
        Finish();
    }
}
