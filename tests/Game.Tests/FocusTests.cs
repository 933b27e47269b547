using Events;
using GameStart;
using HutongGames.PlayMaker;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Focus mode on CombatScene: entering and leaving it, the enemy's focus attacks with their UI
// elements, Shuyan's techniques, the resource meter, played by the fighters' Animator controllers.
public class FocusTests
{
    // A level that opens in focus against the scene's enemy (GameManager's inspector values).
    static Focus StartInFocus(CombatScene s)
    {
        s.OpensInFocus();
        return new Focus(s);
    }

    static FocusUIElementMove Dodge(FocusUIElementMove.UIElementTypes type)
    {
        var ui = ScriptableObject.CreateInstance<FocusUIElementMove>();
        ui.UIElementType = type;
        ui.ActionType = FocusUIElementMove.ActionTypes.Dodge;
        return ui;
    }

    // The enemy's one focus decision of one pattern: its attacks, each with its UI element or none.
    static FocusAttackPattern Pattern(CombatScene s, params FocusUIElementMove[] elements)
    {
        var pattern = new FocusAttackPattern();
        foreach (var ui in elements)
            pattern.Attacks.Add(new FocusAttackPatternElement { AttakType = FocusAttackTypes.Thug_Hook_HeadLeft, UIElement = ui });
        var decision = new FocusAttackDecision();
        decision.AttackPatterns.Add(pattern);
        s.Tunables.NormalTunables.FocusAttackDecisions = new[] { decision };
        return pattern;
    }

    // A tap on the focus screen's lower half in her focus idle (whose clip's curve allows
    // attacks): her low attack state, its move of that damage, lands at its clip's FocusAttackHit.
    static void TapAttack(TestGame game, CombatScene scene, Focus f, float damage)
    {
        for (int i = 0; i < 180 && !TestGame.InState(scene.ShuyanAnimator, "FocusIdle"); i++) game.Host.Frame();
        f.ShuyanMove.Damage = damage;
        game.Host.Execute("press FocusInput");
        game.Host.Execute("release FocusInput");
        Assert.Equal((1, true), (scene.ShuyanAnimator.GetInteger("FocusAttackType"), TestGame.InState(scene.ShuyanAnimator, "FocusAttack")));
        for (int i = 0; i < 60 && TestGame.InState(scene.ShuyanAnimator, "FocusAttack") && TestGame.PlayedFor(scene.ShuyanAnimator) <= 0.25f; i++) game.Host.Frame();
    }

    [Fact]
    public void LaunchFocusModeSwitchesToFocusAndTheSpentVolleysReturnToTheArena()
    {
        using var game = new TestGame(boot: false);
        Focus f = null;
        PlayMakerFSM level = null;
        var scene = CombatScene.Load(game, 1.2f, s =>
        {
            f = new Focus(s);
            f.Enemy.Volley = 0;
            s.Tree.SetTasks(new FocusMode());
            level = new GameObject("FocusFSM").AddComponent<PlayMakerFSM>();
            level.Fsm.AddState("Launch", new LaunchFocusMode { Enemy = s.EnemyBase, EventToTrigger = new FsmEvent("FOCUS") })
                .AddTransition("FOCUS", "InFocus");
            level.Fsm.AddState("InFocus");
        });
        // The enemy's FocusMode task starts its focus attack; the camera flies in, then focus starts.
        for (int i = 0; i < 120 && GameManager.Instance.GameMode != GameManager.GameModes.Focus; i++) game.Host.Frame();
        Assert.Equal((GameManager.GameModes.Focus, "InFocus"), (GameManager.Instance.GameMode, level.Fsm.ActiveStateName));
        Assert.True(f.Shuyan.enabled && f.Enemy.enabled && !scene.ShuyanCombat.enabled && !scene.EnemyCombat.enabled);
        Assert.True(Host.FindActive("EnemyHealthBar") && Host.FindActive("FocusInput") && !Host.FindActive("TapInput"));

        // With no volleys to fight, once both are in their focus idle states (the states'
        // behaviours on entry) the duel ends.
        game.Host.Wait(0.2f);
        Assert.Equal(GameManager.GameModes.Arena, GameManager.Instance.GameMode);
        Assert.True(!f.Shuyan.enabled && !f.Enemy.enabled && scene.ShuyanCombat.enabled && scene.EnemyCombat.enabled);
        Assert.True(!Host.FindActive("EnemyHealthBar") && !Host.FindActive("FocusInput") && Host.FindActive("TapInput"));
    }

    [Fact]
    public void ADodgeElementAnsweredInTimeAvoidsTheBlowAndAMissedOneLetsItLand()
    {
        using var game = new TestGame(boot: false);
        Focus f = null;
        var scene = CombatScene.Load(game, 1.2f, s =>
        {
            f = StartInFocus(s);
            Pattern(s, Dodge(FocusUIElementMove.UIElementTypes.TapCircle), Dodge(FocusUIElementMove.UIElementTypes.SwipeArrow));
        });
        // Both in their focus idle states (the states' behaviours on entry): the enemy attacks.
        f.EnemyMove.Damage = 30;
        game.Host.Wait(0.1f);
        Assert.True(scene.EnemyAnimator.GetBool("FocusAttack"));

        // The attack state's behaviour, then the clip's wind-up event: the tap circle shows on its
        // hand with the game nearly still. Its button is wired to the interface's handler.
        f.EnemyAttackPasses(game, 0.5f);
        Assert.Equal((true, 0.01f), (Host.FindActive("TapCircle") != null, Time.timeScale));
        game.Host.Execute("click TapCircle");
        Assert.Null(Host.FindActive("TapCircle"));
        // A jump, in slow motion for 0.7 s; the jump clip's curve marks the dodge, and the enemy
        // clip's hit event misses her.
        Assert.Equal((2, 0.4f), (scene.ShuyanAnimator.GetInteger("FocusDodgeType"), Time.timeScale));
        f.EnemyAttackPasses(game, 0.7f);
        Assert.True(TestGame.InState(scene.ShuyanAnimator, "FocusDodge"));
        game.Host.Wait(0.7f);
        Assert.Equal((250f, 1f), (scene.ShuyanHealth.value, Time.timeScale));

        // The next blow brings the swipe arrow; a swipe the wrong way (down, not up) and the time
        // running out let it land.
        f.EnemyAttackPasses(game, 0.5f);
        Assert.Equal((true, 0.005f), (Host.FindActive("SwipeArrow") != null, Time.timeScale));
        game.Host.Execute("press SwipeArrow");
        game.Host.Execute("drag SwipeArrow 0 -400");
        game.Host.Execute("release SwipeArrow");
        Assert.NotNull(Host.FindActive("SwipeArrow"));
        game.Host.Wait(1.3f);
        Assert.Equal((false, 1f), (Host.FindActive("SwipeArrow") != null, Time.timeScale));
        f.EnemyAttackPasses(game, 0.7f);
        game.Host.Frame();
        Assert.Equal(220f, scene.ShuyanHealth.value);
    }

    [Fact]
    public void TheLitMeterArmsATapIntoATechniqueWhoseLastMoveFinishesAFinisherEnemy()
    {
        using var game = new TestGame(boot: false);
        Focus f = null;
        var scene = CombatScene.Load(game, 1.2f, s =>
        {
            f = new Focus(s);
            f.TechniqueMoves(Controllers.TechniqueMove(FocusTechniqueAttack.VisualTypes.TapCircle, 30), Controllers.TechniqueMove(FocusTechniqueAttack.VisualTypes.SwipeArrow, 70, last: true));
            s.EnemyBase.EnemyDeathType = EnemyBase.EnemyDeathTypes.Finisher;
        });
        TestGame.Listening<EnemyDeathTypeEvent>(deaths =>
        {
            // The focus meter fills (as her greets fill it) and lights; its button arms the soft
            // transition, and her next tap on the enemy switches to focus straight into a focus
            // run of the one technique she knows.
            f.Shuyan.AddToFocus(100);
            game.Host.Frame();
            Assert.NotNull(Host.FindActive("FocusMeterGlow"));
            game.Host.Execute("click FocusMeterUI");
            Assert.True(f.Hero.isInSoftTransition());
            scene.Tap();
            Assert.Equal(GameManager.GameModes.Focus, GameManager.Instance.GameMode);
            Assert.True(f.Hero.isInSequence() && f.Bar.isFocusRunActive());
            Assert.Equal(1, scene.ShuyanAnimator.GetInteger("SeqTechNo"));

            // The technique clip's events name each move: a tap circle on the head, then the last
            // move behind a swipe arrow pointing left. The focus HUD's bar follows the health.
            Focus.Shows(game, "TapCircle");
            game.Host.Execute("click TapCircle");
            Assert.Equal(70f, Host.FindActive("EnemyHealthBar").GetComponent<Slider>().value);
            Focus.Shows(game, "SwipeArrow");
            game.Host.Execute("press SwipeArrow");
            game.Host.Execute("drag SwipeArrow -400 0");
            Assert.True(f.Enemy.isDead() && scene.EnemyBase.GetCurrentHealth() == 0 && !f.Bar.isFocusRunActive());
            Assert.True(TestGame.InState(scene.EnemyAnimator, "TechniqueFinisher"));
            Assert.Equal(new[] { true }, deaths.ConvertAll(e => e.SoftDeathType));

            // The finisher clip's closing event ends the duel.
            game.Host.Wait(2.1f);
            Assert.Equal(GameManager.GameModes.Arena, GameManager.Instance.GameMode);
        });
    }

    [Fact]
    public void ARegularEnemyCannotBeFinishedByATechniqueAndCollapsesFromAFatalBlow()
    {
        using var game = new TestGame(boot: false);
        Focus f = null;
        var scene = CombatScene.Load(game, 1.2f, s =>
        {
            f = StartInFocus(s);
            f.Enemy.DisableFocusAI = true;
            f.TechniqueMoves(Controllers.TechniqueMove(FocusTechniqueAttack.VisualTypes.TapCircle, 100, last: true));
        });
        TestGame.Listening<EnemyDeathTypeEvent>(deaths =>
        {
            // In focus, the lit meter's button starts the technique at once; a move of it that
            // would kill interrupts it instead: no element, no damage, the run over.
            f.Technique(game);
            Assert.True(f.Hero.isInSequence());
            game.Host.Wait(0.6f);
            Assert.True(!Host.FindActive("TapCircle") && TestGame.InState(scene.ShuyanAnimator, "FocusIdle"));
            Assert.Equal((100f, false), (scene.EnemyBase.GetCurrentHealth(), f.Bar.isFocusRunActive()));

            // A fatal tap attack: the enemy is exposed and collapses 0.7 s later.
            TapAttack(game, scene, f, 100);
            Assert.True(f.Enemy.isDead() && !scene.EnemyBase.isDead());
            game.Host.Wait(0.75f);
            Assert.True(scene.EnemyBase.isDead() && scene.EnemyAnimator.GetBool("Death"));
            Assert.Equal(new[] { false }, deaths.ConvertAll(e => e.SoftDeathType));
        });
    }

    [Fact]
    public void TheLitFrenzyMeterArmsATapThatExposesTheEnemyUntilTheFrenzyRunEnds()
    {
        using var game = new TestGame(boot: false);
        Focus f = null;
        var scene = CombatScene.Load(game, 1.2f, s =>
        {
            f = new Focus(s);
            f.Shuyan.FrenzyDuration = 3;
        });
        f.Shuyan.AddToFrenzy(100);
        game.Host.Frame();
        Assert.NotNull(Host.FindActive("FrenzyMeterGlow"));
        game.Host.Execute("click FocusMeterUI");
        scene.Tap();
        Assert.Equal(GameManager.GameModes.Focus, GameManager.Instance.GameMode);
        Assert.True(TestGame.InState(scene.ShuyanAnimator, "FocusSpecialAttack") && f.Bar.isFrenzyRunActive());
        // The special attack clip's event starts the run's clock; her blows land on the exposed
        // enemy meanwhile, and its end returns to the arena.
        TapAttack(game, scene, f, 20);
        Assert.Equal((80f, 1f), (scene.EnemyBase.GetCurrentHealth(), scene.EnemyAnimator.GetFloat("ExposureActive")));
        game.Host.Wait(3f);
        Assert.False(f.Bar.isFrenzyRunActive());
        Assert.Equal(GameManager.GameModes.Arena, GameManager.Instance.GameMode);
    }

    [Fact]
    public void AnEnemySpellShowsItsOwnIconStrengthensItsBlowsAndWearsOffAfterTwentySeconds()
    {
        using var game = new TestGame(boot: false);
        Focus f = null;
        var icons = new[] { new Sprite(), new Sprite(), new Sprite(), new Sprite() };
        var scene = CombatScene.Load(game, 1.2f, s =>
        {
            f = StartInFocus(s);
            Pattern(s, null, null).Attacks[0].AttakType = FocusAttackTypes.Spell_KiFist;
            Object.FindObjectOfType<FeedbackManager>().PowerIcons = icons;
            f.Enemy.Volley = 5;   // the duel goes on
        });
        f.EnemyMove.Damage = 20;
        // The spell's attack state and its clip's events, then the blow's.
        f.EnemyAttackPasses(game, 0.7f);
        Assert.Same(icons[(int)EnemyBase.EnemySpecialPowers.KiFist - 1], Host.FindActive("EnemyPower").GetComponent<Image>().sprite);
        f.EnemyAttackPasses(game, 0.7f);
        game.Host.Frame();
        Assert.Equal(220f, scene.ShuyanHealth.value);
        f.Enemy.DisableFocusAI = true;   // no second spell
        game.Host.Wait(20f);
        Assert.Null(Host.FindActive("EnemyPower"));
    }
}
