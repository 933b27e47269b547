/*
 * Sets whether the FocusInputManager accepts player control from the enable flag, then finishes;
 * Finish is reached only when that manager instance exists.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
    [ActionCategory("Shuyan Custom Actions")]
    public class EnablePlayerInput : FsmStateAction
    {
        
        [Tooltip("Disable / Enable Player input")]
        public bool enable = false;

        public override void OnEnter()
        {
            if (FocusInputManager.Instance != null)
            {
                //enable or disable player movement
                FocusInputManager.Instance.ControlEnabled = enable;

                Finish();
            }
        }
    }
}
