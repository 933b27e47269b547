using GameStart;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

// Episode 1's fights from the program's start, played with typed commands: the arena against two
// waves, the duel in focus mode, the pause and the game over.
public class ArenaSceneTests
{
    static string Scene => SceneManager.GetActiveScene().name;
    static string TextOf(string name) => Host.FindActive(name).GetComponent<Text>().text;

    // A new game on episode 1 (easy): its first scene is the arena.
    static TestGame NewGame()
    {
        var game = new TestGame();
        game.Host.Execute("click Ep1PlayButton");
        game.Host.Execute("click ContinueButton");
        game.Host.Execute("wait 2");
        Assert.Equal(Arena.Name, Scene);
        return game;
    }

    // Taps at the screen centre (at Shuyan's feet, or on the focus screen when the lit meter's key
    // has taken her into focus) until the victory's pop-up shows.
    static void TapUntilWon(TestGame game, float seconds)
    {
        for (float t = 0; t < seconds && Host.FindActive("UnlockedUpgrades") == null; t += 0.5f)
        {
            if (Host.FindActive("FocusMeterGlow") ?? Host.FindActive("FrenzyMeterGlow")) game.Host.Execute("key Q");
            string input = Host.FindActive("TapInput") ? "TapInput" : "FocusInput";
            game.Host.Execute("press " + input);
            game.Host.Execute("release " + input);
            game.Host.Execute("wait 0.5");
        }
    }

    // Both waves tapped down, the lit meter's key fired: the victory pops up the upgrade the XP
    // bought and moves on to the duel; the save slot is used, its XP on Shuyan's screen, and the
    // menu's Continue comes back to the duel.
    [Fact]
    public void TapsWinTheArenaWhoseXPIsSavedAndContinueLeadsToTheDuel()
    {
        using var game = NewGame();
        TapUntilWon(game, 40);
        Assert.Equal("ENDURANCE", TextOf("UpgradeName"));
        game.Host.Execute("wait 2");
        Assert.Equal(Arena.DuelName, Scene);
        game.Host.Execute("click PauseButton");
        game.Host.Execute("click ShuyanButton");
        Assert.Equal("1", TextOf("UpgradeLevel"));
        game.Host.Execute("click CloseButton");
        game.Host.Execute("click MainMenuButton");
        game.Host.Execute("click YesButton");
        game.Host.Execute("wait 2");
        game.Host.Execute("click ProfileButton");
        Assert.True(Host.FindActive("SaveSlot1").transform.Find("Used").gameObject.activeSelf);
        game.Host.Execute("click CloseButton");
        Assert.Equal("Continue", TextOf("Ep1PlayButtonText"));
        game.Host.Execute("click Ep1PlayButton");
        game.Host.Execute("wait 2");
        Assert.Equal(Arena.DuelName, Scene);
    }

    // The duel (the main menu's LoadSpecificScene 3) opens in focus; the thug's blows are dodged
    // at the tap circle and along the swipe arrow, her taps go low and (dragged up) high round its
    // guard, and once its health bar is empty it collapses: the level is won and the story goes on.
    [Fact]
    public void TheDuelIsFoughtWithTheFocusControlsToTheStory()
    {
        using var game = new TestGame();
        ShuyanSceneManager.Instance.LoadCustomScene(Arena.DuelName);
        game.Host.Execute("wait 2");
        Assert.Equal(GameManager.GameModes.Focus, GameManager.Instance.GameMode);
        var health = Host.FindActive("EnemyHealthBar").GetComponent<Slider>();
        bool high = false;
        for (int i = 0; i < 200 && Scene == Arena.DuelName; i++)
        {
            if (Host.FindActive("TapCircle") != null) game.Host.Execute("click TapCircle");
            else if (Host.FindActive("SwipeArrow") != null) game.Host.Execute("drag SwipeArrow 0 400");
            else if (Host.FindActive("FocusInput") != null && health.value > 0)
            {
                game.Host.Execute("press FocusInput");
                if (high = !high) game.Host.Execute("drag FocusInput 0 20");
                game.Host.Execute("release FocusInput");
            }
            game.Host.Execute("wait 0.5");
        }
        Assert.Equal(Narrative.Episode1, Scene);
    }

    // The pause button stops the fight and Resume goes on; left alone, Shuyan falls to the
    // enemies and the game over's Replay starts the fight anew.
    [Fact]
    public void PauseStopsTheFightAndShuyansDeathIsGameOverWhoseReplayRestartsIt()
    {
        using var game = NewGame();
        game.Host.Execute("click PauseButton");
        Assert.Equal((true, 0f), (GameManager.IsPaused, Time.timeScale));
        var health = Host.FindActive("ShuyanHealthBar").GetComponent<Slider>();
        float before = health.value;
        game.Host.Execute("wait 5");
        Assert.Equal(before, health.value);
        game.Host.Execute("click ResumeButton");
        Assert.Equal((false, 1f), (GameManager.IsPaused, Time.timeScale));

        for (int i = 0; i < 120 && Host.FindActive("GameOver") == null; i++) game.Host.Execute("wait 1");
        Assert.Equal(0f, health.value);
        Assert.NotNull(Host.FindActive("ReplayButton"));
        game.Host.Execute("click ReplayButton");
        game.Host.Execute("wait 0.5");
        Assert.Equal(Arena.Name, Scene);
        Assert.Null(Host.FindActive("GameOver"));
        Assert.Equal(250f, Host.FindActive("ShuyanHealthBar").GetComponent<Slider>().value);
    }
}
