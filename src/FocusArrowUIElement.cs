/*
 * Shows a hard or soft arrow at a given angle while slowing game time, and judges whether the
 * player swipes along it. ShowArrow picks the image and starts a deadline. Pointer events record
 * the press and drag positions, and Update checks for a swipe and fades the arrow. Unless Infinite
 * is set, Update also reports failure to FocusInterfaceManager once the deadline passes. ShowArrow
 * has to run before Update, since Update reads the arrow image it assigns.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class FocusArrowUIElement : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IDragHandler
{
	public Image HardArrowImage;

	public Image SoftArrowImage;

	public bool Infinite;

	private Image ArrowImage;

	private float ArrowAngle;

	private float ArrowDisappearTime;

	private float ArrowDuration = 1.3f;

	private bool ScreenTaped;

	private float SwipeResetTime;

	private float SwipeLimitTime = 0.6f;

	/// <summary>
	/// A swipe must travel more than a quarter of the screen height.
	/// </summary>
	private float SwipeRange = Screen.height * .25f;

	private Vector2 PressPosition;

	private Vector2 CurrentPosition;

	private float FadeOutSpeed = 0.15f;

	#region Unity_Calls

	private void Update ()
	{
		if (ScreenTaped) {
			CheckSwipe ();
		}
		if (!Infinite) {
			if (GameManager.IsPaused) {
				// While paused, the deadline moves forward by real elapsed time, so pause time
				// does not count against the player.
				if (ArrowDisappearTime > 0f)
					ArrowDisappearTime += Time.unscaledDeltaTime;
			} else {
				// Fade speed grows 2.5% per unpaused frame, so starting from 0.04 it passes 0.4
				// after about 94 frames.
				FadeOutSpeed = FadeOutSpeed * 1.025f;
				Color32 TempColor = ArrowImage.color;
				TempColor.a = (byte)Mathf.Lerp (TempColor.a, 0f, Time.unscaledDeltaTime * FadeOutSpeed);
				ArrowImage.color = TempColor;
			}
			if (ArrowDisappearTime > 0f && ArrowDisappearTime < Time.unscaledTime) {
				// Cleared before reporting, so failure fires once per arrow.
				ArrowDisappearTime = 0f;
				Singleton<FocusInterfaceManager>.Instance.SwipeArrowFail ();
			}
		}
	}
	#endregion
	
	#region Private_Functions

	private void InitializeArrow ()
	{
		ArrowDisappearTime = Time.unscaledTime + ArrowDuration;
		ScreenTaped = false;
		Color32 TempColor = ArrowImage.color;
		TempColor.a = 255;
		ArrowImage.color = TempColor;
		FadeOutSpeed = 0.04f;
	}

	private void CheckSwipe ()
	{
		if (IsSwipe ()) {
			ScreenTaped = false;
			// Within 20 degrees of the arrow angle counts as success. A swipe in another direction
			// only ends this swipe and reports nothing.
			if (Mathf.Abs (Mathf.DeltaAngle (SwipeAngle (), ArrowAngle)) < 20f) {
				Singleton<FocusInterfaceManager>.Instance.SwipeArrowSuccess ();
			}
		}
	}

	private bool IsSwipe ()
	{
		return Vector2.Distance (PressPosition, CurrentPosition) > SwipeRange && SwipeResetTime > Time.unscaledTime;
	}

	private float SwipeAngle ()
	{
		var delta = CurrentPosition - PressPosition;
		var angle = Mathf.Atan2 (delta.y, delta.x) * Mathf.Rad2Deg;
		// Adding 180 flips the measured direction. A rightward swipe, delta (1,0), gives 180; a
		// leftward one gives 360, which DeltaAngle treats as 0, so an arrow at angle 0 expects a
		// leftward swipe.
		angle += 180;
		return angle;
	}
	#endregion
	
	#region Public_Functions

	public void ShowArrow (float Angle, float Duration, bool isHard)
	{
		if (!Infinite) {
			// Time scale drops to 0.005 for timed arrows and 0 for infinite ones. All timing here
			// uses unscaled time, so the deadline still runs.
			Singleton<TimeManager>.Instance.SetTimeScale (0.005f);
		} else {
			Singleton<TimeManager>.Instance.SetTimeScale (0f);
		}

		if (isHard) {
			SoftArrowImage.gameObject.SetActive (false);
			HardArrowImage.gameObject.SetActive (true);
			ArrowImage = HardArrowImage;
		} else {
			SoftArrowImage.gameObject.SetActive (true);
			HardArrowImage.gameObject.SetActive (false);
			ArrowImage = SoftArrowImage;
		}
		ArrowAngle = Angle;
		ArrowDuration = Duration;
		InitializeArrow ();
		transform.rotation = Quaternion.Euler (0f, 0f, Angle);
	}

	public void OnPointerDown (PointerEventData eventData)
	{
		PressPosition = eventData.pressPosition;
		CurrentPosition = PressPosition;
		// The swipe must cover SwipeRange within SwipeLimitTime (0.6 s) of the press.
		SwipeResetTime = Time.unscaledTime + SwipeLimitTime;
		ScreenTaped = true;
	}

	public void OnPointerUp (PointerEventData eventData)
	{
		ScreenTaped = false;
		SwipeResetTime = 0f;
	}

	public void OnDrag (PointerEventData eventData)
	{
		CurrentPosition = eventData.position;
	}
	#endregion
}
