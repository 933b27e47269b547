/*
 * A puzzle button that, when pressed, turns off its own collider and flips each linked button. It
 * can then check whether every listed button is pressed, and if so it toggles a target animator
 * and announces it. The button animator's Active bool is the pressed state, which other buttons
 * read in CheckButtons and Invert.
 */
using UnityEngine;

public class InteractablePuzzleButton : Interactable
{
    public Animator TargetAnimator;
    public Animator ButtonAnimator;
    public Collider ButtonCollider;

    public int SwitchNumber;
    public InteractablePuzzleButton[] InvertTargets;

    [Header("Check Puzzle Solved")]
    public InteractablePuzzleButton[] CheckTargets;
    public bool CheckPuzzleSolve;

    private int ActiveId = Animator.StringToHash("Active");
    public StartStates StartState = StartStates.Active;

    /// <summary>
    /// Any value other than Active, including an unnamed 0, takes the pressed branch in Start.
    /// </summary>
    public enum StartStates { Active = 1, Pressed};

    public void Start()
    {
        if (ButtonAnimator)
        {
            if (StartState == StartStates.Active)
            {
                ButtonCollider.enabled = true;
                ButtonAnimator.SetBool(ActiveId, false);
            }
            else
            {
                ButtonCollider.enabled = false;
                ButtonAnimator.SetBool(ActiveId, true);
            }
        }
    }

    public override void Interact()
    {
        ButtonCollider.enabled = false;
        if(ButtonAnimator)
        {
            ButtonAnimator.SetBool(ActiveId, true);
        }

        if (InvertTargets != null)
        {
            for (int i = 0; i < InvertTargets.Length; i++)
            {
                InvertTargets[i].Invert();
            }
        }

        if (CheckPuzzleSolve)
        {
            CheckButtons();
        }
    }

    private void CheckButtons()
    {
        if (CheckTargets != null)
        {
            for (int i = 0; i < CheckTargets.Length; i++)
            {
                // Buttons whose component is inactive or disabled are skipped; any other unpressed
                // button ends the check without solving.
                if (!CheckTargets[i].ButtonAnimator.GetBool(ActiveId) && CheckTargets[i].isActiveAndEnabled)
                {
                    return;
                }
            }
        }
        if (TargetAnimator)
        {
            // Toggles rather than sets, so solving again flips the target back.
            TargetAnimator.SetBool(ActiveId, !TargetAnimator.GetBool(ActiveId));
            Events.EventManager.Instance.SendEvent<Events.InteractableTriggeredEvent>(new Events.InteractableTriggeredEvent { InteractableType = Interactable.ActionTypes.PressButton, InteractableNumber = SwitchNumber });
        }
    }

    public void Reset()
    {
        ButtonCollider.enabled = true;
        if (ButtonAnimator)
        {
            ButtonAnimator.SetBool(ActiveId, false);
        }
    }

    #region Animation Events
    /// <summary>
    /// Flips the button between pressed and unpressed; without a ButtonAnimator the pressed state
    /// cannot be read, so it always takes the pressed branch.
    /// </summary>
    public void Invert()
    {
        if (ButtonAnimator && ButtonAnimator.GetBool(ActiveId))
        {
            Reset();
        }
        else
        {
            ButtonCollider.enabled = false;
            if (ButtonAnimator)
            {
                ButtonAnimator.SetBool(ActiveId, true);
            }
        }
    }

    public void ButtonPressedAnimationEvent()
    {
    }
    #endregion Animation Events
}
