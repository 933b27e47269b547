/*
 * Adds arena-fight settings to the base attack data: priority, combo index, knockdown power and
 * hit-kind flags.
 */
using System;
using UnityEngine;

public class ArenaAttackMove : BaseAttackMove
{
    public bool DontUseIndicator;
    [Range(1,10)]
    public int AttackPriority;
    public int ComboNo = 1;
    public float KnockdownPower;
    public bool BreakBlock;
    public bool AreaDamage;
    public bool RangeAttack;
    public bool Finisher;
}
