using System.Collections.Generic;
using System.IO;
using GameStart;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using static TestGame;

// A narrative scene built as a scene file holds it (CutsceneViewer, UNarrativeViewer and a panel
// graph), entered from the menu and played with taps: Panel1 -> Panel2 -> Decider -> Consequence0 |
// Consequence1 -> Loader.
public class NarrativeTests
{
    // The first story scene: starting episode 1 from the menu loads it.
    const string SceneName = "NAR_EP01_SEQ07c";

    static T Add<T>(string name, Transform parent) where T : Component
    {
        return Child(name, parent).AddComponent<T>();
    }

    static T Panel<T>(string name, Transform parent, string line, params CutscenePanel[] next) where T : CutscenePanel
    {
        var panel = Add<T>(name, parent);
        panel.line = line;
        panel.next = next;
        panel.voiceClips = new CutscenePanel.VoiceClip[0];
        panel.spriteImages = new SpritePanel[0];
        return panel;
    }

    // The scene; change alters its panels.
    static void Build(System.Action<CutsceneViewer> change)
    {
        new GameObject("GameManager").AddComponent<GameManager>().buildConfig = ShuyanSceneManager.Instance.buildConfig;
        var camera = Add<Camera>("Main Camera", null);
        camera.tag = "MainCamera";

        var canvas = Add<Canvas>("NarrativeCanvas", null);
        var viewer = Add<UNarrativeViewer>("NarrativeViewer", canvas.transform);
        var v = viewer.transform;
        viewer.ParallaxLayers = new[] { new UNarrativeViewer.ParallaxLayer { ParallaxSpriteRenderer = Add<SpriteRenderer>("Layer0", v) } };
        viewer.NextButton = Button("NextButton", v, viewer.NextButtonPressed);
        viewer.NextButton.gameObject.AddComponent<Animator>();
        var box = Add<CanvasGroup>("NarrativeBox", v);
        box.alpha = 0f;
        viewer.NarrativeBox = new UNarrativeViewer.DialogGroup { DialogTextGroup = box, DialogText = Add<Text>("NarrativeText", box.transform) };
        viewer.DialogGroups = new UNarrativeViewer.DialogGroup[0];
        viewer.ThinkGroups = new UNarrativeViewer.DialogGroup[0];
        viewer.DecisionCanvasGroup = Add<CanvasGroup>("Decisions", v);
        viewer.DecisionButtonsGroup = new UNarrativeViewer.DecisionGroup[2];
        for (int i = 0; i < 2; i++)
        {
            int choice = i;
            var button = Button("Choice" + i, viewer.DecisionCanvasGroup.transform, () => viewer.DecisionButtonPressed(choice));
            viewer.DecisionButtonsGroup[i] = new UNarrativeViewer.DecisionGroup
            {
                DecisionButton = button,
                DecisionButtonLabel = Add<Text>("Label", button.transform),
                DecisionButtonCanvasGroup = button.gameObject.AddComponent<CanvasGroup>(),
            };
        }

        var cutscene = Add<CutsceneViewer>("CutsceneViewer", null);
        var c = cutscene.transform;
        cutscene.voiceOverAudioSource = cutscene.gameObject.AddComponent<AudioSource>();
        cutscene.soundFxAudioSource = cutscene.gameObject.AddComponent<AudioSource>();
        var loader = Panel<CutsceneLoader>("Loader", c, "");
        var d = Panel<CutsceneDecider>("Decider", c, "Which way?",
            Panel<CutsceneConsequence>("Consequence0", c, "She went left.", loader),
            Panel<CutsceneConsequence>("Consequence1", c, "She went right.", loader));
        d.CutsceneChoices = new List<CutsceneChoice>
        {
            new CutsceneChoice { ButtonText = "Left", Key = "Way", Value = 0, HardXP = 10 },
            new CutsceneChoice { ButtonText = "Right", Key = "Way", Value = 1, SoftXP = 20 },
        };
        cutscene.entryPoint = Panel<CutscenePanel>("Panel1", c, "The rain had stopped.",
            Panel<CutscenePanel>("Panel2", c, "Panel two as written.", d));
        change?.Invoke(cutscene);
    }

    // Boots to the menu with the scene known and Panel2's line translated, then starts episode 1.
    static TestGame Enter(System.Action<CutsceneViewer> change = null)
    {
        var game = new TestGame();
        EngineHost.RegisterScene(SceneName, () => Build(change));
        string tables = Path.Combine(game.SaveFolder, "StreamingAssets");
        Directory.CreateDirectory(Path.Combine(tables, "Localization", "en"));
        File.WriteAllText(Path.Combine(tables, "Localization", "en", SceneName + ".txt"), "Panel2:=Panel two, translated.\n");
        Application.streamingAssetsPath = tables;
        ShuyanSceneManager.Instance.episodes[0].scenes.RemoveRange(0, 2);   // the story scene alone, without the fights
        game.Host.Execute("click Ep1PlayButton");
        game.Host.Execute("click ContinueButton");
        game.Host.Execute("wait 1.5");
        Assert.Equal(SceneName, SceneManager.GetActiveScene().name);
        return game;
    }

    static CutsceneDecider Decider(CutsceneViewer v) => (CutsceneDecider)v.entryPoint.next[0].next[0];

    static string Box => Host.FindActive("NarrativeText").GetComponent<Text>().text;

    // Next through Panel1 and Panel2 to the decision, whose buttons then show.
    static void ToDecision(TestGame game)
    {
        game.Host.Execute("click NextButton");
        game.Host.Execute("click NextButton");
        game.Host.Execute("wait 0.5");
    }

    [Fact]
    public void PanelsAdvanceWithTheirLineInTheNarrativeBox()
    {
        using var game = Enter();
        Assert.Equal("The rain had stopped.", Box);
        game.Host.Execute("click NextButton");
        Assert.Equal("Panel two, translated.", Box);
        game.Host.Execute("click NextButton");
        Assert.Equal("Which way?", Box);
    }

    [Fact]
    public void TheChoiceTakenIsSavedAndItsBranchFollows()
    {
        using var game = Enter();
        ToDecision(game);
        Assert.Equal("Right", Host.FindActive("Choice1").GetComponentInChildren<Text>().text);
        game.Host.Execute("click Choice1");
        game.Host.Execute("wait 1");
        Assert.Equal("She went right.", Box);
        Assert.Equal("1", ShuyanSceneManager.Instance.PlayerData.GetDecision("Way", 1));
    }

    [Fact]
    public void TheLoaderSavesTheSceneWithItsXpAndLoadsTheNext()
    {
        using var game = Enter();
        ToDecision(game);
        game.Host.Execute("click Choice1");
        game.Host.Execute("wait 1");
        game.Host.Execute("click NextButton");
        game.Host.Execute("wait 1");
        Assert.Equal("intro", SceneManager.GetActiveScene().name);   // the episode's last scene: the menu
        Assert.Equal(20, ShuyanSceneManager.Instance.GetTotalXP());
        Assert.True(ShuyanSceneManager.Instance.IsSceneViewed(1, 0));
    }

    // Left alone, a decision takes its default when it times out; a default that is no choice saves
    // nothing and follows the first branch.
    [Theory]
    [InlineData(1, "1", "She went right.")]
    [InlineData(2, null, "She went left.")]
    [InlineData(-1, null, "She went left.")]
    public void AnUnansweredDecisionTakesItsDefault(int choiceDefault, string saved, string line)
    {
        using var game = Enter(v => { var d = Decider(v); d.choiceDefault = choiceDefault; d.timeOut = 1; });
        ToDecision(game);
        game.Host.Execute("wait 1.5");
        Assert.Equal(line, Box);
        Assert.Equal(saved, ShuyanSceneManager.Instance.PlayerData.GetDecision("Way", 1));
    }

    [Fact]
    public void NextDoesNotSkipADecision()
    {
        using var game = Enter();
        ToDecision(game);
        game.Host.Execute("click NextButton");
        game.Host.Execute("wait 1");
        Assert.Equal("Which way?", Box);
        game.Host.Execute("click Choice0");
        game.Host.Execute("wait 1");
        Assert.Equal("0", ShuyanSceneManager.Instance.PlayerData.GetDecision("Way", 1));
    }

    // A panel with no line empties the box; a consequence with none leaves the question up.
    [Fact]
    public void PanelsWithoutALine()
    {
        using var game = Enter(v => { v.entryPoint.next[0].line = ""; Decider(v).next[1].line = ""; });
        game.Host.Execute("click NextButton");
        Assert.Equal("", Box);
        game.Host.Execute("click NextButton");
        game.Host.Execute("wait 0.5");
        game.Host.Execute("click Choice1");
        game.Host.Execute("wait 1");
        Assert.Equal("Which way?", Box);
    }
}
