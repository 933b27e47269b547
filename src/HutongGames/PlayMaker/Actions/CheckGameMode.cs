/*
 * Waits until the GameManager's current mode equals the chosen one, checking on entry and every
 * frame, then sends the optional event and finishes.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
    [ActionCategory("Shuyan Custom Actions")]
    public class CheckGameMode : FsmStateAction
    {
        public FsmEvent eventToTrigger;
        public GameManager.GameModes gameMode;
        
        public override void OnEnter()
        {
            VerifyGameMode();
        }

        public override void OnUpdate()
        {
            VerifyGameMode();
        }

        private void VerifyGameMode()
        {
            // A missing GameManager counts as no match, and polling goes on.
            if (Singleton<GameManager>.Instance && Singleton<GameManager>.Instance.GameMode == gameMode )
            {
                // Special case, if we are in focus mode, but focus mode is triggered, then we should do nothing.
                if ( gameMode == GameManager.GameModes.Focus && Singleton<GameManager>.Instance.FocusModeTriggered )
                {
                    // Returning without Finish keeps the action polling, so in Focus mode it only
                    // completes once FocusModeTriggered reads false.
                    return;
                }

                if (eventToTrigger != null)
                {
                    Fsm.Event(eventToTrigger);
                }
                Finish();
            }
        }
    }
}
