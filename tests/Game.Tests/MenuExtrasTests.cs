using System.Collections.Generic;
using GameStart;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

// The rest of the menus as the game joins them: the credits, the menu sounds (AudioManagerUI in the
// intro scene) and the debug scene list the pause shows once debug options are on (P, Z and Y held
// together). Not run: BusyUI shows only while a purchase runs, and the stand-in store is offline,
// so no buy button is enabled; nothing in the game holds InformationUI, BackUI, EpisodesUI,
// SceneSelectUI, PauseMenu or DropDownSceneList, and nothing reads the Escape key.
public class MenuExtrasTests
{
    // The credits wait a second, then drift down at 0.1 of their length a second; Back closes them.
    [Fact]
    public void TheCreditsScrollByThemselvesAfterASecondAndBackClosesThem()
    {
        using var game = new TestGame();
        game.Host.Execute("click CreditsButton");
        var scroll = Host.FindActive("ScrollView").GetComponent<ScrollRect>();
        game.Host.Wait(0.9f);
        Assert.Equal(1f, scroll.verticalNormalizedPosition);
        game.Host.Wait(2.1f);
        Assert.InRange(scroll.verticalNormalizedPosition, 0.79f, 0.81f);
        game.Host.Execute("click CloseButton");
        Assert.Null(Host.FindActive("Credits"));
    }

    // The menu's sound source plays at the effects volume the options set, and the one made by the
    // first visit to the menu is the one still playing after a level, not a second copy.
    [Fact]
    public void MenuSoundsFollowTheEffectsVolumeAndTheirSourceOutlivesALevel()
    {
        using var game = new TestGame();
        var sounds = AudioManagerUI.Instance;
        var source = sounds.GetComponent<AudioSource>();
        game.Host.Execute("click OptionsButton");
        Host.FindActive("SfxSlider").GetComponent<Slider>().value = 0.4f;   // a drag
        Assert.Equal(0.4f, source.volume);
        game.Host.Execute("click CloseButton");

        ShuyanSceneManager.Instance.LoadCustomScene("NAR_EP01_SEQ07c");
        game.Host.Wait(0.1f);
        ShuyanSceneManager.Instance.LoadScene(ShuyanSceneManager.CommonScenes.Intro);
        game.Host.Wait(0.1f);
        Assert.Same(sounds, AudioManagerUI.Instance);
        Assert.Single(Object.FindObjectsOfType<AudioManagerUI>());
        game.Host.Execute("click OptionsButton");
        Assert.Equal(0.4f, source.volume);
    }

    // A pause shows the debug scene list only after P, Z and Y are held together; it lists the
    // story scenes with the current one picked, and loads the one the player picks.
    [Fact]
    public void WithDebugOptionsOnThePauseListsTheScenesAndLoadsThePickedOne()
    {
        using var level = new Level(fsm => fsm.AddState("Play"));
        InGameUIInterfaceManager.Instance.PauseMenuHandler();
        level.Wait(0.1f);
        Assert.False(level.Shown("DebugScenes"));
        InGameUIInterfaceManager.Instance.ResumeGameHandler();

        level.Game.Host.Execute("key P Z Y");
        InGameUIInterfaceManager.Instance.PauseMenuHandler();
        level.Wait(0.1f);
        var scenes = Host.FindActive("SceneDropdown").GetComponent<Dropdown>();
        Assert.Equal(new[] { "0 . ArenaMode_TestScene", "1 . FocusMode_TestScene", "2 . NAR_EP01_SEQ07c" }, scenes.options.ConvertAll(o => o.text));
        Assert.Equal(2, scenes.value);
        level.Game.Host.Execute("click SceneDropdown");
        level.Game.Host.Execute("click Item0");
        Assert.Null(Host.FindActive("Dropdown List"));
        level.Game.Host.Execute("click LoadSceneButton");
        Assert.Equal("ArenaMode_TestScene", SceneManager.GetActiveScene().name);
    }
}
