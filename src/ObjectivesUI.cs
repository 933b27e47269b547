using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ObjectivesUI : MonoBehaviour
{
    #region Properties

    #region Publicly Accessible
    public GameObject objectiveTextLayoutObj; // The game object associated with the objective text layout
    public Text[] objectiveTexts; // Array-holder of Text UI objects to hold the objective text in
    public float displayTime = 5f; // default display time in seconds
    #endregion
    #region Internal Use

    private Animator animator; // reference to animator for triggering animations
    private float displayTimer = 0f; // timer to track display time
    private IEnumerator delayCoroutine; // the instance coroutine to control UI delay display
    /// <summary>
    /// Hashed once so each trigger call avoids a string lookup.
    /// </summary>
    private int showId = Animator.StringToHash("Show"); // stringhash for the Show animation
    private int hideId = Animator.StringToHash("Hide"); // stringhash for the Hide animation
    #endregion

    #endregion

    #region Unity Methods
    private void Awake()
    {
        // Get reference to animator if exists
        animator = GetComponent<Animator>();
    }

    private void Start()
    {
        // Display objective UI for duration set in displayTime, or default time if not set or timer is 0
        ShowObjectives(displayTime);
    }

    private void OnDisable()
    {
        if (null != delayCoroutine)
        {
            StopCoroutine(delayCoroutine);
            delayCoroutine = null;
        }
    }
    #endregion

    #region Members
    /// <summary>
    /// Trigger show animation
    /// </summary>
    private void Show()
    {
        // AUDIO HOOK for menu actions
        if (null != AudioManagerUI.Instance)
        {
            AudioManagerUI.PlaySfx(SfxType.Objective);
        }

        if (animator)
        {
            // Clear any unconsumed Hide trigger first so it cannot fire right after Show and close
            // the panel again.
            animator.ResetTrigger(hideId);
            animator.SetTrigger(showId);
        }
        else
        {
            // This must run before StartCoroutine below, because coroutines cannot start on an
            // inactive object.
            gameObject.SetActive(true);
        }

        // Restart the countdown so a repeated call is not hidden early by an older timer.
        if (null != delayCoroutine)
        {
            StopCoroutine(delayCoroutine);
            delayCoroutine = null;
        }

        delayCoroutine = DelayCoroutine();
        StartCoroutine(delayCoroutine);
    }

    /// <summary>
    /// Trigger Hide animation
    /// </summary>
    private void Hide()
    {
        // AUDIO HOOK for menu actions
        if (null != AudioManagerUI.Instance)
        {
            AudioManagerUI.PlaySfx(SfxType.Objective);
        }

        if (animator)
        {
            // Clear a pending Show trigger so it cannot reopen the panel after this Hide.
            animator.ResetTrigger(showId);
            animator.SetTrigger(hideId);
        }
        else
        {
            gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Read authored objectives and populate the UI texts. Show the UI for a duration (seconds) if provided.
    /// If `time <= 0`, defaults to 5 seconds.
    /// </summary>
    public void ShowObjectives(float time)
    {
        displayTimer = 0f;
        if (null == LevelObjectivesManager.Instance) return;

        // Hide layout by default
        if (objectiveTextLayoutObj)
        {
            // The layout stays hidden on every early return below.
            objectiveTextLayoutObj.SetActive(false);
        }

        if ((LevelObjectivesManager.Instance.winObjectives == null || LevelObjectivesManager.Instance.winObjectives.Length == 0) &&
            (LevelObjectivesManager.Instance.loseObjectives == null || LevelObjectivesManager.Instance.loseObjectives.Length == 0))
        {
            return;
        }

        if (objectiveTexts == null || objectiveTexts.Length == 0) return;

        // Collect objectives: winObjectives then loseObjectives
        List<ObjectiveBase> collected = new List<ObjectiveBase>();
        // Win objectives take the first slots and lose objectives follow; objectives beyond the
        // slot count are not shown.
        if (LevelObjectivesManager.Instance.winObjectives != null) collected.AddRange(LevelObjectivesManager.Instance.winObjectives);
        if (LevelObjectivesManager.Instance.loseObjectives != null) collected.AddRange(LevelObjectivesManager.Instance.loseObjectives);

        int used = 0;

        // Fill the available slots with the collected objectives
        for (int i = 0; i < collected.Count; i++)
        {
            ObjectiveBase obj = collected[i];
            if (obj == null) continue;
            if (string.IsNullOrEmpty(obj.objectiveName)) continue; // skip objectives without a name

            if (used < objectiveTexts.Length && objectiveTexts[used] != null)
            {
                objectiveTexts[used].text = obj.objectiveName;
                objectiveTexts[used].gameObject.SetActive(true);
                used++;
            }
        }

        // Nothing is shown or timed unless at least one named objective filled a slot.
        if (objectiveTextLayoutObj && used > 0)
        {
            objectiveTextLayoutObj.SetActive(true);
            // Example: a time of 0 or -2 gives 5 seconds.
            if (time <= 0f) time = 5f;
            displayTimer = time;
            Show();
        }
    }

    #endregion

    #region IEnumerators
    private IEnumerator DelayCoroutine()
    {
        // displayTimer is read when the coroutine starts, so ShowObjectives sets it before calling
        // Show.
        yield return new WaitForSeconds(displayTimer);

        Hide();
    }

    #endregion
}
