using System;
using System.IO;
using GameStart;
using HutongGames.PlayMaker;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static TestGame;

// Tutorial levels on CombatScene: the lesson scripts as PlayMaker FSMs built in code (as in
// LevelTests) beside the tutorial UI a training scene holds, and the training dummy. The
// fighters' Animator controllers play their states; with no controller for the focus states here,
// a focus test plays what the engine would call from that data at the point it names.
public class TutorialTests
{
    static FsmEvent E(string name) { return new FsmEvent(name); }

    // The arena scene with the tutorial canvas (TutorialUIController with its text box, info icon,
    // dark overlay and drill timer) and the lesson script, written by script.
    static (CombatScene, Fsm) Lesson(TestGame game, Action<CombatScene, Fsm> script)
    {
        Fsm fsm = null;
        var scene = CombatScene.Load(game, 1.2f, s =>
        {
            var hud = new GameObject("HUD");
            hud.AddComponent<Canvas>();
            LevelPieces.TutorialCanvas(hud.transform);
            fsm = new GameObject("Tutorial").AddComponent<PlayMakerFSM>().Fsm;
            script(s, fsm);
        });
        return (scene, fsm);
    }

    static string Shown(string name)
    {
        var go = Host.FindActive(name);
        return go == null ? null : go.GetComponent<Text>()?.text ?? "";
    }

    // A tap held on the dummy past the tap time: a heavy attack, if allowed.
    static void Hold(TestGame game)
    {
        game.Host.Execute("press TapInput");
        game.Host.Wait(0.15f);
        game.Host.Execute("release TapInput");
    }

    // Every arena input off but those named.
    static ToggleArenaInput Only(bool tap = false, bool hold = false, bool block = false, bool greet = false, bool roll = false)
    {
        return new ToggleArenaInput
        {
            ArenaMovementEnabled = false, ArenaLightAttackEnabled = tap, ArenaHeavyAttackEnabled = hold, ArenaBlockEnabled = block, ArenaGreetEnabled = greet, ArenaCombatRollEnabled = roll
        };
    }

    // The opening lesson: both fighters relax and no input counts while the welcome text shows;
    // then only the tap is allowed, the tap icon follows the dummy over the dark overlay, and the
    // player's tap on it moves the script on, clearing icon, text and overlay.
    [Fact]
    public void TheTapLessonIgnoresInputUntilItsTextEndsThenWaitsForATapOnTheDummy()
    {
        using var game = new TestGame(boot: false);
        var icon = EngineHost.CreatePrefab("TapIcon");
        var (scene, fsm) = Lesson(game, (s, fsm) =>
        {
            s.Tree.SetTasks(new MoveToAttackPosition(), new Attack());
            var shuyan = s.Shuyan.GetComponent<Shuyan>();
            fsm.AddState("Welcome", Only(), new ToggleEnemyArenaAI { enemies = new[] { s.EnemyBase } },
                new SetIdleType { ShuyanReference = shuyan, EnemyReference = s.EnemyBase, IdleType = SetIdleType.IdleTypes.Relax },
                new ShowTutorialText { Text = "Welcome", DisplayTextForSeconds = 1 }).AddTransition("FINISHED", "Tap");
            fsm.AddState("Tap", Only(tap: true), new SetIdleType { ShuyanReference = shuyan },
                new ShowTutorialIcon { TutorialIconPrefab = icon, TargetObject = s.Enemy },
                new ShowTutorialText { Text = "Tap the dummy" },
                new TriggerEventOnArenaAttack { EventToTrigger = E("TAPPED"), TappedOnTarget = 1 }).AddTransition("TAPPED", "Next");
            fsm.AddState("Next");
        });
        scene.Tap();
        game.Host.Wait(0.5f);
        Assert.Equal(("Welcome", "Welcome"), (fsm.ActiveStateName, Shown("TutorialText")));
        Assert.True(InState(scene.ShuyanAnimator, "ArenaIdle") && scene.EnemyAnimator.GetInteger("ArenaAttackNo") == 0);
        Assert.InRange(scene.ShuyanAnimator.GetFloat("IdleType"), 2.9f, 3f);
        Assert.Equal(3f, scene.EnemyAnimator.GetFloat("BlockIdle"));

        game.Host.Wait(0.6f);
        Assert.Equal(("Tap", "Tap the dummy", 0f), (fsm.ActiveStateName, Shown("TutorialText"), scene.ShuyanAnimator.GetFloat("IdleType")));
        var shownIcon = Host.FindActive("TapIcon(Clone)");
        Assert.True(Vector3.Distance(new Vector3(960, 540, 0), shownIcon.transform.position) < 0.01f);   // on the dummy
        Assert.NotNull(Host.FindActive("Overlay"));
        scene.Tap();
        Assert.True(InState(scene.ShuyanAnimator, "Attack"));
        Assert.Equal("Next", fsm.ActiveStateName);
        Assert.True(shownIcon == null && Shown("TutorialText") == null && Host.FindActive("Overlay") == null);
    }

    // The block lesson: the dummy's AI wakes, its first attack moves the script to the block step,
    // where a tap does nothing and a held block moves on.
    [Fact]
    public void TheBlockLessonWaitsForTheEnemysAttackThenForABlock()
    {
        using var game = new TestGame(boot: false);
        var (scene, fsm) = Lesson(game, (s, fsm) =>
        {
            s.Tree.SetTasks(new MoveToAttackPosition(), new Attack());
            var enemies = new[] { s.EnemyBase };
            fsm.AddState("Rest", new ToggleEnemyArenaAI { enemies = enemies }, new WaitForTick { Ticks = 30, eventToTrigger = E("GO") })
                .AddTransition("GO", "Watch");
            fsm.AddState("Watch", new ToggleEnemyArenaAI { enableAI = true, enableMovement = true, enemies = enemies },
                new TriggerEventBeforeEnemyAttack { EventToTrigger = E("INCOMING") }).AddTransition("INCOMING", "Block");
            fsm.AddState("Block", Only(block: true), new ShowTutorialText { Text = "Hold to block" },
                new TriggerEventOnArenaAttack { EventToTrigger = E("BLOCKED"), Blocks = 1 }).AddTransition("BLOCKED", "Done");
            fsm.AddState("Done");
        });
        game.Host.Wait(0.4f);
        Assert.Equal(("Rest", 0), (fsm.ActiveStateName, scene.EnemyAnimator.GetInteger("ArenaAttackNo")));
        game.Host.Wait(0.2f);
        Assert.Equal(("Block", true), (fsm.ActiveStateName, InState(scene.EnemyAnimator, "Antic")));
        scene.Tap();
        Assert.False(InState(scene.ShuyanAnimator, "Attack"));
        Input.SetMouse(Vector3.zero, 1, true);
        game.Host.Execute("press TapInput");
        Assert.Equal(("Done", true), (fsm.ActiveStateName, scene.ShuyanAnimator.GetBool("Block")));
    }

    // The heavy lesson, her blows halved: the dummy blocks (its defence pattern), her block-breaking
    // heavy blow breaks it and moves the script on; then the blow that fills its knockdown meter
    // knocks it down and ends the lesson.
    [Fact]
    public void TheHeavyLessonWaitsForABrokenBlockThenForAKnockdown()
    {
        using var game = new TestGame(boot: false);
        var (scene, fsm) = Lesson(game, (s, fsm) =>
        {
            var defence = new DefenseDecision { DefensePatterns = new[] { new PatternList { PatternWeight = 100, Patterns = new[] { DefenseAction.Block } } } };
            defence.HealthRequirement.UpperPercent = 100;
            s.Tunables.NormalTunables.DefenseDecisions = new[] { defence };
            s.EnemyCombat.KnockdownMeterMax = 40;   // two of her heavy blows (25 each) knock it down
            fsm.AddState("Break", Only(hold: true), new SetShuyanDamageMultiplier { damageMultiplier = 0.5f },
                new TriggerEventOnBlockBroken { EventToTrigger = E("BROKEN"), BlocksBroken = 1 }).AddTransition("BROKEN", "KnockDown");
            fsm.AddState("KnockDown", new TriggerEventOnEnemyKnockDown { eventTotrigger = E("DOWN"), enemy = s.EnemyCombat })
                .AddTransition("DOWN", "Done");
            fsm.AddState("Done");
        });
        foreach (var (health, state) in new[] { (90f, "KnockDown"), (80f, "Done") })
        {
            // Her heavy attack state warns the dummy, which blocks; her block-breaking blow lands
            // at the clip's hit event.
            Hold(game);
            Assert.True(InState(scene.ShuyanAnimator, "Attack") && scene.EnemyAnimator.GetBool("Block"));
            game.Host.Wait(0.5f);
            Assert.Equal((health, state), (scene.EnemyBase.GetCurrentHealth(), fsm.ActiveStateName));
            game.Host.Wait(0.5f);
        }
        Assert.True(scene.EnemyAnimator.GetBool("Knockdown"));
    }

    // The prompts by the dummy (LevelPieces): when Shuyan comes into its area the tutorial script shows
    // its text, the swipe hint over the dark overlay and the icon on the dummy, until her swipe greets;
    // then the block prompt, until she blocks (the joystick's block button).
    [Fact]
    public void ThePromptsByTheDummyShowWhenShuyanComesAndGoWithHerGreetAndBlock()
    {
        using var game = new TestGame();
        var scene = new PiecesScene(game);
        Assert.Null(Host.FindActive("SwipeHint(Clone)"));
        scene.Stand(LevelPieces.Prompt);
        Assert.Equal("Swipe toward the dummy to greet it", Shown("TutorialText"));
        var hint = Host.FindActive("SwipeHint(Clone)");
        Assert.True(hint && Host.FindActive("GreetIcon(Clone)") && Host.FindActive("Overlay"));

        game.Host.Execute("press TapInput");
        game.Host.Execute("drag TapInput 0 400");
        game.Host.Execute("release TapInput");
        Assert.True(scene.ShuyanAnimator.GetBool("Greet"));
        Assert.True(hint == null && Shown("TutorialText") == null && Host.FindActive("GreetIcon(Clone)") == null && Host.FindActive("Overlay") == null);

        Assert.Equal("Hold to block", Shown("BlockUI"));
        scene.Joystick();
        game.Host.Execute("press BlockButton");
        game.Host.Execute("release BlockButton");
        Assert.Null(Shown("BlockUI"));
    }

    // DebugManager's C key (the splash's) writes the texts of the level's scripts, found under
    // "Playmaker Scripts", to a table in the streaming assets' export folder.
    [Fact]
    public void TheDebugKeyCExportsTheLevelScriptsTutorialTexts()
    {
        using var game = new TestGame();
        new PiecesScene(game);
        string path = Path.Combine(Application.streamingAssetsPath, "Localization", "export", Arena.Name + ".txt");
        File.Delete(path);
        game.Host.Execute("key C");
        Assert.Equal(new[] { "Greet_ShowTutorialText:=Swipe toward the dummy to greet it" }, File.ReadAllLines(path));
    }

    // The roll lesson: the script rolls Shuyan once toward a mark to show the move (the roll's root
    // motion carries her) and limits her rolls to straight ahead and back; her double tap on the
    // floor beside her is refused, one behind her rolls and ends the lesson.
    [Fact]
    public void TheRollLessonShowsARollThenTakesOnlyRollsAlongTheCameraAxis()
    {
        using var game = new TestGame(boot: false);
        var (scene, fsm) = Lesson(game, (s, fsm) =>
        {
            var mark = new GameObject("Mark");
            mark.transform.position = new Vector3(-3, 0, 0);
            fsm.AddState("Start", new WaitForTick { Ticks = 5, eventToTrigger = E("GO") }).AddTransition("GO", "Show");
            fsm.AddState("Show", new LimitCombatRoll { limitRollDirection = true }, new PlayCombatRoll { TargetLocation = mark })
                .AddTransition("FINISHED", "Roll");
            fsm.AddState("Roll", Only(roll: true), new TriggerEventOnArenaAttack { EventToTrigger = E("ROLLED"), CombatRolls = 1 })
                .AddTransition("ROLLED", "Done");
            fsm.AddState("Done");
        });
        game.Host.Wait(0.1f);   // in her idle state, whose clip's curves allow the roll
        Assert.Equal(("Roll", 270f), (fsm.ActiveStateName, Mathf.Round(scene.Shuyan.transform.eulerAngles.y)));
        var camera = Camera.main.transform;
        foreach (var (at, state) in new[] { (new Vector3(3, 10, 0), "Roll"), (new Vector3(0, 10, -3), "Done") })
        {
            game.Host.Wait(0.5f);
            camera.position = scene.Shuyan.transform.position + at;   // the floor beside her, behind her
            for (int i = 0; i < 2; i++)
            {
                game.Host.Execute("press TapInput");
                game.Host.Execute("release TapInput");
            }
            Assert.Equal((state, state == "Done"), (fsm.ActiveStateName, InState(scene.ShuyanAnimator, "CombatRoll")));
        }
        Assert.Equal(180f, Mathf.Round(scene.Shuyan.transform.eulerAngles.y));
    }

    // A lesson branches on the arena input the player chose in the options, whichever the arena
    // interface shows: the tap screen or the joystick.
    [Theory]
    [InlineData(1, "TapLesson")]
    [InlineData(0, "StickLesson")]
    public void ALessonBranchesOnTheInputChosenInTheOptions(int tapInput, string lesson)
    {
        using var game = new TestGame(boot: false);
        PlayerPrefs.SetInt("TapInputEnabled", tapInput);
        var (_, fsm) = Lesson(game, (s, fsm) =>
        {
            fsm.AddState("Pick", new TriggerEventBasedOnActiveInput { TapInput = E("TAP"), Joystick = E("STICK") })
                .AddTransition("TAP", "TapLesson").AddTransition("STICK", "StickLesson");
            fsm.AddState("TapLesson");
            fsm.AddState("StickLesson");
        });
        Assert.Equal(lesson, fsm.ActiveStateName);
    }

    // The focus part of a training scene (Focus.Parts), with the focus HUD's input prompts and the
    // meter's Inner Healing button, wired by the inspector to its handler.
    static FocusModeBar FocusHud(CombatScene s)
    {
        var (hud, ui) = Focus.Parts(s);
        LevelPieces.InputPrompts(hud);
        var bar = ui.FocusBar;
        bar.FocusSlider.maxValue = bar.FrenzySlider.maxValue = 100;
        bar.InnerHealingButton = Button("InnerHealingButton", bar.transform, bar.InnerHealingButtonClicked, false).gameObject;
        return bar;
    }

    // The meter lesson in the arena: with both gains off the meter is hidden; then focus gain and
    // Inner Healing are on, the script fills the meter and keeps it full, and the meter button is
    // locked: the lit meter offers the healing, which empties it, and it fills again.
    [Fact]
    public void TheMeterLessonFillsTheLockedMeterAndRefillsItWhenSpent()
    {
        using var game = new TestGame(boot: false);
        Slider focus = null;
        var (scene, fsm) = Lesson(game, (s, fsm) =>
        {
            focus = FocusHud(s).FocusSlider;
            fsm.AddState("Off", new ToggleResourceGain(), new WaitForTick { Ticks = 30, eventToTrigger = E("ON") }).AddTransition("ON", "Meter");
            fsm.AddState("Meter", new ToggleResourceGain { focusGain = true, innerHealingPower = true },
                new ToggleResourceBarInteractable(), new SetFocusValue { SetFocusTo = 100, SetFocusAgainAtZero = true });
        });
        game.Host.Wait(0.25f);
        Assert.Equal(("Off", null), (fsm.ActiveStateName, Host.FindActive("FocusModeBar")));
        game.Host.Wait(0.5f);
        // The focus slider spans 23 (empty) to 77 (full).
        Assert.Equal(("Meter", 77f), (fsm.ActiveStateName, focus.value));
        Assert.True(Host.FindActive("FocusMeterGlow") && Host.FindActive("InnerHealingButton"));
        game.Host.Execute("click FocusMeterUI");
        Assert.False(scene.Shuyan.GetComponent<Shuyan>().isInSoftTransition());
        // The healing is cast (her cast animation) and spends the meter, which the script fills.
        game.Host.Execute("click InnerHealingButton");
        Assert.Equal((true, 6), (InState(scene.ShuyanAnimator, "Interact"), scene.ShuyanAnimator.GetInteger("InteractNo")));
        game.Host.Frame();
        Assert.True(focus.value == 77 && Host.FindActive("FocusMeterGlow"));
    }

    // A focus lesson against the still dummy: the low-tap prompt shows, the frenzy meter is half
    // full and her tap carries only the hard combo the lesson teaches; the filled meter starts the
    // one soft technique it teaches; then the block prompt replaces the tap one and the dummy's
    // focus AI wakes and attacks.
    [Fact]
    public void TheFocusLessonTeachesItsComboAndTechniqueThenWakesTheDummyForTheBlock()
    {
        using var game = new TestGame(boot: false);
        var (scene, fsm) = Lesson(game, (s, fsm) =>
        {
            FocusHud(s);
            s.OpensInFocus();
            var enemies = new[] { s.EnemyBase };
            fsm.AddState("Tap", new ToggleEnemyFocusAI { enemies = enemies }, new ToggleHardCombos { Combo_LLHHH_Enabled = true },
                new ToggleResourceGain { frenzyGain = true }, new SetFrenzyValue { SetFrenzyTo = 50 },
                new ShowFocusInputTutorialUI { Action = ShowFocusInputTutorialUI.ActionType.Attack, Position = ShowFocusInputTutorialUI.PositionType.Low, TutorialText = "Tap low" },
                new WaitForTick { Ticks = 60, eventToTrigger = E("NEXT") }).AddTransition("NEXT", "Technique");
            fsm.AddState("Technique", new ToggleResourceGain { focusGain = true }, new ToggleSoftTechniques { ArmTwistEnabled = true },
                new SetFocusValue { SetFocusTo = 100 }, new WaitForTick { Ticks = 30, eventToTrigger = E("NEXT") }).AddTransition("NEXT", "Block");
            fsm.AddState("Block", new HideFocusInputTutorialUI(), new ToggleEnemyFocusAI { enableAI = true, enemies = enemies },
                new ShowFocusInputTutorialUI { TutorialText = "Hold to block" });
        });
        // Both in their focus idle states; her idle clip's curve allows attacks.
        game.Host.Wait(0.5f);
        Assert.Equal(("Tap low", false), (Shown("AttackLowUI"), scene.EnemyAnimator.GetBool("FocusAttack")));
        Assert.Equal(50f, Host.FindActive("FrenzySlider").GetComponent<Slider>().value);
        game.Host.Execute("press FocusInput");
        game.Host.Execute("release FocusInput");
        Assert.True(InState(scene.ShuyanAnimator, "FocusAttack") && scene.ShuyanAnimator.GetBool("Combo_LLHHH"));
        Assert.False(scene.ShuyanAnimator.GetBool("Combo_HHLLH"));

        game.Host.Wait(0.6f);
        Assert.Equal("Technique", fsm.ActiveStateName);
        game.Host.Execute("click FocusMeterUI");
        Assert.Equal(2, scene.ShuyanAnimator.GetInteger("SeqTechNo"));

        game.Host.Wait(0.5f);
        Assert.Equal(("Block", null, "Hold to block"), (fsm.ActiveStateName, Shown("AttackLowUI"), Shown("BlockUI")));
        // Her technique's clip over, back in her focus idle: the woken dummy attacks.
        for (int i = 0; i < 300 && !InState(scene.ShuyanAnimator, "FocusIdle"); i++) game.Host.Frame();
        game.Host.Wait(0.1f);
        Assert.True(scene.EnemyAnimator.GetBool("FocusAttack"));
    }

    // A timed drill: the script titles it and counts down on the tutorial timer; when time runs out
    // the drill starts over, its count of taps too, and three taps on the dummy in time pass it,
    // hide the timer and open the ring's barrier.
    [Fact]
    public void ADrillCountsDownAndStartsOverUntilPassedThenOpensTheBarrier()
    {
        using var game = new TestGame(boot: false);
        Collider barrier = null;
        var (scene, fsm) = Lesson(game, (s, fsm) =>
        {
            var title = new GameObject("DrillTitle").AddComponent<Text>();
            barrier = new GameObject("Barrier").AddComponent<BoxCollider>();
            fsm.AddState("Drill", new SetUGUIText { TargetObject = new FsmOwnerDefault { GameObject = title.gameObject }, Text = "Three taps!" },
                new ShuyanGameTimer { Duration = 3, EventToTrigger = E("TIME") },
                new TriggerEventOnArenaAttack { EventToTrigger = E("DONE"), TappedOnTarget = 3 })
                .AddTransition("TIME", "Drill").AddTransition("DONE", "Passed");
            fsm.AddState("Passed", new ToggleCollider { gameObjects = new[] { barrier.gameObject } });
        });
        game.Host.Wait(1f);
        Assert.Equal("Three taps!", Shown("DrillTitle"));
        scene.Tap();
        scene.Tap();
        game.Host.Wait(2f);
        Assert.Equal(("Drill", "3"), (fsm.ActiveStateName, Shown("TimerText")));
        for (int i = 0; i < 3; i++)
        {
            Assert.Equal("Drill", fsm.ActiveStateName);
            scene.Tap();
        }
        Assert.Equal(("Passed", null, false), (fsm.ActiveStateName, Shown("TimerText"), barrier.enabled));
    }

    // Tutorial arrows shown one at a time in order, each for its active time with a gap between,
    // round and round.
    [Fact]
    public void ToggleObjectsInOrderShowsEachInTurnWithGaps()
    {
        using var game = new TestGame(boot: false);
        CombatScene.Load(game, 1.2f, s =>
        {
            var cycle = new GameObject("Arrows").AddComponent<ToggleObjectsInOrder>();
            cycle.Objects = new[] { Child("A", cycle.transform), Child("B", cycle.transform) };
            cycle.ActiveDuration = 0.5f;
            cycle.PassiveDuration = 0.25f;
        });
        string Lit() => Host.FindActive("A") ? "A" : Host.FindActive("B") ? "B" : "-";
        var seen = "";
        game.Host.Wait(0.1f);
        for (int i = 0; i < 12; i++)
        {
            seen += Lit();
            game.Host.Wait(0.25f);
        }
        Assert.Equal("AA-BB-AA-BB-", seen);
    }

    // The training dummy (LevelPieces): after its opening pause it starts the move its pattern names;
    // its attack clip's blow ends the attack and starts its cooldown, through which it stands, and
    // then it attacks again.
    [Fact]
    public void TheTrainingDummyAttacksAgainOnlyWhenItsCooldownEnds()
    {
        using var game = new TestGame();
        new PiecesScene(game);
        var animator = PiecesScene.Piece<Animator>("TrainingDummy");
        game.FlagTurns(animator, "FocusAttack", true, 1.9f);
        Assert.Equal((int)FocusAttackTypes.Thug_Hook_HeadLeft, animator.GetInteger("FocusAttackNo"));
        Assert.True(animator.GetCurrentAnimatorStateInfo(0).IsTag("FocusAttack"));
        game.FlagTurns(animator, "FocusAttack", false, 0.2f, 0.3f);
        game.Host.Wait(0.5f);
        Assert.True(animator.GetCurrentAnimatorStateInfo(0).IsTag("FocusIdle"));
        game.FlagTurns(animator, "FocusAttack", true, 2f, 0.5f);
    }

    // A hint shown again after the game was paused during its first showing shows for its
    // authored time: the pause does not carry over to the next visit.
    [Fact]
    public void AHintShownAgainAfterAPauseLastsAsAuthored()
    {
        using var game = new TestGame(boot: false);
        var (_, fsm) = Lesson(game, (s, fsm) =>
        {
            fsm.AddState("Hint", new ShowTutorialText { Text = "Watch", DisplayTextForSeconds = 1 }).AddTransition("FINISHED", "Try");
            fsm.AddState("Try", new WaitForTick { Ticks = 30, eventToTrigger = E("AGAIN") }).AddTransition("AGAIN", "Hint");
        });
        game.Host.Wait(0.5f);
        InGameUIInterfaceManager.Instance.PauseMenuHandler();
        game.Host.Wait(1f);
        InGameUIInterfaceManager.Instance.ResumeGameHandler();
        // The rest of the first showing, the gap, then the second showing, counted in frames.
        game.Host.Wait(0.75f);
        for (int i = 0; fsm.ActiveStateName != "Hint" && i < 60; i++) game.Host.Frame();
        int frames = 0;
        for (; fsm.ActiveStateName == "Hint" && frames < 200; frames++) game.Host.Frame();
        Assert.InRange(frames, 58, 62);
    }

    // A held tap while heavy attacks are off plays as a light attack and is one tap on the dummy:
    // a lesson counting two taps still waits after it.
    [Fact]
    public void AHeldTapWithHeavyAttacksOffCountsAsOneTap()
    {
        using var game = new TestGame(boot: false);
        var (scene, fsm) = Lesson(game, (s, fsm) =>
        {
            fsm.AddState("Tap", Only(tap: true), new TriggerEventOnArenaAttack { EventToTrigger = E("TAPPED"), TappedOnTarget = 2 })
                .AddTransition("TAPPED", "Next");
            fsm.AddState("Next");
        });
        Hold(game);
        Assert.Equal((true, "Tap"), (InState(scene.ShuyanAnimator, "Attack"), fsm.ActiveStateName));
    }
}
