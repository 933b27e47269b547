using System;
using Events;
using GameStart;
using HutongGames.PlayMaker;
using HutongGames.PlayMaker.Actions;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// An enemy as its prefab holds it: the body and components of CombatScene's enemy.
static class Enemies
{
    public static EnemyBase Prefab(string name, int wave)
    {
        var go = LevelParts.Fighter(EngineHost.CreatePrefab(name), "Enemies", Vector3.zero, 0);
        return LevelParts.EnemyParts(go, wave);
    }
}

// Enemy waves driven by level scripts on CombatScene, whose enemy is wave 0. The other enemies are
// prefab instances the scene file holds; EntityManager registers them at the start and hides the
// waves after 0. Shuyan's sweep is her light attack made an area attack; a fallen enemy's death
// clip closes (2 s) with EnemyDiedFinished, which hands it to the EntityManager.
public class WaveTests
{
    static FsmEvent E(string name) { return new FsmEvent(name); }

    // Back in her idle state, a tap on the target: her blow of 150 strikes every enemy in reach.
    static void Sweep(CombatScene scene, Component target)
    {
        scene.Idle();
        scene.ShuyanMove.AreaDamage = true;
        scene.ShuyanStrikes(150, target);
    }

    static EnemyBase Place(EnemyBase prefab, float x, float z)
    {
        return UnityEngine.Object.Instantiate(prefab, new Vector3(x, 0, z), Quaternion.Euler(0, 180, 0));
    }

    // Wave 0 down, the script ends it and spawns wave 1 (two bandits at Shuyan's sides); when they
    // are down too, the kill-enemies objective is won, the script finishes the level and the
    // victory screen moves on (to the menu: no story scene is listed here).
    [Fact]
    public void TheScriptSpawnsTheNextWaveWhenOneIsDownAndTheObjectiveWinsTheLevel()
    {
        using var game = new TestGame(boot: false);
        EnemyBase[] bandits = null;
        PlayMakerFSM script = null;
        var scene = CombatScene.Load(game, 1.2f, s =>
        {
            var prefab = Enemies.Prefab("Bandit", 1);
            bandits = new[] { Place(prefab, 1, 0.8f), Place(prefab, -1, 0.8f) };
            // The level's win objective.
            var objective = new GameObject("KillEnemies").AddComponent<ObjectiveKillEnemiesAndDestroyObjects>();
            objective.enemiesToKill = new[] { s.EnemyBase, bandits[0], bandits[1] };
            GameObject.Find("LevelObjectivesManager").GetComponent<LevelObjectivesManager>().winObjectives = new ObjectiveBase[] { objective };
            script = new GameObject("WaveScript").AddComponent<PlayMakerFSM>();
            script.Fsm.AddState("Wave0", new WaitUntilAWaveIsFinshed { waveNumber = 0 }).AddTransition("FINISHED", "Next");
            script.Fsm.AddState("Next", new EndWave { WaveNumber = 0 }, new SpawnWave { WaveNumber = 1 }).AddTransition("FINISHED", "Wave1");
            script.Fsm.AddState("Wave1", new TriggerEventOnObjectiveWon { EventToTrigger = E("WON") }).AddTransition("WON", "Won");
            script.Fsm.AddState("Won", new FinishLevel { finishStatus = FinishLevel.FinishStatus.Win });
        });
        Assert.All(bandits, b => Assert.False(b.gameObject.activeSelf));

        Sweep(scene, scene.EnemyBase);
        game.Host.Wait(2.1f);
        Assert.Equal("Wave1", script.ActiveStateName);
        Assert.All(bandits, b => Assert.True(b.gameObject.activeSelf));

        Sweep(scene, bandits[0]);
        game.Host.Wait(2.5f);
        Assert.Equal("intro", SceneManager.GetActiveScene().name);
    }

    // Continuous enemies (ModifyEnemySpawnParameters: at most 2, one per 3 s) come in from the
    // spawner; two cut down fade out 2 s after their death, the pool's third comes in, and a
    // fallen one comes back, reset, once its own cooldown is over.
    [Fact]
    public void ContinuousEnemiesComeInOnePerCooldownUpToTheMaximum()
    {
        using var game = new TestGame(boot: false);
        EnemyBase[] runners = null;
        var scene = CombatScene.Load(game, 1.2f, s =>
        {
            var spawner = new GameObject("Spawner");
            spawner.transform.position = new Vector3(0, 0, 1);
            GameObject.Find("EntityManager").GetComponent<EntityManager>().Spawners = new[] { spawner };
            var prefab = Enemies.Prefab("Runner", 0);
            prefab.Type = EnemyType.Continuous;
            runners = new[] { Place(prefab, 0, 20), Place(prefab, 2, 20), Place(prefab, 4, 20) };
            new GameObject("Script").AddComponent<PlayMakerFSM>().Fsm.AddState("Spawns",
                new ModifyEnemySpawnParameters { maxContinuousEnemies = 2, continuousCooldown = 3 });
        });
        Func<string> inFight = () => string.Concat(Array.ConvertAll(runners, r => EntityManager.Instance.GetActiveEnemies().Contains(r) ? "1" : "0"));
        Assert.Equal("100", inFight());
        game.Host.Wait(3f);
        Assert.Equal("110", inFight());
        Assert.Equal(new Vector3(0, 0, 1), runners[1].transform.position);

        game.Host.Wait(1f);
        Sweep(scene, runners[0]);
        game.Host.Wait(4.1f);   // the death clip, then the fade
        Assert.Equal("001", inFight());
        Assert.False(runners[0].gameObject.activeSelf || runners[1].gameObject.activeSelf);
        game.Host.Wait(3f);
        Assert.Equal("101", inFight());
        Assert.False(runners[0].isDead());
    }

    // Faults in the wave actions: DamageWave struck an enemy already dying again (a second death
    // event, the death played anew); a wave ended by EndWave and brought back by RespawnWave was
    // left out of the active waves, so CheckNumberOfEnemies (and Shuyan's targeting) missed its
    // living enemies.
    [Fact]
    public void DamageWaveSparesTheDyingAndARespawnedWaveIsBackInTheFight()
    {
        using var game = new TestGame(boot: false);
        PlayMakerFSM script = null;
        var scene = CombatScene.Load(game, 1.2f, s =>
        {
            Place(Enemies.Prefab("Archer", 0), 0, 5);   // out of the sweep's reach
            script = new GameObject("WaveScript").AddComponent<PlayMakerFSM>();
            script.Fsm.AddState("Fight", new TriggerEventForEnemyDeathType { hardDeathTrigger = E("DOWN"), softDeathTrigger = E("DOWN") })
                .AddTransition("DOWN", "Blast");
            script.Fsm.AddState("Blast", new DamageWave { WaveNumber = 0, Damage = 150 }).AddTransition("FINISHED", "Wait");
            script.Fsm.AddState("Wait", new WaitUntilAWaveIsFinshed { waveNumber = 0 }).AddTransition("FINISHED", "Tick");
            script.Fsm.AddState("Tick", new WaitForTick { Ticks = 1, eventToTrigger = E("GO") }).AddTransition("GO", "End");   // once the deaths' own calls are over
            script.Fsm.AddState("End", new EndWave { WaveNumber = 0 }).AddTransition("FINISHED", "Again");
            script.Fsm.AddState("Again", new RespawnWave { WaveNumber = 0 }).AddTransition("FINISHED", "Count");
            script.Fsm.AddState("Count", new CheckNumberOfEnemies { numEnemiesToCheck = 1, eventToTrigger = E("NONE") })   // fewer than 1
                .AddTransition("NONE", "Cleared");
            script.Fsm.AddState("Cleared");
        });
        TestGame.Listening<EnemyDeathTypeEvent>(deaths =>
        {
            Sweep(scene, scene.EnemyBase);
            game.Host.Wait(2.5f);
            Assert.Equal(2, deaths.Count);
            Assert.Equal("Count", script.ActiveStateName);
            Assert.Equal(2, EntityManager.Instance.GetActiveEnemies().FindAll(e => !e.isDead()).Count);
        });
    }
}
