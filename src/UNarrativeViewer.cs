using Events;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.EventSystems;
using UnityEngine.Audio;

/// <summary>
/// Narrative Viewer singleton class
/// </summary>
public class UNarrativeViewer : Singleton<UNarrativeViewer>, IPointerDownHandler, IPointerUpHandler
{
    internal bool enableNextButton = true;

    /// <summary>
    /// Next Button Delegate Event. This gets called when we enter a new Panel View
    /// </summary>
    public System.Action NextButtonDelegate;

    [Header("Parallax Layers")]
    /// <summary>
    /// Array of Parallax layers we will show and hide
    /// </summary>
    public ParallaxLayer[] ParallaxLayers;
    
    /// <summary>
    /// The animation node of the parallax sprites.
    /// </summary>
    public Animation ParallaxSpriteAnimation;

    [Header("Decision")]
    public Image DecisionTimerFill;
    public CanvasGroup DecisionTimerGroup;

    public DecisionGroup[] DecisionButtonsGroup;
    public CanvasGroup DecisionCanvasGroup;
    public GameObject DecisionLayoutObj;
    internal CutsceneViewer cutsceneViewer;

    [Space(10)]
    public Button NextButton;

    [Header("Dialog Groups")]
    public DialogGroup NarrativeBox;
    public RectTransform narrativeBoxPointerThreshold;
    public RectTransform narrativeBoxPointer;
    public Animator narrativeDialogueGradientAnimator;
    
    [Space(5f)]
    public DialogGroup[] DialogGroups;
    [Space(5f)]
    public DialogGroup[] ThinkGroups;

    [Header("Masks")]
    public RectTransform topMask;
    public RectTransform bottomMask;

    internal float coolDownThreshold = 0.4f;

    private Vector2[] defaultButtonPositions;
    private Vector2[] defaultDialogTexts;

    private bool tap = false;
    private bool coolDown = false;
    private float tapThreshold = 0.3f;
    private float tapTimer;
    private float coolDownTimer;
    private float nextButtonTimer;
    private Animator nextButtonAnimator;
    private Canvas narrativeCanvas;
    private bool showScope;
    private IEnumerator narrativeBoxFadeCoroutine;
    private Animator narrativeBoxAnimator;
    private Image narrativeDialogueGradientImage;
    private int nextShowId = Animator.StringToHash("Show");

    private Dictionary<int, string> showDecisionDictionary = new Dictionary<int, string>();
    private List<int> decisionIndexList = new List<int>();

    /// <summary>
    /// Serializable element for the Decision button
    /// </summary>
    [System.Serializable]
    public struct DecisionGroup
    {
        /// <summary>
        /// The button that triggers the player selection.
        /// </summary>
        public Button DecisionButton;

        /// <summary>
        /// The image that appears once the user made a decision.
        /// </summary>
        public Image DecisionForegroundImage;

        /// <summary>
        /// The text that assigns a meaning to the decision.
        /// </summary>
        public Text DecisionButtonLabel;

        /// <summary>
        /// The animator node used to animate a decision appearing/disappearing.
        /// </summary>
        public Animator DecisionButtonAnimator;

        /// <summary>
        /// The canvas group that fades a decision appearing/disappearing.
        /// </summary>
        public CanvasGroup DecisionButtonCanvasGroup;
    }

    /// <summary>
    /// Serializable elements for dialogs
    /// </summary>
    [System.Serializable]
    public struct DialogGroup
    {
        /// <summary>
        /// Background image of the text of the dialog.
        /// </summary>
        public Image DialogTextSprite;

        /// <summary>
        /// Text node for a dialog/think/narration.
        /// </summary>
        public Text DialogText;

        /// <summary>
        /// Canvas group that fades a dialog appearing/disappearing.
        /// </summary>
        public CanvasGroup DialogTextGroup;

        /// <summary>
        /// Additional image used to add emojis to dialogs.
        /// </summary>
        public Image DialogImageSprite;
    }

    /// <summary>
    /// Serializable elements for parallax layers.
    /// </summary>
    [System.Serializable]
    public struct ParallaxLayer
    {
        /// <summary>
        /// The parallax layer sprite renderer.
        /// </summary>
        public SpriteRenderer ParallaxSpriteRenderer;

        /// <summary>
        /// The position of the sprite renderer at start to set it back to that position once the scene has ended.
        /// </summary>
        internal Vector3 ParallaxSpritePosition;
    }

    /// <summary>
    /// On Awake, initialise the class and get the parallax sprite default position.
    /// </summary>
    protected override void Awake()
    {
        // The base Awake runs first, before the parallax positions are recorded.
        base.Awake();
       
        SetUpParallaxSprites();
    }

    /// <summary>
    /// On Start, find a reference to the cutscene, store a reference to the canvas and the animator, 
    /// setup all panel references, and calculate black bars position.
    /// </summary>
    private void Start()
    {
        if (cutsceneViewer == null)
        {
            // Not resolved in Awake, since the CutsceneViewer may be created or assigned by the
            // scene manager after this component.
            cutsceneViewer = FindObjectOfType<CutsceneViewer>();
        }

        if (narrativeCanvas == null)
        {
            narrativeCanvas = transform.parent.GetComponent<Canvas>();
        }

        if (nextButtonAnimator == null)
        {
            nextButtonAnimator = NextButton.gameObject.GetComponent<Animator>();
        }

        // Removed in OnDestroy; without that, the event manager would keep calling a destroyed
        // viewer.
        EventManager.Instance.AddListener<ResolutionChangeEvent>(OnResolutionChanged);

        SetupDefaultDialogs();
        HideDecisionTimer();
        HideDecisionButtons();

       
        if (narrativeDialogueGradientAnimator != null)
        {
            narrativeDialogueGradientImage = narrativeDialogueGradientAnimator.GetComponent<Image>();
        }

        // This runs last so the bars and panel processing use the dialog and decision state
        // already set up above.
        CalculateAndSetCameraSze();
    }

    /// <summary>
    /// Listen to resolution changes to recalculate black bars and recalculate the parallax boundaries
    /// necessary to render parallax in the scene.
    /// </summary>
    /// <param name="resolution">resolution change event</param>
    public virtual void OnResolutionChanged(ResolutionChangeEvent resolution)
    {
        //we first calculate the black bars since it will determine the available space to show the parallax sprite
        CalculateAndSetScope();

        //get a ref to the cutscene viewer if there isn't one passed on by the scene manager
        if (cutsceneViewer == null)
        {
            cutsceneViewer = FindObjectOfType<CutsceneViewer>();
        }

        if (cutsceneViewer)
        {
            cutsceneViewer.CalculateAndSetCameraSze();
            // On a resize the camera is recalculated, whereas CalculateAndSetCameraSze starts
            // panel processing instead.
            cutsceneViewer.CalcCamera();
        }
    }

    /// <summary>
    /// On Destroy, stop narrative box coroutine.
    /// </summary>
    private void OnDestroy()
    {
        // Drops subscribers so none are called through a destroyed viewer.
        NextButtonDelegate = null;

        EventManager.Instance.RemoveListener<ResolutionChangeEvent>(OnResolutionChanged);

        if (narrativeBoxFadeCoroutine != null)
        {
            StopCoroutine(narrativeBoxFadeCoroutine);
        }
    }

    /// <summary>
    /// Setup the default positions of the sprites of the parallax part of the scene.
    /// </summary>
    private void SetUpParallaxSprites()
    {
        for (int i = 0; i < ParallaxLayers.Length; i++)
        {
            // A missing renderer records the origin, which keeps the array the same length as
            // ParallaxLayers.
            ParallaxLayers[i].ParallaxSpritePosition = ParallaxLayers[i].ParallaxSpriteRenderer != null ?  ParallaxLayers[i].ParallaxSpriteRenderer.transform.position : Vector3.zero;
        }
    }

    /// <summary>
    /// Calculate and set the black bars of the scene using the configuration of the viewer
    /// </summary>
    public void CalculateAndSetCameraSze()
    {
        CalculateAndSetScope();

        //get a ref to the cutscene viewer if there isn't one passed on by the scene manager
        if (cutsceneViewer == null)
        {
            cutsceneViewer = FindObjectOfType<CutsceneViewer>();
        }

        if (cutsceneViewer)
        {
            cutsceneViewer.CalculateAndSetCameraSze();
            cutsceneViewer.StartProcessPanel();
        }
    }

    /// <summary>
    /// Calculate and set the black bars of the scene.
    /// </summary>
    internal void CalculateAndSetScope()
    {
        // Height the screen would have at 16:9 for its current width. On 1920x1440 this is 1080,
        // leaving 360 spare pixels, so each bar is 180 screen pixels.
        float idealHeight = Screen.width * 9 / 16.0f;
        float bars = (Screen.height - idealHeight) * 0.5f;
        if (narrativeCanvas)
        {
            float scale = narrativeCanvas.transform.localScale.y;
            // A zero canvas scale would make the division below infinite, so it is treated as 1.
            if (scale == 0.0f)
                scale = 1.0f;
            // Converts screen pixels to canvas units, because sizeDelta is set in the canvas's
            // local space. With scale 0.5 a 180 pixel bar becomes 360 units.
            bars /= scale;
        }

        // A screen as wide as 16:9 or wider gives zero or negative bars. The masks are turned off
        // and showScope stays false, so SetScopeVisibility does nothing until a taller shape comes
        // back.
        if (bars <= 0.0f)
        {
            bars = 0.0f;
           
            if (topMask && topMask.gameObject.activeSelf)
                topMask.gameObject.SetActive(false);
            if (bottomMask && bottomMask.gameObject.activeSelf)
                bottomMask.gameObject.SetActive(false);

            showScope = false;
            return;
        }

        showScope = true;

        if (topMask)
        {
            topMask.sizeDelta = new Vector2(topMask.sizeDelta.x, bars);
            topMask.gameObject.SetActive(true);
        }
        if (bottomMask)
        {
            bottomMask.sizeDelta = new Vector2(bottomMask.sizeDelta.x, bars);
            bottomMask.gameObject.SetActive(true);
            // The bottom mask's parent is also switched on, since the mask could not show under an
            // inactive parent.
            bottomMask.parent.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Determines if we show the scope of the narrative scene.
    /// </summary>
    /// <param name="enable">whether we show the scope or not.</param>
    public void SetScopeVisibility(bool enable)
    {
        // Requests to show or hide the bars are ignored when the screen shape needs no bars, so
        // they cannot switch on masks with stale sizes.
        if (!showScope)
            return;

        if (topMask && (topMask.gameObject.activeSelf != enable))
            topMask.gameObject.SetActive(enable);
        if (bottomMask && (bottomMask.gameObject.activeSelf != enable))
        {
            bottomMask.gameObject.SetActive(enable);
            bottomMask.parent.gameObject.SetActive(enable);
        }
    }

    /// <summary>
    /// Setup the default positions of the dialogues.
    /// </summary>
    public void SetupDefaultDialogs()
    {
        defaultDialogTexts = new Vector2[DialogGroups.Length];
        
        for (int i = 0; i < DialogGroups.Length; i++)
        {
            // Saved once in Start; the overloads that take no position put dialogs back at these
            // spots.
            defaultDialogTexts[i] = DialogGroups[i].DialogTextGroup.transform.localPosition;
        }
    }

    /// <summary>
    /// Returns the next available text dialog
    /// </summary>
    /// <returns></returns>
    public int GetAvailableTextDialog()
    {
        for (int i = 0; i < DialogGroups.Length; i++)
        {
            // Returns the first free slot in array order, or -1 when every slot is busy.
            if (IsTextDialogActive(i) == false)
            {
                return i;
            }
        }

        return -1;
    }

    /// <summary>
    /// Returns the next available think dialog
    /// </summary>
    /// <returns></returns>
    public int GetAvailableThinkDialog()
    {
        for (int i = 0; i < ThinkGroups.Length; i++)
        {
            if (IsThinkDialogActive(i) == false)
            {
                return i;
            }
        }

        return -1;
    }

    /// <summary>
    /// Whether a think dialog is active.
    /// </summary>
    /// <param name="index">the think dialog index</param>
    /// <returns>true if the dialog is active, false otherwise</returns>
    public bool IsThinkDialogActive(int index)
    {
        if (index >= 0 && index < ThinkGroups.Length)
        {
            return ThinkGroups[index].DialogTextGroup.gameObject.activeSelf;
        }
        else
        {
            // An index out of range counts as busy, so callers never choose it as free.
            return true;
        }
    }

    /// <summary>
    /// Whether a text dialog is active.
    /// </summary>
    /// <param name="index">the dialog index</param>
    /// <returns>true if the dialog is active, false otherwise</returns>
    public bool IsTextDialogActive(int index)
    {
        if (index >= 0 && index < DialogGroups.Length)
        {
            return DialogGroups[index].DialogTextGroup.gameObject.activeSelf;
        }
        else
        {
            return true;
        }

    }

    /// <summary>
    /// Show a text dialog at the given position.
    /// </summary>
    /// <param name="index">the index of the dialog</param>
    /// <param name="text">text to be shown by the dialog</param>
    /// <param name="position">position of the dialog</param>
    public void ShowTextDialog(int index, string text, Vector2 position)
    {
        if (index >= 0 && index < DialogGroups.Length)
        {
            if (DialogGroups[index].DialogTextGroup)
            {
                DialogGroups[index].DialogTextGroup.gameObject.SetActive(true);
                DialogGroups[index].DialogTextGroup.gameObject.transform.localPosition = position;
            }

            if (DialogGroups[index].DialogText)
            {
                DialogGroups[index].DialogText.text = text;
            }

            if (DialogGroups[index].DialogImageSprite != null)
            {
                // A plain text dialog clears any leftover emoji sprite from earlier use of the
                // slot.
                DialogGroups[index].DialogImageSprite.sprite = null;
                DialogGroups[index].DialogImageSprite.gameObject.SetActive(false);

            }
        }
    }

    /// <summary>
    /// Show a text dialog at the given position.
    /// </summary>
    /// <param name="index">the index of the dialog</param>
    /// <param name="text">text to be shown by the dialog</param>
    /// <param name="position">position of the dialog</param>
    /// <param name="image">emoji to show next to the text</param>
    public void ShowTextDialog(int index, string text, Vector2 position, Texture2D image)
    {
        if (index >= 0 && index < DialogGroups.Length)
        {
            if (DialogGroups[index].DialogTextGroup)
            {
                DialogGroups[index].DialogTextGroup.gameObject.SetActive(true);
                DialogGroups[index].DialogTextGroup.gameObject.transform.localPosition = position;
            }

            if (DialogGroups[index].DialogText)
            {
                // The text is shown together with the image argument.
                DialogGroups[index].DialogText.text = text;
            }

            if (DialogGroups[index].DialogImageSprite != null)
            {
                if (image != null)
                {
                    DialogGroups[index].DialogImageSprite.sprite = Sprite.Create(image, new Rect(0f, 0f, image.width, image.height), new Vector2(0.5f, 0.5f));
                    DialogGroups[index].DialogImageSprite.gameObject.SetActive(true);
                }
                else
                {
                    DialogGroups[index].DialogImageSprite.sprite = null;
                    DialogGroups[index].DialogImageSprite.gameObject.SetActive(false);
                }

            }
        }
    }

    /// <summary>
    /// Show text dialog at default position
    /// </summary>
    /// <param name="index">dialog index</param>
    /// <param name="text">text to show</param>
    public void ShowTextDialog(int index, string text)
    {
        // Unlike the overloads with a position, there is no range check here, so an index outside
        // DialogGroups throws.
        ShowTextDialog(index, text, defaultDialogTexts[index]);
    }

    public void ShowTextDialog(int index, string text, Texture2D image)
    {
        ShowTextDialog(index, text, defaultDialogTexts[index], image);
    }

    /// <summary>
    /// Show narrative box (black bar at the bottom of the scene with text normally used 
    /// to show descriptions, sensory inputs or narration)
    /// </summary>
    /// <param name="text">text for the narrative box</param>
    /// <param name="pointerPos"> determine where the bottom arrow appears </param>
    public void ShowNarrativeBox(string text, float pointerPos = 0.5f)
    {
        // When subtitles are switched off in the options, the box is hidden instead of shown, so
        // the text never appears.
        if (ShuyanSceneManager.Instance && ShuyanSceneManager.Instance.optionsSerializeData != null
            && !ShuyanSceneManager.Instance.optionsSerializeData.subtitlesOn)
        {
            HideNarrativeBox();
            return;
        }

        if (NarrativeBox.DialogText)
        {
            NarrativeBox.DialogText.text = text;
        }

        float relativePosition = 0;

        if (narrativeBoxPointerThreshold != null)
        {
            // The pointer offset is scaled by how far the screen aspect is from about 16:9. At
            // exactly 16:9, aspectRatio is about 1 and pointerPos 0.5 gives an offset of 0, the
            // centre.
            float screenAspect = (float)Screen.width / (float)Screen.height;
            float aspectRatio = screenAspect / 1.7778f;
            // Maps pointerPos in 0..1 to an offset from the centre of the threshold rect. With a
            // width of 800 and pointerPos 0.75 at 16:9, the result is 600 - 400 = 200.
            relativePosition = (narrativeBoxPointerThreshold.rect.width * pointerPos * aspectRatio)
                            - (narrativeBoxPointerThreshold.rect.width * 0.5f * aspectRatio);
        }
        
        if (narrativeBoxPointer != null)
        {
            //hides the arrow when it's part of widescreen
            if (pointerPos < 0)
            {
                narrativeBoxPointer.transform.localScale = new Vector2(0f, 0f);
            }
            else
            {
                narrativeBoxPointer.transform.localScale = new Vector2(1f, 1f);
            }

            narrativeBoxPointer.anchoredPosition = new Vector2(relativePosition, narrativeBoxPointer.anchoredPosition.y);
            
        }

        if (narrativeBoxAnimator != null)
        {
            narrativeBoxAnimator.SetTrigger("Show");
        }
        else
        {
            StartNarrativeBoxFade(1f);
        }
    }

    /// <summary>
    /// Hide the narrative box.
    /// If we are skipping the current panel, we may hide the box directly without fading it out.
    /// </summary>
    /// <param name="forceClose">whether we want to close it directly</param>
    public void HideNarrativeBox(bool forceClose = false)
    {
        // A box that is already close to transparent is left alone, and its text is kept as it is.
        if (NarrativeBox.DialogTextGroup && NarrativeBox.DialogTextGroup.alpha > 0.1f)
        {
            if (NarrativeBox.DialogText)
            {
                NarrativeBox.DialogText.text = string.Empty;
            }

            if (forceClose)
            {
                // Stops any running fade so it cannot raise the alpha again after it has been
                // forced to zero.
                if (narrativeBoxFadeCoroutine != null)
                {
                    StopCoroutine(narrativeBoxFadeCoroutine);
                }
                NarrativeBox.DialogTextGroup.alpha = 0f;
            }
            else if (narrativeBoxAnimator != null)
            {
                narrativeBoxAnimator.SetTrigger("Hide");
            }
            else
            {
                StartNarrativeBoxFade(0f);
            }
        }
    }

    /// <summary>
    /// Start the narrative box fade in or out.
    /// </summary>
    /// <param name="targetAlpha">fade alpha target</param>
    private void StartNarrativeBoxFade(float targetAlpha)
    {
        // Only one fade runs at a time; a new target replaces the one already in progress.
        if (narrativeBoxFadeCoroutine != null)
        {
            StopCoroutine(narrativeBoxFadeCoroutine);
        }

        narrativeBoxFadeCoroutine = NarrativeBoxFade(targetAlpha, 0.15f);
        StartCoroutine(narrativeBoxFadeCoroutine);
    }

    /// <summary>
    /// Coroutine that fades the narrative box.
    /// </summary>
    private IEnumerator NarrativeBoxFade(float targetAlpha, float fadeTime = 0.15f)
    {
        if (NarrativeBox.DialogTextGroup != null)
        {
            float currentAlpha = NarrativeBox.DialogTextGroup.alpha;
            int multiplier = currentAlpha <= targetAlpha ? 1 : -1;
            float offset = 0;
            if (fadeTime > 0)
            {
                // The loop exits once the alpha is within 0.15 of the target, and the line after
                // the loop snaps it to the target exactly.
                while (Mathf.Abs(currentAlpha - targetAlpha) > 0.15f)
                {
                    // Each frame moves by the remaining gap times deltaTime over the time left.
                    // Because fadeTime shrinks, the steps grow larger near the end.
                    offset = Mathf.Abs(currentAlpha - targetAlpha) * Time.deltaTime / fadeTime;
                    // fadeTime can reach zero or go negative while the loop is still running,
                    // which makes the offset in the next pass very large or negative.
                    fadeTime -= Time.deltaTime;

                    currentAlpha += offset * multiplier;
                    NarrativeBox.DialogTextGroup.alpha = currentAlpha;

                    yield return new WaitForEndOfFrame();
                }
            }

            NarrativeBox.DialogTextGroup.alpha = targetAlpha;


        }

        yield return null;
    }

    /// <summary>
    /// Hide a text dialog
    /// </summary>
    /// <param name="index"></param>
    public void HideTextDialog(int index)
    {
        if (index >= 0 && index < DialogGroups.Length)
        {
            if (DialogGroups[index].DialogTextGroup)
            {
                DialogGroups[index].DialogTextGroup.gameObject.SetActive(false);
            }

            if (DialogGroups[index].DialogImageSprite != null)
            {
                DialogGroups[index].DialogImageSprite.sprite = null;
                DialogGroups[index].DialogImageSprite.gameObject.SetActive(false);

            }
        }
    }

    /// <summary>
    /// Show a think dialog.
    /// </summary>
    /// <param name="index">the index of the dialog</param>
    /// <param name="text">the text to show by the dialog</param>
    /// <param name="position">the position of the dialog</param>
    public void ShowThinkDialog(int index, string text, Vector2 position)
    {
        if (index >= 0 && index < ThinkGroups.Length)
        {
            if (ThinkGroups[index].DialogTextGroup.gameObject)
            {
                ThinkGroups[index].DialogTextGroup.gameObject.SetActive(true);
                ThinkGroups[index].DialogTextGroup.gameObject.transform.localPosition = position;
            }

            if (ThinkGroups[index].DialogText)
            {
                ThinkGroups[index].DialogText.text = text;
            }
        }
    }

    /// <summary>
    /// Hide a think dialog.
    /// </summary>
    /// <param name="index">the dialog index</param>
    public void HideThinkDialog(int index)
    {
        if (index >= 0 && index < ThinkGroups.Length)
        {
			if (ThinkGroups[index].DialogTextGroup)
				ThinkGroups[index].DialogTextGroup.gameObject.SetActive(false);
		}
    }

    /// <summary>
    /// Hide all text dialog, this doesn't include think dialogs / narration
    /// </summary>
    public void HideAllTextDialog(){
		for (int i = 0; i < DialogGroups.Length; i++) {
			HideTextDialog(i);
		}
	}

    /// <summary>
    /// Show the parallax layer of the scene.
    /// </summary>
    /// <param name="index">the index of the layer to show</param>
    public void ShowParallaxLayers(int index)
    {
        if (index < ParallaxLayers.Length && index >= 0)
        {
            if (ParallaxLayers[index].ParallaxSpriteRenderer)
            {
                ParallaxLayers[index].ParallaxSpriteRenderer.gameObject.SetActive(true);
            }
        }
        else
        {
            Debug.LogWarningFormat("Requested invalid parallax layer, index: {0}", index);
        }
    }

    /// <summary>
    /// Hide a specific parallax layer of the scene.
    /// </summary>
    /// <param name="index">the index of the layer to hide</param>
    public void HideParallaxLayers(int index)
    {
        if (index < ParallaxLayers.Length && index >= 0)
        {
            if (ParallaxLayers[index].ParallaxSpriteRenderer)
            {
                ParallaxLayers[index].ParallaxSpriteRenderer.sprite = null;
                ParallaxLayers[index].ParallaxSpriteRenderer.gameObject.SetActive(false);
                // Puts the layer back at the world position saved in Awake, undoing any movement
                // from the animation.
                ParallaxLayers[index].ParallaxSpriteRenderer.transform.position = ParallaxLayers[index].ParallaxSpritePosition;
                ParallaxLayers[index].ParallaxSpriteRenderer.transform.localScale = Vector3.one;
                ParallaxLayers[index].ParallaxSpriteRenderer.transform.eulerAngles = Vector3.zero;
                ParallaxLayers[index].ParallaxSpriteRenderer.color = Color.white;
            }
        }
        else
        {
            Debug.LogWarningFormat("Requested invalid parallax layer, index: {0}", index);
        }
    }

    /// <summary>
    /// Hide all parallax layers of this scene
    /// </summary>
    public void HideParallaxLayers()
    {
        if (ParallaxSpriteAnimation)
        {
            ParallaxSpriteAnimation.Stop();
            ParallaxSpriteAnimation.clip = null;
            // The animation root is reset before the layers, so each layer goes back to its saved
            // world position under an untransformed parent.
            ParallaxSpriteAnimation.transform.position = Vector3.zero;
            ParallaxSpriteAnimation.transform.eulerAngles = Vector3.zero;
            ParallaxSpriteAnimation.transform.localScale = Vector3.one;
        }


        for (int i = 0; i < ParallaxLayers.Length; i++)
        {
            HideParallaxLayers(i);
        }
    }

    /// <summary>
    /// Show the waiting timer canvas group
    /// </summary>
    public void ShowDecisionTimer()
    {
        if (DecisionTimerGroup)
        {
            DecisionTimerGroup.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Hide the waiting timer canvas group
    /// </summary>
    public void HideDecisionTimer()
    {
        if (DecisionTimerGroup != null)
        {
            DecisionTimerGroup.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Set the value of the waiting timer
    /// </summary>
    /// <param name="value">value to set the scale to</param>
    public void SetDecisionTimerValue(float value)
    {
        Vector3 scaleVector = new Vector3(value, 1f, 1f);
        if (DecisionTimerFill)
        {
            DecisionTimerFill.transform.localScale = scaleVector;
        }
    }

    /// <summary>
    /// Show decision buttons
    /// </summary>
    /// <param name="decisionDictionary">the dictonary containing the decision that represent each button</param>
    public void ShowDecisionButton(Dictionary<int, string> decisionDictionary)
    {
        // The caller's dictionary is copied, not cleared or shared, so the caller's data and any
        // running enumeration stay untouched.
        showDecisionDictionary = decisionDictionary != null ? new Dictionary<int, string>(decisionDictionary) : null;
        StartCoroutine(ShowDecisionButtonsCoroutine());
    }

    IEnumerator ShowDecisionButtonsCoroutine()
    {
        // An empty or null set of choices, or no configured buttons, shows nothing and starts no
        // fade-out.
        if (showDecisionDictionary != null && showDecisionDictionary.Count > 0 && DecisionButtonsGroup.Length > 0)
        {
            if (decisionIndexList.Count > 0)
            {
                decisionIndexList.Clear();
            }

            foreach (KeyValuePair<int, string> singleDecision in showDecisionDictionary)
            {
                int index = singleDecision.Key;
                // Dictionary keys are button slot indices; keys outside DecisionButtonsGroup are
                // logged and skipped.
                if (index >= 0 && index < DecisionButtonsGroup.Length)
                {
                    if (DecisionCanvasGroup != null)
                    {
                        DecisionCanvasGroup.gameObject.SetActive(true);
                    }

                    if (DecisionButtonsGroup[index].DecisionButtonLabel != null)
                    {
                        DecisionButtonsGroup[index].DecisionButtonLabel.text = singleDecision.Value;
                    }

                    if (DecisionButtonsGroup[index].DecisionButton != null)
                    {
                        DecisionButtonsGroup[index].DecisionButton.gameObject.SetActive(true);
                    }

                    if (DecisionButtonsGroup[index].DecisionButton != null)
                    {
                        DecisionButtonsGroup[index].DecisionButton.interactable = true;
                    }

                    if (DecisionButtonsGroup[index].DecisionButtonAnimator != null)
                    {
                        //once showDecisionDictionary is iterated and we have all the decision buttons with an animator, we animate it
                        decisionIndexList.Add(index);
                    }
                    else
                    {
                        if (DecisionButtonsGroup[index].DecisionButtonCanvasGroup != null)
                        {
                            DecisionButtonsGroup[index].DecisionButtonCanvasGroup.alpha = 1f;
                        }

                        yield return new WaitForSeconds(0.15f);
                    }
                }
                else
                {
                    Debug.LogWarningFormat("Requested invalid decision button, index: {0}", index);
                }
            }

            if (decisionIndexList != null && decisionIndexList.Count > 0)
            {
                // Waits for the whole staggered show before starting the fade-out, so the fade
                // does not cut the show animation short.
                yield return StartCoroutine(ShowDecisionButtonCoroutine());
            }

            if (cutsceneViewer)
            {
                float multiplier = 1f;
                // The fade speed is the inverse of the decision timeout. A 5 s timeout gives a
                // multiplier of 0.2; no timeout leaves it at 1.
                if (cutsceneViewer.current.timeOut > 0f)
                {
                    multiplier = 1f / cutsceneViewer.current.timeOut;
                }

                FadeOutDecisionButtons(multiplier);
                // Tells CutsceneViewer that the fade-out is already running for this decision.
                cutsceneViewer.fadeOutDecisionButtons = true;
            }
        }
    }

    IEnumerator ShowDecisionButtonCoroutine()
    {
        for (int i = 0; i < decisionIndexList.Count; i++)
        {
            int index = decisionIndexList[i];
            if (DecisionButtonsGroup[index].DecisionButtonAnimator != null)
            {
                DecisionButtonsGroup[index].DecisionButtonAnimator.SetTrigger("Show");
                yield return new WaitForSeconds(0.15f);
            }
        }
        // A short pause after the last button is shown, before the caller goes on to start the
        // fade-out.
        yield return new WaitForSeconds(0.25f);
    }

    void FadeOutDecisionButtons(float fadeOutMultipler)
    {
        // Only the buttons shown with an animator in the last ShowDecisionButton call receive the
        // fade-out.
        for (int i = 0; i < decisionIndexList.Count; i++)
        {
            int index = decisionIndexList[i];
            if (DecisionButtonsGroup[index].DecisionButtonAnimator != null)
            {
                DecisionButtonsGroup[index].DecisionButtonAnimator.SetFloat("FadeOutMultiplier", fadeOutMultipler);
                DecisionButtonsGroup[index].DecisionButtonAnimator.SetTrigger("FadeOut");
            }
        }
    }

    /// <summary>
    /// Hide all decision buttons
    /// </summary>
    public void HideDecisionButtons()
    {
        for (int i = 0; i < DecisionButtonsGroup.Length; i++)
        {
            if (DecisionButtonsGroup[i].DecisionButton != null)
            {
                DecisionButtonsGroup[i].DecisionButton.gameObject.SetActive(false);
            }

            if (DecisionButtonsGroup[i].DecisionButtonCanvasGroup != null)
            {
                DecisionButtonsGroup[i].DecisionButtonCanvasGroup.alpha = 0f;
            }
        }

        if (DecisionCanvasGroup != null)
        {
            DecisionCanvasGroup.gameObject.SetActive(false);
        }
    }


    /// <summary>
    /// Triggers when a decition button is pressed
    /// </summary>
    /// <param name="choice">the number of the decition button pressed</param>
    public void DecisionButtonPressed(int choice)
    {
        if (cutsceneViewer != null)
        {
            cutsceneViewer.DecisionMade(choice);
        }
    }

    /// <summary>
    /// After the player makes a decision, this highlight the selected one and hide the rest
    /// </summary>
    /// <param name="choice">the validated decision</param>
    public void ShowDecisionSelected(int choice)
    {
        for (int i = 0; i < DecisionButtonsGroup.Length; i++)
        {
            if (DecisionButtonsGroup[i].DecisionButton != null)
            {
                DecisionButtonsGroup[i].DecisionButton.interactable = false;
            }

            // Every button, selected or not, stops taking input first, so a second choice cannot
            // be made during the highlight.
            if (i == choice)
            {
                if (DecisionButtonsGroup[i].DecisionButtonAnimator != null)
                {
                    DecisionButtonsGroup[i].DecisionButtonAnimator.SetTrigger("Pressed");
                }
                else
                {
                    if (DecisionButtonsGroup[i].DecisionButton != null)
                    {
                        DecisionButtonsGroup[i].DecisionButton.transform.localScale = Vector3.one;
                    }
                    if (DecisionButtonsGroup[i].DecisionForegroundImage != null)
                    {
                        DecisionButtonsGroup[i].DecisionForegroundImage.color = Color.white;
                    }
                }
            }
            else
            {
                if (DecisionButtonsGroup[i].DecisionButtonAnimator != null)
                {
                    DecisionButtonsGroup[i].DecisionButtonAnimator.SetTrigger("Hide");
                }
                else if (DecisionButtonsGroup[i].DecisionButtonCanvasGroup != null)
                {
                    DecisionButtonsGroup[i].DecisionButtonCanvasGroup.alpha = 0f;
                }
            }
        }
    }

    /// <summary>
    /// Show the narrative dialogue gradient over the parallax entry.
    /// </summary>
    public void ShowNarrativeDialogueGradient()
    {
        if (ShuyanSceneManager.Instance && ShuyanSceneManager.Instance.optionsSerializeData != null
            && !ShuyanSceneManager.Instance.optionsSerializeData.subtitlesOn)
        {
            HideNarrativeDialogueGradient();
            return;
        }

        if (narrativeDialogueGradientImage != null && !narrativeDialogueGradientImage.enabled)
        {
            if (narrativeDialogueGradientAnimator != null)
            {
                narrativeDialogueGradientAnimator.SetTrigger("Show");
            }
        }
    }

    /// <summary>
    /// Hide the narrative dialogue gradient over the parallax entry.
    /// </summary>
    public void HideNarrativeDialogueGradient()
    {
        if (narrativeDialogueGradientImage != null && narrativeDialogueGradientImage.enabled)
        {
            if (narrativeDialogueGradientAnimator != null)
            {
                narrativeDialogueGradientAnimator.SetTrigger("Hide");
            }
        }
    }

    /// <summary>
    /// Triggers when next button is pressed
    /// </summary>
    public void NextButtonPressed()
    {
		if (cutsceneViewer != null)
		{
			cutsceneViewer.NextPanel();
		}

        if (AudioManagerUI.Instance != null)
            AudioManagerUI.PlaySfx(SfxType.MenuSwipe, 1f);

        if (NextButtonDelegate != null)
		{
			NextButtonDelegate();
		}

       // Resets the idle timer, so the button stays available for 2 s after a skip before Update
       // hides it.
       nextButtonTimer = 2f;
    }

    /// <summary>
    /// Display the next panel button
    /// </summary>
    public void ShowNextButton()
    {
        if (enableNextButton && NextButton != null)
        {
            // nextButtonAnimator is fetched in Start from NextButton, so this path requires Start
            // to have run first.
            nextButtonAnimator.SetBool(nextShowId, true);
        }

        // The timer restarts even when the button is disabled, so the Hide call still follows 2 s
        // later.
        nextButtonTimer = 2f;
    }

    /// <summary>
    /// On Update, hide next button after idle timer has expired
    /// </summary>
    public void Update()
    {
        if (nextButtonTimer > 0)
        {
            nextButtonTimer -= Time.deltaTime;

            // Fires once per countdown: HideNextButton sets the timer to 0, and the outer check
            // then skips it.
            if (nextButtonTimer <= 0)
            {
                HideNextButton();
            }
        }
    }

    /// <summary>
    /// Hide the next panel button
    /// </summary>
    public void HideNextButton()
    {
        if (NextButton != null)
        {
            nextButtonAnimator.SetBool(nextShowId, false);
        }

        nextButtonTimer = 0;
    }

    /// <summary>
    /// Play unity animation that parallax layers are using
    /// </summary>
    public void PlayUnityAnimation()
    {
        if (cutsceneViewer == null)
        {
            cutsceneViewer = FindObjectOfType<CutsceneViewer>();
        }

        if (ParallaxSpriteAnimation != null && cutsceneViewer != null)
        {
            if (cutsceneViewer.current.unityAnimationClip != null)
            {
                // The clip is added under its own name before being played. The Animation
                // component can only play clips it holds.
                ParallaxSpriteAnimation.AddClip(cutsceneViewer.current.unityAnimationClip, cutsceneViewer.current.unityAnimationClip.name);
                ParallaxSpriteAnimation.clip = cutsceneViewer.current.unityAnimationClip;
                ParallaxSpriteAnimation.Play();
            }
            else 
            {
                ParallaxSpriteAnimation.clip = null;
                ParallaxSpriteAnimation.Stop();
            }
        }
    }

    /// <summary>
    /// Starts the cool down so the player cannot skip before time elapses. This avoids skipping part of the
    /// scene as it's loading (e.g. could be loading audio that depends on precise timing).
    /// </summary>
    /// <param name="coolDownTime">cool down time</param>
    public void StartCoolDown(float coolDownTime = -1)
    {
        coolDown = true;

        if (coolDownTime < 0)
        {
            // A negative time is stored as is, so the lockout never expires by time; OnPointerDown
            // then keeps returning until StopCoolDown is called. The default of -1 therefore means
            // "locked until cleared".
            coolDownTimer = coolDownTime;
        }
        else
        {
            // Stores an absolute deadline. With a time of 0.4 called at Time.time 10, taps are
            // ignored until Time.time passes 10.4.
            coolDownTimer = Time.time + coolDownTime;
        }
    }

    /// <summary>
    /// Clear the cool down
    /// </summary>
    public void StopCoolDown()
    {
        coolDown = false;
        coolDownTimer = 0;
    }

    /// <summary>
    /// Unity event trigger receiver for when the pointer gets down (finger press)
    /// </summary>
    /// <param name="eventData">event data</param>
    public void OnPointerDown(PointerEventData eventData)
    {
        if (coolDown)
        {
            // A deadline that is zero or positive and already passed clears the lockout and lets
            // this press start a tap. A negative stored value never passes this check.
            if (coolDownTimer >= 0 && coolDownTimer < Time.time)
            {
                StopCoolDown();
            }
            else
            {
                // The press is swallowed while locked, so tap stays false and the matching release
                // cannot show the next button.
                return;
            }
        }

        tap = true;
        tapTimer = Time.time + tapThreshold;
    }

    /// <summary>
    /// Unity event trigger receiver for when the pointer gets up (finger press: release)
    /// </summary>
    /// <param name="eventData">event data</param>
    public void OnPointerUp(PointerEventData eventData)
    {
        if (coolDown)
        {
            // While the lockout is on, a release neither skips nor shows the button, even for a
            // press that began before the lockout started.
            tap = false;
            return;
        }

        //if the swipe is large enough we just skip the current panel
        if (eventData.pressPosition.x - eventData.position.x > Screen.height * 0.3f)
        {
            NextButtonPressed();
            // Clearing tap here stops the same release from also showing the next button after the
            // skip.
            tap = false;
        }

        //otherwise we just show the button
        if (tap)
        {
            // A press held longer than tapThreshold (0.3 s) is treated as a hold rather than a tap
            // and shows nothing.
            if (tapTimer > Time.time)
            {
                ShowNextButton();
            }

        }

        // Reset on every release so a later release without a fresh press cannot act on a stale
        // tap.
        tap = false;
    }
}
