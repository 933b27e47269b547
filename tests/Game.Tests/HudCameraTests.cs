using GameStart;
using System.Linq;
using HutongGames.PlayMaker;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static TestGame;

// The arena HUD, its feedback and the cameras, on CombatScene. As in CombatTests, a test plays
// what the engine would call from Animator data at the point it names.
public class HudCameraTests
{
    // A level script beside the scene's own; its first state is the start.
    static Fsm Script() { return new GameObject("LevelScript").AddComponent<PlayMakerFSM>().Fsm; }
    static WaitForTick Ticks(int n) { return new WaitForTick { Ticks = n, eventToTrigger = new FsmEvent("DONE") }; }

    // The start's HUD controller, with its combo-count and feedback texts and the damage flash.
    static HUDController Hud(CombatScene s) => Object.FindObjectOfType<HUDController>();

    static (string, float) Shown(GameObject popText)
    {
        var text = popText.GetComponent<FeedbackTextUI>();
        return (text.animatedTextObject.text, text.canvasGroup.alpha);
    }

    // Shuyan's hits in a row: from the third on the HUD pops the count, which then fades.
    [Fact]
    public void TheComboCountPopsFromTheThirdHitAndFades()
    {
        using var game = new TestGame(boot: false);
        HUDController hud = null;
        var scene = CombatScene.Load(game, 1.2f, s => hud = Hud(s));
        for (int hit = 1; hit <= 3; hit++)
        {
            Assert.Equal(0f, Shown(hud.FocusComboHitRef).Item2);
            scene.ShuyanStrikes(10);
        }
        Assert.Equal(("3", 1f), Shown(hud.FocusComboHitRef));
        game.Host.Wait(1.5f);
        Assert.Equal(0f, Shown(hud.FocusComboHitRef).Item2);
    }

    // The start's camera rig (FollowCamera on the rig, the game camera under it with its shake and
    // its Animator driven by CameraController), back to the arena's own view from above the thug.
    static FollowCamera Cameras(CombatScene s)
    {
        var follow = Arena.Current.Camera;
        (follow.lookAngle, follow.distanceFromTarget, follow.ArenaTargetOffset) = (65, 7, Vector3.zero);
        return follow;
    }

    // A blow of 40 drops the health bar at once; its trail waits half a second, then drains to it;
    // the bar shakes meanwhile and comes back to rest.
    [Fact]
    public void TheHealthBarDropsAtOnceItsTrailFollowsAndTheBarShakes()
    {
        using var game = new TestGame(boot: false);
        Slider trail = null;
        var scene = CombatScene.Load(game, 1.2f, s =>
        {
            Cameras(s);
            trail = s.ShuyanHealth.GetComponent<ShuyanHealthBar>().feedbackSlider;
        });
        var rest = scene.ShuyanHealth.transform.localPosition;
        game.Host.Wait(1f);
        scene.EnemyStrikes(40);
        game.Host.Wait(0.2f);
        Assert.Equal((210f, 250f), (scene.ShuyanHealth.value, trail.value));
        Assert.NotEqual(rest, scene.ShuyanHealth.transform.localPosition);
        game.Host.Wait(0.8f);
        Assert.Equal(210f, trail.value);
        Assert.Equal(rest, scene.ShuyanHealth.transform.localPosition);
    }

    // Blocked blows empty the stamina: the HUD warns in its warning colour and the bar's
    // background turns to the broken colour until stamina comes back, 3 s after the block ends.
    [Fact]
    public void EmptyStaminaWarnsAndMarksTheBarUntilItRegrows()
    {
        using var game = new TestGame(boot: false);
        HUDController hud = null;
        Image background = null;
        var scene = CombatScene.Load(game, 1.2f, s =>
        {
            hud = Hud(s);
            var bar = s.ShuyanStamina.GetComponent<StaminaBar>();
            background = bar.StaminaBarBackground;
            background.color = Color.white;
            bar.StaminaBarBrokenBGColor = new Color32(128, 0, 0, 255);
        });
        Input.SetMouse(Vector3.zero, 1, true);
        game.Host.Execute("press TapInput");
        scene.EnemyMove.StaminaDamage = 60;
        scene.EnemyStrikes(10);
        Assert.Equal(0f, Shown(hud.FocusFeedbackTextRef).Item2);
        scene.EnemyStrikes(10);
        Assert.Equal(("Stamina Depleted!", 1f), Shown(hud.FocusFeedbackTextRef));
        Assert.Equal(new Color(1, 0, 0, 1), hud.FocusFeedbackTextRef.GetComponentInChildren<Text>().color);
        Assert.Equal((Color)new Color32(128, 0, 0, 255), background.color);

        Input.SetMouse(Vector3.zero, 1, false);
        game.Host.Execute("release TapInput");
        game.Host.Wait(2.9f);
        Assert.Equal((0f, (Color)new Color32(128, 0, 0, 255)), (scene.ShuyanStamina.value, background.color));
        game.Host.Wait(0.2f);
        Assert.Equal((1f, Color.white), (scene.ShuyanStamina.value, background.color));
    }

    // A blow on Shuyan flashes the screen, which fades within a second; once she is under 30%
    // health, blows set it pulsing instead.
    [Fact]
    public void BlowsFlashTheScreenAndPulseItOnceHealthIsLow()
    {
        using var game = new TestGame(boot: false);
        Image flash = null;
        var scene = CombatScene.Load(game, 1.2f, s => flash = Hud(s).GetComponentInChildren<ScreenFlash>().GetComponent<Image>());
        scene.EnemyStrikes(100);
        Assert.InRange(flash.color.a, 0.85f, 0.9f);
        game.Host.Wait(1f);
        Assert.Equal(0f, flash.color.a);
        scene.EnemyStrikes(100);   // 50 of 250 left
        var seen = Enumerable.Range(0, 60).Select(i => { game.Host.Frame(); return flash.color.a; }).ToList();
        Assert.Equal(0.4, seen.Min(), 2);   // about the 0.5 that 50 of 250 health sets
        Assert.Equal(0.6, seen.Max(), 2);
    }

    // The enemy's blow shakes the game camera under its rig, which then comes back to rest.
    [Fact]
    public void AHeavyBlowShakesTheCameraAndItSettles()
    {
        using var game = new TestGame(boot: false);
        var scene = CombatScene.Load(game, 1.2f, s => Cameras(s));
        var cam = Camera.main.transform;
        scene.EnemyMove.AttackForce = 10;
        scene.EnemyStrikes(10);
        game.Host.Wait(0.2f);
        Assert.NotEqual(Vector3.zero, cam.localPosition);
        game.Host.Wait(0.3f);
        Assert.Equal(Vector3.zero, cam.localPosition);
    }

    // The enemy's arena health bar, a prefab the enemy carries: hidden until Shuyan's blow takes
    // health, then shown at the health left for its two seconds.
    [Fact]
    public void TheEnemysBarShowsAfterAHitAndHidesAgain()
    {
        using var game = new TestGame(boot: false);
        var scene = CombatScene.Load(game, 1.2f, s =>
        {
            var prefab = EngineHost.CreatePrefab("EnemyHealth");
            prefab.AddComponent<ArenaEnemyHealthBar>().fillImage = Child("Fill", prefab.transform).AddComponent<Image>();
            s.EnemyBase.ArenaEnemyHealthPrefab = prefab.transform;
        });
        var bar = scene.Enemy.GetComponentInChildren<ArenaEnemyHealthBar>(true);
        Assert.False(bar.gameObject.activeSelf);
        scene.Tap();
        game.Host.Wait(0.3f);   // her light blow (10) lands at 0.25 s
        Assert.Equal((true, 0.9f), (bar.gameObject.activeSelf, bar.fillImage.fillAmount));
        game.Host.Wait(1.9f);
        Assert.True(bar.gameObject.activeSelf);
        game.Host.Wait(0.2f);
        Assert.False(bar.gameObject.activeSelf);
    }

    // A level script's Ganbataar spell shows the bar over the enemy it burns; the bar follows his
    // health, warns under half, and the script hides it.
    [Fact]
    public void TheSpellBarFollowsTheBurningEnemyAndTheScriptHidesIt()
    {
        using var game = new TestGame(boot: false);
        ObjectHealthBarUI bar = null;
        var scene = CombatScene.Load(game, 3f, s =>
        {
            bar = new GameObject("SpellBar").AddComponent<ObjectHealthBarUI>();
            bar.objectToShowHealthFor = s.EnemyCombat;
            bar.fillImage = Child("Fill", bar.transform).AddComponent<Image>();
            bar.animator = bar.gameObject.AddComponent<Animator>();
            bar.gameObject.SetActive(false);
            var script = Script();
            script.AddState("Spell", new GanbataarSpellTimer { spellTimerAction = GanbataarSpellTimer.SpellTimerAction.Start, healthBarToUse = bar, damagePerSecond = 20 },
                Ticks(180)).AddTransition("DONE", "Done");
            script.AddState("Done", new GanbataarSpellTimer { spellTimerAction = GanbataarSpellTimer.SpellTimerAction.Hide, healthBarToUse = bar });
        });
        Assert.True(bar.gameObject.activeSelf);
        game.Host.Wait(2f);
        Assert.InRange(bar.fillImage.fillAmount, 0.58f, 0.62f);
        Assert.False(bar.animator.enabled);
        game.Host.Wait(0.6f);
        Assert.True(bar.animator.enabled);
        game.Host.Wait(1f);
        float health = scene.EnemyBase.GetCurrentHealth();
        Assert.False(bar.gameObject.activeSelf);
        game.Host.Wait(1f);
        Assert.Equal(health, scene.EnemyBase.GetCurrentHealth());
    }

    // The level script names the objective; the objectives panel shows it for five seconds.
    [Fact]
    public void TheObjectivesPanelShowsTheObjectiveTheScriptNames()
    {
        ObjectivesUI panel = null;
        ObjectiveBase objective = null;
        using var level = new Level(fsm =>
        {
            fsm.AddState("Intro", Ticks(30)).AddTransition("DONE", "Objective");
            fsm.AddState("Objective", new SetObjectiveName { objective = objective, objectiveName = "Defeat the thugs" });
        }, () =>
        {
            objective = new GameObject("Objective").AddComponent<ObjectiveKillEnemiesAndDestroyObjects>();
            Object.FindObjectOfType<LevelObjectivesManager>().winObjectives = new ObjectiveBase[] { objective };
            new GameObject("FeedbackManager").AddComponent<FeedbackManager>();
            var hud = new GameObject("HUD").AddComponent<HUDController>();
            panel = hud.objectivesUIScript = Child("Objectives", hud.transform).AddComponent<ObjectivesUI>();
            panel.objectiveTextLayoutObj = Child("Layout", panel.transform);
            panel.objectiveTexts = new[] { Child("Objective1", panel.objectiveTextLayoutObj.transform).AddComponent<Text>() };
        });
        Assert.False(level.Shown("Layout"));
        level.Wait(0.5f);
        Assert.Equal(("Defeat the thugs", true), (panel.objectiveTexts[0].text, level.Shown("Objective1")));
        level.Wait(4.9f);
        Assert.True(level.Shown("Objectives"));
        level.Wait(0.2f);
        Assert.False(level.Shown("Objectives"));
    }

    // Where the arena camera stands from Shuyan, and whether it looks at her.
    static (float distance, float pitch, bool onHer) View(FollowCamera follow, GameObject shuyan)
    {
        var view = follow.transform.position - shuyan.transform.position;
        return (view.magnitude, Vector3.Angle(view, -Vector3.forward), Vector3.Angle(follow.transform.forward, -view) < 2f);
    }

    // The arena camera keeps Shuyan in view from behind and above at its look angle, closing in
    // at the near end of the stage and pulling back toward the far end.
    [Fact]
    public void TheArenaCameraFollowsShuyanAndPullsBackTowardTheFarEnd()
    {
        using var game = new TestGame(boot: false);
        FollowCamera follow = null;
        var scene = CombatScene.Load(game, 1.2f, s =>
        {
            follow = Cameras(s);
            follow.zoomType = FollowCamera.ZoomType.ZoomInOut;
            var stage = new GameObject("Stage").AddComponent<ArenaStageLength>();
            (stage.nearZValue, stage.farZValue) = (-5f, 15f);
        });
        foreach (var (z, distance) in new[] { (-4f, 5.6f), (14f, 8.4f) })
        {
            scene.Shuyan.transform.position = new Vector3(2, 0, z);   // where her run's root motion takes her
            game.Host.Wait(3f);
            var (d, pitch, onHer) = View(follow, scene.Shuyan);
            Assert.InRange(d, distance - 0.05f, distance + 0.05f);
            Assert.InRange(pitch, 64.5f, 65.5f);
            Assert.True(onHer);
        }
    }

    // The level script stills the camera for a cutscene, then hands it back: it turns on Shuyan
    // where she now stands and settles into following her.
    [Fact]
    public void TheScriptStillsTheCameraAndHandsItBackToFollowing()
    {
        using var game = new TestGame(boot: false);
        FollowCamera follow = null;
        var scene = CombatScene.Load(game, 1.2f, s =>
        {
            follow = Cameras(s);
            var script = Script();
            script.AddState("Cutscene", new ForceCameraToMode { ForceToMode = FollowCamera.CameraFollowMode.None }, Ticks(60))
                .AddTransition("DONE", "Fight");
            script.AddState("Fight", new ForceCameraToMode { ForceToMode = FollowCamera.CameraFollowMode.ArenaTransition });
        });
        var still = follow.transform.position;
        scene.Shuyan.transform.position = new Vector3(3, 0, 0);
        game.Host.Wait(0.9f);
        Assert.Equal(still, follow.transform.position);
        game.Host.Wait(0.2f);
        Assert.Equal(FollowCamera.CameraFollowMode.ArenaTransition, follow.Mode);
        Assert.True(View(follow, scene.Shuyan).onHer);
        game.Host.Wait(3f);
        Assert.Equal(FollowCamera.CameraFollowMode.Arena, follow.Mode);
        Assert.InRange(View(follow, scene.Shuyan).distance, 6.95f, 7.05f);
    }

    // Focus mode against the scene's enemy (still, its focus AI off, a volley to fight) from the
    // start (GameManager's inspector values), with the camera rig and the focus HUD's combo panel.
    static FeedbackComboUI Focus(CombatScene s)
    {
        s.OpensInFocus();
        (s.Enemy.GetComponent<EnemyFocusController>().DisableFocusAI, s.Enemy.GetComponent<EnemyFocusController>().Volley) = (true, 1);
        Cameras(s);
        var focus = s.Shuyan.GetComponent<ShuyanFocusController>();
        (focus.Combo_HHLLH_Enabled, focus.Combo_HLLHH_Enabled) = (true, true);   // the combos she knows
        var combo = Arena.Current.FocusHud.FocusComboUIRef.GetComponent<FeedbackComboUI>();
        return combo;
    }

    // A tap high or low on the focus screen once her clip allows attacks (her focus idle, or a
    // combo step's blow landed): her controller plays the next step of the combo it follows;
    // frames run until the step's clip's FocusAttackHit event (0.25 s in) has landed the blow.
    static void FocusStrike(TestGame game, CombatScene s, bool high)
    {
        var animator = s.ShuyanAnimator;
        for (int i = 0; i < 60 && animator.GetFloat("AllowAttack") < 1; i++) game.Host.Frame();
        game.Host.Execute("press FocusInput");
        if (high) game.Host.Execute("drag FocusInput 0 20");
        game.Host.Execute("release FocusInput");
        for (int i = 0; i < 60 && animator.GetFloat("AllowAttack") >= 1; i++) game.Host.Frame();
        for (int i = 0; i < 60 && TestGame.PlayedFor(animator) <= 0.25f; i++) game.Host.Frame();
    }

    // High, low, low: from the third step the panel shows the combo it matches, the steps done
    // marked, the high ones turned over; a second on, it fades and clears.
    [Fact]
    public void AFocusComboShowsItsStepsFromTheThirdAndFades()
    {
        using var game = new TestGame(boot: false);
        FeedbackComboUI combo = null;
        var scene = CombatScene.Load(game, 1.2f, s => combo = Focus(s));
        FocusStrike(game, scene, true);
        FocusStrike(game, scene, false);
        Assert.Equal(0f, combo.canvasGroup.alpha);
        FocusStrike(game, scene, false);
        Assert.Equal(1f, combo.canvasGroup.alpha);
        Assert.Equal(new[] { 180f, 0, 0, 180, 180 }, combo.comboImages.Select(i => Mathf.Round(i.transform.eulerAngles.z)).ToArray());
        Assert.Equal(new[] { true, true, true, false, false }, combo.comboPerformedObjs.Select(o => o.activeSelf).ToArray());
        Assert.Equal(new[] { false, false, false, true, true }, combo.comboNotPerformedObjs.Select(o => o.activeSelf).ToArray());
        game.Host.Wait(1.6f);
        Assert.Equal(0f, combo.canvasGroup.alpha);
        Assert.DoesNotContain(combo.comboImages, i => i.gameObject.activeSelf);
    }

    // From a focus combo's third step (high, high, low) the camera's Animator swings right, holds, and comes back.
    [Fact]
    public void AFocusComboSwingsTheCameraRightAndBack()
    {
        using var game = new TestGame(boot: false);
        var scene = CombatScene.Load(game, 1.2f, s => Focus(s));
        var camera = Camera.main.GetComponent<Animator>();
        FocusStrike(game, scene, true);
        FocusStrike(game, scene, true);
        Assert.Equal(0f, camera.GetFloat("IdleBlendNo"));
        FocusStrike(game, scene, false);
        game.Host.Wait(0.5f);
        Assert.InRange(camera.GetFloat("IdleBlendNo"), 0.9f, 1f);
        game.Host.Wait(1.5f);
        Assert.InRange(camera.GetFloat("IdleBlendNo"), 0f, 0.1f);
    }

    // A timed level step: the tutorial panel's timer counts the seconds left, rounded up, and
    // when they run out the script moves on and the timer goes.
    [Fact]
    public void TheGameTimerCountsDownOnTheTutorialPanelAndMovesTheScriptOn()
    {
        Text timer = null;
        using var level = new Level(fsm =>
        {
            fsm.AddState("Timed", new ShuyanGameTimer { Duration = 3f, EventToTrigger = new FsmEvent("DONE") }).AddTransition("DONE", "Over");
            fsm.AddState("Over");
        }, () =>
        {
            var panel = new GameObject("TutorialUI").AddComponent<TutorialUIController>();
            panel.TimerText = timer = Child("Timer", panel.transform).AddComponent<Text>();
            timer.gameObject.SetActive(false);
        });
        Assert.Equal(("Timed", "3"), (level.State, timer.text));
        level.Wait(2f);
        Assert.Equal(("1", true), (timer.text, level.Shown("Timer")));
        level.Wait(1f);
        Assert.Equal(("Over", false), (level.State, level.Shown("Timer")));
    }

    // The enemy's focus blow lands just after the block is pressed: a perfect block, on the
    // pattern's only blow a perfect defense, which the HUD pops.
    [Fact]
    public void ABlockJustInTimePopsPerfectDefense()
    {
        using var game = new TestGame(boot: false);
        HUDController hud = null;
        var scene = CombatScene.Load(game, 1.2f, s => { hud = Hud(s); Focus(s); });
        scene.Enemy.GetComponent<EnemyFocusController>().DisableFocusAI = false;
        global::Focus.EnemyAttackPasses(game, scene.EnemyAnimator, 0.65f);
        Input.SetMouse(Vector3.zero, 1, true);
        game.Host.Execute("press FocusInput");   // her block state (its clip's curve), just in time
        global::Focus.EnemyAttackPasses(game, scene.EnemyAnimator, 0.7f);
        Assert.Equal(("Perfect Defense", 1f), Shown(hud.FocusFeedbackTextRef));
    }

    // Inner Healing, cast from the meter's button: its icon shows on the HUD, the timer fills
    // as it runs, the health bar glows; all of it goes when the power wears off after 20 s.
    [Fact]
    public void APowerShowsItsIconAndTimerUntilItWearsOff()
    {
        using var game = new TestGame(boot: false);
        HUDController hud = null;
        var icons = new[] { new Sprite(), new Sprite(), new Sprite(), new Sprite() };
        var scene = CombatScene.Load(game, 1.2f, s =>
        {
            hud = Hud(s);
            Object.FindObjectOfType<FeedbackManager>().PowerIcons = icons;
        });
        var glow = scene.ShuyanHealth.GetComponent<Animator>();
        scene.Shuyan.GetComponent<Shuyan>().ActivateSpecialPower(Shuyan.ShuyanSpecialPowers.InnerHealing);
        Assert.Equal((icons[2], true, 0f), (hud.shuyanPowerImage.sprite, hud.shuyanPowerImage.gameObject.activeSelf, hud.shuyanPowerTimerImage.fillAmount));
        game.Host.Wait(10f);
        Assert.InRange(hud.shuyanPowerTimerImage.fillAmount, 0.49f, 0.51f);
        Assert.True(glow.GetBool("healing"));
        game.Host.Wait(10.1f);
        Assert.Equal((false, false, false), (hud.shuyanPowerImage.gameObject.activeSelf, hud.shuyanPowerTimerImage.gameObject.activeSelf, glow.GetBool("healing")));
    }

    // Faults in the rules under the feedback.

    // Two blows in quick succession: each shake starts while the last still moves the camera and
    // the health bar; both come back to rest when the shaking ends.
    [Fact]
    public void OverlappingShakesLeaveTheCameraAndTheBarAtRest()
    {
        using var game = new TestGame(boot: false);
        var scene = CombatScene.Load(game, 1.2f, s => Cameras(s));
        game.Host.Wait(1f);
        var rest = scene.ShuyanHealth.transform.localPosition;
        scene.EnemyMove.AttackForce = 10;
        scene.EnemyStrikes(10);
        game.Host.Wait(0.2f);
        scene.EnemyStrikes(10);
        game.Host.Wait(1f);
        Assert.Equal((Vector3.zero, rest), (Camera.main.transform.localPosition, scene.ShuyanHealth.transform.localPosition));
    }

    // Bought extra health, which Shuyan takes on at her start: the health bar's full length is
    // her raised maximum, whichever of the two starts first.
    [Fact]
    public void TheHealthBarSpansTheUpgradedMaximum()
    {
        using var game = new TestGame(boot: false);
        CombatScene.SaveUpgrades(UpgradeSystem.UpgradesList.TranquilBody);
        var scene = CombatScene.Load(game, 1.2f);
        game.Host.Frame();
        Assert.Equal((300f, 300f), (scene.ShuyanHealth.maxValue, scene.ShuyanHealth.value));
    }
}
