/*
 * Shows the player's Focus and Frenzy gauges on two sliders and turns a full gauge into powers.
 * Each frame, unless a meter glow is lit, both gauges are mapped from 0–100 onto 23–77; a gauge
 * reaching 100 zeroes the other, lights its glow and power buttons, and broadcasts
 * ResourceFullEvent. Power clicks pass the shared AcceptButtonClick gate, zero the spent gauge,
 * clear all glows, announce the power and activate it. The resource button instead starts a focus
 * run, an exposure, or a soft or hard transition. Run flags stay set until the matching Stop call,
 * blocking further clicks.
 */
using System.Collections.Generic;
using Events;
using UnityEngine;
using UnityEngine.UI;

public class FocusModeBar : MonoBehaviour
{
    public GameObject ResourceBarPanel;
    public GameObject InnerHealingButton;
    public GameObject EnergyStrikeButton;
    public GameObject IronSkinButton;
    public GameObject KiFistButton;
    public Slider FocusSlider;
    public Slider FrenzySlider;
    public Button ResourceButton; //The FocusMeterUI button

    public float FocusTransitionDuration = 10.0f;
    public float FrenzyTransitionDuration = 10.0f;
    public float FrenzyDownRate;
    public GameObject FocusMeterGlow;
    public GameObject FrenzyMeterGlow;
    public Animator FrenzyMeterAnimator;
    public Animator FocusMeterAnimator;
    public GameObject KeyHint;
    public GameObject KeyHintSoft;
    public GameObject KeyHintHard;
    public AudioClip FrenzyAttackSound;
    public AudioClip FocusAttackSound;
    public AudioClip FocusLoopSound;
    public AudioClip FocusRunEnd;

    /// <summary>
    /// Set by StartFocusRun and cleared by StopFocusRun; while set, CheckFocus sends no full event
    /// and AcceptButtonClick rejects every click.
    /// </summary>
    private bool FocusRunActive;
    private bool FrenzyRunActive;

    /// <summary>
    /// Hashed once so both meter animators can be triggered by id rather than by string on each
    /// use.
    /// </summary>
    private int ResourceUseTriggerId = Animator.StringToHash("ResourceUseTrigger");

    private float NextFocusSpendTime;
    private float NextFrenzySpendTime;
    /// <summary>
    /// One instance of each event is created in Start and reused for every send;
    /// CurrentResourceType is overwritten before each send, so a listener that keeps the object
    /// sees later values.
    /// </summary>
    private ResourceFullEvent ResourceFullEvent;
    private ResourceExecuteEvent ResourceExecuteEvent;
	private ResourcePressedEvent ResourcePressedEvent; 

    private enum ResourceBarModes
    {
        None,
        FrenzyFull,
        FocusFull,
    }

    // Use this for initialization
    void Start()
    {
        ResetSliders();
        ResourceFullEvent = new ResourceFullEvent();
        ResourceExecuteEvent = new ResourceExecuteEvent();
        ResourcePressedEvent = new ResourcePressedEvent();
    }

    //Reset the value of the sliders to the value obtained from the GameManager
    private void ResetSliders()
    {
        // Places each slider at its gauge plus 23, the bottom of the 23–77 range; the first Update
        // with no glow lit replaces this with the scaled value.
        if (FocusSlider && GameManager.Instance != null && GameManager.Instance.Shuyan != null) {
            FocusSlider.value = GameManager.Instance.Shuyan.Focus + 23;
        }
        if (FrenzySlider && GameManager.Instance != null && GameManager.Instance.Shuyan != null) {
            FrenzySlider.value = GameManager.Instance.Shuyan.Frenzy + 23;
        }
    }

    // Update is called once per frame
    void Update()
    {
        //if the resource meter has not been activated by the player
        if (!isResourceGlowActive()) {
            // Both checks stop while a glow is lit, so the sliders freeze and no more full events
            // are sent until ResetGlows turns the glows off.
            CheckFocus();
            CheckFrenzy();
        }
    }

    /// <summary>
    /// Show the bar at the bottom of the screen
    /// </summary>
    public void ShowResourceBar()
    {
        if (ResourceBarPanel)
        {
            ResourceBarPanel.SetActive(true);
        }
    }

    /// <summary>
    /// Hide the bar at the bottom of the screen
    /// </summary>
    public void HideResourceBar()
    {
        if (ResourceBarPanel)
        {
            ResourceBarPanel.SetActive(false);
        }
    }

    private void CheckFocus()
    {
        if (FocusSlider && GameManager.Instance != null && GameManager.Instance.Shuyan != null)
        {
            // Example: Focus 50 maps to 23 + 50 × 54 / 100 = 50, and Focus 100 maps to 77.
            FocusSlider.value = GetAdjustedValue(GameManager.Instance.Shuyan.Focus, 
				                                 0, 100, 23, 77);

            // Runs every frame while Focus stays at 100 and no glow is lit, so the event repeats
            // each frame when the glow object is missing or a frenzy run keeps it from being lit.
            if (GameManager.Instance.Shuyan.Focus >= 100 && !FocusRunActive) {
                // Zeroing Frenzy here means that when both gauges reach 100 in one frame, Focus
                // wins: CheckFrenzy then reads 0.
                GameManager.Instance.Shuyan.Frenzy = 0;
                if(FocusMeterGlow && !isResourceRunActive()) {
                    ActivateFocusGlow();
                }
                ResourceFullEvent.CurrentResourceType = ResourceFullEvent.ResourceType.Focus;
                EventManager.Instance.SendEvent(ResourceFullEvent);
            }
        }
    }

    private void CheckFrenzy()
    {
        if (FrenzySlider && GameManager.Instance != null && GameManager.Instance.Shuyan != null) {
            FrenzySlider.value = GetAdjustedValue(GameManager.Instance.Shuyan.Frenzy, 0, 100, 23, 77);

            if (GameManager.Instance.Shuyan.Frenzy >= 100 && !FrenzyRunActive) {
                GameManager.Instance.Shuyan.Focus = 0;
                if (FrenzyMeterGlow && !isResourceRunActive()) {
                    ActivateFrenzyGlow();
                }
                ResourceFullEvent.CurrentResourceType = ResourceFullEvent.ResourceType.Frenzy;
                EventManager.Instance.SendEvent(ResourceFullEvent);
            }
        }
    }

    private bool AcceptButtonClick()
    {
        bool BarFull = false;

        // A click counts only if the player exists and is alive, a glow is lit, no run is active,
        // FocusModeTriggered is false, the player can be interrupted and is in neither transition,
        // and the game is in Arena mode or the focus UI element is inactive.
        BarFull = GameManager.Instance != null && GameManager.Instance.Shuyan != null
			&& !GameManager.Instance.Shuyan.isDead() && isResourceGlowActive()
			&& !isResourceRunActive () 
			&& !GameManager.Instance.FocusModeTriggered
			&& GameManager.Instance.Shuyan.InterruptionAllowed()
			&& !GameManager.Instance.Shuyan.isInSoftTransition()
			&& !GameManager.Instance.Shuyan.isInHardTransition()
			&& (GameManager.Instance.GameMode == GameManager.GameModes.Arena
			    || !FocusModeManager.Instance.IsUIElementActive()
			);

        return BarFull;
    }

    //Will be called from ResourceUIElement when a focus empty event is fired
    public void DisableResourceButton()
    {
        if(ResourceButton != null)
        {
            ResourceButton.interactable = false;
        }
    }

    //Will be called from ResourceUIElement when a focus full event is fired
    public void EnableResourceButton()
    {
        if (ResourceButton != null)
        {
            ResourceButton.interactable = true;
        }
    }

    public bool isResourceGlowActive()
    {
        // Either lit glow counts; unassigned glows count as unlit.
        return (FrenzyMeterGlow && FrenzyMeterGlow.activeSelf) ||
               (FocusMeterGlow && FocusMeterGlow.activeSelf);
    }

    public bool isResourceRunActive()
    {
        return FocusRunActive || FrenzyRunActive;
    }

    public bool isFocusRunActive()
    {
        return FocusRunActive;
    }

    public bool isFrenzyRunActive()
    {
        return FrenzyRunActive;
    }

    /// <summary>
    /// Callers test FocusMeterGlow before calling, since it is used here without a null check.
    /// </summary>
    private void ActivateFocusGlow()
    {
        FocusMeterGlow.SetActive(true);
        FeedbackManager.Instance.ShowFocusMaxEffect(GameManager.Instance.Shuyan.ShuyanTransform.position);

        if (InnerHealingButton && GameManager.Instance != null && GameManager.Instance.Shuyan != null
            && GameManager.Instance.Shuyan.InnerHealingPowerEnabled)
        {
            InnerHealingButton.SetActive(true);
        }

        if (IronSkinButton && GameManager.Instance != null && GameManager.Instance.Shuyan != null
            && GameManager.Instance.Shuyan.IronSkinPowerEnabled)
        {
            IronSkinButton.SetActive(true);
        }
    }

    private void ActivateFrenzyGlow()
    {
        FrenzyMeterGlow.SetActive(true);
        FeedbackManager.Instance.ShowFrenzyMaxEffect(GameManager.Instance.Shuyan.ShuyanTransform.position);

        if (KiFistButton && GameManager.Instance != null && GameManager.Instance.Shuyan != null
        && GameManager.Instance.Shuyan.KiFistPowerEnabled)
        {
            KiFistButton.SetActive(true);
        }
    }

    /// <summary>
    /// Turning off both glows also lets Update resume CheckFocus and CheckFrenzy.
    /// </summary>
    public void ResetGlows()
    {
        if (FrenzyMeterGlow) {
            FrenzyMeterGlow.SetActive(false);
        }
        if (FocusMeterGlow) {
            FocusMeterGlow.SetActive(false);
        }
        if (InnerHealingButton) {
            InnerHealingButton.SetActive(false);
        }

        if (EnergyStrikeButton)
        {
            EnergyStrikeButton.SetActive(false);
        }

        if (IronSkinButton) {
            IronSkinButton.SetActive(false);
        }

        if (KiFistButton) {
            KiFistButton.SetActive(false);
        }
    }

    public void InnerHealingButtonClicked()
    {
        if (AcceptButtonClick()) {

            //Set focus to 0
            GameManager.Instance.Shuyan.Focus = 0;
            // The glows are cleared before the power is announced, so Update starts watching for
            // the next fill again.
            ResetGlows();

            EventManager.Instance.SendEvent<MagicPressedEvent>(new MagicPressedEvent() {
                CurrentMagicType = Shuyan.ShuyanSpecialPowers.InnerHealing
            });

            GameManager.Instance.Shuyan.ActivateSpecialPower(Shuyan.ShuyanSpecialPowers.InnerHealing);
        }
    }

    public void EnergyStrikeButtonClicked()
    {
        if (AcceptButtonClick()) {

            //Set focus to 0
            GameManager.Instance.Shuyan.Focus = 0;
            ResetGlows();

            EventManager.Instance.SendEvent<MagicPressedEvent>(new MagicPressedEvent() {
                CurrentMagicType = Shuyan.ShuyanSpecialPowers.EnergyStrike
            });

            GameManager.Instance.Shuyan.ActivateSpecialPower(Shuyan.ShuyanSpecialPowers.EnergyStrike);
        }
    }

    public void IronSkinButtonClicked()
    {
        if (AcceptButtonClick()) {

            //Set focus to 0
            GameManager.Instance.Shuyan.Focus = 0;
            ResetGlows();

            EventManager.Instance.SendEvent<MagicPressedEvent>(new MagicPressedEvent() {
                CurrentMagicType = Shuyan.ShuyanSpecialPowers.SpiritShield
            });

            GameManager.Instance.Shuyan.ActivateSpecialPower(Shuyan.ShuyanSpecialPowers.SpiritShield);
        }
    }
	
	public void MagicButtonClicked(){
		if (AcceptButtonClick()) {
			
			// Picks the power from the fuller gauge, with ties going to Focus: Frenzy 100 and
			// Focus 40 gives KiFist, equal gauges give InnerHealing. If the chosen power is
			// disabled nothing happens, with no fallback to the other power.
			if(GameManager.Instance.Shuyan.Frenzy > GameManager.Instance.Shuyan.Focus) {
				if (GameManager.Instance.Shuyan.KiFistPowerEnabled) {
					//Set frenzy to 0
					GameManager.Instance.Shuyan.Frenzy = 0;
					ResetGlows();
					
					EventManager.Instance.SendEvent<MagicPressedEvent>(new MagicPressedEvent () {
						CurrentMagicType = Shuyan.ShuyanSpecialPowers.KiFist
					});
					
					GameManager.Instance.Shuyan.ActivateSpecialPower (Shuyan.ShuyanSpecialPowers.KiFist);
				}
			}
			//If the focus gauge is not lower than the frenzy gauge
			else{
				if(GameManager.Instance.Shuyan.InnerHealingPowerEnabled) {
					//Set focus to 0
					GameManager.Instance.Shuyan.Focus = 0;
					ResetGlows();
					
					EventManager.Instance.SendEvent<MagicPressedEvent>(new MagicPressedEvent () {
						CurrentMagicType = Shuyan.ShuyanSpecialPowers.InnerHealing
					});
					
					GameManager.Instance.Shuyan.ActivateSpecialPower (Shuyan.ShuyanSpecialPowers.InnerHealing);
				}
			}
		}
	}

    public void KiFistButtonClicked()
    {
        if (AcceptButtonClick())
        {
            //Set frenzy to 0
            GameManager.Instance.Shuyan.Frenzy = 0;
            ResetGlows();

            EventManager.Instance.SendEvent<MagicPressedEvent>(new MagicPressedEvent()
            {
                CurrentMagicType = Shuyan.ShuyanSpecialPowers.KiFist
            });

            GameManager.Instance.Shuyan.ActivateSpecialPower(Shuyan.ShuyanSpecialPowers.KiFist);
        }
    }

    public void ResourceButtonClicked()
    {
        // Needs both the button's interactable flag, toggled by EnableResourceButton and
        // DisableResourceButton, and the shared gate; key hints are hidden only when the click is
        // accepted.
        if (ResourceButton.interactable && AcceptButtonClick())
        {
            ResourceButtonUse();
            if (KeyHint) {
                KeyHint.active = false;
            }
            if (KeyHintSoft) {
                KeyHintSoft.active = false;
            }
            if (KeyHintHard) {
                KeyHintHard.active = false;
            }
        }
    }

    public void ResourceButtonPointerEnter()
    {
        if(KeyboardInput.Instance != null) {
            if (KeyHint) {
                // The meter hint shows the key bound to ActivateMeter; the soft and hard hints
                // both show the ActivateMagic key. A hint is shown only if it has a Text child to
                // fill.
                string key = KeyboardInput.Instance.GetKey("ActivateMeter");
                Text hintText = KeyHint.GetComponentInChildren<Text>();
                if (hintText) {
                    hintText.text = key;
                    KeyHint.active = true;
                } 
            }
            if (KeyHintSoft) {
                string key2 = KeyboardInput.Instance.GetKey("ActivateMagic");
                Text hintText2 = KeyHintSoft.GetComponentInChildren<Text>();
                if (hintText2) {
                    hintText2.text = key2;
                    KeyHintSoft.active = true;
                } 
            }
            if (KeyHintHard) {
                string key2 = KeyboardInput.Instance.GetKey("ActivateMagic");
                Text hintText2 = KeyHintHard.GetComponentInChildren<Text>();
                if (hintText2) {
                    hintText2.text = key2;
                    KeyHintHard.active = true;
                } 
            }
        }
    }

    public void ResourceButtonPointerExit()
    {
        if (KeyHint) {
            KeyHint.active = false;
        }
        if (KeyHintSoft) {
            KeyHintSoft.active = false;
        }
        if (KeyHintHard) {
            KeyHintHard.active = false;
        }
    }

    private void ResourceButtonUse()
    {
        // The pressed event is sent before any gauge is checked, so listeners hear it even if
        // neither gauge is still full.
        EventManager.Instance.SendEvent (ResourcePressedEvent);

        if (GameManager.Instance.GameMode == GameManager.GameModes.Focus) {

            // Focus is tested before Frenzy in both branches, so Focus decides if both are full.
            if (GameManager.Instance.Shuyan.Focus >= 100) {
                if (GameManager.Instance.Shuyan.PlayerType == Shuyan.PlayerTypes.Shuyan) {
                    StartFocusRun ();
                    FocusModeManager.Instance.StartTechnique (0); //Use 0 to say that the basic technique is played
                } else {
                    // Player types other than Shuyan spend a full Focus gauge on the spirit shield
                    // through IronSkinButtonClicked, which repeats the AcceptButtonClick test.
                    IronSkinButtonClicked ();
                }
            }
            else if (GameManager.Instance.Shuyan.Frenzy >= 100) {
                FocusModeManager.Instance.StartExposure (); //Start exposure technique
            }

        } else { //Shuyan Start soft or hard transition time
            if (GameManager.Instance.Shuyan.Focus >= 100) {

                if (GameManager.Instance.Shuyan.PlayerType == Shuyan.PlayerTypes.Shuyan) {

                    //Trigger animator ResourceUseAttack
                    if (FocusMeterAnimator && FocusMeterAnimator.gameObject.activeSelf) {
                        FocusMeterAnimator.SetTrigger (ResourceUseTriggerId);
                    }
                    
                    // Outside Focus mode a full Focus gauge is not zeroed here; the player's soft
                    // transition timer is started with FocusTransitionDuration instead.
                    GameManager.Instance.Shuyan.StartSoftTransitionTimer (FocusTransitionDuration);
                } else {
                    IronSkinButtonClicked ();
                }
            } 
            else if (GameManager.Instance.Shuyan.Frenzy >= 100) {

                //Trigger animator ResourceUseAttack
                if (FrenzyMeterAnimator && FrenzyMeterAnimator.gameObject.activeSelf) {
                    FrenzyMeterAnimator.SetTrigger (ResourceUseTriggerId);
                }
                
                GameManager.Instance.Shuyan.StartHardTransitionTimer (FrenzyTransitionDuration);
            }
        }
    }

    public void StartFocusRun()
    {
        AudioManager.Instance.PlaySfx(FocusAttackSound);   // AudioManager applies the effects volume
        AudioManager.Instance.PlaySfx(FocusLoopSound, 1f, true, 0.85f);

        Dictionary<string, object> eventMessages = new Dictionary<string, object>();
        // Analytics tag the focus run as Soft and the frenzy run as Hard, under one PowerActivated
        // event name.
        eventMessages.Add("type", "Soft");

        AnalyticsManager.Instance.LogEvent("PowerActivated", eventMessages);

        FocusRunActive = true;
        GameManager.Instance.Shuyan.Focus = 0;
        ResetGlows();
        ResourceExecuteEvent.CurrentResourceType = ResourceFullEvent.ResourceType.Focus;
        EventManager.Instance.SendEvent(ResourceExecuteEvent);
    }

    public void StopFocusRun()
    {
        if(FocusRunActive)
        {
            // Invoke finds DelayedFocusSound by name, so renaming that method breaks the delayed
            // end sound without a compile error. The 1.5 s delay is scheduled only when a run was
            // active, so repeated Stop calls queue no extra sounds.
            Invoke("DelayedFocusSound", 1.5f);
        }
        FocusRunActive = false;
    }

    private void DelayedFocusSound()
    {
        AudioManager.Instance.PlaySfx(FocusRunEnd);

        //Stop loop sound
        AudioManager.Instance.PlaySfx(FocusLoopSound, 1f, false, 1.0f);
    }

    public void StartFrenzyRun()
    {
        AudioManager.Instance.PlaySfx(FrenzyAttackSound);

        Dictionary<string, object> eventMessages = new Dictionary<string, object>();
        eventMessages.Add("type", "Hard");

        AnalyticsManager.Instance.LogEvent("PowerActivated", eventMessages);

        FrenzyRunActive = true;
        GameManager.Instance.Shuyan.Frenzy = 0;
        ResetGlows();
        ResourceExecuteEvent.CurrentResourceType = ResourceFullEvent.ResourceType.Frenzy;
        EventManager.Instance.SendEvent(ResourceExecuteEvent);
    }

    public void StopFrenzyRun()
    {
        // Unlike StopFocusRun, no end sound is scheduled.
        FrenzyRunActive = false;
    }

    private void SpendFrenzy()
    {
        NextFrenzySpendTime = Time.timeSinceLevelLoad + 0.1f;

        float FrenzyDownValue = -FrenzyDownRate;

        if(GameManager.Instance != null && GameManager.Instance.Shuyan != null) {
            GameManager.Instance.Shuyan.AddToFrenzy(FrenzyDownValue);
        }
    }

    float GetAdjustedValue(float CurrentValue, float CurrentMinValue, float CurrentMaxValue, 
                                            float NewMinValue, float NewMaxValue)
    {
        // A zero maximum is treated as 100; with a 0 minimum this keeps the divisor nonzero.
        if(CurrentMaxValue == 0) {
            CurrentMaxValue = 100; //Avoid divide by zero.
        }
        // Linear remap: the offset from the old minimum is scaled by the ratio of the two ranges
        // and added to the new minimum. Example: 25 on 0–100 onto 23–77 gives 23 + 25 × 54 / 100 =
        // 36.5. Values past 100 map past 77, since nothing clamps.
        return NewMinValue + (CurrentValue - CurrentMinValue) * (NewMaxValue - NewMinValue) / (CurrentMaxValue - CurrentMinValue);
    }
}
