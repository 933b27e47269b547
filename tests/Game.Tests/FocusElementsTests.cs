using GameStart;
using HutongGames.PlayMaker;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static TestGame;
using Object = UnityEngine.Object;

// The focus pieces FocusTests leaves out: the multi-tap circle, the multi-circle, the offensive
// moves, the technique and input level actions, the state machine's focus state, greets and
// blocks, played by the fighters' Animator controllers. As in FocusTests, a technique's clip
// events, which name its moves, are played by the test.
public class FocusElementsTests
{
    // A level that opens in focus against the scene's enemy, with the focus part of the scene, the
    // multi-tap circle and the multi-circle's four circles, each a button the inspector wires.
    static Focus InFocus(CombatScene s)
    {
        s.OpensInFocus();
        var f = new Focus(s);
        var tap = f.Ui.MultiTapCircle = Child("MultiTapCircle", f.Ui.transform, false).AddComponent<FocusMultiTapCircleUIElement>();
        tap.UIRectTransform = tap.gameObject.AddComponent<RectTransform>();
        tap.gameObject.AddComponent<Button>().onClick.AddListener(tap.CicleClicked);
        var multi = f.Ui.MultiCircle = Child("MultiCircle", f.Ui.transform, false).AddComponent<FocusMultiCircleUIElement>();
        multi.multiCircleObjs = new RectTransform[4];
        for (int i = 0; i < 4; i++)
        {
            var circle = Child("Circle" + i, multi.transform, false);
            multi.multiCircleObjs[i] = circle.AddComponent<RectTransform>();
            circle.AddComponent<Button>().onClick.AddListener(multi.MultiCircleClicked);
        }
        // The chest point, which the multi-circle's circles gather round.
        s.EnemyBase.BodyPartPoint_Chest = Child("Chest", s.Enemy.transform).transform;
        s.EnemyBase.BodyPartPoint_Chest.localPosition = new Vector3(0, 1.2f, 1);
        f.Enemy.DisableFocusAI = true;
        f.Bar.FocusSlider.maxValue = f.Bar.FrenzySlider.maxValue = 100;
        return f;
    }

    static FsmEvent E(string name) { return new FsmEvent(name); }

    static Fsm Script() { return new GameObject("LevelScript").AddComponent<PlayMakerFSM>().Fsm; }

    // The enemy's focus decision: one pattern of that many blows, each with that UI element.
    static void Pattern(CombatScene s, int blows, FocusUIElementMove element = null)
    {
        var pattern = new FocusAttackPattern();
        for (int i = 0; i < blows; i++) pattern.Attacks.Add(new FocusAttackPatternElement { AttakType = FocusAttackTypes.Thug_Hook_HeadLeft, UIElement = element });
        var decision = new FocusAttackDecision();
        decision.AttackPatterns.Add(pattern);
        s.Tunables.NormalTunables.FocusAttackDecisions = new[] { decision };
    }

    // The game camera's Animator, which its CameraController drives.
    static Animator CameraRig() => Camera.main.GetComponent<Animator>();

    // Both fighters in their focus idle states (the states' behaviours on entry), Shuyan's clip
    // allowing attacks; the enemy starts its pattern.
    static void BothIdle(TestGame game) => game.Host.Wait(0.1f);

    // Her technique's clip events (TechniqueAttackStart) bring the multi-tap circle onto the enemy's
    // head. Each tap plays the technique forward for a while, idle it rewinds; fifteen taps land
    // the move, fourteen in four seconds let the time run out and interrupt the technique.
    [Fact]
    public void FifteenTapsOnTheMultiTapCircleInTimeLandTheMove()
    {
        using var game = new TestGame(boot: false);
        Focus f = null;
        var scene = CombatScene.Load(game, 1.2f, s => f = InFocus(s));
        f.TechniqueMoves(Controllers.TechniqueMove(FocusTechniqueAttack.VisualTypes.MultiTap, 30), Controllers.TechniqueMove(FocusTechniqueAttack.VisualTypes.TapCircle, 0), Controllers.TechniqueMove(FocusTechniqueAttack.VisualTypes.MultiTap, 30));
        f.Technique(game);
        Focus.Shows(game, "MultiTapCircle");
        game.Host.Wait(0.2f);
        Assert.Equal(-0.35f, scene.ShuyanAnimator.GetFloat("AnimationSpeed"));
        for (int i = 0; i < 14; i++)
        {
            game.Host.Execute("click MultiTapCircle");
            Assert.Equal(0.45f, scene.ShuyanAnimator.GetFloat("AnimationSpeed"));
        }
        Assert.Equal(100f, scene.EnemyBase.GetCurrentHealth());
        game.Host.Execute("click MultiTapCircle");
        Assert.Equal((null, 70f), (Host.FindActive("MultiTapCircle"), scene.EnemyBase.GetCurrentHealth()));

        // A tap-circle move between, then the next multi-tap.
        Focus.Shows(game, "TapCircle");
        game.Host.Execute("click TapCircle");
        Focus.Shows(game, "MultiTapCircle");
        for (int i = 0; i < 14; i++) game.Host.Execute("click MultiTapCircle");
        game.Host.Wait(4f);
        Assert.Equal((null, true, 70f), (Host.FindActive("MultiTapCircle"), InState(scene.ShuyanAnimator, "FocusIdle"), scene.EnemyBase.GetCurrentHealth()));
    }

    // A technique's multi-circle move: its circles come one at a time, a tap bringing the next
    // at once; four taps land it, and time running out interrupts the technique.
    [Fact]
    public void TheMultiCircleNeedsFourTapsBeforeItsTimeRunsOut()
    {
        using var game = new TestGame(boot: false);
        Focus f = null;
        var scene = CombatScene.Load(game, 1.2f, s => f = InFocus(s));
        f.TechniqueMoves(Controllers.TechniqueMove(FocusTechniqueAttack.VisualTypes.MultiCircle, 30), Controllers.TechniqueMove(FocusTechniqueAttack.VisualTypes.MultiCircle, 30));
        f.Technique(game);
        Focus.Shows(game, "MultiCircle");
        Assert.Equal((true, false, 0.01f), (Host.FindActive("Circle0") != null, Host.FindActive("Circle1") != null, Time.timeScale));
        game.Host.Execute("click Circle0");
        Assert.NotNull(Host.FindActive("Circle1"));
        game.Host.Wait(0.3f);
        Assert.NotNull(Host.FindActive("Circle2"));
        game.Host.Execute("click Circle1");
        game.Host.Execute("click Circle2");
        Assert.Equal(100f, scene.EnemyBase.GetCurrentHealth());
        game.Host.Execute("click Circle3");
        Assert.Equal((null, 1f, 70f), (Host.FindActive("MultiCircle"), Time.timeScale, scene.EnemyBase.GetCurrentHealth()));

        Focus.Shows(game, "MultiCircle");
        game.Host.Execute("click Circle0");
        game.Host.Wait(2.5f);
        Assert.Null(Host.FindActive("MultiCircle"));
        Assert.True(InState(scene.ShuyanAnimator, "FocusIdle") && !f.Bar.isFocusRunActive());   // the technique interrupted
        Assert.Equal(70f, scene.EnemyBase.GetCurrentHealth());
    }

    // A level script makes the offensive moves certain: Shuyan's next block swings the camera
    // into the offensive mid-fight shot, and her block success clip's event ShowOffensiveUIMove (no
    // caller in src) brings up the move's hard arrow; swiping it plays the move and fills the frenzy.
    [Fact]
    public void ALevelCertainOfOffensiveMovesTurnsABlockIntoAnOffensiveArrow()
    {
        using var game = new TestGame(boot: false);
        Focus f = null;
        Animator camera = null;
        var scene = CombatScene.Load(game, 1.2f, s =>
        {
            f = InFocus(s);
            camera = CameraRig();
            var move = ScriptableObject.CreateInstance<FocusUIElementMove>();
            (move.UIElementType, move.ActionType, move.OffensiveMoveID) = (FocusUIElementMove.UIElementTypes.SwipeArrow, FocusUIElementMove.ActionTypes.Offensive, 2);
            move.ArrowAngleMin = move.ArrowAngleMax = 180;
            f.Shuyan.OffensiveUIElementMoves = new[] { move };
            Script().AddState("Fight", new ModifyShuyanOffensiveUIMoves { offensiveUIMovesChance = 100 });
            Pattern(s, 1);
            f.Enemy.DisableFocusAI = false;
        });
        // Her block (the right button held on the focus screen, the block clip's curve), held
        // past the perfect window when the blow lands.
        Input.SetMouse(Vector3.zero, 1, true);
        game.Host.Execute("press FocusInput");
        f.EnemyAttackPasses(game, 0.7f);
        Assert.Equal((2, true, 250f), (camera.GetInteger("MidFocusNo"), camera.GetBool("MidFocusTrigger"), scene.ShuyanHealth.value));

        game.Host.Wait(0.25f);
        Input.SetMouse(Vector3.zero, 1, false);
        game.Host.Execute("release FocusInput");
        Assert.NotNull(Host.FindActive("HardArrow"));
        game.Host.Execute("press SwipeArrow");
        game.Host.Execute("drag SwipeArrow 400 0");
        Assert.Null(Host.FindActive("SwipeArrow"));
        Assert.Equal((true, 2), (scene.ShuyanAnimator.GetBool("UIMoves"), scene.ShuyanAnimator.GetInteger("UIMovesNo")));
        game.Host.Frame();
        Assert.NotNull(Host.FindActive("FrenzyMeterGlow"));
    }

    // A level action starts the technique it names (Chest Flurry, of the four she knows) in a
    // focus run and moves the script on: the technique on both fighters, the screen taps off.
    [Fact]
    public void StartFocusTechniqueStartsTheNamedTechniqueInAFocusRun()
    {
        using var game = new TestGame(boot: false);
        Focus f = null;
        Fsm script = null;
        var scene = CombatScene.Load(game, 1.2f, s =>
        {
            f = InFocus(s);
            f.Shuyan.ArmTwistEnabled = f.Shuyan.ChestFlurryEnabled = f.Shuyan.ArmBreakEnabled = true;
            script = Script();
            script.AddState("Wait", new WaitForTick { Ticks = 2, eventToTrigger = E("GO") }).AddTransition("GO", "Teach");
            script.AddState("Teach", new StartFocusTechnique { techniqueNo = 3, eventToTrigger = E("DONE") }).AddTransition("DONE", "Practise");
            script.AddState("Practise");
        });
        game.Host.Wait(0.1f);
        Assert.Equal("Practise", script.ActiveStateName);
        Assert.True(f.Bar.isFocusRunActive() && f.Hero.isInSequence() && Host.FindActive("FocusInput") == null);
        Assert.Equal((3, 3), (scene.ShuyanAnimator.GetInteger("SeqTechNo"), scene.EnemyAnimator.GetInteger("SeqTechNo")));
    }

    // A level step turns Shuyan's low attacks off: a tap on the focus screen's lower half does
    // nothing until the next step turns them on again.
    [Fact]
    public void ToggleFocusInputTurnsTheLowAttackOffAndOn()
    {
        using var game = new TestGame(boot: false);
        Focus f = null;
        var scene = CombatScene.Load(game, 1.2f, s =>
        {
            f = InFocus(s);
            var script = Script();
            script.AddState("Off", new ToggleFocusInput { FocusAttackLowEnabled = false }, new WaitForTick { Ticks = 30, eventToTrigger = E("ON") })
                .AddTransition("ON", "On");
            script.AddState("On", new ToggleFocusInput());
        });
        BothIdle(game);
        game.Host.Execute("press FocusInput");
        game.Host.Execute("release FocusInput");
        Assert.False(InState(scene.ShuyanAnimator, "FocusAttack"));
        game.Host.Wait(0.5f);
        game.Host.Execute("press FocusInput");
        game.Host.Execute("release FocusInput");
        Assert.Equal((true, 1), (InState(scene.ShuyanAnimator, "FocusAttack"), scene.ShuyanAnimator.GetInteger("FocusAttackType")));
    }

    // On the enemy state machine (useStateMachine) LaunchFocusMode puts both enemies in their
    // focus state: the chosen one walks in and launches its focus attack within reach, the camera
    // flies in and focus starts; the onlooker keeps to the outer circle.
    [Fact]
    public void TheStateMachinesFocusStateBringsTheChosenEnemyInAndKeepsTheOtherOut()
    {
        using var game = new TestGame(boot: false);
        Fsm script = null;
        GameObject onlooker = null;
        var scene = CombatScene.Load(game, 4f, s =>
        {
            new Focus(s).Enemy.Volley = 0;
            s.Enemy.GetComponent<EnemyAI>().useStateMachine = true;
            onlooker = Object.Instantiate(Enemies.Prefab("Thug", 0), new Vector3(6, 0, 6), Quaternion.Euler(0, 180, 0)).gameObject;
            onlooker.GetComponent<EnemyAI>().useStateMachine = true;
            script = Script();
            script.AddState("Launch", new LaunchFocusMode { Enemy = s.EnemyBase, EventToTrigger = E("FOCUS") }).AddTransition("FOCUS", "InFocus");
            script.AddState("InFocus");
        });
        for (int i = 0; i < 180 && GameManager.Instance.GameMode != GameManager.GameModes.Focus; i++) game.Host.Frame();
        Assert.Equal((GameManager.GameModes.Focus, "InFocus"), (GameManager.Instance.GameMode, script.ActiveStateName));
        Assert.InRange(onlooker.transform.position.magnitude, 3.9f, 5f);   // on its way to the outer circle or on it
    }

    // A greet: swiping left in the greet window of the enemy's blow turns it aside in slow motion;
    // the greet state's behaviour fills the focus meter, the more for a perfect greet (its speed
    // inside the window). Swiping right counters, and after a perfect greet the counter clip's
    // event GreetFollowUpCheck starts the technique the greet names.
    [Fact]
    public void AGreetTurnsTheBlowAsideAndItsCounterLeadsIntoATechnique()
    {
        using var game = new TestGame(boot: false);
        Focus f = null;
        var scene = CombatScene.Load(game, 1.2f, s =>
        {
            f = InFocus(s);
            Pattern(s, 1);
            // No cooldown after the pattern, and so no guessed block to meet her counter.
            s.Tunables.NormalTunables.FocusAttackDecisions[0].CooldownMin = s.Tunables.NormalTunables.FocusAttackDecisions[0].CooldownMax = 0;
            (f.Enemy.DisableFocusAI, f.Enemy.Volley) = (false, 3);
        });
        (f.EnemyMove.Damage, f.EnemyMove.GreetType) = (30, FocusAttackMove.GreetTypes.BongSaoRight);
        f.EnemyAttackPasses(game, 0.33f);   // in the attack clip's greet window
        game.Host.Execute("press FocusInput");
        game.Host.Execute("drag FocusInput -400 0");
        Assert.Equal((true, 1, 0.3f), (InState(scene.ShuyanAnimator, "FocusGreetDodge"), scene.ShuyanAnimator.GetInteger("FocusGreetPosition"), Time.timeScale));
        f.EnemyAttackPasses(game, 0.7f);
        game.Host.Frame();
        Assert.Equal(250f, scene.ShuyanHealth.value);
        Assert.Equal(23 + 15 * 0.54f, f.Bar.FocusSlider.value, 3);

        game.Host.Execute("release FocusInput");
        game.Host.Execute("press FocusInput");
        game.Host.Execute("drag FocusInput 400 0");
        Assert.True(scene.ShuyanAnimator.GetBool("FocusGreetCounter"));
        game.Host.Wait(0.6f);   // the counter clip's GreetFollowUpCheck
        Assert.True(f.Hero.isInSequence());
        Assert.Equal(1, scene.ShuyanAnimator.GetInteger("SeqTechNo"));
    }

    // A pattern of two blows: the first blocked late costs stamina; the second blocked just in
    // time is a perfect block, but after the late one no perfect defence: time at 0.45 for half a
    // second (not 0.15), her turn meanwhile, in which a tap ends the slow motion.
    [Fact]
    public void ALateBlockCostsStaminaAndLeavesTheLastPerfectBlockShortOfAPerfectDefence()
    {
        using var game = new TestGame(boot: false);
        Focus f = null;
        var scene = CombatScene.Load(game, 1.2f, s => { f = InFocus(s); Pattern(s, 2); f.Enemy.DisableFocusAI = false; });
        BothIdle(game);
        (f.EnemyMove.Damage, f.EnemyMove.StaminaDamage) = (20, 10);
        // Her block (the right button held on the focus screen: her block state, its clip's curve).
        Input.SetMouse(Vector3.zero, 1, true);
        game.Host.Execute("press FocusInput");
        f.EnemyAttackPasses(game, 0.7f);
        game.Host.Frame();
        Assert.Equal((250f, 1f), (scene.ShuyanHealth.value, Time.timeScale));
        Assert.True(scene.ShuyanStamina.value < scene.ShuyanStamina.maxValue);

        Input.SetMouse(Vector3.zero, 1, false);
        game.Host.Execute("release FocusInput");
        f.EnemyAttackPasses(game, 0.65f);
        Input.SetMouse(Vector3.zero, 1, true);
        game.Host.Execute("press FocusInput");
        f.EnemyAttackPasses(game, 0.7f);
        Assert.Equal(0.45f, Time.timeScale);
        Input.SetMouse(Vector3.zero, 1, false);
        game.Host.Execute("release FocusInput");
        game.Host.Execute("press FocusInput");
        game.Host.Execute("release FocusInput");
        Assert.Equal((1f, true), (Time.timeScale, InState(scene.ShuyanAnimator, "FocusAttack")));
    }

    // Faults in the rules under them.

    // A pattern blow whose element is a greet (its tap circle greets when tapped) swings the
    // camera into the mid-fight shot as it starts, as a dodge element's blow does; tapping the
    // circle greets the blow.
    [Fact]
    public void AGreetElementsBlowSwingsTheCameraInAndItsCircleGreets()
    {
        using var game = new TestGame(boot: false);
        Focus f = null;
        Animator camera = null;
        var greet = ScriptableObject.CreateInstance<FocusUIElementMove>();
        (greet.UIElementType, greet.ActionType) = (FocusUIElementMove.UIElementTypes.TapCircle, FocusUIElementMove.ActionTypes.Greet);
        var scene = CombatScene.Load(game, 1.2f, s => { f = InFocus(s); camera = CameraRig(); Pattern(s, 1, greet); f.Enemy.DisableFocusAI = false; });
        (f.EnemyMove.Damage, f.EnemyMove.GreetType) = (30, FocusAttackMove.GreetTypes.BongSaoLeft);
        BothIdle(game);
        Assert.Equal((1, true), (camera.GetInteger("MidFocusNo"), camera.GetBool("MidFocusTrigger")));
        f.EnemyAttackPasses(game, 0.5f);   // its wind-up's end, in the greet window
        game.Host.Execute("click TapCircle");
        Assert.Equal((true, 3), (InState(scene.ShuyanAnimator, "FocusGreetDodge"), scene.ShuyanAnimator.GetInteger("FocusGreetPosition")));
    }

    // A perfect defence (a block just in time for the pattern's last blow) gives Shuyan her turn
    // in slow motion: when the enemy starts its next pattern meanwhile, her tap stops it and ends
    // the slow motion, and the enemy waits half a second before it attacks again.
    [Fact]
    public void APerfectDefencesTurnLetsHerTapStopTheEnemysNextAttack()
    {
        using var game = new TestGame(boot: false);
        Focus f = null;
        var scene = CombatScene.Load(game, 1.2f, s =>
        {
            f = InFocus(s);
            Pattern(s, 1);
            s.Tunables.NormalTunables.FocusAttackDecisions[0].CooldownMin = s.Tunables.NormalTunables.FocusAttackDecisions[0].CooldownMax = 0;
            (f.Enemy.DisableFocusAI, f.Enemy.Volley) = (false, 3);
        });
        f.EnemyMove.Damage = 20;
        BothIdle(game);
        f.EnemyAttackPasses(game, 0.65f);
        Input.SetMouse(Vector3.zero, 1, true);
        game.Host.Execute("press FocusInput");   // her block just in time
        f.EnemyAttackPasses(game, 0.7f);
        Assert.Equal(0.15f, Time.timeScale);
        // She lets go; the enemy back in its idle state starts its next pattern.
        Input.SetMouse(Vector3.zero, 1, false);
        game.Host.Execute("release FocusInput");
        for (int i = 0; i < 120 && !InState(scene.EnemyAnimator, "FocusAttack"); i++) game.Host.Frame();
        Assert.True(scene.EnemyAnimator.GetBool("FocusAttack"));
        game.Host.Execute("press FocusInput");
        game.Host.Execute("release FocusInput");
        Assert.Equal((1f, false), (Time.timeScale, scene.EnemyAnimator.GetBool("FocusAttack")));
        game.FlagTurns(scene.EnemyAnimator, "FocusAttack", true, 0.4f, 1f);   // after her blow's hit reaction
    }
}
