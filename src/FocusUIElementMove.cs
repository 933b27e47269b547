using System;
using UnityEngine;

/// <summary>
/// Describes a focus prompt asset: which UI element to show, whether it asks for a greet, dodge or
/// offensive move, an offensive move ID, and the allowed arrow angle window and duration.
/// </summary>
public class FocusUIElementMove : ScriptableObject
{
    public enum UIElementTypes
    {
        None,
        TapCircle,
        SwipeArrow,
        MultiCircle
    }

    public enum ActionTypes
    {
        Greet,
        Dodge,
        Offensive,
    }

    public UIElementTypes UIElementType;
    public ActionTypes ActionType;
    public int OffensiveMoveID;
    public bool ForceHardArrow;

    [Header("UI Element Properties")]
    [Range(-360,360)]
    public float ArrowAngleMin = 130;

    [Range(-360,360)]
    public float ArrowAngleMax = 230;

    [Range(0.5f,3)]
    public float Duration = 1.3f;
}
