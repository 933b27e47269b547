/*
 * Switches the parts of the focus-mode HUD on and off and forwards events to the components that
 * draw them. Awake caches the EnemyHealthBar and FeedbackComboUI components from their referenced
 * objects. Start copies the power icon sprites from FeedbackManager, so ShowEnemyPower shows no
 * icon if that manager was absent at that point. Show resets the health bar before revealing it,
 * and Hide also closes any open input tutorial panel.
 */
using UnityEngine;
using UnityEngine.UI;

public class FocusHUDController : MonoBehaviour
{
	public GameObject EnemyHealthBarRef;

	public GameObject FocusTapResponseRef;

	public GameObject FocusBlockResponseRef;

	public GameObject FocusComboUIRef;

	public GameObject BlockUI;

	public GameObject AttackHighUI;

	public GameObject AttackLowUI;

	public Text BlockUIText;

	public Text AttackHighUIText;

	public Text AttackLowUIText;

	[Space (5f)]
	public Image EnemyPowerImage;

	public Image EnemyPowerTimerImage;

	private EnemyHealthBar EnemyHealthBarScript;

	private FeedbackTextUI FocusFeedbackTextUIScript;

	private FeedbackComboUI FocusComboUIScript;

	private Color FocusBlockStaminaBGColor;

	private EnemyBase.EnemySpecialPowers CurrentEnemyPower;

	private float EnemyPowerTimer;

	/// <summary>
	/// Stays null when FeedbackManager is missing at Start. ShowEnemyPower then skips the icons but
	/// still starts the health bar effect.
	/// </summary>
	private Sprite[] PowerIcons = null;

	#region Unity_Calls

	private void Awake ()
	{
		if (EnemyHealthBarRef) {
			EnemyHealthBarScript = EnemyHealthBarRef.GetComponent<EnemyHealthBar> ();
		}
		if (FocusComboUIRef) {
			FocusComboUIScript = FocusComboUIRef.GetComponent<FeedbackComboUI> ();
		}
	}

	private void Start ()
	{
		if (Singleton<FeedbackManager>.Instance != null) {
			PowerIcons = Singleton<FeedbackManager>.Instance.PowerIcons;
		}
	}
	#endregion

	#region Public_Functions
	public void Show ()
	{
		if (EnemyHealthBarScript) {
			EnemyHealthBarScript.ResetHealthBar ();
		}
		EnemyHealthBarRef.SetActive (true);
		if (FocusComboUIRef) {
			// Activating the combo object runs FeedbackComboUI.OnEnable, which clears any previous
			// sequence.
			FocusComboUIRef.SetActive (true);
		}
		if (FocusBlockResponseRef) {
			FocusBlockResponseRef.SetActive (true);
		}
	}

	public void Hide ()
	{
		EnemyHealthBarRef.SetActive (false);
		HideInputTutorialUI ();
		if (FocusTapResponseRef) {
			FocusTapResponseRef.SetActive (false);
		}
		if (FocusBlockResponseRef) {
			FocusBlockResponseRef.SetActive (false);
		}
		if (FocusComboUIRef) {
			FocusComboUIRef.SetActive (false);
		}
	}

	public void ShowFocusTapResponse (bool High)
	{
		// Rotate UI Object
		if (FocusTapResponseRef) {
			// Turned off before moving and then on again, so components on it that act on enable
			// start over at the new tap point.
			FocusTapResponseRef.SetActive (false);
			if (Singleton<FocusInterfaceManager>.Instance) {
				FocusTapResponseRef.transform.position = Singleton<FocusInterfaceManager>.Instance.LastTapPoint;
			}
			Vector3 Rotation = FocusTapResponseRef.transform.eulerAngles;
			if (High) {
				Rotation.z = 0f;
			} else {
				Rotation.z = 180f;
			}
			FocusTapResponseRef.transform.eulerAngles = Rotation;
			FocusTapResponseRef.SetActive (true);
		}
	}

	public void ShowFocusBlockResponse ()
	{
		if (FocusBlockResponseRef && !FocusBlockResponseRef.activeSelf) {
			FocusBlockResponseRef.SetActive (true);
		}
	}

	public void HideFocusBlockResponse ()
	{
	}
	
	public void ShowComboUI (FocusAttackMove CurrentAttack)
	{
		if (FocusComboUIScript) {
			FocusComboUIScript.ShowComboUI (CurrentAttack);
		}
	}

	public void ShowInputTutorialUI (bool IsBlock, bool IsHigh, string TutorialText)
	{
		// Block takes precedence over high and low. Other panels are left as they are, and empty
		// text keeps the panel's current text.
		if (IsBlock) {
			if (BlockUI != null) {
				BlockUI.SetActive (true);
				if ((BlockUIText != null) && (string.IsNullOrEmpty (TutorialText) == false)) {
					BlockUIText.text = TutorialText;
				}
			}
		} else if (IsHigh && (AttackHighUI != null)) {
			AttackHighUI.SetActive (true);
			if ((AttackHighUIText != null) && (string.IsNullOrEmpty (TutorialText) == false)) {
				AttackHighUIText.text = TutorialText;
			}
		} else if (IsHigh == false && (AttackLowUI != null)) { 
			AttackLowUI.SetActive (true);
			if ((AttackLowUIText != null) && (string.IsNullOrEmpty (TutorialText) == false)) {
				AttackLowUIText.text = TutorialText;
			}
		}			
	}

	public void HideInputTutorialUI ()
	{
		if (BlockUI && BlockUI.activeSelf) {
			BlockUI.SetActive (false);
		}
		if (AttackHighUI && AttackHighUI.activeSelf) {
			AttackHighUI.SetActive (false);
		}
		if (AttackLowUI && AttackLowUI.activeSelf) {
			AttackLowUI.SetActive (false);
		}
	}

	public void ShowEnemyPower (EnemyBase.EnemySpecialPowers Power)
	{
		if (EnemyPowerImage && PowerIcons != null && PowerIcons.Length > 0 && Power != EnemyBase.EnemySpecialPowers.None) {
			// Power values start at 1 after None, so the icon is at the value minus one, as on
			// Shuyan's HUD.
			if ((int)Power - 1 < PowerIcons.Length) {
				EnemyPowerImage.sprite = PowerIcons [(int)Power - 1];
				EnemyPowerImage.gameObject.SetActive (true);

				if (EnemyPowerTimerImage) {
					EnemyPowerTimerImage.sprite = PowerIcons [(int)Power - 1];
					// Starts empty; UpdateEnemyPowerTimer fills it afterwards.
					EnemyPowerTimerImage.fillAmount = 0.0f;
					EnemyPowerTimerImage.gameObject.SetActive (true);
				}
			}
		}
		// Runs even when no icon was shown, including for None.
		if (EnemyHealthBarScript) {
			EnemyHealthBarScript.StartPowerEffect (Power);
		}
	}

	public void UpdateEnemyPowerTimer (float FillAmount)
	{
		if (EnemyPowerTimerImage) {
			// Expected to run from 0 to 1, as with Image.fillAmount; 0 is the empty state that
			// ShowEnemyPower and HideEnemyPower set.
			EnemyPowerTimerImage.fillAmount = FillAmount;
		}
	}

	public void HideEnemyPower ()
	{
		if (EnemyPowerImage) {
			EnemyPowerImage.sprite = null;
			EnemyPowerImage.gameObject.SetActive (false);
		}
		if (EnemyPowerTimerImage) {
			EnemyPowerTimerImage.fillAmount = 0.0f;
			EnemyPowerTimerImage.sprite = null;
			EnemyPowerTimerImage.gameObject.SetActive (false);
		}
		if (EnemyHealthBarScript) {
			EnemyHealthBarScript.StopPowerEffect ();
		}
	}
	#endregion
}
