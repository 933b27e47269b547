using System;
using UnityEngine;

/// <summary>
/// One panel of a narrative cutscene, played by CutsceneViewer: its art goes on the narrative
/// viewer's parallax layers, its line in the narrative box, and its sounds are read by the viewer.
/// The panels form a graph through next; the localization key of the line is the panel's name.
/// </summary>
public class CutscenePanel : MonoBehaviour
{
    /// <summary>
    /// A voice-over file under Resources for one language; duration sets how long the panel stays.
    /// </summary>
    [Serializable]
    public class VoiceClip
    {
        public LocalizationManager.LANGUAGE lang;
        public string soundFile;
        public float duration;
    }

    [Header("Flow")]
    public CutscenePanel[] next;
    // Seconds the panel stays up (or a decision waits) when no voice clip sets it.
    public float timeOut = 5f;

    [Header("Art")]
    // One image per parallax layer, in layer order.
    public SpritePanel[] spriteImages;
    public AnimationClip unityAnimationClip;
    public bool fitPanelAlongHeight = false;
    // Height in pixels the camera fits when above 0 (with fitPanelAlongHeight).
    public float panelHeight = 0f;

    [Header("Text")]
    public string line = string.Empty;

    [Header("Voice Over")]
    public VoiceClip[] voiceClips;
    public AudioClip voiceOverSound;
    public float voiceOverSoundVolume = 1f;

    [Header("Music")]
    public AudioClip music;
    public bool overrideMusicVolume = false;
    public float musicVolume = 1f;
    public bool loopMusic = true;
    public bool stopOldMusic = false;
    public float musicFadeTime = 2f;

    [Header("Music 2")]
    public AudioClip music2;
    public bool overrideMusic2Volume = false;
    public float music2Volume = 1f;
    public bool loopMusic2 = true;
    public bool stopOldMusic2 = false;
    public float music2FadeTime = 2f;

    [Header("Ambience")]
    public AudioClip ambience;
    public float ambienceVolume = 1f;
    public bool loopAmbience = true;
    public bool stopOldAmbience = false;

    [Header("Sound FX")]
    public AudioClip soundFx;
    public float soundFxVolume = 1f;
    public float soundFxDelay = 0f;
    // The effect holds spoken English, so other languages keep the previous effect instead.
    public bool englishOnly = false;

    // Set by CutsceneViewer before Deactivate: false keeps the narrative box or the art up for the
    // panel that follows.
    [HideInInspector]
    public bool hideNarrativeBox = true;
    [HideInInspector]
    public bool hideOnDeactivate = true;

    // Page markers set by DebugManager when it splits the graph into pages.
    [HideInInspector]
    public bool bIsPageStart;
    [HideInInspector]
    public bool bIsPageEnd;

    /// <summary>
    /// The branch for a choice; a choice with no branch of its own follows the first. Null at the
    /// end of the graph.
    /// </summary>
    public virtual CutscenePanel NextPanel(int choice)
    {
        if (next == null || next.Length == 0)
            return null;

        return (choice >= 0 && choice < next.Length) ? next[choice] : next[0];
    }

    public bool HasNarrativeLine()
    {
        return !string.IsNullOrEmpty(line);
    }

    public bool HasSpriteImages()
    {
        if (spriteImages == null)
            return false;

        for (int i = 0; i < spriteImages.Length; i++)
        {
            if (spriteImages[i] != null && spriteImages[i].panelImage != null)
                return true;
        }
        return false;
    }

    /// <summary>
    /// Puts this panel's art and line on screen. Art the previous panel left up is replaced when
    /// this panel brings its own, and kept otherwise.
    /// </summary>
    public virtual void Show(CutscenePanel previous)
    {
        UNarrativeViewer viewer = UNarrativeViewer.Instance;
        if (viewer == null)
            return;

        if (HasSpriteImages())
        {
            if (previous != null && !previous.hideOnDeactivate)
            {
                viewer.HideParallaxLayers();
            }

            for (int i = 0; i < spriteImages.Length && i < viewer.ParallaxLayers.Length; i++)
            {
                SpriteRenderer layer = viewer.ParallaxLayers[i].ParallaxSpriteRenderer;
                if (layer != null && spriteImages[i] != null && spriteImages[i].panelImage != null)
                {
                    layer.sprite = spriteImages[i].panelImage;
                    viewer.ShowParallaxLayers(i);
                }
            }
        }

        if (HasNarrativeLine())
        {
            viewer.ShowNarrativeBox(GetLine());
        }
    }

    /// <summary>
    /// Takes the panel off screen, leaving up what hideNarrativeBox and hideOnDeactivate keep.
    /// </summary>
    public virtual void Deactivate()
    {
        UNarrativeViewer viewer = UNarrativeViewer.Instance;
        if (viewer == null)
            return;

        if (hideNarrativeBox)
        {
            viewer.HideNarrativeBox();
        }

        if (hideOnDeactivate)
        {
            viewer.HideParallaxLayers();
        }
    }

    /// <summary>
    /// The translated line stored under the panel's name, or the authored line.
    /// </summary>
    private string GetLine()
    {
        if (LocalizationManager.Instance)
        {
            string localized = LocalizationManager.Instance.GetValue(name);
            if (!string.IsNullOrEmpty(localized))
                return localized;
        }
        return line;
    }
}
