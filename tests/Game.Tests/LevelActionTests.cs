/*
 * Level scripts are built in code as PlayMaker state machines, then frames are run and the active
 * state name or objects' activity is checked. Level runs the build callback before the script
 * builder, so objects made there already exist when states capture them. The arena test loads a
 * CombatScene with a setup callback, kills each wave's enemy with Shuyan's strikes and moves her
 * into and out of a wall trigger.
 */
using HutongGames.PlayMaker;
using HutongGames.PlayMaker.Actions;
using UnityEngine;
using Xunit;

// Level actions as level scripts use them: a story level (LevelTests' Level) that branches on the
// difficulty, brings out its props by type and waits for them to be broken; an arena part
// (CombatScene, wave 0 its enemy) that counts kills, ends the wave for the next and at the end all
// of them, by a wall that fades while Shuyan is behind it. Nothing in the game sends
// FinishingMomentStartedEvent, so TriggerEventOnFinishingMomentStart is not run.
public class LevelActionTests
{
    static FsmEvent E(string name) { return new FsmEvent(name); }

    /// <summary>
    /// The crate is made active; the hard-level test hides its crates itself so that bringing them
    /// out can be seen.
    /// </summary>
    static Destructible Crate(string name, Transform parent)
    {
        return TestGame.Child(name, parent).AddComponent<Destructible>();
    }

    [Fact]
    public void AHardLevelBringsOutItsCratesAndGoesOnWhenAllAreBroken()
    {
        Destructible[] crates = null;
        using var level = new Level(fsm =>
        {
            // Both checks run on entry and only the one matching the difficulty fires. Hard goes
            // on to Props, Easy would skip straight to Done.
            fsm.AddState("Difficulty", new CheckGameDifficulty { gameDifficulty = GameManager.GameDifficulty.Easy, eventToTrigger = E("EASY") },
                new CheckGameDifficulty { gameDifficulty = GameManager.GameDifficulty.Hard, eventToTrigger = E("HARD") })
                .AddTransition("EASY", "Done").AddTransition("HARD", "Props");
            // With ALL scope every Destructible under the Props root is activated, both crates
            // here. FINISHED then moves to Break.
            fsm.AddState("Props", new ActivateObjectByType { Activate = true, TypeName = "Destructible", Scope = ActivateObjectByType.eScope.ALL, SearchRoot = "Props" })
                .AddTransition("FINISHED", "Break");
            // crates is filled by the build callback, which runs first, so crates[0] is not null
            // when this state is built.
            fsm.AddState("Break", new CheckIfGameObjectsAreDestroyed { gameObjectsToCheck = new[] { crates[0].gameObject, crates[1].gameObject }, EventToTrigger = E("BROKEN") })
                .AddTransition("BROKEN", "Done");
            fsm.AddState("Done");
        }, () =>
        {
            GameManager.Difficulty = GameManager.GameDifficulty.Hard;   // picked in the menu
            var props = new GameObject("Props").transform;
            crates = new[] { Crate("Crate1", props), Crate("Crate2", props) };
            // Hidden so the Shown check after the first wait proves ActivateObjectByType brought
            // them out.
            foreach (var c in crates) c.gameObject.SetActive(false);
        });
        level.Wait(0.1f);
        Assert.Equal("Break", level.State);
        Assert.True(level.Shown("Crate1") && level.Shown("Crate2"));
        // One broken crate is not enough: Break needs every listed object destroyed before BROKEN
        // is sent.
        crates[0].TakeDamage(100, null);
        level.Wait(0.1f);
        Assert.Equal("Break", level.State);
        crates[1].TakeDamage(100, null);
        level.Wait(0.1f);
        Assert.Equal("Done", level.State);
    }

    [Fact]
    public void AnArenaPartCountsKillsBringsTheNextWaveAndEndsThemAllByAFadingWall()
    {
        using var game = new TestGame(boot: false);
        EnemyBase bandit = null;
        PlayMakerFSM script = null;
        Animator[] wall = null;
        var scene = CombatScene.Load(game, 1.2f, s =>
        {
            // Wave 1's enemy. It starts inactive and is brought out only when Next starts the
            // following wave.
            bandit = Object.Instantiate(Enemies.Prefab("Bandit", 1), new Vector3(1, 0, 0.8f), Quaternion.Euler(0, 180, 0));
            var trigger = new GameObject("WallTrigger");
            trigger.transform.position = new Vector3(0, 0, -3);
            trigger.AddComponent<BoxCollider>().isTrigger = true;
            // Trigger_Wall sets fade flags on the Animators of WallFadeGrp's children. Two bricks
            // show that every child gets the flag, not just the first.
            var fader = trigger.AddComponent<Trigger_Wall>();
            fader.WallFadeGrp = new GameObject("Wall");
            wall = new Animator[2];
            for (int i = 0; i < 2; i++)
            {
                var brick = new GameObject("Brick" + i);
                brick.transform.SetParent(fader.WallFadeGrp.transform, false);
                wall[i] = brick.AddComponent<Animator>();
            }
            script = new GameObject("ArenaScript").AddComponent<PlayMakerFSM>();
            // The mode check gates the whole script, so no kill is counted outside arena mode.
            script.Fsm.AddState("Arena", new CheckGameMode { gameMode = GameManager.GameModes.Arena, eventToTrigger = E("ARENA") })
                .AddTransition("ARENA", "Wave0");
            script.Fsm.AddState("Wave0", new CheckNumberOfEnemiesKilled { numEnemiesToBeKilled = 1, eventToTrigger = E("KILLED") })
                .AddTransition("KILLED", "Next");
            script.Fsm.AddState("Next", new EnemyWaveController { EndCurrentWave = true, StartNextWave = true })
                .AddTransition("FINISHED", "Wave1");
            script.Fsm.AddState("Wave1", new CheckNumberOfEnemiesKilled { numEnemiesToBeKilled = 1, eventToTrigger = E("KILLED") })
                .AddTransition("KILLED", "End");
            script.Fsm.AddState("End", new EndAllWaves()).AddTransition("FINISHED", "Over");
            script.Fsm.AddState("Over");
        });
        Assert.False(bandit.gameObject.activeSelf);

        // The first strike names no enemy. Area damage lets it land on wave 0's enemy.
        scene.ShuyanMove.AreaDamage = true;
        scene.ShuyanStrikes(150);
        game.Host.Wait(2.1f);   // the death clip, closing with EnemyDiedFinished
        Assert.Equal("Wave1", script.ActiveStateName);
        Assert.True(bandit.gameObject.activeSelf);

        // The trigger's own position, so Shuyan stands inside its box and the wall fades down.
        scene.Shuyan.transform.position = new Vector3(0, 0, -3);
        game.Host.Frame();
        Assert.All(wall, a => Assert.True(a.GetBool("FadeDown")));
        // Back at the origin she is out of the box and the wall fades up again.
        scene.Shuyan.transform.position = Vector3.zero;
        game.Host.Frame();
        Assert.All(wall, a => Assert.True(a.GetBool("FadeUp")));

        // Shuyan is returned to idle before the second, targeted strike.
        scene.Idle();
        scene.ShuyanStrikes(150, bandit);
        game.Host.Wait(2.1f);
        // Over follows only after EndAllWaves has finished, once the second kill has been counted.
        Assert.Equal("Over", script.ActiveStateName);
    }

    // Faults: a missing search root left ActivateObjectByType's state unfinished for good; in
    // AnyObject mode a listed object with no health (scenery) stopped the check, so a broken crate
    // after it was never seen.
    [Fact]
    public void AMissingRootOrAnUnbreakableObjectDoesNotHoldTheScript()
    {
        Destructible crate = null;
        GameObject statue = null;
        using var level = new Level(fsm =>
        {
            fsm.AddState("Props", new ActivateObjectByType { Activate = true, TypeName = "Destructible", SearchRoot = "Props" })
                .AddTransition("FINISHED", "Watch");
            // In AnyObject mode one destroyed object is enough. The statue has no health and comes
            // first, so the crate behind it must still be checked.
            fsm.AddState("Watch", new CheckIfGameObjectsAreDestroyed
            {
                checkMode = CheckIfGameObjectsAreDestroyed.CheckMode.AnyObject,
                gameObjectsToCheck = new[] { statue, crate.gameObject },
                EventToTrigger = E("GONE"),
            }).AddTransition("GONE", "Done");
            fsm.AddState("Done");
        }, () =>
        {
            // A plain object with no Destructible, standing for scenery.
            statue = new GameObject("Statue");
            // No Props root is built, yet the activation state must still finish and hand over to
            // Watch.
            crate = Crate("Crate", null);
        });
        level.Wait(0.1f);
        Assert.Equal("Watch", level.State);
        crate.TakeDamage(100, null);
        level.Wait(0.1f);
        Assert.Equal("Done", level.State);
    }
}
