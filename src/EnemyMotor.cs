/*
 * Drives one enemy's movement and facing each frame. Forces from EnemySteeringBehaviours become a
 * clamped horizontal velocity, which is remapped to the enemy's local space, smoothed and passed
 * to its combat controller's Move. Update does nothing until Resume clears the disable flag that
 * Awake and Reset set. A path is a node list walked with Arrive: OnEnable or SetFollowPathNodes
 * prepares it, StartFollowPath and FollowGivenPath advance it, and reaching the last node stops
 * the motor. The steering object reads this motor's Velocity and MaxSpeed back, so both sides
 * share that state.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class EnemyMotor : MonoBehaviour
{
	#region Properties

	/// <summary>
	/// Chooses what UpdateLookTarget turns the enemy toward: the AI's attack target or the steering
	/// seek position.
	/// </summary>
	public enum LookAt
	{
		AttackTarget,
		SeekPosition,
	}


    public EnemyBase Enemy { get; private set; }
	public EnemyMotor.LookAt LookTarget { get; set; }
	public bool OverrideMotor { get; set; }
    public Vector3 Velocity { get; private set; }

	#endregion

	
	#region Private Variables

	private const int VELOCITY_SMOOTH_FRAME_COUNT = 3;
	/// <summary>
	/// Holds the normalized velocities of the last three frames, which Heading averages.
	/// </summary>
	private Queue<Vector3> previousVelocity;

	/// <summary>
	/// Velocity in the enemy's local space, smoothed over frames; this is the value passed to Move.
	/// </summary>
	private Vector3 localVelocity;

	//Storage for all boids
	private EnemySteeringBehaviours steeringBehaviours;
	
	//Indexing
	private int currentPathNodeIndex;
	/// <summary>
	/// FollowPathNode components cached with the same indices as FollowPathNodes; an entry stays
	/// null for a null node or a node without the component.
	/// </summary>
	private FollowPathNode[] followPathNodeScripts;

	private bool disableMotor;
	internal bool followingPath;

	/// <summary>
	/// Facing recorded at the last stuck check that found movement; turns are measured from it.
	/// </summary>
	private Vector3 previousDirection;
	private float timer;

	private int physicsCastLayer;

	#endregion

	

    #region Awake
	void Awake ()
    {
		Enemy = GetComponent<EnemyBase>();

		steeringBehaviours = new EnemySteeringBehaviours(this);
		steeringBehaviours.ResetEnabledBehaviours();

		previousVelocity = new Queue<Vector3> (VELOCITY_SMOOTH_FRAME_COUNT);
		LookTarget = LookAt.AttackTarget;

		OverrideMotor = false;
		// Update returns early until Resume is called, so a fresh enemy does not move on its own.
		disableMotor = true;

		physicsCastLayer = 1 << LayerMask.NameToLayer ("Destructibles");

		previousDirection = transform.forward;

		Velocity = Vector3.zero;
		localVelocity = Vector3.zero;
	}
	#endregion
	

    #region OnEnable
	void OnEnable()
	{
		Velocity = Vector3.zero;
		localVelocity = Vector3.zero;

		CheckAndEnableBehaviour ();
	}
	#endregion
	
    #region Update

    public float MaxSpeed
    {
        get { return maxSpeed; }
    }
    private float maxSpeed = 5.0f;
    /// <summary>
    /// Acceleration is force divided by this, so a mass of 0.25 multiplies each steering force by
    /// 4.
    /// </summary>
    private float mass = 0.25f;

    void Update ()
    {
		if(disableMotor)
			return;
		
        float deltaTime = Time.deltaTime;
		// Example: a force of (1,0,0) gives accel (4,0,0); at deltaTime 0.02 the velocity grows by
		// 0.08 per frame until it is clamped at maxSpeed 5.
		Vector3 accel = steeringBehaviours.Calculate() / mass;
		// Zeroing y keeps all motion on the ground plane.
		accel.y = 0.0f;

        Velocity = Velocity + accel * deltaTime;
        
        // cap velocity
        Velocity = Vector3.ClampMagnitude(Velocity, maxSpeed);
        AddPreviousVelocity(Velocity);
        
		UpdateLookTarget(deltaTime);

		// A lerp factor of deltaTime*10 closes about 16% of the gap per frame at 60 fps, so sudden
		// turns reach Move gradually.
		localVelocity = Vector3.Lerp (localVelocity, Enemy.EnemyTransform.InverseTransformDirection(Velocity), deltaTime * 10.0f); //Remap to local space and smooth

		// Near-zero motion snaps to zero and resets the stuck-check reference to its initial
		// value, so the next 2-second sample measures from there.
		if (localVelocity.magnitude < 0.001f) {
			localVelocity = Vector3.zero;
			previousPos = Vector3.up;

		} else if(CheckIfNotMoving()) {
			// An enemy judged stuck gets zero local velocity, so Move receives no push.
			localVelocity = Vector3.zero;
		}
		Enemy.CombatController.Move(localVelocity);
    }

    private Vector3 previousPos = Vector3.up;
	internal bool isMoving = true;

	/// <summary>
	/// Samples position and facing once every 2 seconds of calls and returns the last verdict in
	/// between. The timer advances only while this is called, which is only while local velocity is
	/// not near zero. It reports stuck when the enemy moved less than 0.15 units and turned at most
	/// 25 degrees since the last sample, and never while a path is being followed.
	/// </summary>
	private bool CheckIfNotMoving()
	{
		timer += Time.deltaTime;

		if(timer > 2.0f)
		{
			timer = 0.0f;
			var pos = Vector3.Distance(previousPos, Enemy.EnemyTransform.position);
			previousPos = Enemy.EnemyTransform.position;

			var dir = Vector3.Angle(previousDirection, Enemy.EnemyTransform.forward);

			if(pos < 0.15f && dir <= 25.0f)
			{
				isMoving = false;
			}
			else
			{
				isMoving = true;
				previousDirection = Enemy.EnemyTransform.forward;
			}
		}

		if(followingPath)
		{
			isMoving = true;
		}

		return !isMoving;
	}
	
	/// <summary>
	/// Casts a sphere of radius 0.35 from 0.25 above the enemy toward its attack target, up to 1.5
	/// units, against Destructibles only. A hit makes that object the new attack target.
	/// AI.AttackTarget must be set.
	/// </summary>
	internal void DoPhysicsCast()
	{
		RaycastHit hit;
		Vector3 direction = Enemy.AI.AttackTarget.transform.position - Enemy.EnemyTransform.position;

		if (Physics.SphereCast (Enemy.EnemyTransform.position + Vector3.up * 0.25f, 0.35f, direction, out hit, 1.5f, physicsCastLayer))
		{
			if(hit.collider.gameObject)
			{
				Enemy.SetAttackTarget(hit.collider.gameObject);
			}
		}
	}

	/// <summary>
	/// Keeps at most three entries by dropping the oldest first. It stores directions only, so
	/// speed has no weight in Heading.
	/// </summary>
	private void AddPreviousVelocity(Vector3 velocity)
	{
		if (previousVelocity.Count >= VELOCITY_SMOOTH_FRAME_COUNT)
			previousVelocity.Dequeue();

		previousVelocity.Enqueue(velocity.normalized);
	}

	/// <summary>
	/// targetPosition holds a unit direction. Within 0.3 units of the seek target it keeps the
	/// current forward rather than use a near-zero vector. The focus enemy is not rotated in focus
	/// mode. A zero direction (no attack target) or disabled AI movement skips rotation.
	/// </summary>
	private void UpdateLookTarget(float deltaTime)
	{
		Vector3 targetPosition = Vector3.zero;

		switch (LookTarget)
		{
			case LookAt.AttackTarget:
				if (Enemy.AI.AttackTarget)
				{
					targetPosition = (Enemy.AI.AttackTarget.transform.position - transform.position).normalized;
				}
				break;
			case LookAt.SeekPosition:
				Vector3 directionVector = steeringBehaviours.SeekTarget - transform.position;
				
				targetPosition = directionVector.normalized;

				if (directionVector.sqrMagnitude <= 0.3f * 0.3f)
				{
					targetPosition = transform.forward;
				}
				
				break;
		}

		if (Singleton<GameManager>.Instance.GameMode == GameManager.GameModes.Focus ||
		    Singleton<GameManager>.Instance.FocusModeTriggered)
		{
			if (Singleton<FocusModeManager>.Instance.GetFocusEnemy() == Enemy)
			{
				return;
			}
		}

		if(targetPosition != Vector3.zero && !Enemy.AI.DisableMovement)
		{
			targetPosition.y = 0.0f;
			Enemy.SetRotation(Quaternion.LookRotation(targetPosition));
		}
	}



	#endregion
	

    #region Heading
	/// <summary>
	/// Sums the stored unit directions and normalizes the sum. For example, (1,0,0), (1,0,0) and
	/// (0,0,1) sum to (2,0,1), giving about (0.894, 0, 0.447). An empty history gives zero.
	/// </summary>
	public Vector3 Heading
	{
		get
		{
            if (previousVelocity.Count > 0) 
			{
				Vector3 accumulatedVelocity = Vector3.zero;
				
				Vector3[] velocities = previousVelocity.ToArray();
				
				for (int i = 0; i < velocities.Length; i++)
					accumulatedVelocity += velocities[i];
				
				return accumulatedVelocity.normalized;
			}
			else
			{
				return Vector3.zero;
			}
		}
    }
	#endregion

	#region Public interaction methods


	/// <summary>
	/// Zeroes both velocities, sends a zero move at once and switches off every steering behaviour;
	/// it does not disable the motor.
	/// </summary>
	public void ForceStop()
	{
		Velocity = Vector3.zero;
		localVelocity = Vector3.zero;
        Enemy.CombatController.Move(Vector3.zero);

        steeringBehaviours.ResetEnabledBehaviours();
	}

	public void Resume()
	{


		disableMotor = false;
	}


	/// <summary>
	/// Disables Update, rewinds any assigned path to node 0 and flags it as followed, then stops
	/// all motion.
	/// </summary>
	public void Reset()
	{
		disableMotor = true;

		if (FollowPathNodes != null && FollowPathNodes.Length > 0)
		{
			currentPathNodeIndex = 0;
			followingPath = true;
		}
		
		ForceStop();
	}
	

    #region Getters
	public EnemySteeringBehaviours SteeringBehaviours {	get { return steeringBehaviours;} }
    #endregion

    public EnemySteeringBehaviours OverriderSteeringBehaviours()
    {
        return steeringBehaviours;
    }

	public bool IsFollowingPath()
	{
		// True when the flag is set, or when the node index still lies inside a non-empty node
		// list.
		return followingPath || (FollowPathNodes != null && FollowPathNodes.Length > 0 && currentPathNodeIndex < FollowPathNodes.Length);
	}
	#endregion

	#region Path Following functionality

	public GameObject[] FollowPathNodes;


	/// <summary>
	/// Runs on enable and for new paths. With nodes, it restarts at node 0, rebuilds the component
	/// cache only when the cache is missing or its length differs, and sets followingPath. Without
	/// nodes, it ends path following and looks at the attack target.
	/// </summary>
	private void CheckAndEnableBehaviour ()
	{
		if (FollowPathNodes != null && FollowPathNodes.Length > 0)
		{
			currentPathNodeIndex = 0; // Always start from node 0 to be safe
			if (followPathNodeScripts == null || followPathNodeScripts.Length != FollowPathNodes.Length)
			{
				followPathNodeScripts = new FollowPathNode[FollowPathNodes.Length];
				
				for (int i = 0; i < FollowPathNodes.Length; i++)
				{
					if (FollowPathNodes[i])
					{
						followPathNodeScripts[i] = FollowPathNodes[i].GetComponent<FollowPathNode>();
					}
				}
			}
			
			followingPath = true;
		}
		else
		{
			followingPath = false;
			LookTarget = LookAt.AttackTarget;
		}
	}

	/// <summary>
	/// Copies the given references into a new array and drops the cache so that
	/// CheckAndEnableBehaviour rebuilds it. A null or empty argument is ignored and the current
	/// path is kept.
	/// </summary>
	public void SetFollowPathNodes (GameObject[] pathNodes)
	{
		if (pathNodes != null && pathNodes.Length > 0)
		{
			FollowPathNodes = new GameObject[pathNodes.Length];
			followPathNodeScripts = null;
			for (int i = 0; i < pathNodes.Length; i++)
			{
				FollowPathNodes[i] = pathNodes[i];
			}
			
			CheckAndEnableBehaviour();
		}
	}

	/// <summary>
	/// Leaves only Arrive enabled, aimed at the current node, and faces the seek position;
	/// currentPathNodeIndex must lie inside FollowPathNodes.
	/// </summary>
	internal void StartFollowPath()
	{
		LookTarget = LookAt.SeekPosition;
		steeringBehaviours.ResetEnabledBehaviours();
		steeringBehaviours.SetBehaviourEnabled(EnemySteeringBehaviours.Behaviours.Arrive, true);
		steeringBehaviours.SeekTarget = FollowPathNodes[currentPathNodeIndex].transform.position;
	}

	internal void FollowGivenPath()
	{
		// Turns Arrive back on by itself if anything switched it off, for example a ForceStop.
		if (steeringBehaviours != null && !steeringBehaviours.isOn(EnemySteeringBehaviours.Behaviours.Arrive))
		{
			steeringBehaviours.ResetEnabledBehaviours();
			steeringBehaviours.SetBehaviourEnabled(EnemySteeringBehaviours.Behaviours.Arrive, true);
		}

		// Heads for the current node, also when a new path was given mid-walk.
		steeringBehaviours.SeekTarget = FollowPathNodes[currentPathNodeIndex].transform.position;
		// Within 0.5 units of a node, the node's CheckAndModifyObjectState runs on this enemy if
		// the node has the component, and the index moves on.
		if (Vector3.Distance (Enemy.EnemyTransform.position, FollowPathNodes[currentPathNodeIndex].transform.position) <= 0.5f)
		{
			if (followPathNodeScripts[currentPathNodeIndex])
			{
				followPathNodeScripts[currentPathNodeIndex].CheckAndModifyObjectState(Enemy);
			}
			
			currentPathNodeIndex++;
			
			if (currentPathNodeIndex < FollowPathNodes.Length)
			{
				steeringBehaviours.SeekTarget = FollowPathNodes[currentPathNodeIndex].transform.position;
			}
			else
			{
				// Past the last node, facing returns to the attack target and ForceStop clears all
				// behaviours, so the enemy halts.
				followingPath = false;
				LookTarget = LookAt.AttackTarget;
				ForceStop();
			}
		}
	}
	#endregion

}
