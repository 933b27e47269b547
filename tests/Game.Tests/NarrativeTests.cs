using System.IO;
using GameStart;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

// The narrative scenes of the start (Narrative.Build), entered from the menu and played with taps:
// Panel1 -> Panel2 -> Decider -> Consequence0 | Consequence1 -> Loader, with the lines of the
// scene's shipped table.
public class NarrativeTests
{
    // A new game on episode 1 from the menu, on the narrative alone.
    static TestGame Enter()
    {
        var game = new TestGame();
        ShuyanSceneManager.Instance.episodes[0].scenes.RemoveRange(0, 2);   // the story scene alone, without the fights
        game.Host.Execute("click Ep1PlayButton");
        game.Host.Execute("click ContinueButton");
        game.Host.Execute("wait 1.5");
        Assert.Equal(Narrative.Episode1, SceneManager.GetActiveScene().name);
        return game;
    }

    static CutsceneDecider Decider => Object.FindObjectOfType<CutsceneDecider>();

    static string Box => Host.FindActive("NarrativeText").GetComponent<Text>().text;

    // The choice saved in episode 1 (under the scene's name).
    static string Decision => ShuyanSceneManager.Instance.PlayerData.GetDecision(Narrative.Episode1, 1);

    // Next through Panel1 and Panel2 to the decision, whose buttons then show.
    static void ToDecision(TestGame game)
    {
        game.Host.Execute("click NextButton");
        game.Host.Execute("click NextButton");
        game.Host.Execute("wait 0.5");
    }

    // The story scene played to its end saves it with the choice and its XP, and back at the menu
    // the modes it unlocks are open: Adventure plays its own narrative.
    [Fact]
    public void ANewGamePlaysTheNarrativeBackToTheMenuWhereAdventureOpens()
    {
        using var game = Enter();
        Assert.Equal("", Box);   // the opening is art only
        game.Host.Execute("click NextButton");
        Assert.Equal("Placeholder line of episode 1, sequence 7c.", Box);
        game.Host.Execute("click NextButton");
        game.Host.Execute("wait 0.5");
        Assert.Equal("Placeholder question: which way?", Box);
        Assert.Equal("Right", Host.FindActive("Choice1").GetComponentInChildren<Text>().text);
        game.Host.Execute("click Choice1");
        game.Host.Execute("wait 1");
        Assert.Equal("Placeholder: she went right.", Box);
        game.Host.Execute("click NextButton");
        game.Host.Execute("wait 1");
        Assert.Equal("intro", SceneManager.GetActiveScene().name);   // the episode's last scene: the menu
        Assert.Equal("1", Decision);
        Assert.Equal(20, ShuyanSceneManager.Instance.GetTotalXP());
        Assert.False(Host.FindActive("AdventureButton").GetComponent<LockUntil>().IsLocked());
        Assert.False(Host.FindActive("TournamentButton").GetComponent<LockUntil>().IsLocked());

        game.Host.Execute("click AdventureButton");
        game.Host.Execute("wait 1.5");
        Assert.Equal(Narrative.Adventure, SceneManager.GetActiveScene().name);
        ToDecision(game);
        Assert.Equal("Placeholder question: which path?", Box);
    }

    // Left alone, a decision takes its default when it times out; a default that is no choice saves
    // nothing and follows the first branch.
    [Theory]
    [InlineData(1, "1", "Placeholder: she went right.")]
    [InlineData(2, null, "Placeholder: she went left.")]
    [InlineData(-1, null, "Placeholder: she went left.")]
    public void AnUnansweredDecisionTakesItsDefault(int choiceDefault, string saved, string line)
    {
        using var game = Enter();
        Decider.choiceDefault = choiceDefault;
        Decider.timeOut = 1;
        ToDecision(game);
        game.Host.Execute("wait 1.5");
        Assert.Equal(line, Box);
        Assert.Equal(saved, Decision);
    }

    // DebugManager's D key (the splash's) writes the panels' lines and the decision's labels to a
    // table in the streaming assets' export folder.
    [Fact]
    public void TheDebugKeyDExportsTheScenesLinesAndChoices()
    {
        using var game = Enter();
        string path = Path.Combine(Application.streamingAssetsPath, "Localization", "export", Narrative.Episode1 + ".txt");
        File.Delete(path);
        game.Host.Execute("key D");
        Assert.Equal(new[] { "Panel2:=Placeholder line of episode 1, sequence 7c.", "Decider-0:=Left", "Decider-1:=Right",
            "Consequence0:=Placeholder: she went left.", "Consequence1:=Placeholder: she went right." }, File.ReadAllLines(path));
    }

    [Fact]
    public void NextDoesNotSkipADecision()
    {
        using var game = Enter();
        ToDecision(game);
        game.Host.Execute("click NextButton");
        game.Host.Execute("wait 1");
        Assert.Equal("Placeholder question: which way?", Box);
        game.Host.Execute("click Choice0");
        game.Host.Execute("wait 1");
        Assert.Equal("0", Decision);
    }

    // A panel with no line empties the box (Panel2 leads back to the opening here); a consequence
    // with none leaves the question up.
    [Fact]
    public void PanelsWithoutALine()
    {
        using var game = Enter();
        var opening = Object.FindObjectOfType<CutsceneViewer>().entryPoint;
        var panel2 = opening.next[0];
        panel2.next = new[] { opening };
        game.Host.Execute("click NextButton");
        game.Host.Execute("click NextButton");
        Assert.Equal("", Box);
        panel2.next = new CutscenePanel[] { Decider };
        Decider.next[1].line = "";
        ToDecision(game);
        game.Host.Execute("click Choice1");
        game.Host.Execute("wait 1");
        Assert.Equal("Placeholder question: which way?", Box);
    }
}
