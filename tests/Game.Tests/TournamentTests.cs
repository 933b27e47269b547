using System;
using GameStart;
using HutongGames.PlayMaker.Actions;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Trophy = TournamentModeManager.eTrophyColor;

// Tournament mode entered from the main menu once the first story scene is won (through Level),
// in the start's tournament scenes: three opponents (bronze, silver, gold), one a round.
// With no Animator controller here, a test plays the state behaviours and clip events the engine
// would call from that data at the point it names.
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

    // A tap on the focus input; when it starts an attack (the Animator takes the trigger), the
    // attack state's ShuyanFocusBehaviour and the clip's hit event: a fatal blow.
    public bool Strike()
    {
        var shuyan = GameObject.Find("Shuyan");
        shuyan.GetComponent<Animator>().SetFloat("AllowAttack", 1);   // the focus idle clip's curve
        Host.Execute("press FocusInput");
        Host.Execute("release FocusInput");
        if (!shuyan.GetComponent<Animator>().GetBool("FocusAttack")) return false;
        var move = ScriptableObject.CreateInstance<FocusAttackMove>();
        move.Damage = 1000;
        move.FinisherType = FocusAttackMove.FinisherTypes.Regular;
        shuyan.GetComponent<ShuyanFocusController>().FocusAttackStarted(move);
        shuyan.GetComponent<ShuyanFocusController>().FocusAttackHit();
        Host.Execute("wait 1");
        return true;
    }

    // The opponent's attack state (its EnemyFocusBehaviour) and the clip's hit event: a fatal blow.
    public void Struck()
    {
        var enemy = TournamentModeManager.Instance.GetCurrentEnemy().GetComponent<EnemyFocusController>();
        var move = ScriptableObject.CreateInstance<FocusAttackMove>();
        move.Damage = 1000;
        enemy.FocusAttackStarted(move);
        enemy.FocusAttackHit();
        Host.Execute("wait 1");
    }
}

public class TournamentTests
{
    static readonly string[] Opponents = { "Brawler(Clone)", "Duelist(Clone)", "Champion(Clone)" };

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
            Assert.True(t.Strike());
            Assert.True(t.Shown("TournamentVictoryWindow"));
            t.Host.Execute("click TournamentContinueButton");
            t.Host.Execute("wait 1");
            Assert.Equal(GameStart.Tournament.ArenaName, SceneManager.GetActiveScene().name);
        }
        Assert.Equal(Trophy.SILVER, ShuyanSceneManager.Instance.GetTrophy());

        Assert.True(t.ShowsRound(3));
        t.Struck();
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
        t.Struck();
        t.Host.Execute("click ReplayButton");
        t.Host.Execute("wait 1");
        Assert.Equal(GameStart.Tournament.Name, SceneManager.GetActiveScene().name);
        Assert.True(t.ShowsRound(1));
        Assert.Equal(Opponents[0], TournamentModeManager.Instance.GetCurrentEnemy().name);

        for (int round = 1; round <= 3; round++)
        {
            if (round > 1) Assert.True(t.ShowsRound(round));
            Assert.True(t.Strike());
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
