using Events;
using GameStart;
using UnityEngine;
using Xunit;

// Arena combat on CombatScene: the enemy AI's tasks, Shuyan's tap attacks, enemy attacks, the game
// over, and the damage rules under them. With no Animator controller or clip data here, a test
// plays what the engine would call from that data at the point it names: a state's behaviour on
// entry, a clip's animation event, a clip's curve value.
public class CombatTests
{
    [Fact]
    public void MoveToAttackPositionDrivesTheEnemyTowardShuyan()
    {
        using var game = new TestGame(boot: false);
        var scene = CombatScene.Load(game, 4f, s => s.Tree.SetTasks(new MoveToAttackPosition(), new Attack()));
        game.Host.Wait(0.5f);
        // Straight ahead, at her: the motor sets the locomotion parameters (the clips' root motion,
        // not here, would move the body).
        Assert.True(scene.EnemyAnimator.GetFloat("SpeedZ") > 1f);
        Assert.InRange(scene.EnemyAnimator.GetFloat("SpeedX"), -0.01f, 0.01f);
        Assert.Equal(AttackStatus.Attack, scene.Enemy.GetComponent<EnemyAI>().GetAttackStatus());
        Assert.False(scene.EnemyAnimator.GetBool("ArenaAttack"));
    }

    [Fact]
    public void TapOnTheEnemyHitsItAndTheFinisherKillsIt()
    {
        using var game = new TestGame(boot: false);
        var scene = CombatScene.Load(game, 1.2f, s => s.Tunables.NormalTunables.MaxHealth = 40);
        TestGame.Listening<EnemyDeathTypeEvent>(deaths =>
        {
            scene.Tap();
            Assert.True(scene.ShuyanAnimator.GetBool("LightAttack"));
            scene.ShuyanStrikes(CombatScene.Move(25));
            Assert.Equal(15, scene.EnemyBase.GetCurrentHealth());

            // Under 30 health, the last enemy of its wave gets the finisher.
            scene.Tap();
            Assert.True(scene.ShuyanAnimator.GetBool("CombatFinisher"));
            scene.ShuyanStrikes(CombatScene.Move(25, finisher: true));
            Assert.True(scene.EnemyBase.isDead());
            Assert.True(scene.EnemyAnimator.GetBool("Death"));
            Assert.Equal(1, deaths.Count);
            // The death clip's closing event hands the kill to the EntityManager, which clears the body.
            scene.EnemyBase.EnemyDiedFinished();
            game.Host.Wait(7.1f);
            Assert.True(scene.Enemy == null);
        });
    }

    [Fact]
    public void EnemyAttacksWoundShuyanAndHerDeathLosesTheLevel()
    {
        using var game = new TestGame(boot: false);
        var scene = CombatScene.Load(game, 1.2f, s => s.Tree.SetTasks(new MoveToAttackPosition(), new Attack()));
        foreach (float health in new[] { 100f, 0f })
        {
            // The Attack task starts each attack of its pattern; the Animator takes the trigger.
            game.Host.Frame();
            Assert.True(scene.EnemyAnimator.GetBool("ArenaAttack"));
            scene.EnemyAnimator.ResetTrigger("ArenaAttack");
            scene.EnemyStrikes(CombatScene.Move(150));
            Assert.Equal(health, scene.ShuyanHealth.value);
        }
        Assert.True(scene.ShuyanAnimator.GetBool("Death"));
        Assert.NotNull(Host.FindActive("GameOver"));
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
        scene.EnemyStrikes(CombatScene.Move(40));
        Assert.Equal(health, scene.ShuyanHealth.value);
    }

    [Fact]
    public void ABlockCostsStaminaInsteadOfHealthUnlessBrokenOrOutOfStamina()
    {
        using var game = new TestGame(boot: false);
        var scene = CombatScene.Load(game, 1.2f);
        TestGame.Listening<ArenaShuyanBlockResult>(blocks =>
        {
            // The right button held on the arena blocks; the block clip's curve marks the pose.
            Input.SetMouse(Vector3.zero, 1, true);
            game.Host.Execute("press TapInput");
            Assert.True(scene.ShuyanAnimator.GetBool("Block"));
            scene.ShuyanAnimator.SetFloat("Blocking", 1);
            var move = CombatScene.Move(40);
            move.StaminaDamage = 60;
            scene.EnemyStrikes(move);
            Assert.Equal((250f, 40f, 1), (scene.ShuyanHealth.value, scene.ShuyanStamina.value, blocks.Count));
            move.BreakBlock = true;
            scene.EnemyStrikes(move);
            Assert.Equal((210f, 0f, 1), (scene.ShuyanHealth.value, scene.ShuyanStamina.value, blocks.Count));
            move.BreakBlock = false;
            scene.EnemyStrikes(move);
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
        scene.PlayIdle();
        scene.Tap();
        scene.ShuyanStrikes(CombatScene.Move(25));
        game.Host.Wait(3.5f);
        Assert.Equal(100 - 25 - 12, scene.EnemyBase.GetCurrentHealth());

        // An Energy Strike enemy poisons Shuyan alike; a second blow restarts the 12 ticks rather
        // than adding a second debuff: 6 ticks have landed after 1.5 s, then 12 more.
        scene.PlayIdle();
        scene.EnemyBase.CastSpecialPower(EnemyBase.EnemySpecialPowers.EnergyStrike);
        scene.EnemyStrikes(CombatScene.Move(40));
        game.Host.Wait(1.5f);
        scene.EnemyStrikes(CombatScene.Move(40));
        game.Host.Wait(3.5f);
        Assert.Equal(250 - 40 - 6 - 40 - 12, scene.ShuyanHealth.value);
    }
}
