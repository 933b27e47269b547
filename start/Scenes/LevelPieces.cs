// The level pieces a story level's scene file holds beside its fight, one of each, in a court round
// the arena's ring: the bombs to carry to the altar with the items bar, a block to push, a lever and
// a button puzzle with their doors, the healing pool, the spike and knife traps and a poison cloud,
// the torch and the room's light, the trigger areas and the fading wall, the tutorial prompts, the
// training dummy and the ghost with its spell bar. Each piece's script is an FSM of its own.
using System.Collections.Generic;
using System.Reflection;
using HutongGames.PlayMaker;
using UnityEngine;
using UnityEngine.UI;

namespace GameStart
{
    public static class LevelPieces
    {
        // Where the pieces stand (y 0 is the floor), round the fight's ring (4 m each way from Shuyan's
        // start). Interactables are tapped where Shuyan stands, so their colliders reach round the spot
        // she walks to.
        public static readonly Vector3 Bombs = new Vector3(-6, 0, -2), Altar = new Vector3(-6, 0, 2),
            Lever = new Vector3(-10, 0, -2), Gate = new Vector3(-10, 0, 0), Pool = new Vector3(-10, 0, 2),
            ButtonA = new Vector3(-14, 0, -2), ButtonB = new Vector3(-14, 0, 2), PuzzleDoor = new Vector3(-14, 0, 0),
            Torch = new Vector3(-18, 0, 4), Block = new Vector3(-18, 0, -4), Spikes = new Vector3(-6, 0, -8),
            Poison = new Vector3(-12, 0, -8), KnifeTrap = new Vector3(-18, 1, -8), Dummy = new Vector3(8, 0, -4),
            Prompt = new Vector3(8, 0, -2), Ghost = new Vector3(8, 0, -10), GhostDoor = new Vector3(12, 0, -10), Spell = new Vector3(8, 0, -7);

        // The numbers the pieces send with their events, each its own: a script waiting for a switch
        // hears any piece's event of its number, and the torch sends 0 (out) and 1 (lit). The areas'.
        public const int LeverSwitch = 11, PuzzleSwitch = 12, AltarNumber = 13, BlockNumber = 14, BombsNumber = 15,
            PromptArea = 1, SpellArea = 2, CourtArea = 3, RingArea = 4;

        // The arena gives Shuyan, the HUD (which gets the items bar, the tutorial UI and the spell bar)
        // and the fight's enemies.
        public static void Add(Arena arena)
        {
            var hud = arena.Hud.transform;
            Items(hud);
            Doors();
            Thing<InteractableHealingPool>("HealingPool", Pool, "Interactables", new Vector3(1.6f, 0.4f, 1.6f)).ActionType =
                Interactable.ActionTypes.HealingPool;
            PushBlock();
            Traps();
            Lights();
            InputPrompts(arena.FocusHud);
            Tutorial(arena.Shuyan, hud);
            TrainingDummy();
            SpecialEnemy(hud);
            Court(arena.Enemies.ToArray());
        }

        // The fight keeps to its ring: the court round it is four trigger areas, and the court's script
        // holds the fight's enemies while Shuyan is out there and lets them go when she is back in the
        // ring. The areas lie low on the floor, under a thrown knife's flight.
        static void Court(EnemyBase[] fight)
        {
            Thing<TriggerArea>("Ring", Vector3.zero, "Ignore Raycast", new Vector3(8, 1, 8), true).UseOnceOnly = false;
            foreach (var (name, at, size) in new[] {
                ("CourtWest", new Vector3(-12, 0, 0), new Vector3(16, 1, 40)), ("CourtEast", new Vector3(12, 0, 0), new Vector3(16, 1, 40)),
                ("CourtNorth", new Vector3(0, 0, 12), new Vector3(8, 1, 16)), ("CourtSouth", new Vector3(0, 0, -12), new Vector3(8, 1, 16)) })
            {
                var court = Thing<TriggerArea>(name, at, "Ignore Raycast", size, true);
                court.TriggerNo = CourtArea;
                court.UseOnceOnly = false;
            }
            GameObject.Find("Ring").GetComponent<TriggerArea>().TriggerNo = RingArea;
            var fsm = Script("CourtScript");
            FsmStateAction Entered(int area, string e) => new TriggerEventOnTriggerAreaEntered { triggerNumber = area, eventToTrigger = E(e) };
            fsm.AddState("Fight", Entered(CourtArea, "AWAY")).AddTransition("AWAY", "Hold");
            fsm.AddState("Hold", new ToggleEnemyArenaAI { enemies = fight }, Entered(RingArea, "BACK")).AddTransition("BACK", "Back");
            fsm.AddState("Back", new ToggleEnemyArenaAI { enableAI = true, enableMovement = true, enemies = fight }, Entered(CourtArea, "AWAY"))
                .AddTransition("AWAY", "Hold");
        }

        // An object with a box collider of that size, on a layer, where the scene file puts it. Trigger
        // volumes sit on Ignore Raycast, so a tap goes through them to the floor or a piece.
        static T Thing<T>(string name, Vector3 position, string layer, Vector3 size, bool trigger = false) where T : Component
        {
            var go = new GameObject(name) { layer = LayerMask.NameToLayer(layer) };
            go.transform.position = position;
            var box = go.AddComponent<BoxCollider>();
            box.size = size;
            box.isTrigger = trigger;
            return box as T ?? go.AddComponent<T>();
        }

        static Fsm Script(string name) { return Arena.Current.AddScript(name).Fsm; }

        static FsmEvent E(string name) { return new FsmEvent(name); }

        // The bombs to carry to the altar, and the items bar on the HUD: one slot whose icon shows a
        // carried bomb (bombs show it directly, without the slot's animation), the delivered count.
        static void Items(Transform hud)
        {
            var bar = Ui.Node("ItemsBar", hud);
            var inventory = bar.AddComponent<InventoryTracker>();
            inventory.MaxPickUpCapacity = inventory.MaxDeliverCapacity = 1;
            inventory.ItemsCountObject = Ui.Node("ItemsCount", bar.transform);
            inventory.ItemsDeliveredCountText = Ui.Label("ItemsDelivered", inventory.ItemsCountObject.transform);
            inventory.TotalItemsToDeliverText = Ui.Label("ItemsToDeliver", inventory.ItemsCountObject.transform);
            var slot = Ui.Node("ItemSlot", bar.transform).AddComponent<Animator>();
            Ui.Image("ItemIcon", slot.transform).gameObject.SetActive(false);
            inventory.ItemsPickedUpAnimators = new[] { slot };
            inventory.Initialize(1);

            var bombs = Thing<InteractableCarryItem>("Bombs", Bombs, "Interactables", new Vector3(1.6f, 0.6f, 1.6f));
            bombs.ActionType = Interactable.ActionTypes.PickUp;
            bombs.ItemType = InteractableCarryItem.CarryItemType.Bomb;
            bombs.Inventory = inventory;
            bombs.DestroyWhenPickedUp = true;
            bombs.TriggerNumber = BombsNumber;
            var altar = Thing<InteractableCarryItem>("Altar", Altar, "Interactables", new Vector3(1.6f, 1, 1.6f));
            altar.ActionType = Interactable.ActionTypes.DropOff;
            altar.Inventory = inventory;
            altar.TriggerNumber = AltarNumber;
            altar.DropObject = EngineHost.CreatePrefab("DeliveredBombs");
            var plinth = new GameObject("Plinth");
            plinth.transform.SetParent(altar.transform, false);
            plinth.transform.localPosition = Vector3.up;
            altar.DropPositions = new[] { plinth };
        }

        // A block she pushes 2 m along an axis away from her, which stops at a blocking volume 3 m north.
        static void PushBlock()
        {
            var block = Thing<InteractablePushItem>("Block", Block, "Interactables", Vector3.one);
            block.ActionType = Interactable.ActionTypes.PushItem;
            block.TriggerNumber = BlockNumber;
            block.Z_PositiveDistance = block.Z_NegativeeDistance = block.X_PositiveDistance = block.X_NegativeDistance = 2;
            block.gameObject.AddComponent<Rigidbody>().isKinematic = true;
            Thing<BoxCollider>("BlockStop", Block + new Vector3(0, 0, 3.5f), "BlockingVolumes", new Vector3(4, 1, 1), true);
        }

        // A door as its animator holds it: "Active" open.
        static Animator Door(string name, Vector3 position)
        {
            var door = new GameObject(name).AddComponent<Animator>();
            door.transform.position = position;
            door.runtimeAnimatorController = Controllers.TwoStates("Closed", "Open");
            return door;
        }

        static T Button<T>(string name, Vector3 position) where T : Interactable
        {
            var button = Thing<T>(name, position, "Interactables", new Vector3(1.6f, 0.4f, 1.6f));
            button.ActionType = Interactable.ActionTypes.PressButton;
            button.gameObject.AddComponent<Animator>().runtimeAnimatorController = Controllers.TwoStates("Up", "Pressed");
            return button;
        }

        // The lever, whose pull the gate's script answers; the two-button puzzle, which opens its door
        // when both are down (pressing A lifts B); the wall by the puzzle fading while she is there.
        static void Doors()
        {
            var lever = Button<InteractablePressButton>("Lever", Lever);
            lever.ButtonCollider = lever.GetComponent<Collider>();
            lever.ButtonAnimator = lever.GetComponent<Animator>();
            lever.SwitchNumber = LeverSwitch;
            var gate = Door("Gate", Gate);
            var fsm = Script("GateScript");
            fsm.AddState("Closed", new TriggerEventOnInteractableButtonPressed { switchNumber = LeverSwitch, eventToTrigger = E("PULLED") })
                .AddTransition("PULLED", "Open");
            fsm.AddState("Open", new OpenOrCloseDoor { door = gate, status = OpenOrCloseDoor.DoorStatus.Open });

            var buttons = new[] { Button<InteractablePuzzleButton>("ButtonA", ButtonA), Button<InteractablePuzzleButton>("ButtonB", ButtonB) };
            var door = Door("PuzzleDoor", PuzzleDoor);
            foreach (var b in buttons)
            {
                b.ButtonCollider = b.GetComponent<Collider>();
                b.ButtonAnimator = b.GetComponent<Animator>();
                b.CheckPuzzleSolve = true;
                b.CheckTargets = buttons;
                b.TargetAnimator = door;
                b.SwitchNumber = PuzzleSwitch;
            }
            buttons[0].InvertTargets = new[] { buttons[1] };

            var wall = Thing<Trigger_Wall>("PuzzleWallTrigger", PuzzleDoor, "Ignore Raycast", new Vector3(3, 2, 6), true);
            wall.WallFadeGrp = new GameObject("PuzzleWall");
            wall.WallFadeGrp.transform.position = PuzzleDoor + new Vector3(-2, 0, 0);
            var panel = new GameObject("WallPanel");
            panel.transform.SetParent(wall.WallFadeGrp.transform, false);
            panel.AddComponent<Animator>().runtimeAnimatorController = Controllers.TwoStates("Solid", "Faded", "FadeDown", "FadeUp");
        }

        // The spikes rise and sink on their cycle (1 s up, 2 s down), their blades hurting on the same
        // cycle; the poison cloud is on 3 s, off 2 s; the knife trap throws at Shuyan when she comes
        // within 4 m in front of it.
        static void Traps()
        {
            var spikes = Thing<SpikeTrap>("SpikeTrap", Spikes, "Ignore Raycast", new Vector3(2, 0.5f, 2), true);
            spikes.gameObject.AddComponent<Animator>().runtimeAnimatorController = Controllers.TwoStates("Down", "Up");
            spikes.ActionType = SpikeTrap.ActionTypes.TimeBased;
            spikes.TimeBased_IntroTime = spikes.TimeBased_DelayTime = 2;
            spikes.TimeBased_ActiveTime = 1;
            var blades = Damage("SpikeBlades", Spikes, Debuff.DebuffTypes.SpikeDamage, 1, 2);
            blades.transform.SetParent(spikes.transform, true);
            (blades.Duration, blades.TickCount, blades.TotalDamage) = (1, 1, 20);

            var cloud = Damage("PoisonCloud", Poison, Debuff.DebuffTypes.StatuePoision, 3, 2);
            cloud.PoisonEffect = cloud.gameObject.AddComponent<ParticleSystem>();
            (cloud.Duration, cloud.TickCount, cloud.TotalDamage) = (3, 3, 9);
            Object.FindObjectOfType<FeedbackManager>().PoisonedIndicator = EngineHost.CreatePrefab("Poisoned");

            KnifeThrower(KnifeTrap, 90).ShootingRange = 4;
        }

        // A knife trap at the muzzle's place and yaw, throwing at Shuyan (its target unless one is
        // set) every 2 s while she is in its reach, with the sound of a throw.
        public static ProjectileThrowTrap KnifeThrower(Vector3 position, float yaw)
        {
            var trap = new GameObject("KnifeTrap").AddComponent<ProjectileThrowTrap>();
            trap.gameObject.AddComponent<AudioSource>();
            trap.transform.position = position;
            trap.transform.rotation = Quaternion.Euler(0, yaw, 0);
            trap.Muzzle = trap.transform;
            trap.ProjectileShootType = ProjectileThrowTrap.ShootType.ShootAtTarget;
            trap.AttackCooldown = 2;
            trap.ProjectilePrefab = Projectile("Knife", EnemyProjectile.ProjectileType.Knife, 30);
            trap.ProjectilePrefab.GetComponent<Rigidbody>().useGravity = false;
            trap.ProjectilePrefab.GetComponent<SphereCollider>().radius = 0.2f;
            return trap;
        }

        // A projectile's prefab as a trap or a thrower holds it: a trigger sphere on a body, and its blow.
        public static EnemyProjectile Projectile(string name, EnemyProjectile.ProjectileType type, float damage)
        {
            var prefab = EngineHost.CreatePrefab(name);
            prefab.AddComponent<Rigidbody>();
            prefab.AddComponent<SphereCollider>().isTrigger = true;
            var projectile = prefab.AddComponent<EnemyProjectile>();
            projectile.projectileType = type;
            projectile.RangedAttackMove = Move(damage);
            return projectile;
        }

        static DamageOverTimeArea Damage(string name, Vector3 position, Debuff.DebuffTypes type, float on, float off)
        {
            var area = Thing<DamageOverTimeArea>(name, position, "Ignore Raycast", new Vector3(2, 1, 2), true);
            area.AreaCollider = area.GetComponent<Collider>();
            area.Type = type;
            area.EnabledTimeDuration = on;
            area.DisabledTimeDuration = off;
            return area;
        }

        public static ArenaAttackMove Move(float damage)
        {
            var move = ScriptableObject.CreateInstance<ArenaAttackMove>();
            move.Damage = damage;
            move.AttackPriority = 1;
            return move;
        }

        // The torch Shuyan can strike out; the room's lighting (a lamp at 1), which the torch's script
        // darkens while it is out and lights again when it relights 3 s later.
        static void Lights()
        {
            var torch = Thing<RelightingTorch>("Torch", Torch, "Destructibles", new Vector3(1.6f, 2, 1.6f));
            torch.Flames = new[] { torch.gameObject.AddComponent<ParticleSystem>() };
            torch.RetriggerTime = 3;

            var lighting = new GameObject("Lighting").AddComponent<AmbientLightSwitch>();
            lighting.AmbientIntensityInDark = 0.2f;
            // The lamp's glow shows in the light, the gloom in the dark.
            lighting.EffectsInLight = new[] { new GameObject("Lamplight") };
            lighting.EffectsInDark = new[] { new GameObject("Gloom") };
            lighting.EffectsInDark[0].SetActive(false);
            var lamp = lighting.gameObject.AddComponent<Light>();
            // AmbientLightSwitch's serialized private lists, as the scene holds them.
            foreach (var (field, value) in new (string, object)[] {
                ("Lights", new[] { lamp }), ("lightIntensities", new[] { 1f }), ("objectsToToggle", new GameObject[0]) })
                typeof(AmbientLightSwitch).GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(lighting, value);

            // The torch's event: 0 when it goes out, 1 when it relights.
            FsmStateAction Flame(int number) => new TriggerEventOnInteractableItem
            {
                interactableType = Interactable.ActionTypes.PushItem, interactableNumber = number, eventToTrigger = E("TORCH")
            };
            var fsm = Script("TorchScript");
            fsm.AddState("Lit", Flame(0)).AddTransition("TORCH", "Dark");
            fsm.AddState("Dark", new ToggleAmbientLight { lightStatus = ToggleAmbientLight.LightStatus.SwitchOff }, Flame(1))
                .AddTransition("TORCH", "Relit");
            fsm.AddState("Relit", new ToggleAmbientLight { lightStatus = ToggleAmbientLight.LightStatus.SwitchOn },
                new WaitForTick { Ticks = 1, eventToTrigger = E("LIT") })
                .AddTransition("LIT", "Lit");
        }

        // The tutorial UI on the HUD, which the tutorial actions find: text box, info icon, dark
        // overlay, drill timer.
        public static TutorialUIController TutorialCanvas(Transform hud)
        {
            var canvas = Ui.Node("TutorialCanvas", hud);
            var ui = canvas.AddComponent<TutorialUIController>();
            ui.tutorialTextLayoutObj = Ui.Node("TutorialBox", canvas.transform);
            ui.tutorialText = Ui.Label("TutorialText", ui.tutorialTextLayoutObj.transform);
            ui.tutorialIconObj = Ui.Node("InfoIcon", ui.tutorialTextLayoutObj.transform);
            ui.tutorialBackground = Ui.Node("Overlay", canvas.transform);
            ui.TimerText = Ui.Label("TimerText", canvas.transform);
            ui.TimerText.gameObject.SetActive(false);
            return ui;
        }

        // The focus HUD's input prompts, hidden until ShowFocusInputTutorialUI lights one with its text:
        // block, strike high, strike low.
        public static void InputPrompts(FocusHUDController hud)
        {
            hud.BlockUI = (hud.BlockUIText = Ui.Label("BlockUI", hud.transform)).gameObject;
            hud.AttackHighUI = (hud.AttackHighUIText = Ui.Label("AttackHighUI", hud.transform)).gameObject;
            hud.AttackLowUI = (hud.AttackLowUIText = Ui.Label("AttackLowUI", hud.transform)).gameObject;
            foreach (var prompt in new[] { hud.BlockUI, hud.AttackHighUI, hud.AttackLowUI }) prompt.SetActive(false);
        }

        // The prompts the tutorial script shows when Shuyan comes to the dummy: swipe to greet, with the
        // swipe hint from her to the dummy and the icon on it, until she greets; then the focus HUD's
        // block prompt, until she blocks.
        static void Tutorial(GameObject shuyan, Transform hud)
        {
            TutorialCanvas(hud);
            Thing<TriggerArea>("PromptArea", Prompt, "Ignore Raycast", new Vector3(2, 2, 2), true).TriggerNo = PromptArea;
            var hint = EngineHost.CreatePrefab("SwipeHint");
            hint.AddComponent<RectTransform>();
            hint.AddComponent<TutorialSwipeUI>();
            var icon = EngineHost.CreatePrefab("GreetIcon");
            icon.AddComponent<RectTransform>();
            var dummy = new GameObject("DummySpot");
            dummy.transform.position = Dummy;
            var fsm = Script("TutorialScript");
            fsm.AddState("Wait", new TriggerEventOnTriggerAreaEntered { triggerNumber = PromptArea, eventToTrigger = E("ARRIVED") })
                .AddTransition("ARRIVED", "Greet");
            fsm.AddState("Greet", new ShowTutorialText { Text = "Swipe toward the dummy to greet it" },
                new ShowTutorialSwipe { tutorialPrefab = hint, swipeStartObject = shuyan, swipeEndObject = dummy },
                new ShowTutorialIcon { TutorialIconPrefab = icon, TargetObject = dummy, showDarkOverlay = false },
                new TriggerEventOnArenaAttack { EventToTrigger = E("GREETED"), Greets = 1 }).AddTransition("GREETED", "Block");
            fsm.AddState("Block", new ShowFocusInputTutorialUI { Action = ShowFocusInputTutorialUI.ActionType.Block, TutorialText = "Hold to block" },
                new TriggerEventOnArenaAttack { EventToTrigger = E("BLOCKED"), Blocks = 1 }).AddTransition("BLOCKED", "Done");
            fsm.AddState("Done", new HideFocusInputTutorialUI());
        }

        // The training dummy, sparring on its own at every difficulty: one hook after its opening pause,
        // again after each 3 s cooldown.
        static void TrainingDummy()
        {
            var go = new GameObject("TrainingDummy");
            go.transform.position = Dummy;
            go.AddComponent<Animator>().runtimeAnimatorController = Controllers.Dummy();
            var pattern = new FocusAttackPattern();
            pattern.Attacks.Add(new FocusAttackPatternElement { AttakType = FocusAttackTypes.Thug_Hook_HeadLeft });
            var decision = new FocusAttackDecision();
            decision.AttackPatterns.Add(pattern);
            var tunables = go.AddComponent<EnemyTunablesComponent>();
            foreach (var t in new[] { tunables.EasyTunables, tunables.NormalTunables, tunables.HardTunables })
                t.FocusAttackDecisions = new[] { decision };
            var dummy = go.AddComponent<DummyFighterController>();
            dummy.CooldownAfterPatternMin = dummy.CooldownAfterPatternMax = 3;
        }

        // The ghost, an enemy kept out of the level's waves (it stands apart from the fight): it turns
        // ethereal for 1.5 s every 3 s, and after 4 s teleports into its door's trigger, which opens the
        // door for it. When Shuyan comes near, the spell script shows its spell bar and drains it for 3 s.
        static void SpecialEnemy(Transform hud)
        {
            var body = LevelParts.Fighter(new GameObject("Ghost"), "Enemies", Ghost, 0);
            LevelParts.EnemyParts(body, 0).Type = EnemyType.NoRegister;
            var ghost = body.AddComponent<GhostGuer>();
            ghost.minChangeTime = ghost.maxChangeTime = 3;
            ghost.etherealWeight = 0.5f;
            ghost.minTeleportTime = ghost.maxTeleportTime = 4;
            ghost.Collider = body.GetComponent<Collider>();
            ghost.ghostMaterial = new Material(Shader.Find("Ghost"));
            var point = new GameObject("GhostPoint");
            point.transform.position = GhostDoor;
            ghost.teleports = new List<GameObject> { point };
            var trigger = Thing<OpenDoorTrigger>("GhostDoorTrigger", GhostDoor, "Ignore Raycast", new Vector3(2, 2, 2), true);
            trigger.doorAnimator = Door("GhostDoor", GhostDoor + new Vector3(2, 0, 0));
            trigger.doorAnimator.runtimeAnimatorController = Controllers.TwoStates("Closed", "Open", "OpenDoorTrigger", "CloseDoorTrigger");
            trigger.closeDoorAfterTime = 2;

            var bar = Ui.Node("SpellBar", hud);
            var ui = bar.AddComponent<ObjectHealthBarUI>();
            ui.objectToShowHealthFor = body.GetComponent<EnemyCombatController>();
            ui.fillImage = Ui.Image("SpellFill", bar.transform);
            bar.SetActive(false);
            Thing<TriggerArea>("SpellArea", Spell, "Ignore Raycast", new Vector3(2, 2, 2), true).TriggerNo = SpellArea;
            var fsm = Script("SpellScript");
            fsm.AddState("Wait", new TriggerEventOnTriggerAreaEntered { triggerNumber = SpellArea, eventToTrigger = E("NEAR") })
                .AddTransition("NEAR", "Spell");
            fsm.AddState("Spell", new GanbataarSpellTimer
                { spellTimerAction = GanbataarSpellTimer.SpellTimerAction.Start, healthBarToUse = ui, damagePerSecond = 5 })
                .AddTransition("FINISHED", "Drain");
            fsm.AddState("Drain", new WaitForTick { Ticks = 180, eventToTrigger = E("BROKEN") }).AddTransition("BROKEN", "Broken");
            fsm.AddState("Broken", new GanbataarSpellTimer { spellTimerAction = GanbataarSpellTimer.SpellTimerAction.Hide, healthBarToUse = ui });
        }
    }
}
