using System.Linq;
using GameStart;
using HutongGames.PlayMaker;
using HutongGames.PlayMaker.Actions;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Interactables, traps and hazards: the level pieces beside the arena's fight (PiecesScene), and a
// few of the tests' own on CombatScene (the enemy stands idle 8 m ahead). The player taps an object
// and Shuyan runs at it (her locomotion's root motion); in reach, her Animator plays the
// interaction, whose clip's event (InterractObject) acts on it, or her blow.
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

    // The player picks the joystick in the options and walks Shuyan to the bombs, picks the tap to
    // take them (their icon shows in the items bar), walks her to the altar and delivers them there.
    [Fact]
    public void BombsCarriedToTheAltarShowInTheItemsBarUntilDelivered()
    {
        using var game = new TestGame();
        var scene = new PiecesScene(game);
        var altar = PiecesScene.Piece<InteractableCarryItem>("Altar");
        scene.Joystick();
        scene.Walk(-100, 0, 1.35f);
        scene.Walk(0, -100, 0.6f);
        scene.TapInput();
        game.Host.Wait(1f);   // the camera catches up with her
        scene.Tap();
        game.Host.Wait(1.5f);
        Assert.Null(GameObject.Find("Bombs"));
        Assert.NotNull(Host.FindActive("ItemIcon"));

        scene.Joystick();
        scene.Walk(0, 100, 1.05f);
        scene.TapInput();
        game.Host.Wait(1f);
        scene.Tap();
        game.Host.Wait(1.2f);
        Assert.Equal(("1", "/1"), (Text("ItemsDelivered"), Text("ItemsToDeliver")));
        Assert.Null(Host.FindActive("ItemIcon"));
        Assert.Equal(LevelPieces.Altar + Vector3.up, altar.transform.Find("DeliveredBombs(Clone)").position);
    }

    static string Text(string name) { return Host.FindActive(name).GetComponent<Text>().text; }

    // `show` says where the bodies stand on the ground (those with a collider or an Animator, not the
    // UI's): Shuyan where a walk has taken her, and the pieces, so that a player can plan the next walk.
    [Fact]
    public void ShowSaysWhereShuyanAndThePiecesStand()
    {
        using var game = new TestGame();
        var scene = new PiecesScene(game);
        scene.Joystick();
        scene.Walk(-100, 0, 1.35f);
        game.Output.GetStringBuilder().Clear();
        game.Host.Execute("show");
        var lines = game.Output.ToString().Split('\n').Select(l => l.Trim()).ToArray();
        var at = scene.Shuyan.transform.position;
        Assert.InRange(at.x, -6f, -5f);
        Assert.Contains(System.FormattableString.Invariant($"Shuyan state=ArenaIdle at={at.x:0.0},{at.z:0.0}"), lines);
        Assert.Contains("Bombs at=-6.0,-2.0", lines);
        Assert.Contains(lines, l => l.StartsWith("ShuyanHealthBar slider=") && !l.Contains("at="));
    }

    // From the south the block slides 2 m north with her along; pushed again it stops at the
    // blocking volume, its side at the volume's (1.5 m short of the block's start + 4).
    [Fact]
    public void APushedBlockSlidesOneStepAwayFromShuyanWithHerAlongAndAWallStopsIt()
    {
        using var game = new TestGame();
        var scene = new PiecesScene(game);
        var block = PiecesScene.Piece<InteractablePushItem>("Block");
        scene.Stand(LevelPieces.Block + new Vector3(0, 0, -0.4f));
        scene.Tap();
        game.Host.Wait(0.6f);
        Assert.Equal(block.transform, scene.Shuyan.transform.parent);
        game.Host.Wait(2.5f);
        Assert.InRange(block.transform.position.z - LevelPieces.Block.z, 1.8f, 2f);
        Assert.InRange(scene.Shuyan.transform.position.z - LevelPieces.Block.z, 0.8f, 1.2f);
        Assert.Null(scene.Shuyan.transform.parent);

        scene.Use(block);
        game.Host.Wait(2.5f);
        Assert.InRange(block.transform.position.z - LevelPieces.Block.z, 2.45f, 2.6f);
        Assert.Null(scene.Shuyan.transform.parent);
    }

    // Hurt in the fight, Shuyan pulls the lever, which opens the gate through its script, once; the
    // pool heals her.
    [Fact]
    public void TheLeverOpensTheGateOnceAndThePoolHealsShuyan()
    {
        using var game = new TestGame();
        var scene = new PiecesScene(game, fight: true);
        var lever = PiecesScene.Piece<InteractablePressButton>("Lever");
        game.Host.Wait(2f);
        Assert.True(scene.ShuyanHealth.value < 250);
        scene.Use(lever);
        Assert.True(lever.ButtonAnimator.GetBool("Active"));
        Assert.True(PiecesScene.Piece<Animator>("Gate").GetBool("Active"));
        Assert.False(lever.ButtonCollider.enabled);   // no second pull: the tap finds nothing there

        scene.Use(PiecesScene.Piece<Interactable>("HealingPool"));
        Assert.Equal(250, scene.ShuyanHealth.value);
    }

    // Two buttons; pressing A flips B. B then A leaves B up; only B again has both down.
    [Fact]
    public void SolvingTheButtonPuzzleOpensItsDoor()
    {
        using var game = new TestGame();
        var scene = new PiecesScene(game);
        var a = PiecesScene.Piece<InteractablePuzzleButton>("ButtonA");
        var b = PiecesScene.Piece<InteractablePuzzleButton>("ButtonB");
        var door = PiecesScene.Piece<Animator>("PuzzleDoor");
        scene.Use(b);
        scene.Use(a);
        Assert.False(b.ButtonAnimator.GetBool("Active"));
        Assert.False(door.GetBool("Active"));
        scene.Use(b);
        Assert.True(door.GetBool("Active"));
    }

    // The ghost's door trigger opens its door for an enemy (not for Shuyan) and closes it 2 s after
    // he leaves.
    [Fact]
    public void TheDoorOpensForAnEnemyInItsTriggerAndClosesAfterHeLeaves()
    {
        using var game = new TestGame();
        var scene = new PiecesScene(game);
        var door = PiecesScene.Piece<Animator>("GhostDoor");
        var thug = Arena.Current.Enemies[0].transform;
        scene.Shuyan.transform.position = LevelPieces.GhostDoor;
        game.Host.Wait(0.2f);
        Assert.True(Is(door, "Closed"));
        scene.Shuyan.transform.position = LevelPieces.GhostDoor + new Vector3(0, 0, 4);
        thug.position = LevelPieces.GhostDoor;
        game.Host.Wait(0.2f);
        Assert.True(Is(door, "Open"));
        thug.position = new Vector3(0, 0, 8);
        game.Host.Wait(1.7f);
        Assert.True(Is(door, "Open"));
        game.Host.Wait(0.4f);
        Assert.True(Is(door, "Closed"));
    }

    static bool Is(Animator animator, string state) { return animator.GetCurrentAnimatorStateInfo(0).IsTag(state); }

    // The spikes rise for 1 s every 3 s, from 2 s on; Shuyan steps on them while they are down and
    // their blades wound her when they rise.
    [Fact]
    public void TheSpikesRiseOnTheirCycleAndWoundShuyan()
    {
        using var game = new TestGame();
        var scene = new PiecesScene(game);
        var spikes = PiecesScene.Piece<Animator>("SpikeTrap");
        float health = scene.ShuyanHealth.value;
        game.FlagTurns(spikes, "Active", true, 1.7f, 0.3f);
        game.FlagTurns(spikes, "Active", false, 0.8f, 0.3f);
        scene.Shuyan.transform.position = LevelPieces.Spikes;
        game.FlagTurns(spikes, "Active", true, 1.7f, 0.3f);
        Assert.Equal(health - 20, scene.ShuyanHealth.value);
    }

    // The cloud is off for its first 2 s, then on for 3. Inside, Shuyan is poisoned (3 a second, the
    // ticks kept full while she stays); out, the last three ticks land and the indicator goes.
    [Fact]
    public void ThePoisonCloudPoisonsShuyanWhileSheStaysAndForItsDurationAfter()
    {
        using var game = new TestGame();
        var scene = new PiecesScene(game);
        float health = scene.ShuyanHealth.value;
        scene.Shuyan.transform.position = LevelPieces.Poison;
        game.Host.Wait(1.7f);
        Assert.Equal(health, scene.ShuyanHealth.value);
        game.Host.Wait(1.6f);
        Assert.Equal(health - 6, scene.ShuyanHealth.value);
        Assert.NotNull(scene.Shuyan.transform.Find("Poisoned(Clone)"));
        scene.Shuyan.transform.position = LevelPieces.Poison + new Vector3(0, 0, 4);
        game.Host.Wait(3f);
        Assert.Equal(health - 15, scene.ShuyanHealth.value);
        game.Host.Wait(3f);
        Assert.Equal(health - 15, scene.ShuyanHealth.value);
        Assert.Null(scene.Shuyan.transform.Find("Poisoned(Clone)"));
    }

    static Rigidbody Knife() { return GameObject.Find("Knife(Clone)").GetComponent<Rigidbody>(); }

    // The trap aims at a scarecrow out of its reach, silent, until a script turns it on Shuyan, 3 m
    // in front of it: its knife flies at her, with its sound, and strikes for 30.
    [Fact]
    public void TheScriptTurnsTheKnifeTrapOnShuyanAndItsKnifeWoundsHer()
    {
        using var game = new TestGame();
        var scene = new PiecesScene(game);
        var trap = PiecesScene.Piece<ProjectileThrowTrap>("KnifeTrap");
        trap.Target = new GameObject("Scarecrow").transform;
        trap.Target.position = LevelPieces.KnifeTrap + new Vector3(10, 0, 0);
        var sound = trap.GetComponent<AudioSource>();
        sound.Stop();
        sound.loop = true;   // so that a play shows until stopped
        scene.Stand(LevelPieces.KnifeTrap + new Vector3(3, -1, 0));
        float health = scene.ShuyanHealth.value;
        Assert.Null(GameObject.Find("Knife(Clone)"));
        Assert.False(sound.isPlaying);
        Script().Fsm.AddState("Ambush", new SetTargetForProjectileThrowTrap { throwTrap = trap, target = scene.Shuyan.transform });
        game.Host.Wait(0.05f);
        Rigidbody knife = Knife();
        Assert.True(Vector3.Angle(knife.velocity, Vector3.right) < 1 && Mathf.Abs(knife.velocity.magnitude - 12) < 0.01f);
        Assert.True(sound.isPlaying);
        game.Host.Wait(0.3f);
        Assert.Equal(health - 30, scene.ShuyanHealth.value);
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
        Camera.main.transform.position = crate.transform.position + Vector3.up * 10;   // the camera rig has moved on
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
        using var game = new TestGame();
        float ambient = RenderSettings.ambientIntensity;
        Color colour = RenderSettings.ambientLight;
        var baked = LightmapSettings.lightmaps;
        var scene = new PiecesScene(game);
        var torch = PiecesScene.Piece<RelightingTorch>("Torch");
        var lamp = PiecesScene.Piece<Light>("Lighting");
        scene.Stand(LevelPieces.Torch + new Vector3(0, 0, -0.4f));
        scene.Tap();
        game.Host.Wait(0.5f);   // her blow's AttackHit event
        Assert.False(torch.Flames[0].enableEmission);
        Assert.Equal(0, torch.gameObject.layer);   // no longer a target for taps
        Assert.Equal((0.2f, 0f, new Color(0, 0, 0, 0)), (RenderSettings.ambientIntensity, lamp.intensity, RenderSettings.ambientLight));

        game.Host.Wait(3f);
        Assert.True(torch.Flames[0].enableEmission);
        Assert.Equal(LayerMask.NameToLayer("Destructibles"), torch.gameObject.layer);
        game.Host.Wait(3f);
        Assert.Equal((ambient, 1f, colour), (RenderSettings.ambientIntensity, lamp.intensity, RenderSettings.ambientLight));
        Assert.Same(baked, LightmapSettings.lightmaps);   // the bake is back, with no blocking quad to fade
    }

    // Guardian, saved with the upgrades before it (Tranquil Body's +50 health among them), is loaded
    // by the scene manager as it wakes; Shuyan takes the upgrade at her start.
    [Fact]
    public void GuardianTakesATenthOffAnEnemysBlow()
    {
        using var game = new TestGame(boot: false);
        CombatScene.SaveUpgrades(UpgradeSystem.UpgradesList.Guardian);
        var scene = CombatScene.Load(game, 1.2f);
        scene.EnemyStrikes(100);
        Assert.Equal(300 - 90, scene.ShuyanHealth.value, 3);
    }

    // ---- Faults found under the jobs ----

    // A trap facing north (yaw 0) aims at a target a little west (yaw 349): its yaw limits, -45 to
    // 45, must be read around 0, not against the raw 0-360 angle.
    [Fact]
    public void AKnifeTrapFacingNorthAimsAtATargetJustWestOfNorth()
    {
        using var game = new TestGame(boot: false);
        CombatScene.Load(game, 8f, s => LevelPieces.KnifeThrower(new Vector3(1, 1, -5), 0));
        game.Host.Wait(0.1f);
        Assert.True(Vector3.Angle(Knife().velocity, new Vector3(-1, 0, 5)) < 1);
    }

    // Two blind bombs: the second lands in the dark. When the light returns, the room's ambient
    // colour is the scene's again, not the black of the blackout.
    [Fact]
    public void AfterTwoBlindBombsTheLightComesBackAsItWas()
    {
        using var game = new TestGame();
        Color colour = RenderSettings.ambientLight;
        var scene = new PiecesScene(game);
        float health = scene.ShuyanHealth.value;
        var bomb = LevelPieces.Projectile("BlindBomb", EnemyProjectile.ProjectileType.BlindBomb, 5);
        bomb.blindBombEffectDuration = 2;
        for (int i = 0; i < 2; i++)
        {
            Object.Instantiate(bomb, new Vector3(0, 1, 0), Quaternion.identity);   // where it lands
            game.Host.Wait(0.5f);
            Assert.Equal(new Color(0, 0, 0, 0), RenderSettings.ambientLight);
        }
        game.Host.Wait(5f);
        Assert.Equal(health - 10, scene.ShuyanHealth.value);
        Assert.Equal(colour, RenderSettings.ambientLight);
    }

    // A carried bomb shows its icon directly (no animator); when a blow (the spikes') makes Shuyan
    // drop it, the icon must go as it does on delivery.
    [Fact]
    public void ADroppedBombLeavesTheCarriedItemsBar()
    {
        using var game = new TestGame();
        var scene = new PiecesScene(game);
        var icon = GameObject.Find("ItemSlot").transform.GetChild(0).gameObject;
        scene.Use(PiecesScene.Piece<Interactable>("Bombs"));
        Assert.True(icon.activeSelf);
        scene.Stand(LevelPieces.Spikes);
        game.Host.Wait(1.8f);
        Assert.False(icon.activeSelf);
    }
}
