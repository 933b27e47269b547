/*
 * Shows and hides the tutorial text box, its info icon and a background overlay, and moves the
 * text box. Start hides the text and overlay, and takes the canvas RectTransform from a Canvas on
 * the root when none is assigned.
 */
using UnityEngine;
using UnityEngine.UI;

public class TutorialUIController : MonoBehaviour
{

    public GameObject tutorialTextLayoutObj;
    public GameObject tutorialIconObj;
    public Text tutorialText;

    public Text TimerText;

    public RectTransform canvasRectTransform;
    public GameObject tutorialTextPosReference;

    public GameObject tutorialBackground;

    // Use this for initialization
    void Start()
    {
        HideTutorialText();
        HideTutorialOverlay();

        if (canvasRectTransform == null)
        {
            Canvas canvas = transform.root.GetComponent<Canvas>();
            if (canvas != null) canvasRectTransform = canvas.GetComponent<RectTransform>();
        }
    }

    /// <summary>
    /// Text and icon are changed only when their state differs, while Hide toggles just the layout
    /// object, so a later Show brings back whatever text and icon state was left.
    /// </summary>
    public void ShowTutorialText(bool showInfoIcon = true)
    {
        if (tutorialText && !tutorialText.gameObject.activeSelf)
        {
            tutorialText.gameObject.SetActive(true);
        }
        if (tutorialIconObj && tutorialIconObj.activeSelf != showInfoIcon)
        {
            tutorialIconObj.SetActive(showInfoIcon);
        }
        if (tutorialTextLayoutObj) tutorialTextLayoutObj.SetActive(true);
    }

    public void HideTutorialText()
    {
        if (tutorialTextLayoutObj) tutorialTextLayoutObj.SetActive(false);
    }

    /// <summary>
    /// Sets the layout object's world position, not one local to the canvas.
    /// </summary>
    public void SetTutorialTextPosition(Vector3 pos)
    {
        if (tutorialTextLayoutObj)
        {
            tutorialTextLayoutObj.transform.position = pos;
        }
    }

    public void ShowTutorialOverlay()
    {
        if (tutorialBackground) tutorialBackground.SetActive(true);
    }

    public void HideTutorialOverlay()
    {
        if (tutorialBackground) tutorialBackground.SetActive(false);
    }
}
