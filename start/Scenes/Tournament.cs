// Scenes "COM_TournamentIntro" (the main menu's Tournament button) and "COM_TournamentArena" (the
// arena of the later rounds): focus duels, one opponent a round. Each arena's GameManager opens in
// focus with tournament set, so TournamentModeManager shows its ladder menu and spawns the round's
// opponent into the kill objective; the level script gives Shuyan control once the menu is done
// (MenuComplete), wins on the objective and loses on her death. The intro scene also holds the
// TournamentModeManager with its enemy list and ladder menu, which lives on through the rounds.
using System.Collections.Generic;
using HutongGames.PlayMaker;
using HutongGames.PlayMaker.Actions;
using UnityEngine;
using UnityEngine.UI;
using Trophy = TournamentModeManager.eTrophyColor;

namespace GameStart
{
    public static class Tournament
    {
        public const string Name = "COM_TournamentIntro", Arena = "COM_TournamentArena";

        public static void Register()
        {
            EngineHost.RegisterScene(Name, Build);
            EngineHost.RegisterScene(Arena, BuildArena);
        }

        public static void Build()
        {
            BuildArena();
            BuildManager();
        }

        public static void BuildArena()
        {
            var game = LevelParts.Managers(Scenes.buildConfig);
            game.GameMode = GameManager.GameModes.Focus;
            game.tournament = true;
            new GameObject("FocusModeManager").AddComponent<FocusModeManager>();
            // The package prefab every tournament arena holds: the manager places its camera root on Shuyan.
            Ui.Node("TournamentCamRoot", new GameObject("TournamentPackage").transform);

            // The win objective whose enemy slot TournamentModeManager fills each round.
            var objectives = new GameObject("LevelObjectivesManager").AddComponent<LevelObjectivesManager>();
            var objective = new GameObject("Opponent").AddComponent<ObjectiveKillEnemiesAndDestroyObjects>();
            objective.transform.SetParent(objectives.transform, false);
            objective.enemiesToKill = new EnemyBase[1];
            objectives.winObjectives = new ObjectiveBase[] { objective };

            var shuyan = LevelParts.Fighter(new GameObject("Shuyan"), "Player", Vector3.zero, 0);
            LevelParts.ShuyanParts(shuyan);
            // The focus camera's place: behind her right shoulder.
            var cameraPos = shuyan.GetComponent<Shuyan>().FocusModeCameraPos = new GameObject("FocusModeCameraPos").transform;
            cameraPos.SetParent(shuyan.transform, false);
            cameraPos.localPosition = new Vector3(1.35f, 1.6f, -1f);
            Camera(new Vector3(0, 10, 10));
            Hud();
            InGameUi();

            var script = new GameObject("LevelScript").AddComponent<PlayMakerFSM>().Fsm;
            script.AddState("Menu", new WaitForEvent { eventToListen = "MenuComplete", eventToTrigger = new FsmEvent("GO") })
                .AddTransition("GO", "Controls");
            script.AddState("Controls", new EnablePlayerInput { enable = true }).AddTransition("FINISHED", "Fight");
            script.AddState("Fight",
                new TriggerEventOnObjectiveWon { EventToTrigger = new FsmEvent("WON") },
                new TriggerEventBasedWhenHealthAt { TargetEntity = shuyan, HealthPercentage = 0, EventToTrigger = new FsmEvent("DEAD") })
                .AddTransition("WON", "Won").AddTransition("DEAD", "Lost");
            script.AddState("Won", new FinishLevel { finishStatus = FinishLevel.FinishStatus.Win });
            script.AddState("Lost", new FinishLevel { finishStatus = FinishLevel.FinishStatus.Lose });
        }

        // The following camera looking at the opponent's spot (10 m ahead of Shuyan), with its shake.
        static void Camera(Vector3 target)
        {
            var cam = new GameObject("Main Camera") { tag = "MainCamera" };
            cam.AddComponent<Camera>();
            var follow = cam.AddComponent<FollowCamera>();
            var shake = follow.CameraShake = cam.AddComponent<CameraShake>();
            shake.xCurve = shake.yCurve = new AnimationCurve[0];
            follow.ArenaTargetOffset = target;
        }

        // Shuyan's health, the focus HUD with the opponent's health, the focus inputs and interface:
        // the full-screen input, the tap circle and swipe arrow of the opponent's blows, the meter.
        static void Hud()
        {
            var canvas = Ui.Node("HUD", null);
            canvas.AddComponent<Canvas>();
            var health = Ui.Slider("ShuyanHealthBar", canvas.transform, null, 1f).gameObject;
            health.AddComponent<ShuyanHealthBar>();
            health.AddComponent<Animator>();   // the healing glow

            var hud = Ui.Add<FocusHUDController>("FocusHUD", canvas.transform);
            hud.EnemyHealthBarRef = Ui.Slider("EnemyHealthBar", hud.transform, null, 1f).gameObject;
            hud.EnemyHealthBarRef.AddComponent<EnemyHealthBar>();
            hud.EnemyPowerImage = Ui.Image("EnemyPower", hud.transform);
            hud.EnemyPowerImage.gameObject.SetActive(false);

            new GameObject("ArenaInputManager").AddComponent<ArenaInputManager>();
            new GameObject("FocusInputManager").AddComponent<FocusInputManager>();
            var ui = Ui.Add<FocusInterfaceManager>("FocusInterface", canvas.transform);
            ui.FocusInput = Ui.Node("FocusInput", ui.transform);
            ui.FocusInput.AddComponent<FocusInput>();
            ui.TapCircle = Ui.Add<FocusTapCircleUIElement>("TapCircle", ui.transform);
            ui.TapCircle.UIRectTransform = ui.TapCircle.GetComponent<RectTransform>();
            ui.TapCircle.gameObject.AddComponent<Button>().onClick.AddListener(ui.TapCircleClicked);
            ui.TapCircle.gameObject.SetActive(false);
            ui.SwipeArrow = Ui.Add<FocusArrowUIElement>("SwipeArrow", ui.transform);
            ui.SwipeArrow.HardArrowImage = Ui.Image("HardArrow", ui.SwipeArrow.transform);
            ui.SwipeArrow.SoftArrowImage = Ui.Image("SoftArrow", ui.SwipeArrow.transform);
            ui.SwipeArrow.gameObject.SetActive(false);
            var bar = ui.FocusBar = Ui.Add<FocusModeBar>("FocusModeBar", canvas.transform);
            bar.FocusSlider = Ui.Slider("FocusSlider", bar.transform, null, 0f);
            bar.FrenzySlider = Ui.Slider("FrenzySlider", bar.transform, null, 0f);
            bar.ResourceButton = Ui.Button("FocusMeterUI", bar.transform, bar.ResourceButtonClicked);
            bar.FocusMeterGlow = Ui.Node("FocusMeterGlow", bar.transform, false);
            bar.FrenzyMeterGlow = Ui.Node("FrenzyMeterGlow", bar.transform, false);
        }

        // The in-game UI as the tournament uses it: the round's victory window (Next goes on to the
        // next round) and the game-over screen (replay the round, or the main menu).
        static void InGameUi()
        {
            var root = Ui.Node("InGameUI", null);
            root.AddComponent<Canvas>();
            var ui = root.AddComponent<InGameUIInterfaceManager>();
            var victory = ui.victoryUIScript = Ui.Add<VictoryUI>("Victory", root.transform);
            victory.tournamentVictoryWindow = Ui.Node("TournamentVictory", victory.transform, false);
            Ui.Button("NextButton", victory.tournamentVictoryWindow.transform, victory.NextButtonPressed);
            var over = ui.gameOverUIScript = Ui.Add<GameOverUI>("GameOver", root.transform);
            over.gameObject.SetActive(false);
            over.replayButton = Ui.Button("ReplayButton", over.transform, over.ReplayGame);
            over.mainMenuButton = Ui.Button("MainMenuButton", over.transform, over.GoToMainMenu);
            over.continueButton = Ui.Button("ContinueButton", over.transform, over.ContinueGame);
            foreach (var b in new[] { over.replayButton, over.mainMenuButton, over.continueButton }) b.gameObject.SetActive(false);
        }

        // The manager with its opponents, one a round, each with the trophy its defeat wins, and the
        // ladder menu that shows them before each round.
        static void BuildManager()
        {
            var manager = new GameObject("TournamentModeManager").AddComponent<TournamentModeManager>();
            manager.enemyList = new List<TournamentModeManager.EnemyInfo>
            {
                Opponent("Brawler", "TOURNAMENT_BRAWLER", Trophy.BRONZE),
                Opponent("Duelist", "TOURNAMENT_DUELIST", Trophy.SILVER),
                Opponent("Champion", "TOURNAMENT_CHAMPION", Trophy.GOLD),
            };
            manager.levels = new List<string> { Arena };
            manager.MenuMusic = new AudioClip { name = "TournamentMenuMusic" };
            manager.Music = new AudioClip { name = "TournamentMusic" };
            manager.Music2 = new AudioClip { name = "TournamentMusic2" };
            manager.Victory = new AudioClip { name = "TournamentVictory" };
            manager.Defeat = new AudioClip { name = "TournamentDefeat" };

            var canvas = Ui.Node("TournamentMenu", manager.transform);
            canvas.AddComponent<Canvas>();
            var menu = canvas.AddComponent<TournamentModeMenu>();
            menu.ladder = Ui.Add<TournamentLadder>("Ladder", menu.transform);
            var profile = EngineHost.CreatePrefab("EnemyProfile");
            profile.AddComponent<RectTransform>();
            profile.AddComponent<Animator>();   // "Open" on the round's opponent
            EngineHost.CreatePrefab("Profile", profile.transform).AddComponent<Image>();
            EngineHost.CreatePrefab("Text", profile.transform).AddComponent<Text>();
            menu.ladder.ProfilePrefab = profile;
        }

        // An opponent's prefab: a fighter of wave 0, the one GameManager's focus start registers.
        static TournamentModeManager.EnemyInfo Opponent(string prefab, string name, Trophy trophy)
        {
            var body = LevelParts.Fighter(EngineHost.CreatePrefab(prefab), "Enemies", Vector3.zero, 180);
            return new TournamentModeManager.EnemyInfo { enemyPrefab = LevelParts.EnemyParts(body, 0), enemyName = name, trophy = trophy };
        }
    }
}
