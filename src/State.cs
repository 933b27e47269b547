/*
 * Base class for a state of a machine owned by T. OnEnter, OnUpdate and OnExit do nothing until
 * overridden, and the state's name is its runtime type name.
 */
using UnityEngine;

public class State <T>
{
    protected readonly string stateName;

    public State ()
    {
        stateName = GetType ().ToString ();
    }

    public virtual void OnEnter (T owner)
    {}

    public virtual void OnUpdate (T owner)
    {}

    public virtual void OnExit (T owner)
    {}

    public string GetStateName ()
    {
        return stateName;
    }
}
