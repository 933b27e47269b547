/// <summary>
/// A panel showing the outcome of a decision. CutsceneViewer keeps the narrative box up going into
/// it, and the previous panel's art when it brings none of its own.
/// </summary>
public class CutsceneConsequence : CutscenePanel
{
}
