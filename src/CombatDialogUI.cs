using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Speech bubbles, think bubbles and the narration box shown during combat by the PlayMaker dialog
/// actions. A slot is free while its group is inactive; bad indexes (such as -1 when every slot is
/// busy) are ignored.
/// </summary>
public class CombatDialogUI : MonoBehaviour
{
    public UNarrativeViewer.DialogGroup[] DialogGroups;
    public UNarrativeViewer.DialogGroup[] ThinkGroups;
    public UNarrativeViewer.DialogGroup NarrativeBox;

    /// <summary>
    /// The first free text dialog slot, or -1.
    /// </summary>
    public int GetAvailableTextDialog()
    {
        return GetAvailable(DialogGroups);
    }

    public int GetAvailableThinkDialog()
    {
        return GetAvailable(ThinkGroups);
    }

    /// <summary>
    /// Shows the text at the slot's authored position; the character image shows beside it only
    /// when showImage is set and an image is given.
    /// </summary>
    public void ShowTextDialog(int index, string text, Sprite characterImage, bool showImage)
    {
        if (!IsValid(DialogGroups, index))
            return;

        SetGroupActive(DialogGroups[index], true);
        if (DialogGroups[index].DialogText)
        {
            DialogGroups[index].DialogText.text = text;
        }

        Image image = DialogGroups[index].DialogImageSprite;
        if (image)
        {
            bool show = showImage && characterImage != null;
            image.sprite = show ? characterImage : null;
            image.gameObject.SetActive(show);
        }
    }

    public void HideTextDialog(int index)
    {
        if (IsValid(DialogGroups, index))
        {
            SetGroupActive(DialogGroups[index], false);
        }
    }

    public void ShowThinkDialog(int index, string text, Vector2 position)
    {
        if (!IsValid(ThinkGroups, index))
            return;

        SetGroupActive(ThinkGroups[index], true);
        if (ThinkGroups[index].DialogTextGroup)
        {
            ThinkGroups[index].DialogTextGroup.transform.localPosition = position;
        }
        if (ThinkGroups[index].DialogText)
        {
            ThinkGroups[index].DialogText.text = text;
        }
    }

    public void HideThinkDialog(int index)
    {
        if (IsValid(ThinkGroups, index))
        {
            SetGroupActive(ThinkGroups[index], false);
        }
    }

    public void ShowNarrativeBox(string text)
    {
        if (NarrativeBox.DialogText)
        {
            NarrativeBox.DialogText.text = text;
        }
        SetGroupActive(NarrativeBox, true);
    }

    public void HideNarrativeBox()
    {
        if (NarrativeBox.DialogText)
        {
            NarrativeBox.DialogText.text = string.Empty;
        }
        SetGroupActive(NarrativeBox, false);
    }

    private int GetAvailable(UNarrativeViewer.DialogGroup[] groups)
    {
        if (groups == null)
            return -1;

        for (int i = 0; i < groups.Length; i++)
        {
            if (groups[i].DialogTextGroup && !groups[i].DialogTextGroup.gameObject.activeSelf)
                return i;
        }
        return -1;
    }

    private bool IsValid(UNarrativeViewer.DialogGroup[] groups, int index)
    {
        return groups != null && index >= 0 && index < groups.Length;
    }

    private void SetGroupActive(UNarrativeViewer.DialogGroup group, bool active)
    {
        if (group.DialogTextGroup)
        {
            group.DialogTextGroup.gameObject.SetActive(active);
        }
    }
}
