using UnityEngine;
using UnityEngine.UI;
using static TestGame;

// The focus part of CombatScene (FocusTests, FocusElementsTests), as a level's scene file holds
// it: the focus managers, the following camera, the focus HUD and interface (tap circle, swipe
// arrow, full-screen input) and the resource meter, whose buttons the inspector wires to their
// handlers. Both meters fill, Multi Punch is learnt, the enemy fights one volley.
public sealed class Focus
{
    public FocusModeBar Bar;
    public EnemyFocusController Enemy;
    public ShuyanFocusController Shuyan;
    public Shuyan Hero;
    public FocusInterfaceManager Ui;

    public Focus(CombatScene s)
    {
        var (hud, ui) = Parts(s);
        Ui = ui;
        // The transitions' auras, prefabs the feedback manager spawns on Shuyan.
        var feedback = Object.FindObjectOfType<FeedbackManager>();
        feedback.FocusLoop = EngineHost.CreatePrefab("FocusLoop");
        feedback.FrenzyLoop = EngineHost.CreatePrefab("FrenzyLoop");
        hud.EnemyPowerImage = Child("EnemyPower", hud.transform, false).AddComponent<Image>();
        ui.TapCircle = Child("TapCircle", ui.transform, false).AddComponent<FocusTapCircleUIElement>();
        ui.TapCircle.UIRectTransform = ui.TapCircle.gameObject.AddComponent<RectTransform>();
        ui.TapCircle.gameObject.AddComponent<Button>().onClick.AddListener(ui.TapCircleClicked);
        ui.SwipeArrow = Child("SwipeArrow", ui.transform, false).AddComponent<FocusArrowUIElement>();
        ui.SwipeArrow.HardArrowImage = Child("HardArrow", ui.SwipeArrow.transform).AddComponent<Image>();
        ui.SwipeArrow.SoftArrowImage = Child("SoftArrow", ui.SwipeArrow.transform).AddComponent<Image>();

        Bar = ui.FocusBar;
        Hero = s.Shuyan.GetComponent<Shuyan>();
        Hero.FocusGain = Hero.FrenzyGain = true;
        Shuyan = s.Shuyan.GetComponent<ShuyanFocusController>();
        Shuyan.MultiPunchEnabled = true;
        Enemy = s.Enemy.GetComponent<EnemyFocusController>();
    }

    // What every focus scene holds (a training scene too): the focus managers, the following
    // camera, the focus HUD with the enemy's health bar, the focus interface with its full-screen
    // input and the meter (sliders, unlit glows, its button), which sits on the HUD in both modes.
    // The enemy fights one volley.
    public static (FocusHUDController, FocusInterfaceManager) Parts(CombatScene s)
    {
        new GameObject("FocusModeManager").AddComponent<FocusModeManager>();
        new GameObject("AnalyticsManager").AddComponent<AnalyticsManager>();
        var cam = GameObject.Find("Main Camera");
        var follow = cam.AddComponent<FollowCamera>();
        var shake = follow.CameraShake = cam.AddComponent<CameraShake>();
        shake.xCurve = shake.yCurve = new AnimationCurve[0];
        // The arena view looks at the enemy, so a tap at the screen centre lands on it.
        follow.ArenaTargetOffset = s.Enemy.transform.position;

        var hud = new GameObject("FocusHUD").AddComponent<FocusHUDController>();
        hud.EnemyHealthBarRef = Child("EnemyHealthBar", hud.transform);
        hud.EnemyHealthBarRef.AddComponent<Slider>();
        hud.EnemyHealthBarRef.AddComponent<EnemyHealthBar>();
        new GameObject("FocusInputManager").AddComponent<FocusInputManager>();
        var ui = new GameObject("FocusInterface").AddComponent<FocusInterfaceManager>();
        ui.FocusInput = Child("FocusInput", ui.transform);
        ui.FocusInput.AddComponent<FocusInput>();
        var bar = ui.FocusBar = new GameObject("FocusModeBar").AddComponent<FocusModeBar>();
        bar.FocusSlider = Child("FocusSlider", bar.transform).AddComponent<Slider>();
        bar.FrenzySlider = Child("FrenzySlider", bar.transform).AddComponent<Slider>();
        bar.ResourceButton = Button("FocusMeterUI", bar.transform, bar.ResourceButtonClicked);
        bar.FocusMeterGlow = Child("FocusMeterGlow", bar.transform, false);
        bar.FrenzyMeterGlow = Child("FrenzyMeterGlow", bar.transform, false);
        s.Enemy.GetComponent<EnemyFocusController>().Volley = 1;
        return (hud, ui);
    }

    // A move of a technique, as the technique clip's event names it: its UI element, its damage.
    public static FocusTechniqueAttack TechniqueMove(FocusTechniqueAttack.VisualTypes visual, float damage, bool last = false)
    {
        var move = ScriptableObject.CreateInstance<FocusTechniqueAttack>();
        move.VisualType = visual;
        move.Damage = damage;
        move.LastAttack = last;
        return move;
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
