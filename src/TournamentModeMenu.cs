using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The ladder screen shown before each tournament round. Profiles are added last enemy first, so
/// the first opponent sits at the bottom (index Count - 1) and round r is at index Count - r.
/// </summary>
public class TournamentModeMenu : MonoBehaviour
{
    public TournamentLadder ladder;

    private int showId = Animator.StringToHash("Show");
    private int hideId = Animator.StringToHash("Hide");

    public void AddEnemies(List<TournamentModeManager.EnemyInfo> enemies)
    {
        if (ladder == null || enemies == null)
            return;

        for (int i = enemies.Count - 1; i >= 0; i--)
        {
            ladder.AddEnemy(enemies[i]);
        }
    }

    /// <summary>
    /// Scrolls from the top of the ladder down to the first opponent.
    /// </summary>
    public void DoIntro()
    {
        ScrollToIndex(-1);
    }

    public void ScrollToIndex(int index)
    {
        if (ladder)
        {
            ladder.ScrollToIndex(index);
        }
    }

    public bool Scrolling()
    {
        return ladder != null && ladder.Scrolling();
    }

    public void Reset()
    {
        if (ladder)
        {
            ladder.Reset();
        }
    }

    /// <summary>
    /// Through the Animator when there is one, otherwise by toggling the GameObject.
    /// </summary>
    public void Show()
    {
        Animator animator = GetComponent<Animator>();
        if (animator)
        {
            animator.ResetTrigger(hideId);
            animator.SetTrigger(showId);
        }
        else
        {
            gameObject.SetActive(true);
        }
    }

    public void Hide()
    {
        Animator animator = GetComponent<Animator>();
        if (animator)
        {
            animator.ResetTrigger(showId);
            animator.SetTrigger(hideId);
        }
        else
        {
            gameObject.SetActive(false);
        }
    }
}
