/*
 * PlayMaker action that asks the entity manager's wave manager to hide the wave whose number is
 * set in WaveNumber, then finishes in the same frame.
 */
using UnityEngine;

using HutongGames.PlayMaker;
using TooltipAttribute = HutongGames.PlayMaker.TooltipAttribute;

//================================================================
//Shuyan Custom Actions
//================================================================
[ActionCategory("Shuyan Custom Actions")]
public class EndWave : FsmStateAction
{
    [TooltipAttribute("Wave Number to spawn")]
    public FsmInt WaveNumber;

    public EndWave()
    {
    }

    public override void OnEnter()
    {
        // WaveNumber is an FsmInt, so its Value can come from an FSM variable; the entity manager
        // singleton must exist here, since it is not checked.
        Singleton<EntityManager>.Instance.WaveManager.HideWave(WaveNumber.Value);
        Finish();
    }
}
