/*
 * Drives a floating joystick that moves the character and can trigger a combat roll. A press
 * places the stick unless input is locked, drags only record the pointer, and while a finger is
 * down Update turns the offset into heading and run speed. A quick flick just after the press
 * rolls instead of running, and visibility fades through a CanvasGroup alpha coroutine.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ArenaJoystickInput : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IDragHandler
{
	public GameObject parentToToggle;
	public GameObject moveNRollObject;
	public Image joystickReticule;
	RectTransform joystickBackground;
	public bool lockedInput;
	Vector3 defaultPosition;

	bool tap;
	/// <summary>
	/// rollTimer holds the time the roll window closes, not an elapsed time; zero keeps the window
	/// closed.
	/// </summary>
	float rollTimer, rollThreshold = 0.165f;
	Vector2 currentPointerPos;

	float joystickClampWidth;

    public float maxAlpha = 1f;
    public float minAlpha = 0.3f;
	CanvasGroup canvasGroup;
	IEnumerator toggleCoroutine;
	bool showInput;

	void Start()
	{
		if (moveNRollObject) {
			joystickBackground = moveNRollObject.GetComponent<RectTransform>();
			canvasGroup = moveNRollObject.GetComponent<CanvasGroup>();
		}

		if (joystickReticule)
			defaultPosition = joystickReticule.rectTransform.position;

		// Drag limit: background width scaled by screen height over 768, times 0.45. Example:
		// width 200 on a 1536-high screen gives 200 × 2 × 0.45 = 180.
		joystickClampWidth = joystickBackground.rect.width * (Screen.height / 768f) * 0.45f;

		toggleCoroutine = ShowInputVisible(0);
		// Options applied before Start (canvasGroup was not yet set) take effect now.
		ToggleVisibility(showInput);
    }

    // Update is called once per frame
    void Update()
    {
		if (tap) {
			Vector2 drag = currentPointerPos - (Vector2) defaultPosition;
			// The -angle + 90 used below turns this counterclockwise-from-right angle into a
			// clockwise-from-up heading: straight up gives 90, so heading 0; right gives 0, so
			// heading 90.
			float angle = Mathf.Atan2(drag.y, drag.x) * Mathf.Rad2Deg;
			float dist = Vector2.Distance(currentPointerPos, defaultPosition);
			dist = Mathf.Clamp(dist, 0, joystickClampWidth);

			// True only within 0.165 seconds of the press. A drag past 70% of the limit (126 of
			// 180) rolls, and zeroing rollTimer closes the window, so a press rolls at most once
			// and then runs.
			if (rollTimer > Time.timeSinceLevelLoad) {
				// Roll in stick direction
				if (dist > joystickClampWidth * 0.7f) {
					ArenaInterfaceManager.Instance.SetRunSpeed (0);
					ArenaInterfaceManager.Instance.CombatRollClicked (-angle + 90);

					// Reset timer until next roll is called
					rollTimer = 0;
				}
				else {
					// Set reticule to current Pos
					joystickReticule.rectTransform.position = currentPointerPos;
				}
			}
			// Run
			else {
				// Set run speed based on distance to center
				Vector2 clamper = defaultPosition + Vector3.ClampMagnitude(currentPointerPos - (Vector2) defaultPosition, joystickClampWidth);
				joystickReticule.rectTransform.position = clamper;
				float speed = 0;
				// Drags inside 10% of the limit keep speed 0 and the current facing. Beyond that,
				// speed scales up to 4.2: with a limit of 180, a 90-unit drag gives 2.1.
				if (dist > joystickClampWidth * 0.1f) {
					ArenaInterfaceManager.Instance.SetRotation(-angle + 90, false);
					speed = Mathf.Lerp (0, 4.2f, Mathf.InverseLerp (0, joystickClampWidth, dist));
				}
				ArenaInterfaceManager.Instance.SetRunSpeed(speed);
			}
		}
    }

    void OnEnable()
    {
        ArenaInterfaceManager.Instance.SetInputType(ArenaInputManager.InputTypes.Joystick);
    }

	public void SetJoystickInput (bool shouldLock, bool shouldShow)
	{
		showInput = shouldShow;
		ToggleInput (shouldLock);
	}

	void ToggleInput (bool isOn)
	{
		// The parent ends up active exactly when isOn equals lockedInput.
		if (lockedInput)
		{
			parentToToggle.SetActive(isOn);
		}
		else
		{
			parentToToggle.SetActive(!isOn);
		}
		ToggleVisibility (showInput);
	}

	void ToggleVisibility (bool isOn)
	{
		// Skipped while a finger is down, so a held stick is not faded; the running fade is
		// stopped first so two fades never compete for alpha.
		if (canvasGroup && !tap && parentToToggle.activeSelf) {
			StopCoroutine (toggleCoroutine);
			if (isOn)
				toggleCoroutine = ShowInputVisible (maxAlpha);
			else
				toggleCoroutine = ShowInputVisible (minAlpha);
			if (gameObject.activeInHierarchy)
				StartCoroutine (toggleCoroutine);
		}
	}


	IEnumerator ReturnToDefaultPosition ()
	{
		while (Vector2.Distance (joystickReticule.rectTransform.position, defaultPosition) > 5)
		{
			joystickReticule.rectTransform.position = Vector2.Lerp (joystickReticule.rectTransform.position, defaultPosition, Time.deltaTime * 30);
			yield return new WaitForEndOfFrame();
		}
		joystickReticule.rectTransform.position = defaultPosition;
	}

	IEnumerator ShowInputVisible(float targetAlpha)
	{
		while (Mathf.Abs (canvasGroup.alpha - targetAlpha) > 0.1f)
		{
			canvasGroup.alpha = Mathf.Lerp (canvasGroup.alpha, targetAlpha, Time.deltaTime * 10);
			yield return null;
		}
		canvasGroup.alpha = targetAlpha;
	}

	public void OnPointerDown(PointerEventData eventData)
	{
		if (moveNRollObject && !lockedInput) {
			moveNRollObject.transform.position = eventData.pressPosition;
			moveNRollObject.SetActive(true);
		}

		if (!lockedInput)
			defaultPosition = eventData.pressPosition;

		currentPointerPos = eventData.pressPosition;
		joystickReticule.rectTransform.position = eventData.pressPosition;
		rollTimer = Time.timeSinceLevelLoad + rollThreshold;
		// Called before tap is set, because ToggleVisibility does nothing while tap is true.
		if (!showInput)
			ToggleVisibility (true);

		tap = true;
	}

	public void OnPointerUp(PointerEventData eventData)
	{
		// Cleared first for the same reason, so the fade-out below is not skipped.
		tap = false;
		ArenaInterfaceManager.Instance.SetRunSpeed(0);

		if (moveNRollObject) {
			// Fade out or return reticle to default position
			if (showInput) {
				StartCoroutine(ReturnToDefaultPosition());
			} else {
				ToggleVisibility (false);
				joystickReticule.rectTransform.position = defaultPosition;
			}
		}
	}

	public void OnDrag(PointerEventData eventData)
	{
		currentPointerPos = eventData.position;
    }
}
