/*
 * PlayMaker action that turns the arena input manager's roll direction limit on or off, then
 * finishes.
 */
using UnityEngine;

using HutongGames.PlayMaker;

[ActionCategory("Shuyan Custom Actions")]
public class LimitCombatRoll : FsmStateAction
{
    // Properties
    public bool limitRollDirection = false;

    public LimitCombatRoll()
    {
        // Empty Constructor
    }

    public override void OnEnter()
    {
        if (Singleton<ArenaInputManager>.Instance != null)
        {
            // The flag is written on every entry, so an action with it cleared lifts an earlier
            // limit.
            Singleton<ArenaInputManager>.Instance.LimitRollDirection = limitRollDirection;
        }
        Finish();

    }
}
