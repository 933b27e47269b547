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
        public static int xp;

        public static void Build()
        {
            new GameObject("GameManager").AddComponent<GameManager>();
            new GameObject("EventSystem").AddComponent<EventSystem>();
            new GameObject("LevelParameters").AddComponent<LevelSpecificParameters>().totalXPForLevel = xp;
            var objectives = new GameObject("Objectives").AddComponent<LevelObjectivesManager>();
            objectives.winObjectives = new[] { Objective(objectives, "Defeat the bandits") };
            objectives.loseObjectives = new[] { Objective(objectives, "Keep Shuyan alive") };
            var fsm = new GameObject("LevelScript").AddComponent<PlayMakerFSM>().Fsm;
            var fight = fsm.AddState("Fight");
            foreach (var (name, action) in new (string, FsmStateAction)[] {
                ("WIN", new FinishLevel { finishStatus = FinishLevel.FinishStatus.Win }),
                ("LEARN", new UnlockMove { moveToUnlock = UpgradeSystem.MovesList.ThunderPalm }),
                ("HOLD", new PauseOrResumeGame { PauseGame = true }),
                ("GO", new PauseOrResumeGame { PauseGame = false }) })
            {
                fight.AddTransition(name, name);
                fsm.AddState(name, action).AddTransition("FINISHED", "Fight");
            }

            var canvas = Node("InGameUI", null);
            canvas.AddComponent<Canvas>();
            var ui = canvas.AddComponent<InGameUIInterfaceManager>();
            var t = canvas.transform;
            ui.movesListScriptableObj = List(typeof(UpgradeSystem.MovesList), 0);
            ui.upgradesListScriptableObj = List(typeof(UpgradeSystem.UpgradesList), 1);
            ui.combatUIGroup = Node("CombatUI", t).AddComponent<CanvasGroup>();
            Button("PauseButton", ui.combatUIGroup.transform, ui.PauseMenuHandler);
            ui.pauseMenuUIScript = PauseMenu(t, ui);
            ui.shuyanUIScript = ShuyanScreen(t);
            ui.popUpUIScript = PopUp(t);
            ui.upgradePopUpUIScript = UpgradePopUp(t);
            var victory = Node("Victory", t);
            victory.AddComponent<CanvasGroup>();
            ui.victoryUIScript = victory.AddComponent<VictoryUI>();
        }

        static ObjectiveBase Objective(Component parent, string name)
        {
            var objective = Node(name, parent.transform).AddComponent<ObjectiveBase>();
            objective.objectiveName = name;
            return objective;
        }

        // One element per enum entry (from skip), named as the entry.
        static MovesUpgradesScriptableObject List(System.Type entries, int skip)
        {
            var list = ScriptableObject.CreateInstance<MovesUpgradesScriptableObject>();
            list.elementsList = System.Enum.GetNames(entries).Skip(skip).TakeWhile(n => n != "COUNT")
                .Select(n => new BaseMoveUpgradeElement { name = n, briefDescription = n + " description" }).ToList();
            return list;
        }

        static PauseMenuUI PauseMenu(Transform parent, InGameUIInterfaceManager ui)
        {
            var go = Node("PauseMenu", parent, false);
            go.AddComponent<AudioSource>();
            var menu = go.AddComponent<PauseMenuUI>();
            var t = go.transform;
            menu.currentLocationText = Label("Location", t);
            menu.objectiveTextLayoutObj = Node("ObjectiveList", t, false);
            menu.objectiveTexts = Enumerable.Range(1, 3).Select(i => Label("Objective" + i, menu.objectiveTextLayoutObj.transform, false)).ToArray();
            Button("ResumeButton", t, menu.ResumeGame);
            Button("RestartButton", t, menu.RestartGame);
            Button("MainMenuButton", t, menu.GoToMainMenu);
            menu.skipButton = Button("SkipButton", t, menu.SkipLevel).gameObject;
            menu.shuyanButton = Button("ShuyanButton", t, ui.ShuyanScreenHandler).gameObject;
            menu.moveUnlockIndicator = Node("NewMoveIndicator", menu.shuyanButton.transform);
            return menu;
        }

        // Shuyan's moves and upgrades: an entry per move (shown once unlocked, with its new-move
        // marker) and per upgrade (with its locked overlay); a click shows the entry's details.
        static ShuyanMovesUpgradesUI ShuyanScreen(Transform parent)
        {
            var go = Node("ShuyanScreen", parent, false);
            var screen = go.AddComponent<ShuyanMovesUpgradesUI>();
            var t = go.transform;
            screen.xpSliderContentObj = Node("XP", t);
            screen.totalXPSlider = screen.xpSliderContentObj.AddComponent<Slider>();
            screen.totalXPAmountText = Label("XPAmount", screen.xpSliderContentObj.transform);
            screen.xpToNextUpgradeText = Label("UpgradeLevel", screen.xpSliderContentObj.transform);
            screen.unlockedAllUpgradesObj = Node("AllUpgradesUnlocked", t, false);
            var moves = Node("Moves", t).AddComponent<ToggleGroup>();
            screen.moveUnlockedIndicatorObjs = new GameObject[(int)UpgradeSystem.MovesList.COUNT];
            for (int i = 0; i < screen.moveUnlockedIndicatorObjs.Length; i++)
            {
                int move = i;
                var toggle = Toggle("Move" + i, moves, on => { if (on) { screen.ShowMoveInfo(move); screen.DisableMoveUnlockIndicator(move); } });
                toggle.gameObject.SetActive(false);
                screen.moveUnlockedIndicatorObjs[i] = Node("New", toggle.transform, false);
            }
            var upgrades = Node("Upgrades", t).AddComponent<ToggleGroup>();
            screen.upgradeDisabledObjs = new GameObject[(int)UpgradeSystem.UpgradesList.COUNT - 1];
            for (int i = 0; i < screen.upgradeDisabledObjs.Length; i++)
            {
                int upgrade = i;
                var toggle = Toggle("Upgrade" + i, upgrades, on => { if (on) screen.ShowUpgradeInfo(upgrade); });
                screen.upgradeDisabledObjs[i] = Node("Locked", toggle.transform);
            }
            screen.movesInfoIconParentObj = Node("MoveInfo", t, false);
            screen.upgradesInfoIconParentObj = Node("UpgradeInfo", t, false);
            screen.nameText = Label("Name", t);
            screen.briefDescriptionText = Label("Description", t);
            Button("CloseButton", t, screen.Hide);
            return screen;
        }

        static PopUpUI PopUp(Transform parent)
        {
            var go = Node("PopUp", parent, false);
            var popUp = go.AddComponent<PopUpUI>();
            popUp.popUpSubHeadingText = Label("Title", go.transform);
            popUp.popUpText = Label("Message", go.transform);
            popUp.popUpIcon = Node("Icon", go.transform).AddComponent<Image>();
            popUp.yesButton = Button("YesButton", go.transform, null);
            popUp.noButton = Button("NoButton", go.transform, null);
            return popUp;
        }

        // Shown and hidden by its Animator (no clips); the list of the upgrades a win unlocked.
        static UpgradePopUpUI UpgradePopUp(Transform parent)
        {
            var go = Node("UpgradePopUp", parent);
            go.AddComponent<Animator>();
            var popUp = go.AddComponent<UpgradePopUpUI>();
            popUp.minimalUpgradeLayoutObj = Node("UnlockedUpgrades", go.transform, false);
            var slots = Enumerable.Range(1, 3).Select(i => Node("Slot" + i, popUp.minimalUpgradeLayoutObj.transform, false)).ToArray();
            popUp.minimalUpgradeIconImages = slots.Select(s => Node("Icon", s.transform).AddComponent<Image>()).ToArray();
            popUp.minimalUpgradeNameTexts = slots.Select(s => Label("UpgradeName", s.transform)).ToArray();
            return popUp;
        }
    }

    static GameObject Node(string name, Transform parent, bool active = true)
    {
        var go = new GameObject(name);
        go.AddComponent<RectTransform>();
        if (parent != null) go.transform.SetParent(parent, false);
        go.SetActive(active);
        return go;
    }

    static Text Label(string name, Transform parent, bool active = true) => Node(name, parent, active).AddComponent<Text>();

    static Button Button(string name, Transform parent, UnityEngine.Events.UnityAction onClick)
    {
        var button = Node(name, parent).AddComponent<Button>();
        if (onClick != null) button.onClick.AddListener(onClick);
        return button;
    }

    static Toggle Toggle(string name, ToggleGroup group, UnityEngine.Events.UnityAction<bool> onChanged)
    {
        var toggle = Node(name, group.transform).AddComponent<Toggle>();
        toggle.group = group;
        toggle.onValueChanged.AddListener(onChanged);
        return toggle;
    }

    // Boots to the main menu and plays the first level; the levels are the last scenes of episode 1.
    static TestGame Play(int xp, params string[] levels)
    {
        var game = new TestGame();
        levels = levels.Length > 0 ? levels : new[] { TestLevel.Name };
        foreach (var level in levels)
        {
            EngineHost.RegisterScene(level, TestLevel.Build);
            ShuyanSceneManager.Instance.episodes[0].scenes.Add(new ShuyanSceneManager.SceneEntry { sceneName = level });
        }
        Load(game, xp, levels[0]);
        return game;
    }

    static void Load(TestGame game, int xp, string level = TestLevel.Name)
    {
        TestLevel.xp = xp;
        ShuyanSceneManager.Instance.LoadCustomScene(level);
        game.Host.Execute("wait 1");
        Assert.Equal(level, SceneManager.GetActiveScene().name);
    }

    static void Send(string levelEvent) => Object.FindObjectOfType<PlayMakerFSM>().SendEvent(levelEvent);

    static GameObject Active(string name) => Host.FindActive(name);
    static string TextOf(string name) => Active(name).GetComponent<Text>().text;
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
        manager.LoadOrCreateSaveGame(manager.currentSaveSlot);
        Assert.Equal(1565, manager.GetTotalXP());
        Assert.Equal(1, manager.upgradeSystem.GetCurrentUpgradeLevel());
        Assert.Equal(1.25f, manager.GetStaminaMultiplier());
        Assert.Equal(0f, manager.GetExtraHealth());
        Assert.False(manager.GetSweepKickEnabled());
    }

    [Fact]
    public void ShuyanScreenShowsTheXPToTheNextUpgradeAndTheNewMove()
    {
        using var game = Play(2000);
        Send("WIN");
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
        Assert.Equal("565/1500", TextOf("XPAmount"));
        Assert.Equal("1", TextOf("UpgradeLevel"));
        Assert.False(Locked(0));
        Assert.True(Locked(1));
        Assert.NotNull(Active("Move3"));
        Assert.Null(Active("Move4"));
        Assert.NotNull(Active("New"));
        game.Host.Execute("click Move3");
        Assert.Equal("ThunderPalm", TextOf("Name"));
        Assert.Null(Active("New"));
        game.Host.Execute("click CloseButton");
        Assert.Null(Active("ShuyanScreen"));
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
        game.Host.Execute("click NoButton");
        Assert.Null(Active("PopUp"));
        Assert.True(first != null && GameManager.IsPaused);
        game.Host.Execute("click RestartButton");
        game.Host.Execute("click YesButton");
        game.Host.Execute("wait 1");
        Assert.Equal(TestLevel.Name, SceneManager.GetActiveScene().name);
        Assert.True(first == null && GameManager.Instance != null);
        Assert.False(GameManager.IsPaused);
        Assert.Equal(1f, Time.timeScale);
        game.Host.Execute("click PauseButton");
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
        Send("HOLD");
        game.Host.Execute("click PauseButton");
        Assert.True(AudioListener.pause);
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
        using var game = Play(1000, TestLevel.Name, "EP01_UPGRADE_TEST_2");
        TestLevel.xp = 300;
        Send("WIN");
        // 565 soft and 217 hard: no upgrade to show, so the next level follows at once.
        game.Host.Execute("wait 0.5");
        Assert.Equal("EP01_UPGRADE_TEST_2", SceneManager.GetActiveScene().name);
        Assert.Equal(1f, ShuyanSceneManager.Instance.GetStaminaMultiplier());
        game.Host.Execute("click PauseButton");
        game.Host.Execute("click ShuyanButton");
        Assert.Equal("782/1000", TextOf("XPAmount"));
        Assert.True(Locked(0));
        game.Host.Execute("click CloseButton");
        game.Host.Execute("click ResumeButton");
        Send("WIN");
        game.Host.Execute("wait 0.5");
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
        Assert.Equal(78261, manager.GetTotalXP());
        Assert.Equal(100f, manager.GetExtraHealth());
        Assert.Equal(1.25f, manager.GetStaminaMultiplier());
        Assert.Equal(0f, manager.GetFrenzyPenaltyMultiplier());
        Assert.Equal(1.15f, manager.GetResourceGainMultiplier());
        Assert.Equal(2f, manager.GetLastComboDamageMultiplier());
        Assert.Equal(2f, manager.GetGreetDamageMultiplier());
        Assert.True(manager.GetSweepKickEnabled() && manager.GetGreetFlurryEnabled());
    }
}
