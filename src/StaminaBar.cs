/*
 * Shows Shuyan's stamina on a slider and checks for two events each frame. A sudden rise plays a
 * recovery animation and sound. A fall to zero shows block-broken feedback, plays a sound and
 * recolours the background until stamina returns. Both checks compare against
 * PreviousStaminaCount, which is set on enable and updated in UpdateStaminaBar.
 */
using UnityEngine;
using UnityEngine.UI;

public class StaminaBar : MonoBehaviour
{
    public Slider StaminaBarSlider;
    public Image StaminaBarBackground;
    public Color32 StaminaBarBrokenBGColor;
    public AudioClip StaminaDepletedClip;
    public AudioClip StaminaRecoveredClip;
    /// <summary>
    /// Last stamina seen above zero, or the value when it first fell to zero or below; it is not
    /// updated while stamina stays there.
    /// </summary>
    private int PreviousStaminaCount;
    /// <summary>
    /// Original background colour captured in Start so it can be restored after a break.
    /// </summary>
    private Color StaminaBGColor;

    private Animator myAnimator;
    public int HighlightThreshold = 10;
    private int StaminaRecoveryTrigger = Animator.StringToHash("StaminaRecovery");

    private void Start()
    {
        if (StaminaBarBackground)
        {
            StaminaBGColor = StaminaBarBackground.color;
        }
        myAnimator = GetComponent<Animator>();
    }
    private void OnEnable()
    {
        if (GameManager.Instance && GameManager.Instance.Shuyan && GameManager.Instance.Shuyan.FocusController)
        {
            PreviousStaminaCount = GameManager.Instance.Shuyan.StaminaCount;
        }
    }
    private void Update()
    {
        UpdateStaminaBar();
    }
    private void ShowBlockBroken()
    {
        if (FeedbackManager.Instance)
        {
            FeedbackManager.Instance.ShowBlockBroken();
        }
    }
    public void UpdateStaminaBar()
    {
        if (GameManager.Instance && GameManager.Instance.Shuyan && GameManager.Instance.Shuyan.FocusController)
        {
            int CurrentStamina = GameManager.Instance.Shuyan.StaminaCount;
            if (StaminaBarSlider && StaminaBarSlider.gameObject.activeInHierarchy)
            {
                if (StaminaBarSlider.maxValue != GameManager.Instance.Shuyan.MaxStaminaCount)
                {
                    StaminaBarSlider.maxValue = GameManager.Instance.Shuyan.MaxStaminaCount;
                }
                //if the maxvalue of the bar is 0 then we are being nice and defaulting the value to 100, 
                //there is no real practical reason to have a 0 length value 
                if (StaminaBarSlider.maxValue == 0)
                {
                    StaminaBarSlider.maxValue = 100;
                }
                // Previous is refreshed every frame while stamina is above zero, so only a jump of
                // at least HighlightThreshold within one frame counts: 40 to 52 fires, a gradual
                // climb does not, and 0 to 12 fires.
                if (CurrentStamina - PreviousStaminaCount >= HighlightThreshold)
                {
                    if (myAnimator)
                    {
                        myAnimator.SetTrigger(StaminaRecoveryTrigger);
                    }

                    if ((StaminaRecoveredClip != null) && (AudioManager.Instance != null) &&
                        Time.timeSinceLevelLoad > 0.0f)
                    {
                        AudioManager.Instance.PlaySfx(StaminaRecoveredClip, 1.0f);
                    }
                }
                StaminaBarSlider.value = CurrentStamina;
            }
            if (CurrentStamina > 0)
            {
                // The saved colour comes back only on the first frame after stamina recovers from
                // zero.
                if (PreviousStaminaCount <= 0 && StaminaBarBackground)
                {
                    StaminaBarBackground.color = StaminaBGColor;
                }
                PreviousStaminaCount = CurrentStamina;
            }//stamina reaches 0 from some value greater than 0, attack block broken
            else if (CurrentStamina <= 0 && PreviousStaminaCount > 0)
            {
                // Saving the non-positive value here makes this branch fire once per depletion,
                // not every frame at zero.
                PreviousStaminaCount = CurrentStamina;
                ShowBlockBroken();
                if ((StaminaDepletedClip != null) && (AudioManager.Instance != null))
                {
                    AudioManager.Instance.PlaySfx(StaminaDepletedClip, 1.0f);
                }
                if (StaminaBarBackground)
                {
                    StaminaBarBackground.color = StaminaBarBrokenBGColor;
                }
            }
        }
    }
}
