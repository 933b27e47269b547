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
    }
}
