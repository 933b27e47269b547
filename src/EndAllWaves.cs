/*
 * PlayMaker action that, on entering its state, logs "End All Waves" at error level and finishes
 * at once; it calls nothing else.
 */
using UnityEngine;

using HutongGames.PlayMaker;

//================================================================
//Shuyan Custom Actions
//================================================================
[ActionCategory("Shuyan Custom Actions")]
public class EndAllWaves : FsmStateAction
{
    public EndAllWaves()
    {
    }

    public override void OnEnter()
    {
        Debug.LogError("End All Waves");
        Finish();
    }
}
