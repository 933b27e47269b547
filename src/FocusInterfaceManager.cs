/*
 * Connects the on-screen focus prompts (swipe arrow, tap circle, multi-tap circle, multi-circle)
 * to the FocusInputManager singleton, and passes resource-bar and run calls through to FocusBar.
 * ActiveFocusElement records which prompt is showing. The multi-tap circle and multi-circle refuse
 * to open while it is set, but the swipe arrow and tap circle overwrite it. Showing a prompt hides
 * the resource bar, and closing one clears ActiveFocusElement and brings the bar back unless a
 * resource run is active. Success and fail callbacks first close their prompt through the matching
 * Disable method, then tell the input manager the result.
 */
using UnityEngine;

public class FocusInterfaceManager : Singleton<FocusInterfaceManager>
{
    public FocusArrowUIElement SwipeArrow;
    public FocusTapCircleUIElement TapCircle;
    public FocusMultiTapCircleUIElement MultiTapCircle;
    public FocusModeBar FocusBar;
    public GameObject FocusInput;
    public FocusMultiCircleUIElement MultiCircle;

    /// <summary>
    /// Written by ScreenClicked on every tap, even when no FocusInputManager exists; internal so
    /// other code can read where the last tap landed.
    /// </summary>
    internal Vector3 LastTapPoint;
    /// <summary>
    /// Written by FocusBlockClicked and FocusBlockHold before they forward to the input manager.
    /// </summary>
    internal Vector3 LastBlockPoint;

    /// <summary>
    /// GameObject of the prompt now on screen, or null. IsUIElementActive tests it, and
    /// DisableActiveFocusElement hides whatever it holds.
    /// </summary>
    GameObject ActiveFocusElement;

    #region Focus bar methods

    public void ShowResourceBar() { FocusBar.ShowResourceBar(); }
    public void HideResourceBar() { FocusBar.HideResourceBar(); }

    /// <summary>
    /// Starting a run hides the resource bar after the run starts; stopping a run shows the bar
    /// before the run stops.
    /// </summary>
    public void StartFocusRun()
    {
        FocusBar.StartFocusRun();
        FocusBar.HideResourceBar();
    }

    public void StopFocusRun()
    {
        FocusBar.ShowResourceBar();
        FocusBar.StopFocusRun();
    }

    public void StartFrenzyRun()
    {
        FocusBar.StartFrenzyRun();
        FocusBar.HideResourceBar();
    }

    public void StopFrenzyRun()
    {
        FocusBar.ShowResourceBar();
        FocusBar.StopFrenzyRun();
    }

    /// <summary>
    /// Only these two methods null-check FocusBar; every other FocusBar call assumes it is
    /// assigned.
    /// </summary>
    public void DisableFocusModeBar()
    {
        if (FocusBar) { FocusBar.gameObject.SetActive(false); }
    }

    public void EnableFocusModeBar()
    {
        if (FocusBar) { FocusBar.gameObject.SetActive(true); }    
    }

    public bool isResourceGlowActive() { return FocusBar.isResourceGlowActive(); }
    public bool isResourceRunActive() { return FocusBar.isResourceRunActive(); }
    public bool isFocusRunActive() { return FocusBar.isFocusRunActive(); }
    public bool isFrenzyRunActive() { return FocusBar.isFrenzyRunActive(); }
    public void ResetGlows() { FocusBar.ResetGlows(); }

    public void ResourceButtonClicked() { FocusBar.ResourceButtonClicked(); }
    public void InnerHealingClicked() { FocusBar.InnerHealingButtonClicked(); }
    public void MagicClicked() { FocusBar.MagicButtonClicked(); }
    public void KiFistClicked() { FocusBar.KiFistButtonClicked(); }

    public void EnableResourceButton() { FocusBar.EnableResourceButton(); }
    public void DisableResourceButton() { FocusBar.DisableResourceButton(); }

    #endregion



    /// <summary>
    /// FocusModeManager.StartTechnique turns this off once a technique animation has started.
    /// </summary>
    public void ActivateScreenClick(bool Enable)
    {
        if (FocusInput) { FocusInput.SetActive(Enable); }
    }


    #region Focus element display functions

    /// <summary>
    /// Time scale is only reset here, so the arrow plays at full speed, unlike the tap circle and
    /// multi-circle, which slow time.
    /// </summary>
    public void ShowSwipeArrow(float Angle, bool isHard, float Duration = 1.3f)
    {

        Singleton<TimeManager>.Instance.ResetTimeScale();

        SwipeArrow.ShowArrow(Angle, Duration, isHard);
        SwipeArrow.gameObject.SetActive(true);
        ActiveFocusElement = SwipeArrow.gameObject;

        HideResourceBar();
    }

    public void DisableSwipeArrow()
    {

        Singleton<TimeManager>.Instance.ResetTimeScale();

        SwipeArrow.gameObject.SetActive(false);
        ActiveFocusElement = null;

        // The resource bar comes back only when neither a focus run nor a frenzy run is active.
        if (!FocusBar.isResourceRunActive())
        {
            ShowResourceBar();
        }
    }

    /// <summary>
    /// Resetting first and then setting 0.01 slows the world to 1% speed while the circle is up;
    /// DisableTapCircle resets it again.
    /// </summary>
    public void ShowTapCircle(Transform BodyPart, float Duration = 1.3f)
    {
        Singleton<TimeManager>.Instance.ResetTimeScale();
        Singleton<TimeManager>.Instance.SetTimeScale(0.01f);

        TapCircle.ShowTapCircle(BodyPart, Duration);
        TapCircle.gameObject.SetActive(true);
        ActiveFocusElement = TapCircle.gameObject;

        HideResourceBar();
    }

    public void DisableTapCircle()
    {
        Singleton<TimeManager>.Instance.ResetTimeScale();

        // Drops the body-part reference given to ShowTapCircle so the hidden circle keeps no link
        // to it.
        if (TapCircle.BodyPartTransform) { TapCircle.BodyPartTransform = null; }

        TapCircle.gameObject.SetActive(false);
        ActiveFocusElement = null;

        if (!FocusBar.isResourceRunActive())
        {
            ShowResourceBar();
        }
    }

    /// <summary>
    /// Ignored when another prompt is showing or BodyPart is missing. Unlike the tap circle, this
    /// leaves the time scale alone.
    /// </summary>
    public void ShowMultiTapCircle(Transform BodyPart)
    {
        if (ActiveFocusElement == null && BodyPart)
        {
            MultiTapCircle.ShowMultiTapCircle(BodyPart);
            MultiTapCircle.gameObject.SetActive(true);
            ActiveFocusElement = MultiTapCircle.gameObject;

            HideResourceBar();
        }
    }

    /// <summary>
    /// No time-scale reset here, matching ShowMultiTapCircle, which never changes it.
    /// </summary>
    public void DisableMultiTapCircle()
    {
        if (MultiTapCircle.BodyPartTransform) { MultiTapCircle.BodyPartTransform = null; }

        MultiTapCircle.gameObject.SetActive(false);
        ActiveFocusElement = null;

        if (!FocusBar.isResourceRunActive())
        {
            ShowResourceBar();
        }
    }

    /// <summary>
    /// Same guard as ShowMultiTapCircle, but it needs both transforms and also slows time to 1%
    /// until DisableMultiCircle.
    /// </summary>
    public void ShowMultiCircle(Transform CenterPoint, Transform RefPoint, int TapCount)
    {
        if (ActiveFocusElement == null && CenterPoint && RefPoint)
        {
            Singleton<TimeManager>.Instance.ResetTimeScale();
            Singleton<TimeManager>.Instance.SetTimeScale(0.01f);

            MultiCircle.ShowMultiCircle(CenterPoint, RefPoint, TapCount);
            MultiCircle.gameObject.SetActive(true);
            ActiveFocusElement = MultiCircle.gameObject;

            HideResourceBar();
        }
    }

    public void DisableMultiCircle()
    {
        Singleton<TimeManager>.Instance.ResetTimeScale();

        // Clears the circle's own values before it is deactivated, so the next ShowMultiCircle
        // starts fresh.
        MultiCircle.ResetValues();
        MultiCircle.gameObject.SetActive(false);
        ActiveFocusElement = null;

        if (!FocusBar.isResourceRunActive())
        {
            ShowResourceBar();
        }
    }

    public bool IsUIElementActive()
    {
        return ActiveFocusElement != null;
    }

    /// <summary>
    /// Generic close for whichever prompt is up. It resets time, but it does not clear
    /// BodyPartTransform or call ResetValues the way the specific Disable methods do.
    /// </summary>
    public void DisableActiveFocusElement()
    {
        Singleton<TimeManager>.Instance.ResetTimeScale();

        if (ActiveFocusElement) { ActiveFocusElement.SetActive(false); }
        ActiveFocusElement = null;

        if (!FocusBar.isResourceRunActive())
        {
            ShowResourceBar();
        }
    }

    #endregion

    #region Technique input

    public void SetTechniqueAnimationSpeed(float AnimationSpeed)
    {
        if (Singleton<FocusInputManager>.Instance)
        {
            Singleton<FocusInputManager>.Instance.SetTechniqueAnimationSpeed(AnimationSpeed);
        }
    }

    /// <summary>
    /// TopScreen picks the top or bottom handler; IsHeavy is passed through unchanged.
    /// </summary>
    public void ScreenClicked(bool TopScreen, Vector3 TapPoint, bool IsHeavy)
    {

        LastTapPoint = TapPoint;

        if (Singleton<FocusInputManager>.Instance)
        {
            if (TopScreen) { Singleton<FocusInputManager>.Instance.TopScreenClicked(IsHeavy); }
            else { Singleton<FocusInputManager>.Instance.BottomScreenClicked(IsHeavy); }
        }
    }

    /// <summary>
    /// Returns false when there is no FocusInputManager; otherwise it returns whatever the input
    /// manager decides.
    /// </summary>
    public bool ScreenSwiped(float Angle)
    {
        bool DodgeSuccess = false;
        if (Singleton<FocusInputManager>.Instance)
        {
            DodgeSuccess = Singleton<FocusInputManager>.Instance.ScreenSwiped(Angle);
        }
        
        return DodgeSuccess;
    }

    public void FocusBlockClicked(bool isHigh, Vector3 BlockPoint)
    {
        LastBlockPoint = BlockPoint;
        if (Singleton<FocusInputManager>.Instance) { Singleton<FocusInputManager>.Instance.FocusBlockClicked(isHigh); }
    }

    public void FocusBlockHold(bool BlockActive, bool isHigh, Vector3 BlockPoint)
    {
        LastBlockPoint = BlockPoint;
        if (Singleton<FocusInputManager>.Instance) { Singleton<FocusInputManager>.Instance.FocusBlockHold(BlockActive, isHigh); }
    }

    /// <summary>
    /// Nothing happens, and the arrow stays up, if there is no FocusInputManager. Otherwise the
    /// prompt is closed and the resource bar restored before the input manager hears the result.
    /// The other success and fail callbacks below follow the same order.
    /// </summary>
    public void SwipeArrowSuccess()
    {
        if (Singleton<FocusInputManager>.Instance)
        {
            DisableSwipeArrow();
            Singleton<FocusInputManager>.Instance.SwipeArrowSuccess();
        }
    }

    public void SwipeArrowFail()
    {
        if (Singleton<FocusInputManager>.Instance)
        {
            DisableSwipeArrow();
            Singleton<FocusInputManager>.Instance.SwipeArrowFail();
        }
    }

    public void TapCircleClicked()
    {
        if (Singleton<FocusInputManager>.Instance)
        {
            DisableTapCircle();
            Singleton<FocusInputManager>.Instance.TapCircleClicked();
        }
    }

    public void TapCircleFail()
    {
        if (Singleton<FocusInputManager>.Instance)
        {
            DisableTapCircle();
            Singleton<FocusInputManager>.Instance.TapCircleFail();
        }
    }

    public void MultiTapCircleSuccess()
    {
        if (Singleton<FocusInputManager>.Instance)
        {
            DisableMultiTapCircle();
            Singleton<FocusInputManager>.Instance.MultiTapCircleSuccess();
        }
    }

    public void MultiTapCircleFail()
    {
        if (Singleton<FocusInputManager>.Instance)
        {
            DisableMultiTapCircle();
            Singleton<FocusInputManager>.Instance.MultiTapCircleFail();
        }
    }

    public void FocusDodge(bool isJump)
    {
        if (Singleton<FocusInputManager>.Instance) { Singleton<FocusInputManager>.Instance.FocusDodge(isJump); }
    }
    //Multicircle 
    public void MultiCircleSuccess()
    {
        if (Singleton<FocusInputManager>.Instance)
        {
            DisableMultiCircle();
            Singleton<FocusInputManager>.Instance.MultiCircleSuccess();
        }
    }

    public void MultiCircleFail()
    {
        if (Singleton<FocusInputManager>.Instance)
        {
            DisableMultiCircle();
            Singleton<FocusInputManager>.Instance.MultiCircleFail();
        }
    }

    #endregion

}
