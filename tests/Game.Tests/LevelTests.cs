using System;
using System.Collections.Generic;
using System.IO;
using GameStart;
using HutongGames.PlayMaker;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using static TestGame;

// A minimal story level built in code, entered from the main menu as the game enters a level
// (ShuyanSceneManager.LoadCustomScene): GameManager, TimeManager, LevelObjectivesManager, the
// in-game screens of the start's levels (LevelUi), and a PlayMakerFSM holding the level script.
sealed class Level : IDisposable
{
    // The story scene the start program lists after the two fights (episode 1, scene 2).
    public const string Name = "NAR_EP01_SEQ07c";

    public readonly TestGame Game = new TestGame();
    public PlayMakerFSM Script;
    readonly StringWriter log = new StringWriter();
    readonly TextWriter console = Console.Out;

    public Level(Action<Fsm> script, Action build = null)
    {
        Console.SetOut(log);   // Debug writes there: errors and exceptions are checked at the end
        BuildConfig config = ShuyanSceneManager.Instance.buildConfig;
        EngineHost.RegisterScene(Name, () => Build(config, script, build));
        ShuyanSceneManager.Instance.LoadCustomScene(Name);
        Wait(0.05f);
    }

    void Build(BuildConfig config, Action<Fsm> script, Action build)
    {
        new GameObject("GameManager").AddComponent<GameManager>().buildConfig = config;
        new GameObject("TimeManager").AddComponent<TimeManager>();
        new GameObject("LevelObjectives").AddComponent<LevelObjectivesManager>();

        LevelUi.InGame(Child("InGameUI", null));

        build?.Invoke();
        Script = new GameObject("LevelScript").AddComponent<PlayMakerFSM>();
        script(Script.Fsm);
    }

    public string State => Script.ActiveStateName;

    // The states the script passes through in the next frames, each with its number of frames.
    public List<(string state, int frames)> Trace(float seconds)
    {
        var runs = new List<(string, int)>();
        for (int i = 0; i < Mathf.RoundToInt(seconds / Host.FrameTime); i++)
        {
            Game.Host.Frame();
            if (runs.Count > 0 && runs[^1].Item1 == State) runs[^1] = (State, runs[^1].Item2 + 1);
            else runs.Add((State, 1));
        }
        return runs;
    }

    public void Wait(float seconds) { Game.Host.Execute(FormattableString.Invariant($"wait {seconds}")); }
    public bool Shown(string name) { return Host.FindActive(name) != null; }

    public void Dispose()
    {
        Console.SetOut(console);
        string text = log.ToString();
        Game.Dispose();
        Assert.DoesNotContain("Exception:", text);
    }
}

public class LevelTests
{
    static FsmEvent E(string name) { return new FsmEvent(name); }

    // The level won: FinishLevel → LevelObjectivesManager → GameManager → InGameUIInterfaceManager →
    // VictoryUI, which saves the scene as completed and loads the next one (the menu, after the
    // episode's last scene), where the mode it unlocks is open.
    [Fact]
    public void WinningTheLevelSavesItAndUnlocksAdventure()
    {
        using var level = new Level(fsm =>
        {
            fsm.AddState("Fight", new WaitForTick { Ticks = 10, eventToTrigger = E("WON") }).AddTransition("WON", "Won");
            fsm.AddState("Won", new ShowVictoryScreenUI(), new FinishLevel { finishStatus = FinishLevel.FinishStatus.Win });
        });
        Assert.Equal(Level.Name, SceneManager.GetActiveScene().name);
        Assert.Null(new PlayerDataManager("SAVE_GAME_SLOT_{0}").GetScene(1, 2, false));
        level.Wait(1f);
        Assert.Equal("intro", SceneManager.GetActiveScene().name);
        var saved = new PlayerDataManager("SAVE_GAME_SLOT_{0}").GetScene(1, 2, false);
        Assert.Equal(SceneResult.Completed, saved.Result);
        Assert.False(Host.FindActive("AdventureButton").transform.Find("LockOverlay").GetComponent<Image>().enabled);
    }

    // The level lost after ModifyFailureScreenOption(Continue): the game-over screen offers replay
    // and continue, not the main menu.
    [Fact]
    public void LosingShowsTheGameOverScreenWithTheOptionsTheScriptSet()
    {
        using var level = new Level(fsm =>
        {
            fsm.AddState("Setup", new ModifyFailureScreenOption { failedOption = LevelObjectivesManager.FailedScreenOptions.Continue })
                .AddTransition("FINISHED", "Fight");
            fsm.AddState("Fight", new WaitForTick { Ticks = 10, eventToTrigger = E("LOST") }).AddTransition("LOST", "Lost");
            fsm.AddState("Lost", new FinishLevel { finishStatus = FinishLevel.FinishStatus.Lose });
        });
        Assert.False(level.Shown("GameOver"));
        level.Wait(0.5f);
        Assert.Equal("Lost", level.State);
        Assert.True(level.Shown("GameOver"));
        Assert.True(level.Shown("ReplayButton"));
        Assert.True(level.Shown("ContinueButton"));
        Assert.False(level.Shown("MainMenuButton"));
        Assert.Equal(Level.Name, SceneManager.GetActiveScene().name);
    }

    // A game event reaching a listening action: the player walks into trigger area 3; TriggerArea
    // sends TriggerAreaEnteredEvent through EventManager and TriggerEventOnTriggerAreaEntered
    // moves the script on. Area 2, walked through first, is not the one it waits for.
    [Fact]
    public void EnteringTheTriggerAreaMovesTheScriptOn()
    {
        GameObject player = null;
        using var level = new Level(fsm =>
        {
            fsm.AddState("Explore", new TriggerEventOnTriggerAreaEntered { triggerNumber = 3, eventToTrigger = E("ARRIVED") })
                .AddTransition("ARRIVED", "Gate");
            fsm.AddState("Gate");
        }, () =>
        {
            player = Player();
            Area(2, new Vector3(0, 0, 5));
            Area(3, new Vector3(0, 0, 10));
        });
        player.transform.position = new Vector3(0, 0, 5);
        level.Wait(0.1f);
        Assert.Equal("Explore", level.State);
        Assert.False(level.Shown("Area2"));
        player.transform.position = new Vector3(0, 0, 10);
        level.Wait(0.1f);
        Assert.Equal("Gate", level.State);
        Assert.False(level.Shown("Area3"));
    }

    static GameObject Player()
    {
        var player = new GameObject("Shuyan") { layer = LayerMask.NameToLayer("Player") };
        player.AddComponent<Rigidbody>().isKinematic = true;
        player.AddComponent<CapsuleCollider>();
        return player;
    }

    static void Area(int number, Vector3 position)
    {
        var area = new GameObject("Area" + number);
        area.transform.position = position;
        area.AddComponent<BoxCollider>().isTrigger = true;
        area.AddComponent<TriggerArea>().TriggerNo = number;
    }

    // SlowDownGame slows time through TimeManager for its duration and then sends its event, on
    // which the script goes on at normal speed; a cutscene state pauses the game
    // (PauseOrResumeGame) and resumes it when left.
    [Fact]
    public void SlowMotionLastsItsDurationAndAPausedCutsceneResumesOnExit()
    {
        using var level = new Level(fsm =>
        {
            fsm.AddState("Slow", new SlowDownGame { timeValue = 0.25f, duration = 1f, eventToTrigger = E("WALK") }).AddTransition("WALK", "Walk");
            fsm.AddState("Walk", new WaitForTick { Ticks = 30, eventToTrigger = E("CUT") }).AddTransition("CUT", "Cutscene");
            fsm.AddState("Cutscene", new PauseOrResumeGame { PauseGame = true, ResumeOnExit = true },
                new WaitForTick { Ticks = 30, eventToTrigger = E("DONE") }).AddTransition("DONE", "Play");
            fsm.AddState("Play");
        });
        level.Wait(0.5f);
        Assert.Equal(("Slow", 0.25f), (level.State, Time.timeScale));
        level.Wait(0.6f);
        Assert.Equal(("Walk", 1f), (level.State, Time.timeScale));
        level.Wait(0.5f);
        Assert.Equal(("Cutscene", 0f, true), (level.State, Time.timeScale, GameManager.IsPaused));
        level.Wait(0.6f);
        Assert.Equal(("Play", 1f, false), (level.State, Time.timeScale, GameManager.IsPaused));
    }

    // A state entered again runs its actions as authored: the pause that stretched the first
    // slow-motion, and the ticks WaitForTick counted, do not carry over to the next visit.
    [Fact]
    public void AStateEnteredAgainWaitsAsAuthored()
    {
        using var level = new Level(fsm =>
        {
            fsm.AddState("Slow", new SlowDownGame { timeValue = 0.5f, duration = 1f }).AddTransition("FINISHED", "Gap");
            fsm.AddState("Gap", new WaitForTick { Ticks = 30, eventToTrigger = E("AGAIN") }).AddTransition("AGAIN", "Slow");
        });
        level.Wait(0.5f);
        InGameUIInterfaceManager.Instance.PauseMenuHandler();
        level.Wait(1f);
        InGameUIInterfaceManager.Instance.ResumeGameHandler();
        var runs = level.Trace(3.5f);
        Assert.Equal(new[] { "Slow", "Gap", "Slow", "Gap" }, runs.GetRange(0, 4).ConvertAll(r => r.state));
        Assert.InRange(runs[2].frames, 58, 62);   // 1 s again, not 2
        Assert.Equal(runs[1].frames, runs[3].frames);
    }
}

