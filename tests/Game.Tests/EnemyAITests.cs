using System.Collections.Generic;
using GameStart;
using HutongGames.PlayMaker;
using NodeCanvas.BehaviourTrees;
using NodeCanvas.Framework;
using UnityEngine;
using Xunit;

// Enemy behaviours beyond the basic attack on CombatScene: paths, posts, the circles round Shuyan,
// defence, volleys, throws, teleports, the bosses' scripts and the level actions that drive
// enemies. The fighters' Animator controllers play their states, clip events and curves, and the
// locomotion's root motion carries a body at the speeds its motor sets on the Animator.
public class EnemyAITests
{
    static FsmEvent E(string name) { return new FsmEvent(name); }

    static GameObject Node(string name, float x, float z)
    {
        var go = new GameObject(name);
        go.transform.position = new Vector3(x, 0, z);
        return go;
    }

    static Fsm Script() { return new GameObject("LevelScript").AddComponent<PlayMakerFSM>().Fsm; }

    // The enemy's AI: its behaviour tree's tasks, or its state machine when useStateMachine is set.
    static GameObject Use(GameObject enemy, bool stateMachine, params ActionTask[] tasks)
    {
        enemy.GetComponent<EnemyAI>().useStateMachine = stateMachine;
        enemy.GetComponent<BehaviourTreeOwner>().SetTasks(tasks);
        return enemy;
    }

    static ActionTask[] Fighting() { return new ActionTask[] { new MoveToOuterPosition(), new MoveToAttackPosition(), new Attack() }; }

    static GameObject Thug(float x, float z, bool stateMachine, params ActionTask[] tasks)
    {
        var thug = Object.Instantiate(Enemies.Prefab("Thug", 0), new Vector3(x, 0, z), Quaternion.Euler(0, 180, 0));
        return Use(thug.gameObject, stateMachine, tasks);
    }

    static AttackDecision Decision(string name, int volleys, AttackTypes attack)
    {
        var decision = new AttackDecision { DecisionName = name, Volleys = volleys, CooldownMin = 0, CooldownMax = 0 };
        decision.AttackPatterns.Add(new AttackPattern { Attacks = { attack } });
        return decision;
    }

    // Frames in which the enemy's AI starts attacks and its controller plays them; returns the
    // attacks' numbers as each wind-up starts.
    static List<int> Fight(TestGame game, CombatScene scene, float seconds)
    {
        var attacks = new List<int>();
        bool windingUp = false;
        for (int i = 0; i < Mathf.RoundToInt(seconds / Host.FrameTime); i++)
        {
            game.Host.Frame();
            bool antic = scene.EnemyAnimator.GetCurrentAnimatorStateInfo(0).IsTag("Antic");
            if (antic && !windingUp) attacks.Add(scene.EnemyAnimator.GetInteger("ArenaAttackNo"));
            windingUp = antic;
        }
        return attacks;
    }

    // Back in her idle state, Shuyan taps the enemy and her attack state lands a hard blow of that
    // damage and knockdown power.
    static void Blow(CombatScene scene, float damage, float knockdown = 0)
    {
        scene.Idle();
        scene.ShuyanMove.TrailEffectType = BaseAttackMove.TrailEffectTypes.HardKungFu;
        scene.ShuyanMove.KnockdownPower = knockdown;
        scene.ShuyanStrikes(damage);
    }

    // A level script hands an enemy behind a door its path (FollowPath); its AI (FollowPathTask, or
    // EnemyFollowPathState on the state machine) walks it node by node, the door node
    // (FollowPathNode) brings it into sight, and at the path's end it joins the fight.
    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void AnEnemyWalksItsScriptedPathAndTheDoorNodeBringsItIntoSight(bool stateMachine)
    {
        using var game = new TestGame(boot: false);
        var scene = CombatScene.Load(game, 3f, s =>
        {
            Use(s.Enemy, stateMachine, new FollowPathTask(), new MoveToAttackPosition(), new Attack());
            s.Enemy.transform.position = new Vector3(3, 0, 6);
            s.EnemyBase.EnemyRenderer.enabled = s.Enemy.GetComponent<Collider>().enabled = false;
            var door = Node("Door", 3, 4).AddComponent<FollowPathNode>();
            door.Colliders = door.Renderers = FollowPathNode.StateChange.Enable;
            Script().AddState("Enter", new FollowPath { EntityToMove = s.Enemy, Path = new[] { door.gameObject, Node("Hall", 0, 3) } });
        });
        game.Host.Wait(1f);
        Assert.False(scene.EnemyBase.EnemyRenderer.enabled);
        game.Host.Wait(2f);
        Assert.True(scene.EnemyBase.EnemyRenderer.enabled && scene.Enemy.GetComponent<Collider>().enabled);
        Assert.False(scene.Enemy.GetComponent<EnemyMotor>().IsFollowingPath());
        Assert.InRange(Vector3.Distance(scene.Enemy.transform.position, new Vector3(0, 0, 3)), 0, 0.6f);
        game.Host.Wait(2f);
        Assert.NotEqual(0, scene.EnemyAnimator.GetInteger("ArenaAttackNo"));
    }

    // An enemy with an anchor walks back to its post while Shuyan is out of its view; when she
    // walks within its start-attack range it leaves the post to attack her, and when she is out of
    // view again it goes home (StayAtAnchoredPositionTask, EnemyStayAtAnchoredPositionState).
    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void AnAnchoredEnemyKeepsItsPostUntilShuyanComesNear(bool stateMachine)
    {
        using var game = new TestGame(boot: false);
        var post = new Vector3(0, 0, 6);
        var scene = CombatScene.Load(game, 6f, s =>
        {
            Use(s.Enemy, stateMachine, new StayAtAnchoredPositionTask(), new MoveToAttackPosition(), new Attack());
            s.Enemy.GetComponent<EnemyAI>().anchorPoint = Node("Post", 0, 6).transform;
            s.Enemy.transform.position = new Vector3(2, 0, 6);
        });
        game.Host.Wait(2.4f);
        Assert.InRange(Vector3.Distance(scene.Enemy.transform.position, post), 0, 0.3f);
        scene.Shuyan.transform.position = new Vector3(0, 0, 4.2f);
        game.Host.Wait(1.8f);
        Assert.NotEqual(0, scene.EnemyAnimator.GetInteger("ArenaAttackNo"));
        Assert.InRange(Vector3.Distance(scene.Enemy.transform.position, scene.Shuyan.transform.position), 0, 1.5f);
        scene.Shuyan.transform.position = Vector3.zero;
        game.Host.Wait(1.8f);
        Assert.InRange(Vector3.Distance(scene.Enemy.transform.position, post), 0, 0.3f);
    }

    // Four enemies share the circles round Shuyan through the AttackManager's queue: the nearest
    // attacks; the second (its slot taken) comes up beside it, steered aside by separation, not
    // into it; the third holds on the outer ring (MoveToOuterPosition, EnemyInnerAndOuterCircleState);
    // a Retreat enemy backs off her. When the attacker falls, the third comes in.
    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void EnemiesShareTheCirclesRoundShuyan(bool stateMachine)
    {
        using var game = new TestGame(boot: false);
        GameObject b = null, c = null, d = null;
        var scene = CombatScene.Load(game, 1.2f, s =>
        {
            Use(s.Enemy, stateMachine, Fighting());
            b = Thug(0, 2.5f, stateMachine, Fighting());
            c = Thug(3, 6, stateMachine, Fighting());
            d = Thug(-0.8f, -0.5f, stateMachine, Fighting());
            var retreat = Decision("Archer", 1, AttackTypes.Thug_Light_Jap_HeadLeft);
            retreat.Positioning = EnemyPositioning.Retreat;
            d.GetComponent<EnemyTunablesComponent>().NormalTunables.AttackDecisions = new[] { retreat };
        });
        var a = scene.Enemy;
        System.Func<GameObject, AttackStatus> status = e => e.GetComponent<EnemyAI>().GetAttackStatus();
        game.Host.Wait(3f);
        Assert.NotEqual(0, scene.EnemyAnimator.GetInteger("ArenaAttackNo"));
        Assert.Equal((AttackStatus.Attack, AttackStatus.Attack, AttackStatus.OuterCircle, AttackStatus.OuterCircle), (status(a), status(b), status(c), status(d)));
        Assert.InRange(Vector3.Distance(a.transform.position, b.transform.position), 0.9f, 2f);
        Assert.InRange(c.transform.position.magnitude, 4f, 4.99f);
        Assert.InRange(d.transform.position.magnitude, 2f, 4f);

        Blow(scene, 150);
        game.Host.Wait(3f);
        Assert.Equal(AttackStatus.Attack, status(c));
        Assert.InRange(c.transform.position.magnitude, 1.2f, 1.6f);
    }

    // The enemy's defence decision holds one pattern list, block then dodge. As Shuyan's blow
    // starts (her attack state's behaviour tells her target) it blocks, and the blow lands on the
    // guard; at the next it dodges and the blow misses (the block and dodge clips' curves).
    [Fact]
    public void TheEnemyBlocksThenDodgesAsItsDefencePatternSays()
    {
        using var game = new TestGame(boot: false);
        var scene = CombatScene.Load(game, 1.2f, s => s.Tunables.NormalTunables.DefenseDecisions = new[]
        {
            new DefenseDecision { DefensePatterns = new[] { new PatternList { Patterns = new[] { DefenseAction.Block, DefenseAction.Dodge }, PatternWeight = 100 } } }
        });
        scene.Tap();
        Assert.True(scene.EnemyAnimator.GetBool("Block"));
        game.Host.Wait(0.3f);
        Assert.True(scene.EnemyAnimator.GetCurrentAnimatorStateInfo(0).IsTag("BlockSuccess"));

        game.Host.Wait(0.6f);
        scene.Tap();
        Assert.True(scene.EnemyAnimator.GetCurrentAnimatorStateInfo(0).IsTag("Dodge"));
        game.Host.Wait(0.3f);
        Assert.Equal(100, scene.EnemyBase.GetCurrentHealth());
    }

    // Two attack decisions of one-attack patterns: the first (useAsFirst) is fought for its two
    // volleys before the AI changes decision; the other's one volley hands back.
    [Fact]
    public void TheEnemyFightsADecisionsVolleysBeforeChangingIt()
    {
        using var game = new TestGame(boot: false);
        var scene = CombatScene.Load(game, 1.2f, s =>
        {
            var jabs = Decision("Jabs", 2, AttackTypes.Thug_Light_Jap_HeadLeft);
            jabs.useAsFirst = true;
            s.Tunables.NormalTunables.AttackDecisions = new[] { jabs, Decision("Hooks", 1, AttackTypes.Thug_Light_Hook_HeadLeft) };
            Use(s.Enemy, false, new MoveToAttackPosition(), new Attack());
        });
        int jab = (int)AttackTypes.Thug_Light_Jap_HeadLeft, hook = (int)AttackTypes.Thug_Light_Hook_HeadLeft;
        Assert.Equal(new[] { jab, jab, hook, jab, jab, hook }, Fight(game, scene, 8f).GetRange(0, 6));
    }

    static FocusAttackDecision FocusDecision(string name, int volleys, FocusAttackTypes attack)
    {
        var pattern = new FocusAttackPattern();
        pattern.Attacks.Add(new FocusAttackPatternElement { AttakType = attack });
        var decision = new FocusAttackDecision { DecisionName = name, Volleys = volleys, CooldownMin = 0, CooldownMax = 0 };
        decision.AttackPatterns.Add(pattern);
        return decision;
    }

    // A level that opens in a focus duel against an enemy of one volley, whose Hooks decision is
    // off (volleys -1): its script gives the duel three volleys (SetVolleyCount) and swaps the
    // decisions (SetAttackDecisionVolleys). The enemy throws three hooks, then the duel ends.
    [Fact]
    public void ALevelScriptSetsTheFocusDuelsVolleysAndTheEnemysDecisions()
    {
        using var game = new TestGame(boot: false);
        var scene = CombatScene.Load(game, 1.2f, s =>
        {
            // The focus manager, interface and meter that the duel's start reads.
            new GameObject("FocusModeManager").AddComponent<FocusModeManager>();
            var ui = new GameObject("FocusInterface").AddComponent<FocusInterfaceManager>();
            ui.FocusInput = new GameObject("FocusInput");
            ui.FocusBar = new GameObject("FocusModeBar").AddComponent<FocusModeBar>();
            s.OpensInFocus();
            s.Enemy.GetComponent<EnemyFocusController>().Volley = 1;
            s.Tunables.NormalTunables.FocusAttackDecisions = new[]
            {
                FocusDecision("Jabs", 1, FocusAttackTypes.Thug_Jap_HeadLeft), FocusDecision("Hooks", -1, FocusAttackTypes.Thug_Hook_HeadLeft)
            };
            Script().AddState("Duel", new SetVolleyCount { volleyCount = 3 }, new SetAttackDecisionVolleys { DecisionName = "Jabs", VolleyCount = -1 },
                new SetAttackDecisionVolleys { DecisionName = "Hooks", VolleyCount = 1 });
        });
        var attacks = new List<int>();
        float played = 0;
        for (int i = 0; i < 600; i++)
        {
            bool was = TestGame.InState(scene.EnemyAnimator, "FocusAttack");
            game.Host.Frame();
            // Each focus attack state entered (after another, its clip starts over).
            if (TestGame.InState(scene.EnemyAnimator, "FocusAttack") && (!was || TestGame.PlayedFor(scene.EnemyAnimator) < played))
                attacks.Add(scene.EnemyAnimator.GetInteger("FocusAttackNo"));
            played = TestGame.PlayedFor(scene.EnemyAnimator);
        }
        int hook = (int)FocusAttackTypes.Thug_Hook_HeadLeft;
        Assert.Equal(new[] { hook, hook, hook }, attacks);
        Assert.Equal(GameManager.GameModes.Arena, GameManager.Instance.GameMode);
    }

    // An enemy whose pattern is a ranged attack throws (its throw state); the throw clip's event
    // releases the knife prefab at its hand along its facing; its velocity carries it into Shuyan,
    // who takes its damage.
    [Fact]
    public void ARangedEnemyThrowsAKnifeThatWoundsShuyan()
    {
        using var game = new TestGame(boot: false);
        var scene = CombatScene.Load(game, 3f, s =>
        {
            s.Tunables.NormalTunables.AttackDecisions = new[] { Decision("Knives", 1, AttackTypes.RangedAttack) };
            var knife = LevelPieces.Projectile("Knife", EnemyProjectile.ProjectileType.Knife, 30);
            knife.RangedAttackMove.RangeAttack = true;
            s.Enemy.GetComponent<EnemyAI>().ProjectilePrefab = knife;
            Use(s.Enemy, false, new MoveToAttackPosition(), new Attack());
        });
        game.Host.Wait(0.2f);
        Assert.True(TestGame.InState(scene.EnemyAnimator, "RangeAttack"));
        EnemyProjectile thrown = null;
        for (int i = 0; i < 60 && thrown == null; i++) { game.Host.Frame(); thrown = Object.FindObjectOfType<EnemyProjectile>(); }
        game.Host.Wait(0.7f);
        Assert.Equal(220f, scene.ShuyanHealth.value);
        Assert.False(thrown.GetComponent<Collider>().enabled);
    }

    // TeleportEnemies sends the living enemies to its points, each to the point of its place in the
    // list; one under Shuyan's blow (she has left her idle state going for it) waits until she and
    // it are back in idle. Fault: the one retried took the first point, already taken, as the retry counted
    // the points afresh.
    [Fact]
    public void TeleportEnemiesWaitsOutShuyansBlowAndGivesEachEnemyItsOwnPoint()
    {
        using var game = new TestGame(boot: false);
        Fsm script = null;
        GameObject b = null;
        var scene = CombatScene.Load(game, 1.2f, s =>
        {
            b = Thug(2, 3, false);
            script = Script();
            script.AddState("Fight", new WaitForTick { Ticks = 5, eventToTrigger = E("GO") }).AddTransition("GO", "Away");
            script.AddState("Away", new TeleportEnemies
            {
                type = EnemyCombatController.TeleportType.TeleportInside, eventToTrigger = E("GONE"),
                enemiesToTeleport = new[] { b.GetComponent<EnemyCombatController>(), s.EnemyCombat },
                insideTeleportPoints = new[] { Node("Gate", 5, 5).transform, Node("Roof", -5, 5).transform },
            }).AddTransition("GONE", "Gone");
            script.AddState("Gone");
        });
        scene.Tap();
        game.Host.Wait(0.3f);
        Assert.Equal(("Away", new Vector3(5, 0, 5), 0f), (script.ActiveStateName, b.transform.position, scene.Enemy.transform.position.x));
        game.Host.Wait(1f);
        Assert.Equal(("Gone", new Vector3(-5, 0, 5)), (script.ActiveStateName, scene.Enemy.transform.position));
    }

    // The ghost (LevelPieces) turns ethereal (no collider, the ghost material) after its change time,
    // solid again after the shorter ethereal time, and teleports on its own timer into its door's
    // trigger, which opens the door.
    [Fact]
    public void TheGhostTurnsEtherealAndSolidByTurnsAndTeleports()
    {
        using var game = new TestGame();
        new PiecesScene(game);
        var ghost = GameObject.Find("Ghost");
        var mesh = ghost.GetComponentInChildren<SkinnedMeshRenderer>();
        var collider = ghost.GetComponent<Collider>();
        game.Host.Wait(3.1f);
        Assert.Equal((false, "Ghost"), (collider.enabled, mesh.material.shader.name));
        game.Host.Wait(0.8f);
        Assert.Equal(LevelPieces.Ghost, ghost.transform.position);
        game.Host.Wait(0.2f);
        Assert.Equal(LevelPieces.GhostDoor, ghost.transform.position);
        game.Host.Wait(0.6f);
        Assert.Equal((true, "Toon/Outline"), (collider.enabled, mesh.material.shader.name));
        Assert.True(PiecesScene.Piece<Animator>("GhostDoor").GetCurrentAnimatorStateInfo(0).IsTag("Open"));
    }

    // Ganbataar's spell (LevelPieces): when Shuyan comes near the ghost, GanbataarSpellTimer shows its
    // spell bar and drains 5 health a second from it until the script hides the bar 3 s later, which
    // stops the drain.
    [Fact]
    public void TheSpellTimerDrainsTheEnemyUntilTheScriptHidesItsBar()
    {
        using var game = new TestGame();
        var scene = new PiecesScene(game);
        var ghost = PiecesScene.Piece<EnemyBase>("Ghost");
        Assert.Null(Host.FindActive("SpellBar"));
        scene.Stand(LevelPieces.Spell);
        Assert.NotNull(Host.FindActive("SpellBar"));
        Assert.InRange(ghost.GetCurrentHealth(), 94.5f, 95.5f);
        game.Host.Wait(2f);
        float health = ghost.GetCurrentHealth();
        Assert.InRange(health, 84.5f, 85.5f);
        game.Host.Wait(1f);
        Assert.Equal((null, health), (Host.FindActive("SpellBar"), ghost.GetCurrentHealth()));
    }

    // A boss's level script: at half health (TriggerEventBasedWhenHealthAt) it rages: its health is
    // restored (ModifyEnemyCurrentHealth, capped at its maximum), hard blows deal half
    // (ModifyEnemyPowerResistance) and its knockdown meter takes 200 and keeps it down 5 s
    // (ModifyEnemyKnockDownParameters). Its fall wins the fight (TriggerEventOnEnemyDefeat).
    [Fact]
    public void ABossScriptRestoresHardensAndSteadiesTheBossAtHalfHealth()
    {
        using var game = new TestGame(boot: false);
        Fsm script = null;
        var scene = CombatScene.Load(game, 1.2f, s =>
        {
            script = Script();
            script.AddState("Fight", new TriggerEventBasedWhenHealthAt { TargetEntity = s.Enemy, HealthPercentage = 50, EventToTrigger = E("HALF") })
                .AddTransition("HALF", "Rage");
            script.AddState("Rage", new ModifyEnemyCurrentHealth { enemy = s.EnemyBase, newHealth = 150 },
                new ModifyEnemyPowerResistance { enemy = s.EnemyBase, HardResistance = 2 },
                new ModifyEnemyKnockDownParameters { enemy = s.EnemyCombat, knockDownMeterMax = 200, knockDownDuration = 5, FSMVariable = "" })
                .AddTransition("FINISHED", "Last");
            script.AddState("Last", new TriggerEventOnEnemyDefeat { Enemies = new[] { s.EnemyBase }, EventToTrigger = E("DOWN") }).AddTransition("DOWN", "Won");
            script.AddState("Won");
        });
        Blow(scene, 60);
        game.Host.Frame();
        Assert.Equal(("Last", 100f), (script.ActiveStateName, scene.EnemyBase.GetCurrentHealth()));
        Blow(scene, 60, 150);
        Assert.Equal((70f, false), (scene.EnemyBase.GetCurrentHealth(), scene.EnemyBase.isKnockedDown()));
        Blow(scene, 60, 150);
        Assert.Equal((40f, true), (scene.EnemyBase.GetCurrentHealth(), scene.EnemyBase.isKnockedDown()));
        game.FlagTurns(scene.EnemyAnimator, "Knockdown", false, 4.9f);
        game.Host.Wait(0.8f);   // its get-up state
        Blow(scene, 100);
        game.Host.Wait(2.1f);   // its death clip
        Assert.Equal("Won", script.ActiveStateName);
    }

    // OverrideEnemyAttackControl: two attacks, then two seconds without; then its event moves the
    // script on and, the override gone, the default control's five attacks are back.
    [Fact]
    public void AnAttackControlOverrideRationsTheAttacksUntilItsDelayIsOver()
    {
        using var game = new TestGame(boot: false);
        Fsm script = null;
        var scene = CombatScene.Load(game, 1.2f, s =>
        {
            s.Tunables.NormalTunables.AttackDecisions = new[] { Decision("Jabs", 1, AttackTypes.Thug_Light_Jap_HeadLeft) };
            Use(s.Enemy, false, new MoveToAttackPosition(), new Attack());
            script = Script();
            script.AddState("Hold", new OverrideEnemyAttackControl
            {
                AttackControl = new EnemyAttackControl { AttackCount = 2, DelayMin = 2, DelayMax = 2 }, eventToTrigger = E("DONE")
            }).AddTransition("DONE", "Free");
            script.AddState("Free");
        });
        Assert.Equal((2, "Hold"), (Fight(game, scene, 2.5f).Count, script.ActiveStateName));
        Assert.Equal((5, "Free"), (Fight(game, scene, 6f).Count, script.ActiveStateName));
    }

    // PauseOrResumeAI: a cutscene state stops the enemies' AI and movement, a later one resumes it.
    [Fact]
    public void ACutsceneStateHoldsTheEnemyAndALaterStateLetsItGo()
    {
        using var game = new TestGame(boot: false);
        Fsm script = null;
        var scene = CombatScene.Load(game, 5f, s =>
        {
            Use(s.Enemy, false, new MoveToAttackPosition(), new Attack());
            script = Script();
            script.AddState("Walk", new WaitForTick { Ticks = 30, eventToTrigger = E("CUT") }).AddTransition("CUT", "Cutscene");
            script.AddState("Cutscene", new PauseOrResumeAI { SetEnemyAITo = PauseOrResumeAI.AIToggle.Disabled, SetEnemyMovementTo = PauseOrResumeAI.AIToggle.Disabled })
                .AddTransition("FINISHED", "Talk");
            script.AddState("Talk", new WaitForTick { Ticks = 120, eventToTrigger = E("GO") }).AddTransition("GO", "Fight");
            script.AddState("Fight", new PauseOrResumeAI());
        });
        game.Host.Wait(0.75f);
        var held = scene.Enemy.transform.position;
        game.Host.Wait(1.5f);
        Assert.Equal("Talk", script.ActiveStateName);
        Assert.InRange(Vector3.Distance(held, scene.Enemy.transform.position), 0, 0.05f);
        game.Host.Wait(1.5f);
        Assert.Equal("Fight", script.ActiveStateName);
        Assert.True(scene.Enemy.transform.position.z < held.z - 1);
    }

    // Fault: a path given while the enemy walked another left the motor seeking the old node: the
    // enemy stopped there, following a path it could never finish, out of the fight for good.
    [Fact]
    public void AnEnemyGivenANewPathMidWalkFollowsIt()
    {
        using var game = new TestGame(boot: false);
        var scene = CombatScene.Load(game, 3f, s =>
        {
            Use(s.Enemy, false, new FollowPathTask(), new MoveToAttackPosition(), new Attack());
            s.Enemy.transform.position = new Vector3(3, 0, 8);
            var script = Script();
            script.AddState("In", new FollowPath { EntityToMove = s.Enemy, Path = new[] { Node("In", 3, 2) } }).AddTransition("FINISHED", "Wait");
            script.AddState("Wait", new WaitForTick { Ticks = 60, eventToTrigger = E("FLEE") }).AddTransition("FLEE", "Out");
            script.AddState("Out", new FollowPath { EntityToMove = s.Enemy, Path = new[] { Node("Out", -3, 8) } });
        });
        game.Host.Wait(3.5f);
        Assert.True(scene.Enemy.transform.position.x < -2);
        Assert.False(scene.Enemy.GetComponent<EnemyMotor>().IsFollowingPath());
    }

    // Fault: the AttackManager gave Attack where it meant InnerCircle (queue places past the
    // attackers but within MaxEnemiesInInnerCircle), so no enemy ever took the inner ring and each
    // such one crowded in to attack range.
    [Fact]
    public void AnEnemyWithinTheInnerCircleLimitWaitsOnTheInnerRing()
    {
        using var game = new TestGame(boot: false);
        GameObject b = null, c = null;
        var scene = CombatScene.Load(game, 1.2f, s =>
        {
            Object.FindObjectOfType<EntityTunablesComponent>().Tunables.MaxEnemiesInInnerCircle = 3;
            Use(s.Enemy, false, Fighting());
            b = Thug(-1.5f, 2.5f, false, Fighting());
            c = Thug(3, 6, false, Fighting());
        });
        game.Host.Wait(4f);
        Assert.Equal(AttackStatus.InnerCircle, c.GetComponent<EnemyAI>().GetAttackStatus());
        Assert.InRange(c.transform.position.magnitude, 1.4f, 1.6f);
    }

    // Fault: a defence pattern list left at weight 0 (a new list's value) failed the weighted roll
    // and DefenseDecision indexed -1: the enemy's AI threw at its start and never defended.
    [Fact]
    public void ADefenceListLeftAtWeightZeroStillDefends()
    {
        using var game = new TestGame(boot: false);
        var scene = CombatScene.Load(game, 1.2f, s => s.Tunables.NormalTunables.DefenseDecisions = new[]
        {
            new DefenseDecision { DefensePatterns = new[] { new PatternList { Patterns = new[] { DefenseAction.Block } } } }
        });
        scene.Tap();   // her attack state warns it
        Assert.True(scene.EnemyAnimator.GetBool("Block"));
    }
}
