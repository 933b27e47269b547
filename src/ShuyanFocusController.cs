/*
 * Drives the player's side of a one-on-one focus fight. It turns taps, swipes and block holds into
 * Animator parameters, and settles each enemy hit as a block, perfect block, dodge, greet or
 * damage. It also starts technique sequences, UI prompts and timed exposure runs. Input methods
 * write triggers and values on the shared Animator, and callbacks such as FocusIdleStarted,
 * FocusAttackHit and TechniqueAttackStart move the state on. Update reads the enemy controller
 * every frame, so FocusModeStarted has to assign it before the component updates. Flags such as
 * InSequence, InIdle, FousGreetState and PerfectBlockResultType are shared by these methods and
 * decide which inputs are accepted.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ShuyanFocusController : MonoBehaviour
{
    /// <summary>
    /// Controller of the enemy in focus. It is assigned only in FocusModeStarted and never cleared
    /// here, so after a return to the arena it still points at the last enemy.
    /// </summary>
    private EnemyFocusController EnemyFocusedController;
    private Shuyan Shuyan;
    private Animator ShuyanAnimator;

    /// <summary>
    /// Enemy move in progress. EnemyAttackStarted sets it, and EnemyIdleStarted and every resolved
    /// TakeHit clear it. Greets read the enemy's greet type only while it is set.
    /// </summary>
    private FocusAttackMove CurrentEnemyAttack;
    /// <summary>
    /// Player move whose hit is pending. FocusAttackStarted sets it and FocusAttackHit sets it to
    /// null, so a second hit callback for the same swing does nothing. Damage and idle also clear
    /// it.
    /// </summary>
    internal FocusAttackMove CurrentAttack;
    /// <summary>
    /// Technique step set by TechniqueAttackStart; TechniqueAttackSuccess reads it to show the
    /// trail and hit the enemy.
    /// </summary>
    internal FocusTechniqueAttack CurrentTechniqueMove;
    /// <summary>
    /// Greet progress. FocusGreetStart moves it to GreetDodge, a right-swipe counter to
    /// GreetCounter, and GreetFollowUpCheck to GreetFollowUp. FocusIdleStarted puts it back to
    /// NoGreet. Taps and block holds are refused while it is not NoGreet.
    /// </summary>
    private FousGreetStates FousGreetState;
    private SwipeDirection GreetFollowUpDirection;
    /// <summary>
    /// Tracks whether the current enemy pattern can still end in a perfect defence. It starts at
    /// Progress and drops to Failed on a non-perfect block or on damage. It becomes Succeded when
    /// the last attack of a pattern is perfectly blocked while still at Progress.
    /// SlowTimeEffectFinished and EnemyStoppedAttacking reset it.
    /// </summary>
    private PerfectBlockResultTypes PerfectBlockResultType = PerfectBlockResultTypes.Progress;

    internal bool InIdle;
    private bool TakingDamage;
    /// <summary>
    /// 0 means nothing is buffered, 1 a high attack and 2 a low one. Only a heavy tap made while
    /// the animator disallows attacks is buffered.
    /// </summary>
    private int NextAttackBuffered;
    /// <summary>
    /// Level time before which taps and greets are ignored; 0 means no lock.
    /// </summary>
    private float EndOfAttackDisable;
    /// <summary>
    /// True from a technique start or spell cast until the next idle. While it is set, block holds
    /// and incoming hits are ignored and positive focus and frenzy gains are dropped.
    /// </summary>
    internal bool InSequence;
    /// <summary>
    /// Keeps the multi-tap circle from being shown again for consecutive MultiTap steps of one
    /// technique.
    /// </summary>
    private bool MultiTapStarted;
    /// <summary>
    /// Set when a technique starts. FocusIdleStarted ends a mid-fight Focus mode only after this is
    /// true, so the idle before the technique does not end it.
    /// </summary>
    private bool MidFightFocusStarted;
    /// <summary>
    /// Set when a non-offensive UI prompt fails. Blocks, greets and dodges are refused until a
    /// resolved TakeHit or a technique start clears it.
    /// </summary>
    private bool UIElementDeffensiveFailed;
    /// <summary>
    /// Set when an offensive UI prompt succeeds. Block holds, greets and incoming hits are refused
    /// until FocusAttackHit or a technique start clears it.
    /// </summary>
    internal bool UIElementOffensiveSuccessed;
    public FocusUIElementMove[] OffensiveUIElementMoves;
    /// <summary>
    /// One instance is reused for every hit; only HitType is rewritten before each send.
    /// </summary>
    private Events.HardComboHitEvent HardComboHitEvent;

    /// <summary>
    /// Level time at which exposure stops; 0 means no run. Example: FrenzyDuration 6 started at
    /// time 10 gives 16, and the first Update after 16 stops exposure.
    /// </summary>
    private float FrenzyRunEndTime;
    /// <summary>
    /// Level time of the last block press; 0 means none. Perfect-block timing and the hold feedback
    /// delay are both measured from it.
    /// </summary>
    private float BlockStartTime;

    /// <summary>
    /// True when the enemy's greet speed on the last greet lay strictly between 0.4 and 1.2.
    /// </summary>
    private bool PerfectGreet;
    /// <summary>
    /// True when the counter swipe came with a greet dodge timing above 4.
    /// </summary>
    private bool PerfectGreetCounter;
    /// <summary>
    /// True from a perfect block until the next slow time ends. A normal tap during it resets the
    /// time scale.
    /// </summary>
    private bool ShuyansTurn;

    public float FrenzyDuration;
    /// <summary>
    /// Greet speed taken from the enemy on the last greet. EnemyAttackWarmed writes it back after
    /// TakeHit has forced 0.5.
    /// </summary>
    private float CurrentGreetAnimSpeed = 1;
    /// <summary>
    /// Effect created by StartCharge and parented to this transform; StopCharge destroys it.
    /// </summary>
    private GameObject ChargeSonic;
    /// <summary>
    /// Compared with Random.Range(1, 100) on each successful block. It returns to 0 when a move is
    /// offered and otherwise grows by OffensiveUIMovesIncreaseRate.
    /// </summary>
    public float OffensiveUIMovesChance;
    /// <summary>
    /// Awake sets this to 0, so the 5 here is replaced as soon as the component wakes.
    /// </summary>
    public float OffensiveUIMovesIncreaseRate = 5;

    #region Animator HashIDs
    /// <summary>
    /// Hashes of the Animator parameter names, computed once per instance so Set and Get calls need
    /// no string lookup. Each name has to match a parameter in the Animator controller.
    /// </summary>
    private readonly int FocusModeId = Animator.StringToHash("FocusMode");
    private readonly int AnimationSpeedId = Animator.StringToHash("AnimationSpeed");
    private readonly int AllowReturnIdleId = Animator.StringToHash("AllowReturnIdle");
    private readonly int AllowAttackId = Animator.StringToHash("AllowAttack");
    private readonly int BlockingId = Animator.StringToHash("Blocking");
    private readonly int DodgingId = Animator.StringToHash("Dodging");

    private readonly int GreetDodgeTimingId = Animator.StringToHash("GreetDodgeTiming");

    private readonly int FocusAttackId = Animator.StringToHash("FocusAttack");
    private readonly int FocusHeavyAttackId = Animator.StringToHash("FocusHeavyAttack");
    private readonly int FocusAttackTypeId = Animator.StringToHash("FocusAttackType");

    private readonly int FocusSpecialAttackId = Animator.StringToHash("FocusSpecialAttack");
    private readonly int FocusSpecialAttackNoId = Animator.StringToHash("FocusSpecialAttackNo");

    private readonly int BlockId = Animator.StringToHash("Block");
    private readonly int FocusBlockVerticalPositionId = Animator.StringToHash("FocusBlockVerticalPosition");
    private readonly int FocusBlockSuccessId = Animator.StringToHash("FocusBlockSuccess");
    private readonly int FocusGreetId = Animator.StringToHash("FocusGreet");
    private readonly int FocusGreetPositionId = Animator.StringToHash("FocusGreetPosition");
    private readonly int FocusGreetCounterId = Animator.StringToHash("FocusGreetCounter");
    private readonly int FocusGreetSpeedId = Animator.StringToHash("FocusGreetSpeed");
    private readonly int FocusDodgeId = Animator.StringToHash("FocusDodge");
    private readonly int FocusDodgeTypeId = Animator.StringToHash("FocusDodgeType");

    private readonly int TakeHitId = Animator.StringToHash("TakeHit");
    private readonly int AttackForceId = Animator.StringToHash("AttackForce");
    private readonly int FocusTakeHitHorizontalId = Animator.StringToHash("FocusTakeHitHorizontal");
    private readonly int FocusTakeHitVerticalId = Animator.StringToHash("FocusTakeHitVertical");
    private readonly int FinisherActiveId = Animator.StringToHash("FinisherActive");
    
    private readonly int SeqTechInterruptId = Animator.StringToHash("SeqTechInterrupt");
    private readonly int SeqTechCollapseId = Animator.StringToHash("SeqTechCollapse");
    private readonly int SeqTechStartId = Animator.StringToHash("SeqTechStart");
    private readonly int SeqTechNoId = Animator.StringToHash("SeqTechNo");
    private readonly int SeqFinisherId = Animator.StringToHash("SeqFinisher");
    private readonly int DeathId = Animator.StringToHash("Death");

    private readonly int UIMoveId = Animator.StringToHash("UIMoves");
    private readonly int UIMoveNoId = Animator.StringToHash("UIMovesNo");

    private readonly int CastSpellTriggerId = Animator.StringToHash("CastSpellTrigger");

    /// <summary>
    /// Inspector toggles for the four techniques. isTechniqueEnabled and GetRandomTechNumber map
    /// them to technique numbers 1 to 4, in this order.
    /// </summary>
    [Header("Enable Setttings")]
    public bool MultiPunchEnabled;
    public bool ArmTwistEnabled;
    public bool ChestFlurryEnabled;
    public bool ArmBreakEnabled;
    // Combos
    public bool Combo_HHLLH_Enabled;
    public bool Combo_LLHHH_Enabled;
    public bool Combo_LHHLL_Enabled;
    public bool Combo_HLLHH_Enabled;

    /// <summary>
    /// TapAttack copies the combo toggles into these animator bools on every tap, so an inspector
    /// change takes effect from the next tap.
    /// </summary>
    private readonly int Combo_HHLLH_Id = Animator.StringToHash("Combo_HHLLH");
    private readonly int Combo_HLLHH_Id = Animator.StringToHash("Combo_HLLHH");
    private readonly int Combo_LHHLL_Id = Animator.StringToHash("Combo_LHHLL");
    private readonly int Combo_LLHHH_Id = Animator.StringToHash("Combo_LLHHH");

    #endregion

    /// <summary>
    /// Stages of a greet, in the order FocusGreetStart, FocusGreetCounter and GreetFollowUpCheck
    /// move through them.
    /// </summary>
    public enum FousGreetStates
    {
        NoGreet,
        GreetDodge,
        GreetCounter,
        GreetFollowUp
    }

    /// <summary>
    /// Only Left and Right lead to an action. Right has value 4, which FocusGreetFollowUp passes to
    /// isTechniqueEnabled as a technique number.
    /// </summary>
    enum SwipeDirection
    {
        None,
        Left,
        Down,
        Up,
        Right
    }

    private enum PerfectBlockResultTypes
    {
        Failed = 1,
        Progress,
        Succeded
    }

    private enum OffensiveUIMovesSources
    {
        Block = 1,
        Greet = 2
    }

    /// <summary>
    /// Caches the Animator and Shuyan components on the same object and subscribes to the end of
    /// TimeManager's slow time; OnDestroy removes the subscription.
    /// </summary>
    private void Awake()
    {
        ShuyanAnimator = GetComponent<Animator>();
        Shuyan = GetComponent<Shuyan>();
        // With the rate at 0, a failed offensive roll leaves OffensiveUIMovesChance unchanged.
        OffensiveUIMovesIncreaseRate = 0;

        HardComboHitEvent = new Events.HardComboHitEvent();
        // TimeManager must exist at Awake. Any slow-time end, from blocks, greets, dodges or
        // attacks alike, then runs SlowTimeEffectFinished.
        Singleton<TimeManager>.Instance.SlowTimeFinished += SlowTimeEffectFinished;
    }

    /// <summary>
    /// The enemy's mid-fight mode picks how the fight opens. Focus starts the focus run and asks
    /// the mode manager for technique 0. Frenzy shows feedback that depends on the player type and
    /// starts exposure. None starts neither.
    /// </summary>
    public void FocusModeStarted(EnemyBase FocusEnemy)
    {
        EnemyFocusedController = FocusEnemy.FocusController;
        StopBlock();
        ShuyanAnimator.SetBool(FinisherActiveId, false);
        // Cleared so FocusIdleStarted does not end this new Focus mode before its technique has
        // begun.
        MidFightFocusStarted = false;
        Singleton<FeedbackManager>.Instance.HideFocusBlockResponse();

        if (Singleton<CameraControlManager>.Instance)
        {
            // Keeps the camera from returning to idle for the fight; SetAllowReturnIdle later
            // changes this per technique.
            Singleton<CameraControlManager>.Instance.SetAllowReturnIdle(false);
        }

        if (Shuyan.MidFightFocusMode == Shuyan.MidFightFocusModes.Focus)
        {
            Singleton<FocusInterfaceManager>.Instance.StartFocusRun();
            Singleton<FocusModeManager>.Instance.StartTechnique(0);
        }
        else if (Shuyan.MidFightFocusMode == Shuyan.MidFightFocusModes.Frenzy)
        {
            if (Singleton<GameManager>.Instance.Shuyan.PlayerType == Shuyan.PlayerTypes.Shuyan)
                Singleton<FeedbackManager>.Instance.ShowKiStun();
            else
                Singleton<FeedbackManager>.Instance.ShowBullrush();

            Singleton<FocusModeManager>.Instance.StartExposure();
        }
    }

    /// <summary>
    /// Resets the mid-fight mode, drops buffered attacks and stops the enemy's exposure. Clearing
    /// ReadyToReturnArena before arena mode begins keeps Update from calling this again on the next
    /// frame.
    /// </summary>
    private void FocusModeFinished()
    {
        StopBlock();
        Shuyan.MidFightFocusMode = Shuyan.MidFightFocusModes.None;
        ClearAttackBuffer();
        EnemyFocusedController.StopExposureMode();
        EnemyFocusedController.ReadyToReturnArena = false;
        Singleton<EntityManager>.Instance.ReturnToArenaMode();
    }

    /// <summary>
    /// Stops both UI runs and zeroes FrenzyRunEndTime first, so CheckResourceRuns cannot stop
    /// exposure after the fight has ended.
    /// </summary>
    public void EnemyDiedFinished()
    {
        Singleton<FocusInterfaceManager>.Instance.StopFrenzyRun();
        Singleton<FocusInterfaceManager>.Instance.StopFocusRun();
        FrenzyRunEndTime = 0;
        FocusModeFinished();
    }

    /// <summary>
    /// Each frame, unless paused: drops buffered attacks while a block is both active and held,
    /// replays a buffered attack once attacks are allowed, checks the exposure timer, and leaves
    /// focus mode once the enemy is ready and out of exposure.
    /// </summary>
    private void Update()
    {
        if (GameManager.IsPaused)
            return;

        if (isBlocking() && isHoldingBlock())
        {
            ClearAttackBuffer();
        }

        if (NextAttackBuffered > 0 && AttackAllowed())
        {
            // A buffer of 1 replays as a high tap and 2 as a low tap. IsHeavy is passed as false,
            // so a buffered heavy tap returns as a normal attack.
            ScreenTapped(NextAttackBuffered == 1, false);
        }

        CheckResourceRuns();
        if (EnemyFocusedController.ReadyToReturnArena && !EnemyFocusedController.InExposure)
        {
            // Waiting for idle or a block lets an attack, greet or hit reaction finish before the
            // fight leaves focus mode.
            if (InIdle || isBlocking()) {
                FocusModeFinished();
            }
        }
    }

    void CheckResourceRuns()
    {
        // Example: end time 16 and current time 16.02 stops exposure once and zeroes the time;
        // while the time is 0 the check is skipped.
        if (FrenzyRunEndTime > 0 && FrenzyRunEndTime < Time.timeSinceLevelLoad)
        {
            FrenzyRunEndTime = 0;
            Singleton<FocusModeManager>.Instance.StopExposure();
        }
    }

    #region Animator Check Methods
    /// <summary>
    /// Blocking and Dodging are read as floats and count only at 1 or above, so a value still under
    /// 1 is not yet a block or dodge.
    /// </summary>
    public bool isBlocking()
    {
        return ShuyanAnimator.GetFloat(BlockingId) >= 1f;
    }

    public bool isDodging()
    {
        return ShuyanAnimator.GetFloat(DodgingId) >= 1f;
    }

    float GetGreetDodgeTiming()
    {
        return ShuyanAnimator.GetFloat(GreetDodgeTimingId);
    }

    /// <summary>
    /// Dodge type below 3 is a jump and above 2 a crouch. FocusDodge writes 2 for a jump and 4 for
    /// a crouch, so each lands in one group.
    /// </summary>
    public bool isJump()
    {
        return isDodging() && ShuyanAnimator.GetInteger(FocusDodgeTypeId) < 3;
    }

    public bool isCrouch()
    {
        return isDodging() && ShuyanAnimator.GetInteger(FocusDodgeTypeId) > 2;
    }

    /// <summary>
    /// Vertical position 0 is a high block and 1 a low block, as FocusBlockHold writes them.
    /// </summary>
    public bool isHighBlocking()
    {
        return isBlocking() && ShuyanAnimator.GetInteger(FocusBlockVerticalPositionId) == 0;
    }

    /// <summary>
    /// Reads the Block bool as FocusBlockHold last accepted it, while isBlocking reads the Blocking
    /// float.
    /// </summary>
    public bool isHoldingBlock()
    {
        return ShuyanAnimator.GetBool(BlockId);
    }

    public bool isLowBlocking()
    {
        return isBlocking() && ShuyanAnimator.GetInteger(FocusBlockVerticalPositionId) == 1;
    }

    #endregion

    #region Attack/Input Methods
    /// <summary>
    /// Clears both the local buffer and any attack trigger already queued in the animator, so
    /// neither fires later.
    /// </summary>
    public void ClearAttackBuffer()
    {
        NextAttackBuffered = 0;
        ShuyanAnimator.ResetTrigger(FocusAttackId);
        ShuyanAnimator.ResetTrigger(FocusHeavyAttackId);
    }

    /// <summary>
    /// Example: Duration 1.5 at time 20 refuses taps and greets until 21.5. A second call
    /// overwrites the end time rather than adding to it.
    /// </summary>
    public void DisableAttackforSec(float Duration)
    {
        EndOfAttackDisable = Time.timeSinceLevelLoad + Duration;
        ClearAttackBuffer();
    }

    public void RemoveDisableAttackforSec()
    {
        EndOfAttackDisable = 0;
    }

    /// <summary>
    /// AllowAttack is an animator float; an attack starts only when it is at least 1.
    /// </summary>
    bool AttackAllowed()
    {
        return ShuyanAnimator.GetFloat(AllowAttackId) >= 1f;
    }

    /// <summary>
    /// HighPosition = true- High Attack false- Low Attack
    /// IsHeavy = false- Normal Attack true- Heavy Attack
    /// </summary>
    public void ScreenTapped(bool HighPosition, bool IsHeavy = false)
    {
        // A tap is taken only with no block held, no greet running and no UI prompt active;
        // otherwise any buffered attack is dropped.
        if (!isHoldingBlock() && FousGreetState == FousGreetStates.NoGreet && !Singleton<FocusModeManager>.Instance.IsUIElementActive())
        {
            // While the lock has not passed, the tap is dropped and the buffer is left as it is.
            if (EndOfAttackDisable < Time.timeSinceLevelLoad)
            {
                if (AttackAllowed())
                {
                    ClearAttackBuffer();
                    TapAttack(HighPosition, IsHeavy);
                }
                else
                {
                    // Only the first heavy tap is buffered. Later taps while attacks are
                    // disallowed are dropped, and normal taps are never buffered.
                    if (NextAttackBuffered == 0 && IsHeavy)
                    {
                        if (HighPosition)
                            NextAttackBuffered = 1;
                        else
                            NextAttackBuffered = 2;
                    }
                }

                // Reached only once the lock has passed, so this returns an expired time to the 0
                // that means no lock.
                EndOfAttackDisable = 0;
            }
        }
        else
        {
            ClearAttackBuffer();
        }        
    }

    /// <summary>
    /// Returns true only when a left swipe started a greet from NoGreet, or a right swipe started a
    /// counter from GreetDodge with counters enabled. Up, down and unmatched angles do nothing.
    /// </summary>
    public bool ScreenSwiped(float Angle, bool GreetCounterEnabled)
    {
        bool Success = false;
        switch (GetSwipeDirection(Angle))
        {
            //Greet Dodge
            case SwipeDirection.Left:
                if (FousGreetState == FousGreetStates.NoGreet)
                    Success = FocusGreetDodge();
                break;
            
            //Greet Counter
            case SwipeDirection.Right:
                if (FousGreetState == FousGreetStates.GreetDodge && GreetCounterEnabled)
                    Success = FocusGreetCounter();
                break;
        }

        return Success;
    }

    /// <summary>
    /// Checks the angle against 0, 180, 90 and 270 in that order, within 30 degrees. DeltaAngle
    /// handles wrap-around. Example: 350 is 10 from 0 and gives Left, 200 gives Right, 45 gives
    /// None.
    /// </summary>
    SwipeDirection GetSwipeDirection(float Angle)
    {
        SwipeDirection SwipeDirection = SwipeDirection.None;

        if (Mathf.Abs(Mathf.DeltaAngle(Angle, 0)) < 30)
        {
            SwipeDirection = SwipeDirection.Left;
        }
        else if (Mathf.Abs(Mathf.DeltaAngle(Angle, 180)) < 30)
        {
            SwipeDirection = SwipeDirection.Right;
        }
        else if (Mathf.Abs(Mathf.DeltaAngle(Angle, 90)) < 30)
        {
            SwipeDirection = SwipeDirection.Down;
        }
        else if (Mathf.Abs(Mathf.DeltaAngle(Angle, 270)) < 30)
        {
            SwipeDirection = SwipeDirection.Up;
        }

        return SwipeDirection;
    }

    /// <summary>
    /// Locks attacks for 1.5 s, triggers the cast animation and tells the enemy. Setting InSequence
    /// refuses incoming hits, block holds and focus gains until the next idle.
    /// </summary>
    public void CastSpell()
    {
        ClearAttackBuffer();
        DisableAttackforSec(1.5f);
        ShuyanAnimator.SetTrigger(CastSpellTriggerId);
        EnemyFocusedController.ShuyanCastingSpell();
        InSequence = true;
    }

    #endregion

    #region Attack Methods

    /// <summary>
    /// Starts a player attack unless either side is dead. A heavy tap in a hard transition starts
    /// exposure and resets the transition timer; otherwise it fires the heavy trigger. A normal tap
    /// writes type 0 for high or 1 for low, then fires the attack trigger.
    /// </summary>
    public void TapAttack(bool HighPosition, bool IsHeavy = false)
    {
        if (!Shuyan.isDead() && EnemyFocusedController.Enemy.GetState() != EnemyBase.EnemyState.Death)
        {
            int AttackType = 0;
            if (!HighPosition)
                AttackType = 1;

            ShuyanAnimator.SetBool(Combo_HHLLH_Id, Combo_HHLLH_Enabled);
            ShuyanAnimator.SetBool(Combo_HLLHH_Id, Combo_HLLHH_Enabled);
            ShuyanAnimator.SetBool(Combo_LHHLL_Id, Combo_LHHLL_Enabled);
            ShuyanAnimator.SetBool(Combo_LLHHH_Id, Combo_LLHHH_Enabled);

            if (IsHeavy)
            {
                if (Shuyan.isInHardTransition())
                {
                    Singleton<FocusModeManager>.Instance.StartExposure();
                    Shuyan.ResetTransitionTimer();
                }
                else
                {
                    ShuyanAnimator.SetTrigger(FocusHeavyAttackId);
                }
            }
            else
            {
                // A normal tap during the slow time after a perfect block cuts it short. After a
                // perfect defence, it also stops the enemy's focus attack.
                if (ShuyansTurn)
                {
                    if (PerfectBlockResultType == PerfectBlockResultTypes.Succeded)
                        EnemyFocusedController.StopFocusAttack();

                    Singleton<TimeManager>.Instance.ResetTimeScale();
                }

                ShuyanAnimator.SetInteger(FocusAttackTypeId, AttackType);
                ShuyanAnimator.SetTrigger(FocusAttackId);
            }

            if (Singleton<FeedbackManager>.Instance)
                Singleton<FeedbackManager>.Instance.ShowFocusTapResponse(HighPosition);
        }
    }

    #endregion

    #region Block Methods

    /// <summary>
    /// Records the press time used by isPerfectBlock and by the 0.11 s feedback delay. Dropping
    /// buffered attacks keeps a block press from firing a queued attack.
    /// </summary>
    public void FocusBlockClicked(bool isHigh)
    {
        ClearAttackBuffer();
        BlockStartTime = Time.timeSinceLevelLoad;
    }

    /// <summary>
    /// Releases the block in the animator and on Shuyan together.
    /// </summary>
    void StopBlock()
    {
        ShuyanAnimator.SetBool(BlockId, false);
        Shuyan.HoldingBlock = false;
    }

    /// <summary>
    /// Called with the current hold input. The animator Block bool is true only when the hold is
    /// active, no greet is running and none of the refusal conditions apply. Shuyan.HoldingBlock
    /// always takes the raw input, so the two can differ.
    /// </summary>
    public void FocusBlockHold(bool BlockActive, bool isHigh)
    {
        bool Result = false;

        if (!IsEnemyDied() && !Singleton<FocusModeManager>.Instance.IsUIElementActive() &&
            !UIElementDeffensiveFailed && !UIElementOffensiveSuccessed && !InSequence)
        {
            Result = BlockActive && FousGreetState == FousGreetStates.NoGreet;

            if (Result)
            {
                Shuyan.DisableTrail();

                if (isHigh)
                {
                    ShuyanAnimator.SetInteger(FocusBlockVerticalPositionId, 0);
                }
                else
                {
                    ShuyanAnimator.SetInteger(FocusBlockVerticalPositionId, 1);
                }
            }

            // Feedback shows only after the block has been held more than 0.11 s. Example: a press
            // at 5.00 shows it from just after 5.11.
            if (Singleton<FeedbackManager>.Instance && BlockStartTime + 0.11f < Time.timeSinceLevelLoad && Result)
            {
                Singleton<FeedbackManager>.Instance.ShowFocusBlockResponse();
            }
            else
            {
                Singleton<FeedbackManager>.Instance.HideFocusBlockResponse();
            }
        }
        else
        {
            Singleton<FeedbackManager>.Instance.HideFocusBlockResponse();
        }

        ShuyanAnimator.SetBool(BlockId, Result);
        Shuyan.HoldingBlock = BlockActive;
    }

    /// <summary>
    /// Handles an enemy hit that was blocked. If the player is already dead, the block sound plays
    /// but the death flag and a hit reaction follow. Otherwise the block animation runs, an
    /// offensive prompt may be rolled, and press timing decides between a perfect block and a
    /// normal one.
    /// </summary>
    void FocusBlockSuccess(FocusAttackMove AttackObj)
    {
        if (Shuyan.isDead())
        {
            AudioManager.PlaySfx(SfxType.Block, 1);
            ShuyanAnimator.SetBool(DeathId, true);
            StartTakeHitAnimation(AttackObj);
        }
        else
        {
            ShuyanAnimator.SetTrigger(FocusBlockSuccessId);
            // Every successful block rolls the offensive prompt chance, with no extra chance.
            CheckOffensiveUIMove(0);
            Events.ShuyanBlocked ShuyanBlockedEvent = new Events.ShuyanBlocked();

            if (isPerfectBlock(BaseAttackMove.isHighAttack(AttackObj)))
            {
                if (PerfectBlockResultType == PerfectBlockResultTypes.Progress && EnemyFocusedController.IsLastAttackInPattern())
                {
                    AudioManager.PlaySfx(SfxType.PerfectDefense, 1);
                    Shuyan.ShowBlockParticle(AttackObj, true, true);
                }
                else
                {
                    AudioManager.PlaySfx(SfxType.Block, 1);
                    Shuyan.ShowBlockParticle(AttackObj, true, false);
                }

                PerfectBlock();
                ShuyanBlockedEvent.Perfect = true;
            }
            else
            {
                AudioManager.PlaySfx(SfxType.Block, 1);
                // A normal block costs the attack's stamina damage and ends any chance of a
                // perfect defence for this pattern.
                Shuyan.AddStaminaCount(-AttackObj.StaminaDamage);
                PerfectBlockResultType = PerfectBlockResultTypes.Failed;
                Shuyan.ShowBlockParticle(AttackObj, false, false);
            }      

            Events.EventManager.Instance.SendEvent(ShuyanBlockedEvent);
            // Zeroing the press time means no later hit in the same hold can be perfect; the
            // player has to press again.
            BlockStartTime = 0;
        }
    }

    /// <summary>
    /// Drops any queued greet trigger so it does not fire later.
    /// </summary>
    public void BlockSuccessExit()
    {
        ShuyanAnimator.ResetTrigger(FocusGreetId);
    }

    /// <summary>
    /// Perfect when less than 0.15 s has passed since the press. Example: a press at 8.00 makes a
    /// hit at 8.14 perfect and one at 8.15 not. With no press recorded it is never perfect.
    /// </summary>
    bool isPerfectBlock(bool isHighAttack)
    {
        bool isPerfect = false;

        if (BlockStartTime > 0)
        {
            if (Time.timeSinceLevelLoad - BlockStartTime < 0.15f)
                isPerfect = true;
        }

        return isPerfect;
    }

    /// <summary>
    /// The last attack of a still-clean pattern becomes a perfect defence, with time scale 0.15 for
    /// 1.5 s and the Succeded state. Any other perfect block gives scale 0.45 for 0.5 s. Both open
    /// the player's turn, which SlowTimeEffectFinished closes.
    /// </summary>
    void PerfectBlock()
    {
        if (Singleton<FeedbackManager>.Instance)
        {
            Singleton<FeedbackManager>.Instance.ShowPerfectBlock();
        }

        if (PerfectBlockResultType == PerfectBlockResultTypes.Progress && EnemyFocusedController.IsLastAttackInPattern())
        {
            //Shuyanda Can perform Perfect Defense
            if (Singleton<FeedbackManager>.Instance)
            {
                Singleton<FeedbackManager>.Instance.ShowPerfectDefense();
            }
            Singleton<TimeManager>.Instance.SlowTime(0.15f, 1.5f, true);
            PerfectBlockResultType = PerfectBlockResultTypes.Succeded;
        }
        else
        {
            if (Singleton<FeedbackManager>.Instance)
            {
                Singleton<FeedbackManager>.Instance.ShowPerfectBlock();
            }
            Singleton<TimeManager>.Instance.SlowTime(0.45f, 0.5f, true);
        }

        ShuyansTurn = true;
    }

    /// <summary>
    /// Ends the player's turn when any slow time ends. After a perfect defence, the enemy waits 0.5
    /// s before attacking again and the pattern state returns to Progress.
    /// </summary>
    void SlowTimeEffectFinished()
    {
        ShuyansTurn = false;
        if (PerfectBlockResultType == PerfectBlockResultTypes.Succeded)
        {
            EnemyFocusedController.StartAttackCooldown(0.5f);
            PerfectBlockResultType = PerfectBlockResultTypes.Progress;
        }
    }

    /// <summary>
    /// Removes the Awake subscription. The check covers TimeManager having been destroyed first.
    /// </summary>
    void OnDestroy()
    {
        if (Singleton<TimeManager>.Instance)
        {
            Singleton<TimeManager>.Instance.SlowTimeFinished -= SlowTimeEffectFinished;
        }
    }
    #endregion

    #region Greet and Heal
    public void EnemyStoppedAttacking()
    {
        // A perfect defence ends its pattern; its result lasts through her turn.
        if (!ShuyansTurn || PerfectBlockResultType != PerfectBlockResultTypes.Succeded)
            PerfectBlockResultType = PerfectBlockResultTypes.Progress;
    }

    /// <summary>
    /// Left-swipe greet entry. It always shows the swipe trail, then starts a greet only when no UI
    /// prompt is active or pending, the attack lock has passed, and the player is idle, blocking,
    /// or reacting to a hit during an enemy attack. Returns whether a greet started.
    /// </summary>
    public bool FocusGreetDodge()
    {
        Singleton<FeedbackManager>.Instance.ShowSwipeTrail(true);
        bool Success = false;

        if (!Singleton<FocusModeManager>.Instance.IsUIElementActive() &&
            !UIElementDeffensiveFailed && !UIElementOffensiveSuccessed && EndOfAttackDisable < Time.timeSinceLevelLoad)
        {
            if (InIdle || isBlocking() || (TakingDamage && CurrentEnemyAttack))
            {
                if (FocusGreetStart())
                {
                    Success = true;
                }
            }
        }

        return Success;
    }

    /// <summary>
    /// Starts a greet when the animator allows attacks. GreetType 11 means no greetable enemy
    /// attack: the greet still plays but sends the failed event. When the enemy is greetable, the
    /// type comes from its current attack, the enemy's speed is copied and then reset, and time
    /// slows to 0.3 for 0.4 s.
    /// </summary>
    bool FocusGreetStart()
    {
        if (AttackAllowed() && FousGreetState == FousGreetStates.NoGreet)
        {
            int GreetType = 11;

            if (EnemyFocusedController && EnemyFocusedController.isGreetable() && CurrentEnemyAttack)
            {
                GreetType = (int)CurrentEnemyAttack.GreetType;
                CurrentGreetAnimSpeed = EnemyFocusedController.GetGreetSpeed();

                // Example: speed 0.8 makes a perfect greet; exactly 0.4 or 1.2 does not, since
                // both ends are excluded.
                if (CurrentGreetAnimSpeed > 0.4f && CurrentGreetAnimSpeed < 1.2f)
                    PerfectGreet = true;
                else
                    PerfectGreet = false;

                ShuyanAnimator.SetFloat(FocusGreetSpeedId, CurrentGreetAnimSpeed);

                EnemyFocusedController.ResetAnimationSpeed();

                Singleton<TimeManager>.Instance.SlowTime(0.3f, 0.4f, false);
            }

            if (GreetType != 11)
                Events.EventManager.Instance.SendEvent(new Events.PlayerFocusInput() { PlayerInput = Events.PlayerFocusInput.FocusInput.GreetSuccessful }); //Successful Greet
            else
                Events.EventManager.Instance.SendEvent(new Events.PlayerFocusInput() { PlayerInput = Events.PlayerFocusInput.FocusInput.GreetFailed }); //NOT Successful Greet

            SetGreetState(FousGreetStates.GreetDodge);
            // FocusGreetCounter accepts a counter only while AllowReturnIdle is still false.
            ShuyanAnimator.SetBool(AllowReturnIdleId, false);
            ShuyanAnimator.SetInteger(FocusGreetPositionId, GreetType);
            ShuyanAnimator.SetTrigger(FocusGreetId);

            return true;
        }

        return false;
    }

    /// <summary>
    /// Right-swipe counter. It needs a successful greet, the GreetDodge state and AllowReturnIdle
    /// still false. A perfect greet or perfect counter queues the right follow-up at once, which
    /// GreetFollowUpCheck later turns into a technique. Every call sends a success or failure
    /// event.
    /// </summary>
    bool FocusGreetCounter()
    {
        if (IsGreetSuccesfull() && FousGreetState == FousGreetStates.GreetDodge && !ShuyanAnimator.GetBool(AllowReturnIdleId))
        {
            float TimingUntilNow = GetGreetDodgeTiming();

            if (TimingUntilNow > 4.0f)
                PerfectGreetCounter = true;
            else
                PerfectGreetCounter = false;

            ShuyanAnimator.SetBool(FocusGreetCounterId, true);
            SetGreetState(FousGreetStates.GreetCounter);

            // Cleared first so a follow-up from an earlier greet cannot carry over.
            GreetFollowUpDirection = SwipeDirection.None;

            if (PerfectGreet || PerfectGreetCounter)
                FocusGreetFollowUp(SwipeDirection.Right);

            Events.EventManager.Instance.SendEvent(new Events.PlayerFocusInput() { PlayerInput = Events.PlayerFocusInput.FocusInput.GreetCounterSuccessful }); //Successful Counter
            return true;
        }
        else
        {
            Events.EventManager.Instance.SendEvent(new Events.PlayerFocusInput() { PlayerInput = Events.PlayerFocusInput.FocusInput.GreetFailed }); //NOT Successful Counter
        }

        return false;
    }

    /// <summary>
    /// A successful greet always adds the dodge focus amount. A perfect greet adds 5 more with its
    /// feedback, but that bonus sits inside the FeedbackManager check, so without the manager only
    /// the base amount is added.
    /// </summary>
    public void FocusGreetDodgeStarted()
    {
        if (IsGreetSuccesfull())
        {
            if (Singleton<FeedbackManager>.Instance)
            {
                if (PerfectGreet)
                {
                    AddToFocus(5f);
                    Singleton<FeedbackManager>.Instance.ShowPerfectGreet();
                }
                else
                {
                    Singleton<FeedbackManager>.Instance.ShowGreetSuccess();
                }
            }

            AddToFocus(Shuyan.FocusGreetDodgeFocus);
        }
    }

    /// <summary>
    /// Adds the counter focus, then runs the counter as a normal player attack through
    /// FocusAttackStarted. A perfect counter adds 5 more; AddToFocus drops gains while InSequence.
    /// </summary>
    public void FocusGreetCounterStarted(FocusAttackMove AttackMove)
    {
        AddToFocus(Shuyan.FocusGreetCounterFocus);
        FocusAttackStarted(AttackMove);

        if (PerfectGreetCounter)
        {
            Singleton<FeedbackManager>.Instance.ShowPerfectGreetCounter();
            AddToFocus(5);
        }
    }

    /// <summary>
    /// Stores the direction for GreetFollowUpCheck. The success event is sent only if the
    /// direction's value is an enabled technique number, so Right (4) is checked against
    /// ArmBreakEnabled. Always returns true.
    /// </summary>
    bool FocusGreetFollowUp(SwipeDirection Direction)
    {
        GreetFollowUpDirection = Direction;

        if (isTechniqueEnabled((int)GreetFollowUpDirection))
            Events.EventManager.Instance.SendEvent(new Events.PlayerFocusInput() { PlayerInput = Events.PlayerFocusInput.FocusInput.GreetFollowupSuccessful }); //Successful FollowUp

        return true;
    }

    /// <summary>
    /// For a queued right follow-up, adds focus and starts the technique for the greet type: types
    /// 1, 2, 5 and 6 start 1; types 3, 4, 7 and 8 start 4; type 10 starts 2; type 9 starts 3. Type
    /// 11 and other values start none. Clearing the direction afterwards makes it fire once.
    /// </summary>
    public void GreetFollowUpCheck()
    {
        int GreetType = ShuyanAnimator.GetInteger(FocusGreetPositionId);

        SetGreetState(FousGreetStates.GreetFollowUp);
        switch (GreetFollowUpDirection)
        {
            case SwipeDirection.Right:
                AddToFocus(Shuyan.FocusGreetFollowUpFocus);
                if (GreetType == 1 || GreetType == 2 || GreetType == 5 || GreetType == 6)
                    Singleton<FocusModeManager>.Instance.StartTechnique(1);
                if (GreetType == 3 || GreetType == 4 || GreetType == 7 || GreetType == 8)
                    Singleton<FocusModeManager>.Instance.StartTechnique(4);
                if (GreetType == 10)
                    Singleton<FocusModeManager>.Instance.StartTechnique(2);
                if (GreetType == 9)
                    Singleton<FocusModeManager>.Instance.StartTechnique(3);
                break;
        }
        GreetFollowUpDirection = SwipeDirection.None;
    }

    /// <summary>
    /// 11 is the greet type written when no greetable enemy attack was found, so any other value
    /// counts as a successful greet.
    /// </summary>
    bool IsGreetSuccesfull()
    {
        return ShuyanAnimator.GetInteger(FocusGreetPositionId) != 11;
    }

    public void SetGreetState(FousGreetStates State)
    {
        FousGreetState = State;
    }

    public FousGreetStates GetGreetState()
    {
        return FousGreetState;
    }

    #endregion

    #region Dodge
    /// <summary>
    /// Player dodge input, refused while taking damage, during a UI prompt, or after a failed
    /// defensive prompt. Jump writes type 2 and crouch type 4, matching isJump and isCrouch.
    /// </summary>
    public void FocusDodge(bool IsJump)
    {
        if (!TakingDamage && !Singleton<FocusModeManager>.Instance.IsUIElementActive() && !UIElementDeffensiveFailed)
        {
            if (IsJump)
                ShuyanAnimator.SetInteger(FocusDodgeTypeId, 2);
            else
                ShuyanAnimator.SetInteger(FocusDodgeTypeId, 4);

            ShuyanAnimator.SetTrigger(FocusDodgeId);
        }
    }

    /// <summary>
    /// The same dodge with only the damage check; UIElementSuccess uses it while a prompt is still
    /// active.
    /// </summary>
    public void FocusDodgeByVisualElement(bool IsJump)
    {
        if (!TakingDamage)
        {
            if (IsJump)
                ShuyanAnimator.SetInteger(FocusDodgeTypeId, 2);
            else
                ShuyanAnimator.SetInteger(FocusDodgeTypeId, 4);

            ShuyanAnimator.SetTrigger(FocusDodgeId);
        }
    }

    #endregion

    #region UIElement

    /// <summary>
    /// Locks attacks for 0.5 s, clears the defensive failure and acts on the active prompt's type.
    /// A dodge needs a current enemy attack, slows time and fills Frenzy or Focus to 100. A greet
    /// starts directly. An offensive prompt starts its attack animation and fills Frenzy. The
    /// prompt is reset afterwards.
    /// </summary>
    public void UIElementSuccess()
    {
        DisableAttackforSec(0.5f);
        UIElementDeffensiveFailed = false;
        FocusUIElementMove UIMove = Singleton<FocusModeManager>.Instance.GetActiveUIMove();
        if (UIMove != null)
        {
            if (UIMove.ActionType == FocusUIElementMove.ActionTypes.Dodge && CurrentEnemyAttack)
            {
                // Passing the negation of isHighAttack as IsJump means a low attack is jumped and
                // a high attack is crouched under, which TakeHit counts as a dodge.
                FocusDodgeByVisualElement(!BaseAttackMove.isHighAttack(CurrentEnemyAttack));
                Singleton<TimeManager>.Instance.SlowTime(0.4f, 0.7f, false);

                if (UIMove.ForceHardArrow)
                    Singleton<GameManager>.Instance.Shuyan.Frenzy = 100;
                else
                    Singleton<GameManager>.Instance.Shuyan.Focus = 100;
            }
            else if (UIMove.ActionType == FocusUIElementMove.ActionTypes.Greet)
            {
                FocusGreetStart();
            }
            else if (UIMove.ActionType == FocusUIElementMove.ActionTypes.Offensive)
            {
                UIElementOffensiveSuccessed = true;
                EnemyFocusedController.ResetAnimationSpeed();
                StartOffensiveUIMoveAttack(UIMove);
                
                Singleton<GameManager>.Instance.Shuyan.Frenzy = 100;
            }

            Singleton<FocusModeManager>.Instance.ResetUIMove();
        }
    }

    /// <summary>
    /// Only a failed non-offensive prompt sets the failure flag, which refuses block, greet and
    /// dodge input until the next resolved TakeHit. A failed offensive prompt only locks attacks
    /// for 0.5 s.
    /// </summary>
    public void UIElementFail()
    {
        DisableAttackforSec(0.5f);
        FocusUIElementMove UIMove = Singleton<FocusModeManager>.Instance.GetActiveUIMove();

        if (UIMove && UIMove.ActionType != FocusUIElementMove.ActionTypes.Offensive)
        {
            UIElementDeffensiveFailed = true;
        }

        Singleton<FocusModeManager>.Instance.ResetUIMove();
    }

    #endregion

    #region Take Hit Methods

    /// <summary>
    /// Handles an enemy hit and returns true only when damage was taken. Hits are ignored during a
    /// sequence, after an offensive prompt success, during a frenzy run, in any mid-fight mode, or
    /// when either side is dead.
    /// </summary>
    public bool TakeHit(FocusAttackMove AttackObj)
    {
        bool Success = false;
       
        if (AttackObj && !InSequence && !UIElementOffensiveSuccessed && !Singleton<FocusInterfaceManager>.Instance.isFrenzyRunActive() && 
            !InSequence && !Shuyan.isDead() && !IsEnemyDied() && Shuyan.MidFightFocusMode == Shuyan.MidFightFocusModes.None)
        {
            bool IsHighAttack = BaseAttackMove.isHighAttack(AttackObj);

            if (FousGreetState != FousGreetStates.NoGreet)
            {
                //IF Greeted AND The invurnable window ends OR Any Attack make the player take damage
                if (!IsGreetSuccesfull())
                {
                    TakeDamage(AttackObj);
                    Success = true;
                }
                Singleton<TimeManager>.Instance.ResetTimeScale();
                // Slows the greet dodge to 0.5 after the hit; EnemyAttackWarmed restores the
                // stored greet speed.
                if (FousGreetState == FousGreetStates.GreetDodge)
                    ShuyanAnimator.SetFloat(FocusGreetSpeedId, 0.5f);
            }
            else
            {
                // A block holds when the attack can be blocked and either stamina covers it or the
                // press was perfect. Example: stamina 10 against StaminaDamage 15 fails unless the
                // press was under 0.15 s ago.
                if (isBlocking() && !AttackObj.HitsAlways && 
                    (Shuyan.StaminaCount >= AttackObj.StaminaDamage || isPerfectBlock(BaseAttackMove.isHighAttack(AttackObj))))
                {
                        FocusBlockSuccess(AttackObj);
                }
                else
                {
                    if ((IsHighAttack && isCrouch()) ||
                        (!IsHighAttack && isJump()))
                    {
                        // A crouch beats a high attack and a jump a low one. A dodged heavy hit
                        // still gets a short slow time of scale 0.03 for 0.6 s.
                        if (AttackObj.HitEffectType == BaseAttackMove.HitEffectTypes.HeavyEffect)
                            Singleton<TimeManager>.Instance.SlowTime(0.03f, 0.6f, false);
                    }
                    else
                    {
                        Success = true;
                        TakeDamage(AttackObj);

                        if (Singleton<CameraControlManager>.Instance)
                        {
                            Singleton<CameraControlManager>.Instance.MoveCameraLeft();
                        }
                    }
                }
            }

            // Clearing the enemy attack after each handled hit leaves later greets with no attack
            // to read until EnemyAttackStarted sets one.
            CurrentEnemyAttack = null;
            UIElementDeffensiveFailed = false;
        }

        return Success;
    }

    /// <summary>
    /// Applies a landed hit. The enemy loses its block-after-pattern, the perfect-defence chance
    /// ends, stamina is charged only if the hit came through a block, and an energy strike adds a
    /// damage-over-time debuff. Hit effects, sounds and frenzy follow.
    /// </summary>
    void TakeDamage(FocusAttackMove HitAttack)
    {
        if (EnemyFocusedController == null)
            return;

        EnemyFocusedController.UseBlockAfterPattern = false;
        PerfectBlockResultType = PerfectBlockResultTypes.Failed;

        if (isBlocking())
            Shuyan.AddStaminaCount(-HitAttack.StaminaDamage);

        Shuyan.DisableTrail();

        if (EnemyFocusedController.Enemy.CurrentSpecialPower == EnemyBase.EnemySpecialPowers.EnergyStrike)
            Shuyan.AddDebuff(Debuff.DebuffTypes.EnergyStrikeDot, 3f, 12f, 12f);

        // Example: move damage 20 with an enemy multiplier of 1.5 deals 30.
        float Damage = HitAttack.Damage * EnemyFocusedController.Enemy.GetDamageMultiplier();
        Shuyan.TakeDamage(Damage, false);
        StartTakeHitAnimation(HitAttack);

        Quaternion EnemyRotation = EnemyFocusedController.transform.rotation;
        // The impact pitch is added to the enemy's pitch, and the enemy's yaw is kept, so the
        // particle follows the enemy's facing.
        Shuyan.ShowTakeHitParticle(HitAttack, Quaternion.Euler(HitAttack.HitImpactXAngle + EnemyRotation.eulerAngles.x, EnemyRotation.eulerAngles.y, 0));

        // Shake strength is 2.5 times the attack force, e.g. force 2 gives 5.
        Singleton<FeedbackManager> .Instance.ShakeCamera(HitAttack.AttackForce * 2.5f);

        if (Singleton<GameManager>.Instance.Shuyan.CurrentSpecialPower != Shuyan.ShuyanSpecialPowers.SpiritShield)
            Singleton<FeedbackManager>.Instance.ScreenTakeDamageFlash();

        Shuyan.PlayPainSound(HitAttack.SoundEffectType);
        Shuyan.PlayAttackHitSound(HitAttack);
        AddToFrenzy(Shuyan.FocusTakeHitFrenzy);
    }

    /// <summary>
    /// A death from damage over time has no hit to react to, so the hit reaction starts with zero
    /// angles and force.
    /// </summary>
    public void FocusDie(bool byDOT)
    {
        ShuyanAnimator.SetBool(DeathId, true);
        if (byDOT)
        {
            StartTakeHitAnimation(null);
        }
    }

    /// <summary>
    /// With no attack, horizontal, vertical and force all stay 0. Resetting the greet trigger
    /// cancels a queued greet, and InIdle is cleared because the reaction leaves idle.
    /// </summary>
    void StartTakeHitAnimation(FocusAttackMove HitAttack)
    {
        float HorizontalTakeHit = 0;
        float VerticalTakeHit = 0;
        float HitForce = 0;

        if (HitAttack)
        {
            BaseAttackMove.GetTakeHitPositionsAnimation(HitAttack, out HorizontalTakeHit, out VerticalTakeHit);
            HitForce = HitAttack.AttackForce;
        }
        ShuyanAnimator.SetFloat(FocusTakeHitHorizontalId, HorizontalTakeHit);
        ShuyanAnimator.SetFloat(FocusTakeHitVerticalId, VerticalTakeHit);
        ShuyanAnimator.SetFloat(AttackForceId, HitForce);
        ShuyanAnimator.SetTrigger(TakeHitId);
        ShuyanAnimator.ResetTrigger(FocusGreetId);
        InIdle = false;
    }

    /// <summary>
    /// Starting damage drops the pending player attack, so its later hit callback does nothing.
    /// </summary>
    public void SetTakingDamage(bool Value)
    {
        TakingDamage = Value;
        if (Value)
        {
            CurrentAttack = null;
        }
    }

    #endregion

    #region Shuyan Attack Methods
    /// <summary>
    /// Runs when a player attack begins. It records the move for FocusAttackHit and applies
    /// start-timed slow time. It sets the finisher flag when this attack kills, or the enemy is
    /// already dead, and the enemy's death type is Finisher. It then warns the enemy and moves the
    /// camera from combo step 3 on.
    /// </summary>
    public void FocusAttackStarted(FocusAttackMove AttackObj)
    {
        if (AttackObj)
        {
            Shuyan.PlayWooshSound();
            Shuyan.PlayGruntSound(AttackObj);

            CurrentAttack = AttackObj;

            if (AttackObj.SlowTimeMode == FocusAttackMove.SlowTimeModeTypes.AttackStart)
                Singleton<TimeManager>.Instance.SlowTime(AttackObj.TimeScaleValue, AttackObj.SlowTimeDuration, false);

            if (IsEnemyDied() || IsFatalDamageForEnemy(AttackObj))
            {
                if (EnemyFocusedController.Enemy.EnemyDeathType == EnemyBase.EnemyDeathTypes.Finisher)
                {
                    ShuyanAnimator.SetBool(FinisherActiveId, true);
                }
            }

            EnemyFocusedController.IncomingAttack(AttackObj);

            if (AttackObj.ComboNo > 2 && Singleton<CameraControlManager>.Instance)
            {
                Singleton<CameraControlManager>.Instance.MoveCameraRight();
            }
        }
    }

    /// <summary>
    /// Lets the enemy take the pending attack and counts a combo hit if it landed. The reused event
    /// is marked LastHit for combo step 5 and AnyHit otherwise. Clearing CurrentAttack at the end
    /// means repeated calls without a new attack do nothing.
    /// </summary>
    public void FocusAttackHit()
    {
        if (CurrentAttack && EnemyFocusedController)
        {
            if (CurrentAttack.SlowTimeMode == FocusAttackMove.SlowTimeModeTypes.AttackHit)
                Singleton<TimeManager>.Instance.SlowTime(CurrentAttack.TimeScaleValue, CurrentAttack.SlowTimeDuration, false);

            bool TookHit = EnemyFocusedController.TakeHit(CurrentAttack);
            if (TookHit)
            {
              Shuyan.IncreaseComboHitCount();
            }

            if (Singleton<FeedbackManager>.Instance && CurrentAttack.ComboNo > 0)
            {
                Singleton<FeedbackManager>.Instance.ShowComboUI(CurrentAttack);
            }

            UIElementOffensiveSuccessed = false;

            HardComboHitEvent.HitType = Events.HardComboHitEvent.HitTypes.AnyHit;
            if (CurrentAttack && CurrentAttack.ComboNo == 5)
            {
                HardComboHitEvent.HitType = Events.HardComboHitEvent.HitTypes.LastHit;
            }

            Events.EventManager.Instance.SendEvent(HardComboHitEvent);
            CurrentAttack = null;
        }
    }
    #endregion

    /// <summary>
    /// Entering idle resets per-move state: buffers, trail, current attack, greet state, sequence
    /// and multi-tap flags, combo count and counter flag. Screen clicks are enabled again. A
    /// mid-fight Focus mode whose technique has started ends here unless the enemy is dead.
    /// </summary>
    public void FocusIdleStarted()
    {
        Shuyan.SetIdleType(0, false);
        Singleton<FeedbackManager>.Instance.ShowSwipeTrail(false);
        ClearAttackBuffer();
        Shuyan.DisableTrail();
        CurrentAttack = null;
        SetGreetState(FousGreetStates.NoGreet);
        Singleton<FocusInterfaceManager>.Instance.ActivateScreenClick(true);
        InIdle = true;
        InSequence = false;
        MultiTapStarted = false;
        Shuyan.ResetComboHitCount();
        ShuyanAnimator.SetBool(FocusGreetCounterId, false);

        if (Shuyan.MidFightFocusMode == Shuyan.MidFightFocusModes.Focus &&
            MidFightFocusStarted && !EnemyFocusedController.Enemy.isDead())
        {
            FocusModeFinished();
        }
    }

    public void FocusIdleExit()
    {
        InIdle = false;
    }

    /// <summary>
    /// Adds the fixed frenzy amount per landed hit; AddToFrenzy drops it while InSequence.
    /// </summary>
    public void HitSuccessful(FocusAttackMove HitAttack)
    {
        AddToFrenzy(Shuyan.FocusAttackHitFrenzy);
    }

    #region Enemy Attack Methods
    /// <summary>
    /// Records the enemy's current move for greets and prompt dodges, and starts the defensive
    /// prompt camera when a defensive UI move is pending.
    /// </summary>
    public void EnemyAttackStarted(FocusAttackMove AttackObj, int CurrentEnemyVolley)
    {
        CurrentEnemyAttack = AttackObj;

        FocusUIElementMove DeffensiveUIMove = Singleton<FocusModeManager>.Instance.GetUIDeffensiveMove();
        if (DeffensiveUIMove != null)
        {
            Singleton<FocusModeManager>.Instance.StartDeffensiveUIMoveCameraAnimation(AttackObj, CurrentEnemyVolley);
        }
    }

    /// <summary>
    /// An active prompt forces the block off as the enemy's attack warms up. The greet speed is
    /// written back because TakeHit may have set it to 0.5.
    /// </summary>
    public void EnemyAttackWarmed()
    {
        if (Singleton<FocusModeManager>.Instance.IsUIElementActive())
        {
            StopBlock();
        }

        ShuyanAnimator.SetFloat(FocusGreetSpeedId, CurrentGreetAnimSpeed);
    }

    public void EnemyIdleStarted()
    {
        CurrentEnemyAttack = null;
    }    
    #endregion

    #region Sequence Public Methods
    /// <summary>
    /// Gains are dropped while InSequence, but losses always apply. Example: +5 during a technique
    /// is ignored, while -5 is applied.
    /// </summary>
    public void AddToFocus(float Value)
    {
        if (!InSequence || Value < 0)
        {
            Shuyan.AddToFocus(Value);
        }
    }

    public void AddToFrenzy(float Value)
    {
        if (!InSequence || Value < 0)
        {
            Shuyan.AddToFrenzy(Value);
        }
    }

    /// <summary>
    /// Maps numbers 1 to 4 to the four toggles; 0 or any other number gives false.
    /// </summary>
    bool isTechniqueEnabled(int TecNo)
    {
        if (TecNo == 1 && MultiPunchEnabled) return true;
        if (TecNo == 2 && ArmTwistEnabled) return true;
        if (TecNo == 3 && ChestFlurryEnabled) return true;
        if (TecNo == 4 && ArmBreakEnabled) return true;
        return false;
    }

    /// <summary>
    /// Picks evenly among enabled techniques; the int Random.Range excludes its upper bound, so
    /// every list index can come up. Example: with MultiPunch and ChestFlurry on, the list is [1,
    /// 3] and each has half the chance. Returns 0 when none is enabled.
    /// </summary>
    int GetRandomTechNumber()
    {
        int TechnqNo = 0;
        List<int> AvTech = new List<int>();

        if (MultiPunchEnabled) AvTech.Add(1);
        if (ArmTwistEnabled) AvTech.Add(2);
        if (ChestFlurryEnabled) AvTech.Add(3);
        if (ArmBreakEnabled) AvTech.Add(4);

        if (AvTech.Count > 0)
            TechnqNo = AvTech[UnityEngine.Random.Range(0, AvTech.Count)];

        return TechnqNo;
    }

    /// <summary>
    /// Starts technique TechNo, where 0 asks for a random enabled one. Returns false for a disabled
    /// explicit number, while the enemy is casting a spell, or when 0 finds no enabled technique.
    /// </summary>
    public bool TechniqueStartAnimation(int TechNo)
    {
        Singleton<FeedbackManager>.Instance.ShowSwipeTrail(false);

        if (TechNo > 0 && !isTechniqueEnabled(TechNo))
            return false;
        if (EnemyFocusedController.CastingSpell)
            return false;

        if (TechNo == 0)
            TechNo = GetRandomTechNumber();

        if (TechNo > 0)
        {
            InSequence = true;
            MidFightFocusStarted = true;
            UIElementDeffensiveFailed = false;
            UIElementOffensiveSuccessed = false;

            // Speed 1 is set before and after the start trigger, so player, enemy and camera all
            // begin the sequence at normal speed.
            SetTechniqueAnimationSpeed(1);
            ShuyanAnimator.SetInteger(SeqTechNoId, TechNo);

            StopBlock();
            // A focus run, or a perfect greet together with a perfect counter, gets the technique
            // camera and name with return to idle off. Any other start allows return to idle.
            if (Singleton<FocusInterfaceManager>.Instance.isFocusRunActive())
            {
                SetAllowReturnIdle(0);
                if (Singleton<CameraControlManager>.Instance)
                {
                    Singleton<CameraControlManager>.Instance.StartTechniqueCamera(TechNo);
                }
                if (Singleton<FeedbackManager>.Instance != null)
                {
                    Singleton<FeedbackManager>.Instance.ShowTechniqueName(TechNo);
                }
            }
            else if (PerfectGreetCounter && PerfectGreet)
            {
                SetAllowReturnIdle(0);
                Singleton<TimeManager>.Instance.ResetTimeScale();
                if (Singleton<CameraControlManager>.Instance)
                {
                    Singleton<CameraControlManager>.Instance.StartTechniqueCamera(TechNo);
                }
                if (Singleton<FeedbackManager>.Instance != null)
                {
                    Singleton<FeedbackManager>.Instance.ShowTechniqueName(TechNo);
                }
            }
            else
            {
                SetAllowReturnIdle(1);
            }

            Shuyan.DisableFocusRunActiveEffect();
            ShuyanAnimator.SetTrigger(SeqTechStartId);
            EnemyFocusedController.TechniqueStartAnimation(TechNo);
            SetTechniqueAnimationSpeed(1);

            return true;
        }

        return false;
    }

    /// <summary>
    /// Interrupt and collapse each trigger their animation on both sides and use the same interrupt
    /// camera.
    /// </summary>
    public void TechniqueInterruptAnimation()
    {
        ShuyanAnimator.SetTrigger(SeqTechInterruptId);
        EnemyFocusedController.TechniqueInterruptAnimation();
        if (Singleton<CameraControlManager>.Instance)
        {
            Singleton<CameraControlManager>.Instance.TechInterruptCamera();
        }
    }

    public void TechniqueCollapseAnimation()
    {
        ShuyanAnimator.SetTrigger(SeqTechCollapseId);
        EnemyFocusedController.TechniqueCollapseAnimation();
        if (Singleton<CameraControlManager>.Instance)
        {
            Singleton<CameraControlManager>.Instance.TechInterruptCamera();
        }
    }
    #endregion

    #region Sequence Attack Methods
    /// <summary>
    /// Runs for each technique step with the step asset. The step is shown only if it is a
    /// FocusTechniqueAttack and the enemy either has the Finisher death type or survives the step.
    /// Any other object, or a killing step on a non-finisher enemy, fails the technique.
    /// </summary>
    public void TechniqueAttackStart(UnityEngine.Object Obj)
    {
        FocusTechniqueAttack AttackMove = null;
        if (Obj is FocusTechniqueAttack)
        {
            AttackMove = (FocusTechniqueAttack)Obj;
        }

        if (AttackMove)
        {
            if (EnemyFocusedController.Enemy.EnemyDeathType == EnemyBase.EnemyDeathTypes.Finisher ||
                !IsFatalDamageForEnemy(AttackMove))
            {
                Shuyan.DisableTrail();
                CurrentTechniqueMove = AttackMove;

                switch (AttackMove.VisualType)
                {
                    case FocusTechniqueAttack.VisualTypes.SwipeArrow:
                        Singleton<FocusInterfaceManager>.Instance.ShowSwipeArrow(AttackMove.RotateAngle, false, 1.3f);
                        MultiTapStarted = false;
                        break;

                    case FocusTechniqueAttack.VisualTypes.TapCircle:
                        Singleton<FocusInterfaceManager>.Instance.ShowTapCircle(EnemyFocusedController.GetTakeHitBodyPosition(AttackMove.BodyPosotion), 1.3f);
                        MultiTapStarted = false;
                        break;

                    // The multi-tap circle is shown only for the first of consecutive MultiTap
                    // steps; any other step type clears the flag so a later multi-tap shows again.
                    case FocusTechniqueAttack.VisualTypes.MultiTap:
                        if (!MultiTapStarted)
                            Singleton<FocusInterfaceManager>.Instance.ShowMultiTapCircle(EnemyFocusedController.GetTakeHitBodyPosition(AttackMove.BodyPosotion));
                        MultiTapStarted = true;
                        break;

                    case FocusTechniqueAttack.VisualTypes.MultiCircle:
                        // The multi-circle spans chest and head with a count of 4, while the
                        // offensive prompt uses 3.
                        Singleton<FocusInterfaceManager>.Instance.ShowMultiCircle(EnemyFocusedController.GetTakeHitBodyPosition(FocusTechniqueAttack.BodyPosotionTypes.Chest), EnemyFocusedController.GetTakeHitBodyPosition(FocusTechniqueAttack.BodyPosotionTypes.Head), 4);
                        MultiTapStarted = false;
                        break;

                    // A step with no visual needs no input and succeeds at once.
                    case FocusTechniqueAttack.VisualTypes.None:
                        TechniqueAttackSuccess();
                        break;
                }

                return;
            }
        }

        TechniqueAttackFail();
    }

    /// <summary>
    /// Completes the current step: resets time and shows a trail (none for MultiTap). On the last
    /// step it stops the focus run, starts the finisher if the enemy is dead or dies to it, and
    /// reports the sequence done, then hits the enemy with the step.
    /// </summary>
    public void TechniqueAttackSuccess()
    {
        Singleton<TimeManager>.Instance.ResetTimeScale();

        if (CurrentTechniqueMove)
        {
            if (CurrentTechniqueMove.VisualType != FocusTechniqueAttack.VisualTypes.MultiTap)
                Shuyan.ShowTrailEffect(CurrentTechniqueMove);
            else
                Shuyan.DisableTrail();

            if (CurrentTechniqueMove.LastAttack)
            {
                Singleton<FocusInterfaceManager>.Instance.StopFocusRun();

                if (IsEnemyDied() || IsFatalDamageForEnemy(CurrentTechniqueMove))
                {
                    Singleton<FocusModeManager>.Instance.FinisherTechnique();
                }

                //Sequence is completed
                Events.EventManager.Instance.SendEvent(new Events.TechniqueFinishedEvent() { Successful = true });
            }

            Shuyan.PlayGruntSound(CurrentTechniqueMove);
            EnemyFocusedController.TechniqueAttackHit(CurrentTechniqueMove);
            SetTechniqueAnimationSpeed(1);
        }
    }

    /// <summary>
    /// Reports failure, then collapses the technique if the enemy is already dead and interrupts it
    /// otherwise.
    /// </summary>
    public void TechniqueAttackFail()
    {
        Events.EventManager.Instance.SendEvent(new Events.TechniqueFinishedEvent() { Successful = false });

        if (IsEnemyDied())
            Singleton<FocusModeManager>.Instance.CollapseTechnique();
        else
            Singleton<FocusModeManager>.Instance.InterruptTechnique();

        SetTechniqueAnimationSpeed(1);
        Shuyan.DisableTrail();
    }
    #endregion

    #region Animator Control Methods
    /// <summary>
    /// When AnimationSpeed has gone below 0 during a multi-tap, this stops the run, hides the
    /// prompt and fails the technique.
    /// </summary>
    public void MultiTapBackwardFail()
    {
        if (MultiTapStarted && ShuyanAnimator.GetFloat(AnimationSpeedId) < 0)
        {
            Singleton<FocusInterfaceManager>.Instance.StopFocusRun();
            MultiTapStarted = false;
            Singleton<FocusInterfaceManager>.Instance.DisableActiveFocusElement();
            TechniqueAttackFail();
        }
    }

    /// <summary>
    /// Keeps player, enemy and camera at one speed so the shared sequence stays in step.
    /// </summary>
    public void SetTechniqueAnimationSpeed(float AnimationSpeed)
    {
        ShuyanAnimator.SetFloat(AnimationSpeedId, AnimationSpeed);
        if (EnemyFocusedController)
        {
            EnemyFocusedController.SetTechniqueAnimationSpeed(AnimationSpeed);
        }
        if (Singleton<CameraControlManager>.Instance)
        {
            Singleton<CameraControlManager>.Instance.SetTechniqueAnimationSpeed(AnimationSpeed);
        }
    }

    /// <summary>
    /// 1 allows return to idle and any other value blocks it, applied to player, enemy and camera
    /// together.
    /// </summary>
    public void SetAllowReturnIdle(int Value)
    {
        bool ActiveStatus = Value == 1 ? true : false;
        ShuyanAnimator.SetBool(AllowReturnIdleId, ActiveStatus);
        if (EnemyFocusedController)
        {
            EnemyFocusedController.SetAllowReturnIdle(ActiveStatus);
        }
        if (Singleton<CameraControlManager>.Instance)
        {
            Singleton<CameraControlManager>.Instance.SetAllowReturnIdle(ActiveStatus);
        }
    }
    #endregion

    #region Exposure Methods
    /// <summary>
    /// Arms the exposure timer for FrenzyDuration seconds unless the enemy is dead;
    /// CheckResourceRuns stops exposure when it runs out.
    /// </summary>
    public void StartExposureRun()
    {
        if (EnemyFocusedController && !EnemyFocusedController.isDead())
            FrenzyRunEndTime = Time.timeSinceLevelLoad + FrenzyDuration;
    }

    /// <summary>
    /// Skipped when the enemy is dead or casting. Otherwise it clears combos and buffers, starts
    /// special attack 3 for the Shuyan player type or 5 for others, puts the enemy in exposure and
    /// starts the frenzy UI run.
    /// </summary>
    public void ExposureStartAnimation()
    {
        if (EnemyFocusedController && !IsEnemyDied() && !EnemyFocusedController.CastingSpell)
        {
            Shuyan.ResetComboHitCount();
            ClearAttackBuffer();

            if (Shuyan.PlayerType == Shuyan.PlayerTypes.Shuyan)
                ShuyanAnimator.SetInteger(FocusSpecialAttackNoId, 3);
            else
                ShuyanAnimator.SetInteger(FocusSpecialAttackNoId, 5);

            ShuyanAnimator.SetTrigger(FocusSpecialAttackId);
            EnemyFocusedController.StartExposureMode();

            Singleton<FocusInterfaceManager>.Instance.StartFrenzyRun();
        }
    }

    public void ShowGroundCrack()
    {
        AudioManager.PlaySfx(SfxType.BullRushPowerup, 1);

        Vector3 ObjPosition = transform.position;
        // Raised 0.05 so the crack is placed slightly above the character's position.
        ObjPosition.y = ObjPosition.y + 0.05f;
        Singleton<FeedbackManager>.Instance.ShowCrackGround(ObjPosition, transform.localRotation);
    }

    public void StartCharge()
    {
        AudioManager.PlaySfx(SfxType.BullRushCharge, 1);
        // Parented so the effect moves with the character until StopCharge destroys it.
        ChargeSonic = Singleton<FeedbackManager>.Instance.ShowChargeSonic(transform.position, transform.localRotation);
        ChargeSonic.transform.SetParent(transform);
    }

    public void StopCharge()
    {
        Destroy(ChargeSonic);
    }

    /// <summary>
    /// Ends exposure on a living enemy. In a mid-fight Frenzy it also flags the enemy ready, and
    /// Update turns that into leaving focus mode once the player is idle or blocking.
    /// </summary>
    public void StopExposureMode()
    {
        if (!EnemyFocusedController.Enemy.isDead())
        {        
            EnemyFocusedController.StopExposureMode();

            if (Shuyan.MidFightFocusMode == Shuyan.MidFightFocusModes.Frenzy)
            {
                EnemyFocusedController.ReadyToReturnArena = true;
            }
        }
    }
    #endregion

    /// <summary>
    /// Starts the finisher camera, if there is one, and fires the finisher on both sides.
    /// </summary>
    public void StartFinisher()
    {
        if (Singleton<CameraControlManager>.Instance)
        {
            Singleton<CameraControlManager>.Instance.StartTechFinisherCamera();
        }
        ShuyanAnimator.SetTrigger(SeqFinisherId);
        EnemyFocusedController.StartFinisher();
    }

    /// <summary>
    /// False when no enemy controller is set.
    /// </summary>
    public bool IsEnemyDied()
    {
        bool Value = false;
        if (EnemyFocusedController)
            Value = EnemyFocusedController.isDead();

        return Value;
    }

    /// <summary>
    /// False when either the controller or the move is missing; otherwise the enemy decides whether
    /// the move kills.
    /// </summary>
    public bool IsFatalDamageForEnemy(FocusAttackMove AttackMove)
    {
        bool Value = false;
        if (EnemyFocusedController && AttackMove)
            Value = EnemyFocusedController.IsFatalDamage(AttackMove);

        return Value;
    }

    public bool IsFatalDamageForEnemy(FocusTechniqueAttack AttackMove)
    {
        bool Value = false;
        if (EnemyFocusedController)
            Value = EnemyFocusedController.IsFatalDamage(AttackMove);

        return Value;
    }

    #region Offensive and Deffensive UI Moves
    /// <summary>
    /// Rolls for an offensive prompt: it succeeds when chance plus ExtraChance is above
    /// Random.Range(1, 100), an int from 1 to 99. Example: chance 30 beats rolls 1 to 29. On
    /// success a random move is registered and its camera starts, and the chance returns to 0 even
    /// if the move list is empty.
    /// </summary>
    public void CheckOffensiveUIMove(float ExtraChance)
    {
        if ((OffensiveUIMovesChance + ExtraChance) > UnityEngine.Random.Range(1, 100))
        {
            if (OffensiveUIElementMoves != null && OffensiveUIElementMoves.Length > 0)
            {
                int Index = UnityEngine.Random.Range(0, OffensiveUIElementMoves.Length);
                FocusUIElementMove UIMove = OffensiveUIElementMoves[Index];
                Singleton<FocusModeManager>.Instance.RegisterUIOffensiveMove(UIMove);
                Singleton<FocusModeManager>.Instance.StartOffensiveUIMoveCameraAnimation();
            }

            OffensiveUIMovesChance = 0;
        }
        else
        {
            OffensiveUIMovesChance += OffensiveUIMovesIncreaseRate;
        }
    }

    /// <summary>
    /// Shows the registered offensive prompt on a living enemy after dropping buffered attacks and
    /// releasing the block. If the enemy is dead, the pending move is reset instead.
    /// </summary>
    public void ShowOffensiveUIMove()
    {
        FocusUIElementMove OffensiveUIMove = Singleton<FocusModeManager>.Instance.GetUIOffensiveMove();

        if (!EnemyFocusedController.isDead())
        {
            if (OffensiveUIMove)
            {
                ClearAttackBuffer();
                StopBlock();
                Singleton<FocusModeManager>.Instance.SetActiveUIMoveType(FocusModeManager.ActiveUIMoveTypes.Offensive);

                if (OffensiveUIMove.UIElementType == FocusUIElementMove.UIElementTypes.SwipeArrow)
                {
                    ShowSwipeArrow(OffensiveUIMove);
                }
                else if (OffensiveUIMove.UIElementType == FocusUIElementMove.UIElementTypes.MultiCircle)
                {
                    Singleton<FocusInterfaceManager>.Instance.ShowMultiCircle(EnemyFocusedController.GetTakeHitBodyPosition(FocusTechniqueAttack.BodyPosotionTypes.Chest), EnemyFocusedController.GetTakeHitBodyPosition(FocusTechniqueAttack.BodyPosotionTypes.Head), 3);
                }
            }
        }
        else
        {
            Singleton<FocusModeManager>.Instance.ResetUIMove();
        }
    }

    public void ResetUIMoveCamera()
    {
        if (Singleton<CameraControlManager>.Instance)
        {
            Singleton<CameraControlManager>.Instance.ResetCameraAnimation();
        }
    }

    void ShowSwipeArrow(FocusUIElementMove UIElement)
    {
        // The float Random.Range includes both ends, so the arrow angle can be anywhere from min
        // to max.
        float SwipeArrowAngle = UnityEngine.Random.Range(UIElement.ArrowAngleMin, UIElement.ArrowAngleMax);
        Singleton<FocusInterfaceManager>.Instance.ShowSwipeArrow(SwipeArrowAngle, true, UIElement.Duration);
    }

    /// <summary>
    /// Only offensive moves trigger an attack; the trigger and move number are set together so the
    /// animator picks that move's attack.
    /// </summary>
    void StartOffensiveUIMoveAttack(FocusUIElementMove UIMove)
    {
        if (UIMove && UIMove.ActionType == FocusUIElementMove.ActionTypes.Offensive)
        {
            ShuyanAnimator.SetTrigger(UIMoveId);
            ShuyanAnimator.SetInteger(UIMoveNoId, UIMove.OffensiveMoveID);
        }
    }
    #endregion
}
