/*
 * These tests check XP, upgrades and moves, and the in-game pause menu, by loading a level built
 * in code. Play registers the level builder and adds each level to episode 0, then loads the first
 * one. The tests send events to the level's PlayMaker script, click and wait through the test
 * host, and check UI text, the active scene and values reloaded from the save. The static
 * TestLevel.xp is read only when a level is built, so it must be set before that level loads.
 */
using System.Linq;
using GameStart;
using HutongGames.PlayMaker;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

// XP, upgrades and moves (earned by winning a level, shown on Shuyan's screen, saved) and the in-game
// pause menu, in a level scene built as its scene file would hold it.
public class UpgradeTests
{
    // The level: GameManager, its XP and objectives, the level script (a state per event the test
    // sends, back to the fight when done) and the in-game UI under InGameUIInterfaceManager.
    static class TestLevel
    {
        public const string Name = "EP01_UPGRADE_TEST";
        /// <summary>
        /// Build copies this into totalXPForLevel. Changing it affects only the levels loaded
        /// afterwards, not the one already running.
        /// </summary>
        public static int xp;

        /// <summary>
        /// The scene registration runs this whenever the level loads. A restart therefore gets a
        /// new GameManager, which the restart test checks by comparing instances.
        /// </summary>
        public static void Build()
        {
            new GameObject("GameManager").AddComponent<GameManager>();
            new GameObject("EventSystem").AddComponent<EventSystem>();
            new GameObject("LevelParameters").AddComponent<LevelSpecificParameters>().totalXPForLevel = xp;
            var objectives = new GameObject("Objectives").AddComponent<LevelObjectivesManager>();
            // The pause menu lists the win and lose objectives in order, as Objective1 and
            // Objective2, and shows no Objective3.
            objectives.winObjectives = new[] { Objective(objectives, "Defeat the bandits") };
            objectives.loseObjectives = new[] { Objective(objectives, "Keep Shuyan alive") };
            var fsm = new GameObject("LevelScript").AddComponent<PlayMakerFSM>().Fsm;
            var fight = fsm.AddState("Fight");
            // Each event name is also its state's name. Fight moves to that state on the event,
            // runs its one action, and returns to Fight on FINISHED. The return matters because
            // only Fight has these transitions: without it, a second Send such as GO after HOLD
            // would go nowhere.
            foreach (var (name, action) in new (string, FsmStateAction)[] {
                ("WIN", new FinishLevel { finishStatus = FinishLevel.FinishStatus.Win }),
                ("LEARN", new UnlockMove { moveToUnlock = UpgradeSystem.MovesList.ThunderPalm }),
                ("HOLD", new PauseOrResumeGame { PauseGame = true }),
                ("GO", new PauseOrResumeGame { PauseGame = false }) })
            {
                fight.AddTransition(name, name);
                fsm.AddState(name, action).AddTransition("FINISHED", "Fight");
            }

            // The in-game screens of the start's levels, and a HUD of just the pause button.
            var canvas = Node("InGameUI", null);
            canvas.AddComponent<Canvas>();
            var ui = LevelUi.InGame(canvas);
            // The pause test checks that this group's alpha drops to 0 while paused and is back at
            // 1 after resume.
            ui.combatUIGroup = Node("CombatUI", canvas.transform).AddComponent<CanvasGroup>();
            // The tests open the pause menu by clicking this button by name.
            Button("PauseButton", ui.combatUIGroup.transform, ui.PauseMenuHandler);
        }

        static ObjectiveBase Objective(Component parent, string name)
        {
            var objective = Node(name, parent.transform).AddComponent<ObjectiveBase>();
            objective.objectiveName = name;
            return objective;
        }
    }

    /// <summary>
    /// Adding a RectTransform replaces the plain Transform. Passing false to SetParent keeps the
    /// local position rather than the world one.
    /// </summary>
    static GameObject Node(string name, Transform parent, bool active = true)
    {
        var go = new GameObject(name);
        go.AddComponent<RectTransform>();
        if (parent != null) go.transform.SetParent(parent, false);
        go.SetActive(active);
        return go;
    }

    static Button Button(string name, Transform parent, UnityEngine.Events.UnityAction onClick)
    {
        var button = Node(name, parent).AddComponent<Button>();
        // A null handler leaves the button without a listener.
        if (onClick != null) button.onClick.AddListener(onClick);
        return button;
    }

    // Boots to the main menu and plays the first level; the levels are the last scenes of episode 1.
    static TestGame Play(int xp, params string[] levels)
    {
        var game = new TestGame();
        // With no names given, a single level is used, so a win goes straight back to "intro".
        levels = levels.Length > 0 ? levels : new[] { TestLevel.Name };
        foreach (var level in levels)
        {
            EngineHost.RegisterScene(level, TestLevel.Build);
            // Each level is added to the end of episode 0 with the same builder. Winning one level
            // loads the next name in this list.
            ShuyanSceneManager.Instance.episodes[0].scenes.Add(new ShuyanSceneManager.SceneEntry { sceneName = level });
        }
        Load(game, xp, levels[0]);
        return game;
    }

    static void Load(TestGame game, int xp, string level = TestLevel.Name)
    {
        // This is set before loading because Build reads it while the scene is constructed.
        TestLevel.xp = xp;
        ShuyanSceneManager.Instance.LoadCustomScene(level);
        // Waiting 1 s lets the load finish before the assert checks the active scene.
        game.Host.Execute("wait 1");
        Assert.Equal(level, SceneManager.GetActiveScene().name);
    }

    /// <summary>
    /// Build adds one PlayMakerFSM, the LevelScript, and events reach it only while it is in Fight.
    /// </summary>
    static void Send(string levelEvent) => Object.FindObjectOfType<PlayMakerFSM>().SendEvent(levelEvent);

    /// <summary>
    /// A null result means that nothing active has this name. The tests use it to assert that a
    /// screen or marker is hidden.
    /// </summary>
    static GameObject Active(string name) => Host.FindActive(name);
    static string TextOf(string name) => Active(name).GetComponent<Text>().text;
    /// <summary>
    /// An active "Locked" child under UpgradeN means upgrade N is not yet unlocked.
    /// </summary>
    static bool Locked(int upgrade) => Active("Upgrade" + upgrade).transform.Find("Locked").gameObject.activeSelf;

    [Fact]
    public void WinningALevelEarnsXPUnlocksTheUpgradeAndSavesIt()
    {
        using var game = Play(2000);
        Send("WIN");
        game.Host.Execute("wait 0.5");
        // 2000 XP split by the focus to frenzy ratio: 1130 soft and 435 hard, past the first bar.
        Assert.Equal("ENDURANCE", TextOf("UpgradeName"));
        game.Host.Execute("wait 2");
        Assert.Equal("intro", SceneManager.GetActiveScene().name);
        var manager = ShuyanSceneManager.Instance;
        // Reloading the save slot makes the asserts below read stored values rather than what is
        // still in memory.
        manager.LoadOrCreateSaveGame(manager.currentSaveSlot);
        Assert.Equal(1565, manager.GetTotalXP());
        Assert.Equal(1, manager.upgradeSystem.GetCurrentUpgradeLevel());
        // The first upgrade raises stamina to 1.25 and gives no extra health and no sweep kick.
        Assert.Equal(1.25f, manager.GetStaminaMultiplier());
        Assert.Equal(0f, manager.GetExtraHealth());
        Assert.False(manager.GetSweepKickEnabled());
    }

    [Fact]
    public void ShuyanScreenShowsTheXPToTheNextUpgradeAndTheNewMove()
    {
        using var game = Play(2000);
        Send("WIN");
        // Three seconds lets the victory screen run through to "intro" before the level is
        // replayed.
        game.Host.Execute("wait 3");
        Load(game, 2000);   // a replay: no XP again
        game.Host.Execute("click PauseButton");
        Assert.Null(Active("NewMoveIndicator"));
        game.Host.Execute("click ResumeButton");
        // Mid-level the script teaches Thunder Palm, the move after Block: the next pause marks it.
        Send("LEARN");
        game.Host.Execute("click PauseButton");
        Assert.NotNull(Active("NewMoveIndicator"));
        game.Host.Execute("click ShuyanButton");
        // The 1565 earned minus the first bar of 1000 leaves 565, set against the next bar of
        // 1500.
        Assert.Equal("565/1500", TextOf("XPAmount"));
        Assert.Equal("1", TextOf("UpgradeLevel"));
        // Upgrade 0 is unlocked and upgrade 1 is still locked.
        Assert.False(Locked(0));
        Assert.True(Locked(1));
        Assert.NotNull(Active("Move3"));
        Assert.Null(Active("Move4"));
        Assert.NotNull(Active("New"));
        // Opening the new move shows its name and clears its "New" marker.
        game.Host.Execute("click Move3");
        Assert.Equal("ThunderPalm", TextOf("Name"));
        Assert.Null(Active("New"));
        game.Host.Execute("click CloseButton");
        Assert.Null(Active("ShuyanScreen"));
        // Closing Shuyan's screen also removes the pause menu's new-move indicator.
        Assert.Null(Active("NewMoveIndicator"));
    }

    [Fact]
    public void PauseStopsTimeListsTheObjectivesAndResumes()
    {
        using var game = Play(0);
        var hud = Object.FindObjectOfType<InGameUIInterfaceManager>().combatUIGroup;
        game.Host.Execute("click PauseButton");
        Assert.True(GameManager.IsPaused);
        Assert.Equal(0f, Time.timeScale);
        Assert.Equal(0f, hud.alpha);
        Assert.Equal("Defeat the bandits", TextOf("Objective1"));
        Assert.Equal("Keep Shuyan alive", TextOf("Objective2"));
        Assert.Null(Active("Objective3"));
        // With the time scale at 0, a 1 s wait leaves Time.time unchanged.
        float time = Time.time;
        game.Host.Execute("wait 1");
        Assert.Equal(time, Time.time);
        game.Host.Execute("click ResumeButton");
        Assert.False(GameManager.IsPaused);
        Assert.Equal(1f, Time.timeScale);
        Assert.Equal(1f, hud.alpha);
        Assert.Null(Active("PauseMenu"));
    }

    [Fact]
    public void PauseMenuRestartsOrLeavesForTheMenuOnceConfirmed()
    {
        using var game = Play(0);
        var first = GameManager.Instance;
        game.Host.Execute("click PauseButton");
        game.Host.Execute("click RestartButton");
        Assert.Equal("Replay this level?\nYour progress in this level will be lost.", TextOf("Message"));
        // Answering No only closes the popup. The game stays paused on the same level.
        game.Host.Execute("click NoButton");
        Assert.Null(Active("PopUp"));
        Assert.True(first != null && GameManager.IsPaused);
        game.Host.Execute("click RestartButton");
        game.Host.Execute("click YesButton");
        game.Host.Execute("wait 1");
        Assert.Equal(TestLevel.Name, SceneManager.GetActiveScene().name);
        // Unity's == reports a destroyed object as null, so this shows the old GameManager was
        // destroyed and a new one was built.
        Assert.True(first == null && GameManager.Instance != null);
        Assert.False(GameManager.IsPaused);
        Assert.Equal(1f, Time.timeScale);
        game.Host.Execute("click PauseButton");
        // Leaving for the main menu asks a confirmation of its own, with different text from the
        // restart.
        game.Host.Execute("click MainMenuButton");
        Assert.Equal("Return to the main menu?\nYour progress in this level will be lost.", TextOf("Message"));
        game.Host.Execute("click YesButton");
        game.Host.Execute("wait 1");
        Assert.Equal("intro", SceneManager.GetActiveScene().name);
        Assert.False(GameManager.IsPaused);
        Assert.Equal(1f, Time.timeScale);
    }

    // The pause menu is the UI's pause: it mutes the game (its own music and the UI sounds ignore
    // that) and a resume keeps a pause the level script holds.
    [Fact]
    public void PauseMenuMutesTheGameAndKeepsTheLevelScriptsPause()
    {
        using var game = Play(0);
        // The script pauses first, so the pause menu opens on a pause it did not start.
        Send("HOLD");
        game.Host.Execute("click PauseButton");
        Assert.True(AudioListener.pause);
        // Resume unmutes the audio, but the script's pause still holds time at 0 until GO releases
        // it.
        game.Host.Execute("click ResumeButton");
        Assert.False(AudioListener.pause);
        Assert.True(GameManager.IsPaused);
        Assert.Equal(0f, Time.timeScale);
        Send("GO");
        Assert.Equal(1f, Time.timeScale);
    }

    [Fact]
    public void XPShortOfTheBarUnlocksNothingAndCountsTowardTheNextLevels()
    {
        // The first level gives 1000 XP. The second level's XP is set after this load, before the
        // win loads it.
        using var game = Play(1000, TestLevel.Name, "EP01_UPGRADE_TEST_2");
        // The win loads the second level, whose Build reads 300.
        TestLevel.xp = 300;
        Send("WIN");
        // 565 soft and 217 hard: no upgrade to show, so the next level follows at once.
        game.Host.Execute("wait 0.5");
        // With no upgrade to show, the next level is already active after 0.5 s.
        Assert.Equal("EP01_UPGRADE_TEST_2", SceneManager.GetActiveScene().name);
        Assert.Equal(1f, ShuyanSceneManager.Instance.GetStaminaMultiplier());
        game.Host.Execute("click PauseButton");
        game.Host.Execute("click ShuyanButton");
        // 565 soft plus 217 hard makes 782, short of the first bar of 1000.
        Assert.Equal("782/1000", TextOf("XPAmount"));
        Assert.True(Locked(0));
        game.Host.Execute("click CloseButton");
        game.Host.Execute("click ResumeButton");
        Send("WIN");
        game.Host.Execute("wait 0.5");
        // 782 plus 235 is 1017, which passes the bar of 1000.
        Assert.Equal("ENDURANCE", TextOf("UpgradeName"));   // 782 + 235
    }

    [Fact]
    public void AfterTheLastUpgradeEveryEffectHoldsAndNoMoreXPCounts()
    {
        using var game = Play(100000, TestLevel.Name, "EP01_UPGRADE_TEST_2");
        Send("WIN");
        game.Host.Execute("wait 3");
        game.Host.Execute("click PauseButton");
        game.Host.Execute("click ShuyanButton");
        // With every upgrade unlocked, the screen shows a finished marker instead of the XP
        // counter, and the last upgrade, 9, is unlocked.
        Assert.NotNull(Active("AllUpgradesUnlocked"));
        Assert.Null(Active("XP"));
        Assert.False(Locked(9));
        game.Host.Execute("click CloseButton");
        game.Host.Execute("click ResumeButton");
        Send("WIN");
        game.Host.Execute("wait 3");
        // Back at the menu, loaded from the save: the XP of the first level only, every effect as
        // Shuyan and the combat code read them.
        var manager = ShuyanSceneManager.Instance;
        Assert.Equal("intro", SceneManager.GetActiveScene().name);
        // The second level's 100000 adds nothing once all upgrades are unlocked.
        Assert.Equal(78261, manager.GetTotalXP());
        Assert.Equal(100f, manager.GetExtraHealth());
        Assert.Equal(1.25f, manager.GetStaminaMultiplier());
        // At full upgrades the frenzy penalty drops to 0, and the remaining effects reach their
        // top values.
        Assert.Equal(0f, manager.GetFrenzyPenaltyMultiplier());
        Assert.Equal(1.15f, manager.GetResourceGainMultiplier());
        Assert.Equal(2f, manager.GetLastComboDamageMultiplier());
        Assert.Equal(2f, manager.GetGreetDamageMultiplier());
        Assert.True(manager.GetSweepKickEnabled() && manager.GetGreetFlurryEnabled());
    }
}
