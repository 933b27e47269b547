/*
 * PlayMaker action that overwrites two enemy spawn tunables on the entity manager, the maximum
 * number of continuous enemies and the continuous cooldown, then finishes.
 */
using UnityEngine;

using HutongGames.PlayMaker;
using TooltipAttribute = HutongGames.PlayMaker.TooltipAttribute;

// Create a new ActionCategory to easily identify new custom actions
[ActionCategory("Shuyan Custom Actions")]
public class ModifyEnemySpawnParameters : FsmStateAction
{
    [TooltipAttribute("Modify the MaxContinuousEnemies parameter on EnityManager's Tunables")]
    public int maxContinuousEnemies = 2;

    [TooltipAttribute("Modify the ContinuousCooldown parameter on EnityManager's Tunables")]
    public int continuousCooldown = 5;

    public ModifyEnemySpawnParameters()
    {
        // Empty Constructor
    }

    public override void OnEnter()
    {
        // Both values are written only when the entity manager and its tunables exist; otherwise
        // the tunables keep their old values. The defaults written are 2 and 5.
        if (Singleton<EntityManager>.Instance && Singleton<EntityManager>.Instance.Tunables != null)
        {
            Singleton<EntityManager>.Instance.Tunables.MaxContinuousEnemies = maxContinuousEnemies;
            Singleton<EntityManager>.Instance.Tunables.ContinuousCooldown = continuousCooldown;
        }
        Finish();

    }
}
