/*
 * Displays a fill bar and a name for one Attackable by polling its current health each frame and
 * redrawing only when the value changes. Start caches current and max health and sets the name
 * text, localized if possible. Update derives the fill ratio, turns the animator on below half
 * health, shakes on each change while alive, and resets once health reaches zero or the target is
 * gone.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class ObjectHealthBarUI : MonoBehaviour
{
    /// <summary>
    /// If this is unassigned when Start runs, the bar deactivates its own GameObject.
    /// </summary>
    public Attackable objectToShowHealthFor;
    public string       objectName;
    public bool         shouldShake;

    [Header("UI Elements")]
    public Image          fillImage;
    public Text           objectNameText;
    [Space( 10 )]
    public Animator        animator;
    public CanvasGroup     canvasGroup;
    private float          objectCurrentHealth;
    private float          objectMaxHealth;
    private CameraShake shakeScript;

    private void Awake()
    {
        // Looked up on this same GameObject and may be null, in which case shaking is skipped.
        shakeScript = GetComponent<CameraShake>();
        DisableAnimatorAndGroup();
    }

    private void Start()
    {
        if (objectToShowHealthFor)
        {
            objectCurrentHealth = objectToShowHealthFor.GetCurrentHealth();
            objectMaxHealth = objectToShowHealthFor.GetMaxHealth();
        }
        else
        {
            gameObject.SetActive( false );
        }

        if (objectNameText != null)
        {
            string objName = objectName;
            if (!string.IsNullOrEmpty(objectName) && LocalizationManager.Instance)
            {
                // The key is the name upper-cased with spaces turned into underscores, e.g. "Old
                // Gate" becomes "OLD_GATE"; an empty lookup keeps the raw name.
                string key = objectName.ToUpper();
                key = key.Replace(' ', '_');
                string localized = LocalizationManager.Instance.GetValue(key);
                if (!string.IsNullOrEmpty(localized))
                {
                    objName = localized;
                }
            }
            
            objectNameText.text = objName;
        }

        if (fillImage)
        {
            fillImage.fillAmount = 1;
        }
    }

    private void Update()
    {
        if (objectToShowHealthFor != null && objectCurrentHealth != objectToShowHealthFor.GetCurrentHealth())
        {
            objectCurrentHealth = objectToShowHealthFor.GetCurrentHealth();

            if (fillImage && objectMaxHealth != 0f)
            {
                // Max health is cached once in Start, so 30 of 120 gives 0.25 even if max changes
                // later; a zero max leaves the fill as it was.
                fillImage.fillAmount = objectCurrentHealth / objectMaxHealth;
            }

            if (objectCurrentHealth > 0)
            {
                // Below half (e.g. under 60 of 120) the animator is switched on, and it stays on
                // until health reaches zero or Hide runs.
                if (objectCurrentHealth < objectMaxHealth * 0.5f)
                {
                    if (animator && !animator.enabled)
                    {
                        animator.enabled = true;
                    }
                }

                // Runs on every change while alive, including increases.
                if (shouldShake && shakeScript != null)
                {
                    shakeScript.Shake( 5000f, 0.4f );
                }
            }
            else
            {
                DisableAnimatorAndGroup();
            }
        }
        else if (objectToShowHealthFor == null && fillImage != null && fillImage.fillAmount != 0f)
        {
            objectCurrentHealth = 0f;
            fillImage.fillAmount = 0f;
            DisableAnimatorAndGroup();
        }
    }

    private void DisableAnimatorAndGroup()
    {
        if (animator && animator.enabled)
        {
            animator.enabled = false;
        }

        if (canvasGroup && canvasGroup.alpha < 1f)
        {
            canvasGroup.alpha = 1f;
        }
    }

    public void Show()
    {
        gameObject.SetActive( true );
    }

    public void Hide()
    {
        // Resetting before deactivating means Show brings the bar back unanimated and fully
        // opaque.
        DisableAnimatorAndGroup();
        gameObject.SetActive( false );
    }
}
