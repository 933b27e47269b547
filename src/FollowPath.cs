using UnityEngine;

using HutongGames.PlayMaker;

/// <summary>
/// Moves the entity through the Path nodes in order and finishes once the last node is within
/// AT_TARGET_THRESHOLD.
/// </summary>
[ActionCategory("Shuyan Custom Actions")]
public class FollowPath : FsmStateAction
{
    // Properties
    public GameObject EntityToMove;
    public GameObject[] Path;

    private int currentNode;
    private EnemyBase enemy;
    private ShuyanCombatController shuyan;
    private bool isShuyan;
    /// <summary>
    /// Arrival distance in world units: a node counts as reached once the entity is closer than a
    /// quarter unit.
    /// </summary>
    private float AT_TARGET_THRESHOLD = 0.25f;

    public FollowPath()
    {
    }

    public override void OnEnter()
    {
        isShuyan = false;
        enemy = null;
        shuyan = null;

        // Starting at -1 makes the first MoveToNextNode land on index 0.
        currentNode = -1; // The first node is the current position, so we actually want to start at the first node.

        // Set the target to follow and set the path
        if (!SetTarget(EntityToMove) || Path == null || Path.Length <= 0)
        {
            Finish();
            return;
        }

        MoveToNextNode();
    }

    public override void OnExit()
    {
        EndFollowPath();
    }

    /// <summary>
    /// Shuyan's move target is re-sent every frame. An enemy is steered by its motor, which
    /// received the nodes in SetTarget.
    /// </summary>
    public override void OnUpdate()
    {
        // Grab our current node position
        Vector3 node = Path[currentNode].transform.position;

        // Move to Node
        if (isShuyan)
        {
            shuyan.SetMoveTargetPosition(node, false);
        }
        // else the Enemy AI will move to the node along the FollowPath

        // Have we reached the current node?
        if (DistanceFromNode(node) < AT_TARGET_THRESHOLD)
        {
            // Unless we move to our next node, we're there and we're done.
            if (!MoveToNextNode())
            {
                EndFollowPath();
            }
        }
    }

    public override void OnDrawGizmos()
    {
        // Draw path
        if (Path != null && Path.Length > 1)
        {
            for (int i = 0; i < Path.Length - 1; i++)
            {
                if (Path[i] != null && Path[i + 1] != null)
                {
                    Vector3 startPos = Path[i].transform.position;
                    Vector3 endPos = Path[i + 1].transform.position;
                    Debug.DrawLine(startPos, endPos, Color.green);
                }
            }
        }
    }

    private float DistanceFromNode(Vector3 node)
    {
        Vector3 currentPosition = (isShuyan) ? shuyan.ShuyanTransform.position : enemy.EnemyTransform.position;
        return Vector3.Distance(node, currentPosition);
    }

    /// <summary>
    /// Returns false once the index passes the last node. With 3 nodes, advancing from index 2
    /// gives 3 and ends the path.
    /// </summary>
    private bool MoveToNextNode()
    {
        currentNode++;

        if (currentNode >= Path.Length)
        {
            return false;
        }
        return true;
    }


    /// <summary>
    /// The enemy component is checked first, so an object carrying both components is handled as an
    /// enemy.
    /// </summary>
    private bool SetTarget(GameObject entity)
    {
        if (entity != null)
        {
            // See if the entity is a enemy
            enemy = entity.GetComponent<EnemyBase>();
            if (enemy != null)
            {
                isShuyan = false;
                enemy.AI.Motor.SetFollowPathNodes(Path);
                return false;
            }

            // See if the entity is Shuyan
            shuyan = entity.GetComponent<ShuyanCombatController>();
            if (shuyan != null)
            {
                isShuyan = true;
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Stops Shuyan by targeting her current position, drops both references and finishes. OnExit
    /// calls this as well.
    /// </summary>
    private void EndFollowPath()
    {
        // Clean up
        if (shuyan != null)
        {
            shuyan.SetMoveTargetPosition(shuyan.transform.position, false);
            shuyan = null;
        }

        if (enemy != null)
        {
            enemy = null;
        }

        Finish();
    }
}
