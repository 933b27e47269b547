/*
 * Describes a focus technique step: the on-screen prompt kind, its rotation, the body spot it
 * appears on, a time scale, and whether it ends the sequence.
 */
using System;
using UnityEngine;

public class FocusTechniqueAttack : BaseAttackMove
{
    public VisualTypes VisualType;

    public enum VisualTypes
    {
        SwipeArrow,

        TapCircle,

        MultiTap,

        MultiCircle,

        None,
    }

    [Range(0,360)]
    public float RotateAngle;

    public BodyPosotionTypes BodyPosotion;

    public enum BodyPosotionTypes
    {
        Head,
        LeftShoulder,
        RightShoulder,
        LeftElbow,
        RightElbow,
        Chest,
    }

    [Range(0,1)]
    public float TimeScaleValue;

    public bool LastAttack;
}
