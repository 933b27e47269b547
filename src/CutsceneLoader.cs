using UnityEngine;

/// <summary>
/// Last panel of a narrative scene: once shown it hands over to the XP and victory flow, which
/// saves and loads sceneToLoad (empty: the next scene of the episode). CutsceneViewer never
/// advances past it.
/// </summary>
public class CutsceneLoader : CutscenePanel
{
    public string sceneToLoad = string.Empty;

    public override void Show(CutscenePanel previous)
    {
        base.Show(previous);

        CutsceneViewer viewer = FindObjectOfType<CutsceneViewer>();
        if (viewer)
        {
            viewer.ShowNarrativeXPEarned(sceneToLoad);
        }
    }
}
