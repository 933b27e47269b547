/*
 * Drives one enemy's arena combat by turning AI requests such as attacks, blocks, dodges, charges
 * and teleports into Animator parameters. Each request is gated by animator-driven floats like
 * AllowAttack, Blocking and Dodging, and by the enemy's state on EnemyBase. Public methods called
 * during animations record the current move and advance AttackState from Antic to Hit to Recovery,
 * and they handle the strike, knockdown and return to idle. Incoming hits are resolved in TakeHit
 * and then applied in TakeDamage, which fills a knockdown meter that drains each frame. Changes
 * are reported to local listeners through CombatControllerCallBack and to the wider game through
 * EventManager.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Events;

/// <summary>
/// Comunicates with the other main components, for example it's used to process the AnimationEvents
/// by calling methods that are in other components
/// </summary>
public class EnemyCombatController : Attackable {
   
    /// <summary>
    /// Damage this enemy deals to another enemy it runs into while flying after a throw; applied in
    /// OnCollisionEnter.
    /// </summary>
    public ArenaAttackMove CollisionDamage;
    /// <summary>
    /// Hit this enemy applies to itself through TakeHit when a charge runs into an object on the
    /// Destructibles layer.
    /// </summary>
    public ArenaAttackMove ChargeCollisionDamage;
    /// <summary>
    /// Cached in Start, so it is null for anything that runs before Start.
    /// </summary>
    internal Transform EnemyTransform;
    internal EnemyBase Enemy;
    /// <summary>
    /// Set by AttackStarted and cleared by ReturnedToIdle. Non-null means isAttacking, and its
    /// AttackPriority decides in TakeHit whether an incoming hit can interrupt it.
    /// </summary>
    internal ArenaAttackMove CurrentAttack;

    /// <summary>
    /// Moves from Antic (AnticStarted) to Hit (AnticEnded or StartAttack) to Recovery (AttackHit).
    /// Update runs the greet check only during Antic.
    /// </summary>
    internal AttackStates AttackState;
    public enum AttackStates
    {
        Antic,
        Hit, 
        Recovery
    }

    /// <summary>
    /// Seconds that an accepted Block keeps the Block animator bool set before Update clears it.
    /// </summary>
    public float ArenaBlockDuration = 0.8F;
    /// <summary>
    /// Seconds from Knockdown until Update calls AwakeFromKnockdown. A value of zero makes Update
    /// call AwakeFromKnockdown every frame.
    /// </summary>
    public float KnockDownDuration = 3;
    /// <summary>
    /// AddKnockdownPower clamps the meter to this value, and reaching it exactly triggers
    /// Knockdown.
    /// </summary>
    public float KnockdownMeterMax = 100;
    /// <summary>
    /// Subtracted once per frame in Update, not once per second. At 60 frames per second, 0.1
    /// drains 6 points each second.
    /// </summary>
    public float KnockdownDownRate = 0.1F;
    
    
    public float SpecialRangeMin = 1.25F;
    public float SpecialRangeMax = 4f;

    /// <summary>
    /// AttackStarted pulls the enemy in when the target is farther than AttackRange but closer than
    /// this.
    /// </summary>
    internal float SnapRange = 2F;
    /// <summary>
    /// Reach used by AttackHit (multiplied by 1.25), by AttackStarted's snap (minus 0.1) and by the
    /// post-hit snap in TakeHit.
    /// </summary>
    internal float AttackRange = 1.25F;

    /// <summary>
    /// A single event object is reused for every announcement: attacks, blocks, fakes and the bull
    /// rush. Its ArenaAttack field is overwritten before each send.
    /// </summary>
    Events.EnemyStartedAttack startedAttackEvent;
    /// <summary>
    /// True after soft kung fu damage or a throw, and cleared when the enemy returns to idle. Die
    /// uses it to force death animation 5.
    /// </summary>
    bool LastDamageIsSoft = false;

    /// <summary>
    /// Parameter names are hashed once, so the frequent Animator get and set calls skip string
    /// lookups.
    /// </summary>
    private int SpeedZId = Animator.StringToHash("SpeedZ");
    private int SpeedXId = Animator.StringToHash("SpeedX");
    private int BlockIdleId = Animator.StringToHash("BlockIdle");
    private int AnimationSpeedId = Animator.StringToHash("AnimationSpeed");

    /// <summary>
    /// Read by AttackAllowed, where a value of 1 or more permits attacks, fakes, ranged attacks and
    /// dodges.
    /// </summary>
    private int AllowAttackId = Animator.StringToHash("AllowAttack");
    
    /// <summary>
    /// isBlocking reads this float (1 or more means blocking). It is separate from the Block bool
    /// that Block and StopArenaBlock write.
    /// </summary>
    private int BlockingId = Animator.StringToHash("Blocking");
    private int BlockId = Animator.StringToHash("Block");
	private int PushedBackId = Animator.StringToHash("PushedBack");
    private int ThrowRotationSpeedId = Animator.StringToHash("ThrowRotationSpeed");
    private int GreetGrabedId = Animator.StringToHash("GreetGrabed");

    /// <summary>
    /// When this float is 1 or more, any hit may interrupt the current attack in TakeHit.
    /// </summary>
    private int InterruptableId = Animator.StringToHash("Interruptable");
    private int FakeAttackId = Animator.StringToHash("FakeAttack");
    private int FakeAttackNoId = Animator.StringToHash("FakeAttackNo");
    private int ArenaAttackId = Animator.StringToHash("ArenaAttack");
    private int ArenaAttackNoId = Animator.StringToHash("ArenaAttackNo");

    private int RangeAttackId = Animator.StringToHash("RangeAttack");
    private int RangeAttackNoId = Animator.StringToHash("RangeAttackNo");
    private int CounterId = Animator.StringToHash("Counter");
    private int CounterNoId = Animator.StringToHash("CounterNo");
    private int FocusStartAttackId = Animator.StringToHash("FocusStartAttack");
    private int StartAttackId = Animator.StringToHash("StartAttack");

    private int TakeHitId = Animator.StringToHash("TakeHit");
    private int BlockSuccessId = Animator.StringToHash("BlockSuccess");
    private int AttackForceId = Animator.StringToHash("AttackForce");
    private int TakeHitHorizontalId = Animator.StringToHash("TakeHitHorizontal");
    private int TakeHitVerticalId = Animator.StringToHash("TakeHitVertical");

    private int DeathTriggerId = Animator.StringToHash("DeathTrigger");
    private int DeathId = Animator.StringToHash("Death");
    private int DeathNoId = Animator.StringToHash("DeathNo");
    private int KnockdownTriggerId = Animator.StringToHash("KnockdownTrigger");
    private int KnockdownId = Animator.StringToHash("Knockdown");
    private int KnockdownNoId = Animator.StringToHash("KnockdownNo");

    private int DodgeId = Animator.StringToHash("Dodge");
    private int DodgeDirectionId = Animator.StringToHash("DodgeDirection");
    private int DodgingId = Animator.StringToHash("Dodging");

    /// <summary>
    /// Grows by each hit's KnockdownPower, drains in Update and is reset to 0 by Knockdown.
    /// </summary>
    float CurrentKnockdownMeter;
    /// <summary>
    /// Level time at which Update ends a knockdown. Zero means no get-up is pending.
    /// </summary>
    float KnockdownGetUpTime;
    float ArenaBlockEndTime;
    /// <summary>
    /// isDazed stays true until this time. StartThrowAnimation sets it and StartTakeHitAnimation
    /// clears it.
    /// </summary>
    float DazedFinishTime;
    float DazeDuration = 2.5F;
    
    private Animator EnemyAnimator;    
    int EnemyLayer;
    int DestructiblesLayer;


    /// <summary>
    /// The running charge coroutine, kept so that a new charge or StopCharging can stop it.
    /// </summary>
    private IEnumerator Charger;
    RigidbodyConstraints KnockdownConstraints;
    /// <summary>
    /// While true, OnCollisionEnter ends the charge instead of handling collisions from a thrown
    /// body.
    /// </summary>
    private bool Charging = false;
    private GameObject ChargeSonic;
    private GameObject ChargeTail;

    public enum EnemyCallBackType {Death, Knockdown, Awake, TakeHit, IncomingAttack, ReturnedToIdle, ProjectileFired, AttackSuccess };
    
    

    /// <summary>
    /// Receives every EnemyCallBackType that FireCallback raises.
    /// </summary>
    public event Action<EnemyCallBackType> CombatControllerCallBack;


    /// <summary>
    /// Builds the shared start-attack event here, with this enemy as its Entity and Arena as its
    /// attack type.
    /// </summary>
    void Awake()
    {        
        Enemy = gameObject.GetComponent<EnemyBase>();
        EnemyAnimator = gameObject.GetComponent<Animator>();
        startedAttackEvent = new EnemyStartedAttack();
        startedAttackEvent.Entity = Enemy;
        startedAttackEvent.AttackType = EnemyStartedAttack.EventAttackType.Arena;
    }

    void Start()
    {
        EnemyTransform = transform;
        // Layer indices compared against collision objects in OnCollisionEnter.
        EnemyLayer = LayerMask.NameToLayer("Enemies");
        DestructiblesLayer = LayerMask.NameToLayer("Destructibles");
    }

    void Update()
    {        
        if (!Enemy.isDead())
        {
            // Clamped at zero so the meter never goes negative.
            CurrentKnockdownMeter = Mathf.Max(0, CurrentKnockdownMeter - KnockdownDownRate);
            // Grouped as (a get-up time is set and has passed) or (KnockDownDuration is zero).
            if (KnockdownGetUpTime != 0 && (KnockdownGetUpTime < Time.timeSinceLevelLoad) || KnockDownDuration == 0)
            {                
                AwakeFromKnockdown();
            }

            // During Shuyan-targeted wind-ups, a greeting Shuyan can make the attack start early.
            if (AttackState == AttackStates.Antic && Enemy.IsAttackTargetShuyan())
            {
                CheckForStartAttack();
            }

            // Blocks end by time here. When the enemy is not blocking, the blocking shader is
            // turned off only outside the Antic phase.
            if(isBlocking())
            {
                Enemy.ShowBlockingShader(true);
                if (ArenaBlockEndTime < Time.timeSinceLevelLoad)
                {
                    StopArenaBlock();
                }
            }
            else if (AttackState != AttackStates.Antic)
            {
                Enemy.ShowBlockingShader(false);
            }
        }
    }

    /// <summary>
    /// Starts the attack only if Shuyan is greeting, can be interrupted, and passes the greet angle
    /// and distance check against this enemy. Shuyan is then told to keep greeting.
    /// </summary>
    void CheckForStartAttack()
    {
        if (GameManager.Instance.Shuyan.CombatController.isGreeting() && GameManager.Instance.Shuyan.InterruptionAllowed())
        {            
            if (GameManager.Instance.Shuyan.CombatController.CheckGreetAngleAndDistance(EnemyTransform))
            {                
                StartAttack();
                GameManager.Instance.Shuyan.CombatController.SetKeepGreet(true);
            }
        }
    }

    /// <summary>
    /// Called at the start of the wind-up. Shows the telegraph (the heavy variant when the move's
    /// sound type is HeavyEffect) unless the move turns indicators off. It then records the move
    /// through AttackStarted, which may snap toward Shuyan, marks the enemy Attacking and notifies
    /// Shuyan's controller.
    /// </summary>
    public void AnticStarted(ArenaAttackMove AttackMove)
    {
        if (Enemy && !AttackMove.DontUseIndicator)
        {
            Enemy.ShowTelegraph(true, AttackMove.SoundEffectType == BaseAttackMove.HitEffectTypes.HeavyEffect);
            Enemy.ShowAttackIndicator(AttackMove);
        }
        AttackState = AttackStates.Antic;
        AttackStarted(AttackMove);

        Enemy.SetState(EnemyBase.EnemyState.Attacking, false);
        GameManager.Instance.Shuyan.CombatController.EnemyArenaAnticStarted(this);
    }

    public void AnticEnded(ArenaAttackMove AttackMove)
    {        
        if (Enemy)
        {
            Enemy.ShowTelegraph(false, false);
            // Undoes the ArenaAttackSpeedMultiplier that ArenaAttack applied to the wind-up.
            EnemyAnimator.SetFloat(AnimationSpeedId, 1);
        }
        AttackState = AttackStates.Hit;
    }

    public void AttackAnimationStarted()
    {
        // Sounds and Shuyan's notification run only when AnticStarted recorded a move.
        if (CurrentAttack)
        {            
            Enemy.PlayWhooshSound();
            Enemy.PlayGrountSound(CurrentAttack);
            GameManager.Instance.Shuyan.CombatController.EnemyArenaAttackStarted(this);            
        }
    }

    public void AttackAnimationEnded()
    {
        Enemy.DisableTrail();
    }

    public void ShowFlashShader()
    {
        if (Enemy)
        {
            Enemy.ShowFlashShader();
        }
    }

    /// <summary>
    /// Shared gate: nothing new may play while the enemy is knocked down, dead, grabbed or flying,
    /// or once focus mode has been triggered.
    /// </summary>
    bool AllowAnimation()
    {
        if (! Enemy)
        {
            return false;
        }

        return !Enemy.isKnockedDown() && !Enemy.isDead() && !Enemy.isGrabbed() && !Enemy.isFlying() && ! GameManager.Instance.FocusModeTriggered;
    }

    bool AttackAllowed()
    {
        return EnemyAnimator.GetFloat(AllowAttackId) >= 1;
    }


    /// <summary>
    /// Z is applied directly, but X moves 25% toward the requested value on each call. For example,
    /// a current 0 and a requested 1 give 0.25, then 0.4375 on the next call.
    /// </summary>
    public void Move(Vector3 SpeedVector)
    {
        if (EnemyAnimator)
        {
            var ActualSpeedX = Mathf.Lerp(EnemyAnimator.GetFloat(SpeedXId), SpeedVector.x, 0.25F);            
            EnemyAnimator.SetFloat(SpeedZId, SpeedVector.z);
            EnemyAnimator.SetFloat(SpeedXId, ActualSpeedX);
        }
    }

    /// <summary>
    /// AttackType becomes both the ArenaAttackNo animator integer and the event's AttackTypes
    /// value. Returns false when any gate fails, or when Shuyan is the target and cannot be
    /// interrupted.
    /// </summary>
    public bool ArenaAttack(int AttackType, int AttackNo)
    {
        if (AttackAllowed() && !isBlocking() && AllowAnimation() && Enemy.GetState() != EnemyBase.EnemyState.TakingDamage)
        {
            if (Enemy.IsAttackTargetShuyan() && ! GameManager.Instance.Shuyan.InterruptionAllowed())
            {
                return false;
            }
            EnemyAnimator.SetTrigger(ArenaAttackId);            
            EnemyAnimator.SetInteger(ArenaAttackNoId, AttackType);
            EnemyAnimator.SetFloat(AnimationSpeedId, Enemy.ArenaAttackSpeedMultiplier);
            startedAttackEvent.ArenaAttack = (AttackTypes) AttackType;
            // Types below 40 announce the attack. Types 40 to 42 play the bull rush powerup sound
            // instead, and higher types do neither.
            if (AttackType < 40)
            {
                EventManager.Instance.SendEvent(startedAttackEvent);                    
            }
            else if (AttackType == 40 || AttackType == 42 || AttackType == 41)
            {
                AudioManager.PlaySfx(SfxType.BullRushPowerup, 1);
            }
            return true;
        }
        return false;
    }

    /// <summary>
    /// Uses the same gates as ArenaAttack, except that taking damage does not prevent it. The
    /// projectile number is set before the trigger fires.
    /// </summary>
    public bool RangeAttack (int ProjectileType)
    {
        if (AttackAllowed() && ! isBlocking() && AllowAnimation())
        {
            if (Enemy.IsAttackTargetShuyan() && ! GameManager.Instance.Shuyan.InterruptionAllowed())
            {
                return false;
            }

            EnemyAnimator.SetInteger(RangeAttackNoId, ProjectileType);

            EnemyAnimator.SetTrigger(RangeAttackId);            
            return true;
        }
        return false;
    }

    /// <summary>
    /// A defensive block is allowed while taking damage or already blocking; other blocks are
    /// refused in those states. Each accepted block restarts the ArenaBlockDuration timer and
    /// announces AttackTypes.Block.
    /// </summary>
    public bool Block (bool Deffensive)
    {        
        if (AllowAnimation())
        {            
            if (Deffensive || ( Enemy.GetState () != EnemyBase.EnemyState.TakingDamage && Enemy.GetState () != EnemyBase.EnemyState.Blocking ))
            {                
                Enemy.SetState(EnemyBase.EnemyState.Blocking, false);
                EnemyAnimator.SetBool(BlockId, true);
                SetArenaBlockTime(ArenaBlockDuration);
                startedAttackEvent.ArenaAttack = AttackTypes.Block;
                EventManager.Instance.SendEvent(startedAttackEvent);                
                return true;
            }            
        }
        return false;
    }

    void SetArenaBlockTime(float Duration)
    {
        ArenaBlockEndTime = Time.timeSinceLevelLoad + Duration;
    }

    void StopArenaBlock()
    {
        EnemyAnimator.SetBool(BlockId, false);
    }

    /// <summary>
    /// Does not check isBlocking; any active block is dropped when the dodge starts.
    /// </summary>
    public bool Dodge (int Direction)
    {
        if (AttackAllowed() && AllowAnimation())
        {
            EnemyAnimator.SetInteger(DodgeDirectionId, Direction);
            EnemyAnimator.SetTrigger(DodgeId);
            StopArenaBlock();
            return true;
        }
        return false;
    }

    public bool BackFlip()
    {
        return Dodge(2);
    }

    /// <summary>
    /// FakeAttackNo is 1, 2 or 3, because the integer Random.Range excludes its maximum. Announced
    /// like a real attack, with AttackTypes.Fake.
    /// </summary>
    public bool FakeAttack()
    {    
       
        if (AttackAllowed() && ! isBlocking() && AllowAnimation())
        {
            EnemyAnimator.SetInteger(FakeAttackNoId, UnityEngine.Random.Range(1, 4));
            EnemyAnimator.SetTrigger(FakeAttackId);
            startedAttackEvent.ArenaAttack = AttackTypes.Fake;
            EventManager.Instance.SendEvent(startedAttackEvent);
            return true;
        } 
        return false;
    }

    /// <summary>
    /// Skips the AllowAttack check that other attacks require. CounterNo is 1 or 2.
    /// </summary>
    public bool CounterAttack()
    {
        if ( ! isBlocking() && AllowAnimation())
        {
            EnemyAnimator.SetInteger(CounterNoId, UnityEngine.Random.Range(1, 3));
            EnemyAnimator.SetTrigger(CounterId);
            return true;
        }
        return false;
    }

    /// <summary>
    /// Allowed only in Arena mode and outside a dodge. Drops any block, fires the animator trigger
    /// and has GameManager prepare focus mode with this enemy.
    /// </summary>
    public bool FocusStartAttack()
    {
        
        if ( AllowAnimation() && ! isDodging() && GameManager.Instance.GameMode == GameManager.GameModes.Arena)
        {     
            if (Enemy.IsAttackTargetShuyan() && ! GameManager.Instance.Shuyan.InterruptionAllowed())
            {
                return false;
            }
            TriggerFocusMode();
            EnemyAnimator.SetTrigger(FocusStartAttackId);
            GameManager.Instance.PrepareSwitchToFocus(Enemy);
            return true;
        } 
        return false;
    }


    /// <summary>
    /// When true, sets BlockIdle to 1 and shows the block-ready shader. When false, only removes
    /// the shader and leaves BlockIdle as it was.
    /// </summary>
    public void NextDefenseIsBlock(bool isBlock)
    {
        if (EnemyAnimator)
        {         
            if (isBlock)
            {
                EnemyAnimator.SetFloat(BlockIdleId, 1);
                Enemy.ShowBlockReadyShader();
            }
            else
            {
                Enemy.RemoveBlockReadyShader(true);
            }
        }
    }

    public void TriggerFocusMode()
    {
        StopArenaBlock();
    }

	public void StartFocusMode() 
	{
	}
    
    /// <summary>
    /// Sets the Hit phase before firing the trigger. Called by the greet check and when a charge
    /// ends.
    /// </summary>
    public void StartAttack ()
    {
        if (AllowAnimation())
        {
            AttackState = AttackStates.Hit;
            EnemyAnimator.SetTrigger(StartAttackId);
        }        
    }
    
    /// <summary>
    /// Resolves a hit in this order. Non-arena moves and blocked animation states are ignored, and
    /// a dodge ignores only Shuyan's hits. While blocking, BreakBlock moves pass damage through and
    /// others are deflected. Otherwise the hit lands if the enemy is not attacking, the hit is area
    /// or finisher or has higher priority, or the animation marks the attack interruptible.
    /// </summary>
    public override void TakeHit(BaseAttackMove AttackObj, Transform TargetTransform)
    {
        ArenaAttackMove HitAttack = null;
        // The as-cast with Unity's object-to-bool check leaves HitAttack null for anything that is
        // not an ArenaAttackMove.
        if (AttackObj as ArenaAttackMove)
        {
            HitAttack = (ArenaAttackMove)AttackObj;
        }
        // Hits not from Shuyan skip both the dodge check and the facing check.
        bool FromShuyan = TargetTransform == GameManager.Instance.Shuyan.ShuyanTransform;
        if (HitAttack && AllowAnimation())
        {            
            if ( ! isDodging() || TargetTransform != GameManager.Instance.Shuyan.ShuyanTransform)
            {
                if ( ! Enemy.isDead())
                {
                    if (isBlocking())
                    {
                        if (HitAttack.BreakBlock)
                        {
                            StopArenaBlock();
                            TakeDamage(HitAttack, FromShuyan);
                            ShowFlashShader();
                            GameManager.Instance.Shuyan.CombatController.AttackHitSuccesfull(HitAttack);
                            EventManager.Instance.SendEvent(new ShuyanBrokeBlock());
                        }
                        else
                        {
                            GameManager.Instance.Shuyan.CombatController.HitBlocked();
                            EnemyAnimator.SetTrigger(BlockSuccessId);
                            StopArenaBlock();
                            Enemy.SetState(EnemyBase.EnemyState.NA);
                            AudioManager.PlaySfx(SfxType.Block, 1);
                            Enemy.ShowBlockParticle (HitAttack);
                        }
                    }
                    else if (CurrentAttack == null || HitAttack.AreaDamage || HitAttack.Finisher || CurrentAttack.AttackPriority < HitAttack.AttackPriority
                    || isInterruptable())
                    {                        
                        // Single-target hits from Shuyan also need the enemy within 30 degrees of
                        // Shuyan's facing.
                        if (HitAttack.AreaDamage || !FromShuyan || GetAngleWithShuyan() < 30)                        
                        {                                                        
                            TakeDamage(HitAttack, FromShuyan);
                            ShowFlashShader();
                            if (FromShuyan)
                            {
                                GameManager.Instance.Shuyan.CombatController.AttackHitSuccesfull(HitAttack);
                            }
                            // A close hit from Shuyan places the enemy exactly AttackRange away
                            // from Shuyan.
                            if (FromShuyan && Vector3.Distance (GameManager.Instance.Shuyan.ShuyanTransform.position, EnemyTransform.position) < AttackRange)
                            {
                                SnapToShuyan(GameManager.Instance.Shuyan.ShuyanTransform, AttackRange);   
                            }
                        }
                        else
                        {
                            // Shuyan's single-target hit fell outside the 30 degree cone, so it
                            // counts as a miss.
                            GameManager.Instance.Shuyan.CombatController.AttackHitMissed(HitAttack);
                        }
                    } else
                    {
                        // A lower-priority hit against an attack that cannot be interrupted counts
                        // as a miss.
                        GameManager.Instance.Shuyan.CombatController.AttackHitMissed(HitAttack);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Skipped once the enemy is dead, once the Death bool is set, or after this enemy has
    /// triggered focus mode. Combo hit 5 is scaled by the scene's last-combo multiplier, so 20
    /// damage at 1.5 becomes 30.
    /// </summary>
    public void TakeDamage (ArenaAttackMove HitAttack, bool FromShuyan)
    {
        if (!isDead() && ! EnemyAnimator.GetBool(DeathId) && ! Enemy.HasTriggeredFocusMode())
        {
            if (FromShuyan)
            {
                GameManager.Instance.Shuyan.CombatController.HitSuccessful(this);
            }
            float DamageAmount = HitAttack.Damage;

            
            if (HitAttack.ComboNo == 5 && Singleton<ShuyanSceneManager>.Instance)
            {
                DamageAmount *= Singleton<ShuyanSceneManager>.Instance.GetLastComboDamageMultiplier();
            }
            LastDamageIsSoft = false;
            if (HitAttack.TrailEffectType == BaseAttackMove.TrailEffectTypes.SoftKungFu)
            {
                LastDamageIsSoft = true;
            }
            Enemy.TakeDamage(DamageAmount, HitAttack.TrailEffectType);
            Singleton<FeedbackManager>.Instance.ShakeCamera(HitAttack.AttackForce);
            Enemy.ShowTakeHitParticle(HitAttack, GameManager.Instance.Shuyan.ShuyanTransform.rotation);
            Enemy.PlayAttackHitSound(HitAttack);
            Enemy.PlayPainSound((int)HitAttack.HitEffectType);

            // Order matters here. Knockdown power is added only if the enemy survived and is not
            // already down. If that fills the meter, Knockdown replaces the usual hit reaction and
            // TakeHit callback.
            if (!isDead() && !isKnockedDown() && !AddKnockdownPower(HitAttack.KnockdownPower))
            {
                FireCallback(EnemyCallBackType.TakeHit);
                StartTakeHitAnimation(HitAttack);
            }
        }
    }

    /// <summary>
    /// Scales throw damage by the greet multiplier and always counts it as soft, so a resulting
    /// death uses animation 5. Unlike TakeDamage, it plays no hit reaction and fires no callback.
    /// </summary>
    public void ThrowDamage(UnityEngine.Object Obj)
    {
        ArenaAttackMove HitAttack = null;
        if (Obj as ArenaAttackMove)
        {
            HitAttack = (ArenaAttackMove)Obj;
        }
        if (HitAttack)
        {            
            LastDamageIsSoft = true;
            Enemy.TakeDamage(HitAttack.Damage * Singleton<ShuyanSceneManager>.Instance.GetGreetDamageMultiplier(), HitAttack.TrailEffectType);
            if (! isDead())
            {
                AddKnockdownPower(HitAttack.KnockdownPower);
            }
        }
    }

    /// <summary>
    /// Clears a pending StartAttack trigger when a hit reaction starts.
    /// </summary>
    void ResetTriggers()
    {        
        EnemyAnimator.ResetTrigger(StartAttackId);        
    }

    /// <summary>
    /// Direction floats come from BaseAttackMove.GetTakeHitPositionsAnimation. A new hit reaction
    /// also ends any daze.
    /// </summary>
    void StartTakeHitAnimation(ArenaAttackMove HitAttack)
    {
        float XDirection;
        float YDirection;
        BaseAttackMove.GetTakeHitPositionsAnimation(HitAttack, out XDirection, out YDirection);
        
        EnemyAnimator.SetFloat(TakeHitHorizontalId, XDirection);
        EnemyAnimator.SetFloat(TakeHitVerticalId, YDirection);
        EnemyAnimator.SetFloat(AttackForceId, HitAttack.AttackForce);


        EnemyAnimator.SetTrigger(TakeHitId);
        DazedFinishTime = 0;

        ResetTriggers();
    }

    
    /// <summary>
    /// Snaps in when the target is between AttackRange and SnapRange. For example, Shuyan 1.8 away
    /// (between 1.25 and 2) leaves the enemy 1.15 away.
    /// </summary>
    public void AttackStarted(ArenaAttackMove AttackObj)
    {
        CurrentAttack = AttackObj;
        float Distance = Vector3.Distance(EnemyTransform.position, GameManager.Instance.Shuyan.ShuyanTransform.position);
        if (Distance < SnapRange && Distance > AttackRange)
        {
            SnapToShuyan(GameManager.Instance.Shuyan.ShuyanTransform, AttackRange - 0.1F);
        }
    }

    public void ProjectileFired ()
    {
        FireCallback(EnemyCallBackType.ProjectileFired);
    }
    
    public void AttackHitMissed(ArenaAttackMove AttackObj)
    {
        Enemy.ShowAttackMissedEffect(AttackObj);
    }

    /// <summary>
    /// Lands when the target is within AttackRange × 1.25, which is 1.5625 by default. The phase
    /// becomes Recovery whether or not it landed, as long as a move and a target exist.
    /// </summary>
    public void AttackHit()
    {
        if (CurrentAttack && Enemy.AttackTarget)
        {
            float Distance = Vector3.Distance(EnemyTransform.position, Enemy.AttackTarget.transform.position);
            if (Distance < AttackRange * 1.25F)
            {                
                if (Enemy.IsAttackTargetShuyan())
                {                    
                    GameManager.Instance.Shuyan.CombatController.TakeHit(this, CurrentAttack);
                }
                else
                {
                    // Targets other than Shuyan take the hit only if they carry an Attackable
                    // component.
                    Attackable A = Enemy.AttackTarget.GetComponent<Attackable>();
                    if (A)
                    {                        
                        A.TakeHit(CurrentAttack, EnemyTransform);
                    }
                }
                FireCallback(EnemyCallBackType.AttackSuccess);
            }    
            AttackState = AttackStates.Recovery;
        }        
    }

    public void HitBlocked()
    {
    }

    /// <summary>
    /// Mass drops to 1 after the 50 set while the enemy is grabbed. The enemy is marked Flying and
    /// stays dazed for DazeDuration.
    /// </summary>
    public void StartThrowAnimation()
    {
        EnemyAnimator.SetTrigger(PushedBackId);
        Enemy.EnemyRigidBody.mass = 1;
        DazedFinishTime = Time.timeSinceLevelLoad + DazeDuration;
        if (Enemy)
        {
            Enemy.SetState(EnemyBase.EnemyState.Flying);
        }
        AudioManager.PlaySfx(SfxType.Whoosh, 1);
    }

    /// <summary>
    /// Heavy mass while the enemy is held. StartThrowAnimation lowers it again.
    /// </summary>
    public void StartGrabedAnimation(float ThrowRotationSpeed)
    {
        ShowFlashShader();
        EnemyAnimator.SetTrigger(GreetGrabedId);
        if (Enemy)
        {
            Enemy.SetState(EnemyBase.EnemyState.Grabbed);
        }
        EnemyAnimator.SetFloat(ThrowRotationSpeedId, ThrowRotationSpeed);
        Enemy.EnemyRigidBody.mass = 50F;
    }

	public void IncomingAttack()
	{		
        // Listeners are warned only when the enemy is idle, taking damage, blocking or dodging.
        if (Enemy.GetState() == EnemyBase.EnemyState.TakingDamage || Enemy.GetState () == EnemyBase.EnemyState.Idle|| isBlocking() || isDodging())
        {
            FireCallback(EnemyCallBackType.IncomingAttack);            
        }
	}
	
    
    /// <summary>
    /// Resets per-attack data: CurrentAttack, the soft-damage flag and Charging.
    /// </summary>
    public void ReturnedToIdle()
    {
        Enemy.PlayingIdleAnimation = true;
        LastDamageIsSoft = false;
        Enemy.ReturnDefaultShaderState();
        if (Enemy)
        {
            Enemy.SetState(EnemyBase.EnemyState.Idle);
        }        
        FireCallback(EnemyCallBackType.ReturnedToIdle);
        CurrentAttack = null;
        Charging = false;
    }

    public void ExitFromIdle ()
    {
        Enemy.PlayingIdleAnimation = false;
        Enemy.RemoveBlockReadyShader(false);
    }

    /// <summary>
    /// Does nothing while the enemy is knocked down or dead, so those states are not overwritten.
    /// </summary>
    public void SetTakingDamage()
    {
        if ( ! isKnockedDown() && ! isDead())
        {
            Enemy.SetState(EnemyBase.EnemyState.TakingDamage);
        }
    }


    /// <summary>
    /// With a maximum of 100, a meter at 70 plus 40 clamps to 100, triggers Knockdown and returns
    /// true. A meter at 70 plus 20 gives 90 and returns false.
    /// </summary>
    bool AddKnockdownPower(float Amount)
    {
        CurrentKnockdownMeter = Mathf.Min(KnockdownMeterMax, CurrentKnockdownMeter + Amount);

        if ( ! isDead() && CurrentKnockdownMeter == KnockdownMeterMax)
        {
            Knockdown();
            return true;
        }
        return false;
    }

    /// <summary>
    /// KnockdownNo is 1 or 2. The step also clears any queued TakeHit trigger, schedules the
    /// get-up, sets the state, fires the callback and broadcasts EnemyStunned.
    /// </summary>
    void Knockdown()
    {            
        CurrentKnockdownMeter = 0;
        
        EnemyAnimator.SetInteger(KnockdownNoId, UnityEngine.Random.Range(1,3));
        EnemyAnimator.SetTrigger(KnockdownTriggerId);
        EnemyAnimator.SetBool(KnockdownId, true);
        EnemyAnimator.ResetTrigger(TakeHitId);

        KnockdownGetUpTime = Time.timeSinceLevelLoad + KnockDownDuration;        
        if (Enemy)
        {
            Enemy.SetState(EnemyBase.EnemyState.Knockeddown);
        }        
        FireCallback(EnemyCallBackType.Knockdown);        
        EventManager.Instance.SendEvent (new EnemyStunned() { stunnedEnemy = this });
    }

    /// <summary>
    /// Clears only the animator bool. State, colliders and constraints are restored later in
    /// GetUpFromKnockdown.
    /// </summary>
    void AwakeFromKnockdown ()
    {        
        EnemyAnimator.SetBool(KnockdownId, false);
        KnockdownGetUpTime = 0;        
    }

    public void GetUpFromKnockdown()
    {
        if (Enemy)
        {
            Enemy.SetState(EnemyBase.EnemyState.Idle, true);
        }
        FireCallback(EnemyCallBackType.Awake);
        Enemy.SetActiveColliders(true);        
        Enemy.ReturnDefaultConstraints();
    }   

    /// <summary>
    /// Turns colliders off and freezes X and Z position while the enemy is down. GetUpFromKnockdown
    /// turns the colliders back on and calls ReturnDefaultConstraints.
    /// </summary>
    public void KnockdownStarted()
    {
        Enemy.SetActiveColliders(false);
        Enemy.EnemyRigidBody.constraints = Enemy.EnemyRigidBody.constraints  | RigidbodyConstraints.FreezePositionX | RigidbodyConstraints.FreezePositionZ;
    }
    
    public void Die ()
    {        
        // Integer Random.Range excludes its maximum, so the random picks are 1 to 4. Number 5
        // comes only from soft last damage.
        int DeathNo = UnityEngine.Random.Range(1, 5);
        if (LastDamageIsSoft)
        {
            DeathNo = 5;
        }
        Enemy.TriggerDeathType(DeathNo == 5);
        EnemyAnimator.SetInteger(DeathNoId, DeathNo);
        EnemyAnimator.SetBool(DeathTriggerId, true);
        EnemyAnimator.SetBool(DeathId, true);
        FireCallback(EnemyCallBackType.Death);        
    }

    void FireCallback(EnemyCallBackType Type)
    {        
        CombatControllerCallBack(Type);
    }

    /// <summary>
    /// Returns 0 when the enemy is straight ahead of Shuyan and 180 when directly behind.
    /// Vector3.Angle is unsigned, so left and right give the same value.
    /// </summary>
    float GetAngleWithShuyan()
    {
        Vector3 shuyanToEnemy = EnemyTransform.position - GameManager.Instance.Shuyan.ShuyanTransform.position;
        float angle = Vector3.Angle (shuyanToEnemy, GameManager.Instance.Shuyan.ShuyanTransform.forward);
        return angle;
    }

    bool isInterruptable ()
    {
        return EnemyAnimator.GetFloat (InterruptableId) >= 1;
    }
    
    public bool isBlocking ()
    {        
        return EnemyAnimator.GetFloat(BlockingId) >= 1;
    }

    public bool isDodging ()
    {        
        return EnemyAnimator.GetFloat(DodgingId) >= 1;
    }
    public bool isAttacking()
    {
        return CurrentAttack != null;
    }

    /// <summary>
    /// Time-based only, with no animator involvement.
    /// </summary>
    public bool isDazed ()
    {
        return DazedFinishTime > Time.timeSinceLevelLoad;
    }
    
    public bool isKnockedDown()
    {
        return Enemy && Enemy.isKnockedDown();
    }

	public bool isDead() 
	{
        return Enemy && Enemy.isDead();
	} 

    public bool isFlying()
    {
        return Enemy && Enemy.isFlying();
    }
    /// <summary>
    /// Moves the enemy along the current line from the target, to MoveAmount away from it, with y
    /// set to world 0. For example, a target at the origin, an enemy at (3,0,4) and an amount of
    /// 1.15 give (0.69,0,0.92).
    /// </summary>
    void SnapToShuyan(Transform TargetTransform, float MoveAmount)
    {
        if (TargetTransform )
        {
            Vector3 TargetPosition = TargetTransform.position;
            Vector3 MovePosition = TargetPosition + (EnemyTransform.position - TargetPosition).normalized * MoveAmount;
            MovePosition.y = 0;
            Enemy.SnapToTarget(MovePosition);
        }
    }
    
    /// <summary>
    /// Sets Charging ahead of the movement coroutine, so collisions already end the charge. The
    /// crack is placed 0.05 above the enemy's feet.
    /// </summary>
    public void ShowGroundCrack()
    {
        Charging = true;
        startedAttackEvent.ArenaAttack = AttackTypes.Special_BullRush;
        EventManager.Instance.SendEvent(startedAttackEvent);
        Vector3 GroundPosition = EnemyTransform.position;
        GroundPosition.y += 0.05F;
        FeedbackManager.Instance.ShowCrackGround(GroundPosition, EnemyTransform.localRotation);
    }

    /// <summary>
    /// Stops any earlier charge before starting a new one. UseGroundEffect 0 also adds the tail
    /// effect.
    /// </summary>
    public void ChargeToTarget(int UseGroundEffect)
    {
        if (Charger != null)
        {
            StopCoroutine(Charger);
        }

        CreateChargeEffects(UseGroundEffect);

        Charger = ChargeToTargetCoroutine();
        Charging = true;
        StartCoroutine(Charger);        
        AudioManager.PlaySfx(SfxType.BullRushCharge, 1);
    }

    /// <summary>
    /// Both effects are parented to the enemy so they follow the charge.
    /// </summary>
    void CreateChargeEffects (int UseGroundEffect)
    {
        if (UseGroundEffect == 0)
        {
            ChargeTail = Singleton<FeedbackManager>.Instance.ShowChargeTail(EnemyTransform.position, EnemyTransform.localRotation);
            ChargeTail.transform.SetParent(EnemyTransform);
        }
        ChargeSonic = Singleton<FeedbackManager>.Instance.ShowChargeSonic(EnemyTransform.position, EnemyTransform.localRotation);
        ChargeSonic.transform.SetParent(EnemyTransform);
    }

    /// <summary>
    /// Ends movement and starts the attack. The sonic effect is destroyed at once, while the tail
    /// stops emitting and is destroyed 2 seconds later, letting its existing particles play out.
    /// </summary>
    void StopCharging()
    {
        if (Charger != null)
        {
            StopCoroutine(Charger);
        }
        Charging = false;
        AudioManager.PlaySfx(SfxType.BullRushImpact, 1);
        StartAttack();
        if (ChargeSonic)
        {
            Destroy(ChargeSonic);
        }
        if (ChargeTail)
        {
            var tails = ChargeTail.GetComponentsInChildren<ParticleSystem>();
            if (tails != null)
            {
                for (int i = 0; i < tails.Length; i++)
                {
                    ParticleSystem.EmissionModule em = tails[i].emission;
                    em.enabled = false;
                }
            }
            Destroy(ChargeTail, 2);
        }
    }
    /// <summary>
    /// Moves 16 units per second along the facing, one step per fixed update, until 5.5 units from
    /// the start. That takes about 0.34 seconds when nothing is hit.
    /// </summary>
    IEnumerator ChargeToTargetCoroutine()
    {
        Vector3 FirstPosition = EnemyTransform.position;
        while (Vector3.Distance (FirstPosition, EnemyTransform.position) < 5.5F)
        {
            Enemy.EnemyRigidBody.MovePosition(EnemyTransform.position + EnemyTransform.forward * 16F * Time.deltaTime);            
            yield return new WaitForFixedUpdate();
        }
        StopCharging();
    }

    /// <summary>
    /// During a charge, a destructible takes CurrentAttack and this enemy takes
    /// ChargeCollisionDamage. Any other non-enemy collision stops the other body and ends the
    /// charge, and other enemies are passed through. Outside a charge, a flying enemy damages
    /// enemies it touches.
    /// </summary>
    void OnCollisionEnter(Collision collision)
    {        
        GameObject CollisionObject = collision.gameObject;
        if (Charging)    
        {
            if (CollisionObject.layer == DestructiblesLayer)
            {
                StopCharging();
                Attackable A = CollisionObject.GetComponent<Attackable>();
                if (A)
                {
                    A.TakeHit(CurrentAttack, EnemyTransform);
                }
                TakeHit(ChargeCollisionDamage, CollisionObject.transform);
                if (A && ! A.AllowShuyanAttack)
                {
                    // Adding the full maximum always fills the meter, so this forces Knockdown
                    // unless the enemy is dead.
                    AddKnockdownPower(KnockdownMeterMax);
                }
            }
            else if (CollisionObject.layer != EnemyLayer)
            {
                if (collision.rigidbody != null)
                {
                    collision.rigidbody.velocity = new Vector3(0, 0, 0);
                }
                StopCharging();
            }
        } else 
        { 
            if (CollisionObject.layer == EnemyLayer)
            {
                EnemyCombatController EC = CollisionObject.GetComponent<EnemyCombatController>();
                if (EC && CollisionDamage && Enemy && Enemy.isFlying())
                {
                    EC.TakeDamage(CollisionDamage, false);
                    EC.ShowFlashShader();
                }
            }
        }
    }

    /// <summary>
    /// Health is read from EnemyBase.
    /// </summary>
    public override float GetCurrentHealth() { return Enemy.GetCurrentHealth();  }
    public override float GetMaxHealth() { return Enemy.MaxHealth; }

    public enum TeleportType
    {
        TeleportInside = 0,
        TeleportOutside = 1
    }

    /// <summary>
    /// Refused when the enemy is dead, has health below zero, focus is active, the state is not
    /// Idle or Attacking, or Shuyan is busy targeting this enemy. Inside teleports need a non-empty
    /// list, or the method returns false.
    /// </summary>
    public bool Teleport(TeleportType teleportType, List<Vector3> teleportPoints)
    {
        if (Enemy.isDead() || Enemy.GetCurrentHealth() < 0  || GameManager.Instance.FocusModeTriggered || GameManager.Instance.GameMode == GameManager.GameModes.Focus)
        {
            return false;
        }

        if (Enemy.GetState() != EnemyBase.EnemyState.Idle && Enemy.GetState() != EnemyBase.EnemyState.Attacking)
        {
            return false;
        }

        if (!CanTeleportOrDisappear())
        {
            return false;
        }

        if (teleportType == TeleportType.TeleportInside && teleportPoints != null && teleportPoints.Count > 0)
        {
            int teleportPointNr = UnityEngine.Random.Range(0, teleportPoints.Count);
            ShowEffectAndTeleport(teleportPoints[teleportPointNr]);
            return true;
        }
        else if (teleportType == TeleportType.TeleportOutside)
        {
            // X is an integer from 1000 to 1099, and y and z are 0. Random.Range(0,10) > 5 holds
            // only for 6 to 9, so the sign is negative 6 times in 10.
            float randomNr = UnityEngine.Random.Range(1000, 1100);
            randomNr *= (UnityEngine.Random.Range(0, 10) > 5 ? 1 : -1);
            ShowEffectAndTeleport(new Vector3(randomNr, 0));
             return true;
        }
        return false;
    }

    internal bool CanTeleportOrDisappear()
    {
        bool retValue = true;

        // Returns false only when Shuyan's controller exists, is not idle and is targeting this
        // enemy.
        if (GameManager.Instance != null && GameManager.Instance.Shuyan != null && GameManager.Instance.Shuyan.CombatController != null
            && !GameManager.Instance.Shuyan.CombatController.isInIdle() && GameManager.Instance.Shuyan.CombatController.GetCurrentAttackTarget() == this)
        {
            retValue = false;
        }
        return retValue;
    }

    void ShowEffectAndTeleport(Vector3 teleportPos)
    {
        // VFX and teleport
        if (FeedbackManager.Instance)
        {
            FeedbackManager.Instance.ShowTeleportOutEffect(Enemy.EnemyTransform.position);
        }
        // Both effects are optional. The rigidbody is moved whether or not FeedbackManager exists.
        Enemy.EnemyRigidBody.MovePosition(teleportPos);
        if (FeedbackManager.Instance)
        {
            FeedbackManager.Instance.ShowTeleportInEffect(teleportPos);
        }
    }
}
