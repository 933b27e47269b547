/*
 * Filters player input in focus mode and relays it to Shuyan's FocusController through
 * GameManager. Every handler first checks the master ControlEnabled flag, and some also check a
 * per-action flag; a blocked input returns with no side effect. Attack taps and block clicks also
 * broadcast a PlayerFocusInput event through EventManager before calling the controller, reusing
 * one event object created in Awake. Most swipe, tap and circle handlers choose technique or
 * UI-element callbacks from FocusController.InSequence.
 */
using UnityEngine;

public class FocusInputManager : Singleton<FocusInputManager>
{
	/// <summary>
	/// A single instance is sent for every input, so its PlayerInput always holds only the latest
	/// value.
	/// </summary>
	private Events.PlayerFocusInput focusInputEvent;
	
	public bool ControlEnabled = true;
	
	/// <summary>
	/// These per-action flags are internal, so only code in the same assembly can toggle them. Each
	/// flag gates only the handlers that check it.
	/// </summary>
	internal bool BlockHighEnabled = true;
	
	internal bool BlockLowEnabled = true;
	
	internal bool AttackHighEnabled = true;
	
	internal bool AttackLowEnabled = true;
	
	internal bool GreetEnabled = true;
	
	internal bool GreetCounterEnabled = true;
	
	internal bool DodgeEnabled = true;
	
	// Use this for initialization
	protected override void Awake ()
	{
		base.Awake ();		
		
		// Must exist before any handler runs, because the handlers write PlayerInput into it
		// without a null check.
		focusInputEvent = new Events.PlayerFocusInput();	
	}
	
	void Start ()
	{
	}
	
	#region EyesFocus Controls
	
	internal void TopScreenClicked(bool IsHeavy)
	{
		if(!ControlEnabled || !AttackHighEnabled) return;
		
		focusInputEvent.PlayerInput = Events.PlayerFocusInput.FocusInput.AttackHigh;
		Events.EventManager.Instance.SendEvent<Events.PlayerFocusInput>(focusInputEvent);
		// true marks the top half of the screen. IsHeavy passes through unchanged.
		Singleton<GameManager>.Instance.Shuyan.FocusController.ScreenTapped(true, IsHeavy);
	}
	
	internal void BottomScreenClicked(bool IsHeavy)
	{
		if(!ControlEnabled || !AttackLowEnabled) return;
		
		focusInputEvent.PlayerInput = Events.PlayerFocusInput.FocusInput.AttackLow;
		Events.EventManager.Instance.SendEvent<Events.PlayerFocusInput>(focusInputEvent);
		Singleton<GameManager>.Instance.Shuyan.FocusController.ScreenTapped(false, IsHeavy);
	}
	
	internal bool ScreenSwiped(float Angle)
	{
		if(!ControlEnabled || !GreetEnabled) return false;
		
		// Returns the controller's result, or false when blocked. GreetCounterEnabled is passed
		// along rather than checked here.
		return Singleton<GameManager>.Instance.Shuyan.FocusController.ScreenSwiped(Angle, GreetCounterEnabled);
	}
	
	#endregion
	
	internal void FocusBlockClicked(bool isHigh)
	{
		if(!ControlEnabled) return;
		
		// && binds tighter than ||, so this rejects a high block when high is disabled or a low
		// block when low is disabled. For example, isHigh false with BlockLowEnabled false returns
		// early.
		if(isHigh && !BlockHighEnabled || !isHigh && !BlockLowEnabled)
		{
			return;
		}
		
		focusInputEvent.PlayerInput = (isHigh) ? Events.PlayerFocusInput.FocusInput.BlockHigh : Events.PlayerFocusInput.FocusInput.BlockLow;
		Events.EventManager.Instance.SendEvent<Events.PlayerFocusInput>(focusInputEvent);
		
		Singleton<GameManager>.Instance.Shuyan.FocusController.FocusBlockClicked(isHigh);
	}
	
	internal void FocusBlockHold(bool BlockActive, bool isHigh)
	{
		if(!ControlEnabled) return;
		
		// Only starting a hold is checked per side. A release (BlockActive false) always goes
		// through while ControlEnabled, so a block can still end after its side is disabled.
		if(BlockActive)
		{
			if(isHigh && !BlockHighEnabled || !isHigh && !BlockLowEnabled)
			{
				return;
			}
		}
		
		Singleton<GameManager>.Instance.Shuyan.FocusController.FocusBlockHold(BlockActive, isHigh);
	}
	
	#region HardSoft Mode Controls
	internal void SwipeArrowSuccess()
	{
		if(!ControlEnabled) return;
		
		// During a technique sequence, success counts toward the technique; otherwise it resolves
		// the current UI element. The tap and multi-circle handlers below follow the same rule.
		if(Singleton<GameManager>.Instance.Shuyan.FocusController.InSequence)
		{
			Singleton<GameManager>.Instance.Shuyan.FocusController.TechniqueAttackSuccess();
		}
		else
		{
			Singleton<GameManager>.Instance.Shuyan.FocusController.UIElementSuccess();
		}
	}
	
	internal void SwipeArrowFail()
	{
		if(!ControlEnabled) return;
		
		if(Singleton<GameManager>.Instance.Shuyan.FocusController.InSequence)
		{
			Singleton<GameManager>.Instance.Shuyan.FocusController.TechniqueAttackFail();
		}
		else
		{
			Singleton<GameManager>.Instance.Shuyan.FocusController.UIElementFail();
		}
	}
	
	internal void TapCircleClicked()
	{
		if(!ControlEnabled) return;
		
		if(Singleton<GameManager>.Instance.Shuyan.FocusController.InSequence)
		{
			Singleton<GameManager>.Instance.Shuyan.FocusController.TechniqueAttackSuccess();
		}
		else
		{
			Singleton<GameManager>.Instance.Shuyan.FocusController.UIElementSuccess();
		}
	}
	
	internal void TapCircleFail()
	{
		if(!ControlEnabled) return;
		
		if(Singleton<GameManager>.Instance.Shuyan.FocusController.InSequence)
		{
			Singleton<GameManager>.Instance.Shuyan.FocusController.TechniqueAttackFail();
		}
		else
		{
			Singleton<GameManager>.Instance.Shuyan.FocusController.UIElementFail();
		}
	}
	
	internal void MultiTapCircleSuccess()
	{
		if(!ControlEnabled) return;
		
		// Multi-tap results skip the InSequence check and always go to the technique callbacks.
		Singleton<GameManager>.Instance.Shuyan.FocusController.TechniqueAttackSuccess();
	}
	
	internal void MultiTapCircleFail()
	{
		if(!ControlEnabled) return;
		
		Singleton<GameManager>.Instance.Shuyan.FocusController.TechniqueAttackFail();
	}
	
	internal void MultiCircleSuccess()
	{
		if(!ControlEnabled) return;
		
		if(Singleton<GameManager>.Instance.Shuyan.FocusController.InSequence)
		{
			Singleton<GameManager>.Instance.Shuyan.FocusController.TechniqueAttackSuccess();
		}
		else
		{
			Singleton<GameManager>.Instance.Shuyan.FocusController.UIElementSuccess();
		}
	}
	
	internal void MultiCircleFail()
	{
		if(!ControlEnabled) return;
		
		if(Singleton<GameManager>.Instance.Shuyan.FocusController.InSequence)
		{
			Singleton<GameManager>.Instance.Shuyan.FocusController.TechniqueAttackFail();
		}
		else
		{
			Singleton<GameManager>.Instance.Shuyan.FocusController.UIElementFail();
		}
	}
	
	internal void SetTechniqueAnimationSpeed(float AnimationSpeed)
	{
		if(!ControlEnabled) return;
		
		// The speed is forwarded only while ControlEnabled.
		Singleton<GameManager>.Instance.Shuyan.FocusController.SetTechniqueAnimationSpeed(AnimationSpeed);
	}
	
	internal void FocusDodge(bool isJump)
	{
		// isJump passes through unchanged. DodgeEnabled blocks both dodge forms.
		if(!ControlEnabled || !DodgeEnabled) return;
		
		Singleton<GameManager>.Instance.Shuyan.FocusController.FocusDodge(isJump);
	}
	#endregion
	
}
