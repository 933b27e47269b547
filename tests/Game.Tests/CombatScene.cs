using System;
using GameStart;
using HutongGames.PlayMaker;
using NodeCanvas.BehaviourTrees;
using UnityEngine;
using UnityEngine.UI;
using static TestGame;

// The start's arena (Arena.Fight) with one wave-0 enemy facing Shuyan at the origin, its AI idle
// until a test gives it tasks; the level FSM loses the level when she dies, and the camera looks
// down on the enemy, so a tap at the screen centre lands on it.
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

    // The start's fight (Arena.Fight) against one thug at that distance, with the test's changes
    // on top: the managers the splash would have left, no meter gain, no AI tasks until a test
    // gives some, no win objective nor XP, and the camera straight above the thug, so a tap at the screen
    // centre lands on it.
    void Build(float enemyDistance)
    {
        var sceneManager = new GameObject("ShuyanSceneManager").AddComponent<ShuyanSceneManager>();
        sceneManager.buildConfig = ScriptableObject.CreateInstance<BuildConfig>();
        new GameObject("MusicManager").AddComponent<MusicManager>();

        var arena = Arena.Fight(("Thug", 0, new Vector3(0, 0, enemyDistance)));
        Shuyan = arena.Shuyan;
        ShuyanCombat = Shuyan.GetComponent<ShuyanCombatController>();
        ShuyanAnimator = Shuyan.GetComponent<Animator>();
        var hero = Shuyan.GetComponent<global::Shuyan>();
        hero.FocusGain = hero.FrenzyGain = false;
        ShuyanHealth = GameObject.Find("ShuyanHealthBar").GetComponent<Slider>();
        ShuyanStamina = GameObject.Find("StaminaBar").GetComponent<Slider>();
        EnemyBase = arena.Enemies[0];
        Enemy = EnemyBase.gameObject;
        Tunables = Enemy.GetComponent<EnemyTunablesComponent>();
        EnemyCombat = Enemy.GetComponent<EnemyCombatController>();
        Tree = Enemy.GetComponent<BehaviourTreeOwner>();
        EnemyAnimator = Enemy.GetComponent<Animator>();

        Tree.SetTasks();
        arena.Objective.enemiesToKill = new EnemyBase[0];
        UnityEngine.Object.FindObjectOfType<LevelSpecificParameters>().totalXPForLevel = 0;
        // Not quite straight down (89°), so that looking at the thug keeps the view's yaw at 0.
        var cam = arena.Camera;
        (cam.lookAngle, cam.distanceFromTarget, cam.ArenaTargetOffset) = (89, 10, Enemy.transform.position);
        cam.transform.rotation = Quaternion.Euler(89, 0, 0);
        cam.transform.position = Enemy.transform.position - cam.transform.forward * 10;
    }
}
