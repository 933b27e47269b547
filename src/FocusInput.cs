/*
 * Reads presses, holds and swipes in focus mode and passes them to FocusInterfaceManager, treating
 * them as attacks or blocks according to ActionType. OnPointerDown records the press and sets
 * ScreenTaped. Update then decides each frame, using scaled time, whether the press is a swipe, a
 * tap or a held block, and OnPointerUp settles presses still undecided. A right mouse button
 * always acts as a block, whatever ActionType says.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class FocusInput : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IDragHandler
{
	public enum ActionTypes
	{
		Attacks,
		Blocks
	}

	public ActionTypes ActionType;

	private bool ScreenTaped;

	private float TapTimer;

	private float SwipeThreshold = 0.15f;

	private float SwipeLength = Screen.height * 0.12f;

	private Vector2 PressPosition;

	private Vector2 CurrentPosition;

	public void OnEnable()
	{
		// Clears any press left over from before the component was disabled.
		ScreenTaped = false;
		TapTimer = 0f;
	}

	private void Update()
	{
		if (!ScreenTaped)
		{
			return;
		}
		TapTimer += Time.deltaTime;
		switch (ActionType)
		{
		case ActionTypes.Attacks:
			if (IsSwipe())
			{
				ScreenTaped = false;
				Singleton<FocusInterfaceManager>.Instance.ScreenSwiped(SwipeAngle());
				Singleton<FocusInterfaceManager>.Instance.FocusBlockHold(false, false, CurrentPosition);
			}
			else if (TapTimer > SwipeThreshold)
			{
				// In attack mode a press held past 0.15 s without swiping counts as a click at
				// once; releasing sooner sends the click from OnPointerUp.
				ScreenTaped = false;
				Singleton<FocusInterfaceManager>.Instance.ScreenClicked(IsTapHigh(), CurrentPosition, false);
			}
			break;
		case ActionTypes.Blocks:
			if (IsSwipe())
			{
				// The block hold ends only if FocusInterfaceManager accepts the swipe; otherwise
				// the press stays active.
				if (Singleton<FocusInterfaceManager>.Instance.ScreenSwiped(SwipeAngle()))
				{
					Singleton<FocusInterfaceManager>.Instance.FocusBlockHold(false, false, CurrentPosition);
					ScreenTaped = false;
				}
			}
			else
			{
				Singleton<FocusInterfaceManager>.Instance.FocusBlockHold(true, IsTapHigh(), CurrentPosition);
			}
			break;
		}
	}

	private bool IsSwipe()
	{
		return Vector2.Distance(PressPosition, CurrentPosition) > SwipeLength && TapTimer < SwipeThreshold;
	}

	private float SwipeAngle()
	{
		Vector2 swipe = CurrentPosition - PressPosition;
		float angle = Mathf.Atan2(swipe.y, swipe.x) * Mathf.Rad2Deg;
		// Shifted by 180: a right swipe gives 180, up gives 270, down gives 90 and left gives 360.
		return angle + 180f;
	}

	private bool IsTapHigh()
	{
		// Upper half of the screen: on a 1080-pixel-high screen, y above 540.
		return CurrentPosition.y > (float)Screen.height * 0.5f;
	}

	public void OnPointerDown(PointerEventData eventData)
	{
		PressPosition = eventData.pressPosition;
		CurrentPosition = PressPosition;
		if (Input.GetMouseButton(1))
		{
			Singleton<FocusInterfaceManager>.Instance.FocusBlockHold(true, IsTapHigh(), CurrentPosition);
			Singleton<FocusInterfaceManager>.Instance.FocusBlockClicked(IsTapHigh(), CurrentPosition);
			return;
		}
		if (ActionType == ActionTypes.Blocks)
		{
			Singleton<FocusInterfaceManager>.Instance.FocusBlockClicked(IsTapHigh(), CurrentPosition);
		}
		ScreenTaped = true;
	}

	public void OnPointerUp(PointerEventData eventData)
	{
		if (Input.GetMouseButtonUp(1))
		{
			Singleton<FocusInterfaceManager>.Instance.FocusBlockHold(false, false, CurrentPosition);
			return;
		}
		if (ScreenTaped)
		{
			switch (ActionType)
			{
			case ActionTypes.Attacks:
				Singleton<FocusInterfaceManager>.Instance.ScreenClicked(IsTapHigh(), CurrentPosition, false);
				break;
			case ActionTypes.Blocks:
				Singleton<FocusInterfaceManager>.Instance.FocusBlockHold(false, false, CurrentPosition);
				break;
			}
		}
		ScreenTaped = false;
		TapTimer = 0f;
	}

	public void OnDrag(PointerEventData eventData)
	{
		CurrentPosition = eventData.position;
		if (Input.GetMouseButton(1))
		{
			Singleton<FocusInterfaceManager>.Instance.FocusBlockHold(true, IsTapHigh(), CurrentPosition);
		}
	}
}
