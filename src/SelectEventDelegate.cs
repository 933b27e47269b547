/*
 * Relays this object's select events to the first ISelectHandler on handler, doing nothing when
 * handler is unset or has none.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class SelectEventDelegate : MonoBehaviour, ISelectHandler
{
    public GameObject handler;
    public void OnSelect(BaseEventData data)
    {
        if (handler != null && handler.GetComponent<ISelectHandler>() != null)
        {
            handler.GetComponent<ISelectHandler>().OnSelect(data);
        }
    }
}
