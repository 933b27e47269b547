/*
 * Save-slot picker. Show marks the active slot's toggle and labels each slot with its episode and
 * save time, or as empty, using the sessions stored by the scene manager. Picking a slot only
 * records it; Hide commits the choice, switching to that save and loading or creating it when it
 * differs from the current one. Deleting asks for confirmation through the shared popup and blanks
 * the row on success. It also leaves deleteSlot set, so Hide reloads that slot if it is still
 * selected.
 */
using UnityEngine;

using DG.Tweening;

using UnityEngine.SceneManagement;
using UnityEngine.UI;

[System.Serializable]
public class SaveSlotElement
{
    public Toggle saveSlotToggle;
    public Text saveSlotLabelText;
    public Text saveSlotDateText;
    public Button deleteSlotButton;

    public GameObject saveSlotUsedObj;
}

public class SaveSlotsUI : BaseGameUI
{
    public SaveSlotElement[] saveSlotElements;

    /// <summary>
    /// Slot index chosen in the picker and committed to the scene manager in Hide; -1 means none
    /// yet.
    /// </summary>
    private int saveSlot = -1;
    /// <summary>
    /// Slot whose deletion is pending or done since the last Hide; -1 when there is none.
    /// </summary>
    private int deleteSlot = -1;

    private float clickTime = 0f;

    protected override void Awake()
    {
        base.Awake();

        // Indexes 0 to 3 directly, so saveSlotElements must hold at least four entries.
        selectableUI.Add(saveSlotElements[0].saveSlotToggle);
        selectableUI.Add(saveSlotElements[1].saveSlotToggle);
        selectableUI.Add(saveSlotElements[2].saveSlotToggle);
        selectableUI.Add(saveSlotElements[3].saveSlotToggle);
    }

    public override void Show(bool playSound = true)
    {
        // Falls back to slot 0 when there is no scene manager.
        saveSlot = Singleton<ShuyanSceneManager>.Instance != null ? Singleton<ShuyanSceneManager>.Instance.currentSaveSlot : 0;

        // Toggles are synced only when the slot is in range. Only the active slot is switched on,
        // and toggles already in the right state are left alone.
        if (saveSlotElements != null && saveSlotElements.Length > 0 && saveSlot >= 0 && saveSlot < saveSlotElements.Length)
        {
            for (int i = 0; i < saveSlotElements.Length; ++i)
            {
                if (saveSlotElements[i] != null && saveSlotElements[i].saveSlotToggle != null)
                {
                    if (i == saveSlot && !saveSlotElements[i].saveSlotToggle.isOn)
                    {
                        saveSlotElements[i].saveSlotToggle.isOn = true;
                    }
                    else if (i != saveSlot && saveSlotElements[i].saveSlotToggle.isOn)
                    {
                        saveSlotElements[i].saveSlotToggle.isOn = false;
                    }
                }
            }
        }

        

        if (Singleton<ShuyanSceneManager>.Instance && saveSlotElements != null)
        {
            string episodeStr = "Episode";
            string emptyStr = "Empty";
            if (Singleton<LocalizationManager>.Instance)
            {
                string localizedStr = Singleton<LocalizationManager>.Instance.GetValue("EPISODE");
                if (!string.IsNullOrEmpty(localizedStr))
                {
                    episodeStr = localizedStr;
                }

                localizedStr = Singleton<LocalizationManager>.Instance.GetValue("EMPTY");
                if (!string.IsNullOrEmpty(localizedStr))
                {
                    emptyStr = localizedStr;
                }
            }

            for (int i = 0; i < saveSlotElements.Length; ++i)
            {
                int sessionEpisode;
                System.DateTime sessionDate;
                // Each slot is queried by its index. A used slot shows the localized word plus the
                // episode, such as "Episode 2"; an unused one shows the localized "Empty" and no
                // date. The date has an abbreviated month, two-digit day, year and 12-hour time
                // with AM/PM.
                bool isUsed = Singleton<ShuyanSceneManager>.Instance.GetLastSavedSession(i, out sessionEpisode, out sessionDate);
                if (saveSlotElements[i] != null)
                {
                    if (saveSlotElements[i].saveSlotLabelText != null)
                    {
                        saveSlotElements[i].saveSlotLabelText.text = isUsed ? episodeStr + " " + sessionEpisode : emptyStr;
                    }
                    if (saveSlotElements[i].saveSlotDateText != null)
                    {
                        saveSlotElements[i].saveSlotDateText.text = isUsed ? string.Format("{0:MMM dd, yyyy hh:mm tt}", sessionDate) : string.Empty;
                    }
                    if (saveSlotElements[i].saveSlotUsedObj != null)
                    {
                        saveSlotElements[i].saveSlotUsedObj.SetActive(isUsed);
                    }
                    if (saveSlotElements[i].deleteSlotButton != null)
                    {
                        saveSlotElements[i].deleteSlotButton.gameObject.SetActive(isUsed);
                    }
                }
            }
        }

        base.Show();
    }

    public override void Hide()
    {
        if (saveSlot >= 0 && Singleton<ShuyanSceneManager>.Instance)
        {
            // Reloads when the selection changed or when the selected slot was just deleted, so a
            // fresh save is created in the emptied slot. Closing with the current, undeleted slot
            // does nothing.
            if (saveSlot != Singleton<ShuyanSceneManager>.Instance.currentSaveSlot || saveSlot == deleteSlot)
            {
                Singleton<ShuyanSceneManager>.Instance.currentSaveSlot = saveSlot;
                Singleton<ShuyanSceneManager>.Instance.LoadOrCreateSaveGame(saveSlot);

                if (Singleton<MainUIInterfaceManager>.Instance)
                {
                    Singleton<MainUIInterfaceManager>.Instance.SetMainMenuPlayButtonStatus();
                }
            }
        }

        deleteSlot = -1;
        base.Hide();
    }

    public void SetSaveSlot(int slotNo)
    {
        if (AudioManagerUI.Instance != null)
        {
            AudioManagerUI.PlaySfx(SfxType.ButtonPress);
        }

        // Only records the choice; nothing is loaded until Hide.
        saveSlot = slotNo;
    }

    public void DeleteSaveSlot(int slotNo)
    {
        // Recorded before the popup opens because DeleteSlot reads the slot from this field; the
        // No handler resets it to -1.
        deleteSlot = slotNo;
        if (Singleton<MainUIInterfaceManager>.Instance.popUpUIScript)
        {
            string areYouSureStr = "Are You Sure?";
            string deleteWarningStr = "Deleting this save cannot be undone?";
            if (Singleton<LocalizationManager>.Instance)
            {
                string localizedStr = Singleton<LocalizationManager>.Instance.GetValue("ARE_YOU_SURE");
                if (!string.IsNullOrEmpty(localizedStr)) { areYouSureStr = localizedStr; }

                localizedStr = Singleton<LocalizationManager>.Instance.GetValue("DELETE_SAVE_WARNING");
                if (!string.IsNullOrEmpty(localizedStr)) { deleteWarningStr = localizedStr; }
            }

            Singleton<MainUIInterfaceManager>.Instance.popUpUIScript.ShowPopUp(areYouSureStr, deleteWarningStr, DeleteSlot, () => { deleteSlot = -1; });
        }
    }

    private void DeleteSlot()
    {
        if (Singleton<ShuyanSceneManager>.Instance && Singleton<ShuyanSceneManager>.Instance.PlayerData != null)
        {
            // A failed or impossible delete resets deleteSlot, so Hide doesn't treat the slot as
            // deleted. A successful one keeps it set.
            bool isSuccessful = Singleton<ShuyanSceneManager>.Instance.PlayerData.DeleteSaveGame(deleteSlot);
            if (isSuccessful)
            {
                // On success the row is blanked in place, the same way Show draws an unused slot,
                // instead of redrawing all the slots.
                if (saveSlotElements != null && saveSlotElements[deleteSlot] != null)
                {
                    string emptyStr = "Empty";
                    if (Singleton<LocalizationManager>.Instance)
                    {
                        string localizedStr = Singleton<LocalizationManager>.Instance.GetValue("EMPTY");
                        if (!string.IsNullOrEmpty(localizedStr))
                        {
                            emptyStr = localizedStr;
                        }
                    }

                    if (saveSlotElements[deleteSlot].saveSlotLabelText != null)
                    {
                        saveSlotElements[deleteSlot].saveSlotLabelText.text = emptyStr;
                    }

                    if (saveSlotElements[deleteSlot].saveSlotDateText != null)
                    {
                        saveSlotElements[deleteSlot].saveSlotDateText.text = string.Empty;
                    }

                    if (saveSlotElements[deleteSlot].saveSlotUsedObj != null)
                    {
                        saveSlotElements[deleteSlot].saveSlotUsedObj.SetActive(false);
                    }

                    if (saveSlotElements[deleteSlot].deleteSlotButton != null)
                    {
                        saveSlotElements[deleteSlot].deleteSlotButton.gameObject.SetActive(false);
                    }

                    Singleton<MainUIInterfaceManager>.Instance.SetMainMenuPlayButtonStatus();
                    Singleton<MainUIInterfaceManager>.Instance.SetEpisodePage(1);
                }
            }
            else
            {
                deleteSlot = -1;
            }
        }
        else
        {
            deleteSlot = -1;
        }

        
    }

   
}
