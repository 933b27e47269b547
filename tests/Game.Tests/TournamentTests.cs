using System;
using System.Collections.Generic;
using GameStart;
using HutongGames.PlayMaker;
using HutongGames.PlayMaker.Actions;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using static TestGame;
using Trophy = TournamentModeManager.eTrophyColor;

// Tournament mode entered from the main menu once the first story scene is won (through Level).
// The tournament scenes have no builder in the start program: these build what their scene files
// would hold. Each is a focus-mode arena (GameManager with GameMode Focus and tournament set)
// whose level script gives the player control once the ladder menu is done, wins on the
// kill-enemies objective and loses on Shuyan's death; the intro scene also holds the
// TournamentModeManager with the ladder menu, which lives on through the rounds. The fighters'
// Animator controllers play their focus states.
sealed class Tournament : IDisposable
{
    public const string Intro = "COM_TournamentIntro", Arena = "COM_TournamentArena";
    public readonly Level Level = new Level(fsm => fsm.AddState("Won", new FinishLevel { finishStatus = FinishLevel.FinishStatus.Win }));
    public Host Host => Level.Game.Host;
    public TournamentLadder Ladder;

    public Tournament(params Trophy[] trophies)
    {
        Level.Wait(1f);   // the story scene won: back at the main menu
        // Wave 0: EntityManager.Start registers the opponent GameManager.Start made with the first wave.
        var enemies = new List<TournamentModeManager.EnemyInfo>();
        for (int i = 0; i < trophies.Length; i++)
        {
            var prefab = Enemies.Prefab("Fighter" + i, 0);
            // Still until a test lets it fight, then to the end.
            (prefab.GetComponent<EnemyFocusController>().DisableFocusAI, prefab.GetComponent<EnemyFocusController>().Volley) = (true, 99);
            enemies.Add(new TournamentModeManager.EnemyInfo { enemyPrefab = prefab, enemyName = "FIGHTER_" + i, trophy = trophies[i] });
        }
        BuildConfig config = ShuyanSceneManager.Instance.buildConfig;
        EngineHost.RegisterScene(Intro, () => { BuildArena(config); BuildManager(enemies); });
        EngineHost.RegisterScene(Arena, () => BuildArena(config));
    }

    public void Dispose() { Level.Dispose(); }

    public bool Shown(string name) { return GameStart.Host.FindActive(name) != null; }

    // The ladder menu of this round has scrolled and closed; the opponent's profile is open.
    public bool ShowsRound(int round)
    {
        Host.Execute("wait 6");
        return !Shown("TournamentMenu") && Ladder.transform.GetChild(Ladder.transform.childCount - round)
            .GetComponent<Animator>().GetBool("Open");
    }

    // A tap on the focus input in her focus idle: whether it starts her attack state, whose move
    // (made fatal here) lands at its clip's hit event.
    public bool Strike()
    {
        var shuyan = GameObject.Find("Shuyan").GetComponent<Animator>();
        var move = ((ShuyanFocusBehaviour)CombatScene.Behaviour(shuyan, "FocusAttackLow")).AttackMove;
        (move.Damage, move.FinisherType) = (1000, FocusAttackMove.FinisherTypes.Regular);
        Host.Execute("press FocusTapInput");
        Host.Execute("release FocusTapInput");
        if (!TestGame.InState(shuyan, "FocusAttack")) return false;
        Host.Execute("wait 2");   // the blow, the enemy's collapse
        return true;
    }

    // The opponent fights: its first focus attack, its move made fatal here, lands at its clip's
    // hit event.
    public void Struck()
    {
        var enemy = TournamentModeManager.Instance.GetCurrentEnemy().GetComponent<Animator>();
        ((EnemyFocusBehaviour)CombatScene.Behaviour(enemy, "FocusAttack")).AttackMove.Damage = 1000;
        enemy.GetComponent<EnemyFocusController>().DisableFocusAI = false;
        for (int i = 0; i < 600 && !GameManager.Instance.Shuyan.isDead(); i++) Host.Frame();
        Host.Execute("wait 1");
    }

    static void BuildArena(BuildConfig config)
    {
        var game = LevelParts.Managers(config);
        game.GameMode = GameManager.GameModes.Focus;
        game.tournament = true;
        new GameObject("FocusModeManager").AddComponent<FocusModeManager>();
        new GameObject("ArenaInputManager").AddComponent<ArenaInputManager>();
        new GameObject("FocusInputManager").AddComponent<FocusInputManager>();
        var focusUi = new GameObject("FocusInterface").AddComponent<FocusInterfaceManager>();
        focusUi.FocusBar = Child("FocusBar", focusUi.transform).AddComponent<FocusModeBar>();
        focusUi.FocusInput = Child("FocusTapInput", focusUi.transform);
        focusUi.FocusInput.AddComponent<FocusInput>();
        Child("TournamentCamRoot", new GameObject("TournamentPackage").transform);

        // The win objective whose enemy slot TournamentModeManager fills each round.
        var objectives = new GameObject("LevelObjectivesManager").AddComponent<LevelObjectivesManager>();
        var objective = Child("Opponent", objectives.transform).AddComponent<ObjectiveKillEnemiesAndDestroyObjects>();
        objective.enemiesToKill = new EnemyBase[1];
        objectives.winObjectives = new ObjectiveBase[] { objective };

        var ui = new GameObject("InGameUI").AddComponent<InGameUIInterfaceManager>();
        var victory = ui.victoryUIScript = Child("Victory", ui.transform).AddComponent<VictoryUI>();
        victory.tournamentVictoryWindow = Child("TournamentVictory", victory.transform, false);
        Button("NextButton", victory.tournamentVictoryWindow.transform, victory.NextButtonPressed);
        Level.GameOver(ui);

        var health = new GameObject("ShuyanHealthBar");
        health.AddComponent<Slider>();
        health.AddComponent<ShuyanHealthBar>();
        health.AddComponent<Animator>();
        var shuyan = new GameObject("Shuyan") { layer = LayerMask.NameToLayer("Player") };
        shuyan.AddComponent<Animator>();
        shuyan.AddComponent<Rigidbody>();
        shuyan.AddComponent<CapsuleCollider>();
        Child("Body", shuyan.transform).AddComponent<SkinnedMeshRenderer>().material = new Material(Shader.Find("Toon/Outline"));
        LevelParts.ShuyanParts(shuyan);

        var script = new GameObject("LevelScript").AddComponent<PlayMakerFSM>().Fsm;
        script.AddState("Menu", new WaitForEvent { eventToListen = "MenuComplete", eventToTrigger = new FsmEvent("GO") })
            .AddTransition("GO", "Controls");
        script.AddState("Controls", new EnablePlayerInput { enable = true }).AddTransition("FINISHED", "Fight");
        script.AddState("Fight",
            new TriggerEventOnObjectiveWon { EventToTrigger = new FsmEvent("WON") },
            new TriggerEventBasedWhenHealthAt { TargetEntity = shuyan, HealthPercentage = 0, EventToTrigger = new FsmEvent("DEAD") })
            .AddTransition("WON", "Won").AddTransition("DEAD", "Lost");
        script.AddState("Won", new FinishLevel { finishStatus = FinishLevel.FinishStatus.Win });
        script.AddState("Lost", new FinishLevel { finishStatus = FinishLevel.FinishStatus.Lose });
    }

    void BuildManager(List<TournamentModeManager.EnemyInfo> enemies)
    {
        var manager = new GameObject("TournamentModeManager").AddComponent<TournamentModeManager>();
        manager.enemyList = enemies;
        manager.levels = new List<string> { Arena };
        manager.MenuMusic = manager.Music = manager.Music2 = manager.Victory = manager.Defeat = new AudioClip { name = "Music" };
        var menu = Child("TournamentMenu", manager.transform).AddComponent<TournamentModeMenu>();
        menu.ladder = Child("Ladder", menu.transform).AddComponent<TournamentLadder>();
        menu.ladder.gameObject.AddComponent<RectTransform>();
        Ladder = Ladder ?? menu.ladder;   // the first manager's: a later scene's copy destroys itself
        var profile = EngineHost.CreatePrefab("EnemyProfile");
        profile.AddComponent<RectTransform>();
        profile.AddComponent<Animator>();
        Child("Profile", profile.transform).AddComponent<Image>();
        Child("Text", profile.transform).AddComponent<Text>();
        menu.ladder.ProfilePrefab = profile;
    }
}

public class TournamentTests
{
    // Rounds in the enemy list's order, each won by Shuyan's blow: the ladder moves up to the next
    // opponent in the next arena, the trophy is saved as the rounds are won; a loss ends the run
    // at the main menu, which shows the trophy.
    [Fact]
    public void RoundsGoUpTheLadderUntilALossAndTheTrophyIsKept()
    {
        using var t = new Tournament(Trophy.NONE, Trophy.BRONZE, Trophy.GOLD);
        t.Host.Execute("click TournamentButton");
        t.Host.Execute("wait 1");
        Assert.Equal(Tournament.Intro, SceneManager.GetActiveScene().name);
        for (int round = 1; round <= 2; round++)
        {
            Assert.True(t.ShowsRound(round));
            Assert.Equal("Fighter" + (round - 1) + "(Clone)", TournamentModeManager.Instance.GetCurrentEnemy().name);
            Assert.True(t.Strike());
            Assert.True(t.Shown("TournamentVictory"));
            t.Host.Execute("click NextButton");
            t.Host.Execute("wait 1");
            Assert.Equal(Tournament.Arena, SceneManager.GetActiveScene().name);
        }
        Assert.Equal(Trophy.BRONZE, ShuyanSceneManager.Instance.GetTrophy());

        Assert.True(t.ShowsRound(3));
        t.Struck();
        Assert.False(t.Shown("TournamentVictory"));
        t.Host.Execute("click MainMenuButton");
        t.Host.Execute("wait 2");
        Assert.Equal("intro", SceneManager.GetActiveScene().name);
        Assert.Equal(TournamentModeManager.GetTrophyColor(Trophy.BRONZE), GameStart.Host.FindActive("Trophy").GetComponent<Image>().color);
    }

    // The branches a run takes: a replay after a loss refights the same opponent in the same
    // arena; winning the last round goes back to the menu with that round's trophy; a new run
    // starts again from the first opponent and the ladder's intro.
    [Fact]
    public void AReplayRefightsTheOpponentAndANewRunStartsOver()
    {
        using var t = new Tournament(Trophy.NONE, Trophy.GOLD);
        t.Host.Execute("click TournamentButton");
        t.Host.Execute("wait 1");
        Assert.True(t.ShowsRound(1));
        t.Struck();
        t.Host.Execute("click ReplayButton");
        t.Host.Execute("wait 1");
        Assert.Equal(Tournament.Intro, SceneManager.GetActiveScene().name);
        Assert.True(t.ShowsRound(1));
        Assert.Equal("Fighter0(Clone)", TournamentModeManager.Instance.GetCurrentEnemy().name);

        for (int round = 1; round <= 2; round++)
        {
            if (round == 2) Assert.True(t.ShowsRound(2));
            Assert.True(t.Strike());
            t.Host.Execute("click NextButton");
            t.Host.Execute("wait 2");
        }
        Assert.Equal("intro", SceneManager.GetActiveScene().name);
        Assert.Equal(TournamentModeManager.GetTrophyColor(Trophy.GOLD), GameStart.Host.FindActive("Trophy").GetComponent<Image>().color);

        t.Host.Execute("click TournamentButton");
        t.Host.Execute("wait 1");
        Assert.True(t.ShowsRound(1));
        Assert.Equal("Fighter0(Clone)", TournamentModeManager.Instance.GetCurrentEnemy().name);
    }
}
