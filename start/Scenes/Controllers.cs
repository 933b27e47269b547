// What the fighters' Animator controller assets hold: the states with their tags, behaviours
// (and the attack moves set on them), clips (lengths, parameter curves, events), the transitions
// by the parameters the combat and focus controllers set, and the locomotion's root motion. The
// art is a placeholder, so lengths and times are plain values. Each fighter gets its own copy.
using System.Collections.Generic;
using UnityEngine;
using static UnityEngine.AnimatorConditionMode;

namespace GameStart
{
    public static partial class Controllers
    {
        // Shuyan's states: the arena's, then focus mode's.
        public static AnimatorController Shuyan()
        {
            var m = new Machine();
            var idle = m.State("ArenaIdle", "ArenaIdle", 1f, new ShuyanAnimationBehavior(), loop: true);
            idle.rootMotionZ = "SpeedZ";
            Curve(idle, "AllowInterruption", 1);
            Curve(idle, "AllowRoll", 1);

            // The attacks: the move on the state's behaviour, the blow at the clip's AttackHit event;
            // she may be interrupted (and roll) once it has landed.
            AnimatorState Attack(string name, float length, float hit, ArenaAttackMove move)
            {
                var s = m.State(name, "Attack", length, new ShuyanAnimationBehavior { AttackMove = move });
                Event(s, hit, "AttackHit");
                Curve(s, "AllowInterruption", 1, hit);
                Curve(s, "AllowRoll", 1, hit);
                m.Exit(s, idle);
                return s;
            }
            // The light attacks (and the heavy ones) share one placeholder move.
            m.Any(Attack("Finisher", 1.2f, 0.5f, Move(40, 5, 50, heavy: true, finisher: true)), If("CombatFinisher"));
            var light = Move(10, 2, 10);
            for (int i = 1; i <= 5; i++)
                m.Any(Attack("LightAttack" + i, 0.6f, 0.25f, light), If("LightAttack"), Eq("RandomLightAttack", i));
            m.Any(Attack("SweepKick", 1f, 0.5f, Move(20, 3, 30, heavy: true, area: true)), If("HeavyAttack"), Greater("AttackCount", 2));
            var heavy = Move(20, 3, 25, heavy: true);
            for (int i = 1; i <= 3; i++)
                m.Any(Attack("HeavyAttack" + i, 0.9f, 0.45f, heavy), If("HeavyAttack"), Eq("RandomHeavyAttack", i));

            var roll = m.State("CombatRoll", "CombatRoll", 0.6f, new ShuyanAnimationBehavior());
            roll.velocity = new Vector3(0, 0, 4);
            Curve(roll, "AllowInterruption", 1, 0.45f);
            Curve(roll, "AllowRoll", 1, 0.45f);
            m.Any(roll, If("CombatRoll"));
            m.Exit(roll, idle);

            // The block holds while the Block bool does; a parried blow plays its reaction.
            var block = m.State("Block", "Block", 1f, null, loop: true);
            Curve(block, "Blocking", 1);
            Curve(block, "AllowInterruption", 1);
            m.To(idle, block, If("Block"));
            m.To(block, idle, IfNot("Block"));
            var blocked = m.State("BlockSuccess", "BlockSuccess", 0.4f, null);
            Curve(blocked, "Blocking", 1);
            Curve(blocked, "AllowInterruption", 1);
            m.Any(blocked, If("BlockSuccess"));
            m.Exit(blocked, block);

            var hit = m.State("TakeHit", "TakeHit", 0.5f, new ShuyanAnimationBehavior());
            Curve(hit, "AllowInterruption", 1);
            m.Any(hit, If("TakeHit"));
            m.Exit(hit, idle);
            Knockdown(m, idle, new ShuyanAnimationBehavior(), new ShuyanAnimationBehavior());

            // The greet pose lasts while the Greet bool does; a catch grabs, spins and pushes.
            var greet = m.State("Greet", "Greet", 1f, null, loop: true);
            Curve(greet, "Greeting", 1);
            Curve(greet, "AllowInterruption", 1);
            m.Any(greet, If("GreetTrigger"));
            m.To(greet, idle, IfNot("Greet"));
            var grab = m.State("Grab", "Grab", 1f, new ShuyanAnimationBehavior(), loop: true);
            m.Any(grab, If("GreetSuccess"));
            var push = m.State("GreetPush", "GreetPush", 0.6f, null);
            m.Any(push, If("GreetPush"));
            m.Exit(push, idle);

            var interact = m.State("Interact", "Interact", 1f, null);
            Event(interact, 0.5f, "InterractObject");
            m.Any(interact, If("Interact"));
            m.Exit(interact, idle);

            m.Any(m.State("Victory", "Victory", 1f, null, loop: true), If("Victory"));
            var death = m.State("Death", "Death", 2f, null);
            Event(death, 2f, "ShuyanDied");
            m.Die(death);

            // Focus mode: her focus idle allows attacks; a tap's high or low attack (or the heavy
            // one) lands at its clip's FocusAttackHit event; block, dodge and hit reactions.
            var focusIdle = m.State("FocusIdle", "FocusIdle", 1f, new ShuyanFocusBehaviour(), loop: true);
            Curve(focusIdle, "AllowAttack", 1);
            Curve(focusIdle, "AllowInterruption", 1);
            m.To(idle, focusIdle, If("FocusMode"));
            m.To(focusIdle, idle, IfNot("FocusMode"));
            AnimatorState FocusAttack(string name, float length, float hit, FocusAttackMove move)
            {
                var s = m.State(name, "FocusAttack", length, new ShuyanFocusBehaviour { AttackMove = move });
                Event(s, hit, "FocusAttackHit");
                Curve(s, "AllowAttack", 1, hit + 0.05f);
                m.Exit(s, focusIdle);
                return s;
            }
            // A tap from her focus idle, or after an attack's blow, plays her high or low attack, or
            // the first step of an enabled combo (the Combo_ bools) that starts that way; a tap the
            // way the combo goes on plays its next step. A step's move carries its number (ComboNo).
            var high = FocusAttack("FocusAttackHigh", 0.6f, 0.25f, FocusMove(10, high: true));
            var low = FocusAttack("FocusAttackLow", 0.6f, 0.25f, FocusMove(10));
            var steps = new Dictionary<string, AnimatorState>();
            var combos = new[] { "HHLLH", "HLLHH", "LHHLL", "LLHHH" };
            foreach (var combo in combos)
                for (int n = 1; n <= 5; n++)
                {
                    string name = "FocusCombo" + combo.Substring(0, n);
                    bool up = combo[n - 1] == 'H';
                    if (!steps.ContainsKey(name)) steps[name] = FocusAttack(name, 0.6f, 0.25f, FocusMove(10, n, up));
                    if (n > 1) m.To(steps["FocusCombo" + combo.Substring(0, n - 1)], steps[name], If("FocusAttack"), Eq("FocusAttackType", up ? 0 : 1), If("Combo_" + combo));
                }
            foreach (var from in new List<AnimatorState>(steps.Values) { focusIdle, high, low })
            {
                foreach (var combo in combos)
                    m.To(from, steps["FocusCombo" + combo[0]], If("FocusAttack"), Eq("FocusAttackType", combo[0] == 'H' ? 0 : 1), If("Combo_" + combo));
                m.To(from, high, If("FocusAttack"), Eq("FocusAttackType", 0));
                m.To(from, low, If("FocusAttack"), Eq("FocusAttackType", 1));
            }
            m.Any(FocusAttack("FocusHeavyAttack", 0.9f, 0.45f, FocusMove(20)), If("FocusHeavyAttack"), If("FocusMode"));
            var focusBlock = m.State("FocusBlock", "FocusBlock", 1f, null, loop: true);
            Curve(focusBlock, "Blocking", 1);
            Curve(focusBlock, "AllowInterruption", 1);
            m.To(focusIdle, focusBlock, If("Block"));
            m.To(focusBlock, focusIdle, IfNot("Block"));
            var focusBlocked = m.State("FocusBlockSuccess", "BlockSuccess", 0.4f, new ShuyanFocusBehaviour());
            Curve(focusBlocked, "Blocking", 1);
            Event(focusBlocked, 0.2f, "ShowOffensiveUIMove");   // the offensive move the block earned, if any
            m.Any(focusBlocked, If("FocusBlockSuccess"), If("FocusMode"));
            m.To(focusBlocked, focusIdle, IfNot("Block"));   // let go: her turn
            m.Exit(focusBlocked, focusBlock);
            var dodge = m.State("FocusDodge", "FocusDodge", 0.7f, null);
            Curve(dodge, "Dodging", 1, 0, 0.5f);
            m.Any(dodge, If("FocusDodge"), If("FocusMode"));
            m.Exit(dodge, focusIdle);
            var focusHit = m.State("FocusTakeHit", "TakeHit", 0.5f, new ShuyanFocusBehaviour());
            m.Any(focusHit, If("TakeHit"), If("FocusMode"));
            m.Exit(focusHit, focusIdle);
            // A greet turns the blow aside (the clip's GreetDodgeTiming rises through it); a counter
            // from it strikes, and its clip's GreetFollowUpCheck may lead into a technique.
            var greetDodge = m.State("FocusGreetDodge", "FocusGreetDodge", 1.2f, new ShuyanFocusBehaviour());
            greetDodge.motion.SetCurve("", typeof(Animator), "GreetDodgeTiming", AnimationCurve.Linear(0, 0, 1.2f, 6));
            m.Any(greetDodge, If("FocusGreet"), If("FocusMode"));
            m.Exit(greetDodge, focusIdle);
            var counter = m.State("FocusGreetCounter", "FocusGreetCounter", 0.8f, new ShuyanFocusBehaviour { AttackMove = FocusMove(15) });
            Event(counter, 0.3f, "FocusAttackHit");
            Event(counter, 0.5f, "GreetFollowUpCheck");
            m.To(greetDodge, counter, If("FocusGreetCounter"));
            m.Exit(counter, focusIdle);
            // Her technique (Multi Punch, the one she learns first) plays at the speed the technique
            // sets (a multi-tap circle rewinds it until tapped); its clip's events name each move.
            var technique = TechniqueState(m, focusIdle, "MultiPunch", Eq("SeqTechNo", 1));
            technique.speedParameter = "AnimationSpeed";
            Event(technique, 0.5f, "TechniqueAttackStart", TechniqueMove(FocusTechniqueAttack.VisualTypes.TapCircle, 20));
            Event(technique, 1.5f, "TechniqueAttackStart", TechniqueMove(FocusTechniqueAttack.VisualTypes.MultiTap, 30));
            Event(technique, 3f, "TechniqueAttackStart", TechniqueMove(FocusTechniqueAttack.VisualTypes.SwipeArrow, 30, last: true));
            Technique(m, focusIdle, false);
            // The frenzy run's special attack: its clip's event starts the run's clock.
            var special = m.State("FocusSpecialAttack", "FocusSpecialAttack", 1f, null);
            Event(special, 0.3f, "StartExposureRun");
            m.Any(special, If("FocusSpecialAttack"), If("FocusMode"));
            m.Exit(special, focusIdle);
            return m.Controller;
        }

        // An enemy's states: the arena's, then focus mode's.
        public static AnimatorController Enemy()
        {
            var m = new Machine();
            m.Controller.floatDefaults["AnimationSpeed"] = 1;
            var idle = m.State("Idle", "Idle", 1f, new EnemyAnimationBehavior(), loop: true);
            idle.rootMotionX = "SpeedX";
            idle.rootMotionZ = "SpeedZ";
            Curve(idle, "AllowAttack", 1);
            Curve(idle, "AllowRotation", 1);

            // Each attack: its wind-up (Antic, at the AI's attack speed) carries the move and may be
            // cut short by StartAttack; the swing's clip lands the blow at its AttackHit event.
            AnimatorState Attack(string name, float antic, float length, float hit, ArenaAttackMove move)
            {
                var windUp = m.State(name + "Antic", "Antic", antic, new EnemyAnimationBehavior { AttackMove = move });
                windUp.speedParameter = "AnimationSpeed";
                Curve(windUp, "AllowRotation", 1);
                Curve(windUp, "Interruptable", 1);
                var swing = m.State(name, "ArenaAttack", length, new EnemyAnimationBehavior());
                Event(swing, hit, "AttackHit");
                m.To(windUp, swing, If("StartAttack"));
                m.Exit(windUp, swing);
                m.Exit(swing, idle);
                return windUp;
            }
            // The attack numbers of AttackTypes: light 1-6, heavy 7-10, the tornado kick after.
            var light = Attack("LightAttack", 0.6f, 0.5f, 0.2f, Move(10, 1, 10));
            m.Any(light, If("ArenaAttack"), Less("ArenaAttackNo", 7));
            m.Any(Attack("HeavyAttack", 0.9f, 0.6f, 0.25f, Move(20, 2, 25, heavy: true)), If("ArenaAttack"), Less("ArenaAttackNo", 11));
            m.Any(Attack("TornadoKick", 1f, 0.8f, 0.35f, Move(30, 3, 40, heavy: true)), If("ArenaAttack"));
            m.Any(light, If("Counter"));
            // A throw: its clip's event releases the projectile.
            var ranged = m.State("RangeAttack", "RangeAttack", 0.8f, null);
            Event(ranged, 0.3f, "ProjectileFired");
            m.Any(ranged, If("RangeAttack"));
            m.Exit(ranged, idle);

            var block = m.State("Block", "Block", 1f, null, loop: true);
            Curve(block, "Blocking", 1);
            m.Any(block, If("Block"));
            m.To(block, idle, IfNot("Block"));
            var blocked = m.State("BlockSuccess", "BlockSuccess", 0.4f, null);
            Curve(blocked, "Blocking", 1);
            m.Any(blocked, If("BlockSuccess"));
            m.Exit(blocked, idle);
            var dodge = m.State("Dodge", "Dodge", 0.6f, null);
            Curve(dodge, "Dodging", 1, 0, 0.5f);
            m.Any(dodge, If("Dodge"));
            m.Exit(dodge, idle);
            var fake = m.State("FakeAttack", "Fake", 0.6f, null);
            m.Any(fake, If("FakeAttack"));
            m.Exit(fake, idle);

            var hit = m.State("TakeHit", "TakeHit", 0.5f, new EnemyAnimationBehavior());
            m.Any(hit, If("TakeHit"));
            m.Exit(hit, idle);
            Knockdown(m, idle, new EnemyAnimationBehavior(), new EnemyAnimationBehavior());

            // Grabbed by her greet, then thrown: the landing deals the throw's damage.
            m.Any(m.State("Grabbed", "Grabbed", 1f, null, loop: true), If("GreetGrabed"));
            var thrown = m.State("PushedBack", "PushedBack", 1f, null);
            Event(thrown, 0.6f, "ThrowDamage", Move(15, 1, 30));
            m.Any(thrown, If("PushedBack"));
            m.Exit(thrown, idle);

            var death = m.State("Death", "Death", 2f, null);
            Event(death, 2f, "EnemyDiedFinished");
            m.Die(death);

            // Focus mode: its focus idle; while the FocusAttack bool holds, the attacks of its
            // pattern one after another: the wind-up ends at FocusAttackWarmed (in the greet
            // window), the blow lands at FocusAttackHit. Its guard and hit reactions.
            var focusIdle = m.State("FocusIdle", "Idle", 1f, new EnemyFocusBehaviour(), loop: true);
            Curve(focusIdle, "AllowFocusBlock", 1);
            m.To(idle, focusIdle, If("FocusMode"));
            m.To(focusIdle, idle, IfNot("FocusMode"));
            var attack = m.State("FocusAttack", "FocusAttack", 0.8f, new EnemyFocusBehaviour { AttackMove = FocusMove(10) });
            attack.speedParameter = "AnimationSpeed";
            Curve(attack, "FocusGreetable", 0.8f, 0.3f, 0.6f);
            Event(attack, 0.5f, "FocusAttackWarmed");
            Event(attack, 0.7f, "FocusAttackHit");
            m.To(focusIdle, attack, If("FocusAttack"));
            m.To(attack, focusIdle, IfNot("FocusAttack"));
            attack.transitions.Add(new AnimatorStateTransition { destinationState = attack, hasExitTime = true, conditions = { If("FocusAttack") } });
            m.Exit(attack, focusIdle);
            var focusBlock = m.State("FocusBlock", "Block", 1f, null, loop: true);
            Curve(focusBlock, "Blocking", 1);
            m.Any(focusBlock, If("BlockTrigger"), If("FocusMode"));
            m.To(focusBlock, focusIdle, IfNot("Block"));
            var focusBlocked = m.State("FocusBlockSuccess", "BlockSuccess", 0.4f, null);
            Curve(focusBlocked, "Blocking", 1);
            m.Any(focusBlocked, If("BlockSuccess"), If("FocusMode"));
            m.Exit(focusBlocked, focusIdle);
            var focusHit = m.State("FocusTakeHit", "TakeHit", 0.5f, new EnemyFocusBehaviour());
            m.Any(focusHit, If("TakeHit"), If("FocusMode"));
            m.Exit(focusHit, focusIdle);
            Technique(m, focusIdle, true);
            return m.Controller;
        }

        // A technique (her moves and the enemy's answers): its clip plays until interrupted or
        // collapsed; its finisher, whose clip closes with the enemy's death (EnemyDiedFinished).
        static void Technique(Machine m, AnimatorState focusIdle, bool enemy)
        {
            TechniqueState(m, focusIdle, "Technique");
            var finisher = m.State("TechniqueFinisher", "TechniqueFinisher", 2f, null);
            m.Any(finisher, If("SeqFinisher"), If("FocusMode"));
            if (enemy) Event(finisher, 2f, "EnemyDiedFinished");
            else m.Exit(finisher, focusIdle);
        }

        // A technique's state, started by SeqTechStart (and the conditions given).
        static AnimatorState TechniqueState(Machine m, AnimatorState focusIdle, string name, params AnimatorCondition[] conditions)
        {
            var technique = m.State(name, "Technique", 4f, null);
            m.Any(technique, new List<AnimatorCondition>(conditions) { If("SeqTechStart"), If("FocusMode") }.ToArray());
            m.To(technique, focusIdle, If("SeqTechInterrupt"));
            m.To(technique, focusIdle, If("SeqTechCollapse"));
            m.Exit(technique, focusIdle);
            return technique;
        }

        // Knocked down while the Knockdown bool holds, then the get-up clip.
        static void Knockdown(Machine m, AnimatorState idle, StateMachineBehaviour down, StateMachineBehaviour up)
        {
            var knockdown = m.State("Knockdown", "Knockdown", 1f, down, loop: true);
            var getUp = m.State("GetUp", "GetUp", 0.8f, up);
            m.Any(knockdown, If("KnockdownTrigger"));
            m.To(knockdown, getUp, IfNot("Knockdown"));
            m.Exit(getUp, idle);
        }

        // A focus move: its time scale (1) is set when its blow lands, not as it starts; its combo
        // step and height.
        static FocusAttackMove FocusMove(float damage, int comboNo = 0, bool high = false)
        {
            var move = ScriptableObject.CreateInstance<FocusAttackMove>();
            move.Damage = damage;
            (move.ComboNo, move.TargetPosition) = (comboNo, high ? BaseAttackMove.TargetPositionTypes.HeadLeft : BaseAttackMove.TargetPositionTypes.LowLeft);
            move.SlowTimeMode = FocusAttackMove.SlowTimeModeTypes.AttackHit;
            return move;
        }

        // A move of a technique, as its clip's event names it: its UI element, its damage.
        public static FocusTechniqueAttack TechniqueMove(FocusTechniqueAttack.VisualTypes visual, float damage, bool last = false)
        {
            var move = ScriptableObject.CreateInstance<FocusTechniqueAttack>();
            move.VisualType = visual;
            move.Damage = damage;
            move.LastAttack = last;
            return move;
        }

        static ArenaAttackMove Move(float damage, int priority, float knockdown, bool heavy = false, bool finisher = false, bool area = false)
        {
            var move = ScriptableObject.CreateInstance<ArenaAttackMove>();
            move.Damage = damage;
            move.AttackPriority = priority;
            move.KnockdownPower = knockdown;
            move.HitEffectType = move.SoundEffectType = heavy ? BaseAttackMove.HitEffectTypes.HeavyEffect : BaseAttackMove.HitEffectTypes.LightEffect;
            move.BreakBlock = heavy;   // heavy blows break a guard
            move.Finisher = finisher;
            move.AreaDamage = area;
            return move;
        }

        // The clip's curve of a float parameter: `value` from `from` to `to` s, 0 elsewhere.
        static void Curve(AnimatorState s, string parameter, float value, float from = 0, float to = float.MaxValue)
        {
            var keys = new List<Keyframe>();
            if (from > 0) keys.Add(new Keyframe(0, 0, 0, float.PositiveInfinity));
            keys.Add(new Keyframe(from, value, 0, float.PositiveInfinity));
            if (to < float.MaxValue) keys.Add(new Keyframe(to, 0));
            s.motion.SetCurve("", typeof(Animator), parameter, new AnimationCurve(keys.ToArray()));
        }

        static void Event(AnimatorState s, float time, string function, Object argument = null)
        {
            var list = new List<AnimationEvent>(s.motion.events)
                { new AnimationEvent { time = time, functionName = function, objectReferenceParameter = argument } };
            s.motion.events = list.ToArray();
        }

        static AnimatorCondition If(string p) => new AnimatorCondition { mode = AnimatorConditionMode.If, parameter = p };
        static AnimatorCondition IfNot(string p) => new AnimatorCondition { mode = AnimatorConditionMode.IfNot, parameter = p };
        static AnimatorCondition Eq(string p, float v) => new AnimatorCondition { mode = AnimatorConditionMode.Equals, parameter = p, threshold = v };
        static AnimatorCondition Less(string p, float v) => new AnimatorCondition { mode = AnimatorConditionMode.Less, parameter = p, threshold = v };
        static AnimatorCondition Greater(string p, float v) => new AnimatorCondition { mode = AnimatorConditionMode.Greater, parameter = p, threshold = v };

        // One layer's state machine as the controller editor builds it. Any-state transitions wait
        // while the fighter is dead, and belong to the arena unless they ask for focus mode; the
        // death state is entered once.
        sealed class Machine
        {
            public readonly AnimatorController Controller = new AnimatorController();
            readonly AnimatorStateMachine layer = new AnimatorStateMachine();
            public Machine() { Controller.layers.Add(layer); }

            public AnimatorState State(string name, string tag, float length, StateMachineBehaviour behaviour, bool loop = false)
            {
                var s = new AnimatorState { name = name, tag = tag, motion = new AnimationClip { name = name, length = length, isLooping = loop } };
                if (behaviour != null) s.behaviours.Add(behaviour);
                layer.states.Add(s);
                layer.defaultState ??= s;
                return s;
            }

            public void To(AnimatorState from, AnimatorState to, params AnimatorCondition[] conditions)
                => from.transitions.Add(new AnimatorStateTransition { destinationState = to, conditions = new List<AnimatorCondition>(conditions) });

            public void Exit(AnimatorState from, AnimatorState to)
                => from.transitions.Add(new AnimatorStateTransition { destinationState = to, hasExitTime = true });

            public void Any(AnimatorState to, params AnimatorCondition[] conditions)
            {
                var t = new AnimatorStateTransition { destinationState = to, conditions = new List<AnimatorCondition>(conditions) };
                t.conditions.Add(IfNot("Death"));
                if (!t.conditions.Exists(c => c.parameter == "FocusMode")) t.conditions.Add(IfNot("FocusMode"));
                layer.anyStateTransitions.Add(t);
            }

            public void Die(AnimatorState death)
                => layer.anyStateTransitions.Insert(0, new AnimatorStateTransition
                    { destinationState = death, conditions = { If("Death") }, canTransitionToSelf = false });
        }
    }
}
