using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A panel that asks the player to choose: each choice has a button, and next[i] is the branch
/// for choice i. CutsceneViewer waits for madeChoice, or takes choiceDefault when time runs out.
/// </summary>
public class CutsceneDecider : CutscenePanel
{
    public List<CutsceneChoice> CutsceneChoices = new List<CutsceneChoice>();
    public int choiceDefault = 0;

    // Set from the decision buttons through CutsceneViewer.DecisionMade.
    [HideInInspector]
    public int choice;
    [HideInInspector]
    public bool madeChoice;

    /// <summary>
    /// Shows one button per choice; the labels are translated under "name-index", e.g.
    /// "Decider-0".
    /// </summary>
    public override void Show(CutscenePanel previous)
    {
        base.Show(previous);

        if (UNarrativeViewer.Instance == null)
            return;

        Dictionary<int, string> buttons = new Dictionary<int, string>();
        for (int i = 0; i < CutsceneChoices.Count; i++)
        {
            if (CutsceneChoices[i] == null)
                continue;

            string text = CutsceneChoices[i].ButtonText;
            if (LocalizationManager.Instance)
            {
                string localized = LocalizationManager.Instance.GetValue(name + "-" + i);
                if (!string.IsNullOrEmpty(localized))
                    text = localized;
            }
            buttons[i] = text;
        }
        UNarrativeViewer.Instance.ShowDecisionButton(buttons);
    }

    public override void Deactivate()
    {
        if (UNarrativeViewer.Instance)
        {
            UNarrativeViewer.Instance.HideDecisionButtons();
        }
        base.Deactivate();
    }
}
