/*
 * Checks the start flow on a booted TestGame: the splash has given way to the "intro" scene with
 * the main menu's buttons labelled, and the Options button opens a panel whose listing shows the
 * music slider and a Back label.
 */
using GameStart;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

// The start program's flow: the splash scene built by the same builders leads to the main menu.
public class StartTests
{
    /// <summary>
    /// Searches the named object and its children for the label, and fails with the object's name
    /// when it is inactive rather than with a null reference.
    /// </summary>
    static string TextOn(string name)
    {
        GameObject go = Host.FindActive(name);
        Assert.True(go != null, name + " is not active");
        return go.GetComponentInChildren<Text>().text;
    }

    [Fact]
    public void SplashLeadsToTheMainMenu()
    {
        using var game = new TestGame();
        Assert.Equal("intro", SceneManager.GetActiveScene().name);
        Assert.Null(Host.FindActive("Splash"));
        Assert.Equal("Profile", TextOn("ProfileButton"));
        Assert.Equal("Options", TextOn("OptionsButton"));
        Assert.Equal("Credits", TextOn("CreditsButton"));
        Assert.Equal("Quit", TextOn("QuitButton"));
        Assert.Equal("Adventure", TextOn("AdventureButton"));
        Assert.Equal("Tournament", TextOn("TournamentButton"));
        Assert.Equal("Tap to play", TextOn("Ep1PlayButton"));
    }

    [Fact]
    public void ClickOnOptionsOpensTheOptions()
    {
        using var game = new TestGame();
        Assert.Null(Host.FindActive("Options"));
        game.Host.Execute("click OptionsButton");
        Assert.NotNull(Host.FindActive("Options"));
        // Writes the active interface into game.Output, which the next checks search as text.
        game.Host.Execute("show");
        Assert.Contains("MusicSlider slider=1", game.Output.ToString());
        Assert.Contains("\"Back\"", game.Output.ToString());
    }
}
