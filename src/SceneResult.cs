/// <summary>
/// Result of one story scene in the save file; written by name, so the order does not matter.
/// </summary>
public enum SceneResult
{
    Incomplete,
    Completed
}
