/*
 * A PlayMaker action that, on entering its state, passes its two gain flags and three power flags
 * to the game manager's Shuyan and then finishes. Without a game manager or Shuyan it only logs a
 * warning.
 */
using HutongGames.PlayMaker;
using UnityEngine;

[ActionCategory("Shuyan Custom Actions")]
public class ToggleResourceGain : FsmStateAction
{
    public bool focusGain;
    public bool frenzyGain;

    public bool innerHealingPower;
    public bool ironSkinPower;
    public bool kiFistPower;

    public override void OnEnter()
    {

        if (GameManager.Instance && GameManager.Instance.Shuyan != null)
        {
            // Arguments go frenzy first, then focus, which is the reverse of the field order.
            GameManager.Instance.Shuyan.ToggleFocusFrenzyGain(frenzyGain, focusGain);
            GameManager.Instance.Shuyan.ToggleSpecialPowers(innerHealingPower, ironSkinPower, kiFistPower);
        }
        else
        {
            Debug.LogWarning("GameManager.Instance or GameManager.Instance.Shuyan wasn't set, this is probably an issue");
        }

        Finish();
    }
}
