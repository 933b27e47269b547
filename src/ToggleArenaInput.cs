/*
 * A PlayMaker action that, when its state is entered, copies its six flags onto the
 * ArenaInputManager singleton and then finishes. This lets one state allow or forbid each arena
 * input at once. Turning movement off also stops the character through its combat controller. If
 * the singleton is missing, nothing is changed and only a warning is logged.
 */
using HutongGames.PlayMaker;
using UnityEngine;

[ActionCategory("Shuyan Custom Actions")]
public class ToggleArenaInput : FsmStateAction
{
    // Start enabled in this part is purely done for the purpose of 
    // making any changes in the future easier
    public bool ArenaMovementEnabled = true;
    public bool ArenaCombatRollEnabled = true;
    public bool ArenaLightAttackEnabled = true;
    public bool ArenaHeavyAttackEnabled = true;
    public bool ArenaBlockEnabled = true;
    public bool ArenaGreetEnabled = true;

    public override void OnEnter()
    {
        if (ArenaInputManager.Instance != null)
        {
            ArenaInputManager.Instance.MovementEnabled = ArenaMovementEnabled;
            ArenaInputManager.Instance.CombatRollEnabled = ArenaCombatRollEnabled;
            ArenaInputManager.Instance.LightAttackEnabled = ArenaLightAttackEnabled;
            ArenaInputManager.Instance.HeavyAttackEnabled = ArenaHeavyAttackEnabled;
            ArenaInputManager.Instance.BlockEnabled = ArenaBlockEnabled;
            ArenaInputManager.Instance.GreetEnabled = ArenaGreetEnabled;

            // ShuyanStop runs only when movement is being turned off. Turning movement on makes no
            // call on the controller.
            if (!ArenaMovementEnabled && GameManager.Instance.Shuyan.CombatController != null)
            {
                GameManager.Instance.Shuyan.CombatController.ShuyanStop();
            }
        }
        else
        {
            Debug.LogWarning("ArenaInputManager.Instance wasn't set, this is probably an issue");
        }
        Finish();
    }
}
