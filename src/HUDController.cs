/*
 * Shows short combat feedback messages and a hit-combo counter through two FeedbackTextUI
 * components, and shows the active special power as an icon with a fill timer. Awake caches the
 * FeedbackTextUI components from the two referenced objects. Start takes the power icon array from
 * FeedbackManager and replaces the built-in message strings with localized ones. Each feedback
 * method pairs a fixed message with one of four text/outline colour pairs and does nothing while
 * this HUD is inactive in the hierarchy. The power display follows a show, update, hide sequence:
 * ShowShuyanPower sets the icons and resets the fill, UpdateShuyanPowerTimer moves the fill, and
 * HideShuyanPower clears both images.
 */
using UnityEngine;

using UnityEngine.UI;


public class HUDController : MonoBehaviour
{
    public GameObject FocusComboHitRef;
    public GameObject FocusFeedbackTextRef;  
    
    /// <summary>
    /// Text and outline colour pairs passed to ShowText. The soft pair is used for greet, perfect
    /// block, defense, greet, counter and technique names. The soft-negative pair is used only for
    /// the too-early greet. The hard pair is used for Ki Stun, Bullrush and combo names. The
    /// warning pair is used only for the block-broken message.
    /// </summary>
    [Space(10)]
    public Color32 softFeedbackTextColor;
    public Color32 softFeedbackOutlineColor;
    [Space(5)]
    public Color32 softNegativeFeedbackTextColor;
    public Color32 softNegativeFeedbackOutlineColor;
    [Space(5)]
    public Color32 hardFeedbackTextColor;
    public Color32 hardFeedbackOutlineColor;
    [Space(5)]
    public Color32 warningFeedbackTextColor;
    public Color32 warningFeedbackOutlineColor;
    [Space(5)]
    public Image shuyanPowerImage;
    public Image shuyanPowerTimerImage;
    [Space(5)]
    public ObjectivesUI objectivesUIScript;
    
    /// <summary>
    /// Cached from FocusFeedbackTextRef in Awake, and null if that object has no FeedbackTextUI.
    /// </summary>
    private FeedbackTextUI FocusFeedbackTextUIScript;
    private Shuyan.ShuyanSpecialPowers CurrentShuyanPower;
    private float ShuyanPowerTimer;
    /// <summary>
    /// Filled in Start from FeedbackManager. It stays null when no FeedbackManager instance exists,
    /// and ShowShuyanPower then shows nothing.
    /// </summary>
    private Sprite[] powerIcons;
    private FeedbackTextUI FocusComboHitUIScript;
    
    /// <summary>
    /// Built-in message texts, used as fallbacks. FetchLocalizedFeedbackText overwrites each one
    /// only when its localized value is non-empty.
    /// </summary>
    string greetSuccess = "Greeted";
    string greetTooEarly = "Too Early";
    string perfectGreet = "Perfect Greet";
    string perfectBlock = "Perfect Block";
    string perfectDefense = "Perfect Defense";
    string blockBroken = "Stamina Depleted!";
    string perfectCounter = "Perfect Counter";
    string kiStun = "Ki Stun";
    string bullrush = "Bullrush";
    
    /// <summary>
    /// Either reference may be unassigned, which leaves the matching script field null.
    /// ShowHitCombo tests the cached script, while the text methods test the referenced object.
    /// </summary>
    void Awake()
    {
        if (FocusComboHitRef)
        {
            FocusComboHitUIScript = FocusComboHitRef.GetComponent<FeedbackTextUI>();
        }
        if (FocusFeedbackTextRef)
        {
            FocusFeedbackTextUIScript = FocusFeedbackTextRef.GetComponent<FeedbackTextUI>();
        }
    }

    /// <summary>
    /// Runs after Awake, so the cached scripts exist before the texts are localized. The localized
    /// strings are fetched only here, so any later language change is not picked up by this HUD.
    /// </summary>
    void Start()
    {
        if (FeedbackManager.Instance != null)
        {
            powerIcons = FeedbackManager.Instance.PowerIcons;   
        }
        FetchLocalizedFeedbackText();
    }

    /// <summary>
    /// Uses the single-argument ShowText overload, so no colour pair is passed. A count of 12 is
    /// shown as "12".
    /// </summary>
    public void ShowHitCombo(int ComboCount)
    {
        if (FocusComboHitUIScript && gameObject.activeInHierarchy)
        {
            FocusComboHitUIScript.ShowText(ComboCount.ToString());
        }
    }
    public void ShowGreetSuccess()
    {
        if (FocusFeedbackTextRef && gameObject.activeInHierarchy)
        {
            FocusFeedbackTextUIScript.ShowText(greetSuccess, softFeedbackTextColor, softFeedbackOutlineColor);
        }
    }
    public void ShowGreetEarly()
    {
        if (FocusFeedbackTextRef && gameObject.activeInHierarchy)
        {
            FocusFeedbackTextUIScript.ShowText(greetTooEarly, softNegativeFeedbackTextColor, softNegativeFeedbackOutlineColor);
        }
    }
    public void ShowPerfectBlock()
    {
        if (FocusFeedbackTextRef && gameObject.activeInHierarchy)
        {
            FocusFeedbackTextUIScript.ShowText(perfectBlock, softFeedbackTextColor, softFeedbackOutlineColor);
        }
    }
    public void ShowKiStun()
    {
        if (FocusFeedbackTextRef && gameObject.activeInHierarchy)
        {
            FocusFeedbackTextUIScript.ShowText(kiStun, hardFeedbackTextColor, hardFeedbackOutlineColor);
        }
    }
    public void ShowBullrush()
    {
        if (FocusFeedbackTextRef && gameObject.activeInHierarchy)
        {
            FocusFeedbackTextUIScript.ShowText(bullrush, hardFeedbackTextColor, hardFeedbackOutlineColor);
        }
    }
    public void ShowPerfectDefense()
    {
        if (FocusFeedbackTextRef && gameObject.activeInHierarchy)
        {
            FocusFeedbackTextUIScript.ShowText(perfectDefense, softFeedbackTextColor, softFeedbackOutlineColor);
        }
    }
    public void ShowPerfectGreet()
    {
        if (FocusFeedbackTextRef && gameObject.activeInHierarchy)
        {
            FocusFeedbackTextUIScript.ShowText(perfectGreet, softFeedbackTextColor, softFeedbackOutlineColor);
        }
    }

    public void ShowPerfectGreetCounter()
    {
        if (FocusFeedbackTextRef && gameObject.activeInHierarchy)
        {
            FocusFeedbackTextUIScript.ShowText(perfectCounter, softFeedbackTextColor, softFeedbackOutlineColor);
        }
    }

    public void ShowBlockBroken()
    {
        if (FocusFeedbackTextRef && gameObject.activeInHierarchy)
        {
            FocusFeedbackTextUIScript.ShowText(blockBroken, warningFeedbackTextColor, warningFeedbackOutlineColor);
        }
    }

    /// <summary>
    /// The combo name is shown exactly as given and is not localized here, using the hard colour
    /// pair.
    /// </summary>
    public void ShowComboName(string comboName)
    {
        if(FocusFeedbackTextRef && gameObject.activeInHierarchy)
        {
            FocusFeedbackTextUIScript.ShowText(comboName, hardFeedbackTextColor, hardFeedbackOutlineColor);
        }
    }

    /// <summary>
    /// The technique name is shown as given with the soft colour pair, the same look as the greet
    /// and perfect messages.
    /// </summary>
    public void ShowTechniqueName(string techniqueName)
    {
        if (FocusFeedbackTextRef && gameObject.activeInHierarchy)
        {
            FocusFeedbackTextUIScript.ShowText(techniqueName, softFeedbackTextColor, softFeedbackOutlineColor);
        }
    }

    /// <summary>
    /// The enum's integer value minus one indexes powerIcons, so a power whose value is 3 uses
    /// powerIcons[2]. None is rejected, and the bound check skips values beyond the end of the
    /// array. The timer image gets the same sprite and starts at fill 0 until
    /// UpdateShuyanPowerTimer is called.
    /// </summary>
    public void ShowShuyanPower(Shuyan.ShuyanSpecialPowers Power)
    {
        if(shuyanPowerImage && powerIcons != null && powerIcons.Length > 0 && Power != Shuyan.ShuyanSpecialPowers.None && ((int)Power) - 1 < powerIcons.Length)
        {
            shuyanPowerImage.sprite = powerIcons[(int)Power - 1];
            shuyanPowerImage.gameObject.SetActive(true);
            if(shuyanPowerTimerImage)
            {
                shuyanPowerTimerImage.sprite = powerIcons[(int)Power - 1];
                shuyanPowerTimerImage.fillAmount = 0;
                shuyanPowerTimerImage.gameObject.SetActive(true);
            }
        }
    }

    /// <summary>
    /// The value is passed straight to Image.fillAmount, whose range is 0 to 1. For example, 0.25
    /// shows a quarter of the icon filled. The call does nothing if no timer image is assigned.
    /// </summary>
    public void UpdateShuyanPowerTimer(float FillAmount)
    {
        if (shuyanPowerTimerImage)
        {
            shuyanPowerTimerImage.fillAmount = (FillAmount);
        }

    }

    /// <summary>
    /// Clears sprites and fill so a later ShowShuyanPower starts from empty. Each image is checked
    /// on its own, so either may be unassigned.
    /// </summary>
    public void HideShuyanPower()
    {
        if (shuyanPowerImage)
        {
            shuyanPowerImage.sprite = null;
            shuyanPowerImage.gameObject.SetActive(false);
        }
        if (shuyanPowerTimerImage)
        {
            shuyanPowerTimerImage.fillAmount = 0;
            shuyanPowerTimerImage.sprite = null;
            shuyanPowerTimerImage.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Each key is looked up once. A null or empty result keeps the built-in text, and nothing
    /// changes when no LocalizationManager instance exists.
    /// </summary>
    void FetchLocalizedFeedbackText()
    {
        if(LocalizationManager.Instance)
        {
            string text = LocalizationManager.Instance.GetValue("GREETED");
            if(!string.IsNullOrEmpty(text))
            {
                greetSuccess = text;
            }

            text = LocalizationManager.Instance.GetValue("TOO_EARLY");
            if (!string.IsNullOrEmpty(text))
            {
                greetTooEarly = text;
            }

            text = LocalizationManager.Instance.GetValue("PERFECT_GREET");
            if (!string.IsNullOrEmpty(text))
            {
                perfectGreet = text;
            }

            text = LocalizationManager.Instance.GetValue("PERFECT_BLOCK");
            if (!string.IsNullOrEmpty(text))
            {
                perfectBlock = text;
            }

            text = LocalizationManager.Instance.GetValue("BLOCK_BROKEN");
            if (!string.IsNullOrEmpty(text))
            {
                blockBroken = text;
            }

            text = LocalizationManager.Instance.GetValue("PERFECT_COUNTER");
            if (!string.IsNullOrEmpty(text))
            {
                perfectCounter = text;
            }

            text = LocalizationManager.Instance.GetValue("PERFECT_DEFENSE");
            if (!string.IsNullOrEmpty(text))
            {
                perfectDefense = text;
            }

            text = LocalizationManager.Instance.GetValue("KI_STUN");
            if (!string.IsNullOrEmpty(text))
            {
                kiStun = text;
            }

            text = LocalizationManager.Instance.GetValue("BULLRUSH");
            if (!string.IsNullOrEmpty(text))
            {
                bullrush = text;
            }
        }
    }
}
