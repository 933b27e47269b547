/*
 * Turns on GameManager's showVictory flag when a GameManager exists, logs a warning when not, and
 * finishes in both cases.
 */
using UnityEngine;
using HutongGames.PlayMaker;

[ActionCategory ("Shuyan Custom Actions")]
public class ShowVictoryScreenUI : FsmStateAction
{
    public override void OnEnter()
    {
        if (GameManager.Instance != null)
        {
            GameManager.Instance.showVictory = true;
        }
        else
        {
            Debug.LogWarning("GameManager.Instance wasn't set, this is probably an issue");
        }

        Finish();
    }
}
