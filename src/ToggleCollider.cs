/*
 * A PlayMaker action that, on entering its state, sets the enabled flag of the Collider on each
 * listed GameObject to enableCollider and then finishes. Null array entries and objects without a
 * Collider are skipped.
 */
using HutongGames.PlayMaker;
using UnityEngine;
using TooltipAttribute = HutongGames.PlayMaker.TooltipAttribute;

[ActionCategory("Shuyan Custom Actions")]
public class ToggleCollider : FsmStateAction
{
    [Tooltip("Enable/Disable the collider")]
    public bool enableCollider;

    [Tooltip("Gameobjects whose colliders need to be disabled")]
    public GameObject[] gameObjects = new GameObject[1];

    public override void OnEnter()
    {
        if (gameObjects.Length > 0)
        {
            for (int i = 0; i < gameObjects.Length; i++)
            {
                if (gameObjects[i] != null)
                {
                    // GetComponent returns only the first Collider on the object, so any further
                    // colliders on it keep their current state.
                    Collider collider = gameObjects[i].GetComponent<Collider>();
                    if (collider != null && collider.enabled != enableCollider)
                    {
                        collider.enabled = enableCollider;
                    }
                }
            }
        }
        Finish();
    }
}
