/*
 * Builds a high/low letter string from successive FocusAttackMove hits. From the third hit of a
 * sequence on, it shows a row of icons for the first configured combo whose first three letters
 * match that string. ShowComboUI is the entry point: ComboNo 1 clears state through ResetUI, and
 * later hits append a letter and pass through EvaluateAttack, GetPotentialCombo and ShowUI. ShowUI
 * sets a one-second timer that Update waits out before fading the canvas group, and when the alpha
 * reaches zero ResetUI clears the string, the chosen combo and every icon. Localized combo names
 * are looked up in Start and, from the fifth hit on, passed to analytics and the FeedbackManager.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class FeedbackComboUI : MonoBehaviour
{
	/// <summary>
	/// Combos.
	/// In order from highest priority to lowest priority
	/// </summary>
	public string[] combos;
	/// <summary>
	/// Names to display for each combo
	/// corresponds to indexes in combos
	/// </summary>
	[HideInInspector]
	public string[] comboNames;
	/// <summary>
	/// Indexed in parallel with comboPerformedObjs and comboNotPerformedObjs: slot i shows letter i
	/// of the chosen combo, rotated 180 degrees for H.
	/// </summary>
	public Image[] comboImages;
	public GameObject[] comboPerformedObjs;
	public GameObject[] comboNotPerformedObjs;
	public float displayTime = 1.0f;
	/// <summary>
	/// Seconds for the alpha to fall from 1 to 0 once the display timer has passed. Update
	/// subtracts Time.deltaTime / fadeOutTime each frame, so 0.5 fades out in half a second.
	/// </summary>
	public float fadeOutTime = 0.5f;
	public CanvasGroup canvasGroup;

	// private fields
	private string currentCombo = string.Empty;
	/// <summary>
	/// Locked once found: later hits in the same sequence keep this combo until ResetUI clears it,
	/// even if their letters differ.
	/// </summary>
	private string potentialCombo = string.Empty;
	/// <summary>
	/// -1 means no combo chosen; otherwise it is the index into both combos and comboNames.
	/// </summary>
	private int potentialComboIndex = -1;
	private int currentAttackNo = 0;
	/// <summary>
	/// Time.time after which Update starts the fade.
	/// </summary>
	private float timer;
	private bool uiVisible;

	#region UNITY_CALLS
	private void Awake ()
	{
		// These checks only log, and Awake carries on; later methods null-check the arrays
		// themselves.
		if (combos == null || (combos != null && combos.Length == 0)) {
			Debug.LogError ("combos cannot be null or empty");
		}
		if (comboImages == null || (comboImages != null && comboImages.Length == 0)) {
			Debug.LogError ("comboImages cannot be null or empty");
		}
		if (comboPerformedObjs == null || (comboPerformedObjs != null && comboPerformedObjs.Length == 0)) {
			Debug.LogError ("comboPerformedObjs cannot be null or empty");
		}
		if (comboNotPerformedObjs == null || (comboNotPerformedObjs != null && comboNotPerformedObjs.Length == 0)) {
			Debug.LogError ("comboNotPerformedObjs cannot be null or empty");
		}
		// canvas group
		if (canvasGroup == null) {
			// Falls back to a CanvasGroup on this object. Without one the icons still toggle, but
			// Update never fades them or resets.
			canvasGroup = GetComponent<CanvasGroup> ();
		}
		if (canvasGroup) {
			canvasGroup.alpha = 0.0f;
		}
		// Stretches the performed and not-performed overlays, then hides everything. OnEnable
		// resets again, so re-enabling this object starts from an empty sequence.
		InitializeComboObjs ();
		ResetUI ();
	}

	private void Start ()
	{
		FetchLocalizedComboNames ();
	}

	private void OnEnable ()
	{
		ResetUI ();
	}

	private void Update ()
	{
		if (uiVisible && canvasGroup) {
			// The fade begins one second after the latest ShowUI call, since each shown hit pushes
			// timer forward. A hit arriving mid-fade sets alpha back to 1.
			if (timer < Time.time) {
				// fade out
				canvasGroup.alpha -= Time.deltaTime / fadeOutTime;

				if (canvasGroup.alpha <= 0.0f) {
					ResetUI ();
				}
			}
		}
	}
	#endregion

	#region PUBLIC_FUNCTIONS
	/// <summary>
	/// Shows the UI.
	/// </summary>
	/// <param name="attackMove">Attack move.</param>
	public void ShowComboUI (FocusAttackMove attackMove)
	{
		if (attackMove != null) {
			bool isHigh = BaseAttackMove.isHighAttack (attackMove);
			// ComboNo 1 starts a new sequence; any higher number extends the current one.
			bool isComboAttack = (attackMove.ComboNo > 1);
			currentAttackNo = attackMove.ComboNo;
			if (!isComboAttack) {
				ResetUI ();
			}
			// Example: hits numbered 1, 2 and 3 as high, low, low build "H", "HL" and "HLL". Only
			// the third reaches ShowUI, because EvaluateAttack needs currentAttackNo above 2.
			currentCombo += isHigh ? "H" : "L";
			if (isComboAttack) {
				EvaluateAttack ();
			}
		}
	}
	#endregion

	#region PRIVATE_FUNCTIONS
	private void EvaluateAttack ()
	{
		if (currentAttackNo > 2) {
			if (string.IsNullOrEmpty (potentialCombo)) {
				GetPotentialCombo ();
			}
			ShowUI ();
		}
	}

	private void GetPotentialCombo ()
	{
		// currentCombo can hold fewer than three letters when the UI was reset mid-sequence; no
		// match is made then.
		if (currentCombo.Length < 3) {
			return;
		}
		// Only the first three letters are compared. When two entries share them, the one earlier
		// in combos wins, which is why the array is ordered by priority.
		string tempCurrentCombo = currentCombo.Substring (0, 3);
		if (combos != null) {
			for (int i = 0; i < combos.Length; i++) {
				if (combos [i] != null && combos [i].Length >= 3 && combos [i].Substring (0, 3) == tempCurrentCombo) {
					potentialCombo = combos [i];
					potentialComboIndex = i;
					break;
				}
			}
		}
	}

	private void ShowUI ()
	{
		if (comboImages != null && comboPerformedObjs != null && comboNotPerformedObjs != null &&
			!string.IsNullOrEmpty (potentialCombo) && !string.IsNullOrEmpty (currentCombo)) {
			// Letters past the chosen combo's length hide their image. Example: combo "HLLHH" on
			// the third hit marks slots 0 to 2 performed and slots 3 and 4 not performed.
			for (int count = 0; count < comboImages.Length; count++) {
				// activate relevant stuff
				if (comboImages [count] != null) {
					if (count < potentialCombo.Length) {
						if (potentialCombo [count] == 'H') {
							comboImages [count].transform.eulerAngles = new Vector3 (0.0f, 0.0f, 180.0f);
						} else {
							comboImages [count].transform.eulerAngles = new Vector3 (0.0f, 0.0f, 0.0f);
						}
						bool isPerformed = false;
						if (count < currentAttackNo) {
							isPerformed = true;
						} else {
							isPerformed = false;
						}
						if (comboPerformedObjs [count] != null) {
							comboPerformedObjs [count].SetActive (isPerformed);
						}
						if (comboNotPerformedObjs [count] != null) {
							comboNotPerformedObjs [count].SetActive (!isPerformed);
						}
						comboImages [count].gameObject.SetActive (true);
						if (canvasGroup) {
							canvasGroup.alpha = 1.0f;
						}
						uiVisible = true;
						// add time for combo images to display
						timer = Time.time + 1.0f;
					} else {
						comboImages [count].gameObject.SetActive (false);
					}
				}
			}
			// analytics
			if (comboNames != null && currentAttackNo > 4 && potentialComboIndex >= 0 && potentialComboIndex < comboNames.Length &&
				(comboNames [potentialComboIndex] != null && Singleton<FeedbackManager>.Instance != null)) {
				// Reached on the fifth hit and every later one in the same sequence, and only when
				// the chosen combo has a localized name.
				Dictionary<string, object> values = new Dictionary<string, object> ();
				values.Add ("name", comboNames [potentialComboIndex]);
				Singleton<AnalyticsManager>.Instance.LogEvent ("Combo", values);
				Singleton<FeedbackManager>.Instance.ShowComboName (comboNames [potentialComboIndex]);
			}
		}
	}

	private void ResetUI ()
	{
		uiVisible = false;
		// reset variables
		currentCombo = string.Empty;
		potentialCombo = string.Empty;
		potentialComboIndex = -1;
		timer = -0.0f;
		// deactivate everything
		if (comboImages != null) {
			for (int i = 0; i < comboImages.Length; i++) {
				// The loop bound is comboImages.Length, and the same index is used on both overlay
				// arrays, so those arrays need at least as many entries.
				if (comboImages [i] != null && comboImages [i].gameObject.activeSelf) {
					comboImages [i].gameObject.SetActive (false);
				}
				if (comboPerformedObjs != null && comboPerformedObjs [i] != null && comboPerformedObjs [i].activeSelf) {
					comboPerformedObjs [i].SetActive (false);
				}
				if (comboNotPerformedObjs != null && comboNotPerformedObjs [i] != null && comboNotPerformedObjs [i].activeSelf) {
					comboNotPerformedObjs [i].SetActive (false);
				}
			}
		}
		if (canvasGroup) {
			canvasGroup.alpha = 0.0f;
		}
	}

	private void InitializeComboObjs ()
	{
		// Anchors each overlay to its parent's full rect with zero offsets, so it fills its parent
		// RectTransform. Each value is written only when it differs.
		if (comboPerformedObjs != null && comboPerformedObjs.Length > 0) {
			for (int i = 0; i < comboPerformedObjs.Length; i++) {
				if (comboPerformedObjs [i] != null) {
					RectTransform rectTransform = comboPerformedObjs [i].GetComponent<RectTransform> ();
					if (rectTransform) {
						if (rectTransform.anchorMin != Vector2.zero) {
							rectTransform.anchorMin = Vector2.zero;
						}
						if (rectTransform.anchorMax != Vector2.one) {
							rectTransform.anchorMax = Vector2.one;
						}
						if (rectTransform.offsetMax != Vector2.zero) {
							rectTransform.offsetMax = Vector2.zero;
						}
						if (rectTransform.offsetMin != Vector2.zero) {
							rectTransform.offsetMin = Vector2.zero;
						}
					}
				}
			}
		}
		if (comboNotPerformedObjs != null && comboNotPerformedObjs.Length > 0) {
			for (int i = 0; i < comboNotPerformedObjs.Length; i++) {
				if (comboNotPerformedObjs [i] != null) {
					RectTransform rectTransform = comboNotPerformedObjs [i].GetComponent<RectTransform> ();
					if (rectTransform) {
						if (rectTransform.anchorMin != Vector2.zero) {
							rectTransform.anchorMin = Vector2.zero;
						}
						if (rectTransform.anchorMax != Vector2.one) {
							rectTransform.anchorMax = Vector2.one;
						}
						if (rectTransform.offsetMax != Vector2.zero) {
							rectTransform.offsetMax = Vector2.zero;
						}
						if (rectTransform.offsetMin != Vector2.zero) {
							rectTransform.offsetMin = Vector2.zero;
						}
					}
				}
			}
		}
	}
	/// <summary>
	/// Fetch all attack names from the UI HUD
	/// </summary>
	private void FetchLocalizedComboNames ()
	{
		if (combos != null && combos.Length > 0) {
			// The array has one slot per combo and is indexed by combo position.
			comboNames = new string[combos.Length];
			for (int i = 0; i < combos.Length; i++) {
				int triggerNameIndex = -1;
				// Only these four patterns get a name; the numbers are move-name indices handed to
				// GetMoveName. Other entries, and any lookup returning empty, stay null, and
				// ShowUI then skips analytics.
				switch (combos [i]) {
				case "HLLHH":
					triggerNameIndex = 5;
					break;
				case "HHLLH":
					triggerNameIndex = 3;
					break;
				case "LHHLL":
					triggerNameIndex = 4;
					break;
				case "LLHHH":
					triggerNameIndex = 6;
					break;
				default:
					triggerNameIndex = -1;
					break;
				}
				if (triggerNameIndex >= 0) {
					if (Singleton<InGameUIInterfaceManager>.Instance) {
						string name = Singleton<InGameUIInterfaceManager>.Instance.GetMoveName (triggerNameIndex);
						if (!string.IsNullOrEmpty (name)) {
							comboNames [i] = name;
						}
					}
				}
			}
		}
	}
	#endregion
}
