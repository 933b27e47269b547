/*
 * PlayMaker action that can end the current enemy wave, start the next one, or both, through the
 * entity manager's wave manager, then finish at once.
 */
using UnityEngine;

using HutongGames.PlayMaker;
using TooltipAttribute = HutongGames.PlayMaker.TooltipAttribute;

[ActionCategory("Shuyan Custom Actions")]
public class EnemyWaveController : FsmStateAction
{
    [TooltipAttribute("End the Current Enemy Wave")]
    public bool EndCurrentWave = false;
    [TooltipAttribute("Start The Next Enemy Wave")]
    public bool StartNextWave = false;

    public EnemyWaveController()
    {
    }

    public override void OnEnter()
    {
        // Without an entity manager both flags are ignored, but the action still finishes.
        if (Singleton<EntityManager>.Instance)
        {
            // The two flags are independent; with both set, all waves are hidden before the next
            // wave spawns, and with neither set nothing happens.
            if (EndCurrentWave)
            {
                Singleton<EntityManager>.Instance.WaveManager.HideAllWaves();
            }

            if (StartNextWave)
            {
                Singleton<EntityManager>.Instance.WaveManager.SpawnNextWave();
            }
        }
        Finish();

    }
}
