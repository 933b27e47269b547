// Stand-in for PlayMaker's PlayMakerFSM component: holds one Fsm and drives it from the engine's Start/Update.
using UnityEngine;
using HutongGames.PlayMaker;

public class PlayMakerFSM : MonoBehaviour
{
    bool started;

    public Fsm Fsm { get; } = new Fsm();
    public FsmState[] FsmStates => Fsm.States;
    public string ActiveStateName => Fsm.ActiveStateName;

    public void SendEvent(string eventName) { Fsm.Event(eventName); }

    void Start() { started = true; Fsm.Start(); }
    void Update() { Fsm.Update(); }
    // Disabling leaves the active state; enabling again starts over from the start state.
    void OnEnable() { if (started) Fsm.Start(); }
    void OnDisable() { Fsm.Stop(); }
}
