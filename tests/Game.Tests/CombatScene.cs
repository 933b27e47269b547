using System;
using GameStart;
using HutongGames.PlayMaker;
using NodeCanvas.BehaviourTrees;
using UnityEngine;
using UnityEngine.UI;
using static TestGame;

// An arena scene built in code the way a scene file holds it: the managers, the HUD pieces that
// Awake/Start read, Shuyan at the origin facing +z, one wave-0 enemy facing her with its AI, a
// level FSM that loses the level when she dies, and a camera looking down on the enemy, so a tap
// at the screen centre lands on it. The fighters' Animators play their controllers.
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
        game.Host.Frame();
        return scene;
    }

    // Frames until Shuyan's Animator is back in her idle state (at most 3 s).
    public void Idle()
    {
        for (int i = 0; i < 180 && !InState(ShuyanAnimator, "ArenaIdle"); i++) game.Host.Frame();
    }

    // A tap on the screen centre, that is on the enemy, as the event system delivers it.
    public void Tap()
    {
        game.Host.Execute("press TapInput");
        game.Host.Execute("release TapInput");
    }

    // The move her light attack states carry, and the enemy's light wind-up: a test sets its
    // values as the move asset's inspector would hold them.
    public ArenaAttackMove ShuyanMove => ((ShuyanAnimationBehavior)Behaviour(ShuyanAnimator, "LightAttack1")).AttackMove;
    public ArenaAttackMove EnemyMove => ((EnemyAnimationBehavior)Behaviour(EnemyAnimator, "LightAttackAntic")).AttackMove;

    // The behaviour on a state of the animator's controller.
    public static StateMachineBehaviour Behaviour(Animator animator, string state)
        => ((AnimatorController)animator.runtimeAnimatorController).layers[0].states.Find(s => s.name == state).behaviours[0];

    // A tap on the enemy (or the target; the camera is put above it): her light attack state plays
    // the move (of `damage`); frames run until its clip's AttackHit event (0.25 s in) has landed
    // the blow.
    public void ShuyanStrikes(float damage, Component target = null)
    {
        ShuyanMove.Damage = damage;
        Camera.main.transform.position = (target ?? EnemyBase).transform.position + Vector3.up * 10;
        Tap();
        for (int i = 0; i < 30 && InState(ShuyanAnimator, "Attack") && PlayedFor(ShuyanAnimator) <= 0.25f; i++) game.Host.Frame();
    }

    // Back in its idle state, the enemy's light attack as its AI starts it: the wind-up state
    // carries the move (of `damage`); frames run until the swing's AttackHit event (0.2 s in) has
    // landed the blow, and one more.
    public void EnemyStrikes(float damage)
    {
        EnemyMove.Damage = damage;
        for (int i = 0; i < 180 && !InState(EnemyAnimator, "Idle"); i++) game.Host.Frame();
        EnemyCombat.ArenaAttack(1, 0);
        for (int i = 0; i < 120 && !(InState(EnemyAnimator, "ArenaAttack") && PlayedFor(EnemyAnimator) > 0.2f); i++) game.Host.Frame();
        game.Host.Frame();   // the HUD follows
    }

    // A floor under the arena on the layer the tap input casts floor taps against (set before it
    // starts, as the scene file holds it).
    public void Floor()
    {
        var floor = new GameObject("Floor");
        floor.AddComponent<BoxCollider>().size = new Vector3(50, 1, 50);
        floor.transform.position = new Vector3(0, -0.5f, 0);
        UnityEngine.Object.FindObjectOfType<ArenaTapInput>().floorLayer = 1 << floor.layer;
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

    void Build(float enemyDistance)
    {
        // The managers that live across scenes (the splash scene makes them in the game).
        var sceneManager = new GameObject("ShuyanSceneManager").AddComponent<ShuyanSceneManager>();
        sceneManager.buildConfig = ScriptableObject.CreateInstance<BuildConfig>();
        new GameObject("MusicManager").AddComponent<MusicManager>();

        LevelParts.Managers(sceneManager.buildConfig);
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

        Shuyan = LevelParts.Fighter(new GameObject("Shuyan"), "Player", Vector3.zero, 0);
        LevelParts.ShuyanParts(Shuyan);
        ShuyanCombat = Shuyan.GetComponent<ShuyanCombatController>();
        ShuyanAnimator = Shuyan.GetComponent<Animator>();

        Enemy = LevelParts.Fighter(new GameObject("Thug"), "Enemies", new Vector3(0, 0, enemyDistance), 180);
        EnemyBase = LevelParts.EnemyParts(Enemy, 0);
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
}
