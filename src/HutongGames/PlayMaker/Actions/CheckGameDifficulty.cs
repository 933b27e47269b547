/*
 * Waits until the game's difficulty equals the chosen one, checking on entry and then every frame,
 * and on a match sends the optional event and finishes.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
    [ActionCategory("Shuyan Custom Actions")]
    public class CheckGameDifficulty : FsmStateAction
    {
        public FsmEvent eventToTrigger;
        public GameManager.GameDifficulty gameDifficulty;

        public override void OnEnter()
        {
            VerifyGameDifficulty();
        }

        public override void OnUpdate()
        {
            VerifyGameDifficulty();
        }
        
        private void VerifyGameDifficulty()
        {
            // Nothing happens while no GameManager instance exists; the action simply keeps
            // polling.
            if (Singleton<GameManager>.Instance && GameManager.Difficulty == gameDifficulty)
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
