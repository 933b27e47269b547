/*
 * A PlayMaker action that counts the player's arena actions while its state is active and sends
 * EventToTrigger once every per-type count reaches its configured minimum. OnEnter registers for
 * ShuyanArenaActionEvent and zeroes the counters. Each event then raises the counter for its
 * action type, and CheckAttacksComplete compares all eight counts with their thresholds. OnExit
 * removes the listener when the EventManager singleton exists.
 */
using HutongGames.PlayMaker;
using UnityEngine;
using Events;
using TooltipAttribute = HutongGames.PlayMaker.TooltipAttribute;

[ActionCategory("Shuyan Custom Actions")]
public class TriggerEventOnArenaAttack : FsmStateAction
{
    [RequiredField]
    [Tooltip("The Event that will be triggered when the screen is touched")]
    public FsmEvent EventToTrigger;

    /// <summary>
    /// Each public int below is a minimum count, and zero means that action type is not required.
    /// </summary>
    [Tooltip("The amount of times the player Tapped on Target")]
    public int TappedOnTarget = 0;

    [Tooltip("The amount of times the player starts the Light attack animation before the event can trigger")]
    public int LightAttacks = 0;

    [Tooltip("The amount of times the player starts the Heavy attack animation before the event can trigger")]
    public int HeavyAttacks = 0;

    [Tooltip("The amount of times the player starts the Block animation before the event can trigger")]
    public int Blocks = 0;

    [Tooltip("The amount of times the player starts moving before the event can trigger")]
    public int Movements = 0;

    [Tooltip("The amount of times the player Greets before the event can trigger")]
    public int Greets = 0;

    [Tooltip("The amount of times the player Combat Rolls before the event can trigger")]
    public int CombatRolls = 0;

    [Tooltip("The amount of times the player Greet Grabs before the event can trigger")]
    public int GreetGrabs = 0;

    /// <summary>
    /// These running totals pair one-to-one with the thresholds above. They are reset in OnEnter,
    /// so a re-entered state starts counting from zero.
    /// </summary>
    private int numTappedOnTarget = 0;
    private int numLightAttacks = 0;
    private int numHeavyAttacks = 0;
    private int numBlocks = 0;
    private int numMovements = 0;
    private int numGreets = 0;
    private int numCombatRolls = 0;
    private int numGreetGrabs = 0;

    public override void OnEnter()
    {
        if (EventManager.Instance != null)
        {
            EventManager.Instance.AddListener<ShuyanArenaActionEvent>(new EventManager.EventListenerDelegate<ShuyanArenaActionEvent>(OnShuyanArenaActionEvent));
        }

        numTappedOnTarget = 0;
        numLightAttacks = 0;
        numHeavyAttacks = 0;
        numBlocks = 0;
        numMovements = 0;
        numGreets = 0;
        numCombatRolls = 0;
        numGreetGrabs = 0;
    }

    public override void OnExit()
    {
        if (EventManager.Instance != null)
        {
            EventManager.Instance.RemoveListener<ShuyanArenaActionEvent>(new EventManager.EventListenerDelegate<ShuyanArenaActionEvent>(OnShuyanArenaActionEvent));
        }
    }

    private void OnShuyanArenaActionEvent(ShuyanArenaActionEvent shuyanArenaActionEvent)
    {
        // Action types outside the listed cases change no counter but still lead to the completion
        // check below.
        switch (shuyanArenaActionEvent.ArenaAction)
        {
            case ShuyanArenaActionEvent.ActionType.Block:
                numBlocks++;
                break;
            case ShuyanArenaActionEvent.ActionType.Light:
                numLightAttacks++;
                break;
            case ShuyanArenaActionEvent.ActionType.Heavy:
                numHeavyAttacks++;
                break;
            case ShuyanArenaActionEvent.ActionType.Move:
                numMovements++;
                break;
            case ShuyanArenaActionEvent.ActionType.CombatRoll:
                numCombatRolls++;
                break;
            case ShuyanArenaActionEvent.ActionType.Greet:
                numGreets++;
                break;
            case ShuyanArenaActionEvent.ActionType.GreetGrab:
                numGreetGrabs++;
                break;
            case ShuyanArenaActionEvent.ActionType.TappedOnTarget:
                numTappedOnTarget++;
                break;
            default:
                break;
        }

        // The check runs after every event, so when all thresholds are zero the first action
        // received, of any type, fires the event.
        if (CheckAttacksComplete())
        {
            Fsm.Event(EventToTrigger);
            Finish();
        }
    }

    /// <summary>
    /// Returns true only when no counter is below its threshold, so the order of actions does not
    /// matter. Example: LightAttacks 2 and Blocks 1, with the rest 0, fire after two light attacks
    /// and one block in any order, such as Light, Block, Light.
    /// </summary>
    private bool CheckAttacksComplete()
    {
        if (numTappedOnTarget < TappedOnTarget)
            return false;
        if (numLightAttacks < LightAttacks)
            return false;
        if (numHeavyAttacks < HeavyAttacks)
            return false;
        if (numBlocks < Blocks)
            return false;
        if (numMovements < Movements)
            return false;
        if (numGreets < Greets)
            return false;
        if (numCombatRolls < CombatRolls)
            return false;
        if (numGreetGrabs < GreetGrabs)
            return false;
        return true;
    }
}
