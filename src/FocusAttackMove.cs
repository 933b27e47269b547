/*
 * Configures focus-mode attacks on top of the base data. It covers an animation speed change and a
 * time slowdown, each triggered at a chosen attack phase, plus the expected greet response, the
 * finisher pattern and the hit impact angle.
 */
using System;
using UnityEngine;

public class FocusAttackMove : BaseAttackMove
{
    [Header("Animation Speed Properties")]
    public AnimationSpeedModifyTypes AnimationSpeedModifyMode;

    [Range(0,2)]
    public float AnimationSpeed = 1;

    [Range(0,2)]
    public float AnimationSpeedDuration;

    public enum AnimationSpeedModifyTypes
    {
        AttackStart,
        AnticEnd
    }

    [Header("Slow Time")]
    public SlowTimeModeTypes SlowTimeMode;

    /// <summary>
    /// Defaults to 1, the top of its 0..1 range, so by default no slowdown is set.
    /// </summary>
    [Range(0,1)]
    public float TimeScaleValue = 1;

    [Range(0,4)]
    public float SlowTimeDuration;

    public enum SlowTimeModeTypes
    {
        AttackStart,
        AnticEnd,
        AttackHit,
    }

    [Header("Other Properties")]
    public GreetTypes GreetType;

    /// <summary>
    /// Numbering starts at 1, so BongSaoRight is 1 and UnSuccess is 11. An unset field's default of
    /// 0 matches no named member.
    /// </summary>
    public enum GreetTypes
    {
        BongSaoRight = 1,
        BongSaoRight2,
        BongSaoLeft,
        BongSaoLeft2,
        BilSaoRight_Chop,
        BilSaoRight2_Chop,
        BilSaoLeft_Chop,
        BilSaoLeft2_Chop,
        LegLift_Kick,
        LegLift_Chop,
        UnSuccess
    }

    public float HitImpactXAngle;

    public FinisherTypes FinisherType;

    public enum FinisherTypes
    {
        None,
        Regular,
        HLLHH,
        HHLLH,
        LLHHH,
        LHHLL,
        Finisher1
    }

    public bool HitsAlways;

    public int ComboNo;
}
