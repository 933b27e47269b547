/*
 * Plays a cutscene as a chain of panels. StartProcessPanel seeds the chain with entryPoint;
 * ProcessPanel asks the current panel for its successor, deactivates it and shows the successor;
 * StartCurrentPanel then sets the camera size, voice, music, ambience and sound effects and arms
 * an absolute time-out. Update advances when that time-out passes. On a decision panel it polls
 * CheckDecision instead, which records XP, analytics and the saved decision before advancing with
 * the chosen index. Loader panels get no time-out, so they never advance here, and the camera
 * sizes CalcCamera compares against stay zero until CalculateAndSetCameraSze runs.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;


public class CutsceneViewer : MonoBehaviour
{
    /// <summary>
    /// First panel of the chain; when null, StartProcessPanel does nothing.
    /// </summary>
    public CutscenePanel entryPoint;
    /// <summary>
    /// Panel on screen; null before StartProcessPanel, and left on the last panel when the chain
    /// ends.
    /// </summary>
    public CutscenePanel current;

    [Space(15)]
    public AudioSource musicAudioSource;
    public AudioSource ambienceAudioSource;
    public AudioSource voiceOverAudioSource;
    public AudioSource soundFxAudioSource;

    [Space(15)]
    public int imageWidth = 1200;
    public int imageHeight = 675;
    public int pixelsPerUnit = 100;
    [HideInInspector]
    public bool fitImageAlongWidth = true;

    /// <summary>
    /// Per-panel levels, multiplied by the options volumes when applied to the sources; musicVolume
    /// and music2Volume keep their last override across panels.
    /// </summary>
    private float musicVolume = 1.0f;
    private float music2Volume = 1.0f;
    private float ambienceVolume = 1.0f;
    private float soundFxVolume = 1.0f;
    private float voiceOverSoundVolume = 1.0f;

    /// <summary>
    /// Totals over all choices made in this viewer; xpEarned becomes true once either total is
    /// positive and is never reset here.
    /// </summary>
    internal bool xpEarned = false;
    internal float hardXPEarned = 0f;
    internal float softXPEarned = 0f;

    /// <summary>
    /// Stay 1 until SetAudioVolume finds saved options.
    /// </summary>
    private float optionsSfxVol = 1.0f;
    private float optionsVOVol = 1.0f;

    private CutscenePanel next;
    /// <summary>
    /// Non-null only while the current panel carries a CutsceneDecider; StartCurrentPanel sets or
    /// clears it.
    /// </summary>
    private CutsceneDecider decider;
    /// <summary>
    /// Absolute Time.time at which the panel ends; -1 marks a loader that never times out.
    /// </summary>
    private float panelTimeOut;
    /// <summary>
    /// True only while a panel is running and may advance; cleared before every advance so one
    /// panel is not processed twice.
    /// </summary>
    private bool panelInitialized = false;

    /// <summary>
    /// Orthographic sizes filled by CalculateAndSetCameraSze and compared in CalcCamera.
    /// </summary>
    private float cameraSizeToFitAlongWidth;
    private float cameraSizeToFitAlongHeight;

    /// <summary>
    /// Set from outside; CheckDecision does nothing until it is true and clears it after acting on
    /// a choice.
    /// </summary>
    internal bool fadeOutDecisionButtons = false;
    

    /// <summary>
    /// When the OS string contains "XP" and a Chinese language is selected, every Text under this
    /// object is switched to the "simhei" font loaded from Resources.
    /// </summary>
    void Awake()
    {
        if(SystemInfo.operatingSystem.Contains("XP"))
            if ((Singleton<LocalizationManager>.Instance.GetLanguage() == LocalizationManager.LANGUAGE.zhs || Singleton<LocalizationManager>.Instance.GetLanguage() == LocalizationManager.LANGUAGE.zht))
            {
                List<Text> textList = new List<Text>();
                Utilities.FindNodes<Text>(gameObject.transform, textList);
                foreach (Text t in textList)
                {
                    t.font = Resources.Load<Font>("simhei");
                }
            }
    }

    /// <summary>
    /// Registers with UNarrativeViewer so it can reach this viewer, then applies saved volumes.
    /// </summary>
    private void Start()
    {
        if (UNarrativeViewer.Instance)
        {
            UNarrativeViewer.Instance.cutsceneViewer = this;
        }
        SetAudioVolume();
    }

    /// <summary>
    /// A decision panel waits for a choice or its time-out in CheckDecision; any other running
    /// panel advances once Time.time passes panelTimeOut.
    /// </summary>
    void Update()
    {
        if (panelInitialized)
        {
            if (decider != null)
            {
                CheckDecision();
            }
            else if (Time.time > panelTimeOut)
            {
                panelInitialized = false;
                ProcessPanel();
            }
        }
    }

    /// <summary>
    /// choice is passed to the current panel's NextPanel, so it only matters after a decision;
    /// other callers use 0.
    /// </summary>
    private void ProcessPanel(int choice = 0)
    {
        
        if (UNarrativeViewer.Instance)
        {
            UNarrativeViewer.Instance.StartCoolDown(-1);
        }

        if (panelInitialized)
            panelInitialized = false;

        if (current)
        {
            next = current.NextPanel(choice);
            bool hideNarrativeBox = true;
            bool isDevamp = false;
            // A consequence keeps the narrative box, a loader hides it, a decision or a missing
            // successor hides it, and an ordinary panel keeps it only if it has a narrative line.
            if (next is CutsceneConsequence)
            {
                isDevamp = true;
                hideNarrativeBox = false;
            }
            else if (next is CutsceneLoader)
            {
                isDevamp = true;
            }
            else if (next != null && !(next is CutsceneDecider))
            {
                if (next.HasNarrativeLine())
                {
                    hideNarrativeBox = false;
                }
            }

            // When a consequence or loader has no sprite images, the outgoing panel stays visible
            // after deactivation.
            if (isDevamp)
            {
                if(!next.HasSpriteImages())
                    current.hideOnDeactivate = false;
            }

            current.hideNarrativeBox = hideNarrativeBox;
            current.Deactivate();

            // Decision and consequence panels leave the dialogue gradient as it is.
            if (UNarrativeViewer.Instance && !(next is CutsceneDecider) && !(next is CutsceneConsequence))
            {
                if (hideNarrativeBox)
                {
                    UNarrativeViewer.Instance.HideNarrativeDialogueGradient();
                }
                else
                {
                    UNarrativeViewer.Instance.ShowNarrativeDialogueGradient();
                }
            }
        }

        // The chain ends here; current stays on the deactivated last panel.
        if (next == null)
            return;
        // Show receives the outgoing panel, so it runs before current is replaced.
        next.Show(current);
        current = next;

        StartCurrentPanel();
    }




    private void CheckDecision()
    {

        // Until this flag is set, neither a click nor the time-out is acted on.
        if (!fadeOutDecisionButtons)
            return;

        if (decider.madeChoice || Time.time > panelTimeOut)
        {
            if (AudioManagerUI.Instance != null)
            {
                AudioManagerUI.PlaySfx(global::SfxType.Narrative);
            }

            panelInitialized = false;
            // A click uses decider.choice; on time-out choiceDefault is used, e.g. madeChoice
            // false and choiceDefault 1 advance with index 1.
            int choice = (decider.madeChoice) ? choice = decider.choice : decider.choiceDefault;
            // An index outside the choices gives null, so no XP, analytics or saved decision,
            // but the panel still advances with that index.
            var selectedChoice = (choice >= 0 && choice < decider.CutsceneChoices.Count) ? decider.CutsceneChoices[choice] : null;
            // Choices without a key, or with no ShuyanSceneManager, still advance but leave XP,
            // analytics and saves untouched.
            if (selectedChoice != null && !string.IsNullOrEmpty(selectedChoice.Key) && ShuyanSceneManager.Instance != null)
            {
                // Negative XP is clamped, so a choice with HardXP -5 adds nothing.
                hardXPEarned += Mathf.Max(0.0f, selectedChoice.HardXP);
                softXPEarned += Mathf.Max(0.0f, selectedChoice.SoftXP);
                if (hardXPEarned > 0.0f || softXPEarned > 0.0f)
                {
                    xpEarned = true;
                }
                string currentScene = SceneManager.GetActiveScene().name;
                // "selected" tells whether the player clicked or the time-out chose.
                Dictionary<string, object> parameters = new Dictionary<string, object> { { "id", selectedChoice.Key.ToString() }, { "result", selectedChoice.ButtonText }, { "selected", decider.madeChoice }, { "scene", currentScene }, { "choice_value", selectedChoice.Value } };
                Singleton<AnalyticsManager>.Instance.LogEvent("NarrativeChoice_" + selectedChoice.Key.ToString(), parameters);

                ShuyanSceneManager.Instance.PlayerData.SaveDecisionMade(selectedChoice.Key, selectedChoice.Value.ToString(), ShuyanSceneManager.Instance.currentEpisodeNumber);
	        }

            // Both panelInitialized and this flag are cleared, so later frames do nothing until
            // the coroutine has advanced the panel.
            StartCoroutine(ShowDecisionSelectedAndProcess(choice));
            fadeOutDecisionButtons = false;
        }
    }

    /// <summary>
    /// Shows the chosen button for half a second when UNarrativeViewer exists, otherwise advances
    /// at once.
    /// </summary>
    private IEnumerator ShowDecisionSelectedAndProcess(int choiceIndex)
    {
        if (UNarrativeViewer.Instance)
        {
            UNarrativeViewer.Instance.ShowDecisionSelected(choiceIndex);
            yield return new WaitForSeconds(0.5f);
        }

        ProcessPanel(choiceIndex);
        yield return null;
    }

    /// <summary>
    /// Only records the choice; CheckDecision acts on it on a later frame, and calls made while no
    /// decision panel is current are ignored.
    /// </summary>
    public void DecisionMade(int choice)
    {
        if(decider != null)
        {
            decider.choice = choice;
            decider.madeChoice = true;
        }
    }

    /// <summary>
    /// Height-fitted panels use the cached height size, or panelHeight / 2 / pixelsPerUnit when
    /// panelHeight is set (1080 px at 100 gives 5.4); other panels use the width size. The scope is
    /// hidden for height fits and shown for width fits, and nothing changes when the size already
    /// matches.
    /// </summary>
    public void CalcCamera()
    {
        if (current.fitPanelAlongHeight)
        {
            var sizeToUse = cameraSizeToFitAlongHeight;

            /// Override camera size if height is set
            if (current.panelHeight > 0)
                sizeToUse = current.panelHeight * 0.5f / pixelsPerUnit;

            // A height size equal to the width size is not applied, so the scope visibility stays
            // as it was.
            if (Camera.main.orthographicSize != sizeToUse && cameraSizeToFitAlongWidth != sizeToUse)
            {
                Camera.main.orthographicSize = sizeToUse;
                if (UNarrativeViewer.Instance)
                {
                    UNarrativeViewer.Instance.SetScopeVisibility(false);
                }
            }
        }
        else if (Camera.main.orthographicSize != cameraSizeToFitAlongWidth)
        {
            Camera.main.orthographicSize = cameraSizeToFitAlongWidth;
            if (UNarrativeViewer.Instance)
            {
                UNarrativeViewer.Instance.SetScopeVisibility(true);
            }
        }            
    }

    private void StartCurrentPanel()
    {
        CalcCamera();

        // Panel duration defaults to timeOut but becomes the length of the voice clip for the
        // current language; if several clips match, the last one wins.
        float sfxFadeTime = current.timeOut;

        if (voiceOverAudioSource != null)
        {
            voiceOverAudioSource.Stop();
            voiceOverSoundVolume = current.voiceOverSoundVolume;
            var voiceOverPlayed = false;
            var language = Singleton<LocalizationManager>.Instance.GetLanguage();
            foreach (CutscenePanel.VoiceClip voiceClip in current.voiceClips)
            {
                if (voiceClip.lang == language)
                {
                    voiceOverAudioSource.PlayOneShot((AudioClip)Resources.Load(voiceClip.soundFile));
                    voiceOverPlayed = true;
                    sfxFadeTime = voiceClip.duration;
                }
            }
            voiceOverAudioSource.volume = optionsVOVol * voiceOverSoundVolume;
            // The panel's generic voice line plays only when no language clip matched.
            if (current.voiceOverSound != null && !voiceOverPlayed)
            {
                voiceOverAudioSource.PlayOneShot(current.voiceOverSound);
            }
        }

        PlayMusic();
        PlayMusic2();

        ambienceVolume = current.ambienceVolume;
        if (ambienceAudioSource != null)
        {
            // When the panel has its own ambience the source is re-pointed and restarted anyway;
            // otherwise old ambience keeps playing unless stopOldAmbience is set.
            if (current.stopOldAmbience)
            {
                ambienceAudioSource.Stop();
            }

            if(current.ambience != null)
            {
                ambienceAudioSource.volume = optionsSfxVol * current.ambienceVolume;
                ambienceAudioSource.loop = current.loopAmbience;
                ambienceAudioSource.clip = current.ambience;
                ambienceAudioSource.Play();
            }
        }

        if (soundFxAudioSource != null)
        {
            var currentL = Singleton<LocalizationManager>.Instance.GetLanguage();
            // Panels marked englishOnly skip their sound effects unless the language enum value is
            // 0; the previous effect is then left playing.
            if (!current.englishOnly || ((int)currentL) == 0)
            {
                soundFxVolume = current.soundFxVolume;
                soundFxAudioSource.Stop();
                if (current.soundFx != null)
                {
                    soundFxAudioSource.volume = optionsSfxVol * soundFxVolume;
                    soundFxAudioSource.clip = current.soundFx;
                    soundFxAudioSource.PlayDelayed(current.soundFxDelay);
                }
            }
        }

        if (UNarrativeViewer.Instance)
        {
            UNarrativeViewer.Instance.PlayUnityAnimation();
        }

        // Assignment, not comparison: decider becomes null for non-decision panels, which Update
        // and NextPanel rely on.
        if ((decider = current.GetComponent<CutsceneDecider>()))
        {
            // On a decision the time-out is how long the player has before the default choice is
            // taken.
            panelTimeOut = Time.time + sfxFadeTime;
            decider.madeChoice = false;
            // Two click sounds, plus a third when there are more than two choices.
            Invoke("ChoiceSound", 0.1f);
            Invoke("ChoiceSound", 0.2f);
            if (decider.CutsceneChoices.Count > 2)
            {
                Invoke("ChoiceSound", 0.3f);
            }
        }
        else
        {
            if (current is CutsceneLoader)
            {
                // A negative time-out leaves panelInitialized false below, so a loader is never
                // advanced by Update or NextPanel.
                panelTimeOut = -1;
            }
            else
            {
                panelTimeOut = Time.time + sfxFadeTime;
            }
            
            if (UNarrativeViewer.Instance)
            {
                UNarrativeViewer.Instance.StartCoolDown(UNarrativeViewer.Instance.coolDownThreshold);
            }
        }

        if (panelTimeOut >= 0)
            panelInitialized = true;
    }

    /// <summary>
    /// Called by name through Invoke, so renaming it breaks the delayed sounds.
    /// </summary>
    public void ChoiceSound()
    {
        if(AudioManagerUI.Instance != null)
        {
            AudioManagerUI.PlaySfx(global::SfxType.MenuClose);
        }
    }

    /// <summary>
    /// Ignored until the current panel is running, so it cannot skip a loader or advance twice,
    /// and on a decision, which only a choice (or its time-out) ends.
    /// </summary>
    public void NextPanel()
    {
        if (!panelInitialized || decider != null)
            return;

        panelInitialized = false;
        ProcessPanel();
    }

    /// <summary>
    /// Clearing current makes ProcessPanel skip deactivation and show entryPoint directly, with
    /// Show given null.
    /// </summary>
    public void StartProcessPanel()
    {
        current = null;
        if (entryPoint == null)
            return;

        next = entryPoint;
        ProcessPanel();
    }

    /// <summary>
    /// Returns without change when gameplay objects exist or there is no main camera. The width
    /// size makes imageWidth fill the screen: 1200 px at 1920x1080 and 100 px per unit gives
    /// 1200*1080*0.5/(1920*100) = 3.375, as does the 16:9 fallback; the height size, 675*0.5/100 =
    /// 3.375, makes imageHeight fill it.
    /// </summary>
    public void CalculateAndSetCameraSze()
    {
        EntityManager entityManager = FindObjectOfType<EntityManager>();
        Shuyan shuyan        = FindObjectOfType<Shuyan>();
        EnemyBase enemyBase  = FindObjectOfType<EnemyBase>();

        // Ignore any CutsceneViewer that exists in the Game Scene
        if (entityManager != null || shuyan != null || enemyBase != null)
            return;

        if (Camera.main == null)
            return;

        if (!Camera.main.orthographic)
            Camera.main.orthographic = true;

        // The camera covers the whole screen before its pixel size is read.
        Camera.main.rect = new Rect(0f, 0f, 1f, 1f);
        int screenWidth = 16;
        int screenHeight = 9;

        if (fitImageAlongWidth)
        {
            screenWidth = Camera.main.pixelWidth;
            screenHeight = Camera.main.pixelHeight;
        }

        float newCamSizeWidth = (imageWidth * screenHeight) * 0.5f / (screenWidth * pixelsPerUnit);
        cameraSizeToFitAlongWidth = newCamSizeWidth;
        Camera.main.orthographicSize = newCamSizeWidth;
        cameraSizeToFitAlongHeight = imageHeight * 0.5f / pixelsPerUnit;
    }

    /// <summary>
    /// Does nothing without saved options. Each source is written only when its volume differs;
    /// ambience and effects use the sfx option, voice the VO option, and music the music option
    /// times musicVolume.
    /// </summary>
    public void SetAudioVolume()
    {
        if (ShuyanSceneManager.Instance && ShuyanSceneManager.Instance.optionsSerializeData != null)
        {
            optionsSfxVol = ShuyanSceneManager.Instance.optionsSerializeData.sfxVolume;
            optionsVOVol = ShuyanSceneManager.Instance.optionsSerializeData.voVolume;

            if (voiceOverAudioSource != null && voiceOverAudioSource.volume != optionsVOVol * voiceOverSoundVolume)
            {
                voiceOverAudioSource.volume = optionsVOVol * voiceOverSoundVolume;
            }

            if (soundFxAudioSource != null && soundFxAudioSource.volume != optionsSfxVol * soundFxVolume)
            {
                soundFxAudioSource.volume = optionsSfxVol * soundFxVolume;
            }

            if (ambienceAudioSource != null && ambienceAudioSource.volume != optionsSfxVol * ambienceVolume)
            {
                ambienceAudioSource.volume = optionsSfxVol * ambienceVolume;
            }

            float optionsMusicVol = ShuyanSceneManager.Instance.optionsSerializeData.musicVolume;

            if (musicAudioSource != null && musicAudioSource.volume != optionsMusicVol * musicVolume)
            {
                musicAudioSource.volume = optionsMusicVol * musicVolume;
            }
        }
    }

    /// <summary>
    /// Hands the accumulated XP totals to the scene manager along with the scene to load next.
    /// </summary>
    public void ShowNarrativeXPEarned(string sceneToLoad)
    {
        if (ShuyanSceneManager.Instance)
        {
            ShuyanSceneManager.Instance.ShowNarrativeXPEarned(hardXPEarned, softXPEarned, sceneToLoad);
        }               
    }

    /// <summary>
    /// A music clip starts playing; otherwise old music fades out if stopOldMusic is set, or only
    /// its volume changes if overrideMusicVolume is set, each over musicFadeTime.
    /// </summary>
    private void PlayMusic()
    {
        if (MusicManager.Instance)
        {
            if (current.overrideMusicVolume)
            {
                musicVolume = current.musicVolume;
            }

            if (current.music != null)
            {
                MusicManager.Instance.Play(current.music, MusicManager.MusicCategory.Background, musicVolume, current.loopMusic, current.musicFadeTime);
            }
            else if (current.stopOldMusic)
            {
                MusicManager.Instance.StopMusic(MusicManager.MusicCategory.Background, current.musicFadeTime);
            }
            else if (current.overrideMusicVolume)
            {
                MusicManager.Instance.ChangeVolume(MusicManager.MusicCategory.Background, musicVolume, current.musicFadeTime);
            }
        }
    }

    private void PlayAmbience()
    {
        if (AudioManager.Instance)
        {
            ambienceVolume = current.ambienceVolume;
            if (current.ambience != null)
            {
                if (current.loopAmbience)
                {
                    AudioManager.Instance.PlaySfx(current.ambience, current.ambienceVolume, true);
                }
                else
                {
                    AudioManager.Instance.PlaySfx(current.ambience, current.ambienceVolume);
                }
            }
            else if (current.stopOldAmbience)
            {
                AudioManager.Instance.PlaySfx(current.ambience, current.ambienceVolume, false);
            }
        }
    }

    /// <summary>
    /// Same rules as PlayMusic, for the second track on the Relax category.
    /// </summary>
    private void PlayMusic2()
    {
        if (MusicManager.Instance)     
        {
            if (current.overrideMusic2Volume)
            {
                music2Volume = current.music2Volume;
            }

            if (current.music2 != null)
            {
                MusicManager.Instance.Play(current.music2, MusicManager.MusicCategory.Relax, music2Volume, current.loopMusic2, current.music2FadeTime);
            }
            else if (current.stopOldMusic2)
            {
                MusicManager.Instance.StopMusic(MusicManager.MusicCategory.Relax, current.music2FadeTime);
            }
            else if (current.overrideMusic2Volume)
            {
                MusicManager.Instance.ChangeVolume(MusicManager.MusicCategory.Relax, music2Volume, current.music2FadeTime);
            }
        }
    }

    /// <summary>
    /// Fades out the Ambience and Relax categories over two seconds; Background music is not
    /// stopped here.
    /// </summary>
    void OnDestroy()
    {
        if (MusicManager.Instance)
        {
            MusicManager.Instance.StopMusic(MusicManager.MusicCategory.Ambience, 2.0f);

            MusicManager.Instance.StopMusic(MusicManager.MusicCategory.Relax, 2.0f);
        }
    }
}
