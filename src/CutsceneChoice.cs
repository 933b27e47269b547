using System;

/// <summary>
/// One choice of a CutsceneDecider. A choice with a Key is saved as a story decision (Key = Value
/// for the current episode) and earns its XP when taken.
/// </summary>
[Serializable]
public class CutsceneChoice
{
    public string ButtonText = string.Empty;
    public string Key = string.Empty;
    public int Value = 0;
    public float HardXP = 0f;
    public float SoftXP = 0f;
}
