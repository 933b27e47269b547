/*
 * Provides state actions that show and hide the combat dialog boxes, narration box and think
 * bubbles on the scene's CombatDialogUI. Each action looks that UI up with FindObjectOfType and
 * skips the UI call when none is found. Show actions for dialogs and bubbles write the slot id
 * they get into DialogId, which a Hide action given the same id can close. With
 * CloseDialogOnComplete they stay running until Duration has passed and then hide the box
 * themselves; otherwise they finish at once and leave it shown.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
    [ActionCategory("Shuyan Custom Actions")]
    public class HideDialogDialog : FsmStateAction
    {
        /// <summary>
        /// The id of the text dialog slot to hide; it defaults to -1 and is passed to the UI
        /// unchanged.
        /// </summary>
        public FsmInt DialogId = -1;

        public override void OnEnter()
        {
            CombatDialogUI combatDialogUI = GameObject.FindObjectOfType<CombatDialogUI>();
            if (combatDialogUI)
            {
                combatDialogUI.HideTextDialog(DialogId.Value);
            }

            Finish();
        }
    }

    [ActionCategory("Shuyan Custom Actions")]
    public class HideNarrativeBox : FsmStateAction
    {
        public override void OnEnter()
        {
            CombatDialogUI combatDialogUI = GameObject.FindObjectOfType<CombatDialogUI>();
            if (combatDialogUI)
            {
                combatDialogUI.HideNarrativeBox();
            }

            Finish();
        }
    }

    [ActionCategory("Shuyan Custom Actions")]
    public class HideThinkBubble : FsmStateAction
    {
        public FsmInt DialogId = -1;

        public override void OnEnter()
        {
            CombatDialogUI combatDialogUI = GameObject.FindObjectOfType<CombatDialogUI>();
            if (combatDialogUI)
            {
                combatDialogUI.HideThinkDialog(DialogId.Value);
            }

            Finish();
        }
    }

    [ActionCategory("Shuyan Custom Actions")]
    public class ShowDialogDialog : FsmStateAction
    {
        private const float DIALOG_BACKGROUND_WIDTH = 400f;
        private const float DIALOG_FACE_WIDTH = 138.54f;
        private const float DIALOG_BORDER_SIZE = 7.63f;
        private const float DIALOG_TEXT_SIZE = 396.1f;
        public FsmString DialogText = "ShowDialogDialog";
        public FsmFloat Duration = 3f;
        public Sprite CharacterImage; // Sprites aren't supported by playmaker yet...
        /// <summary>
        /// Overwritten on entry with the free slot id from CombatDialogUI whenever the UI is found;
        /// that id is what CloseDialog and HideDialogDialog use to hide the box.
        /// </summary>
        public FsmInt DialogId = -1;
        public bool CloseDialogOnComplete = true;

        /// <summary>
        /// Time at which the timed dialog closes; only read while CloseDialogOnComplete keeps the
        /// action running.
        /// </summary>
        private float endTime = float.MinValue;
        /// <summary>
        /// Reset on each entry so a re-entered state can close its new dialog.
        /// </summary>
        private bool dialogClosed = false;
        private CombatDialogUI combatDialogUI;

        public override void OnEnter()
        {
            dialogClosed = false;
            // Empty or unset text shows nothing and finishes immediately.
            if (DialogText.IsNone || string.IsNullOrEmpty(DialogText.Value))
            {
                Finish();
            }
            else
            {
                combatDialogUI = GameObject.FindObjectOfType<CombatDialogUI>();
                if (combatDialogUI)
                {
                    // The slot id is fetched before SetupDialogGroup runs, since the show call
                    // uses DialogId.Value.
                    DialogId.Value = combatDialogUI.GetAvailableTextDialog();
                    SetupDialogGroup(DialogId.Value);
                }

                if (CloseDialogOnComplete)
                {
                    // With Time.time at 10 and a Duration of 3, the dialog closes on the first
                    // update at or after 13.
                    endTime = Time.time + Duration.Value;
                }
                else
                {
                    // Finishing here leaves the dialog on screen until a HideDialogDialog closes
                    // it.
                    Finish();
                }
            }
        }

        public override void OnUpdate()
        {
            if (endTime <= Time.time)
            {
                CloseDialog();
                Finish();
            }
        }

        public override void OnExit()
        {
            // Leaving the state early still hides a timed dialog; one kept up stays for
            // HideDialogDialog. The dialogClosed flag stops it from being hidden twice.
            if (CloseDialogOnComplete)
            {
                CloseDialog();
            }
        }

        private void CloseDialog()
        {
            if (!dialogClosed)
            {
                dialogClosed = true;

                // The UI is looked up again in case it was not found on entry.
                if (combatDialogUI == null)
                {
                    combatDialogUI = GameObject.FindObjectOfType<CombatDialogUI>();
                }

                if (combatDialogUI)
                {
                    combatDialogUI.HideTextDialog(DialogId.Value);
                }
            }
        }
        private void SetupDialogGroup(int dialogIndex)
        {
            if (combatDialogUI == null)
            {
                combatDialogUI = GameObject.FindObjectOfType<CombatDialogUI>();
            }

            if (combatDialogUI)
            {
                // Try to find a localized string for this dialog
                string key = base.State.Name + "_" + "ShowDialogDialog";
                // The key is the owning state's name plus _ShowDialogDialog, so a state named
                // Intro looks up Intro_ShowDialogDialog.
                string localizedDialogText = Singleton<LocalizationManager>.Instance.GetValue(key);
                // An empty result means no translation, and the inspector text is kept; a found
                // translation replaces DialogText's value.
                if (localizedDialogText != string.Empty)
                {
                    // Update text dialog if a localized version exists
                    DialogText.Value = localizedDialogText;
                }

                combatDialogUI.ShowTextDialog(DialogId.Value, DialogText.Value, CharacterImage, true);
            }
        }
    }

    [ActionCategory("Shuyan Custom Actions")]
    public class ShowNarrationBox : FsmStateAction
    {
        public FsmString BoxText = "NarrationBox";
        public FsmFloat Duration = 3f;
        public bool CloseDialogOnComplete = true;

        private float endTime = float.MinValue;
        private CombatDialogUI combatDialogUI;

        public override void OnEnter()
        {
            // Empty or unset text shows no box and finishes at once.
            if (BoxText.IsNone || string.IsNullOrEmpty(BoxText.Value))
            {
                Finish();
            }
            else
            {
                combatDialogUI = GameObject.FindObjectOfType<CombatDialogUI>();
                if (combatDialogUI)
                {
                    combatDialogUI.ShowNarrativeBox(BoxText.Value);
                }

                if (CloseDialogOnComplete)
                {
                    // The box hides on the first update at or after entry time plus Duration.
                    endTime = Time.time + Duration.Value;
                }
                else
                {
                    // Without a timed close the narration box stays up until a HideNarrativeBox
                    // action runs.
                    Finish();
                }
            }
        }

        public override void OnUpdate()
        {
            if (endTime <= Time.time)
            {
                // The UI is looked up again if it was not found when the box was shown.
                if (combatDialogUI == null)
                {
                    combatDialogUI = GameObject.FindObjectOfType<CombatDialogUI>();
                }

                if (combatDialogUI)
                {
                    combatDialogUI.HideNarrativeBox();
                }

                Finish();
            }
        }
    }

    [ActionCategory("Shuyan Custom Actions")]
    public class ShowThinkBubble : FsmStateAction
    {
        public FsmString ThinkText = "ShowThinkBubble";
        public FsmFloat Duration = 3f;
        public FsmVector2 Position = Vector2.zero;
        public FsmInt DialogId = -1;
        public bool CloseDialogOnComplete = true;

        private float endTime = float.MinValue;
        private CombatDialogUI combatDialogUI;

        public override void OnEnter()
        {
            if (ThinkText.IsNone || string.IsNullOrEmpty(ThinkText.Value))
            {
                Finish();
            }
            else
            {
                combatDialogUI = GameObject.FindObjectOfType<CombatDialogUI>();
                if (combatDialogUI)
                {
                    // The bubble takes whichever think slot CombatDialogUI reports free, and its
                    // id is written back for a later HideThinkBubble.
                    DialogId.Value = combatDialogUI.GetAvailableThinkDialog();
                    combatDialogUI.ShowThinkDialog(DialogId.Value, ThinkText.Value, Position.Value);
                }

                if (CloseDialogOnComplete)
                {
                    endTime = Time.time + Duration.Value;
                }
                else
                {
                    // The bubble then stays until hidden by its DialogId.
                    Finish();
                }
            }
        }

        public override void OnUpdate()
        {
            if (endTime <= Time.time)
            {
                if (combatDialogUI == null)
                {
                    combatDialogUI = GameObject.FindObjectOfType<CombatDialogUI>();
                }

                if (combatDialogUI)
                {
                    // The id stored on entry selects which bubble to hide.
                    combatDialogUI.HideThinkDialog(DialogId.Value);
                }

                Finish();
            }
        }
    }
}
