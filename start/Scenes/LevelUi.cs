// What a fight level's canvases hold, as its scene file would: the combat HUD (health, stamina, the
// focus meter, the feedback texts, the pause button), the focus HUD and interface, and the in-game
// screens InGameUIInterfaceManager is handed (pause, victory, game over, options, Shuyan's moves and
// upgrades, pop-ups, the debug scene list).
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace GameStart
{
    public static class LevelUi
    {
        // The combat HUD under a CanvasGroup the in-game UI fades; returns that group.
        public static CanvasGroup Hud(Transform canvas, InGameUIInterfaceManager ui)
        {
            var group = Ui.Node("CombatUI", canvas).AddComponent<CanvasGroup>();
            var t = group.transform;
            Ui.Button("PauseButton", t, ui.PauseMenuHandler);

            var health = Ui.Node("ShuyanHealthBar", t);
            health.AddComponent<Slider>();
            var bar = health.AddComponent<ShuyanHealthBar>();
            bar.feedbackSlider = Ui.Slider("Trail", health.transform, null, 0f);
            health.AddComponent<Animator>();   // the healing glow
            var shake = health.AddComponent<CameraShake>();
            shake.xCurve = shake.yCurve = new AnimationCurve[0];   // serialized empty

            var stamina = Ui.Node("StaminaBar", t).AddComponent<StaminaBar>();
            stamina.StaminaBarSlider = stamina.gameObject.AddComponent<Slider>();
            stamina.StaminaBarBackground = Ui.Image("Background", stamina.transform);
            stamina.StaminaBarBrokenBGColor = new Color32(255, 0, 0, 255);

            // The combo count and feedback texts (their scale curves serialized empty), the
            // objectives banner and the damage flash.
            var hud = Ui.Node("HUD", t).AddComponent<HUDController>();
            hud.FocusComboHitRef = PopText("ComboHit", hud.transform);
            hud.FocusFeedbackTextRef = PopText("FeedbackText", hud.transform);
            hud.warningFeedbackTextColor = new Color32(255, 0, 0, 255);
            hud.shuyanPowerImage = Ui.Image("ShuyanPower", hud.transform);
            hud.shuyanPowerImage.gameObject.SetActive(false);
            hud.shuyanPowerTimerImage = Ui.Image("ShuyanPowerTimer", hud.shuyanPowerImage.transform);
            var objectives = Ui.Node("Objectives", hud.transform);
            objectives.AddComponent<Animator>();
            hud.objectivesUIScript = objectives.AddComponent<ObjectivesUI>();
            hud.objectivesUIScript.objectiveTextLayoutObj = Ui.Node("ObjectiveList", objectives.transform, false);
            hud.objectivesUIScript.objectiveTexts = Labels("Objective", hud.objectivesUIScript.objectiveTextLayoutObj.transform, 3);
            Ui.Add<ScreenFlash>("ScreenFlash", hud.transform);
            return group;
        }

        static GameObject PopText(string name, Transform parent)
        {
            var go = Ui.Node(name, parent);
            var text = go.AddComponent<FeedbackTextUI>();
            text.canvasGroup = go.AddComponent<CanvasGroup>();
            text.animatedTextObject = Ui.Label("Text", go.transform);
            text.animatedTextObject.gameObject.AddComponent<Outline>();
            text.animateScaleCurve = new AnimationCurve();
            return go;
        }

        static Text[] Labels(string name, Transform parent, int count)
        {
            return Enumerable.Range(1, count).Select(i => { var l = Ui.Label(name + i, parent); l.gameObject.SetActive(false); return l; }).ToArray();
        }

        // The focus meter: its sliders, unlit glows and button; it sits on the HUD in both modes.
        public static FocusModeBar Meter(Transform parent)
        {
            var bar = Ui.Node("FocusModeBar", parent).AddComponent<FocusModeBar>();
            var t = bar.transform;
            bar.FocusSlider = Ui.Slider("FocusSlider", t, null, 0f);
            bar.FrenzySlider = Ui.Slider("FrenzySlider", t, null, 0f);
            bar.FocusSlider.maxValue = bar.FrenzySlider.maxValue = 100;   // the bar maps a meter onto 23..77
            bar.ResourceButton = Ui.Button("FocusMeterUI", t, bar.ResourceButtonClicked);
            bar.FocusMeterGlow = Ui.Node("FocusMeterGlow", t, false);
            bar.FrenzyMeterGlow = Ui.Node("FrenzyMeterGlow", t, false);
            return bar;
        }

        // The focus HUD (the enemy's health bar and power) and the focus interface: its full-screen
        // input, the tap circle and swipe arrow, the meter. Both hidden until focus starts.
        public static (FocusHUDController, FocusInterfaceManager) Focus(Transform canvas, FocusModeBar meter)
        {
            var hud = Ui.Node("FocusHUD", canvas).AddComponent<FocusHUDController>();
            hud.EnemyHealthBarRef = Ui.Node("EnemyHealthBar", hud.transform);
            hud.EnemyHealthBarRef.AddComponent<Slider>();
            hud.EnemyHealthBarRef.AddComponent<EnemyHealthBar>();
            hud.EnemyPowerImage = Ui.Image("EnemyPower", hud.transform);
            hud.EnemyPowerImage.gameObject.SetActive(false);

            var ui = Ui.Node("FocusInterface", canvas).AddComponent<FocusInterfaceManager>();
            var t = ui.transform;
            ui.FocusInput = Ui.Node("FocusInput", t);
            ui.FocusInput.AddComponent<FocusInput>();
            ui.TapCircle = Ui.Node("TapCircle", t, false).AddComponent<FocusTapCircleUIElement>();
            ui.TapCircle.UIRectTransform = (RectTransform)ui.TapCircle.transform;
            ui.TapCircle.gameObject.AddComponent<Button>().onClick.AddListener(ui.TapCircleClicked);
            ui.SwipeArrow = Ui.Node("SwipeArrow", t, false).AddComponent<FocusArrowUIElement>();
            ui.SwipeArrow.HardArrowImage = Ui.Image("HardArrow", ui.SwipeArrow.transform);
            ui.SwipeArrow.SoftArrowImage = Ui.Image("SoftArrow", ui.SwipeArrow.transform);
            ui.FocusBar = meter;
            return (hud, ui);
        }

        // The in-game screens on the level's canvas, wired to the manager's handlers.
        public static InGameUIInterfaceManager InGame(GameObject canvas)
        {
            var ui = canvas.AddComponent<InGameUIInterfaceManager>();
            var t = canvas.transform;
            ui.movesListScriptableObj = List(typeof(UpgradeSystem.MovesList), 0);
            ui.upgradesListScriptableObj = List(typeof(UpgradeSystem.UpgradesList), 1);
            ui.victorySound = new AudioClip { name = "Victory" };
            ui.pauseMenuUIScript = PauseMenu(t, ui);
            ui.shuyanUIScript = ShuyanScreen(t);
            ui.optionsUIScript = Options(t);
            ui.victoryUIScript = Victory(t);
            ui.gameOverUIScript = GameOver(t);
            ui.upgradePopUpUIScript = UpgradePopUp(t);
            ui.popUpUIScript = Intro.PopUp(t);
            ui.debugScenesListUIScript = DebugScenes(t);
            return ui;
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
            var go = Ui.Node("PauseMenu", parent, false);
            go.AddComponent<AudioSource>().clip = new AudioClip { name = "PauseMusic" };
            var menu = go.AddComponent<PauseMenuUI>();
            var t = go.transform;
            menu.currentLocationText = Ui.Label("Location", t);
            menu.objectiveTextLayoutObj = Ui.Node("ObjectiveList", t, false);
            menu.objectiveTexts = Labels("Objective", menu.objectiveTextLayoutObj.transform, 3);
            Ui.Button("ResumeButton", t, menu.ResumeGame, "RESUME");
            Ui.Button("RestartButton", t, menu.RestartGame, "RESTART");
            Ui.Button("MainMenuButton", t, menu.GoToMainMenu, "MAIN_MENU");
            Ui.Button("OptionsButton", t, menu.ShowOptions, "OPTIONS");
            menu.skipButton = Ui.Button("SkipButton", t, menu.SkipLevel, "SKIP").gameObject;
            menu.shuyanButton = Ui.Button("ShuyanButton", t, ui.ShuyanScreenHandler).gameObject;
            menu.moveUnlockIndicator = Ui.Node("NewMoveIndicator", menu.shuyanButton.transform);
            return menu;
        }

        // Shuyan's moves and upgrades: an entry per move (shown once unlocked, with its new-move
        // marker) and per upgrade (with its locked overlay); a click shows the entry's details.
        static ShuyanMovesUpgradesUI ShuyanScreen(Transform parent)
        {
            var go = Ui.Node("ShuyanScreen", parent, false);
            var screen = go.AddComponent<ShuyanMovesUpgradesUI>();
            var t = go.transform;
            screen.xpSliderContentObj = Ui.Node("XP", t);
            screen.totalXPSlider = screen.xpSliderContentObj.AddComponent<Slider>();
            screen.totalXPAmountText = Ui.Label("XPAmount", screen.xpSliderContentObj.transform);
            screen.xpToNextUpgradeText = Ui.Label("UpgradeLevel", screen.xpSliderContentObj.transform);
            screen.unlockedAllUpgradesObj = Ui.Node("AllUpgradesUnlocked", t, false);
            var moves = Ui.Node("Moves", t).AddComponent<ToggleGroup>();
            screen.moveUnlockedIndicatorObjs = new GameObject[(int)UpgradeSystem.MovesList.COUNT];
            for (int i = 0; i < screen.moveUnlockedIndicatorObjs.Length; i++)
            {
                int move = i;
                var toggle = Ui.Toggle("Move" + i, moves.transform, null, on => { if (on) { screen.ShowMoveInfo(move); screen.DisableMoveUnlockIndicator(move); } }, moves);
                toggle.gameObject.SetActive(false);
                screen.moveUnlockedIndicatorObjs[i] = Ui.Node("New", toggle.transform, false);
            }
            var upgrades = Ui.Node("Upgrades", t).AddComponent<ToggleGroup>();
            screen.upgradeDisabledObjs = new GameObject[(int)UpgradeSystem.UpgradesList.COUNT - 1];
            for (int i = 0; i < screen.upgradeDisabledObjs.Length; i++)
            {
                int upgrade = i;
                var toggle = Ui.Toggle("Upgrade" + i, upgrades.transform, null, on => { if (on) screen.ShowUpgradeInfo(upgrade); }, upgrades);
                screen.upgradeDisabledObjs[i] = Ui.Node("Locked", toggle.transform);
            }
            screen.movesInfoIconParentObj = Ui.Node("MoveInfo", t, false);
            screen.upgradesInfoIconParentObj = Ui.Node("UpgradeInfo", t, false);
            screen.nameText = Ui.Label("Name", t);
            screen.briefDescriptionText = Ui.Label("Description", t);
            Ui.Button("CloseButton", t, screen.Hide, "BACK");
            return screen;
        }

        // The menu's options plus the arena's input choice: tap or joystick, the joystick's lock and hiding.
        static OptionsUI Options(Transform parent)
        {
            var ui = Intro.Options(parent);
            var t = ui.transform;
            var input = Ui.Node("InputRow", t).AddComponent<ToggleGroup>();
            ui.tapInputToggle = Ui.Toggle("TapInputToggle", input.transform, "TAP_INPUT", null, input, true);
            ui.joystickInputToggle = Ui.Toggle("JoystickInputToggle", input.transform, "JOYSTICK_INPUT", ui.JoystickInputToggle, input);
            ui.lockJoystickToggle = Ui.Toggle("LockJoystickToggle", t, "LOCK_JOYSTICK", ui.JoystickLockPositionToggle);
            ui.hideJoystickToggle = Ui.Toggle("HideJoystickToggle", t, "HIDE_JOYSTICK", ui.JoystickHideToggle);
            return ui;
        }

        // Active (its coroutines run on it) with its windows hidden; the XP bars the tournament's
        // window fills, and the level's end moves on by itself.
        static VictoryUI Victory(Transform parent)
        {
            var go = Ui.Node("Victory", parent);
            go.AddComponent<CanvasGroup>();
            var ui = go.AddComponent<VictoryUI>();
            var t = go.transform;
            ui.victoryWindow = Ui.Node("VictoryWindow", t, false);
            ui.victoryText = Ui.Label("VictoryText", Ui.Node("Title", ui.victoryWindow.transform).transform, "VICTORY");
            ui.victoryXpLayoutObj = Ui.Node("XPLayout", ui.victoryWindow.transform);
            ui.totalXPSlider = Ui.Slider("TotalXP", ui.victoryXpLayoutObj.transform, null, 0f);
            ui.totalXPAmountText = Ui.Label("TotalXPAmount", ui.victoryXpLayoutObj.transform);
            ui.hardXPAmountText = Ui.Label("HardXPAmount", ui.victoryXpLayoutObj.transform);
            ui.softXPAmountText = Ui.Label("SoftXPAmount", ui.victoryXpLayoutObj.transform);
            ui.unlockedAllUpgradesTextObj = Ui.Label("VictoryAllUpgradesUnlocked", ui.victoryWindow.transform).gameObject;
            ui.unlockedAllUpgradesTextObj.SetActive(false);
            ui.victoryContinueButtonObj = Ui.Button("VictoryContinueButton", ui.victoryWindow.transform, ui.NextButtonPressed, "CONTINUE").gameObject;
            ui.failureWindow = Ui.Node("FailureWindow", t, false);
            Ui.Button("FailureContinueButton", ui.failureWindow.transform, ui.NextButtonPressed, "CONTINUE");
            ui.continueWindow = Ui.Node("ContinueWindow", t, false);
            Ui.Button("ContinueButton", ui.continueWindow.transform, ui.NextButtonPressed, "CONTINUE");
            ui.tournamentVictoryWindow = Ui.Node("TournamentVictoryWindow", t, false);
            Ui.Button("TournamentContinueButton", ui.tournamentVictoryWindow.transform, ui.NextButtonPressed, "CONTINUE");
            return ui;
        }

        // Hidden, with its buttons wired to its handlers; it shows those it offers.
        static GameOverUI GameOver(Transform parent)
        {
            var go = Ui.Node("GameOver", parent, false);
            go.AddComponent<CanvasGroup>();
            var over = go.AddComponent<GameOverUI>();
            var t = go.transform;
            over.gameOverText = Ui.Label("GameOverText", t, "GAME_OVER");
            over.replayButton = Ui.Button("ReplayButton", t, over.ReplayGame, "REPLAY");
            over.mainMenuButton = Ui.Button("MainMenuButton", t, over.GoToMainMenu, "MAIN_MENU");
            over.continueButton = Ui.Button("ContinueButton", t, over.ContinueGame, "CONTINUE");
            foreach (var b in new[] { over.replayButton, over.mainMenuButton, over.continueButton }) b.gameObject.SetActive(false);
            return over;
        }

        // Shown and hidden by its Animator (no clips): the list of the upgrades a win unlocked, which
        // a story level's victory shows before the next scene.
        static UpgradePopUpUI UpgradePopUp(Transform parent)
        {
            var go = Ui.Node("UpgradePopUp", parent);
            go.AddComponent<Animator>();
            var popUp = go.AddComponent<UpgradePopUpUI>();
            popUp.minimalUpgradeLayoutObj = Ui.Node("UnlockedUpgrades", go.transform, false);
            var slots = Enumerable.Range(1, 3).Select(i => Ui.Node("Slot" + i, popUp.minimalUpgradeLayoutObj.transform, false)).ToArray();
            popUp.minimalUpgradeIconImages = slots.Select(s => Ui.Image("Icon", s.transform)).ToArray();
            popUp.minimalUpgradeNameTexts = slots.Select(s => Ui.Label("UpgradeName", s.transform)).ToArray();
            return popUp;
        }

        // The pause menu's debug panel (shown once the debug keys are held): the episode's scenes.
        static DebugScenesListUI DebugScenes(Transform parent)
        {
            var go = Ui.Node("DebugScenes", parent, false);
            var ui = go.AddComponent<DebugScenesListUI>();
            ui.dropDown = Ui.Dropdown("SceneDropdown", go.transform, v => { });
            Ui.Button("LoadSceneButton", go.transform, ui.LoadSelectedScene, "LOAD_SCENE");
            return ui;
        }
    }
}
