using Events;
using GameStart;
using UnityEngine;
using Xunit;

// Arena combat on CombatScene, played by the fighters' Animator controllers (their states'
// behaviours, clip events and curves, the locomotion's root motion): the enemy AI's tasks, Shuyan's
// tap attacks, roll and block, enemy attacks, the game over, and the damage rules under them.
public class CombatTests
{
    // An enemy 4 m away walks up to her (the motor sets its locomotion's speeds) and its blows, at
    // the attack clip's hit event, lower her health bar.
    [Fact]
    public void AnEnemyWalksUpToShuyanAndItsBlowsWoundHer()
    {
        using var game = new TestGame(boot: false);
        var scene = CombatScene.Load(game, 4f, s => s.Tree.SetTasks(new MoveToAttackPosition(), new Attack()));
        game.Host.Wait(0.5f);
        Assert.True(scene.EnemyAnimator.GetFloat("SpeedZ") > 1f && scene.Enemy.transform.position.z < 3.5f);
        game.Host.Wait(2.5f);
        Assert.InRange(scene.Enemy.transform.position.z, 1f, 1.6f);
        Assert.InRange(scene.ShuyanHealth.value, 200f, 240f);
    }

    // A tap on the enemy: her attack state's blow lands at its clip's AttackHit event. Under 30
    // health, the last enemy of its wave gets the finisher; the death clip's closing event hands the
    // kill to the EntityManager, which clears the body.
    [Fact]
    public void TapOnTheEnemyHitsItAndTheFinisherKillsIt()
    {
        using var game = new TestGame(boot: false);
        var scene = CombatScene.Load(game, 1.2f, s => s.Tunables.NormalTunables.MaxHealth = 35);
        TestGame.Listening<EnemyDeathTypeEvent>(deaths =>
        {
            scene.Tap();
            game.Host.Wait(0.3f);
            Assert.Equal(25, scene.EnemyBase.GetCurrentHealth());

            scene.Tap();
            Assert.True(TestGame.InState(scene.ShuyanAnimator, "Attack") && scene.ShuyanCombat.isInIdle() == false);
            game.Host.Wait(0.6f);
            Assert.True(scene.EnemyBase.isDead() && TestGame.InState(scene.EnemyAnimator, "Death"));
            Assert.Single(deaths);
            game.Host.Wait(9.1f);
            Assert.True(scene.Enemy == null);
        });
    }

    // The enemy's blows, made deadly: the second kills her, and her death loses the level.
    [Fact]
    public void EnemyAttacksKillShuyanAndHerDeathLosesTheLevel()
    {
        using var game = new TestGame(boot: false);
        var scene = CombatScene.Load(game, 1.2f, s =>
        {
            s.Tree.SetTasks(new MoveToAttackPosition(), new Attack());
            s.Tunables.NormalTunables.DamageMultiplier = 15;
        });
        game.Host.Wait(1.5f);
        Assert.Equal(100f, scene.ShuyanHealth.value);
        Assert.Null(Host.FindActive("GameOver"));
        game.Host.Wait(4.5f);   // its attack decision's cooldown (1.5 to 3 s), then the next blow
        Assert.Equal(0f, scene.ShuyanHealth.value);
        Assert.True(TestGame.InState(scene.ShuyanAnimator, "Death"));
        Assert.NotNull(Host.FindActive("GameOver"));
    }

    // Her double tap on the floor behind her rolls her there; the right button held blocks until let
    // go. Each plays out and returns her to her idle state.
    [Fact]
    public void ARollAndABlockPlayOutAndReturnHerToIdle()
    {
        using var game = new TestGame(boot: false);
        var scene = CombatScene.Load(game, 8f);
        Camera.main.transform.position = new Vector3(0, 10, -3);
        for (int i = 0; i < 2; i++) scene.Tap();
        Assert.True(TestGame.InState(scene.ShuyanAnimator, "CombatRoll"));
        game.Host.Wait(0.7f);
        Assert.True(TestGame.InState(scene.ShuyanAnimator, "ArenaIdle"));
        Assert.True(scene.Shuyan.transform.position.z < -1.5f);

        Input.SetMouse(Vector3.zero, 1, true);
        game.Host.Execute("press TapInput");
        game.Host.Wait(0.5f);
        Assert.True(scene.ShuyanCombat.isBlocking());
        Input.SetMouse(Vector3.zero, 1, false);
        game.Host.Execute("release TapInput");
        Assert.True(TestGame.InState(scene.ShuyanAnimator, "ArenaIdle") && !scene.ShuyanCombat.isBlocking());
    }

    [Theory]
    [InlineData(GameManager.GameDifficulty.Easy, 230)]
    [InlineData(GameManager.GameDifficulty.Normal, 210)]
    [InlineData(GameManager.GameDifficulty.Hard, 170)]
    public void EnemyBlowsScaleWithTheDifficultysMultiplier(GameManager.GameDifficulty difficulty, float health)
    {
        using var game = new TestGame(boot: false);
        var scene = CombatScene.Load(game, 1.2f, s =>
        {
            s.Tunables.EasyTunables.DamageMultiplier = 0.5f;
            s.Tunables.HardTunables.DamageMultiplier = 2f;
        }, difficulty);
        scene.EnemyStrikes(40);
        Assert.Equal(health, scene.ShuyanHealth.value);
    }

    [Fact]
    public void ABlockCostsStaminaInsteadOfHealthUnlessBrokenOrOutOfStamina()
    {
        using var game = new TestGame(boot: false);
        var scene = CombatScene.Load(game, 1.2f);
        TestGame.Listening<ArenaShuyanBlockResult>(blocks =>
        {
            // The right button held on the arena blocks: her block state (its clip's curve marks the pose).
            Input.SetMouse(Vector3.zero, 1, true);
            game.Host.Execute("press TapInput");
            Assert.True(scene.ShuyanCombat.isBlocking());
            var move = scene.EnemyMove;
            move.StaminaDamage = 60;
            scene.EnemyStrikes(40);
            Assert.Equal((250f, 40f, 1), (scene.ShuyanHealth.value, scene.ShuyanStamina.value, blocks.Count));
            move.BreakBlock = true;
            scene.EnemyStrikes(40);
            Assert.Equal((210f, 0f, 1), (scene.ShuyanHealth.value, scene.ShuyanStamina.value, blocks.Count));
            move.BreakBlock = false;
            scene.Idle();   // her hit state over, she blocks again
            scene.EnemyStrikes(40);
            Assert.Equal((170f, 1), (scene.ShuyanHealth.value, blocks.Count));
        });
    }

    [Fact]
    public void EnergyStrikeDealsTwelveOverThreeSecondsAndARepeatRestartsIt()
    {
        using var game = new TestGame(boot: false);
        var scene = CombatScene.Load(game, 1.2f);
        // Shuyan's power, as the HUD's Energy Strike button casts it: her blows poison the enemy.
        scene.Shuyan.GetComponent<Shuyan>().ActivateSpecialPower(Shuyan.ShuyanSpecialPowers.EnergyStrike);
        game.Host.Wait(1.1f);   // her cast
        scene.Tap();
        game.Host.Wait(3.8f);   // her light blow (10) at 0.25 s, then the poison
        Assert.Equal(100 - 10 - 12, scene.EnemyBase.GetCurrentHealth());

        // An Energy Strike enemy poisons Shuyan alike; a second blow restarts the 12 ticks rather
        // than adding a second debuff: 6 ticks have landed after 1.5 s, then 12 more.
        scene.EnemyBase.CastSpecialPower(EnemyBase.EnemySpecialPowers.EnergyStrike);
        scene.EnemyStrikes(40);
        game.Host.Wait(0.7f);   // the second blow lands 1.5 s after the first
        scene.EnemyStrikes(40);
        game.Host.Wait(3.5f);
        Assert.Equal(250 - 40 - 6 - 40 - 12, scene.ShuyanHealth.value);
    }
}
