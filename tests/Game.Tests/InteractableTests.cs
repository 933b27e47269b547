using GameStart;
using HutongGames.PlayMaker;
using HutongGames.PlayMaker.Actions;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Interactables, traps and hazards: the level pieces (LevelPieces) on CombatScene (the enemy stands
// idle 8 m ahead), and a few of the tests' own. The player taps an object and Shuyan runs at it
// (her locomotion's root motion); in reach, her Animator plays the interaction, whose clip's event
// (InterractObject) acts on it, or her blow.
public class InteractableTests
{
    static FsmEvent E(string name) { return new FsmEvent(name); }
    static PlayMakerFSM Script() { return new GameObject("LevelScript").AddComponent<PlayMakerFSM>(); }

    // An object with a box collider, on a layer, where the scene file puts it.
    static T Thing<T>(string name, Vector3 position, string layer = "Interactables") where T : Component
    {
        var go = new GameObject(name) { layer = LayerMask.NameToLayer(layer) };
        go.transform.position = position;
        go.AddComponent<BoxCollider>();
        return go.AddComponent<T>();
    }

    // Back in her idle state, the player taps the object (the camera is put straight above it):
    // Shuyan runs at it until, in reach, she leaves her idle state to act on it.
    static void Reach(TestGame game, CombatScene scene, Component target)
    {
        for (int i = 0; i < 300 && !scene.ShuyanAnimator.GetCurrentAnimatorStateInfo(0).IsTag("ArenaIdle"); i++) game.Host.Frame();
        Camera.main.transform.position = target.transform.position + Vector3.up * 10;
        scene.Tap();
        for (int i = 0; i < 300 && scene.ShuyanAnimator.GetCurrentAnimatorStateInfo(0).IsTag("ArenaIdle"); i++) game.Host.Frame();
    }

    // Her interaction state plays out: its clip's InterractObject event acts on the object.
    static void Interact(TestGame game, CombatScene scene, Interactable target)
    {
        Reach(game, scene, target);
        Assert.Equal((int)target.ActionType, scene.ShuyanAnimator.GetInteger("InteractNo"));
        game.Host.Wait(1.1f);
    }

    [Fact]
    public void BombsCarriedToTheAltarShowInTheItemsBarUntilDelivered()
    {
        using var game = new TestGame(boot: false);
        var scene = CombatScene.WithPieces(game);
        var bombs = CombatScene.Piece<InteractableCarryItem>("Bombs");
        var altar = CombatScene.Piece<InteractableCarryItem>("Altar");
        Interact(game, scene, bombs);
        game.Host.Wait(0.3f);
        Assert.True(bombs == null);
        Assert.NotNull(Host.FindActive("ItemIcon"));

        Interact(game, scene, altar);
        Assert.Equal(("1", "/1"), (Text("ItemsDelivered"), Text("ItemsToDeliver")));
        Assert.Null(Host.FindActive("ItemIcon"));
        Assert.Equal(LevelPieces.Altar + Vector3.up, altar.transform.Find("DeliveredBombs(Clone)").position);
    }

    static string Text(string name) { return Host.FindActive(name).GetComponent<Text>().text; }

    // From the south the block slides 2 m north with her along; pushed again it stops at the
    // blocking volume, its side at the volume's (1.5 m short of the block's start + 4).
    [Fact]
    public void APushedBlockSlidesOneStepAwayFromShuyanWithHerAlongAndAWallStopsIt()
    {
        using var game = new TestGame(boot: false);
        var scene = CombatScene.WithPieces(game);
        var block = CombatScene.Piece<InteractablePushItem>("Block");
        scene.Shuyan.transform.position = LevelPieces.Block + new Vector3(0, 0, -2);
        Interact(game, scene, block);
        Assert.Equal(block.transform, scene.Shuyan.transform.parent);
        game.Host.Wait(2.5f);
        Assert.InRange(block.transform.position.z - LevelPieces.Block.z, 1.8f, 2f);
        Assert.InRange(scene.Shuyan.transform.position.z - LevelPieces.Block.z, 0.8f, 1.2f);
        Assert.Null(scene.Shuyan.transform.parent);
        Assert.True(scene.ShuyanAnimator.GetBool("InterractFinished"));

        scene.Shuyan.transform.position = block.transform.position + new Vector3(0, 0, -2);
        Interact(game, scene, block);
        game.Host.Wait(2.5f);
        Assert.InRange(block.transform.position.z - LevelPieces.Block.z, 2.45f, 2.6f);
        Assert.Null(scene.Shuyan.transform.parent);
    }

    [Fact]
    public void TheLeverOpensTheGateOnceAndThePoolHealsShuyan()
    {
        using var game = new TestGame(boot: false);
        var scene = CombatScene.WithPieces(game, 1.2f);
        var lever = CombatScene.Piece<InteractablePressButton>("Lever");
        var gate = CombatScene.Piece<Animator>("Gate");
        scene.EnemyStrikes(CombatScene.Move(100));
        Assert.Equal(150, scene.ShuyanHealth.value);

        Interact(game, scene, lever);
        Assert.True(lever.ButtonAnimator.GetBool("Active"));
        Assert.True(gate.GetBool("Active"));
        Assert.False(lever.ButtonCollider.enabled);   // no second pull: the tap finds nothing there

        Interact(game, scene, CombatScene.Piece<Interactable>("HealingPool"));
        game.Host.Frame();
        Assert.Equal(250, scene.ShuyanHealth.value);
    }

    // Two buttons; pressing A flips B. B then A leaves B up; only B again has both down.
    [Fact]
    public void SolvingTheButtonPuzzleOpensItsDoor()
    {
        using var game = new TestGame(boot: false);
        var scene = CombatScene.WithPieces(game);
        var a = CombatScene.Piece<InteractablePuzzleButton>("ButtonA");
        var b = CombatScene.Piece<InteractablePuzzleButton>("ButtonB");
        var door = CombatScene.Piece<Animator>("PuzzleDoor");
        Interact(game, scene, b);
        Interact(game, scene, a);
        Assert.False(b.ButtonAnimator.GetBool("Active"));
        Assert.False(door.GetBool("Active"));
        Interact(game, scene, b);
        Assert.True(door.GetBool("Active"));
    }

    // The ghost's door trigger opens its door for an enemy (not for Shuyan) and closes it 2 s after
    // he leaves.
    [Fact]
    public void TheDoorOpensForAnEnemyInItsTriggerAndClosesAfterHeLeaves()
    {
        using var game = new TestGame(boot: false);
        var scene = CombatScene.WithPieces(game);
        var door = CombatScene.Piece<Animator>("GhostDoor");
        scene.Shuyan.transform.position = LevelPieces.GhostDoor;
        game.Host.Wait(0.2f);
        Assert.False(door.GetBool("OpenDoorTrigger"));
        scene.Shuyan.transform.position = Vector3.zero;
        scene.Enemy.transform.position = LevelPieces.GhostDoor;
        game.Host.Wait(0.2f);
        Assert.True(door.GetBool("OpenDoorTrigger"));
        scene.Enemy.transform.position = new Vector3(0, 0, 8);
        game.FlagTurns(door, "CloseDoorTrigger", true, 1.7f, 0.4f);
    }

    // The spikes rise for 1 s every 3 s, from 2 s on; Shuyan steps on them while they are down and
    // their blades wound her when they rise.
    [Fact]
    public void TheSpikesRiseOnTheirCycleAndWoundShuyan()
    {
        using var game = new TestGame(boot: false);
        var scene = CombatScene.WithPieces(game);
        var spikes = CombatScene.Piece<Animator>("SpikeTrap");
        game.Host.Wait(4f);
        scene.Shuyan.transform.position = LevelPieces.Spikes;
        game.FlagTurns(spikes, "Active", true, 0.9f);
        Assert.Equal(230, scene.ShuyanHealth.value);
        game.FlagTurns(spikes, "Active", false, 0.7f, 0.3f);
    }

    // The cloud is off for its first 2 s, then on. Inside, Shuyan is poisoned (3 a second, the ticks
    // kept full while she stays); out, the last three ticks land and the indicator goes.
    [Fact]
    public void ThePoisonCloudPoisonsShuyanWhileSheStaysAndForItsDurationAfter()
    {
        using var game = new TestGame(boot: false);
        var scene = CombatScene.WithPieces(game);
        scene.Shuyan.transform.position = LevelPieces.Poison;
        game.Host.Wait(1.9f);
        Assert.Equal(250, scene.ShuyanHealth.value);
        game.Host.Wait(1.6f);
        Assert.Equal(244, scene.ShuyanHealth.value);
        Assert.NotNull(scene.Shuyan.transform.Find("Poisoned(Clone)"));
        scene.Shuyan.transform.position = Vector3.zero;
        game.Host.Wait(3f);
        Assert.Equal(235, scene.ShuyanHealth.value);
        game.Host.Wait(3f);
        Assert.Equal(235, scene.ShuyanHealth.value);
        Assert.Null(scene.Shuyan.transform.Find("Poisoned(Clone)"));
    }

    static Rigidbody Knife() { return GameObject.Find("Knife(Clone)").GetComponent<Rigidbody>(); }

    // The trap aims at a scarecrow out of its reach until the script turns it on Shuyan, 3 m in front
    // of it: its knife flies at her and strikes for 30.
    [Fact]
    public void TheScriptTurnsTheKnifeTrapOnShuyanAndItsKnifeWoundsHer()
    {
        using var game = new TestGame(boot: false);
        var scene = CombatScene.WithPieces(game, 8f, s =>
        {
            var trap = CombatScene.Piece<ProjectileThrowTrap>("KnifeTrap");
            trap.Target = new GameObject("Scarecrow").transform;
            trap.Target.position = LevelPieces.KnifeTrap + new Vector3(10, 0, 0);
            s.Shuyan.transform.position = LevelPieces.KnifeTrap + new Vector3(3, -1, 0);
            var fsm = Script().Fsm;
            fsm.AddState("Wait", new WaitForTick { Ticks = 30, eventToTrigger = E("AMBUSH") }).AddTransition("AMBUSH", "Ambush");
            fsm.AddState("Ambush", new SetTargetForProjectileThrowTrap { throwTrap = trap, target = s.Shuyan.transform });
        });
        game.Host.Wait(0.4f);
        Assert.Null(GameObject.Find("Knife(Clone)"));
        game.Host.Wait(0.15f);
        Rigidbody knife = Knife();
        Assert.True(Vector3.Angle(knife.velocity, Vector3.right) < 1 && Mathf.Abs(knife.velocity.magnitude - 12) < 0.01f);
        game.Host.Wait(0.3f);
        Assert.Equal(220, scene.ShuyanHealth.value);
        game.Host.Wait(2.1f);
        Assert.True(knife == null);
    }

    static Destructible Breakable(string name, Vector3 position, float health)
    {
        var thing = Thing<Destructible>(name, position, "Destructibles");
        thing.MaxHealth = health;
        thing.DestroyedVersion = EngineHost.CreatePrefab(name + "Debris");
        return thing;
    }

    // A crate Shuyan may break falls to her blow; a barred gate she may not is brought down by the
    // level script (ActivateDestructible); each leaves its debris.
    [Fact]
    public void ACrateBreaksUnderShuyansBlowAndTheScriptBringsDownTheGate()
    {
        using var game = new TestGame(boot: false);
        Destructible crate = null, gate = null;
        var scene = CombatScene.Load(game, 8f, s =>
        {
            crate = Breakable("Crate", new Vector3(0, 0, 3), 20);
            gate = Breakable("Gate", new Vector3(3, 0, 3), 500);
            gate.AllowShuyanAttack = false;
            var fsm = Script().Fsm;
            fsm.AddState("Wait", new WaitForTick { Ticks = 240, eventToTrigger = E("COLLAPSE") }).AddTransition("COLLAPSE", "Collapse");
            fsm.AddState("Collapse", new ActivateDestructible { gameObjects = new[] { gate.gameObject } });
        });
        Reach(game, scene, crate);
        Assert.True(scene.ShuyanAnimator.GetCurrentAnimatorStateInfo(0).IsTag("Attack"));
        game.Host.Wait(0.3f);   // her light blow's AttackHit event
        Assert.Equal(10, crate.GetCurrentHealth());
        game.Host.Wait(0.4f);   // back in idle, in reach now: the next tap strikes at once
        scene.Tap();
        game.Host.Wait(0.3f);
        Assert.True(crate == null);
        Assert.Equal(new Vector3(0, 0, 3), GameObject.Find("CrateDebris(Clone)").transform.position);

        Assert.True(gate != null);
        game.Host.Wait(3f);
        Assert.True(gate == null);
        Assert.NotNull(GameObject.Find("GateDebris(Clone)"));
    }

    // Shuyan's blow puts the torch out; its script darkens the room until it relights by itself.
    [Fact]
    public void AStruckTorchGoesOutDarkeningTheRoomUntilItRelights()
    {
        using var game = new TestGame(boot: false);
        float ambient = RenderSettings.ambientIntensity;
        Color colour = RenderSettings.ambientLight;
        var scene = CombatScene.WithPieces(game);
        var torch = CombatScene.Piece<RelightingTorch>("Torch");
        var lamp = CombatScene.Piece<Light>("Lighting");
        Reach(game, scene, torch);
        game.Host.Wait(0.3f);   // her blow's AttackHit event
        Assert.False(torch.Flames[0].enableEmission);
        Assert.Equal(0, torch.gameObject.layer);   // no longer a target for taps
        Assert.Equal((0.2f, 0f, new Color(0, 0, 0, 0)), (RenderSettings.ambientIntensity, lamp.intensity, RenderSettings.ambientLight));

        game.Host.Wait(3.1f);
        Assert.True(torch.Flames[0].enableEmission);
        Assert.Equal(LayerMask.NameToLayer("Destructibles"), torch.gameObject.layer);
        game.Host.Wait(3f);
        Assert.Equal((ambient, 1f, colour), (RenderSettings.ambientIntensity, lamp.intensity, RenderSettings.ambientLight));
    }

    // Guardian, saved with the upgrades before it (Tranquil Body's +50 health among them), is loaded
    // by the scene manager as it wakes; Shuyan takes the upgrade at her start.
    [Fact]
    public void GuardianTakesATenthOffAnEnemysBlow()
    {
        using var game = new TestGame(boot: false);
        CombatScene.SaveUpgrades(UpgradeSystem.UpgradesList.Guardian);
        var scene = CombatScene.Load(game, 1.2f);
        scene.EnemyStrikes(CombatScene.Move(100));
        Assert.Equal(300 - 90, scene.ShuyanHealth.value, 3);
    }

    // ---- Faults found under the jobs ----

    // A trap facing north (yaw 0) aims at a target a little west (yaw 349): its yaw limits, -45 to
    // 45, must be read around 0, not against the raw 0-360 angle.
    [Fact]
    public void AKnifeTrapFacingNorthAimsAtATargetJustWestOfNorth()
    {
        using var game = new TestGame(boot: false);
        CombatScene.WithPieces(game, 8f, s =>
        {
            var trap = CombatScene.Piece<ProjectileThrowTrap>("KnifeTrap");
            trap.transform.position = new Vector3(1, 1, -5);
            trap.transform.rotation = Quaternion.identity;
            trap.ShootingRange = 10;
        });
        game.Host.Wait(0.1f);
        Assert.True(Vector3.Angle(Knife().velocity, new Vector3(-1, 0, 5)) < 1);
    }

    // Two blind bombs: the second lands in the dark. When the light returns, the room's ambient
    // colour is the scene's again, not the black of the blackout.
    [Fact]
    public void AfterTwoBlindBombsTheLightComesBackAsItWas()
    {
        using var game = new TestGame(boot: false);
        Color colour = RenderSettings.ambientLight;
        GameObject bomb = null;
        var scene = CombatScene.WithPieces(game, 8f, s =>
        {
            bomb = EngineHost.CreatePrefab("BlindBomb");
            bomb.AddComponent<Rigidbody>();
            bomb.AddComponent<SphereCollider>().isTrigger = true;
            var projectile = bomb.AddComponent<EnemyProjectile>();
            projectile.projectileType = EnemyProjectile.ProjectileType.BlindBomb;
            projectile.RangedAttackMove = CombatScene.Move(5);
            projectile.blindBombEffectDuration = 2;
        });
        for (int i = 0; i < 2; i++)
        {
            Object.Instantiate(bomb, new Vector3(0, 1, 0), Quaternion.identity);   // where it lands
            game.Host.Wait(0.5f);
            Assert.Equal(new Color(0, 0, 0, 0), RenderSettings.ambientLight);
        }
        game.Host.Wait(5f);
        Assert.Equal(240, scene.ShuyanHealth.value);
        Assert.Equal(colour, RenderSettings.ambientLight);
    }

    // A carried bomb shows its icon directly (no animator); when a blow makes Shuyan drop it, the
    // icon must go as it does on delivery.
    [Fact]
    public void ADroppedBombLeavesTheCarriedItemsBar()
    {
        using var game = new TestGame(boot: false);
        var scene = CombatScene.WithPieces(game);
        var bombs = CombatScene.Piece<InteractableCarryItem>("Bombs");
        var icon = GameObject.Find("ItemSlot").transform.GetChild(0).gameObject;
        Interact(game, scene, bombs);
        Assert.True(icon.activeSelf);
        scene.Enemy.transform.position = scene.Shuyan.transform.position + Vector3.forward;
        scene.EnemyStrikes(CombatScene.Move(10));
        Assert.Equal(240, scene.ShuyanHealth.value);
        Assert.False(icon.activeSelf);
    }
}
