/*
 * Shows a tutorial text box through the scene's TutorialUIController. It uses a localized string
 * stored under the state name plus "_ShowTutorialText" when one exists. The box is placed at a
 * fixed canvas position, at the controller's position reference, or on a target that is followed
 * each frame. With a positive DisplayTextForSeconds, the action hides the text and finishes after
 * that much unpaused real time. Otherwise it stays until the state exits, and OnExit hides the
 * text.
 */
using UnityEngine;
using HutongGames.PlayMaker;

[ActionCategory ("Shuyan Custom Actions")]
public class ShowTutorialText : FsmStateAction
{
    [RequiredField][HutongGames.PlayMaker.Tooltip("Message that will be displayed in the window")]
    public string Text;
    [HutongGames.PlayMaker.Tooltip("The position on the screen in Pixels or the offset if TargetObject is set")]
    public Vector2 TextPosition;
    [HutongGames.PlayMaker.Tooltip("If time is greater than zero the dialog will only be shown for that time")]
    public float DisplayTextForSeconds;
    [HutongGames.PlayMaker.Tooltip("Target Game Object to center icon around")]
    public GameObject TargetObject;
    public bool showInfoIcon;

    /// <summary>
    /// Real time, in unscaledTime seconds, from which the display is timed; it is pushed forward
    /// while paused.
    /// </summary>
    private float startTime;
    private bool completedTimedDisplay;

    private TutorialUIController tutorialUI;
    private bool isTargetUIObject;

    private float offsetMultiplier = 1;

    public override void OnEnter()
    {
        tutorialUI = UnityEngine.Object.FindObjectOfType<TutorialUIController>();
        // Without a controller or text nothing is shown, yet the timing below still runs and can
        // finish the action.
        if (tutorialUI != null && !string.IsNullOrEmpty(Text))
        {
            string key = base.State.Name + "_ShowTutorialText";
            string localizedValue = LocalizationManager.Instance.GetValue (key);

            if (localizedValue != string.Empty)
                tutorialUI.tutorialText.text = localizedValue;
            else
                tutorialUI.tutorialText.text = Text;
            
            if (tutorialUI.canvasRectTransform)
            {
                offsetMultiplier = tutorialUI.canvasRectTransform.localScale.y;
            }

            if (TargetObject == null)
            {   // if the target object isn't specified, use the pos ref from the tutorial UI
                // This writes the fallback into the public field, so it stays set the next time
                // the state is entered.
                TargetObject = tutorialUI.tutorialTextPosReference;
            }

            if (TargetObject == null)
            {
                // Example: TextPosition (200, 100) on a canvas scaled 0.5 gives (100, 50, 0).
                Vector3 posOnCanvas = (Vector3)TextPosition * offsetMultiplier;
                tutorialUI.SetTutorialTextPosition(posOnCanvas);
            }
            else
            {
                if (TargetObject.GetComponent<RectTransform>() != null)
                {   // it is a ui object
                    isTargetUIObject = true;
                }
                else
                {   // it is a non UI object
                    isTargetUIObject = false;
                }

                CenterAroundTargetObject();
            }

            tutorialUI.ShowTutorialText(showInfoIcon);
        }

        // A zero or negative duration marks the display as done, so OnUpdate never times it out.
        if (DisplayTextForSeconds <= 0)
        {
            completedTimedDisplay = true;
        }
        else
        {
            startTime = Time.unscaledTime;
            completedTimedDisplay = false;
        }
    }

    public override void OnUpdate()
    {
        // Rechecks the controller and text because OnEnter skips all placement without them.
        if (TargetObject != null && tutorialUI != null && !string.IsNullOrEmpty(Text))
        {
            CenterAroundTargetObject();
        }

        if(GameManager.IsPaused)
        {
            // While paused, the start moves on by each frame's real time, so paused time does not
            // count (the authored duration stays as it is for the next time the state is entered).
            startTime += Time.unscaledDeltaTime;
        }

        if (completedTimedDisplay == false)
        {
            // Example: entering at unscaled time 10 with 3 seconds hides the text at 13, or at 15
            // after a 2 second pause.
            if (DisplayTextForSeconds + startTime <= Time.unscaledTime)
            {
                completedTimedDisplay = true;
                HideTutorialText();
                Finish();
            }
        }
    }

    public override void OnExit()
    {
        HideTutorialText();
    }

    private void HideTutorialText()
    {
        if (tutorialUI != null)
        {
            tutorialUI.HideTutorialText();
        }
    }

    private void CenterAroundTargetObject()
    {
        if (isTargetUIObject)
        {
            // UI targets reread the canvas scale on every call; world targets keep the value read
            // in OnEnter.
            offsetMultiplier = tutorialUI.canvasRectTransform.localScale.y;
            tutorialUI.SetTutorialTextPosition(TargetObject.transform.position + new Vector3(TextPosition.x, TextPosition.y, 0) * offsetMultiplier);
        }
        else
        {
            // World targets are projected to screen pixels through the main camera, dropping
            // depth.
            Vector2 screenPoint = Camera.main.WorldToScreenPoint(TargetObject.transform.position);
            tutorialUI.SetTutorialTextPosition(screenPoint + TextPosition * offsetMultiplier);
        }
    }
} 
