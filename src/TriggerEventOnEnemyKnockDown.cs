/*
 * A PlayMaker action that listens for EnemyStunned events while its state is active. When the
 * stunned enemy is the configured EnemyCombatController, it sends eventTotrigger if that is set
 * and finishes. Stuns of other enemies are ignored, and the listener stays registered until exit.
 */
using Events;
using HutongGames.PlayMaker;
using UnityEngine;

[ActionCategory("Shuyan Custom Actions")]
public class TriggerEventOnEnemyKnockDown : FsmStateAction
{
    public FsmEvent eventTotrigger;
    [RequiredField]
    public EnemyCombatController enemy;

    public override void OnEnter()
    {
        if (EventManager.Instance != null)
        {
            EventManager.Instance.AddListener<EnemyStunned>(new EventManager.EventListenerDelegate<EnemyStunned>(OnEnemyKnockDownEvent));
        }
    }

    public override void OnExit()
    {
        if (EventManager.Instance != null)
        {
            EventManager.Instance.RemoveListener<EnemyStunned>(new EventManager.EventListenerDelegate<EnemyStunned>(OnEnemyKnockDownEvent));
        }
    }

    private void OnEnemyKnockDownEvent(EnemyStunned enemyKnockDownEvent)
    {
        if (enemyKnockDownEvent.stunnedEnemy == enemy)
        {
            if (eventTotrigger != null)
            {
                Fsm.Event(eventTotrigger);
            }
            // Finish runs on a match even when eventTotrigger is unset.
            Finish();
        }
    }
}
