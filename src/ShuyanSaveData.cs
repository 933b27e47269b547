/*
 * Progression values for Shuyan, stored inside each Episode. Each field is written as an XML
 * attribute of the ShuyanSaveData element.
 */
using UnityEngine;
using System;

[Serializable, System.Xml.Serialization.XmlRoot("ShuyanSaveData")]
public class ShuyanSaveData
{
    [System.Xml.Serialization.XmlAttribute("UpgradeLevel")]
    public int upgradeLevel;

    [System.Xml.Serialization.XmlAttribute("TotalXP")]
    public int totalXP;

    [System.Xml.Serialization.XmlAttribute("HardXP")]
    public int hardXP;

    [System.Xml.Serialization.XmlAttribute("SoftXP")]
    public int softXP;

    [System.Xml.Serialization.XmlAttribute("MoveLevel")]
    public int moveLevel;

    [System.Xml.Serialization.XmlAttribute("RecentlyUnlockedMoves")]
    public int recentlyUnlockedMoves;
    
    [System.Xml.Serialization.XmlAttribute("ResourcesMeterLevel")]
    public int resourceMeterLevel;

    public ShuyanSaveData()
    {
        upgradeLevel = 0;
        totalXP = 0;
        hardXP = 0;
        softXP = 0;
        // Move level starts at 2 rather than 0, in both constructors.
        moveLevel = 2;
        recentlyUnlockedMoves = 0;
        resourceMeterLevel = 0;
    }

    /// <summary>
    /// Takes the upgrade level and total XP from the caller, but hard and soft XP still start at
    /// zero and are not derived from the given total.
    /// </summary>
    public ShuyanSaveData(int upgradeLvl, int xp)
    {
        upgradeLevel = upgradeLvl;
        totalXP = xp;
        hardXP = 0;
        softXP = 0;
        moveLevel = 2;
        recentlyUnlockedMoves = 0;
        resourceMeterLevel = 0;
    }
}
