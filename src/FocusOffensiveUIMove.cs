/*
 * Unity component that stores an ActionType choice that can be set in the Inspector. Its Start and
 * Update callbacks have empty bodies.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using DG.Tweening;

public class FocusOffensiveUIMove : MonoBehaviour
{
    public ActionTypes ActionType;

    public enum ActionTypes
    {
        Block
    }

    public enum RateTypes
    {
        Random,
        Rate
    }

    void Start()
    {
    
    }

    void Update()
    {
    
    }
}
