/*
 * A PlayMaker action that listens for EnemyStartedAttack while its state is active, then sends
 * EventToTrigger and finishes on the first one. The listener is added on enter only if the
 * EventManager singleton exists, and it is removed on exit. Without that singleton the action
 * never finishes by itself.
 */
using Events;
using HutongGames.PlayMaker;
using UnityEngine;
using TooltipAttribute = HutongGames.PlayMaker.TooltipAttribute;

[ActionCategory("Shuyan Custom Actions")]
public class TriggerEventBeforeEnemyAttack : FsmStateAction
{
    [RequiredField]
    [Tooltip("The Event that will be triggered before an enemy attack")]
    public FsmEvent EventToTrigger;

    public override void OnEnter()
    {
        if (EventManager.Instance != null)
        {
            EventManager.Instance.AddListener<EnemyStartedAttack>(new EventManager.EventListenerDelegate<EnemyStartedAttack>(OnEnemyStartedAttack));
        }
    }

    public override void OnExit()
    {
        if (EventManager.Instance != null)
        {
            EventManager.Instance.RemoveListener<EnemyStartedAttack>(new EventManager.EventListenerDelegate<EnemyStartedAttack>(OnEnemyStartedAttack));
        }
    }

    private void OnEnemyStartedAttack(EnemyStartedAttack enemyStartedAttack)
    {
        Fsm.Event(EventToTrigger);
        Finish();
    }
}
