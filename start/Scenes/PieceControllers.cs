// The Animator controllers of the level pieces (LevelPieces), beside the fighters' (Controllers):
// what their controller assets hold, in the same form.
using UnityEngine;

namespace GameStart
{
    public static partial class Controllers
    {
        // The training dummy's: its idle (whose clip tells it it is back) and its attack, whose clip
        // starts the move and lands the blow, which ends the attack.
        public static AnimatorController Dummy()
        {
            var m = new Machine();
            var idle = m.State("FocusIdle", "FocusIdle", 1f, null, loop: true);
            Event(idle, 0, "ReturnedToIdle");
            var attack = m.State("FocusAttack", "FocusAttack", 0.8f, null);
            var move = ScriptableObject.CreateInstance<FocusAttackMove>();
            move.Damage = 10;
            Event(attack, 0, "FocusAttackStarted", move);
            Event(attack, 0.4f, "FocusAttackHit");
            m.To(idle, attack, If("FocusAttack"));
            m.Exit(attack, idle);
            return m.Controller;
        }

        // A door's, a button's or the spikes': the second state while the bool holds.
        public static AnimatorController TwoStates(string off, string on, string parameter = "Active")
        {
            var m = new Machine();
            var a = m.State(off, off, 1f, null, loop: true);
            var b = m.State(on, on, 1f, null, loop: true);
            m.To(a, b, If(parameter));
            m.To(b, a, IfNot(parameter));
            return m.Controller;
        }

        // A door opened and closed by triggers (OpenDoorTrigger's), or a wall faded and restored
        // (Trigger_Wall's).
        public static AnimatorController Triggered(string off, string on, string toOn, string toOff)
        {
            var m = new Machine();
            var a = m.State(off, off, 1f, null, loop: true);
            var b = m.State(on, on, 1f, null, loop: true);
            m.To(a, b, If(toOn));
            m.To(b, a, If(toOff));
            return m.Controller;
        }
    }
}
