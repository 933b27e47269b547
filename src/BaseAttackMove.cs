/*
 * Defines the shared attack asset: target position, striking body part, health and stamina damage,
 * force, and trail, hit and sound effect choices. Its static helpers read only TargetPosition.
 * They turn it into a high/left classification, hit-reaction animation coordinates, or a block
 * slot index.
 */
using System;
using UnityEngine;

public class BaseAttackMove : ScriptableObject
{
    public TargetPositionTypes TargetPosition;

    /// <summary>
    /// A missing or destroyed asset counts as not high, because Unity's object bool test is false
    /// for it. Only LowLeft and LowRight are low, so Chest, HeadBottom and both elbows all count as
    /// high.
    /// </summary>
    public static bool isHighAttack(BaseAttackMove AttackObj)
    {
        if (!AttackObj)
            return false;
        if (AttackObj.TargetPosition == TargetPositionTypes.LowLeft)
            return false;
        if (AttackObj.TargetPosition == TargetPositionTypes.LowRight)
            return false;
        return true;
    }

    /// <summary>
    /// Only HeadLeft and LowLeft are left, so LeftElbow returns false here.
    /// </summary>
    public static bool isLeftAttack(BaseAttackMove AttackObj)
    {
        if (!AttackObj)
            return false;
        if (AttackObj.TargetPosition == TargetPositionTypes.HeadLeft)
            return true;
        if (AttackObj.TargetPosition == TargetPositionTypes.LowLeft)
            return true;
        return false;
    }

    public enum AttackBodyPartTypes
    {
        LeftHand,
        RightHand,
        LeftFoot,
        RightFoot,
    }

    public AttackBodyPartTypes BodyPart;

    public enum TargetPositionTypes
    {
        LowLeft,
        LowRight,
        HeadLeft,
        HeadRight,
        HeadBottom,
        Chest,
        RightElbow,
        LeftElbow
    }

    public float Damage;

    public int StaminaDamage;

    /// <summary>
    /// The Range attribute limits the inspector slider to 1..10; values set from code are not
    /// clamped by it.
    /// </summary>
    [Range(1,10)]
    public int AttackForce = 1;

    [Header("Effect Types")]
    public TrailEffectTypes TrailEffectType;

    public HitEffectTypes HitEffectType;

    /// <summary>
    /// Uses the hit-effect enum, so sounds are chosen from the same four kinds as hit effects.
    /// </summary>
    public HitEffectTypes SoundEffectType;

    public enum TrailEffectTypes
    {
        HardKungFu,
        SoftKungFu,
        None,
    };

    public enum HitEffectTypes
    {
        LightEffect,
        HeavyEffect,
        SoftEffect,
        Special,
    };

    /// <summary>
    /// Both outputs are reset to zero first, so any position without a case (Chest, RightElbow,
    /// LeftElbow) yields (0,0), the same as HeadBottom. Otherwise, left is -1, right is 1, low is
    /// -1 and head is 1. For example, LowRight gives (1,-1).
    /// </summary>
    public static void GetTakeHitPositionsAnimation(BaseAttackMove HitAttack, out float HorizontalPosition, out float VerticalPosition)
    {
        HorizontalPosition = 0;
        VerticalPosition = 0;

        switch (HitAttack.TargetPosition)
        {
            case TargetPositionTypes.LowLeft:
                HorizontalPosition = -1;
                VerticalPosition = -1;
                break;
            case TargetPositionTypes.LowRight:
                HorizontalPosition = 1;
                VerticalPosition = -1;
                break;
            case TargetPositionTypes.HeadLeft:
                HorizontalPosition = -1;
                VerticalPosition = 1;
                break;
            case TargetPositionTypes.HeadRight:
                HorizontalPosition = 1;
                VerticalPosition = 1;
                break;
            case TargetPositionTypes.HeadBottom:
                HorizontalPosition = 0;
                VerticalPosition = 0;
                break;
        }
    }

    /// <summary>
    /// Maps the target to slots 0..3: head-left 0, head-right 1, low-left 2, low-right 3.
    /// HeadBottom and the positions without a case stay at the initial 0, so Chest blocks like
    /// HeadLeft.
    /// </summary>
    public static int GetBlockPosition(FocusAttackMove HitAttack)
    {
        int BlockPosition = 0;

        switch (HitAttack.TargetPosition)
        {
            case TargetPositionTypes.HeadLeft:
            case TargetPositionTypes.HeadBottom:
                BlockPosition = 0;
                break;
            case TargetPositionTypes.HeadRight:
                BlockPosition = 1;
                break;
            case TargetPositionTypes.LowLeft:
                BlockPosition = 2;
                break;
            case TargetPositionTypes.LowRight:
                BlockPosition = 3;
                break;
        }

        return BlockPosition;
    }
}
