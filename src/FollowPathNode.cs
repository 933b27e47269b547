using UnityEngine;

/// <summary>
/// Optional script on a path node. When an enemy following the path reaches the node, the enemy's
/// colliders and renderers are switched as set here, for example to pass through a doorway or to
/// appear from out of sight.
/// </summary>
public class FollowPathNode : MonoBehaviour
{
    public enum StateChange
    {
        NoChange,
        Enable,
        Disable
    }

    public StateChange Colliders;
    public StateChange Renderers;

    public void CheckAndModifyObjectState(EnemyBase Enemy)
    {
        if (Enemy == null)
        {
            return;
        }

        // SetActiveColliders also switches gravity with the collider.
        if (Colliders != StateChange.NoChange)
        {
            Enemy.SetActiveColliders(Colliders == StateChange.Enable);
        }

        if (Renderers == StateChange.Enable)
        {
            Enemy.EnableRenderers();
        }
        else if (Renderers == StateChange.Disable)
        {
            Enemy.DisableRenderers();
        }
    }
}
