/*
 * Drives a player character's arena combat on top of an Animator and a Rigidbody. Input methods
 * for running, attacks, rolls, block and greet check shared state flags and then set Animator
 * triggers, bools and integers, while public callbacks such as ArenaAttackStarted, AttackHit,
 * ArenaIdleStarted and InteractionFinished feed animation progress back into that state. An attack
 * or interaction on a target out of reach is stored in a one-slot buffer together with a move
 * target, and FixedUpdate walks toward the target each physics step until it is in reach, then
 * replays the action. Incoming hits go through TakeHit or ProjectileTakeHit, which choose between
 * block, damage, knockdown or a miss, and a greet can catch an attacking enemy and throw it.
 */
using Events;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ShuyanCombatController : MonoBehaviour 
{
    /// <summary>
    /// Cached from transform in Awake so every method reads the same reference.
    /// </summary>
    internal Transform ShuyanTransform;
    
    /// <summary>
    /// Set through SetTakingDamage; while true, attacks, blocks, greets and rolls are refused and
    /// FixedUpdate drops the attack buffer every step.
    /// </summary>
    internal bool TakingDamage = false;
    /// <summary>
    /// The move now playing, set by ArenaAttackStarted and cleared on idle or SetTakingDamage. Null
    /// means not attacking, which TakeHit treats as fully interruptible and which ShuyanMove needs
    /// before it gives any speed.
    /// </summary>
    internal ArenaAttackMove CurrentAttack = null;
    /// <summary>
    /// When true, a light attack on a dazed enemy uses animation variant 5 instead of a random 1 to
    /// 4.
    /// </summary>
    internal bool GreetFlurryEnabled = false;
    /// <summary>
    /// When true, each heavy attack increments HeavyAttackCount, which is passed to the Animator as
    /// AttackCount.
    /// </summary>
    internal bool SweepKickEnabled = false;

    public float BlockDuration = 0.9f;
    /// <summary>
    /// Seconds a greet stays open; StartGreet sets GreetEndTime from it and FixedUpdate
    /// force-finishes the greet once that time passes.
    /// </summary>
    public float GreetDuration = 0.9f;

    public bool LightAttackEnabled = true;
    public bool HeavyAttackEnabled = true;
    public bool BlockEnabled = true;
    public bool GreetEnabled = true;
    /// <summary>
    /// Half-angle in degrees of the frontal cone in which a hit can be blocked; 45 covers up to 45
    /// degrees either side of forward.
    /// </summary>
    public int BlockAngle = 45;
    /// <summary>
    /// Half-angle of the frontal cone in which an attacking enemy can be grabbed during a greet.
    /// </summary>
    public int GreetAngle = 45;
    public int AimAttackAngle = 50;
    public int AimBlockAngle = 75;

    /// <summary>
    /// Reach within which an Attackable counts as in range without walking, and the primary search
    /// radius in GetClosestEnemy, whose secondary radius is 1.5 times this, 2.1.
    /// </summary>
    internal float SnapRange = 1.4f;
    /// <summary>
    /// Base reach: hits land within 1.3 times it (1.625), greets grab within 1.15 times it (about
    /// 1.44), and attacks snap the character to 0.15 less than it (1.1) from the target.
    /// </summary>
    internal float AttackRange = 1.25f;
    /// <summary>
    /// Seconds from Knockdown until FixedUpdate releases the knockdown bool.
    /// </summary>
    private float KnockDownDuration = 1.2f;
    /// <summary>
    /// The knockdown meter fills by each landed hit's KnockdownPower and drains by
    /// KnockdownDownRate every physics step; reaching this cap of 100 knocks the character down.
    /// Draining a full meter takes about 667 steps.
    /// </summary>
    private float KnockdownMeterMax = 100;
    private float KnockdownDownRate = 0.15f;
    
    private Shuyan Shuyan;
    private Animator ShuyanAnimator;
    private Attackable AttackTargetObject;
    /// <summary>
    /// Target of the one-slot buffer; NextAttackBuffered holds which action to replay on it.
    /// </summary>
    private Interactable BufferedTargetObject;
    private Interactable CurrentInterractableObject;
    private EnemyCombatController GreetEnemyCombatController;
    /// <summary>
    /// Set while pushing an item; it lets rolls and rotations through even when AllowAnimation or
    /// InterruptionAllowed would refuse them.
    /// </summary>
    private InteractablePushItem CurrentPushItem;
    /// <summary>
    /// Vector3.one is the marker for no move target; ShuyanStop writes it back and FixedUpdate only
    /// moves when the value differs from it.
    /// </summary>
    private Vector3 MoveTargetPosition = Vector3.one;
    /// <summary>
    /// 0 means empty, 1 light, 2 heavy, and CheckAttackSnap also stores 3 for an interaction.
    /// ShuyanAttack sends any value other than 1 on an Attackable to HeavyAttack.
    /// </summary>
    private int NextAttackBuffered = 0;
    /// <summary>
    /// Gate for new attacks: triggering a light attack sets it false, and AttackHit,
    /// ArenaIdleStarted and ClearBuffer set it true again. While false, attack input only fills the
    /// buffer.
    /// </summary>
    private bool AllowNextAttack = false;
    private float CurrentKnockdownMeter = 0;
    /// <summary>
    /// Zero when not knocked down, otherwise the level time at which FixedUpdate ends the
    /// knockdown.
    /// </summary>
    private float KnockdownGetUpTime = 0;
    /// <summary>
    /// True from a successful greet grab until the throw ends or a hit lands; it makes
    /// AllowAnimation false, which halts buffered actions and movement.
    /// </summary>
    internal bool Grabing = false;
    /// <summary>
    /// True between ShowRollDustEffect and DisableRollDustEffect; it refuses move targets and
    /// unforced turns and makes projectiles pass without damage.
    /// </summary>
    internal bool Rolling = false;

    /// <summary>
    /// Last yaw passed to SetShuyanRotation, stored even when the turn itself was refused;
    /// RotateAndThrow turns toward it.
    /// </summary>
    private float ThrowAngle = 0;
    /// <summary>
    /// Physics steps in which the move target got no closer; ShuyanMove gives up after more than
    /// 20.
    /// </summary>
    private int CheckCountBeforeStopMove = 0;
    private int HeavyAttackCount = 0; 
    
    private Vector3 NextAttackPoint;
    /// <summary>
    /// Closest distance to the move target reached so far; SetMoveTargetPosition resets it to
    /// float.MaxValue so the first step always counts as progress.
    /// </summary>
    private float PreviousDistance = -1; 
    /// <summary>
    /// Zero when no greet is open, otherwise the level time at which it is force-finished.
    /// </summary>
    private float GreetEndTime = 0;
    /// <summary>
    /// When true, FinishGreet(false) from an attack keeps the greet; forced finishes ignore it and
    /// reset it.
    /// </summary>
    private bool KeepGreet = false;
    /// <summary>
    /// Set by ArenaIdleStarted and cleared by ArenaIdleExit; FixedUpdate shows run dust only while
    /// it is set.
    /// </summary>
    private bool InIdle = false;

    /// <summary>
    /// Handle of the running smooth turn, so a new turn can stop the old one instead of both
    /// writing the rotation.
    /// </summary>
    private IEnumerator RotationRoutine;
    /// <summary>
    /// Mass restored after a roll, which raises it.
    /// </summary>
    private float originalMass;
    private Rigidbody myRigidBody;

    /// <summary>
    /// Constraints saved when a knockdown starts and written back on getting up.
    /// </summary>
    private RigidbodyConstraints KnockdownConstraints;

    /// <summary>
    /// Parameter names are hashed once so each Animator call avoids a string lookup.
    /// </summary>
    private int SpeedZId = Animator.StringToHash("SpeedZ");    
    private int AllowRollId = Animator.StringToHash("AllowRoll");
    private int BlockingId = Animator.StringToHash("Blocking");
    private int GreetingId = Animator.StringToHash("Greeting");
    private int ThrowRotationSpeedId = Animator.StringToHash("ThrowRotationSpeed");
    private int InteractId = Animator.StringToHash("Interact");    
    private int InteractNoId = Animator.StringToHash("InteractNo");
    private int InterractFinishedId = Animator.StringToHash("InterractFinished");
    private int KnockdownTriggerId = Animator.StringToHash("KnockdownTrigger");
    private int KnockdownId = Animator.StringToHash("Knockdown");
    private int BlockId = Animator.StringToHash("Block");
    private int GreetId = Animator.StringToHash("Greet");
    private int GreetPushId = Animator.StringToHash("GreetPush");
    private int GreetSuccessId = Animator.StringToHash("GreetSuccess");
    private int AttackCountId = Animator.StringToHash("AttackCount");
    private int GreetTriggerId = Animator.StringToHash("GreetTrigger");
    private int LightAttackId = Animator.StringToHash("LightAttack");    
    private int RandomLightAttackId = Animator.StringToHash("RandomLightAttack");
    private int HeavyAttackId = Animator.StringToHash("HeavyAttack");
    private int RandomHeavyAttackId = Animator.StringToHash("RandomHeavyAttack");
    private int CombatRollId = Animator.StringToHash("CombatRoll");
    private int TakeHitId = Animator.StringToHash("TakeHit");
    private int AttackForceId = Animator.StringToHash("AttackForce");
    private int BlockSuccessId = Animator.StringToHash("BlockSuccess");
    private int EnemyPositionAngleId = Animator.StringToHash("EnemyPositionAngle");

    private int DeathId = Animator.StringToHash("Death");
    private int DeathNoId = Animator.StringToHash("DeathNo");
    private int CombatFinisherId = Animator.StringToHash("CombatFinisher");
    private int InterruptableId = Animator.StringToHash("Interruptable");
        
    /// <summary>
    /// One event object per type is kept and reused; each send only updates its fields first.
    /// </summary>
    private ArenaShuyanBlockResult arenaShuyanBlockResult = new ArenaShuyanBlockResult();
    private ArenaShuyanAttackBlocked arenaShuyanAttackBlocked = new ArenaShuyanAttackBlocked();
    private ShuyanArenaActionEvent shuyanArenaActionEvent = new ShuyanArenaActionEvent();
    
    /// <summary>
    /// Shuyan, Animator and Rigidbody must sit on the same GameObject; the mass is read here before
    /// any roll can change it.
    /// </summary>
    private void Awake()
    {
        ShuyanTransform = transform;
        ShuyanAnimator = GetComponent<Animator>();
        Shuyan = GetComponent<Shuyan>();
        myRigidBody = GetComponent<Rigidbody>();
        originalMass = myRigidBody.mass;
    }
  
    /// <summary>
    /// Runs once per physics step in a fixed order: drain the knockdown meter, end an expired
    /// knockdown, drop the buffer while hit, blocking or greeting, replay a buffered action before
    /// moving so an action that comes into reach this step stops the walk, end an expired greet,
    /// then toggle run dust.
    /// </summary>
    private void FixedUpdate()
    {
        // The drain is per step, not per second, so its real rate follows the physics timestep;
        // the floor keeps the meter from going negative.
        CurrentKnockdownMeter = Mathf.Max(0, CurrentKnockdownMeter - KnockdownDownRate);
        
        if(KnockdownGetUpTime != 0 && KnockdownGetUpTime < Time.timeSinceLevelLoad)
        {
            AwakeFromKnockdown();
        }

        // Buffered input is discarded rather than replayed once the hit, block or greet ends.
        if (TakingDamage || isBlocking() || isGreeting())
        {
            ClearBuffer();
        }

        if(AllowAnimation())
        {
            // The target may have moved, so the walk goal is refreshed to its current position
            // before reach is checked.
            if(NextAttackBuffered > 0 && BufferedTargetObject != null)
            {
                if(MoveTargetPosition != BufferedTargetObject.transform.position)
                {
                    SetMoveTargetPosition(BufferedTargetObject.transform.position, false);
                }
                ShuyanAttack();
            }
            if(MoveTargetPosition != Vector3.one)
            {
                ShuyanMove();
            }
        }

        // FinishGreet is forced here, so the greet closes after GreetDuration even when KeepGreet
        // is set.
        if(GreetEndTime > 0 && GreetEndTime < Time.timeSinceLevelLoad)
        {
            FinishGreet(true);
        }

        // Run dust shows only while InIdle is set, speed exceeds 1 and no roll is under way; every
        // other step turns it off.
        if(InIdle == true && Shuyan.CurrentSpeed > 1 && Rolling == false)
        {
            Shuyan.ShowRunDustEffect();
        }
        else
        {
            Shuyan.DisableRunDustEffect();
        }
    }

    /// <summary>
    /// Sets the Animator speed and the character's speed together. Focus mode forces 0, and the
    /// value is clamped to 0 through MaximumSpeed, so a negative input also stops. Any positive
    /// speed resets the idle type and delays stamina regain by 0.3.
    /// </summary>
    public void Run(float Z)
    {
        if (Singleton<GameManager>.Instance.FocusModeTriggered)
        {
            Z = 0;
        }

        Z = Mathf.Clamp(Z, 0, Shuyan.MaximumSpeed);

        ShuyanAnimator.SetFloat(SpeedZId, Z);
        this.Shuyan.CurrentSpeed = Z;

        if(Z > 0)
        {
            this.Shuyan.SetIdleType(0f, false);
            this.Shuyan.SetStaminaIncreasetime(0.3f);
        }
    }

    private bool AttackAllowed()
    {
        return AllowNextAttack;
    }

    /// <summary>
    /// Roll, block, greet and interrupt windows are read from Animator float parameters; a value of
    /// 1 or more counts as open.
    /// </summary>
    private bool RollAllowed()
    {
        return ShuyanAnimator.GetFloat(AllowRollId) >= 1;
    }

    public bool isBlocking()
    {
        return ShuyanAnimator.GetFloat(BlockingId) >= 1;
    }

    public bool isGreeting()
    {
        return ShuyanAnimator.GetFloat(GreetingId) >= 1;
    }

    /// <summary>
    /// Shared gate for most actions: false in focus mode, when dead, while grabbing, or when the
    /// character's InterruptionAllowed says no.
    /// </summary>
    private bool AllowAnimation()
    {
        return !Singleton<GameManager>.Instance.FocusModeTriggered && !this.Shuyan.isDead() && !Grabing && this.Shuyan.InterruptionAllowed();
    }

    private bool AllowAttackInterruption()
    {
        return ShuyanAnimator.GetFloat(InterruptableId) >= 1;
    }

    /// <summary>
    /// Adds Amount with a cap of 100, so only reaching the cap triggers. Example: meter 60 plus
    /// power 50 clamps to 100, the character turns to face TargetTransform, falls, and true tells
    /// TakeDamage to skip the normal hit reaction. A dead character still fills the meter but is
    /// not knocked down.
    /// </summary>
    private bool AddKnockdownPower(Transform TargetTransform, float Amount)
    {
        CurrentKnockdownMeter = Mathf.Min(KnockdownMeterMax, CurrentKnockdownMeter + Amount);

        if (this.Shuyan.isDead() == false && CurrentKnockdownMeter == KnockdownMeterMax)
        {
            SetShuyanRotation(TargetTransform.position, true, true);
            Knockdown();
            return true;
        }
        
        return false;
    }

    /// <summary>
    /// Stops movement, empties the meter and sets both the one-shot trigger and the held bool; the
    /// bool stays true until FixedUpdate passes KnockdownGetUpTime, 1.2 seconds later.
    /// </summary>
    private void Knockdown()
    {
        ShuyanStop();
        CurrentKnockdownMeter = 0;

        ShuyanAnimator.SetTrigger(KnockdownTriggerId);
        ShuyanAnimator.SetBool(KnockdownId, true);
        KnockdownGetUpTime = Time.timeSinceLevelLoad + KnockDownDuration;
    }

    private void AwakeFromKnockdown()
    {
        ShuyanAnimator.SetBool(KnockdownId, false);
        KnockdownGetUpTime = 0;
    }

    /// <summary>
    /// Saves the current constraints, then adds frozen Y position and frozen X rotation for the
    /// fall. GetUpFromKnockdown must follow it, since it writes back whatever was saved here.
    /// </summary>
    public void KnockdownStarted()
    {
        KnockdownConstraints = this.Shuyan.ShuyanRigidBody.constraints;
        this.Shuyan.ShuyanRigidBody.constraints = this.Shuyan.ShuyanRigidBody.constraints |RigidbodyConstraints.FreezePositionY| RigidbodyConstraints.FreezeRotationX;
    }

    public void GetUpFromKnockdown()
    {
        this.Shuyan.ShuyanRigidBody.constraints = KnockdownConstraints;
    }

    /// <summary>
    /// A roll needs no active hit, either AllowAnimation or an active push item, the Animator roll
    /// window open and stamina above zero. It costs 10 stamina, delays regain by 1, turns smoothly
    /// to Angle with force so busy states cannot block the turn, and announces the action.
    /// </summary>
    public void CombatRoll(float Angle)
    {
        if(TakingDamage == false)
        {
            if (AllowAnimation() || CurrentPushItem)
            {
                if (RollAllowed() && this.Shuyan.StaminaCount > 0)
                {
                    this.Shuyan.AddStaminaCount(-10);
                    this.Shuyan.SetStaminaIncreasetime(1);
                    AudioManager.PlaySfx(SfxType.Roll);
                    SetShuyanRotation(Angle, true, false);
                    ShuyanAnimator.SetTrigger(CombatRollId);
                    this.Shuyan.DisableTrail();
                    shuyanArenaActionEvent.ArenaAction = ShuyanArenaActionEvent.ActionType.CombatRoll;
                    EventManager.Instance.SendEvent<ShuyanArenaActionEvent>(shuyanArenaActionEvent);

                }
            }
        }
    }

    /// <summary>
    /// Converts a world position into a yaw where 0 faces +z and 90 faces +x. Example: a target
    /// along +x gives Atan2(0, 1) = 0, then -0 + 90 = 90; along -x gives 180, then -90, which
    /// SetShuyanRotation wraps to 270.
    /// </summary>
    private float GetLookingAngle(Vector3 TargetPosition)
    {
        Vector3 Vector = TargetPosition - ShuyanTransform.position;
        float Angle = Mathf.Atan2(Vector.z, Vector.x) * Mathf.Rad2Deg;
        Angle = -Angle + 90;
        return Angle;
    }

    public void SetShuyanRotation(Vector3 TargetPosition, bool ForceToRotate, bool UseCoroutine)
    {
        SetShuyanRotation(GetLookingAngle(TargetPosition), ForceToRotate, UseCoroutine);
    }

    /// <summary>
    /// Refused entirely when dead, or when interruption is not allowed and no item is being pushed.
    /// A negative angle is wrapped once by adding 360.
    /// </summary>
    public void SetShuyanRotation(float Angle, bool ForceToRotate, bool UseCoroutine)
    {
        if (this.Shuyan.isDead() || (this.Shuyan.InterruptionAllowed() == false && CurrentPushItem == null))
        {
            return;
        }

        if(Angle < 0)
        {
            Angle = Angle + 360;
        }

        // && binds tighter than ||, so ForceToRotate alone bypasses the hit, greet, roll and block
        // checks.
        if (TakingDamage == false && isGreeting() == false && Rolling == false && isBlocking() == false || ForceToRotate == true)
        {
            if (UseCoroutine == true)
            {
                // Stopping the old routine first keeps two turns from fighting over the rotation.
                if (RotationRoutine != null)
                {
                    StopCoroutine(RotationRoutine);
                }
                RotationRoutine = ShuyanRotationRoutine(Angle, 5);
                StartCoroutine(RotationRoutine);
            }
            else
            {
                ShuyanTransform.rotation = Quaternion.Euler(0, Angle, 0);
            }
        }
        
        // The throw angle is updated even when the turn above was skipped, so a grab throws toward
        // the latest requested direction.
        SetThrowAngle(Angle);
    }

    public void SetThrowAngle(float Angle)
    {
        ThrowAngle = Angle;
    }

    /// <summary>
    /// Turns the short way in StepCount equal slices, one per frame, then writes the exact target.
    /// Example: from 0 to 100 with 5 steps, slices of 20 set 20, 40, 60 and 80 on four frames and
    /// the end sets 100; from 350 to 10 DeltaAngle gives +20, not -340.
    /// </summary>
    private IEnumerator ShuyanRotationRoutine(float TargetAngle, int StepCount)
    {
        float FirstAngle = ShuyanTransform.rotation.eulerAngles.y;
        float AngleDiff = Mathf.DeltaAngle(FirstAngle, TargetAngle);

        float AngleStep = AngleDiff / StepCount;
        int CurrentStep = 1;

        while (CurrentStep < StepCount)
        {
            ShuyanTransform.rotation = Quaternion.Euler(0, FirstAngle + CurrentStep * AngleStep, 0);
            CurrentStep++;
            yield return new WaitForEndOfFrame();
        }

        ShuyanTransform.rotation = Quaternion.Euler(0, TargetAngle, 0);
    }

    /// <summary>
    /// Starts a block only when not already blocking: faces the nearest attacking enemy, or the
    /// nearest enemy when none attack, drops the attack target and clears buffered input so nothing
    /// fires after the block.
    /// </summary>
    public void ArenaBlockClicked()
    {
        if(BlockEnabled && TakingDamage == false && AllowAnimation() && isBlocking() == false)
        {
            this.Shuyan.DisableTrail();

            EnemyBase ClosestEnemy = GetClosestAttackingEnemy();
            if (ClosestEnemy)
            {
                SetShuyanRotation(ClosestEnemy.EnemyTransform.position, true, true);
            }
            AttackTargetObject = null;
            ClearBuffer();
        }
    }

    /// <summary>
    /// Takes the button state; pressing runs the start checks, while the Block bool and
    /// HoldingBlock follow the button either way, so a release always ends the block.
    /// </summary>
    public void ArenaBlockHold(bool BlockActive)
    {
        if(BlockActive)
        {
            ArenaBlockClicked();
        }

        this.Shuyan.HoldingBlock = BlockActive;
        ShuyanAnimator.SetBool(BlockId, BlockActive);
    }

    /// <summary>
    /// GreetEndTime is set before the already-greeting check, so pressing again while greeting
    /// extends the window by another GreetDuration without restarting the animation. With an enemy
    /// around the character faces it at once; otherwise it turns smoothly to the input angle.
    /// </summary>
    public void StartGreet(float Angle)
    {
        if(GreetEnabled && TakingDamage == false && AllowAnimation())
        {          
            GreetEndTime = Time.timeSinceLevelLoad + GreetDuration;
            EnemyBase ClosestEnemy = GetClosestAttackingEnemy();
            if (ClosestEnemy)
            {
                SetShuyanRotation(ClosestEnemy.EnemyTransform.position, true, false);
            }
            else
            {
                SetShuyanRotation(Angle, true, true);
            }

            if(ShuyanAnimator.GetBool(GreetId) == true)
            {
                return;
            }

            if (this.Shuyan.isInSoftTransition() || this.Shuyan.isInHardTransition())
            {
                this.Shuyan.ResetTransitionTimer();
            }

            ShuyanStop();
            ClearBuffer();

            ShuyanAnimator.SetBool(GreetId, true);
            ShuyanAnimator.SetTrigger(GreetTriggerId);
            GreetEndTime = Time.timeSinceLevelLoad + GreetDuration;
        }
    }

    /// <summary>
    /// A grab succeeds only when the attacking enemy is inside the greet cone and closer than 1.15
    /// times AttackRange. Success sets Grabing, which blocks AllowAnimation, and stores the enemy
    /// so GrabStarted can throw it.
    /// </summary>
    private void CheckGreetSuccess(EnemyCombatController EnemyController)
    {
        if (EnemyController && CheckGreetAngleAndDistance(EnemyController.EnemyTransform))
        {           
            Grabing = true;
            GreetEnemyCombatController = EnemyController;
            SetShuyanRotation(EnemyController.EnemyTransform.position, true, false);
            ShuyanAnimator.SetTrigger(GreetSuccessId);       
            AudioManager.PlaySfx(SfxType.Block);
            shuyanArenaActionEvent.ArenaAction = ShuyanArenaActionEvent.ActionType.GreetGrab;
            EventManager.Instance.SendEvent<ShuyanArenaActionEvent>(shuyanArenaActionEvent);
            }
    }

    /// <summary>
    /// Does nothing unless CheckGreetSuccess has stored an enemy.
    /// </summary>
    public void GrabStarted()
    {        
        if (GreetEnemyCombatController)
        {
            StartCoroutine(RotateAndThrow(GreetEnemyCombatController));
        }
    }

    /// <summary>
    /// Parents the enemy to the character so it swings along, then eases the yaw from the current
    /// heading to ThrowAngle the short way. Progress grows by SpeedMultiplier times frame time and
    /// the multiplier grows 16 percent each frame, so the turn starts slow and speeds up until it
    /// is within 10 degrees. A needed turn of 10 degrees or less skips the loop and throws at once.
    /// </summary>
    private IEnumerator RotateAndThrow(EnemyCombatController EnemyController)
    {
        float RotationSpeed = 0;
        float SpeedMultiplier = 0.1f;

        Transform OrgParent = EnemyController.transform.parent;
        EnemyController.transform.parent = ShuyanTransform;

        float FirstAngle = ShuyanTransform.rotation.eulerAngles.y;
        float AngleDiff = Mathf.DeltaAngle(FirstAngle, ThrowAngle);
        float TargetAngle = FirstAngle + AngleDiff;      

        // The sign of the turn tells both animations which way to spin; Mathf.Sign returns 1 for
        // zero.
        EnemyController.StartGrabedAnimation(Mathf.Sign(AngleDiff));
        ShuyanAnimator.SetFloat(ThrowRotationSpeedId, Mathf.Sign(AngleDiff));

        float CurrentAngle = FirstAngle;

        while (Mathf.Abs(CurrentAngle - TargetAngle) > 10)
        {
            RotationSpeed = Mathf.Clamp(RotationSpeed + SpeedMultiplier * Time.deltaTime, 0, 1);
            SpeedMultiplier *= 1.16f;

            CurrentAngle = Mathf.Lerp(FirstAngle, TargetAngle, RotationSpeed);

            ShuyanTransform.rotation = Quaternion.Euler(0, CurrentAngle, 0);
            yield return new WaitForEndOfFrame();
        }

        // The original parent is restored before the throw so the enemy stops following the
        // character.
        EnemyController.transform.parent = OrgParent;

        EnemyController.StartThrowAnimation();
        ShuyanAnimator.SetTrigger(GreetPushId);
        
        GreetEnemyCombatController = null;
        Grabing = false;
        // Ends grab and greet state, then grants the greet focus reward.
        FinishGreet(true);
        AddToFocus(Shuyan.ArenaGreetFocus);
    }

    private void FinishBlock()
    {
        ShuyanAnimator.SetBool(BlockId, false);
        Shuyan.HoldingBlock = false;
    }

    /// <summary>
    /// A non-forced finish, as attacks request, is skipped while KeepGreet is set; a forced one
    /// always closes the greet, clears the timer and resets KeepGreet.
    /// </summary>
    private void FinishGreet(bool ForceToFinish)
    {
        if(ForceToFinish || KeepGreet == false)
        {
            Grabing = false;
            GreetEndTime = 0;

            ShuyanAnimator.SetBool(GreetId, false); 

            SetKeepGreet(false);
        }       
    }

    public void SetKeepGreet(bool Keep)
    {
        KeepGreet = Keep;
    }

    /// <summary>
    /// Resolves a melee hit; it is ignored during a mid-fight focus mode or when AllowAnimation is
    /// false. A block needs the block window open, an attack that does not break blocks, stamina
    /// above zero and the attacker inside BlockAngle of forward, and it costs the attack's
    /// StaminaDamage.
    /// </summary>
    public void TakeHit(EnemyCombatController EnemyController, ArenaAttackMove AttackObj)
    {
        if(EnemyController && AttackObj && this.Shuyan && AllowAnimation())
        {
            if (this.Shuyan.MidFightFocusMode != Shuyan.MidFightFocusModes.None)
            {
                return;
            }

            if (isBlocking() && AttackObj.BreakBlock == false && this.Shuyan.StaminaCount > 0 && CheckBlockAngle(EnemyController.EnemyTransform))
            {
                EnemyController.HitBlocked();
                ShuyanAnimator.SetTrigger(BlockSuccessId);

                this.Shuyan.AddStaminaCount(-AttackObj.StaminaDamage);

                AudioManager.PlaySfx(SfxType.Block);
                this.Shuyan.ShowBlockParticle(AttackObj);

                arenaShuyanBlockResult.Successful = !AttackObj.BreakBlock;
                EventManager.Instance.SendEvent<ArenaShuyanBlockResult>(arenaShuyanBlockResult);
            }
            else if (CurrentAttack == null || AllowAttackInterruption() || CurrentAttack.AttackPriority < AttackObj.AttackPriority)
            {                
                // The hit lands only if the character is not attacking, the current attack is in
                // its interruptible window, or the incoming priority is strictly higher; equal
                // priority misses. Example: current priority 2 is hit by incoming 3 and not by
                // incoming 2. Frenzy is gained before the range check.
                AddToFrenzy(this.Shuyan.ArenaTakeHitFrenzy);
                // Ranged attacks skip the distance check; melee must be within 1.3 times
                // AttackRange, otherwise the enemy is told it missed.
                if (AttackObj.RangeAttack || CheckEnemyInAttackRange(EnemyController))
                {
                    TakeDamage(AttackObj, EnemyController.EnemyTransform, EnemyController.Enemy.GetDamageMultiplier());
                    if(EnemyController.Enemy.CurrentSpecialPower == EnemyBase.EnemySpecialPowers.EnergyStrike)
                    {
                        this.Shuyan.AddDebuff(Debuff.DebuffTypes.EnergyStrikeDot, 3f, 12f, 12f);
                    }
                }
                else
                {
                    EnemyController.AttackHitMissed(AttackObj);
                }
            }
            else
            {
                EnemyController.AttackHitMissed(AttackObj);
            }
        }
    }

    /// <summary>
    /// Projectiles skip blocking and priority: a hit lands unless the character is dead, rolling,
    /// grabbing or in a focus mode.
    /// </summary>
    public void ProjectileTakeHit(ArenaAttackMove HitAttack, Transform TargetTransform, float DamageMultiplier)
    {   
        if (HitAttack && this.Shuyan && this.Shuyan.isDead() == false && Rolling == false && Grabing == false)
        {   
            if(this.Shuyan.MidFightFocusMode != Shuyan.MidFightFocusModes.None ||
                Singleton<GameManager>.Instance.FocusModeTriggered == true)
            {
                return;
            }
            TakeDamage(HitAttack, TargetTransform, DamageMultiplier);
        }
    }

    public void PlayTakeHitAnimation()
    {
        ShuyanAnimator.SetFloat(EnemyPositionAngleId, 0);
        StartTakeHitAnimation(true);
        this.Shuyan.PlayPainSound(BaseAttackMove.HitEffectTypes.LightEffect);
    }  

    /// <summary>
    /// Applies a landed hit. The signed angle to the attacker goes to the Animator first so the
    /// reaction plays from the right side, any push is ended, blocking still costs stamina, and a
    /// full knockdown meter replaces the hit reaction. Damage is applied even to a dead or just
    /// knocked down character. Example: Damage 10 with multiplier 1.5 deals 15, and the camera
    /// shakes by AttackForce times 3.
    /// </summary>
    private void TakeDamage(ArenaAttackMove HitAttack, Transform TargetTransform, float DamageMultiplier)
    {
        Vector3 DirectionBetween = TargetTransform.position - ShuyanTransform.position;
        float Angle = GetSignedAngleWithShuyan(DirectionBetween);

        ShuyanAnimator.SetFloat(EnemyPositionAngleId, Angle);

        if (CurrentPushItem)
        {
            CurrentPushItem.FinishMovement();
        }

        if (this.Shuyan.isDead() == false)
        {
            if (isBlocking())
            {
                this.Shuyan.AddStaminaCount(-HitAttack.StaminaDamage);
            }

            if (AddKnockdownPower(TargetTransform, HitAttack.KnockdownPower) == false)
            {
                bool IsLightAttack = HitAttack.HitEffectType == BaseAttackMove.HitEffectTypes.LightEffect;
                StartTakeHitAnimation(IsLightAttack);
            }
        }

        float DamageAmount = HitAttack.Damage * DamageMultiplier;
        this.Shuyan.TakeDamage(DamageAmount, false);

        Singleton<FeedbackManager>.Instance.ShakeCamera(HitAttack.AttackForce * 3);

        if (Singleton<GameManager>.Instance.Shuyan.CurrentSpecialPower != Shuyan.ShuyanSpecialPowers.SpiritShield)
        {
            Singleton<FeedbackManager>.Instance.ScreenTakeDamageFlash();
        }     
        this.Shuyan.ShowTakeHitParticle(HitAttack, TargetTransform.rotation);
        this.Shuyan.PlayAttackHitSound(HitAttack);
        this.Shuyan.PlayPainSound(HitAttack.SoundEffectType);
        this.Shuyan.DisableTrail();

        // Being hit ends any grab and drops buffered input.
        Grabing = false;
        ClearBuffer();
    }

    /// <summary>
    /// Light hits play with force 0.2, every other kind with 1.
    /// </summary>
    private void StartTakeHitAnimation(bool isLightAttack)
    {
        if (isLightAttack)
        {
            ShuyanAnimator.SetFloat(AttackForceId, 0.2f);
        }
        else
        {
            ShuyanAnimator.SetFloat(AttackForceId, 1);
        }      
        ShuyanAnimator.SetTrigger(TakeHitId);
    }

    /// <summary>
    /// Drops the current attack and resets the heavy chain count on both entering and leaving the
    /// damaged state.
    /// </summary>
    public void SetTakingDamage(bool Value)
    {
        TakingDamage = Value;
        CurrentAttack = null;
        HeavyAttackCount = 0;
    }

    /// <summary>
    /// Records the move now playing so TakeHit can compare priorities and AttackHit knows what to
    /// deal; an enemy target is warned of the incoming attack.
    /// </summary>
    public void ArenaAttackStarted(ArenaAttackMove AttackObj)
    {
        CurrentAttack = AttackObj;
        this.Shuyan.PlayWooshSound();
        this.Shuyan.PlayGruntSound(CurrentAttack);
        if(AttackTargetObject as EnemyCombatController)
        {
            ((EnemyCombatController)AttackTargetObject).IncomingAttack();
        }
    }

    public void AttackHitSuccesfull(ArenaAttackMove AttackObj)
    {
        this.Shuyan.IncreaseComboHitCount();
    }

    public void AttackHitMissed(ArenaAttackMove AttackObj)
    {
        this.Shuyan.ShowAttackMissedEffect(AttackObj);
    }

    /// <summary>
    /// Deals CurrentAttack: area attacks hit each live, standing enemy within 1.3 times
    /// AttackRange, others hit only the stored target if it is still in that range. AllowNextAttack
    /// is reopened in every case, which lets a buffered or new light attack follow.
    /// </summary>
    public void AttackHit()
    {
        if (CurrentAttack)
        {
            if (CurrentAttack.AreaDamage)
            {
                List<EnemyBase> ActiveEnemies = Singleton<EntityManager>.Instance.GetActiveEnemies();
                for (int i = 0; i < ActiveEnemies.Count; i++)
                {
                    if (ActiveEnemies[i].isDead() == false && ActiveEnemies[i].isKnockedDown() == false && CheckEnemyInAttackRange(ActiveEnemies[i].CombatController))
                    {
                        ActiveEnemies[i].CombatController.TakeHit(CurrentAttack, ShuyanTransform);
                    }
                }
            }
            else if (AttackTargetObject && CheckEnemyInAttackRange(AttackTargetObject))
            {
                AttackTargetObject.TakeHit(CurrentAttack, ShuyanTransform);
            }
        }
        AllowNextAttack = true;
    }

    /// <summary>
    /// Example: with AttackRange 1.25 the limit is 1.625, measured between full 3D positions.
    /// </summary>
    private bool CheckEnemyInAttackRange(Attackable Target)
    {            
        return Vector3.Distance(ShuyanTransform.position, Target.transform.position) < (AttackRange * 1.3f);
    }
    
    public bool isInIdle()
    {
        return InIdle;
    }

    public Attackable GetCurrentAttackTarget()
    {
        return AttackTargetObject;
    }

    /// <summary>
    /// Entering idle resets combat state: no current attack, attacks allowed, grab ended, heavy
    /// chain and combo count reset.
    /// </summary>
    public void ArenaIdleStarted()
    {
        InIdle = true;
        CurrentAttack = null;
        AllowNextAttack = true;
        Grabing = false;
        HeavyAttackCount = 0;

        this.Shuyan.DisableTrail();
        this.Shuyan.SetIdleType(0f, false);
        this.Shuyan.ResetComboHitCount();
    }

    public void ArenaIdleExit()
    {
        InIdle = false;
    }

    public void HitBlocked()
    {
        EventManager.Instance.SendEvent<ArenaShuyanAttackBlocked>(arenaShuyanAttackBlocked);
    }

    /// <summary>
    /// Buffered follow-ups are dropped when the hit enemy is dead or knocked down, so the character
    /// does not chase a target it cannot hit.
    /// </summary>
    public void HitSuccessful(EnemyCombatController EnemyCC)
    {
        AddToFrenzy(this.Shuyan.ArenaAttackHitFrenzy);

        if (EnemyCC.isDead() || EnemyCC.isKnockedDown()) 
        {
            ClearBuffer();
        }
    }

    /// <summary>
    /// Buffered input is dropped so nothing replays once focus mode begins.
    /// </summary>
    public void TriggerFocusMode()
    {
        ClearBuffer();
    }

    /// <summary>
    /// Closes greet and block directly, without the KeepGreet check.
    /// </summary>
    public void StartFocusMode()
    {
        ShuyanAnimator.SetBool(GreetId, false);
        FinishBlock();
    }

    /// <summary>
    /// Picks one of four death variants, 0 to 3; a death from damage over time also plays a light
    /// hit reaction, since no hit animation came with it.
    /// </summary>
    public void Die(bool byDOT)
    {
        ShuyanAnimator.SetInteger(DeathNoId, Random.Range(0, 4));
        ShuyanAnimator.SetBool(DeathId, true);
        if (byDOT)
        {
            StartTakeHitAnimation(true);
        }
    }

    /// <summary>
    /// While blocking and not greeting, the character turns to face an enemy starting its windup,
    /// which helps the later block angle check pass.
    /// </summary>
    public void EnemyArenaAnticStarted(EnemyCombatController EnemyController)
    {
        if (isBlocking() && isGreeting() == false && Singleton<GameManager>.Instance.FocusModeTriggered == false)
        {          
            SetShuyanRotation(EnemyController.EnemyTransform.position, true, true);
        }
    }

    /// <summary>
    /// An enemy starting an attack during an open greet is tested for a grab; otherwise a blocking
    /// character turns toward it.
    /// </summary>
    public void EnemyArenaAttackStarted(EnemyCombatController EnemyController)
    {
        if (isGreeting() && ShuyanAnimator.GetBool(GreetId) == true && AllowAnimation())
        {
            CheckGreetSuccess(EnemyController);
        }
        else if (isBlocking())
        {
            SetShuyanRotation(EnemyController.EnemyTransform.position, true, true);
        }
    }

    /// <summary>
    /// Vector3.Angle is unsigned, so the cone is symmetric; with BlockAngle 45 the block covers 90
    /// degrees in total.
    /// </summary>
    public bool CheckBlockAngle(Transform EnemyTransform)
    {
        Vector3 Direction = EnemyTransform.position - ShuyanTransform.position;
        float Angle = Vector3.Angle(Direction, ShuyanTransform.forward);
        return Angle < BlockAngle;
    }

    public bool CheckGreetAngleAndDistance(Transform EnemyTransform)
    {
        Vector3 Direction = EnemyTransform.position - ShuyanTransform.position;
        float Angle = Vector3.Angle(Direction, ShuyanTransform.forward);

        return Angle < GreetAngle && Vector3.Distance(ShuyanTransform.position, EnemyTransform.position) < AttackRange * 1.15f;
    }

    /// <summary>
    /// The sign comes from Cross(Direction, forward) against up: with forward +z, an attacker on +x
    /// gives (0,-1,0) and -90, one on -x gives +90. Straight ahead or behind gives a zero cross,
    /// which Mathf.Sign turns into +1, so 0 and 180.
    /// </summary>
    private float GetSignedAngleWithShuyan(Vector3 Direction)
    {
        float Angle = GetAngleWithShuyan(Direction);
        float Sign = Mathf.Sign(Vector3.Dot(Vector3.up, Vector3.Cross(Direction, ShuyanTransform.forward)));
        return Angle * Sign;
    }

    private float GetAngleWithShuyan(Vector3 Direction)
    {
        float Angle = Vector3.Angle(Direction, ShuyanTransform.forward);
        return Angle;
    }

    /// <summary>
    /// Faces the target, stops, and places the character MoveAmount away from it along the line
    /// between them at height 0. The turn is forced only when no attack is playing. Example: enemy
    /// at (2,0,0), character at (0,0,0) and MoveAmount 1.1 give the snap position (0.9,0,0).
    /// </summary>
    private void SnapToEnemy( Transform TargetTransform, float MoveAmount)
    {
        if (TargetTransform)
        {
            Vector3 EnemyPosition = TargetTransform.position;
            EnemyPosition.y = 0;
 
            SetShuyanRotation(EnemyPosition, CurrentAttack == null, false);
            ShuyanStop();
            
            Vector3 DistToTarget = (ShuyanTransform.position - EnemyPosition).normalized;

            Vector3 SnapPosition = EnemyPosition + DistToTarget * MoveAmount;
            SnapPosition.y = 0;
            this.Shuyan.SnapToTarget(SnapPosition);
        }
    }

    /// <summary>
    /// Marks rolling, raises mass to 20 plus ten times the original (30 for mass 1) so the roller
    /// is harder to push in collisions, and drops target, buffer and movement.
    /// </summary>
    public void ShowRollDustEffect()
    {
        Rolling = true;
        myRigidBody.mass = 20 + (originalMass * 10);
        this.Shuyan.ShowCombatRollDustEffect();
        AttackTargetObject = null;
        ClearBuffer();
        ShuyanStop();
    }

    /// <summary>
    /// Reverses ShowRollDustEffect, restoring the mass saved in Awake.
    /// </summary>
    public void DisableRollDustEffect()
    {
        Rolling = false;
        myRigidBody.mass = originalMass;
        this.Shuyan.DisableCombatRollDustEffect();
    }

    public void AddToFocus(float Value)
    {
        this.Shuyan.AddToFocus(Value);
    }

    public void AddToFrenzy(float Value)
    {
        this.Shuyan.AddToFrenzy(Value);
    }

    /// <summary>
    /// Prefers the nearest enemy that is attacking and not recovering; when none qualifies, returns
    /// the nearest other live, standing enemy, or null when there is none.
    /// </summary>
    public EnemyBase GetClosestAttackingEnemy()
    {
        EnemyBase ClosestAttacker = null;
        EnemyBase ClosestNearby = null;
        float ClosestDistance = int.MaxValue;
        float ClosestDistanceToNearby = int.MaxValue;
        List<EnemyBase> ActiveEnemies = Singleton<EntityManager>.Instance.GetActiveEnemies();

        for (int i = 0; i < ActiveEnemies.Count; i++)
        {
            if (ActiveEnemies[i].isDead() == false && ActiveEnemies[i].isKnockedDown() == false)
            {
                float Distance = Vector3.Distance(ActiveEnemies[i].EnemyTransform.position, ShuyanTransform.position);
                if (ActiveEnemies[i].CombatController.isAttacking() && ActiveEnemies[i].CombatController.AttackState != EnemyCombatController.AttackStates.Recovery)
                {
                    if (ClosestAttacker == null || ClosestDistance > Distance)
                    {
                        ClosestAttacker = ActiveEnemies[i];
                        ClosestDistance = Distance;
                    }
                }
                else if (ClosestNearby == null || ClosestDistanceToNearby > Distance)
                {
                    ClosestNearby = ActiveEnemies[i];
                    ClosestDistanceToNearby = Distance;
                }
            }
        }

        if(ClosestAttacker)
        {
            ClosestNearby = ClosestAttacker;
        }

        return ClosestNearby;
    }

    /// <summary>
    /// An enemy within angle degrees of forward and within SnapRange (1.4) is a primary candidate;
    /// one between angle and twice angle within 2.1 is secondary. The nearest primary wins, then
    /// the nearest secondary. Example with angle 50: an enemy 30 degrees off at 1.2 beats one 70
    /// degrees off at 0.5. With forShuyanBlock, the first attacking enemy in the primary cone by
    /// list order is returned regardless of distance, and no secondary.
    /// </summary>
    public EnemyBase GetClosestEnemy(float angle, bool forShuyanBlock = false)
    {
        List<EnemyBase> ActiveEnemies = Singleton<EntityManager>.Instance.GetActiveEnemies();

        EnemyBase Primary = null;
        EnemyBase Secondary = null;
        float PrimaryDistance = Mathf.Infinity;
        float SecondaryDistance = Mathf.Infinity;

        for (int i = 0; i < ActiveEnemies.Count; i++)
        {
            if (ActiveEnemies[i].isDead() == false && ActiveEnemies[i].isKnockedDown() == false)
            {
                float CheckAngle = GetAngleWithShuyan(ActiveEnemies[i].transform.position - ShuyanTransform.position);
                if (CheckAngle <= angle)
                {
                    if (forShuyanBlock)
                    {
                        if (ActiveEnemies[i].CombatController.isAttacking())
                        {
                            Primary = ActiveEnemies[i];
                            break;
                        }
                        continue;
                    }

                    float CheckDist = Vector3.Distance(ActiveEnemies[i].transform.position, ShuyanTransform.position);
                    if (CheckDist <= SnapRange && CheckDist < PrimaryDistance)
                    {
                        Primary = ActiveEnemies[i];
                        PrimaryDistance = CheckDist;
                    }
                }
                else if (CheckAngle > angle && CheckAngle <= Mathf.Clamp(angle * 2, 0, 360))
                {
                    float CheckDist = Vector3.Distance(ActiveEnemies[i].transform.position, ShuyanTransform.position);
                    if (CheckDist <= SnapRange * 1.5f && CheckDist < SecondaryDistance)
                    {
                        Secondary = ActiveEnemies[i];
                        SecondaryDistance = CheckDist;
                    }
                }
            }
        }

        if (!forShuyanBlock)
        {
            if (Primary)
            {
                return Primary;
            }
            else if (Secondary)
            {
                return Secondary;
            }

            return null;
        }

        return Primary;
    }

    /// <summary>
    /// Only the target's height is zeroed. Attackables count as in reach within SnapRange, other
    /// interactables within 1; null is never in reach.
    /// </summary>
    private bool TargetInRange(Interactable AttackObject)
    {
        if (AttackObject)
        {
            Vector3 AttackTargetPosition = AttackObject.transform.position;
            AttackTargetPosition.y = 0;

            if (AttackObject as Attackable)
            {
                return Vector3.Distance(ShuyanTransform.position, AttackTargetPosition) <= SnapRange;
            }
            else
            {
                return Vector3.Distance(ShuyanTransform.position, AttackTargetPosition) <= 1;
            }
        }
        return false;
    }

    /// <summary>
    /// Empties the buffer and also resets queued light, heavy and interact triggers so an Animator
    /// trigger set earlier cannot fire later; it reopens attacks as well.
    /// </summary>
    private void ClearBuffer()
    {
        NextAttackBuffered = 0;
        BufferedTargetObject = null;
        ShuyanAnimator.ResetTrigger(LightAttackId);
        ShuyanAnimator.ResetTrigger(HeavyAttackId);
        ShuyanAnimator.ResetTrigger(InteractId);
        AllowNextAttack = true;
    }

    private void SetAttackToBuffer(Interactable AttackObject, int AttackType)
    {
        NextAttackBuffered = AttackType;
        BufferedTargetObject = AttackObject;
    }

    /// <summary>
    /// The optional buffer clear runs even when the move is then refused during a greet, grab or
    /// roll. A new target resets progress tracking.
    /// </summary>
    public void SetMoveTargetPosition(Vector3 MoveToPos, bool ClearAttackBuffer)
    {
        if (ClearAttackBuffer)
        {
            ClearBuffer();
        }

        if (isGreeting() || Grabing || Rolling)
        {
            return;
        }
        PreviousDistance = float.MaxValue;
        CheckCountBeforeStopMove = 0;
        MoveTargetPosition = MoveToPos;
    }

    /// <summary>
    /// Stops and clears the buffer when within 0.15, when the distance has grown more than 0.25
    /// past the best so far, or after more than 20 steps without progress. While an attack is
    /// playing the speed stays 0 but the target is kept, so walking resumes afterwards.
    /// </summary>
    private void ShuyanMove()
    {
        float DistanceToTarget = Vector3.Distance(ShuyanTransform.position, MoveTargetPosition);
        float NewDistance = DistanceToTarget - PreviousDistance;

        if (DistanceToTarget < 0.15f || NewDistance > 0.25f || CheckCountBeforeStopMove > 20)
        {
            ShuyanStop();
            ClearBuffer();
        }
        else
        {
            float MoveSpeed = 0;

            if (CurrentAttack == null )
            {
                if (NewDistance < 0)
                {
                    PreviousDistance = DistanceToTarget;
                }
                else
                {
                    CheckCountBeforeStopMove++;
                }
                SetShuyanRotation(MoveTargetPosition, false, false);
                // Far away or chasing a buffered target, speed eases toward 5 by 3.5 percent of
                // the gap per step (0.175 from rest); near a plain move target it eases toward 1
                // by 10 percent. Run then caps it at MaximumSpeed.
                if (DistanceToTarget > 0.6f || BufferedTargetObject)
                {
                    MoveSpeed = Mathf.Lerp(this.Shuyan.CurrentSpeed, 5, 0.035f);
                }
                else
                {
                    MoveSpeed = Mathf.Lerp(this.Shuyan.CurrentSpeed, 1, 0.1f);
                }
            }
            Run(MoveSpeed);
        }
    }

    /// <summary>
    /// Clears the move target to the Vector3.one marker but leaves the buffer alone.
    /// </summary>
    public void ShuyanStop()
    {
        Run(0);
        MoveTargetPosition = Vector3.one;
    }

    /// <summary>
    /// Replays the buffered action once its target is in reach, stopping first; if the walk has
    /// ended with the target still out of reach, the buffer is dropped.
    /// </summary>
    private void ShuyanAttack()
    {   
        if (TargetInRange(BufferedTargetObject))
        {
            ShuyanStop();
            if (BufferedTargetObject as Attackable)
            {
                if (NextAttackBuffered == 1)
                {
                    LightAttack((Attackable)BufferedTargetObject);
                }
                else
                {
                    HeavyAttack((Attackable)BufferedTargetObject);
                }
            }
            else
            {
                InteractWithTargetObject(BufferedTargetObject);
            }
        }
        else if(MoveTargetPosition == Vector3.one)
        {
            ClearBuffer();
        }
    }

    /// <summary>
    /// Out of reach: start walking, buffer the action and return false so the caller stops. In
    /// reach or null: clear the stored attack target and return true so the caller carries on.
    /// </summary>
    private bool CheckAttackSnap(Interactable AttackObject, int AttackType)
    {
        if (AttackObject != null && TargetInRange(AttackObject) == false)
        {
            SetMoveTargetPosition(AttackObject.transform.position, false);
            SetAttackToBuffer(AttackObject, AttackType);
            return false;
        }
        AttackTargetObject = null;
        return true;
    }

    /// <summary>
    /// When attacks are allowed: close block and greet, skip downed or dead enemies, walk first if
    /// out of reach, divert to focus mode if a transition is pending, then snap to 1.1 from the
    /// target and play a light attack. When not allowed, the attack is buffered unless that target
    /// is already buffered, and replays once AttackHit or idle reopens attacks.
    /// </summary>
    public void LightAttack(Attackable AttackObject)
    {
        if(AttackObject && LightAttackEnabled && TakingDamage == false && AllowAnimation() && isGreeting() == false)
        {
            EnemyCombatController Enemy = null;

            if (AttackObject as EnemyCombatController)
            {
                Enemy = (EnemyCombatController)AttackObject;
            }

            if (AttackAllowed())
            {
                FinishBlock();
                FinishGreet(false);

                if (Enemy)
                {
                    if (Enemy.isKnockedDown() || Enemy.isDead())
                    {
                        ClearBuffer();
                        return;
                    }
                }
                if (CheckAttackSnap(AttackObject, 1) == false)
                {
                    return;
                }

                if (CheckFocusTransition(AttackObject))
                {
                    return;
                }

                ClearBuffer();

                // Random.Range with ints excludes the upper bound, giving 1 to 4.
                int AttackType = Random.Range(1, 5);
                AttackTargetObject = AttackObject;
                SnapToEnemy(AttackObject.transform, AttackRange - 0.15f);

                if (GreetFlurryEnabled && Enemy && Enemy.isDazed())
                {
                    AttackType = 5;
                }

                // Below 30 health on the last enemy of the wave a finisher plays instead, and
                // AllowNextAttack is left as it was.
                if (Enemy != null && Enemy.GetCurrentHealth() < 30 && Singleton<EntityManager>.Instance.IsLastEnemyOfWave(Enemy.Enemy))
                {
                    ShuyanAnimator.SetTrigger(CombatFinisherId);
                }
                else
                {
                    AllowNextAttack = false;
                    ShuyanAnimator.SetInteger(RandomLightAttackId, AttackType);
                    ShuyanAnimator.SetTrigger(LightAttackId);
                }
                shuyanArenaActionEvent.ArenaAction = ShuyanArenaActionEvent.ActionType.Light;
                EventManager.Instance.SendEvent<ShuyanArenaActionEvent>(shuyanArenaActionEvent);
            }
            else if (BufferedTargetObject != AttackObject)
            {
                if (Enemy)
                {
                    if (Enemy && Enemy.isKnockedDown() == false && Enemy.isDead() == false) 
                    {
                   SetAttackToBuffer(Enemy, 1);
                }
                }
                else
                {
                    SetAttackToBuffer(AttackObject, 1);
                }
            }
        }
    }

    /// <summary>
    /// Same flow as LightAttack with buffer kind 2; here the action event is sent before the focus
    /// check, and the variant depends on player type.
    /// </summary>
    public void HeavyAttack(Attackable AttackObject)
    {
        if (AttackObject && HeavyAttackEnabled && TakingDamage == false && AllowAnimation() && isGreeting() == false)
        {
            EnemyCombatController Enemy = null;

            if (AttackObject as EnemyCombatController)
            {
                Enemy = (EnemyCombatController)AttackObject;
            }

            if (AttackAllowed())
            {
                FinishBlock();
                FinishGreet(false);

                if (Enemy) 
                {
                    if (Enemy.isKnockedDown() || Enemy.isDead())
                    {
                        ClearBuffer();
                        return;
                    }
                }  
                
                if (CheckAttackSnap(AttackObject, 2) == false)
                {
                    return;
                }
                
                shuyanArenaActionEvent.ArenaAction = ShuyanArenaActionEvent.ActionType.Heavy;
                EventManager.Instance.SendEvent<ShuyanArenaActionEvent>(shuyanArenaActionEvent);

                if (CheckFocusTransition(AttackObject))
                {
                    return;
                }

                ClearBuffer();
                AttackTargetObject = AttackObject;
                SnapToEnemy(AttackObject.transform, AttackRange - 0.15f);

                // HeavyAttackCount grows only with sweep kick enabled and resets on idle or
                // SetTakingDamage, so the Animator sees how many heavies came in a row.
                if (SweepKickEnabled)
                {
                    HeavyAttackCount++;
                }

                if (Enemy != null && Enemy.GetCurrentHealth() < 30 && Singleton<EntityManager>.Instance.IsLastEnemyOfWave(Enemy.Enemy))
                {
                    ShuyanAnimator.SetTrigger(CombatFinisherId);
                }
                else
                {
                    ShuyanAnimator.SetInteger(AttackCountId, HeavyAttackCount);
                    
                    // The Shuyan player type gets a random variant 1 to 3; other types always use
                    // 3.
                    if(Shuyan.PlayerType == Shuyan.PlayerTypes.Shuyan)
                    {
                        ShuyanAnimator.SetInteger(RandomHeavyAttackId, Random.Range(1, 4));
                    }
                    else
                    {
                        ShuyanAnimator.SetInteger(RandomHeavyAttackId, 3);
                    }
                    
                    ShuyanAnimator.SetTrigger(HeavyAttackId);
                }
            }
            else if (BufferedTargetObject != AttackObject)
            {
                if (Enemy)
                {
                    if (Enemy && Enemy.isKnockedDown() == false && Enemy.isDead() == false) 
                {
                    SetAttackToBuffer(Enemy, 2);
                }
                }
                else
                {
                    SetAttackToBuffer(AttackObject, 2);
                }
            }
        }
    }

    /// <summary>
    /// Drops buffered input before triggering the interaction animation with a fixed interaction
    /// number.
    /// </summary>
    public void CastSpell()
    {
        ClearBuffer();
        ShuyanAnimator.SetTrigger(InteractId);
        ShuyanAnimator.SetInteger(InteractNoId, 6);
    }

    /// <summary>
    /// Walks first if out of reach (buffer kind 3), then stops, snaps to 0.9 from the object and
    /// faces it. The finished flag is cleared before the trigger and set again by
    /// InteractionFinished. For a push item the character is parented to the item, so it moves with
    /// it until InteractionFinished.
    /// </summary>
    public void InteractWithTargetObject(Interactable InteractTargetObject)
    {
        if (CheckAttackSnap(InteractTargetObject, 3) == false || !AllowAnimation())
        {
            return;
        }
        ShuyanStop();
        SnapToEnemy(InteractTargetObject.transform, 0.9f);
        SetShuyanRotation(InteractTargetObject.transform.position, true, false);
        ClearBuffer();
        ShuyanAnimator.SetBool(InterractFinishedId, false);
        ShuyanAnimator.SetTrigger(InteractId);
        ShuyanAnimator.SetInteger(InteractNoId, (int)InteractTargetObject.ActionType);
        if(InteractTargetObject.ActionType == Interactable.ActionTypes.PushItem)
        {
            CurrentPushItem = (InteractablePushItem)InteractTargetObject;
            ShuyanTransform.parent = InteractTargetObject.transform;
        }
        CurrentInterractableObject = InteractTargetObject;
    }

    /// <summary>
    /// Runs the action of the interactable chosen by the last InteractWithTargetObject; nothing
    /// happens if none was chosen.
    /// </summary>
    public void InterractObject()
    {
        if(CurrentInterractableObject)
        {
            CurrentInterractableObject.Interact();
        }
    }

    /// <summary>
    /// Before an attack on a standing, non-dodging enemy, a pending hard transition switches to
    /// Frenzy and a soft one to Focus, preparing the switch on that enemy and resetting resources
    /// and the timer. True makes the caller abort the attack. Hard is checked first, so it wins
    /// when both are pending.
    /// </summary>
    private bool CheckFocusTransition(Attackable AttackObject)
    {
        bool Focus = false;
        if (AttackObject as EnemyCombatController)
        {
            EnemyCombatController EnemyCC = (EnemyCombatController)AttackObject;

            if(EnemyCC.Enemy.isKnockedDown() || EnemyCC.Enemy.isDead() || EnemyCC.isDodging())
            {
                return false;
            }

            if (this.Shuyan.isInHardTransition())
            {
                this.Shuyan.MidFightFocusMode = Shuyan.MidFightFocusModes.Frenzy;
                Singleton<GameManager>.Instance.PrepareSwitchToFocus(EnemyCC.Enemy);
                this.Shuyan.ResetResources();
                this.Shuyan.ResetTransitionTimer();
                Focus = true;
            }
            else if (this.Shuyan.isInSoftTransition())
            {
                this.Shuyan.MidFightFocusMode = Shuyan.MidFightFocusModes.Focus;
                Singleton<GameManager>.Instance.PrepareSwitchToFocus(EnemyCC.Enemy);
                this.Shuyan.ResetResources();
                this.Shuyan.ResetTransitionTimer();
                Focus = true;
            }
        }
        return Focus;
    }

    /// <summary>
    /// Unparents the character from any pushed item and clears the push state, which also ends the
    /// roll and rotation exceptions it granted.
    /// </summary>
    public void InteractionFinished()
    {

        ShuyanAnimator.SetBool(InterractFinishedId, true);
        ShuyanTransform.parent = null;
        CurrentPushItem = null;
    }
}
