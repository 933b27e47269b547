/*
 * End-of-level screen that decides what follows a match and animates the XP gained. A call to Show
 * without the tournament flag skips the windows entirely. It runs ShowMinimalUpgradesCoroutine,
 * which may open a minimal upgrade pop-up, waits, then saves and loads the next scene through
 * NextButtonPressed. The window methods switch between victory, failure, continue and tournament
 * windows. SetSliderValues fills one total-XP slider first with hard XP and then with soft XP
 * through FillSliderCoroutine. That coroutine wraps at each level threshold and pauses for the
 * upgrade pop-up until ResumeVictoryHandler sets updateVictorySliders again.
 * IncrementXPValuesCoroutine counts the XP texts alongside and reads the same updateVictorySliders
 * and unlockedAllUpgrades fields.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class VictoryUI : BaseGameUI
{
    #region Member Variables

    /// <summary>
    /// Seconds added to Time.time when setting the victory and failure continue timers.
    /// </summary>
    [HideInInspector]
    public float delayContinue = 2.0f;

    public Slider totalXPSlider;
    public Text totalXPAmountText;

    [HideInInspector]
    public Slider hardXPSlider;
    public Text hardXPAmountText;
    [HideInInspector]
    public Slider softXPSlider;
    public Text softXPAmountText;

    public Text victoryText;

    [SpaceAttribute(10)]
    public GameObject victoryPanelObj;
    public GameObject victoryContinueButtonObj;
    public GameObject victoryXpLayoutObj;
    public GameObject unlockedAllUpgradesTextObj;

    [SpaceAttribute(10)]
    public GameObject victoryWindow;
    public GameObject failureWindow;
    public GameObject continueWindow;
    public GameObject tournamentVictoryWindow;


    /// <summary>
    /// When non-empty, NextButtonPressed loads this scene as a Custom scene instead of the next
    /// scene in order.
    /// </summary>
    internal string sceneToLoad;
    
    private int victoryShowID = Animator.StringToHash("VictoryIn");
    internal CanvasGroup victoryUICanvasGroup;
    private float victoryContinueTimer;
    private float failureContinueTimer;
    private float updateContinueTimer;
    private Animator VictoryWindowAnimator;

    private const float waitAfterUpgradePopUp = 0.35f;
    private int previousUpgradeLevel;
    private int xpThreshold;
    private bool unlockedAllUpgrades;
    /// <summary>
    /// Pause flag between coroutines. FillSliderCoroutine clears it while the upgrade pop-up is
    /// open, and ResumeVictoryHandler sets it again. IncrementXPValuesCoroutine holds its counter
    /// while it is false.
    /// </summary>
    private bool updateVictorySliders = true;
    /// <summary>
    /// Kept so a repeated Show stops the earlier run before starting a new one. Each run ends in
    /// NextButtonPressed, so two runs would load twice.
    /// </summary>
    private IEnumerator minimalUpgradesCoroutine;
    private const float waitBeforeLoadingNextScene = 1.5f;
    /// <summary>
    /// XP units per second for both the slider and the counters. At 1000, a gain of 500 XP animates
    /// in about half a second.
    /// </summary>
    private float sliderAnimSpeed = 1000;
    #endregion

    #region Unity Functions

    protected override void Awake()
    {
        base.Awake();

        victoryUICanvasGroup = GetComponent<CanvasGroup>();

        if (victoryWindow)
        {
            VictoryWindowAnimator = victoryWindow.GetComponent<Animator>();
        }
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        StopAllCoroutines();
    }

    #endregion

    #region Public Functions

    public void Show(bool isVictory, bool showVictoryParams, bool tournament = false)
    {
        // In any scene containing a CutsceneViewer, the victory text's parent is hidden for every
        // Show call, tournament or not.
        if (IsNarrativeScene() && victoryText != null)
        {
            victoryText.transform.parent.gameObject.SetActive(false);
        }
        // Non-tournament calls return here, so isVictory and showVictoryParams are not read and no
        // window is shown.
        if (!tournament)
        {
            if(minimalUpgradesCoroutine != null)
            {
                StopCoroutine(minimalUpgradesCoroutine);
                minimalUpgradesCoroutine = null;
            }
            minimalUpgradesCoroutine = ShowMinimalUpgradesCoroutine();
            StartCoroutine(minimalUpgradesCoroutine);
            return;
        }

        // Only tournament calls reach this point. A victory shows the tournament window and a loss
        // shows the failure window.
        base.Show(true);
        
        if (isVictory)
        {
            if (tournament)
            {
                ShowTournamentVictory();
            }
            else if (showVictoryParams)
            {
                ShowVictory();
            }
            else
            {
                ShowContinue();
            }
        }
        else
        {
            // Show continue/quit
            ShowFailure();
        }

    }
    

    /// <summary>
    /// The continue button stays hidden until SetSliderValues finishes. Without an animator, the
    /// panel is activated directly. With an animator, SetSliderValues instead waits before filling.
    /// </summary>
    private void ShowVictory()
    {
        if (victoryContinueButtonObj != null)
        {
            victoryContinueButtonObj.SetActive(false);
        }

        victoryContinueTimer = Time.time + delayContinue;

        if (VictoryWindowAnimator != null)
        {
        }
        else
        {
            // Show panel directly.
            if(victoryPanelObj != null)
            {
                victoryPanelObj.SetActive(true);
            }
        }
        if(victoryWindow != null)
        {
            victoryWindow.SetActive(true);
        }

        StartCoroutine(SetSliderValues());
    }

    /// <summary>
    /// Hides the victory and tournament windows so the failure window is the one shown.
    /// </summary>
    private void ShowFailure()
    {
        if(victoryWindow != null)
        {
            victoryWindow.SetActive(false);
        }
        if(tournamentVictoryWindow != null)
        {
            tournamentVictoryWindow.SetActive(false);
        }

        failureContinueTimer = Time.time + delayContinue;
    
        if(failureWindow != null)
        {
            failureWindow.SetActive(true);
        }
    }

    private void ShowContinue()
    {
        if(victoryWindow != null)
        {
            victoryWindow.SetActive(false);
        }
        if(tournamentVictoryWindow != null)
        {
            tournamentVictoryWindow.SetActive(false);
        }

        if (continueWindow != null)
        {
            continueWindow.SetActive(true);
        }
    }

    private void ShowTournamentVictory()
    {
        if (victoryWindow != null)
        {
            victoryWindow.SetActive(false);
        }
        if (continueWindow != null)
        {
            continueWindow.SetActive(false);
        }

        if (tournamentVictoryWindow != null)
        {
            tournamentVictoryWindow.SetActive(true);
        }
    }

    /// <summary>
    /// Any CutsceneViewer found in the loaded scenes marks the scene as narrative.
    /// </summary>
    private bool IsNarrativeScene()
    {
        return FindObjectOfType<CutsceneViewer>() != null;
    }

    /// <summary>
    /// Starts with the flag set and assumes upgrades remain. With no scene manager or upgrade
    /// system, level 10 or higher counts as fully upgraded, using the stored previousUpgradeLevel.
    /// When everything is unlocked, the slider work is skipped and only the message and button are
    /// shown.
    /// </summary>
    IEnumerator SetSliderValues()
    {
        updateVictorySliders = true;
        unlockedAllUpgrades = false;
        if (Singleton<ShuyanSceneManager>.Instance && Singleton<ShuyanSceneManager>.Instance.upgradeSystem != null)
        {
            previousUpgradeLevel = Singleton<ShuyanSceneManager>.Instance.previousUpgradeLevel;
            unlockedAllUpgrades = Singleton<ShuyanSceneManager>.Instance.upgradeSystem.IsThisLastUpgrade(previousUpgradeLevel);
        }
        else
        {
            unlockedAllUpgrades = previousUpgradeLevel >= 10;
        }
        if (!unlockedAllUpgrades && totalXPSlider != null)
        {
            float hardStartXPValue = 0;
            float hardTargetXPValue = 0;
            float softStartXPValue = 0;
            float softTargetXPValue = 0;

            // A 1000 XP default is used when the upgrade system is missing or returns a
            // non-positive threshold. This keeps the modulo and the slider maximum below away from
            // zero.
            xpThreshold = 1000;
            float hardXPThisLevel = 0;
            float softXPThisLevel = 0;
            int cumulativeXpThreshold = 0;

            if (Singleton<ShuyanSceneManager>.Instance && Singleton<ShuyanSceneManager>.Instance.upgradeSystem != null)
            {
                xpThreshold = Singleton<ShuyanSceneManager>.Instance.upgradeSystem.GetXPThreshold(previousUpgradeLevel);
                if (xpThreshold <= 0)
                {
                    xpThreshold = 1000; // Default value
                }
                totalXPSlider.maxValue = xpThreshold;
                hardXPThisLevel = Singleton<ShuyanSceneManager>.Instance.upgradeSystem.GetHardXP(UpgradeSystem.XpEarned.InThisLevel);
                softXPThisLevel = Singleton<ShuyanSceneManager>.Instance.upgradeSystem.GetSoftXP(UpgradeSystem.XpEarned.InThisLevel);
                
                cumulativeXpThreshold = Singleton<ShuyanSceneManager>.Instance.upgradeSystem.GetCumulativeXpThreshold(previousUpgradeLevel);

                // Progress within the current level. For example, previousTotalXP 2500, cumulative
                // threshold 2000 and hard gain 700 give hard 500 to 1200. With threshold 1000,
                // soft then starts at 1200 - 1000 = 200, and a soft gain of 300 targets 500. A
                // total at or below the cumulative threshold is used whole.
                hardStartXPValue = Singleton<ShuyanSceneManager>.Instance.previousTotalXP > cumulativeXpThreshold ? (Singleton<ShuyanSceneManager>.Instance.previousTotalXP - cumulativeXpThreshold) : Singleton<ShuyanSceneManager>.Instance.previousTotalXP;
                hardTargetXPValue = hardStartXPValue + hardXPThisLevel;

                softStartXPValue = hardTargetXPValue >= xpThreshold ? (hardTargetXPValue - xpThreshold) : hardTargetXPValue;
                softTargetXPValue = softStartXPValue + softXPThisLevel;
            }

            // Shows the starting point before any animation, with the modulo keeping it inside the
            // slider range.
            totalXPSlider.value = hardStartXPValue % xpThreshold;
            if (totalXPAmountText)
            {
                totalXPAmountText.text = ((int)hardStartXPValue).ToString() + "/" + xpThreshold.ToString();
            }
            
            // With an animated window, waits 1.5 seconds before filling. This reuses the
            // scene-loading delay constant.
            if (VictoryWindowAnimator != null)
            {
                yield return new WaitForSeconds(waitBeforeLoadingNextScene);
            }
            if (hardXPThisLevel > 0)
            {
                if (hardXPAmountText)
                {
                    // The counter is started without waiting on it, so it runs alongside the
                    // slider fill, from 0 up to the XP earned.
                    StartCoroutine(IncrementXPValuesCoroutine(hardXPAmountText, 0, hardXPThisLevel));
                }
                yield return StartCoroutine(FillSliderCoroutine(totalXPSlider, hardStartXPValue, hardTargetXPValue));
            }

            // The soft fill is skipped if the hard fill reached the last upgrade, because
            // FillSliderCoroutine sets unlockedAllUpgrades in that case.
            if (softXPThisLevel > 0 && !unlockedAllUpgrades)
            {
                yield return new WaitForSeconds(0.15f);
                if (softXPAmountText)
                {
                    StartCoroutine(IncrementXPValuesCoroutine(softXPAmountText, 0, softXPThisLevel));
                }
                yield return StartCoroutine(FillSliderCoroutine(totalXPSlider, softStartXPValue, softTargetXPValue));
            }
            if (totalXPAmountText)
            {
                totalXPAmountText.text = ((int)totalXPSlider.value).ToString() + "/" + xpThreshold.ToString();
            }
        }
        
        if(unlockedAllUpgrades)
        {
            ShowUnlockedAllUpgrades();
        }
        
        // The continue button appears only after every fill and upgrade pop-up has finished.
        if (victoryContinueButtonObj != null)
        {
            victoryContinueButtonObj.SetActive(true);
        }
        yield return null;
    }

    /// <summary>
    /// Moves the value toward the target at sliderAnimSpeed per second. On reaching the maximum, it
    /// opens the upgrade pop-up and waits for ResumeVictoryHandler, then waits another 0.35
    /// seconds. It then restarts from 0 with the overflow as the new target, at the next level's
    /// threshold. For example, 500 to 1200 with max 1000 fills to 1000, pauses, then fills 0 to
    /// 200.
    /// </summary>
    IEnumerator FillSliderCoroutine(Slider slider, float startSliderValue, float targetSliderValue)
    {
        float sliderValue = startSliderValue;
        float maxSliderValue = slider.maxValue;
        slider.value = startSliderValue % maxSliderValue;
        float previousSliderValue = slider.value;

        while (sliderValue < targetSliderValue)
        {
            sliderValue = Mathf.MoveTowards(sliderValue, targetSliderValue, sliderAnimSpeed * Time.deltaTime);
            slider.value = sliderValue;
            if (totalXPAmountText)
            {
                totalXPAmountText.text = ((int)slider.value).ToString() + "/" + maxSliderValue.ToString();
            }
            
            if(sliderValue >= maxSliderValue)
            {
                if (InGameUIInterfaceManager.Instance && InGameUIInterfaceManager.Instance.upgradePopUpUIScript != null)
                {
                    updateVictorySliders = false;
                    InGameUIInterfaceManager.Instance.upgradePopUpUIScript.UpgradeHandler();
                    while(!updateVictorySliders)
                    {
                        yield return null;
                    }
                    yield return new WaitForSeconds(waitAfterUpgradePopUp);
                    updateVictorySliders = true;
                }
                if(Singleton<ShuyanSceneManager>.Instance && Singleton<ShuyanSceneManager>.Instance.upgradeSystem != null)
                {
                    sliderValue = 0;
                    targetSliderValue -= maxSliderValue;
                    // The level advances by one but never past the upgrade system's current level.
                    previousUpgradeLevel = Mathf.Min(previousUpgradeLevel + 1, Singleton<ShuyanSceneManager>.Instance.upgradeSystem.GetCurrentUpgradeLevel());

                    xpThreshold = Singleton<ShuyanSceneManager>.Instance.upgradeSystem.GetXPThreshold(previousUpgradeLevel);
                    
                    maxSliderValue = xpThreshold;
                    slider.maxValue = maxSliderValue;
                    
                    unlockedAllUpgrades = Singleton<ShuyanSceneManager>.Instance.upgradeSystem.IsThisLastUpgrade(previousUpgradeLevel);
                    // Filling stops at the last upgrade, and the value is then set from target
                    // modulo the new maximum.
                    if (unlockedAllUpgrades)
                    {
                        break;
                    }

                    if (totalXPAmountText)
                    {
                        totalXPAmountText.text = sliderValue + "/" + xpThreshold.ToString();
                    }
                }
            }
            
            previousSliderValue = slider.value;
            yield return null;
        }

        slider.value = targetSliderValue % maxSliderValue;
    }

    /// <summary>
    /// Counts at the same speed as the slider. While the pop-up flag is cleared it holds its value.
    /// When the flag comes back, it waits 0.35 seconds once, matching the slider's post-pop-up
    /// wait. It stops early at the last upgrade, then writes the exact target value.
    /// </summary>
    IEnumerator IncrementXPValuesCoroutine(Text targetText, float startValue, float targetValue)
    {
        if(targetText != null)
        {
            float currentValue = startValue;
            targetText.text = currentValue.ToString();
            bool previousUpdateValue = updateVictorySliders;

            while (currentValue < targetValue)
            {
                if(updateVictorySliders)
                {
                    if(!previousUpdateValue)
                    {
                        yield return new WaitForSeconds(waitAfterUpgradePopUp);
                    }
                    currentValue = Mathf.MoveTowards(currentValue, targetValue, sliderAnimSpeed * Time.deltaTime);
                    targetText.text = ((int)currentValue).ToString();
                }
                if(unlockedAllUpgrades)
                {
                    break;
                }
                if (previousUpdateValue != updateVictorySliders)
                {
                    previousUpdateValue = updateVictorySliders;
                }
                yield return null;
            }
            targetText.text = targetValue.ToString();
        }
    }

    /// <summary>
    /// Sets the flag FillSliderCoroutine waits on after opening the upgrade pop-up, letting the
    /// fill and the counters continue.
    /// </summary>
    internal void ResumeVictoryHandler()
    {
        updateVictorySliders = true;
    }

    /// <summary>
    /// Swaps the XP layout for the all-upgrades-unlocked message.
    /// </summary>
    void ShowUnlockedAllUpgrades()
    {
        if(victoryXpLayoutObj)
        {
            victoryXpLayoutObj.SetActive(false);
        }
        if(unlockedAllUpgradesTextObj)
        {
            unlockedAllUpgradesTextObj.SetActive(true);
        }
    }

    /// <summary>
    /// MinimalUpgradeHandler reports whether a pop-up was shown. If it was, the scene load waits
    /// 1.5 seconds. Otherwise the load happens at once, and also when no pop-up script exists.
    /// </summary>
    IEnumerator ShowMinimalUpgradesCoroutine()
    {
        bool minimalUpgradeShown = false;

        if (InGameUIInterfaceManager.Instance && InGameUIInterfaceManager.Instance.upgradePopUpUIScript != null)
        {
            minimalUpgradeShown = InGameUIInterfaceManager.Instance.upgradePopUpUIScript.MinimalUpgradeHandler();
        }
        if(minimalUpgradeShown)
        {
            yield return new WaitForSeconds(waitBeforeLoadingNextScene);
        }
        NextButtonPressed();
    }

    /// <summary>
    /// Hides the screen, saves through SetParametersAndSave(true) and then loads a scene. Without a
    /// scene manager instance it only hides.
    /// </summary>
    public void NextButtonPressed()
    {
        Hide();

        if (Singleton<ShuyanSceneManager>.Instance)
        {
            Singleton<ShuyanSceneManager>.Instance.SetParametersAndSave(true);
            if (!string.IsNullOrEmpty(sceneToLoad))
            {
                Singleton<ShuyanSceneManager>.Instance.LoadScene(ShuyanSceneManager.CommonScenes.Custom, sceneToLoad);
            }
            else
            {
                Singleton<ShuyanSceneManager>.Instance.LoadNextScene();
            }
        }
    }

    #endregion
}
