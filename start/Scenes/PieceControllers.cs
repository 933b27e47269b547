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

        // A door's, a button's, the spikes' or a fading wall's: the second state while the bool `on`
        // holds, or, given triggers, from the trigger `on` until the trigger `off`.
        public static AnimatorController TwoStates(string first, string second, string on = "Active", string off = null)
        {
            var m = new Machine();
            var a = m.State(first, first, 1f, null, loop: true);
            var b = m.State(second, second, 1f, null, loop: true);
            m.To(a, b, If(on));
            m.To(b, a, off == null ? IfNot(on) : If(off));
            return m.Controller;
        }
    }
}
