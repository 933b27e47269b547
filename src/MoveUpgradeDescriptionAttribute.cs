/*
 * Field marker with no data that a custom property drawer can target.
 */
using System;
using UnityEngine;

[AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = false)]
public class MoveUpgradeDescriptionAttribute : PropertyAttribute
{
    public MoveUpgradeDescriptionAttribute()
    {
    }
}
