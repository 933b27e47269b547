/*
 * Holds one enemy's state machine and a single instance of each state it can switch to. States
 * call the getters here to change state and to read enemy and enemyAI. Awake builds the machine
 * and its states, OnEnable enters the default state, and OnUpdate ticks the machine only after
 * Init has filled the component references.
 */
using UnityEngine;

[RequireComponent(typeof(EnemyBase), typeof(EnemyAI))]
public class EnemyStateMachine : MonoBehaviour
{
    private StateMachine<EnemyStateMachine> enemyFSM = null;

    internal EnemyBase enemy = null;
    internal EnemyAI enemyAI = null;
    /// <summary>
    /// Each state object is created once in InitializeStates and reused on every transition, so any
    /// field a state keeps persists between visits.
    /// </summary>
    private EnemyDefaultState defaultState = null;
    private EnemyFocusModeState focusModeState = null;
    private EnemyFollowPathState followPathState = null;
	private EnemyStayAtAnchoredPositionState stayAtAnchoredPosState = null;
    private EnemyMoveToAttackPositionState moveToAttackPosState = null;
    private EnemyAttackState attackState = null;
    private EnemyInnerAndOuterCircleState innerAndOuterCircleState = null;
    
    internal bool performCombo = false;
    
    internal bool waitForIdle = false;

    void Awake()
    {
        enemyFSM = new StateMachine<EnemyStateMachine>(this);
        InitializeStates();
    }

    void OnEnable()
    {
        // Unity runs Awake before OnEnable, so defaultState already exists here. Every re-enable
        // restarts from the default state.
        enemyFSM.ChangeState(defaultState);
    }

    void OnDisable()
    {
        enemyFSM.OnDisable();
    }

    void InitializeStates()
    {
        defaultState = new EnemyDefaultState();
        focusModeState = new EnemyFocusModeState(); 
        followPathState = new EnemyFollowPathState();
        stayAtAnchoredPosState = new EnemyStayAtAnchoredPositionState();
        moveToAttackPosState = new EnemyMoveToAttackPositionState();
        attackState = new EnemyAttackState();
        innerAndOuterCircleState = new EnemyInnerAndOuterCircleState();
    }
    public void Init ()
    {
        enemy = GetComponent<EnemyBase>();
        enemyAI = GetComponent<EnemyAI>();
    }
    /// <summary>
    /// This is not Unity's Update callback, so the machine advances only when another component
    /// calls it.
    /// </summary>
    public void OnUpdate()
    {
        if (!IsStateMachineValid())
            return;
        
        enemyFSM.OnUpdate();
    }
    internal bool IsStateMachineValid ()
    {
        // Until Init runs, enemy and enemyAI are null and nothing ticks. When movement is disabled
        // the motor is stopped, but the machine still ticks.
        if (enemyFSM == null || enemy == null || enemyAI == null || enemyAI.Motor == null || enemyAI.Motor.SteeringBehaviours == null)
        {
            return false;
        }

        if (enemyAI.IsMovementDisabled())
        {
            enemyAI.Motor.ForceStop();
        }
        
        return true;
    }
    internal bool FocusModeTransitionConditionsMet ()
    {
        return enemyAI.GetAttackStatus() == AttackStatus.FocusMode || enemyAI.GetAttackStatus() == AttackStatus.FocusModeEnemy;
    }

    public StateMachine<EnemyStateMachine> GetFSM()
    {
        return enemyFSM;
    }
    public State<EnemyStateMachine> GetDefaultState()
    {
        return defaultState;
    }
    public State<EnemyStateMachine> GetFocusModeState()
    {
        return focusModeState;
    }
    public State<EnemyStateMachine> GetFollowPathState()
    {
        return followPathState;
    }
    public State<EnemyStateMachine> GetStayAtAnchoredPosState()
    {
        return stayAtAnchoredPosState;
    }
    public State<EnemyStateMachine> GetMoveToAttackPosState()
    {
        return moveToAttackPosState;
    }
    public State<EnemyStateMachine> GetAttackState()
    {
        return attackState;
    }
    public State<EnemyStateMachine> GetInnerAndOuterCircleState()
    {
        return innerAndOuterCircleState;
    }
}
