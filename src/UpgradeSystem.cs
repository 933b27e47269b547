using UnityEngine;

/// <summary>
/// Class that holds Shuyan's unlockable abilities and upgrades
/// </summary>
public class UpgradeSystem
{
    /// <summary>
    /// Enum to canalize Xp Checking
    /// </summary>
    public enum XpEarned
    {
        //Should always be first for default value to be Total
        Total,
        InThisLevel
    }
    /// <summary>
    /// Indicate to reset move animations
    /// </summary>
    public bool didUnlockUpgrade = false;
    /// <summary>
    /// Enum that defines upgrades unlocked with XP
    /// </summary>
    public enum UpgradesList { None, Endurance, TranquilBody, SweepKick, Momentum, Guardian, TranquilMind, GreetFlurry, MightySpirit, CombatMastery, InnerPeace, COUNT };

    /// <summary>
    /// Enum that jumps with animation level
    /// </summary>
    public enum MovesList { None = -1, Movement, LightAttack, Block, ThunderPalm, WhipKick, SwayingFists, PhoenixLeap, HeavyAttack, Dodge, Greet, GreetCounter, COUNT };

    /// <summary>
    /// Save the hardXP
    /// </summary>
    private float hardXP;

    /// <summary>
    /// Save the softXP
    /// </summary>
    private float softXP;

    /// <summary>
    /// Save the hardXP earned this level-only
    /// </summary>
    private float hardXPEarnedThisLevel;

    /// <summary>
    /// Save the softXP earned this level-only
    /// </summary>
    private float softXPEarnedThisLevel;

    /// <summary>
    /// Xp threshold for a level in the game
    /// </summary>
    private const int xpThreshold = 1000;

    /// <summary>
    /// Curent level of Shuyan's upgrades
    /// </summary>
    private UpgradesList currentUpgradeLevel;

    /// <summary>
    /// Curent level of Shuyan's moves
    /// </summary>
    private int currentMoveLevel = (int)MovesList.Block;

    /// <summary>
    /// Max Level of Shuyan's moves
    /// </summary>
    private int maxMoveLevel = (int)MovesList.COUNT - 1;

    /// <summary>
    /// Bit field to track the moves that were recently unlocked
    /// </summary>
    private int recentlyUnlockedMoves = 0;

    /// <summary>
    /// The upgrade level progression of the resource meter
    /// </summary>
    private eResourceMeterLevel resourceMeterLevel;

    /// <summary>
    /// Values for hard to soft Xp
    /// </summary>
    private const float frenzyThresholdMultiplier = 0.5f;

    /// <summary>
    /// Xp threshold for a level in the game
    /// </summary>
    private int[] xpThresholdPerUpgrade = { 1000, 1500, 2000, 2750, 3500, 4500, 5500, 7000, 8500, 10000 };

    /// <summary>
    /// Gets the total hard xp saved amount
    /// </summary>
    /// <returns> the total hardXP accumulated </returns>
    public float GetHardXP(XpEarned xpOption = XpEarned.Total)
    {
        if (xpOption == XpEarned.Total)
        {
            return hardXP;
        }
        else
        {
            return hardXPEarnedThisLevel;// added for handling of expanding amounts.
        }
    }

    /// <summary>
    /// Gets the total soft xp saved amount
    /// </summary>
    /// <returns> the total softXP accumulated </returns>
    public float GetSoftXP(XpEarned xpOption = XpEarned.Total)
    {
        if (xpOption == XpEarned.Total)
        {
            return softXP;
        }
        else
        {
            return softXPEarnedThisLevel;// added for handling of expanding amounts.
        }
    }

    /// <summary>
    /// Gets the current level of Shuyan's upgrade
    /// </summary>
    /// <returns> current upgrade level </returns>
    public int GetCurrentUpgradeLevel()
    {
        return (int)currentUpgradeLevel;
    }

    /// <summary>
    /// Resets the xp earned in this level back to zero
    /// </summary>
    public void ResetXpEarnedThisLevel()
    {
        hardXPEarnedThisLevel = 0f;
        softXPEarnedThisLevel = 0f;
    }

    /// <summary>
    /// Constructor initialisation
    /// </summary>
    public UpgradeSystem()
    {
        hardXP = 0f;
        softXP = 0f;
    }

    /// <summary>
    /// Constructor initialisation with hard and soft xp values
    /// </summary>
    /// <param name="hardXP"> Total amount of hard xp accumulated in the savefile</param> 
    /// <param name="softXP"> Total amount of soft xp accumulated in the savefile</param> 
    public UpgradeSystem(float hardXP, float softXP)
    {
        this.hardXP = hardXP;
        this.softXP = softXP;
    }

    /// <summary>
    /// Adds xp to the hard xp attribute
    /// </summary>
    /// <param name="amount"> Amount of hardXP earned </param> 
    public void AddHardXP(float amount)
    {
        hardXP += amount;
    }

    /// <summary>
    /// Adds xp to the soft xp attribute
    /// </summary>
    /// <param name="amount"> Amount of softXP earned </param> 
    public void AddSoftXP(float amount)
    {
        softXP += amount;
    }

    /// <summary>
    /// Get the Xp threshold for an upgradeLevel
    /// </summary>
    /// <param name="upgradeLevel"> the upgrade level to check xp against. defaults to current level </param> 
    /// <returns> the Xp Threshold </returns> 
    public int GetXPThreshold(int level = -1)
    {
        if (level < 0 || level >= (int)UpgradesList.COUNT)
        {
            level = (int)currentUpgradeLevel;
        }

        // A level past the end of the table reuses the last threshold, so InnerPeace (index 10)
        // gets the same step as CombatMastery. Out-of-range levels were already replaced by the
        // current upgrade level above.
        level = Mathf.Clamp(level, 0, xpThresholdPerUpgrade.Length - 1);
        return xpThresholdPerUpgrade[level];
    }

    /// <summary>
    /// Get the Xp threshold for an upgradeLevel
    /// </summary>
    /// <param name="upgradeLevel"> the upgrade level to check xp against. defaults to current level </param> 
    /// <returns> the Xp Threshold </returns> 
    public int GetCumulativeXpThreshold(int level)
    {
        if (level < 0 || level >= (int)UpgradesList.COUNT)
        {
            level = (int)currentUpgradeLevel;
        }

        int cumulativeXP = 0;

        // Sums the steps of every level below the given one, so level 0 gives 0 and level 2 gives
        // 1000 + 1500 = 2500.
        for (int i = 0; i < level; i++) // don't need the last one since we're checking against one more element
        {
            cumulativeXP += GetXPThreshold(i);
        }
        return cumulativeXP;
    }

    /// <summary>
    /// Check if the given upgrade level is the maximum upgrade
    /// </summary>
    /// <param name="level"> the current level of upgrade </param> 
    public bool IsThisLastUpgrade(int level)
    {
        bool lastUpgrade = false;
        if (level >= (int)UpgradesList.InnerPeace)
        {
            lastUpgrade = true;
        }

        return lastUpgrade;
    }

    /// <summary>
    /// Calculates and adds hard and soft xp to total amount respectively
    /// </summary>
    /// <param name="xpEarnedThisLevel"> Total amount of xp earned in only this level </param> 
    public void CalculateHardAndSoftXP(float xpEarnedThisLevel, float focusToFrenzyRatio)
    {
        //needs at least 1 to avoid divide by 0 error
        float focusPoints = 1.0f;
        float frenzyPoints = 1.0f;

        ResetXpEarnedThisLevel();
        // Once every upgrade is unlocked, no XP is split or added, and the per-level amounts stay
        // at the zero set just above.
        if (AreAllUpgradesUnlocked())
        {
            return;
        }

        // Without a game manager or Shuyan the counters stay at 1 each, so the split falls back to
        // the ratio alone.
        if (Singleton<GameManager>.Instance && Singleton<GameManager>.Instance.Shuyan != null)
        {
            focusPoints = Singleton<GameManager>.Instance.Shuyan.FocusPointCounter;
            frenzyPoints = Singleton<GameManager>.Instance.Shuyan.FrenzyPointCounter;
        }

        // Focus points are weighted by the ratio before the split. With 30 focus, 10 frenzy and a
        // ratio of 1, focusRatio is 30 / 40 = 0.75.
        focusPoints *= focusToFrenzyRatio;

        float focusRatio = 0;
        // A zero total, or a negative one from a negative ratio, leaves focusRatio at 0, so all XP
        // goes to the hard side.
        if (focusPoints + frenzyPoints > 0)
        {
            focusRatio = (focusPoints / (focusPoints + frenzyPoints));
        }

        // With 1000 XP and focusRatio 0.75, soft gets 750 and hard gets round(1000 * 0.25 * 0.5) =
        // 125. Hard XP is always halved.
        softXPEarnedThisLevel = Mathf.Round(xpEarnedThisLevel * focusRatio);
        hardXPEarnedThisLevel = Mathf.Round(xpEarnedThisLevel * (1 - focusRatio) * frenzyThresholdMultiplier);

        softXP += softXPEarnedThisLevel;
        hardXP += hardXPEarnedThisLevel;
    }

    /// <summary>
    /// Verify if Xp threshold has been reached
    /// </summary>
    public void CheckForLevelUp()
    {
        didUnlockUpgrade = false;
        if (AreAllUpgradesUnlocked())
        {
            return;
        }
        // Hard and soft XP count together toward upgrades, and the fraction is truncated.
        int totalXp = (int)(hardXP + softXP);
        
        //Avoid getting an value over the max threshold
        totalXp = Mathf.Clamp(totalXp, 0, GetCumulativeXpThreshold((int)UpgradesList.InnerPeace));

        // The bar for the next upgrade is the current step plus all steps below it. From None that
        // is 1000 + 0, and from Endurance it is 1500 + 1000 = 2500.
        int nextLevelUpgradeThreshold = GetXPThreshold((int)currentUpgradeLevel) + GetCumulativeXpThreshold((int)currentUpgradeLevel);
        // Several upgrades can unlock in one call when a large gain passes more than one bar. Each
        // unlock moves the bar before the next check.
        for (int level = (int)currentUpgradeLevel; level <= (int)UpgradesList.InnerPeace; ++level)
        {
            if (totalXp >= nextLevelUpgradeThreshold)
            {
                ++currentUpgradeLevel;

                UnlockUpgrade(currentUpgradeLevel);
                didUnlockUpgrade = true;
                nextLevelUpgradeThreshold = GetXPThreshold((int)currentUpgradeLevel) + GetCumulativeXpThreshold((int)currentUpgradeLevel);
            }
            else
            {
                break;
            }
        }
    }

    /// <summary>
    /// Verify if upgrades have reached the maximum upgradeLevel
    /// </summary>
    private bool AreAllUpgradesUnlocked()
    {
        // InnerPeace is the last real entry, just before COUNT.
        return currentUpgradeLevel >= UpgradesList.COUNT-1;
    }

    /// <summary>
    /// Check for upgrade and configure them accordingly
    /// </summary>
    /// <param name="upgrade"> the non-move upgrades Shuyan has unlocked </param> 
    public void SetUpgradeElements(UpgradesList upgrade)
    {
        // Used when loading: it sets the level directly and replays every unlock from Endurance up
        // to the given upgrade, so the effects are re-applied.
        if (upgrade != UpgradesList.None && upgrade < UpgradesList.COUNT)
        {
            // Set current upgrade level in Level Progression
            currentUpgradeLevel = upgrade;

            // Unlock every upgrade against this level
            for (int level = 1; level <= (int)upgrade; level++)
            {
                UnlockUpgrade((UpgradesList)level);
            }
        }
    }

    /// <summary>
    /// Enables the upgrade for upgradeElements
    /// </summary>
    /// <param name="upgrade"> the level of Xp </param> 
    private void UnlockUpgrade(UpgradesList upgrade)
    {
        // Check the upgrade goal threshold after how many Xp is ready to unlock
        switch (upgrade)
        {
            // Each case writes a fixed value into the shared upgrade elements. Writing it again is
            // harmless, which lets the unlocks above be replayed.
            case UpgradesList.Endurance:
                if (Singleton<ShuyanSceneManager>.Instance != null && Singleton<ShuyanSceneManager>.Instance.upgradeElements != null)
                {
                    // More stam
                    Singleton<ShuyanSceneManager>.Instance.upgradeElements.MoreStamina = ( 1f + 0.25f );
                }
                break;

            case UpgradesList.TranquilBody:
                if (Singleton<ShuyanSceneManager>.Instance != null && Singleton<ShuyanSceneManager>.Instance.upgradeElements != null)
                {
                    // More Health1
                    Singleton<ShuyanSceneManager>.Instance.upgradeElements.MoreHealth1 = (50f);
                }
                break;

            case UpgradesList.SweepKick:
                if (Singleton<ShuyanSceneManager>.Instance != null && Singleton<ShuyanSceneManager>.Instance.upgradeElements != null)
                {
                    // Sweep Kick
                    Singleton<ShuyanSceneManager>.Instance.upgradeElements.SweepKickEnabled = true;
                }
                break;

            case UpgradesList.Momentum:
                if (Singleton<ShuyanSceneManager>.Instance != null && Singleton<ShuyanSceneManager>.Instance.upgradeElements != null)
                {
                    // Momentum
                    Singleton<ShuyanSceneManager>.Instance.upgradeElements.FrenzyPenaltyMultiplier = (0f);
                }
                break;

            case UpgradesList.Guardian:
                if (Singleton<ShuyanSceneManager>.Instance != null && Singleton<ShuyanSceneManager>.Instance.upgradeElements != null)
                {
                    // Damage reducion
                    Singleton<ShuyanSceneManager>.Instance.upgradeElements.DamageReductionMultiplier = (0.9f);
                }
                break;

            case UpgradesList.TranquilMind:
                if (Singleton<ShuyanSceneManager>.Instance != null && Singleton<ShuyanSceneManager>.Instance.upgradeElements != null)
                {
                    // Resource multiplier
                    Singleton<ShuyanSceneManager>.Instance.upgradeElements.ResourceGainMultiplier = ( 1f + 0.15f );
                }
                break;

            case UpgradesList.GreetFlurry:
                if (Singleton<ShuyanSceneManager>.Instance != null && Singleton<ShuyanSceneManager>.Instance.upgradeElements != null)
                {
                    //Greet Flurry
                    Singleton<ShuyanSceneManager>.Instance.upgradeElements.GreetFlurryEnabled = true;
                }
                break;

            case UpgradesList.MightySpirit:
                if (Singleton<ShuyanSceneManager>.Instance != null && Singleton<ShuyanSceneManager>.Instance.upgradeElements != null)
                {
                    // More Health2
                    Singleton<ShuyanSceneManager>.Instance.upgradeElements.MoreHealth2 = (50f);
                }
                break;

            case UpgradesList.CombatMastery:
                if (Singleton<ShuyanSceneManager>.Instance != null && Singleton<ShuyanSceneManager>.Instance.upgradeElements != null)
                {
                    // Extra final greet hit
                    Singleton<ShuyanSceneManager>.Instance.upgradeElements.LastComboMultiplier = (2f);
                }
                break;

            case UpgradesList.InnerPeace:
                if (Singleton<ShuyanSceneManager>.Instance != null && Singleton<ShuyanSceneManager>.Instance.upgradeElements != null)
                {
                    // More Greet Damage
                    Singleton<ShuyanSceneManager>.Instance.upgradeElements.GreetDamageMultiplier = (2f);
                }
                break;
        }
    }

    /// <summary>
    /// Reads the current MoveLevel
    /// </summary>
    public int GetCurrentMoveLevel()
    {
        return currentMoveLevel;
    }

    /// <summary>
    /// Sets the Moves  from the save file
    /// </summary>
    public void SetCurrentMoveLevel(int moveLevel)
    {
        // The value is stored as given, with no range check against maxMoveLevel.
        currentMoveLevel =  moveLevel;
    }

    /// <summary>
    /// Reads the latest recently unlocked moves 
    /// </summary>
    public int GetRecentlyUnlockedMoves()
    {
        return recentlyUnlockedMoves;
    }

    /// <summary>
    /// Sets the recently unlocked moves 
    /// </summary>
    public void SetRecentlyUnlockedMoves(int unlockedMoves)
    {
        recentlyUnlockedMoves = unlockedMoves;
    }

    /// <summary>
    /// Sets the Resource Meter Level.
    /// </summary>
    public void SetResourceMeterLevel( eResourceMeterLevel level )
    {
        resourceMeterLevel = level;
    }

    /// <summary>
    /// Returns the Resource Meter Level.
    /// </summary>
    public eResourceMeterLevel GetResourceMeterLevel()
    {
        return resourceMeterLevel; 
    }

    /// <summary>
    /// Updates the moveLevel
    /// </summary>
    public void UpdateMoveLevel()
    {
        if ( currentMoveLevel < maxMoveLevel )
        {
            // Moves unlock one at a time in enum order, from Block upward, until the last entry
            // before COUNT.
            ++currentMoveLevel;

            // Set the flag for the new unlocked move in our bit field
            recentlyUnlockedMoves |= (1 << currentMoveLevel);
        }
    }

    /// <summary>
    /// Update the move level until we reach the specified one
    /// </summary>
    /// <param name="level"> the level of moves to unlock </param> 
    public void UnlockMove(int moveIndex)
    {
        if ( currentMoveLevel < moveIndex )
        {
            // This stops at maxMoveLevel because UpdateMoveLevel stops increasing there. A
            // moveIndex above that would loop forever.
            while( currentMoveLevel < moveIndex )
            {
                UpdateMoveLevel();
            }
        }
    }

    /// <summary>
    /// Update the move level until we reach the specified one
    /// </summary>
    /// <param name="level"> the level of moves to unlock </param> 
    public void UnlockMove(MovesList move)
    {
        UnlockMove((int)move);
    }

    /// <summary>
    /// Checks if a move was recently unlocked
    /// </summary>
    public bool IsMoveRecentlyUnlocked(int moveIndex)
    {
        // Use a mask to test if the flag is set
        int moveMask = (1 << moveIndex);
        // Any move index whose bit is not set reads as false, including indices never unlocked.
        return ((recentlyUnlockedMoves & moveMask) == moveMask);
    }

    /// <summary>
    /// Indicate to reset move animations
    /// </summary>
    public void ResetMoveUnlockedFlag(int moveIndex)
    {
        // Do inverse bit field operation to clear the flag
        int notMoveMask = ~(1 << moveIndex);
        recentlyUnlockedMoves &= notMoveMask;
    }

    /// <summary>
    /// The type of resource meter. The frenzy points are used to unlock the upgrade
    /// but don't display a resource meter
    /// </summary>
    public enum eResourceMeterLevel : int
    {
        /// <summary>
        /// The order of these values matters to anything that stores them as ints.
        /// </summary>
        None = 0,
        Frenzy,
        Focus,
        Magic1,
        Magic2
    }
}
