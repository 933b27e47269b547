// Stand-in for PlayMaker's FsmStateAction: the base of the level-script actions, driven by its Fsm.
namespace HutongGames.PlayMaker
{
    public abstract class FsmStateAction
    {
        public Fsm Fsm { get; internal set; }
        public FsmState State { get; internal set; }
        // Set by Finish(); a finished action gets no more OnUpdate until its state is entered again.
        public bool Finished { get; internal set; }

        public void Finish() { Finished = true; }

        public virtual void Reset() { }
        public virtual void OnEnter() { }
        public virtual void OnUpdate() { }
        public virtual void OnExit() { }
        public virtual void OnDrawGizmos() { }
    }
}
