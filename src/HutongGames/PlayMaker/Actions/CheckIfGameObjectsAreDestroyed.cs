using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
    /// <summary>
    /// Action to check if a list of game objects have been destroyed.
    /// </summary>
    [ActionCategory("Shuyan Custom Actions")]
    public class CheckIfGameObjectsAreDestroyed : FsmStateAction
    {
        // Which criteria to use to check for the event to be true
        public enum CheckMode : int
        {
            AllObjects = 0,
            AnyObject,
        };

        public CheckMode checkMode;
        public GameObject[] gameObjectsToCheck;
        public FsmEvent EventToTrigger;
        private Attackable[] attackables;

        public override void OnEnter()
        {
            if (gameObjectsToCheck != null && gameObjectsToCheck.Length > 0)
            {
                attackables = new Attackable[gameObjectsToCheck.Length];

                // Cache every Attackable
                for (int i = 0; i < gameObjectsToCheck.Length; i++)
                {
                    if (gameObjectsToCheck[i] != null)
                    {
                        attackables[i] = gameObjectsToCheck[i].GetComponent<Attackable>();
                    }
                }
            }

            CheckIfObjectsDestroyed();
        }

        public override void OnUpdate()
        {
            CheckIfObjectsDestroyed();
        }

        private void CheckIfObjectsDestroyed()
        {
            bool triggerEvent = true;
            // A null list counts as all destroyed. An empty array also ends up triggering, because
            // the loop never clears the flag.
            if (gameObjectsToCheck == null)
            {
                // No game objects to check. Send event
                if (EventToTrigger != null)
                {
                    Fsm.Event(EventToTrigger);
                }

                Finish();
            }
            else
            {
                // Check every game object for its health
                for (int i = 0; i < gameObjectsToCheck.Length; i++)
                {
                    if (gameObjectsToCheck[i] != null)
                    {
                        // Attackables are cached once on entry, by the same index as the objects.
                        if (attackables != null && attackables[i] != null)
                        {
                            // If the game object has an attackable component, we can get its current health and determine if it's still alive
                            if (attackables[i].GetCurrentHealth() > 0f)
                            {
                                triggerEvent = false;
                                // In AllObjects mode one living object is enough to wait. In
                                // AnyObject mode the loop keeps going to look for a dead one.
                                if (checkMode == CheckMode.AllObjects)
                                {
                                    break;
                                }                                
                            }
                            else
                            {                                
                                if (checkMode == CheckMode.AnyObject)
                                {
                                    triggerEvent = true;
                                    break;
                                }
                            }
                        }
                        else
                        {
                            // If the game object is still active, but we cannot get its current health, we will assume
                            // it's still alive and ignore it, even if the checkMode is AnyObject
                            triggerEvent = false;
                            if (checkMode == CheckMode.AllObjects)
                            {
                                break;
                            }
                        }
                    }
                    else
                    {
                        // The game object does not exist (has been destroyed?). Consider it dead
                        if (checkMode == CheckMode.AnyObject)
                        {
                            triggerEvent = true;
                            break;
                        }
                    }
                }

                if (triggerEvent)
                {
                    if (EventToTrigger != null)
                    {
                        Fsm.Event(EventToTrigger);
                    }

                    Finish();
                }
            }
        }
    }
}
