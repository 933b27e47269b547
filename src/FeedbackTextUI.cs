/*
 * Pops up a text label. ShowText sets the text and optional colors and makes the canvas group
 * opaque. It then either fires the Animator's Trigger parameter or, when there is no Animator,
 * runs a coroutine that pulses the label's scale along a curve and fades the group out. The
 * overloads all funnel into ShowText(string), which stops any running coroutine first, so repeated
 * calls restart the effect. Start records the label's resting scale and builds a default curve
 * when none is set.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using DG.Tweening;

public class FeedbackTextUI : MonoBehaviour
{
	public CanvasGroup canvasGroup;
	public Text animatedTextObject;
	public AnimationCurve animateScaleCurve;
	[Tooltip ("Increases the animated text object scale by this amount")]
	public float scaleIncreaseAmount = 2f;

	/// <summary>
	/// Transform of the scale animation object
	/// </summary>
	private RectTransform animatedObjectRectTransform;
	private Vector2 initialScale = Vector2.zero;
	private IEnumerator showTextCoroutine;
	private Animator animator;
	private Outline animatedTextOutline;
	/// <summary>
	/// Hashed once so SetTrigger avoids a string lookup on each call.
	/// </summary>
	private int feedbackTriggerId = Animator.StringToHash ("Trigger");


	private void Awake ()
	{
		// get references
		if (animatedTextObject) {
			animatedObjectRectTransform = animatedTextObject.GetComponent<RectTransform> ();
			animatedTextOutline = animatedTextObject.GetComponent<Outline> ();
		}
		animator = GetComponent<Animator> ();
	}

	private void Start ()
	{
		if (canvasGroup) {
			canvasGroup.alpha = 0.0f;
		}
		if (animator != null) {
			// disable the animator at the start, so that start parameters are not overridden
			animator.enabled = false;
		}
		// Assigned here so OnDisable and the first ShowText have an instance to stop.
		showTextCoroutine = ShowTextUI ();
		if (animatedObjectRectTransform) {
			initialScale = animatedObjectRectTransform.localScale;
		}
		// create a curve if it doesnt exist
		if (animateScaleCurve.length == 0) {
			CreateScaleCurve ();
		}
	}

	private void OnDisable ()
	{
		if (canvasGroup) {
			canvasGroup.alpha = 0.0f;
		}
		if (showTextCoroutine != null) {
			StopCoroutine (showTextCoroutine);
		}
	}

	#region PUBLIC_FUNCTIONS
	/// <summary>
	/// Shows the text.
	/// </summary>
	public void ShowText ()
	{
		ShowText (animatedTextObject.text);
	}

	/// <summary>
	/// Shows that text.
	/// </summary>
	/// <param name="displayText">Display text.</param>
	/// <param name="textColor">Text color.</param>
	public void ShowText (string displayText, Color32 textColor)
	{
		if (animatedTextOutline) {
			// Keeps the current outline color and changes only the text color.
			ShowText (displayText, textColor, (Color32)animatedTextOutline.effectColor);
		} else {
			if (animatedTextObject) {
				animatedTextObject.color = textColor;
			}
			ShowText (displayText);
		}
	}

	/// <summary>
	/// Shows the text.
	/// </summary>
	/// <param name="displayText">Display text.</param>
	/// <param name="textColor">Text color.</param>
	/// <param name="outlineColor">Outline color.</param>
	public void ShowText (string displayText, Color32 textColor, Color32 outlineColor)
	{
		if (animatedTextObject) {
			animatedTextObject.color = textColor;
		}
		if (animatedTextOutline) {
			animatedTextOutline.effectColor = outlineColor;
		}
		ShowText (displayText);
	}

	/// <summary>
	/// Shows the text.
	/// </summary>
	/// <param name="displayText">Display text.</param>
	public void ShowText (string displayText)
	{
		// Unity cannot start a coroutine on an inactive GameObject, so calls made while it is
		// hidden are dropped.
		if (!gameObject.activeInHierarchy) {
			return;
		}
		if (showTextCoroutine != null) {
			StopCoroutine (showTextCoroutine);
		}
		if (animatedTextObject) { 
			// The concatenation turns a null argument into an empty string.
			animatedTextObject.text = string.Empty + displayText;
		}
		if (canvasGroup) {
			canvasGroup.alpha = 1;
		}
		if (animator != null) {
			animator.enabled = true;
			animator.SetTrigger (feedbackTriggerId);
		} else {
			if (animatedObjectRectTransform) {
				// Restores the resting scale in case a previous pulse was stopped midway.
				animatedObjectRectTransform.localScale = initialScale;
			}
			showTextCoroutine = ShowTextUI ();
			StartCoroutine (showTextCoroutine);
		}
	}
	#endregion

	private IEnumerator ShowTextUI ()
	{
		if (animateScaleCurve.length > 0 && animatedObjectRectTransform) {
			// animate scale
			float timer = 0.0f;
			// timer advances at ten times real elapsed time, so the pulse lasts about 0.1 seconds
			// and ignores Time.timeScale. Scale is the resting scale plus the curve value, for
			// example +2 at the midpoint of the default curve.
			while (timer <= 1.0f) {
				float curveValue = animateScaleCurve.Evaluate (timer);
				animatedObjectRectTransform.localScale = new Vector2 (initialScale.x + curveValue, initialScale.y + curveValue);
				timer += Time.unscaledDeltaTime * 10.0f;
				yield return null;
			}
			animatedObjectRectTransform.localScale = initialScale;
		}
		// fade out
		yield return new WaitForSeconds (0.5f);

		// After a half-second wait in scaled time, alpha moves a fraction unscaledDeltaTime*5
		// toward 0 each frame (about 8% at 60 fps). Once it drops below 0.1 it snaps to 0.
		while (canvasGroup && canvasGroup.alpha > 0.1f) {
			canvasGroup.alpha = Mathf.Lerp (canvasGroup.alpha, 0.0f, Time.unscaledDeltaTime * 5.0f);
			yield return null;
		}
		if (canvasGroup) {
			canvasGroup.alpha = 0.0f;
		}
	}

	private void CreateScaleCurve ()
	{
		// Zero at both ends and scaleIncreaseAmount at half time, so the label grows and returns
		// to its resting size.
		animateScaleCurve = new AnimationCurve 
		(new Keyframe (0, 0), 
			                                      
			new Keyframe (0.5f, scaleIncreaseAmount),
			                                      
			new Keyframe (1, 0)
		);
		animateScaleCurve.SmoothTangents (0, 1.0f);
		animateScaleCurve.SmoothTangents (animateScaleCurve.length - 1, 1.0f);
	}
}
