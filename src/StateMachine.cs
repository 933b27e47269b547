using UnityEngine;

/// <summary>
/// A generic state machine for the bosses.
/// Instead of using enums for the states this class has been designed to allow for simple extendability.
/// New states can thus be added just by creating a new class inheriting from State.
/// </summary>
public class StateMachine<OwnerType> where OwnerType : MonoBehaviour
{
    private OwnerType owner;    // The object controlled by the statemachine.

    private State<OwnerType> currentState;      // The current state of the statemachine
    private State<OwnerType> previousState;     // The previous state of the statemachine.

    private int stackCounter;

    public StateMachine(OwnerType newOwner)
    {
        owner = newOwner;
        currentState = null;
        previousState = null;
    }

    /// <summary>
    /// Update the statemachine.
    /// </summary>
    public void OnUpdate()
    {
        if (currentState != null)
        {
            // The change counter is reset only here, and only while a state is active, so changes
            // made outside updates count toward the next frame's limit.
            stackCounter = 0;
            currentState.OnUpdate(owner);
        }
    }

    /// <summary>
    /// Function for disabling the state machine.
    /// </summary>
    public void OnDisable()
    {
        if (currentState != null)
        {
            currentState.OnExit(owner);
        }
    }

    /// <summary>
    /// Change the current state of the Boss statemachine.
    /// </summary>
    /// <param name="newState">The new state.</param>
    public void ChangeState(State<OwnerType> newState)
    {
        // Don't change to new state if it's the same as the current state or equal to null.
        if (newState != null && newState != currentState && stackCounter < 10)
        {
            if (currentState != null)
            {
                currentState.OnExit(owner);
            }

            // The state just left becomes the previous one, so calling revert twice toggles
            // between the same two states.
            previousState = currentState;
            currentState = newState;
            // The counter is raised before OnEnter, so a change requested from inside OnEnter
            // counts toward the limit.
            stackCounter++;
            currentState.OnEnter(owner);
        }
    }

    public void RevertToPreviousState()
    {
        ChangeState(previousState);
    }

    /// <summary>
    /// Check if the Boss is in a specified state.
    /// </summary>
    /// <param name="checkState">The state to check.</param>
    /// <returns>True if boss is in the specified state.</returns>
    public bool IsInState(State<OwnerType> checkState)
    {
        // This compares type names, so any two instances of the same state class count as equal.
        return (string.Compare(currentState.GetType().ToString(), checkState.GetType().ToString()) == 0);
    }

    public State<OwnerType> PreviousState
    {
        get
        {
            return previousState;
        }
        private set
        {
            previousState = value;
        }
    }

    public State<OwnerType> CurrentState
    {
        get
        {
            return currentState;
        }
        private set
        {
            currentState = value;
        }
    }
}
