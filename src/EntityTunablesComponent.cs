/*
 * Holds easy, normal and hard EntityTunables and returns the set for the current game difficulty,
 * re-read on each access of Tunables. An unrecognised difficulty logs an error and falls back to
 * the normal set.
 */
using UnityEngine;

public class EntityTunablesComponent : MonoBehaviour
{
    [SerializeField]
    private EntityTunables normal = new EntityTunables();
    [SerializeField]
    private EntityTunables hard = new EntityTunables();
    [SerializeField]
    private EntityTunables easy = new EntityTunables();

    public GameManager.GameDifficulty EditingMode { get; set; }

    public EntityTunables Tunables
    {
        get
        {
            switch (GameManager.Difficulty)
            {
                case GameManager.GameDifficulty.Hard:
                    return hard;
                case GameManager.GameDifficulty.Normal:
                    return normal;
                case GameManager.GameDifficulty.Easy:
                    return easy;
                default:
                    Debug.LogErrorFormat("Unsupported GameDifficulty: {0}", GameManager.Difficulty);
                    return normal;
            }
        }
    }
}
