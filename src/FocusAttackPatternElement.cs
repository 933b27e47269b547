/*
 * A serializable single step of a focus attack pattern: the attack type, an optional UI element
 * and an animation speed that defaults to 1.
 */
using System;

[Serializable]
public class FocusAttackPatternElement
{
    public FocusAttackTypes AttakType;
    public FocusUIElementMove UIElement;
    public float AnimSpeed = 1;

    public FocusAttackPatternElement()
    {

    }

    public FocusAttackPatternElement(FocusAttackPatternElement NewFocusAttackPatternElement)
    {
        AttakType = NewFocusAttackPatternElement.AttakType;
        AnimSpeed = NewFocusAttackPatternElement.AnimSpeed;
        UIElement = NewFocusAttackPatternElement.UIElement;
    }
}
