using System;
using GameStart;
using HutongGames.PlayMaker.Actions;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Trophy = TournamentModeManager.eTrophyColor;

// Tournament mode entered from the main menu once the first story scene is won (through Level),
// in the start's tournament scenes: three opponents (bronze, silver, gold), one a round, fought
// with taps on the focus input.
sealed class Tournament : IDisposable
{
    public readonly Level Level = new Level(fsm => fsm.AddState("Won", new FinishLevel { finishStatus = FinishLevel.FinishStatus.Win }));
    public Host Host => Level.Game.Host;
    public TournamentLadder Ladder;

    public Tournament()
    {
        Level.Wait(1f);   // the story scene won: back at the main menu
        Host.Execute("click TournamentButton");
        Host.Execute("wait 1");
        Ladder = TournamentModeManager.Instance.TournamentMenu.ladder;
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

    // Taps on the focus input until the round's victory window shows (a tenth of the opponent's
    // health each that lands): whether it does.
    public static bool Win(Host host)
    {
        for (int tap = 0; tap < 30 && GameStart.Host.FindActive("TournamentVictoryWindow") == null; tap++)
        {
            host.Execute("press FocusInput");
            host.Execute("release FocusInput");
            host.Execute("wait 1");
        }
        return GameStart.Host.FindActive("TournamentVictoryWindow") != null;
    }

    // No defence: the opponent's blows wear Shuyan down until the game-over screen shows.
    public bool Lose()
    {
        Host.Execute("wait 90");
        return Shown("GameOver");
    }
}

public class TournamentTests
{
    static readonly string[] Opponents = { "Brawler(Clone)", "Duelist(Clone)", "Champion(Clone)" };

    // As a player does it once episode 1's last scene is viewed (marked in the save here): the
    // Tournament button enters the first round, whose ladder menu hands over to the duel; taps on
    // the focus input win it (a tenth of the opponent's health each that lands). Below GreetCounter
    // her focus technique is Arm Twist.
    [Fact]
    public void TheTournamentButtonEntersTheFirstRoundWhichTapsWin()
    {
        using var game = new TestGame();
        var unlock = Host.FindActive("TournamentButton").GetComponent<LockUntil>();
        ShuyanSceneManager.Instance.PlayerData.GetScene(unlock.unlockEpisode, unlock.unlockScene).Result = SceneResult.Completed;
        game.Host.Execute("click TournamentButton");
        game.Host.Execute("wait 8");
        Assert.Equal(GameStart.Tournament.Name, SceneManager.GetActiveScene().name);
        Assert.True(GameManager.Instance.Shuyan.GetComponent<ShuyanFocusController>().ArmTwistEnabled);
        Assert.True(Tournament.Win(game.Host));
    }

    // Rounds in the enemy list's order, each won by Shuyan's blow: the ladder moves up to the next
    // opponent in the next arena, the trophy is saved as the rounds are won; a loss ends the run
    // at the main menu, which shows the trophy.
    [Fact]
    public void RoundsGoUpTheLadderUntilALossAndTheTrophyIsKept()
    {
        using var t = new Tournament();
        Assert.Equal(GameStart.Tournament.Name, SceneManager.GetActiveScene().name);
        for (int round = 1; round <= 2; round++)
        {
            Assert.True(t.ShowsRound(round));
            Assert.Equal(Opponents[round - 1], TournamentModeManager.Instance.GetCurrentEnemy().name);
            Assert.True(Tournament.Win(t.Host));
            t.Host.Execute("click TournamentContinueButton");
            t.Host.Execute("wait 1");
            Assert.Equal(GameStart.Tournament.ArenaName, SceneManager.GetActiveScene().name);
        }
        Assert.Equal(Trophy.SILVER, ShuyanSceneManager.Instance.GetTrophy());

        Assert.True(t.ShowsRound(3));
        Assert.True(t.Lose());
        Assert.False(t.Shown("TournamentVictoryWindow"));
        t.Host.Execute("click MainMenuButton");
        t.Host.Execute("wait 2");
        Assert.Equal("intro", SceneManager.GetActiveScene().name);
        Assert.Equal(TournamentModeManager.GetTrophyColor(Trophy.SILVER), GameStart.Host.FindActive("Trophy").GetComponent<Image>().color);
    }

    // The branches a run takes: a replay after a loss refights the same opponent in the same
    // arena; winning the last round goes back to the menu with that round's trophy; a new run
    // starts again from the first opponent and the ladder's intro.
    [Fact]
    public void AReplayRefightsTheOpponentAndANewRunStartsOver()
    {
        using var t = new Tournament();
        Assert.True(t.ShowsRound(1));
        Assert.True(t.Lose());
        t.Host.Execute("click ReplayButton");
        t.Host.Execute("wait 1");
        Assert.Equal(GameStart.Tournament.Name, SceneManager.GetActiveScene().name);
        Assert.True(t.ShowsRound(1));
        Assert.Equal(Opponents[0], TournamentModeManager.Instance.GetCurrentEnemy().name);

        for (int round = 1; round <= 3; round++)
        {
            if (round > 1) Assert.True(t.ShowsRound(round));
            Assert.True(Tournament.Win(t.Host));
            t.Host.Execute("click TournamentContinueButton");
            t.Host.Execute("wait 2");
        }
        Assert.Equal("intro", SceneManager.GetActiveScene().name);
        Assert.Equal(TournamentModeManager.GetTrophyColor(Trophy.GOLD), GameStart.Host.FindActive("Trophy").GetComponent<Image>().color);

        t.Host.Execute("click TournamentButton");
        t.Host.Execute("wait 1");
        Assert.True(t.ShowsRound(1));
        Assert.Equal(Opponents[0], TournamentModeManager.Instance.GetCurrentEnemy().name);
    }
}
