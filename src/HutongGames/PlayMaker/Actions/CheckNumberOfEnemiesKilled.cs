/*
 * Counts enemies killed after the state is entered by saving the EntityManager's kill total on
 * entry and comparing the difference each frame.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
    [ActionCategory("Shuyan Custom Actions")]
    public class CheckNumberOfEnemiesKilled : FsmStateAction
    {
        public FsmEvent eventToTrigger;
        public int numEnemiesToBeKilled = 0;
        int enemiesKilledBefore;

        public override void OnEnter()
        {
            if (EntityManager.Instance != null)
            {
                enemiesKilledBefore = EntityManager.Instance.numEnemiesKilled;
            }
            else
            {
                Debug.LogWarning("Entity Mgr is null");
                Finish();
            }
        }

        public override void OnUpdate()
        {
            // With 5 kills at entry and a target of 3, the event fires once the total reaches 8; a
            // target of 0 fires on the first update.
            if (EntityManager.Instance != null && ((EntityManager.Instance.numEnemiesKilled - enemiesKilledBefore) >= numEnemiesToBeKilled))
            {
                if (eventToTrigger != null)
                {
                    Fsm.Event(eventToTrigger);
                }
                Finish();
            }
        }
    }
}
