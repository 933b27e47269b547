/*
 * PlayMaker action that shows the level's finish screen as a win or a loss through the level
 * objectives manager, then finishes.
 */
using UnityEngine;

using HutongGames.PlayMaker;

[ActionCategory("Shuyan Custom Actions")]
public class FinishLevel : FsmStateAction
{
    public enum FinishStatus
    {
        Win,
        Lose
    }
    public FinishStatus finishStatus;

    public FinishLevel()
    {
        // Empty Constructor
    }

    public override void OnEnter()
    {
        bool hasPlayerWon = false;

        // Win maps to true and Lose to false; that flag is what the finish screen receives.
        if (finishStatus == FinishStatus.Win)
        {
            hasPlayerWon = true;
        }

        // With no objectives manager no screen is shown, yet the action still finishes.
        if (Singleton<LevelObjectivesManager>.Instance)
        {
            Singleton<LevelObjectivesManager>.Instance.ShowFinishLevelScreen(hasPlayerWon);
        }

        Finish();

    }
}
