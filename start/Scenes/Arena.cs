// Scenes "ArenaMode_TestScene" (the main menu's LoadSpecificScene 2) and "FocusMode_TestScene" (3),
// which stand in for episode 1's fights: an arena fight against two waves, and a duel that opens
// in focus mode. Both are one fight level built of the same parts: the managers, the camera rig,
// Shuyan and the enemies, the level script, the HUD, the input and the in-game screens.
using System.Collections.Generic;
using HutongGames.PlayMaker;
using HutongGames.PlayMaker.Actions;
using NodeCanvas.BehaviourTrees;
using UnityEngine;
using UnityEngine.EventSystems;

namespace GameStart
{
    public sealed class Arena
    {
        public const string Name = "ArenaMode_TestScene", DuelName = "FocusMode_TestScene";

        // The fight last built; the parts a level piece or a test reaches, set while it is built.
        public static Arena Current { get; private set; }

        public GameManager Game;
        public GameObject Shuyan;
        public readonly List<EnemyBase> Enemies = new List<EnemyBase>();
        public ObjectiveKillEnemiesAndDestroyObjects Objective;
        public PlayMakerFSM Level;
        public Transform Scripts;
        public FollowCamera Camera;
        public GameObject Canvas;
        public CanvasGroup Hud;
        public ArenaInterfaceManager ArenaUi;
        public FocusHUDController FocusHud;
        public FocusInterfaceManager FocusUi;
        public InGameUIInterfaceManager InGameUi;

        // The arena: a thug ahead of Shuyan, then two bandits coming in at her sides; the level
        // pieces beside the fight.
        public static void Build()
        {
            var arena = Fight(("Thug", 0, new Vector3(0, 0, 1.1f)), ("Bandit", 1, new Vector3(0.8f, 0, 0.8f)), ("Bandit", 1, new Vector3(-0.8f, 0, 0.8f)));
            LevelPieces.Add(arena);
        }

        // The duel: one thug, the focus opponent the level opens with (GameManager's inspector values).
        public static void BuildDuel()
        {
            var duel = Fight(("Thug", 0, new Vector3(0, 0, 1.1f)));
            duel.Game.GameMode = GameManager.GameModes.Focus;
            duel.Game.StartFocusWithThisEnemy = duel.Enemies[0];
            // The thug fights fifteen volleys in focus before the duel turns back to the arena; each,
            // at every difficulty, a hook dodged at the tap circle, then a kick dodged along the
            // swipe arrow. Between them it guards where her last two blows went, and takes three
            // blows on its guard before it strikes back.
            duel.Enemies[0].GetComponent<EnemyFocusController>().Volley = 15;
            var decision = new FocusAttackDecision { MaxBlockCount = 3 };
            decision.AttackPatterns.Add(new FocusAttackPattern { Attacks = {
                new FocusAttackPatternElement { AttakType = FocusAttackTypes.Thug_Hook_HeadLeft, UIElement = Dodge(FocusUIElementMove.UIElementTypes.TapCircle) },
                new FocusAttackPatternElement { AttakType = FocusAttackTypes.Thug_StraightKick_LowLeft, UIElement = Dodge(FocusUIElementMove.UIElementTypes.SwipeArrow) } } });
            var tunables = duel.Enemies[0].GetComponent<EnemyTunablesComponent>();
            foreach (var t in new[] { tunables.EasyTunables, tunables.NormalTunables, tunables.HardTunables })
                t.FocusAttackDecisions = new[] { decision };
        }

        static FocusUIElementMove Dodge(FocusUIElementMove.UIElementTypes type)
        {
            var move = ScriptableObject.CreateInstance<FocusUIElementMove>();
            move.UIElementType = type;
            move.ActionType = FocusUIElementMove.ActionTypes.Dodge;
            return move;
        }

        // A fight against the enemies given (name, wave, position), facing Shuyan at the origin.
        public static Arena Fight(params (string name, int wave, Vector3 position)[] enemies)
        {
            var arena = Current = new Arena();
            // The build options the splash handed the scene manager, which lives on across scenes.
            arena.Game = LevelParts.Managers(ShuyanSceneManager.Instance.buildConfig);
            // The auras of the focus and frenzy runs, prefabs the feedback manager spawns on Shuyan.
            var feedback = Object.FindObjectOfType<FeedbackManager>();
            feedback.FocusLoop = EngineHost.CreatePrefab("FocusLoop");
            feedback.FrenzyLoop = EngineHost.CreatePrefab("FrenzyLoop");
            new GameObject("EventSystem").AddComponent<EventSystem>();
            new GameObject("FocusModeManager").AddComponent<FocusModeManager>();
            // The XP a won fight is worth, split by how she fought: enough for the first upgrade.
            new GameObject("LevelSpecificParameters").AddComponent<LevelSpecificParameters>().totalXPForLevel = 2000;
            Floor();

            arena.Shuyan = LevelParts.Fighter(new GameObject("Shuyan"), "Player", Vector3.zero, 0);
            LevelParts.ShuyanParts(arena.Shuyan);
            var shuyan = arena.Shuyan.GetComponent<Shuyan>();
            shuyan.FocusGain = shuyan.FrenzyGain = true;   // her blows fill the meter
            // Where the focus camera stands: behind her right shoulder, looking past her.
            shuyan.FocusModeCameraPos = new GameObject("FocusModeCameraPos").transform;
            shuyan.FocusModeCameraPos.SetParent(arena.Shuyan.transform, false);
            shuyan.FocusModeCameraPos.localPosition = new Vector3(1.35f, 1, -1);
            shuyan.FocusModeCameraPos.localRotation = Quaternion.LookRotation(new Vector3(0.7f, 0.8f, 0) - new Vector3(1.35f, 1, -1));
            foreach (var (name, wave, position) in enemies)
            {
                var yaw = Quaternion.LookRotation(-position).eulerAngles.y;
                var enemy = LevelParts.EnemyParts(LevelParts.Fighter(new GameObject(name), "Enemies", position, yaw), wave);
                enemy.GetComponent<BehaviourTreeOwner>().SetTasks(new MoveToOuterPosition(), new MoveToAttackPosition(), new Attack());
                // Broader than her: a tap at her feet reaches one that stands at its attack range.
                enemy.GetComponent<CapsuleCollider>().radius = 0.4f;
                // Its hands at chest height, where what it throws leaves from, clear of the floor.
                var hands = new GameObject("Hands").transform;
                hands.SetParent(enemy.transform, false);
                hands.localPosition = new Vector3(0, 1.1f, 0.3f);
                enemy.LeftHandTrailPoint = enemy.RightHandTrailPoint = hands;
                arena.Enemies.Add(enemy);
            }
            arena.Camera = CameraRig();
            arena.Objectives();
            arena.Scripts = new GameObject("Playmaker Scripts").transform;
            arena.Script();
            arena.Interface();
            return arena;
        }

        // The ground the taps land on, on the layer the tap input casts against.
        static void Floor()
        {
            var floor = new GameObject("Floor") { layer = LayerMask.NameToLayer("Floor") };
            floor.transform.position = new Vector3(0, -0.5f, 0);
            floor.AddComponent<BoxCollider>().size = new Vector3(40, 1, 40);
        }

        // The rig FollowCamera moves, the game camera under it with its shake (curves serialized
        // empty) and the Animator its CameraController drives. It looks at Shuyan's feet: a tap at
        // the screen centre strikes the enemy at her side (ArenaInputManager.CheckEnemyNearTap), and
        // one with none there does not move her.
        static FollowCamera CameraRig()
        {
            var rig = new GameObject("CameraRig");
            var cam = new GameObject("Main Camera") { tag = "MainCamera" };
            cam.transform.SetParent(rig.transform, false);
            cam.AddComponent<Camera>();
            var shake = cam.AddComponent<CameraShake>();
            shake.xCurve = shake.yCurve = new AnimationCurve[0];
            cam.AddComponent<Animator>();
            var follow = rig.AddComponent<FollowCamera>();
            follow.CameraShake = shake;
            follow.AnimationController = cam.AddComponent<CameraController>();
            follow.Mode = FollowCamera.CameraFollowMode.Arena;
            // Where the arena view stands at the start: above and behind her, looking at her.
            rig.transform.rotation = Quaternion.Euler(follow.lookAngle, 0, 0);
            rig.transform.position = -rig.transform.forward * follow.distanceFromTarget;
            new GameObject("CameraControlManager").AddComponent<CameraControlManager>();
            return follow;
        }

        // Won when every enemy is down, lost with Shuyan (the pause menu lists both).
        void Objectives()
        {
            var objectives = new GameObject("LevelObjectivesManager").AddComponent<LevelObjectivesManager>();
            Objective = new GameObject("DefeatTheEnemies").AddComponent<ObjectiveKillEnemiesAndDestroyObjects>();
            Objective.transform.SetParent(objectives.transform, false);
            Objective.objectiveName = "Defeat every enemy";
            Objective.enemiesToKill = Enemies.ToArray();
            var alive = new GameObject("KeepShuyanAlive").AddComponent<ObjectiveBase>();
            alive.transform.SetParent(objectives.transform, false);
            alive.objectiveName = "Keep Shuyan alive";
            objectives.winObjectives = new ObjectiveBase[] { Objective };
            objectives.loseObjectives = new[] { alive };
        }

        // The level script: each wave but the last, once down, is ended and the next one comes in;
        // the won objective wins the level, and Shuyan's death loses it from any fighting state.
        void Script()
        {
            Level = AddScript("LevelFSM");
            var fsm = Level.Fsm;
            int last = 0;
            foreach (var enemy in Enemies) last = Mathf.Max(last, enemy.WaveNumber);
            for (int wave = 0; wave < last; wave++)
            {
                Fighting(fsm, "Wave" + wave, new CheckNumberOfEnemies { numEnemiesToCheck = 1, eventToTrigger = new FsmEvent("WAVE_DOWN") })
                    .AddTransition("WAVE_DOWN", "Spawn" + (wave + 1));
                fsm.AddState("Spawn" + (wave + 1), new EndWave { WaveNumber = wave }, new SpawnWave { WaveNumber = wave + 1 })
                    .AddTransition("FINISHED", "Wave" + (wave + 1));
            }
            Fighting(fsm, "Wave" + last, new TriggerEventOnObjectiveWon { EventToTrigger = new FsmEvent("WON") }).AddTransition("WON", "Won");
            fsm.AddState("Won", new ShowVictoryScreenUI(), new FinishLevel { finishStatus = FinishLevel.FinishStatus.Win });
            fsm.AddState("Lost", new FinishLevel { finishStatus = FinishLevel.FinishStatus.Lose });
        }

        // A level script, under "Playmaker Scripts" with the others (where DebugManager's C key reads
        // their texts).
        public PlayMakerFSM AddScript(string name)
        {
            var go = new GameObject(name);
            go.transform.SetParent(Scripts, false);
            return go.AddComponent<PlayMakerFSM>();
        }

        FsmState Fighting(Fsm fsm, string name, FsmStateAction action)
        {
            return fsm.AddState(name, action, new TriggerEventBasedWhenHealthAt
            {
                TargetEntity = Shuyan, HealthPercentage = 0, EventToTrigger = new FsmEvent("SHUYAN_DEAD")
            }).AddTransition("SHUYAN_DEAD", "Lost");
        }

        // The level's canvas: the HUD, the arena input, the focus HUD and interface, the in-game
        // screens; the input managers and the keys beside it.
        void Interface()
        {
            Canvas = Ui.Node("InGameUI", null);
            Canvas.AddComponent<Canvas>();
            InGameUi = LevelUi.InGame(Canvas);
            Hud = InGameUi.combatUIGroup = LevelUi.Hud(Canvas.transform, InGameUi);
            var meter = LevelUi.Meter(Hud.transform);
            ArenaUi = ArenaInput(Canvas.transform);
            (FocusHud, FocusUi) = LevelUi.Focus(Canvas.transform, meter);
            new GameObject("ArenaInputManager").AddComponent<ArenaInputManager>();
            new GameObject("FocusInputManager").AddComponent<FocusInputManager>();
            // Wakes after the focus interface, whose meter and magic buttons it maps to Q and W.
            new GameObject("KeyboardInput").AddComponent<KeyboardInput>();
        }

        // The arena input the options choose: a tap on the arena (to move, strike or, held, strike
        // hard), or the joystick (locked or free) with its attack and block buttons.
        static ArenaInterfaceManager ArenaInput(Transform canvas)
        {
            var ui = Ui.Node("ArenaInterface", canvas).AddComponent<ArenaInterfaceManager>();
            var t = ui.transform;
            ui.TapInput = Ui.Node("TapInput", t);
            ui.TapInput.AddComponent<ArenaTapInput>().floorLayer = 1 << LayerMask.NameToLayer("Floor");
            ui.JoystickInput = Ui.Node("JoystickInput", t, false);
            ui.JoystickLockedInput = Stick("LockedJoystick", ui.JoystickInput.transform, true);
            ui.JoystickFreeInput = Stick("FreeJoystick", ui.JoystickInput.transform, false);
            Ui.Add<ArenaJoystickActions>("AttackButton", ui.JoystickInput.transform).actionToPerform = ArenaJoystickActions.ActionToPerform.Attacks;
            Ui.Add<ArenaJoystickActions>("BlockButton", ui.JoystickInput.transform).actionToPerform = ArenaJoystickActions.ActionToPerform.Blocks;
            return ui;
        }

        static ArenaJoystickInput Stick(string name, Transform parent, bool locked)
        {
            var stick = Ui.Add<ArenaJoystickInput>(name, parent);
            stick.lockedInput = locked;
            stick.parentToToggle = stick.gameObject;
            stick.moveNRollObject = Ui.Node("Background", stick.transform);
            stick.moveNRollObject.AddComponent<CanvasGroup>();
            stick.joystickReticule = Ui.Image("Reticule", stick.moveNRollObject.transform);
            return stick;
        }
    }
}
