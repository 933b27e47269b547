/*
 * Runs focus mode against one enemy at a time. It stores that enemy, places player and enemy a
 * fixed distance apart, and switches both into and out of focus mode. It also relays technique and
 * exposure start, interrupt, collapse and stop to the player's FocusController and to
 * FocusInterfaceManager. Separately, it picks mid-fight UI moves on a cooldown, keeps a defensive
 * slot, an offensive slot and a flag for which one is active, and starts the matching camera
 * animations.
 */
using UnityEngine;
using PathologicalGames;

public class FocusModeManager : Singleton<FocusModeManager>
{

    // Mid Fight Arrow options
    public enum ActiveUIMoveTypes { None, Deffensive, Offensive }
    
    #region Variables and Properties

    /// <summary>
    /// Set by SetFocusModeEnemy and cleared by EndFocusMode and OnDestroy; StartTechnique and
    /// StartFocusMode do nothing with a null enemy.
    /// </summary>
    EnemyBase focusEnemy;
    /// <summary>
    /// Created once in Awake and reused for every StopExposure.
    /// </summary>
    Events.FrenzyCompleteEvent frenzyCompleteEvent;

    internal float DefaultTargetDistance = 1.25f;

    /// <summary>
    /// Starts at 15 seconds; Awake raises it to 25 for Normal and Hard, so other difficulties keep
    /// 15.
    /// </summary>
    float MidfightArrowCooldown = 15f;
    float LastMidFightArrowTime;

    public FocusUIElementMove[] DefensiveUIElementMoves;
    public FocusUIElementMove[] OffensiveUIElementMoves;

    FocusUIElementMove UIDeffensiveMove;
    FocusUIElementMove UIOffensiveMove;
    internal ActiveUIMoveTypes ActiveUIMoveType;

    public ActiveUIMoveTypes SpecialPowerType;

    /// <summary>
    /// Starting at -1 lets the first volley number other than -1 trigger a camera animation.
    /// </summary>
    int CameraAnimationVolleyNo = -1;

    #endregion

    protected override void Awake()
    {
        base.Awake();
        frenzyCompleteEvent = new Events.FrenzyCompleteEvent();

        if(Singleton<ShuyanSceneManager>.Instance.GetCurrentDifficulty() == GameManager.GameDifficulty.Normal)
        {
            MidfightArrowCooldown = 25f;
        }
        else if (Singleton<ShuyanSceneManager>.Instance.GetCurrentDifficulty() == GameManager.GameDifficulty.Hard)
        {
            MidfightArrowCooldown = 25f;
        }

        // Starting at minus the cooldown lets the first check pass at once: with cooldown 25, at
        // Time.time 0 the gap is 25, which is not below 25.
        LastMidFightArrowTime = -MidfightArrowCooldown;
    }

    void OnDestroy()
    {
        focusEnemy = null;
    }


    #region Technique methods
    #region Technique start/interrupt/collapse methods
    /// <summary>
    /// The active UI move is cleared on every call, even when the technique cannot start.
    /// Screen-click input is switched off only if TechniqueStartAnimation reports success.
    /// </summary>
    public void StartTechnique(int TechNo)
    {

        ResetUIMove();

        if (focusEnemy && !focusEnemy.isDead() && !Singleton<GameManager>.Instance.Shuyan.isDead())
        {
            if (Singleton<GameManager>.Instance.Shuyan.FocusController.TechniqueStartAnimation(TechNo))
            {
                Singleton<FocusInterfaceManager>.Instance.ActivateScreenClick(false);
            }
        }

    }

    /// <summary>
    /// StopFocusRun shows the resource bar again after the interrupt animation begins;
    /// CollapseTechnique does the same after its collapse animation.
    /// </summary>
    public void InterruptTechnique()
    {
        Singleton<TimeManager>.Instance.ResetTimeScale();
        Singleton<GameManager>.Instance.Shuyan.FocusController.TechniqueInterruptAnimation();
        Singleton<FocusInterfaceManager>.Instance.StopFocusRun();
    }

    public void CollapseTechnique()
    {
        Singleton<TimeManager>.Instance.ResetTimeScale();
        Singleton<GameManager>.Instance.Shuyan.FocusController.TechniqueCollapseAnimation();
        Singleton<FocusInterfaceManager>.Instance.StopFocusRun();
    }

    /// <summary>
    /// Unlike interrupt and collapse, this leaves the focus run going.
    /// </summary>
    public void FinisherTechnique()
    {
        Singleton<TimeManager>.Instance.ResetTimeScale();
        Singleton<GameManager>.Instance.Shuyan.FocusController.StartFinisher();
    }

    #endregion
    #endregion

    #region Exposure methods

    public void StartExposure()
    {
        ResetUIMove();
        Singleton<GameManager>.Instance.Shuyan.FocusController.ExposureStartAnimation();
    }

    /// <summary>
    /// Exposure mode stops and the frenzy run ends, showing the resource bar, before
    /// FrenzyCompleteEvent goes out.
    /// </summary>
    public void StopExposure()
    {
        Singleton<GameManager>.Instance.Shuyan.FocusController.StopExposureMode();
        Singleton<FocusInterfaceManager>.Instance.StopFrenzyRun();
        Events.EventManager.Instance.SendEvent<Events.FrenzyCompleteEvent>(frenzyCompleteEvent);
    }

    #endregion

    #region Focus mode methods

    /// <summary>
    /// Moves the enemy along the line from the player to the enemy so it stands exactly
    /// DefaultTargetDistance away, then turns it to face the player. For example, with the player
    /// at the origin and the enemy at (4,0,0), the enemy moves to (1.25,0,0) facing -x. The player
    /// is then rotated toward the enemy.
    /// </summary>
    public void PositionPlayerAndEnemy(EnemyBase enemy)
    {

        Transform Mrg = Singleton<GameManager>.Instance.Shuyan.ShuyanTransform;
        Vector3 HTarget = (enemy.EnemyTransform.position - Mrg.position).normalized;

        enemy.EnemyTransform.position = Mrg.position + HTarget*DefaultTargetDistance;
        enemy.SetRotation(Quaternion.LookRotation(HTarget*-1));
        Singleton<GameManager>.Instance.Shuyan.CombatController.SetShuyanRotation(enemy.transform.position, true, false);
    }

    public void SetFocusModeEnemy(EnemyBase enemy)
    {
        focusEnemy = enemy;
    }

    /// <summary>
    /// SetFocusModeEnemy must be called first; without an enemy only the time scale is reset and no
    /// event is sent.
    /// </summary>
    public void StartFocusMode()
    {

        Singleton<TimeManager>.Instance.ResetTimeScale();

        if (focusEnemy != null)
        {

            focusEnemy.SwitchToFocusMode();
            Singleton<GameManager>.Instance.Shuyan.SwitchToFocusMode(focusEnemy);
            Events.EventManager.Instance.SendEvent<Events.FocusModeStartedEvent>(new Events.FocusModeStartedEvent());
        }
    }

    public void EndFocusMode()
    {
        Singleton<TimeManager>.Instance.ResetTimeScale();
        if (focusEnemy != null)
        {
            focusEnemy.SwitchToArenaMode();
            focusEnemy = null;
        }
    }

    public EnemyBase GetFocusEnemy()
    {
        return focusEnemy;
    }

    #endregion


    #region UI methods

    /// <summary>
    /// True when a prompt is on screen, when a UI move type is active, or when a defensive move is
    /// merely registered. A registered offensive move alone does not count.
    /// </summary>
    public bool IsUIElementActive()
    {
        return !(!Singleton<FocusInterfaceManager>.Instance.IsUIElementActive() && ActiveUIMoveType == ActiveUIMoveTypes.None && UIDeffensiveMove == null);
    }

    /// <summary>
    /// Picks a random move from the array matching SpecialPowerType, but only while both Focus and
    /// Frenzy are below 100. In either case the pick goes through RegisterUIDeffensiveMove. The
    /// timestamp is set only when a move is registered, so a call that fails the Focus/Frenzy test
    /// does not restart the cooldown.
    /// </summary>
    public void CheckTriggerMidfightArrow()
    {

        if ((Time.time - LastMidFightArrowTime) < MidfightArrowCooldown) { return; }
    
        if (SpecialPowerType == ActiveUIMoveTypes.Deffensive)
        {
            if (Singleton<GameManager>.Instance.Shuyan.Focus < 100 && Singleton<GameManager>.Instance.Shuyan.Frenzy < 100)
            {
                LastMidFightArrowTime = Time.time;
                RegisterUIDeffensiveMove(DefensiveUIElementMoves[Random.Range(0, DefensiveUIElementMoves.Length)]);
            }
        }
        else if (SpecialPowerType == ActiveUIMoveTypes.Offensive)
        {
            if (Singleton<GameManager>.Instance.Shuyan.Frenzy < 100 && Singleton<GameManager>.Instance.Shuyan.Focus < 100)
            {
                LastMidFightArrowTime = Time.time;
                RegisterUIDeffensiveMove(OffensiveUIElementMoves[Random.Range(0, OffensiveUIElementMoves.Length)]);
            }
        }
    }

    public void RegisterUIDeffensiveMove(FocusUIElementMove NewUIMove)
    {
        UIDeffensiveMove = NewUIMove;
    }

    /// <summary>
    /// Clears only the offensive slot when Offensive is active; for None or Deffensive it clears
    /// the defensive slot. In both cases the active type ends as None.
    /// </summary>
    public void ResetUIMove()
    {
        if(ActiveUIMoveType == ActiveUIMoveTypes.Offensive)
        {
            UIOffensiveMove = null;
        }
        else
        {
            UIDeffensiveMove = null;
        }

        ActiveUIMoveType = ActiveUIMoveTypes.None;
    }

    public void RegisterUIOffensiveMove(FocusUIElementMove NewUIMove)
    {
        UIOffensiveMove = NewUIMove;
    }

    public void SetActiveUIMoveType(ActiveUIMoveTypes UIMoveType)
    {
        ActiveUIMoveType = UIMoveType;
    }

    /// <summary>
    /// Returns null while the active type is None.
    /// </summary>
    public FocusUIElementMove GetActiveUIMove()
    {
        FocusUIElementMove ReturnValue = null;
        
        if (ActiveUIMoveType == ActiveUIMoveTypes.Deffensive)
        {
            ReturnValue = UIDeffensiveMove;
        }
        else if (ActiveUIMoveType == ActiveUIMoveTypes.Offensive)
        {
            ReturnValue = UIOffensiveMove;
        }

        return ReturnValue;
    }

    public FocusUIElementMove GetUIDeffensiveMove()
    {
        return UIDeffensiveMove;
    }

    public FocusUIElementMove GetUIOffensiveMove()
    {
        return UIOffensiveMove;
    }

    /// <summary>
    /// Starts at most one camera animation per volley number. CameraAnimationVolleyNo is updated
    /// even when CameraControlManager is missing. Greet passes whether the attack is high, and
    /// Dodge passes the opposite.
    /// </summary>
    public void StartDeffensiveUIMoveCameraAnimation(FocusAttackMove AttackObj, int CurrentVolley)
    {
        if (CameraAnimationVolleyNo != CurrentVolley && UIDeffensiveMove)
        {
            if (Singleton<CameraControlManager>.Instance)
            {
                if (UIDeffensiveMove.ActionType == FocusUIElementMove.ActionTypes.Greet)
                {
                    Singleton<CameraControlManager>.Instance.StartGreetAnimation(BaseAttackMove.isHighAttack(AttackObj));
                }
                else if (UIDeffensiveMove.ActionType == FocusUIElementMove.ActionTypes.Dodge)
                {
                    Singleton<CameraControlManager>.Instance.StartDodgeAnimation(!BaseAttackMove.isHighAttack(AttackObj));
                }
            }
            CameraAnimationVolleyNo = CurrentVolley;
        }
    }

    /// <summary>
    /// Plays when no offensive move is registered or when the move's action type is Offensive; any
    /// other action type skips the animation.
    /// </summary>
    public void StartOffensiveUIMoveCameraAnimation()
    {
        if (Singleton<CameraControlManager>.Instance)
        {
            if (!UIOffensiveMove || UIOffensiveMove.ActionType == FocusUIElementMove.ActionTypes.Offensive)
            {
                Singleton<CameraControlManager>.Instance.StartOffensiveMidFightAnimation();
            }
        }
    }

    #endregion
}
