using System;
using System.IO;
using GameStart;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

// The start program's flow: the splash scene built by the same builders leads to the main menu.
public class StartTests : IDisposable
{
    readonly StringWriter output = new StringWriter();
    readonly string saveFolder = Path.Combine(Path.GetTempPath(), "start-tests-" + Guid.NewGuid().ToString("N"));

    public void Dispose()
    {
        if (Directory.Exists(saveFolder)) Directory.Delete(saveFolder, true);
    }

    Host Boot()
    {
        EngineHost.Reset();
        Application.persistentDataPath = saveFolder;
        Application.streamingAssetsPath = Host.FindStreamingAssets();
        var host = new Host(output);
        host.Boot();
        host.Execute("wait 5");
        return host;
    }

    static string TextOn(string name)
    {
        GameObject go = Host.FindActive(name);
        Assert.True(go != null, name + " is not active");
        return go.GetComponentInChildren<Text>().text;
    }

    [Fact]
    public void SplashLeadsToTheMainMenu()
    {
        Boot();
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
        Host host = Boot();
        Assert.Null(Host.FindActive("Options"));
        host.Execute("click OptionsButton");
        Assert.NotNull(Host.FindActive("Options"));
        host.Execute("show");
        Assert.Contains("MusicSlider slider=1", output.ToString());
        Assert.Contains("\"Back\"", output.ToString());
    }
}
