using GameStart;
using UnityEngine;
using UnityEngine.UI;
using static TestGame;

// The focus part of CombatScene (FocusTests, FocusElementsTests): the start's focus HUD and
// interface (tap circle, swipe arrow, full-screen input) and the resource meter. Both meters
// fill, Multi Punch is learnt, the enemy fights one volley.
public sealed class Focus
{
    public FocusModeBar Bar;
    public EnemyFocusController Enemy;
    public ShuyanFocusController Shuyan;
    public Shuyan Hero;
    public FocusInterfaceManager Ui;

    public Focus(CombatScene s)
    {
        (_, Ui) = Parts(s);
        Bar = Ui.FocusBar;
        Hero = s.Shuyan.GetComponent<Shuyan>();
        Hero.FocusGain = Hero.FrenzyGain = true;
        Shuyan = s.Shuyan.GetComponent<ShuyanFocusController>();
        Shuyan.MultiPunchEnabled = true;
        Enemy = s.Enemy.GetComponent<EnemyFocusController>();
    }

    // The focus HUD and interface of the start's fight (a training scene's too); the enemy fights
    // one volley.
    public static (FocusHUDController, FocusInterfaceManager) Parts(CombatScene s)
    {
        s.Enemy.GetComponent<EnemyFocusController>().Volley = 1;
        return (Arena.Current.FocusHud, Arena.Current.FocusUi);
    }

    // Her Multi Punch clip's moves (the move assets a test needs), one every 0.5 s from 0.5 s, in
    // place of the controller's.
    public void TechniqueMoves(params FocusTechniqueAttack[] moves)
    {
        var clip = ((AnimatorController)Shuyan.GetComponent<Animator>().runtimeAnimatorController).layers[0].states.Find(st => st.name == "MultiPunch").motion;
        clip.events = System.Array.ConvertAll(moves, m => new AnimationEvent
            { time = 0.5f * (System.Array.IndexOf(moves, m) + 1), functionName = "TechniqueAttackStart", objectReferenceParameter = m });
    }

    // Frames (at most 600) while the technique clip plays on to the move that shows `element`.
    public static void Shows(TestGame game, string element)
    {
        for (int i = 0; i < 600 && Host.FindActive(element) == null; i++) game.Host.Frame();
    }

    // The moves her focus attack states and the enemy's focus attack state carry: a test sets their
    // values as the move asset's inspector would hold them.
    public FocusAttackMove ShuyanMove => ((ShuyanFocusBehaviour)CombatScene.Behaviour(Shuyan.GetComponent<Animator>(), "FocusAttackLow")).AttackMove;
    public FocusAttackMove EnemyMove => ((EnemyFocusBehaviour)CombatScene.Behaviour(Enemy.GetComponent<Animator>(), "FocusAttack")).AttackMove;

    // Frames until the enemy's focus attack clip has played past `time` s (its wind-up ends at 0.5
    // with FocusAttackWarmed, its blow lands at 0.7 with FocusAttackHit) or the attack state, once
    // entered, is left; if it already has, the next attack's.
    public void EnemyAttackPasses(TestGame game, float time) => EnemyAttackPasses(game, Enemy.GetComponent<Animator>(), time);

    public static void EnemyAttackPasses(TestGame game, Animator animator, float time)
    {
        for (int i = 0; i < 600 && InState(animator, "FocusAttack") && PlayedFor(animator) > time; i++) game.Host.Frame();
        for (bool was = false; ; game.Host.Frame())
        {
            bool attacking = InState(animator, "FocusAttack");
            if (attacking && PlayedFor(animator) > time || was && !attacking || Time.frameCount > 100000) return;
            was = attacking;
        }
    }

    // The focus meter fills and lights; its button starts the technique (Multi Punch).
    public void Technique(TestGame game)
    {
        Shuyan.AddToFocus(100);
        game.Host.Frame();
        game.Host.Execute("click FocusMeterUI");
    }
}
