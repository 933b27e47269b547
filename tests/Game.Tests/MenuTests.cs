using System.IO;
using GameStart;
using HutongGames.PlayMaker;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

// The main menu as a player uses it: a new game, the end of a story scene, the save it leaves and
// what the next run shows; the options; the save slots.
public class MenuTests
{
    // The build lists one story scene (the one the code names); this second one shows the order.
    const string FirstScene = "NAR_EP01_SEQ07c", NextScene = "NAR_EP01_NEXT";

    static string TextOn(string name)
    {
        GameObject go = Host.FindActive(name);
        Assert.True(go != null, name + " is not active");
        return go.GetComponentInChildren<Text>().text;
    }

    static bool Locked(string button)
    {
        return Host.FindActive(button).transform.Find("LockOverlay").GetComponent<Image>().enabled;
    }

    // A new run of the program on the game's save folder, with the statics a new process starts with.
    static Host Boot(TestGame game)
    {
        EngineHost.Reset();
        GameManager.Difficulty = GameManager.GameDifficulty.Easy;
        var host = new Host(game.Output);
        host.Boot();
        // The story scenes alone: the fights before them have their own tests.
        ShuyanSceneManager.Instance.episodes[0].scenes.RemoveRange(0, 2);
        ShuyanSceneManager.Instance.episodes[0].scenes.Add(new ShuyanSceneManager.SceneEntry { sceneName = NextScene });
        host.Execute("wait 5");
        return host;
    }

    // Each story scene is won at once (the second loads empty, having no builder): the level's end
    // is put in as a level has it, its FSM's FinishLevel (Win) through the objectives manager,
    // GameManager and the victory screen.
    static void WinLevel(Host host)
    {
        new GameObject("GameManager").AddComponent<GameManager>().buildConfig = ShuyanSceneManager.Instance.buildConfig;
        new GameObject("LevelObjectives").AddComponent<LevelObjectivesManager>();
        LevelUi.InGame(new GameObject("InGameUI"));
        new GameObject("Level").AddComponent<PlayMakerFSM>().Fsm.AddState("End", new FinishLevel { finishStatus = FinishLevel.FinishStatus.Win });
        host.Execute("wait 2");
    }

    static void NewGame(Host host, string difficulty)
    {
        host.Execute("click Ep1PlayButton");
        host.Execute("click " + difficulty);
        host.Execute("click ContinueButton");
        host.Execute("wait 2");
    }

    [Fact]
    public void StoryProgressIsSavedAndGoesOnInOrderInTheNextRun()
    {
        using var game = new TestGame(boot: false);
        var host = Boot(game);
        NewGame(host, "NormalToggle");
        Assert.Equal(FirstScene, SceneManager.GetActiveScene().name);
        WinLevel(host);
        Assert.Equal(NextScene, SceneManager.GetActiveScene().name);
        Assert.True(File.Exists(Path.Combine(game.SaveFolder, "SAVE_GAME_SLOT_0.xml")));

        host = Boot(game);
        Assert.Equal("Continue", TextOn("Ep1PlayButton"));
        Assert.False(Locked("AdventureButton"));
        Assert.False(Locked("TournamentButton"));
        Assert.Equal(GameManager.GameDifficulty.Normal, GameManager.Difficulty);
        host.Execute("click Ep1PlayButton");
        host.Execute("wait 2");
        Assert.Equal(NextScene, SceneManager.GetActiveScene().name);
        WinLevel(host);
        Assert.Equal("intro", SceneManager.GetActiveScene().name);
        Assert.Equal("Complete", TextOn("Ep1PlayButton"));
    }

    [Fact]
    public void OptionsAreKeptForTheNextRun()
    {
        using var game = new TestGame();
        game.Host.Execute("click OptionsButton");
        game.Host.Execute("drag MusicSlider -60 0");   // from its middle to 20 of its 160 width
        game.Host.Execute("click SubtitlesToggle");
        game.Host.Execute("click CloseButton");

        var host = Boot(game);
        host.Execute("click OptionsButton");
        host.Execute("show");
        Assert.Contains("MusicSlider slider=0.125", game.Output.ToString());
        Assert.Contains("SubtitlesToggle toggle=off", game.Output.ToString());
    }

    [Fact]
    public void ProfileSwitchesAndDeletesSaves()
    {
        using var game = new TestGame(boot: false);
        var host = Boot(game);
        NewGame(host, "EasyToggle");
        WinLevel(host);
        host = Boot(game);
        host.Execute("click ProfileButton");
        Assert.Equal("Episode 1", TextOn("SaveSlot1"));
        Assert.Equal("Empty", TextOn("SaveSlot2"));

        host.Execute("click SaveSlot2");
        host.Execute("click CloseButton");
        Assert.Equal("Tap to play", TextOn("Ep1PlayButton"));
        Assert.True(Locked("AdventureButton"));

        host.Execute("click ProfileButton");
        host.Execute("click SaveSlot1");
        host.Execute("click CloseButton");
        Assert.Equal("Continue", TextOn("Ep1PlayButton"));

        host.Execute("click ProfileButton");
        host.Execute("click DeleteButton");
        host.Execute("click YesButton");
        Assert.Equal("Empty", TextOn("SaveSlot1"));
        host.Execute("click CloseButton");
        Assert.Equal("Tap to play", TextOn("Ep1PlayButton"));
        Assert.True(Locked("AdventureButton"));
    }

    // Faults in the rules these rest on.

    // A save that cannot be read counts as none: the run starts a new game on its slot.
    [Fact]
    public void AnUnreadableSaveStartsANewGame()
    {
        using var game = new TestGame(boot: false);
        Directory.CreateDirectory(game.SaveFolder);
        File.WriteAllText(Path.Combine(game.SaveFolder, "SAVE_GAME_SLOT_0.xml"), "<SaveGame><Episodes>");
        var host = Boot(game);
        Assert.Equal("Tap to play", TextOn("Ep1PlayButton"));
        host.Execute("click ProfileButton");
        Assert.Equal("Empty", TextOn("SaveSlot1"));
        Assert.Null(Host.FindActive("DeleteButton"));
    }

    // The difficulty is kept per slot: a slot with no save must not take the last slot's, or the
    // same choice made on it is never written (SetDifficulty writes only a change).
    [Fact]
    public void EachSlotKeepsTheDifficultyChosenOnIt()
    {
        using var game = new TestGame(boot: false);
        var host = Boot(game);
        NewGame(host, "HardToggle");
        host = Boot(game);
        host.Execute("click ProfileButton");
        host.Execute("click SaveSlot2");
        host.Execute("click CloseButton");
        NewGame(host, "HardToggle");
        Boot(game);
        Assert.Equal(GameManager.GameDifficulty.Hard, GameManager.Difficulty);
    }
}
