/*
 * Defines the inspector-editable data for one move upgrade and a ScriptableObject asset holding an
 * ordered list of them. Each element has a name, brief text, sprites, an indicator kind and two
 * heading-plus-description pairs; the description strings carry the MoveUpgradeDescription marker.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[Serializable]
public class BaseMoveUpgradeElement{
    public enum IndicatorType{
        None,
        Focus,
        Frenzy
    }
    public string name;
    [MoveUpgradeDescription]
    public string briefDescription;
    public Sprite sprite;
    [HideInInspector]
    public Sprite backgroundSprite;
    public IndicatorType indicator;

    [Space(10)]
    public string additionalHeading1;
    [MoveUpgradeDescription]
    public string additionalDescription1;

    [Space(5)]
    public string additionalHeading2;
    [MoveUpgradeDescription]
    public string additionalDescription2;

    /// <summary>
    /// New elements start with empty text and with the two headings preset to ARENA MODE and FOCUS
    /// MODE.
    /// </summary>
    public BaseMoveUpgradeElement(){
        name = string.Empty;
        briefDescription = string.Empty;
        sprite = null;
        backgroundSprite = null;
        indicator = IndicatorType.None;
        additionalHeading1 = "ARENA MODE";
        additionalDescription1 = string.Empty;

        additionalHeading2 = "FOCUS MODE";
        additionalDescription2 = string.Empty;
    }
}
public class MovesUpgradesScriptableObject : ScriptableObject
{
    public List<BaseMoveUpgradeElement> elementsList;
}
