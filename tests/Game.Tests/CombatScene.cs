using System;
using System.Collections.Generic;
using HutongGames.PlayMaker;
using NodeCanvas.BehaviourTrees;
using UnityEngine;
using UnityEngine.UI;
using static TestGame;

// An arena scene built in code the way a scene file holds it: the managers, the HUD pieces that
// Awake/Start read, Shuyan at the origin facing +z, one wave-0 enemy facing her with its AI, a
// level FSM that loses the level when she dies, and a camera looking down on the enemy, so a tap
// at the screen centre lands on it.
public sealed class CombatScene
{
    public const string Name = "arena";
    readonly TestGame game;
    public GameObject Shuyan, Enemy;
    public EnemyBase EnemyBase;
    public EnemyCombatController EnemyCombat;
    public ShuyanCombatController ShuyanCombat;
    public Animator ShuyanAnimator, EnemyAnimator;
    public Slider ShuyanHealth, ShuyanStamina;
    public EnemyTunablesComponent Tunables;
    public BehaviourTreeOwner Tree;

    CombatScene(TestGame game) { this.game = game; }

    // Loads the scene into the engine and runs its first frame. setup sets values on the built
    // objects before they wake, as a scene file holds them.
    public static CombatScene Load(TestGame game, float enemyDistance, Action<CombatScene> setup = null,
        GameManager.GameDifficulty difficulty = GameManager.GameDifficulty.Normal)
    {
        // The difficulty picked in the menu, and kept for the save slot the scene manager reads.
        GameManager.Difficulty = difficulty;
        PlayerPrefs.SetInt("Difficulty_0", (int)difficulty);
        var scene = new CombatScene(game);
        EngineHost.RegisterScene(Name, () => { scene.Build(enemyDistance); setup?.Invoke(scene); });
        EngineHost.LoadScene(Name);
        scene.PlayIdle();
        game.Host.Frame();
        return scene;
    }

    // What the Animator does on entering the idle states, which no controller data here provides:
    // the idle clips' curves hold AllowInterruption (Shuyan) and AllowAttack (enemy) at 1, and the
    // ArenaIdle state's ShuyanAnimationBehavior calls ArenaIdleStarted.
    public void PlayIdle()
    {
        ShuyanAnimator.SetFloat("AllowInterruption", 1);
        EnemyAnimator.SetFloat("AllowAttack", 1);
        ShuyanCombat.ArenaIdleStarted();
    }

    // A tap on the screen centre, that is on the enemy, as the event system delivers it.
    public void Tap()
    {
        game.Host.Execute("press TapInput");
        game.Host.Execute("release TapInput");
    }

    // Shuyan's attack state: its ShuyanAnimationBehavior on entry, then the clip's AttackHit event.
    public void ShuyanStrikes(ArenaAttackMove move)
    {
        ShuyanCombat.ArenaAttackStarted(move);
        ShuyanCombat.AttackHit();
    }

    // The enemy's attack clip events: the wind-up starts, the blow lands; then a frame runs.
    public void EnemyStrikes(ArenaAttackMove move)
    {
        EnemyCombat.AnticStarted(move);
        EnemyCombat.AttackHit();
        game.Host.Frame();
    }

    // A level that opens in focus against the scene's enemy (GameManager's inspector values).
    public void OpensInFocus()
    {
        var gm = UnityEngine.Object.FindObjectOfType<GameManager>();
        gm.GameMode = GameManager.GameModes.Focus;
        gm.StartFocusWithThisEnemy = EnemyBase;
    }

    // Saves the active slot with the upgrades up to the one named, which the scene manager loads.
    public static void SaveUpgrades(UpgradeSystem.UpgradesList upgrade)
    {
        var save = new PlayerDataManager("SAVE_GAME_SLOT_{0}");
        save.GetEpisode(1).ShuyanSaveParameters.upgradeLevel = (int)upgrade;
        save.SaveActiveGame();
    }

    public static ArenaAttackMove Move(float damage, bool finisher = false)
    {
        var move = ScriptableObject.CreateInstance<ArenaAttackMove>();
        move.Damage = damage;
        move.AttackPriority = 1;
        move.Finisher = finisher;
        return move;
    }

    void Build(float enemyDistance)
    {
        // The managers that live across scenes (the splash scene makes them in the game).
        var sceneManager = new GameObject("ShuyanSceneManager").AddComponent<ShuyanSceneManager>();
        sceneManager.buildConfig = ScriptableObject.CreateInstance<BuildConfig>();
        new GameObject("MusicManager").AddComponent<MusicManager>();

        Managers(sceneManager.buildConfig);
        new GameObject("LevelObjectivesManager").AddComponent<LevelObjectivesManager>();

        var camera = new GameObject("Main Camera") { tag = "MainCamera" };
        camera.AddComponent<Camera>();
        camera.transform.position = new Vector3(0, 10, enemyDistance);
        camera.transform.rotation = Quaternion.Euler(90, 0, 0);

        // HUD and input; the tap input sits under the arena interface, which shows it by the options.
        var health = new GameObject("ShuyanHealthBar");
        ShuyanHealth = health.AddComponent<Slider>();
        health.AddComponent<ShuyanHealthBar>();
        health.AddComponent<Animator>();   // the healing glow
        var stamina = new GameObject("StaminaBar").AddComponent<StaminaBar>();
        stamina.StaminaBarSlider = ShuyanStamina = stamina.gameObject.AddComponent<Slider>();
        new GameObject("ArenaInputManager").AddComponent<ArenaInputManager>();
        var arenaUi = new GameObject("ArenaInterface").AddComponent<ArenaInterfaceManager>();
        arenaUi.TapInput = Child("TapInput", arenaUi.transform);
        arenaUi.TapInput.AddComponent<ArenaTapInput>();
        var inGameUi = new GameObject("InGameUI").AddComponent<InGameUIInterfaceManager>();
        var gameOver = Child("GameOver", inGameUi.transform);
        gameOver.SetActive(false);
        var gameOverUi = inGameUi.gameOverUIScript = gameOver.AddComponent<GameOverUI>();
        gameOverUi.replayButton = Child("ReplayButton", gameOver.transform).AddComponent<Button>();
        gameOverUi.mainMenuButton = Child("MainMenuButton", gameOver.transform).AddComponent<Button>();
        gameOverUi.continueButton = Child("ContinueButton", gameOver.transform).AddComponent<Button>();

        Shuyan = Fighter(new GameObject("Shuyan"), "Player", Vector3.zero, 0);
        ShuyanParts(Shuyan);
        ShuyanCombat = Shuyan.GetComponent<ShuyanCombatController>();
        ShuyanAnimator = Shuyan.GetComponent<Animator>();

        Enemy = Fighter(new GameObject("Thug"), "Enemies", new Vector3(0, 0, enemyDistance), 180);
        EnemyBase = EnemyParts(Enemy, 0);
        Tunables = Enemy.GetComponent<EnemyTunablesComponent>();
        EnemyCombat = Enemy.GetComponent<EnemyCombatController>();
        Tree = Enemy.GetComponent<BehaviourTreeOwner>();
        EnemyAnimator = Enemy.GetComponent<Animator>();

        var level = new GameObject("LevelFSM").AddComponent<PlayMakerFSM>();
        level.Fsm.AddState("Fight", new TriggerEventBasedWhenHealthAt
        {
            TargetEntity = Shuyan, HealthPercentage = 0, EventToTrigger = new FsmEvent("SHUYAN_DEAD")
        }).AddTransition("SHUYAN_DEAD", "Lose");
        level.Fsm.AddState("Lose", new FinishLevel { finishStatus = FinishLevel.FinishStatus.Lose });
    }

    // The managers every arena scene holds: the game, entity, feedback, time and audio managers.
    public static GameManager Managers(BuildConfig config)
    {
        var game = new GameObject("GameManager").AddComponent<GameManager>();
        game.buildConfig = config;
        var entities = new GameObject("EntityManager");
        entities.AddComponent<EntityTunablesComponent>().Tunables.DefaultAttackControl = new EnemyAttackControl();
        entities.AddComponent<EntityManager>();
        new GameObject("FeedbackManager").AddComponent<FeedbackManager>();
        new GameObject("TimeManager").AddComponent<TimeManager>();
        new GameObject("AudioManager").AddComponent<AudioManager>().sfx = new List<SoundClip>();
        return game;
    }

    // A body with what both fighters' Awake reads: animator, rigidbody, capsule, a skinned mesh.
    public static GameObject Fighter(GameObject go, string layer, Vector3 position, float yaw)
    {
        go.layer = LayerMask.NameToLayer(layer);
        go.transform.position = position;
        go.transform.rotation = Quaternion.Euler(0, yaw, 0);
        go.AddComponent<Animator>();
        go.AddComponent<Rigidbody>();
        var capsule = go.AddComponent<CapsuleCollider>();
        capsule.radius = 0.3f;
        capsule.height = 1.8f;
        capsule.center = new Vector3(0, 0.9f, 0);
        Child("Body", go.transform).AddComponent<SkinnedMeshRenderer>().material = new Material(Shader.Find("Toon/Outline"));
        return go;
    }

    // Shuyan's parts on her body: her controllers (focus off until a duel) and her hit and trail points.
    public static void ShuyanParts(GameObject go)
    {
        var shuyan = go.AddComponent<Shuyan>();
        go.AddComponent<ShuyanCombatController>();
        go.AddComponent<ShuyanFocusController>().enabled = false;
        shuyan.DefaultMaterial = go.GetComponentInChildren<Renderer>().material;
        shuyan.LeftHeadHitPoint = shuyan.RightHeadHitPoint = shuyan.LeftLegHitPoint = shuyan.RightLegHitPoint =
            shuyan.HighBlockPoint = shuyan.LowBlockPoint = shuyan.SpinePoint = shuyan.TrailPoint_LeftHand =
            shuyan.TrailPoint_RightHand = shuyan.TrailPoint_LeftFoot = shuyan.TrailPoint_RightFoot = go.transform;
    }

    // An enemy's parts on its body, as the scene file or the enemy's prefab holds them: tunables,
    // EnemyBase of the wave with its points, controllers, AI and behaviour tree.
    public static EnemyBase EnemyParts(GameObject go, int wave)
    {
        go.AddComponent<EnemyTunablesComponent>();
        var enemy = go.AddComponent<EnemyBase>();
        enemy.EnemyRenderer = go.GetComponentInChildren<Renderer>();
        enemy.MinimumDifficulty = GameManager.GameDifficulty.Easy;
        enemy.WaveNumber = wave;
        enemy.BodyPartPoint_Head = enemy.LeftHandTrailPoint = enemy.RightHandTrailPoint =
            enemy.LeftFoodTrailPoint = enemy.RightFootTrailPoint = go.transform;
        go.AddComponent<EnemyCombatController>();
        go.AddComponent<EnemyFocusController>();
        go.AddComponent<NodeCanvas.Framework.Blackboard>();
        go.AddComponent<EnemyMotor>();
        go.AddComponent<EnemyAI>();
        go.AddComponent<BehaviourTreeOwner>();
        return enemy;
    }
}
