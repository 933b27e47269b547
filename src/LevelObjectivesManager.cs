using UnityEngine;

/// <summary>
/// Holds the level's authored win and lose objectives and shows the end-of-level screen through
/// GameManager: a win opens the victory screen, a loss the game-over screen with the buttons set by
/// failedScreenOptions.
/// </summary>
public class LevelObjectivesManager : Singleton<LevelObjectivesManager>
{
    /// <summary>
    /// The game-over screen always offers replay; the option picks the second button.
    /// </summary>
    public enum FailedScreenOptions
    {
        MainMenu,
        Continue
    }

    // Listed in the pause menu and objectives display, win objectives first.
    public ObjectiveBase[] winObjectives;
    public ObjectiveBase[] loseObjectives;

    public FailedScreenOptions failedScreenOptions = FailedScreenOptions.MainMenu;

    /// <summary>
    /// Victory animation number given to Shuyan's Animator (VictoryNo); 5 is the default used when
    /// a level has no objectives manager.
    /// </summary>
    public int victoryType = 5;

    /// <summary>
    /// A won level shows the full victory screen only if the level raised GameManager's victory
    /// flag (ShowVictoryScreenUI); otherwise it shows the plain continue screen.
    /// </summary>
    public void ShowFinishLevelScreen(bool hasPlayerWon)
    {
        if (hasPlayerWon)
        {
            ShowVictoryScreen(Singleton<GameManager>.Instance != null && Singleton<GameManager>.Instance.showVictory);
        }
        else if (Singleton<GameManager>.Instance != null)
        {
            Singleton<GameManager>.Instance.ShowGameOverScreen(failedScreenOptions == FailedScreenOptions.Continue);
        }
    }

    public void ShowVictoryScreen(bool showVictoryParams)
    {
        if (Singleton<GameManager>.Instance != null)
        {
            Singleton<GameManager>.Instance.ShowVictoryScreen(showVictoryParams);
        }
    }
}
