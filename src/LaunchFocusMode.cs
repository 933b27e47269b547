using UnityEngine;

using HutongGames.PlayMaker;
using Events;
using TooltipAttribute = HutongGames.PlayMaker.TooltipAttribute;

[ActionCategory("Shuyan Custom Actions")]
public class LaunchFocusMode : FsmStateAction
{
    // Properties
    [TooltipAttribute("Provide an event to trigger to wait until Focus mode is started")]
    public FsmEvent EventToTrigger;

    public EnemyBase Enemy;

    private bool focusModeTriggered = false;
    private float timer = 0.0f;

    public LaunchFocusMode()
    {
        // Empty Constructor
    }

    /// <summary>
    /// Triggers first, then subscribes. If the trigger succeeded and no event is set, it finishes
    /// right away; otherwise it waits for FocusModeStartedEvent or the retry in OnUpdate.
    /// </summary>
    public override void OnEnter()
    {
        // Reset
        focusModeTriggered = false;

        TriggerFocusMode();

        if (EventManager.Instance != null)
        {
            EventManager.Instance.AddListener<FocusModeStartedEvent>(OnFocusModeStartedEvent);
        }

        if (focusModeTriggered && EventToTrigger == null)
        {
            Finish();
        }
    }

    /// <summary>
    /// A missing or dead enemy ends the action. A knocked-down enemy is skipped and retried from
    /// OnUpdate.
    /// </summary>
    private void TriggerFocusMode()
    {
        // Check if an enemy is available
        if (Enemy == null || Enemy.isDead())
        {
            Finish();
            return;
        }

        if (!Enemy.isKnockedDown())
        {
            // Start Focus Mode on our enemy
            if (Singleton<EntityManager>.Instance && Singleton<EntityManager>.Instance.AttackManager != null)
            {
                focusModeTriggered = Singleton<EntityManager>.Instance.AttackManager.TriggerFocusMode(Enemy);
            }
        }
    }

    public override void OnUpdate()
    {
        timer += Time.deltaTime;

        // Retry trigger focus mode every 0.5 seconds
        // In some cases, the enemy is protected from attack (bug with Mamka) but once
        // its AI is recalculate (which happens quite often), we can properly adjust the value
        if (!focusModeTriggered && timer > 0.5f)
        {
            TriggerFocusMode();
            timer = 0.0f;
        }
    }

    /// <summary>
    /// The listener is also removed on exit, so leaving the state early leaves no subscription
    /// behind.
    /// </summary>
    public override void OnExit()
    {
        if (EventManager.Instance != null)
        {
            EventManager.Instance.RemoveListener<FocusModeStartedEvent>(OnFocusModeStartedEvent);
        }
    }


    /// <summary>
    /// Ignored until this action's own trigger has succeeded, so a focus mode started elsewhere
    /// does not advance the state.
    /// </summary>
    public void OnFocusModeStartedEvent(FocusModeStartedEvent focusModeStartedEvent)
    {

        if (focusModeTriggered)
        {
            if (Events.EventManager.Instance != null)
            {
                Events.EventManager.Instance.RemoveListener<FocusModeStartedEvent>(OnFocusModeStartedEvent);
            }

            if (EventToTrigger != null)
            {
                Fsm.Event(EventToTrigger);
            }

            Finish();
        }
    }
}
