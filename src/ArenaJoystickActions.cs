/*
 * Turns presses on one on-screen button into combat commands: a release within 0.2 seconds counts
 * as a tap, and a longer hold fires a different command. OnPointerDown picks the target or starts
 * a block, Update times the hold and fires the hold command, and OnPointerUp fires the tap command
 * or ends the block; the tap flag links all three.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class ArenaJoystickActions : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{

    public enum ActionToPerform {
        Attacks,
        Blocks
    }
    /// <summary>
    /// Set per button instance; selects which tap and hold commands this button sends.
    /// </summary>
    public ActionToPerform actionToPerform;

    Transform shuyanTransform;
    float holdTimer;
    float holdThreshold = 0.2f;
    bool tap;

    /// <summary>
    /// Resolved once on press and shared by the light and heavy attack, so both use the same
    /// target; null when no enemy was found.
    /// </summary>
    Attackable AttackTargetObject;

    // Use this for initialization
    void Start()
    {
        shuyanTransform = GameManager.Instance.Shuyan.ShuyanTransform;
    }

    // Update is called once per frame
    void Update()
    {
        if (tap) {
            holdTimer += Time.deltaTime;

            // Clearing tap fires the hold command once per press and stops OnPointerUp from also
            // firing the tap command. Example: with 0.15-second frames the timer reads 0.15, then
            // 0.30, so the hold fires on the second frame.
            if (holdTimer > holdThreshold) {
                switch (actionToPerform) {
                    case ActionToPerform.Attacks:
                        ArenaInterfaceManager.Instance.HeavyAttackClicked(AttackTargetObject);
                        break;

                    case ActionToPerform.Blocks:
                        ArenaInterfaceManager.Instance.GreetClicked (GameManager.Instance.Shuyan.ShuyanTransform.eulerAngles.y);
                        break;
                }
                tap = false;
            }
        }
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        AttackTargetObject = null;
        switch (actionToPerform)
        {
            case ActionToPerform.Attacks:
                // The probe point is SnapRange ahead of the character along its facing, so the
                // target follows where the character looks, not where the screen was touched.
                Transform foundTarget;

                // Initial target for player attack
                foundTarget = ArenaInterfaceManager.Instance.CheckEnemyNearTap(
                    shuyanTransform.position + shuyanTransform.forward * GameManager.Instance.Shuyan.CombatController.SnapRange);

                if (foundTarget)
                    AttackTargetObject = foundTarget.GetComponent<Attackable>();
                break;

            case ActionToPerform.Blocks:
                ArenaInterfaceManager.Instance.BlockButtonDown();
                break;
        }
        tap = true;
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        if (tap)
        {
            if (holdTimer < (holdThreshold))
            {
                switch (actionToPerform)
                {
                    case ActionToPerform.Attacks:
                        ArenaInterfaceManager.Instance.LightAttackClicked(AttackTargetObject);
                        break;

                    case ActionToPerform.Blocks:
                        ArenaInterfaceManager.Instance.BlockButtonUp();
                        break;
                }
            }
        }
        else if (actionToPerform == ActionToPerform.Blocks)
        {
            // A hold already fired its action, but the block begun on press still ends on release.
            ArenaInterfaceManager.Instance.BlockButtonUp();
        }
        tap = false;
        // Reset on every release, so each press times its hold from zero.
        holdTimer = 0;
    }

}
