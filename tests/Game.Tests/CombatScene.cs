using System;
using GameStart;
using HutongGames.PlayMaker;
using NodeCanvas.BehaviourTrees;
using UnityEngine;
using UnityEngine.UI;
using static TestGame;

// The start's arena (Arena.Fight) with one wave-0 enemy facing Shuyan at the origin, its AI idle
// until a test gives it tasks; the level FSM loses the level when she dies, and the camera looks
// down on the enemy, so a tap at the screen centre lands on it. The fighters' Animators play
// their controllers.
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

    // The start's fight (Arena.Fight) against one thug at that distance, with the test's changes
    // on top: the managers the splash would have left, no meter gain, no AI tasks until a test
    // gives some, no win objective nor XP, and the camera straight above the thug, so a tap at the
    // screen centre lands on it.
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
