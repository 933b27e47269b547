using UnityEngine;
using System.Collections.Generic;

namespace HutongGames.PlayMaker.Actions
{
    [ActionCategory("Shuyan Custom Actions")]
    public class CheckNumberOfEnemies : FsmStateAction
    {
        public enum eCompare { LESSTHAN = 0, GREATERTHAN };
        public FsmEvent eventToTrigger;
        public eCompare checkType = eCompare.LESSTHAN;
        public int numEnemiesToCheck;

        public override void OnEnter()
        {
            if (EntityManager.Instance == null)
            {
                // if there is no entity manager, there would be no enemies, so just check to exit instances of action not to hang scene loop
                Finish();
            }
        }

        public override void OnUpdate()
        {
            if (EntityManager.Instance != null)
            {
                List<EnemyBase> activeEnemies = EntityManager.Instance.GetActiveEnemies();
                int liveEnemies = 0;
                foreach (EnemyBase enemy in activeEnemies)
                {
                    // Enemies still on the active list with zero health are not counted as live.
                    if (enemy.GetCurrentHealth() > 0)
                    {
                        liveEnemies++;
                    }
                }

                // Trigger when the live enemy count passes the comparison of checkType
                if ((liveEnemies < numEnemiesToCheck && this.checkType == eCompare.LESSTHAN) ||
                   (liveEnemies > numEnemiesToCheck && this.checkType == eCompare.GREATERTHAN))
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
}
