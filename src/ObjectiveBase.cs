using UnityEngine;

/// <summary>
/// Base of the level objectives listed by LevelObjectivesManager; objectiveName is the text shown
/// in the objectives display and pause menu (an empty name is not shown).
/// </summary>
public class ObjectiveBase : MonoBehaviour
{
    public string objectiveName;
}
