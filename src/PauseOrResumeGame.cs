/*
 * PlayMaker action that pauses or unpauses the game through GameManager when its state is entered,
 * and can unpause again when the state is left.
 */
using UnityEngine;

using HutongGames.PlayMaker;
using TooltipAttribute = HutongGames.PlayMaker.TooltipAttribute;

[ActionCategory("Shuyan Custom Actions")]
[TooltipAttribute("Pauses the game")]
public class PauseOrResumeGame : FsmStateAction
{
    // Properties
    [TooltipAttribute("Pause or Unpause the Game")]
    public bool PauseGame;

    [TooltipAttribute("Resume game on Exit")]
    public bool ResumeOnExit;

    public PauseOrResumeGame()
    {
        // Empty Constructor
    }

    public override void OnEnter()
    {
        // Toggle Pause on the GameManager
        if (PauseGame)
        {
            GameManager.Pause(true);
        }
        else
        {
            GameManager.UnPause(true);
        }
        Finish();

    }

    /// <summary>
    /// With ResumeOnExit set, a pause made on entry lasts only until this state is left, when the
    /// game is unpaused here.
    /// </summary>
    public override void OnExit()
    {
        if(ResumeOnExit)
        {
            GameManager.UnPause(true);
        }
    }
}
