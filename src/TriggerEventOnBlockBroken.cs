/*
 * A PlayMaker action that counts ShuyanBrokeBlock events while its state is active and sends
 * EventToTrigger once the count reaches BlocksBroken, then finishes. The counter is zeroed on
 * enter before the listener is added, and the listener is removed on exit.
 */
using HutongGames.PlayMaker;
using UnityEngine;
using Events;
using TooltipAttribute = HutongGames.PlayMaker.TooltipAttribute;

[ActionCategory("Shuyan Custom Actions")]
public class TriggerEventOnBlockBroken : FsmStateAction
{
    [RequiredField]
    [Tooltip("The Event that will be triggered when the blocks are broken")]
    public FsmEvent EventToTrigger;

    [Tooltip("Number of blocks broken required")]
    public int BlocksBroken = 0;

    private int numBlocksBroken;

    public override void OnEnter()
    {
        numBlocksBroken = 0;
        if (EventManager.Instance != null)
        {
            EventManager.Instance.AddListener<ShuyanBrokeBlock>(new EventManager.EventListenerDelegate<ShuyanBrokeBlock>(OnShuyanBrokeBlock));
        }
    }

    public override void OnExit()
    {
        if (EventManager.Instance != null)
        {
            EventManager.Instance.RemoveListener<ShuyanBrokeBlock>(new EventManager.EventListenerDelegate<ShuyanBrokeBlock>(OnShuyanBrokeBlock));
        }
    }

    private void OnShuyanBrokeBlock(ShuyanBrokeBlock brokeBlock)
    {
        // The count is raised before the comparison, so a BlocksBroken of 0 or 1 fires on the
        // first broken block, and 3 fires on the third.
        numBlocksBroken++;
        if (numBlocksBroken >= BlocksBroken)
        {
            Fsm.Event(EventToTrigger);
            Finish();
        }
    }
}
