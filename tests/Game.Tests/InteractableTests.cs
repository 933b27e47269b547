using System.Reflection;
using HutongGames.PlayMaker;
using HutongGames.PlayMaker.Actions;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Interactables, traps and hazards on CombatScene (the enemy stands idle 8 m ahead). The player taps
// an object and Shuyan runs at it (her locomotion's root motion); in reach, her Animator plays the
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

    static InteractableCarryItem Carry(string name, Vector3 position, Interactable.ActionTypes action, InventoryTracker inventory)
    {
        var item = Thing<InteractableCarryItem>(name, position);
        item.ActionType = action;
        item.Inventory = inventory;
        return item;
    }

    [Fact]
    public void AFigurineCarriedToTheAltarIsDeliveredAndTheScriptOpensTheDoor()
    {
        using var game = new TestGame(boot: false);
        InventoryTracker inventory = null;
        InteractableCarryItem figurine = null, altar = null;
        Animator door = null;
        var scene = CombatScene.Load(game, 8f, s =>
        {
            inventory = new GameObject("Inventory").AddComponent<InventoryTracker>();
            inventory.MaxPickUpCapacity = inventory.MaxDeliverCapacity = 1;
            inventory.ItemsDeliveredCountText = new GameObject("Delivered").AddComponent<Text>();
            figurine = Carry("Figurine", new Vector3(0, 0, 3), Interactable.ActionTypes.PickUp, inventory);
            figurine.DestroyWhenPickedUp = true;
            altar = Carry("Altar", new Vector3(3, 0, 3), Interactable.ActionTypes.DropOff, inventory);
            altar.TriggerNumber = 2;
            altar.DropObject = EngineHost.CreatePrefab("JadeFigurine");
            altar.DropPositions = new[] { new GameObject("Plinth") };
            altar.DropPositions[0].transform.position = new Vector3(3, 1, 3);
            door = new GameObject("Door").AddComponent<Animator>();
            var fsm = Script().Fsm;
            fsm.AddState("Quest", new TriggerEventOnInteractableItem
            {
                interactableType = Interactable.ActionTypes.DropOff, interactableNumber = 2, eventToTrigger = E("DELIVERED")
            }).AddTransition("DELIVERED", "Open");
            fsm.AddState("Open", new OpenOrCloseDoor { door = door, status = OpenOrCloseDoor.DoorStatus.Open });
        });
        Interact(game, scene, figurine);
        game.Host.Wait(0.3f);
        Assert.True(figurine == null);
        Assert.False(door.GetBool("Active"));

        Interact(game, scene, altar);
        Assert.Equal(("1", true), (inventory.ItemsDeliveredCountText.text, inventory.AreAllItemsDelivered()));
        Assert.Equal(new Vector3(3, 1, 3), altar.transform.Find("JadeFigurine(Clone)").position);
        Assert.True(door.GetBool("Active"));
    }

    [Fact]
    public void APushedBlockSlidesOneStepAwayFromShuyanWithHerAlongAndAWallStopsIt()
    {
        using var game = new TestGame(boot: false);
        InteractablePushItem block = null;
        var scene = CombatScene.Load(game, 8f, s =>
        {
            block = Thing<InteractablePushItem>("Block", new Vector3(0, 0, 3));
            block.ActionType = Interactable.ActionTypes.PushItem;
            block.Z_PositiveDistance = block.X_PositiveDistance = 2;
            block.gameObject.AddComponent<Rigidbody>().isKinematic = true;
            Thing<BoxCollider>("Wall", new Vector3(2.5f, 0, 5), "BlockingVolumes").isTrigger = true;
        });
        Interact(game, scene, block);
        Assert.Equal(block.transform, scene.Shuyan.transform.parent);
        game.Host.Wait(2.5f);
        Assert.InRange(block.transform.position.z, 4.8f, 5f);
        Assert.InRange(scene.Shuyan.transform.position.z, 3.8f, 4.2f);
        Assert.Null(scene.Shuyan.transform.parent);
        Assert.True(scene.ShuyanAnimator.GetBool("InterractFinished"));

        // From the side, toward the wall: the block stops where it meets it.
        scene.Shuyan.transform.position = new Vector3(-2, 0, 5);
        Interact(game, scene, block);
        game.Host.Wait(2.5f);
        Assert.InRange(block.transform.position.x, 1.45f, 1.6f);   // its side at the wall's, 2
        Assert.Null(scene.Shuyan.transform.parent);
    }

    [Fact]
    public void TheSwitchOpensTheGateOnceAndThePoolBeyondHealsShuyan()
    {
        using var game = new TestGame(boot: false);
        InteractablePressButton lever = null;
        InteractableHealingPool pool = null;
        Animator gate = null;
        var scene = CombatScene.Load(game, 1.2f, s =>
        {
            lever = Thing<InteractablePressButton>("Lever", new Vector3(-3, 0, 0));
            lever.ActionType = Interactable.ActionTypes.PressButton;
            lever.ButtonCollider = lever.GetComponent<Collider>();
            lever.ButtonAnimator = lever.gameObject.AddComponent<Animator>();
            lever.SwitchNumber = 5;
            pool = Thing<InteractableHealingPool>("Pool", new Vector3(-3, 0, -3));
            pool.ActionType = Interactable.ActionTypes.HealingPool;
            gate = new GameObject("Gate").AddComponent<Animator>();
            var fsm = Script().Fsm;
            fsm.AddState("Closed", new TriggerEventOnInteractableButtonPressed { switchNumber = 5, eventToTrigger = E("PULLED") })
                .AddTransition("PULLED", "Open");
            fsm.AddState("Open", new OpenOrCloseDoor { door = gate, status = OpenOrCloseDoor.DoorStatus.Open });
        });
        scene.EnemyStrikes(CombatScene.Move(100));
        Assert.Equal(150, scene.ShuyanHealth.value);

        Interact(game, scene, lever);
        Assert.True(lever.ButtonAnimator.GetBool("Active"));
        Assert.True(gate.GetBool("Active"));
        Assert.False(lever.ButtonCollider.enabled);   // no second pull: the tap finds nothing there

        Interact(game, scene, pool);
        game.Host.Frame();
        Assert.Equal(250, scene.ShuyanHealth.value);
    }

    // Three buttons; pressing the left one flips the middle one. The middle starts pressed, so
    // right then left leaves it up, and only pressing it last has all three down.
    [Fact]
    public void SolvingTheButtonPuzzleOpensItsDoorAndTellsTheScript()
    {
        using var game = new TestGame(boot: false);
        var buttons = new InteractablePuzzleButton[3];
        Animator door = null;
        PlayMakerFSM script = null;
        var scene = CombatScene.Load(game, 8f, s =>
        {
            door = new GameObject("Door").AddComponent<Animator>();
            for (int i = 0; i < 3; i++)
            {
                var b = buttons[i] = Thing<InteractablePuzzleButton>("Button" + i, new Vector3(2 * i - 2, 0, 3));
                b.ActionType = Interactable.ActionTypes.PressButton;
                b.ButtonCollider = b.GetComponent<Collider>();
                b.ButtonAnimator = b.gameObject.AddComponent<Animator>();
                b.CheckPuzzleSolve = true;
                b.CheckTargets = buttons;
                b.TargetAnimator = door;
                b.SwitchNumber = 7;
            }
            buttons[1].StartState = InteractablePuzzleButton.StartStates.Pressed;
            buttons[0].InvertTargets = new[] { buttons[1] };
            script = Script();
            script.Fsm.AddState("Puzzle", new TriggerEventOnInteractableButtonPressed { switchNumber = 7, eventToTrigger = E("SOLVED") })
                .AddTransition("SOLVED", "Solved");
            script.Fsm.AddState("Solved");
        });
        Interact(game, scene, buttons[2]);
        Interact(game, scene, buttons[0]);
        Assert.False(buttons[1].ButtonAnimator.GetBool("Active"));
        Assert.False(door.GetBool("Active"));
        Interact(game, scene, buttons[1]);
        Assert.True(door.GetBool("Active"));
        Assert.Equal("Solved", script.ActiveStateName);
    }

    // The door's trigger opens it for an enemy (not for Shuyan) and closes it 2 s after he leaves.
    [Fact]
    public void TheDoorOpensForAnEnemyInItsTriggerAndClosesAfterHeLeaves()
    {
        using var game = new TestGame(boot: false);
        Animator door = null;
        var scene = CombatScene.Load(game, 8f, s =>
        {
            var trigger = Thing<OpenDoorTrigger>("DoorTrigger", new Vector3(0, 0, 3), "Default");
            trigger.GetComponent<Collider>().isTrigger = true;
            trigger.doorAnimator = door = new GameObject("Door").AddComponent<Animator>();
            trigger.closeDoorAfterTime = 2;
        });
        scene.Shuyan.transform.position = new Vector3(0, 0, 3);
        game.Host.Wait(0.2f);
        Assert.False(door.GetBool("OpenDoorTrigger"));
        scene.Shuyan.transform.position = Vector3.zero;
        scene.Enemy.transform.position = new Vector3(0, 0, 3);
        game.Host.Wait(0.2f);
        Assert.True(door.GetBool("OpenDoorTrigger"));
        scene.Enemy.transform.position = new Vector3(0, 0, 8);
        game.FlagTurns(door, "CloseDoorTrigger", true, 1.7f, 0.4f);
    }

    [Fact]
    public void SpikesRiseUnderShuyanAfterTheirDelayAndSinkASecondAfterSheLeaves()
    {
        using var game = new TestGame(boot: false);
        Animator spikes = null;
        var scene = CombatScene.Load(game, 8f, s =>
        {
            var trap = Thing<SpikeTrap>("Spikes", new Vector3(0, 0, 3), "Default");
            trap.DelayTime = 0.5f;
            trap.GetComponent<Collider>().isTrigger = true;
            spikes = trap.gameObject.AddComponent<Animator>();
        });
        scene.Shuyan.transform.position = new Vector3(0, 0, 3);
        game.FlagTurns(spikes, "Active", true, 0.4f);
        scene.Shuyan.transform.position = Vector3.zero;
        game.FlagTurns(spikes, "Active", false, 0.9f);
    }

    // The cloud is off for its first half second, then on. Inside, Shuyan is poisoned (3 a second,
    // the ticks kept full while she stays); out, the last three ticks land and the indicator goes.
    [Fact]
    public void ThePoisonCloudPoisonsShuyanWhileSheStaysAndForItsDurationAfter()
    {
        using var game = new TestGame(boot: false);
        var scene = CombatScene.Load(game, 8f, s =>
        {
            GameObject.Find("FeedbackManager").GetComponent<FeedbackManager>().PoisonedIndicator = EngineHost.CreatePrefab("Poisoned");
            var cloud = Thing<DamageOverTimeArea>("PoisonCloud", new Vector3(0, 0, 3), "Default");
            cloud.AreaCollider = cloud.GetComponent<Collider>();
            cloud.AreaCollider.isTrigger = true;
            cloud.Type = Debuff.DebuffTypes.StatuePoision;
            cloud.DisabledTimeDuration = 0.5f;
            cloud.EnabledTimeDuration = 100;
            (cloud.Duration, cloud.TickCount, cloud.TotalDamage) = (3, 3, 9);
        });
        scene.Shuyan.transform.position = new Vector3(0, 0, 3);
        game.Host.Wait(0.4f);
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

    // A knife trap at the muzzle's place and yaw, firing once after half a second; the knife flies
    // (the test carries it along its velocity, nothing integrates it here) and strikes for 30.
    static ProjectileThrowTrap KnifeTrap(Vector3 position, float yaw)
    {
        var trap = new GameObject("KnifeTrap").AddComponent<ProjectileThrowTrap>();
        trap.transform.position = position;
        trap.transform.rotation = Quaternion.Euler(0, yaw, 0);
        trap.Muzzle = trap.transform;
        trap.ProjectileShootType = ProjectileThrowTrap.ShootType.ShootAtTarget;
        trap.StartDelay = 0.5f;
        trap.AttackCooldown = 10;
        var knife = EngineHost.CreatePrefab("Knife");
        knife.AddComponent<Rigidbody>();
        knife.AddComponent<SphereCollider>().isTrigger = true;
        trap.ProjectilePrefab = knife.AddComponent<EnemyProjectile>();
        trap.ProjectilePrefab.projectileType = EnemyProjectile.ProjectileType.Knife;
        trap.ProjectilePrefab.RangedAttackMove = CombatScene.Move(30);
        return trap;
    }

    static Rigidbody Knife() { return GameObject.Find("Knife(Clone)").GetComponent<Rigidbody>(); }

    [Fact]
    public void TheScriptTurnsTheKnifeTrapOnShuyanAndItsKnifeWoundsHer()
    {
        using var game = new TestGame(boot: false);
        var scene = CombatScene.Load(game, 8f, s =>
        {
            var trap = KnifeTrap(new Vector3(0, 1, 6), 180);
            trap.Target = new GameObject("Scarecrow").transform;
            trap.Target.position = new Vector3(3, 0, 3);
            Script().Fsm.AddState("Ambush", new SetTargetForProjectileThrowTrap { throwTrap = trap, target = s.Shuyan.transform });
        });
        game.Host.Wait(0.6f);
        Rigidbody knife = Knife();
        Assert.True(Vector3.Angle(knife.velocity, new Vector3(0, 0, -1)) < 1 && Mathf.Abs(knife.velocity.magnitude - 12) < 0.01f);
        knife.transform.position = new Vector3(0, 1, 0);
        game.Host.Frame();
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

    // The room's lighting: a lamp at 1 and AmbientLightSwitch's serialized lists as the scene holds them.
    static Light Lighting()
    {
        var lighting = new GameObject("Lighting").AddComponent<AmbientLightSwitch>();
        lighting.AmbientIntensityInDark = 0.2f;
        var lamp = lighting.gameObject.AddComponent<Light>();
        foreach (var (field, value) in new (string, object)[] {
            ("Lights", new[] { lamp }), ("lightIntensities", new[] { 1f }), ("objectsToToggle", new GameObject[0]) })
            typeof(AmbientLightSwitch).GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(lighting, value);
        return lamp;
    }

    // The torch's event: 0 when it goes out, 1 when it relights.
    static FsmStateAction Torch(int number)
    {
        return new TriggerEventOnInteractableItem
        {
            interactableType = Interactable.ActionTypes.PushItem, interactableNumber = number, eventToTrigger = E("TORCH")
        };
    }

    // Shuyan's blow puts the torch out; the script darkens the room until it relights by itself.
    [Fact]
    public void AStruckTorchGoesOutDarkeningTheRoomUntilItRelights()
    {
        using var game = new TestGame(boot: false);
        float ambient = RenderSettings.ambientIntensity;
        Color colour = RenderSettings.ambientLight;
        RelightingTorch torch = null;
        Light lamp = null;
        var scene = CombatScene.Load(game, 8f, s =>
        {
            torch = Thing<RelightingTorch>("Torch", new Vector3(0, 0, 3), "Destructibles");
            torch.Flames = new[] { torch.gameObject.AddComponent<ParticleSystem>() };
            torch.RetriggerTime = 3;
            lamp = Lighting();
            var fsm = Script().Fsm;
            fsm.AddState("Lit", Torch(0)).AddTransition("TORCH", "Dark");
            fsm.AddState("Dark", new ToggleAmbientLight { lightStatus = ToggleAmbientLight.LightStatus.SwitchOff }, Torch(1))
                .AddTransition("TORCH", "Relit");
            fsm.AddState("Relit", new ToggleAmbientLight { lightStatus = ToggleAmbientLight.LightStatus.SwitchOn });
        });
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
        CombatScene.Load(game, 8f, s => KnifeTrap(new Vector3(1, 1, -5), 0));
        game.Host.Wait(0.6f);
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
        var scene = CombatScene.Load(game, 8f, s =>
        {
            Lighting();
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
        InteractableCarryItem bombs = null;
        GameObject icon = null;
        var scene = CombatScene.Load(game, 8f, s =>
        {
            var inventory = new GameObject("Inventory").AddComponent<InventoryTracker>();
            inventory.MaxPickUpCapacity = 1;
            var slot = new GameObject("Slot").AddComponent<Animator>();
            inventory.ItemsPickedUpAnimators = new[] { slot };
            icon = new GameObject("Icon");
            icon.transform.SetParent(slot.transform, false);
            icon.AddComponent<Image>();
            icon.SetActive(false);
            bombs = Carry("Bombs", new Vector3(0, 0, 3), Interactable.ActionTypes.PickUp, inventory);
            bombs.ItemType = InteractableCarryItem.CarryItemType.Bomb;
        });
        Interact(game, scene, bombs);
        Assert.True(icon.activeSelf);
        scene.Enemy.transform.position = scene.Shuyan.transform.position + Vector3.forward;
        scene.EnemyStrikes(CombatScene.Move(10));
        Assert.Equal(240, scene.ShuyanHealth.value);
        Assert.False(icon.activeSelf);
    }
}
