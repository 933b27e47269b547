/*
 * Destroys every listed object that carries a Destructible by dealing it more damage than its
 * maximum health, then finishes the state action at once in the same frame.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
    /// <summary>
    /// Action to activate (destroy) a list of destructives.
    /// </summary>
    [ActionCategory("Shuyan Custom Actions")]
    public class ActivateDestructible : FsmStateAction
    {
        [Tooltip("Destructible")]
        public GameObject[] gameObjects = new GameObject[1];

        public override void OnEnter()
        {
            if (gameObjects.Length > 0)
            {
                for (int i = 0; i < gameObjects.Length; i++)
                {
                    if (gameObjects[i] != null)
                    {
                        Destructible destructible = gameObjects[i].GetComponent<Destructible>();

                        // Deal the final hit
                        if (destructible != null)
                        {
                            // Maximum health plus one is more than any current health, so a max of
                            // 100 becomes a 101 hit; the object's own transform is passed as the
                            // damage source.
                            destructible.TakeDamage(destructible.GetMaxHealth() + 1f, destructible.transform);
                            
                        }
                    }
                }
            }

            Finish();
        }
    }
}
