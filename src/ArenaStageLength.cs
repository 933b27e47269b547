using UnityEngine;

/// <summary>
/// The arena's extent along Z, read by FollowCamera to zoom out as the fighter moves toward the
/// far end. With a collider on this object, near and far are taken from its bounds at Awake;
/// otherwise the inspector values are used.
/// </summary>
public class ArenaStageLength : MonoBehaviour
{
    public float nearZValue;
    public float farZValue;

    /// <summary>
    /// Share of the camera's starting distance added at farZValue and taken away at nearZValue.
    /// </summary>
    [Range(0, 1)]
    public float offsetDistancePercent = 0.2f;

    private void Awake()
    {
        Collider stage = GetComponent<Collider>();
        if (stage)
        {
            nearZValue = stage.bounds.min.z;
            farZValue = stage.bounds.max.z;
        }
    }
}
