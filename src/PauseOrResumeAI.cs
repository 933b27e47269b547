/*
 * PlayMaker action that turns thinking and movement on or off for all enemies through two global
 * flags on the entity manager, then finishes.
 */
using UnityEngine;

using HutongGames.PlayMaker;
using TooltipAttribute = HutongGames.PlayMaker.TooltipAttribute;

[ActionCategory("Shuyan Custom Actions")]
public class PauseOrResumeAI : FsmStateAction
{
    public enum AIToggle
    {
        Enabled,        // Allow the AI to think
        Disabled        // Don't allow the AI to think
    }

    // Properties
    [TooltipAttribute("Set all the enemies AI enabled or disabled")]
    public AIToggle SetEnemyAITo;
    [TooltipAttribute("Set all the enemies Movement enabled or disabled")]
    public AIToggle SetEnemyMovementTo;

    public PauseOrResumeAI()
    {
    }

    public override void OnEnter()
    {
        // Both flags are written on every entry; without an entity manager only a warning is
        // logged.
        if (Singleton<EntityManager>.Instance)
        {
            // The enum names the wanted setting while the flags are negated: Enabled writes false
            // to DisableAllAI and Disabled writes true.
            if (SetEnemyAITo == AIToggle.Enabled)
            {
                Singleton<EntityManager>.Instance.DisableAllAI = false;
            }
            else
            {
                Singleton<EntityManager>.Instance.DisableAllAI = true;
            }

            // Movement is set independently of AI, so enemies can think while movement is stopped,
            // or the reverse.
            if (SetEnemyMovementTo == AIToggle.Enabled)
            {
                Singleton<EntityManager>.Instance.DisableAllMovement = false;
            }
            else
            {
                Singleton<EntityManager>.Instance.DisableAllMovement = true;
            }
        }
        else
        {
            Debug.LogWarning("EntityMgr is null");
        }
        Finish();

    }
}
