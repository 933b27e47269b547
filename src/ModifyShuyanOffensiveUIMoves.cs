/*
 * PlayMaker action that sets the offensive UI moves chance and its increase rate on the player's
 * focus controller, reached through the game manager, then finishes.
 */
using UnityEngine;

using HutongGames.PlayMaker;
using TooltipAttribute = HutongGames.PlayMaker.TooltipAttribute;

// Create a new ActionCategory to easily identify new custom actions
[ActionCategory("Shuyan Custom Actions")]
public class ModifyShuyanOffensiveUIMoves : FsmStateAction
{
    [TooltipAttribute("Modify the Offensive UI moves chance")]
    public float offensiveUIMovesChance;

    /// <summary>
    /// Defaults to 5, while the chance field defaults to 0.
    /// </summary>
    [TooltipAttribute("Modify the Offensive UI moves increase rate")]
    public float offensiveUIMovesIncreaseRate = 5.0f;

    public ModifyShuyanOffensiveUIMoves()
    {
        // Empty Constructor
    }

    public override void OnEnter()
    {
        // Game manager, Shuyan and focus controller are checked in turn; if any of them is
        // missing, neither value is written.
        if (Singleton<GameManager>.Instance != null && Singleton<GameManager>.Instance.Shuyan != null && Singleton<GameManager>.Instance.Shuyan.FocusController != null)
        {
            Singleton<GameManager>.Instance.Shuyan.FocusController.OffensiveUIMovesChance = offensiveUIMovesChance;
            Singleton<GameManager>.Instance.Shuyan.FocusController.OffensiveUIMovesIncreaseRate = offensiveUIMovesIncreaseRate;
        }
        Finish();
    }
}
