/*
 * Computes one steering force per frame from whichever behaviours are switched on. Each behaviour
 * returns a desired velocity minus the motor's current Velocity. Calculate adds these in a fixed
 * priority order, under a total length budget equal to MaxSpeed. EnemyMotor owns the instance,
 * calls Calculate in Update and divides the result by mass. The behaviours read back that motor's
 * Velocity, MaxSpeed, transform and AI state. Callers set SeekTarget, FleeTarget and the
 * circle-shift values, and toggle behaviours with SetBehaviourEnabled or ResetEnabledBehaviours.
 */
using UnityEngine;
using System.Collections.Generic;

public class EnemySteeringBehaviours
{
	public enum Behaviours
	{
        Seek,
        Seperation,
        Flee,
		Arrive,
        Hold,
        CircleShift,
        
        /// <summary>
        /// COUNT must stay last, since it sizes enabledBehaviours and bounds
        /// ResetEnabledBehaviours.
        /// </summary>
        COUNT
	};

	private const float FLEE_PANIC_DISTANCE = 2.0f;
	/// <summary>
	/// Arrive and CircleShift aim for speed distance / 0.9, so they start slowing inside 0.9 ×
	/// MaxSpeed, which is 4.5 units at MaxSpeed 5.
	/// </summary>
	private const float ARRIVE_DECELERATION_RATE = 0.9f;

    /// <summary>
    /// Every weight is 1, so each force is added unscaled.
    /// </summary>
    private const float WEIGHT_SEEK = 1.0f;
    private const float WEIGHT_ARRIVE = 1.0f;
    private const float WEIGHT_SEPERATION = 1.0f;
    private const float WEIGHT_FLEE = 1.0f;
    private const float WEIGHT_HOLD = 1.0f;
    private const float WEIGHT_CIRCLE_SHIFT = 1.0f;

    /// <summary>
    /// Sideways offset that CircleShift adds before projecting onto the circle.
    /// </summary>
    private const float CIRCLE_SHIFT_FORCE = 0.35f;

	private EnemyMotor enemyMotor;
    private Vector3 steeringForce;

    /// <summary>
    /// One flag per Behaviours value; all are false after construction.
    /// </summary>
    private bool[] enabledBehaviours;

	public Vector3 SeekTarget { get; set; }
	public Vector3 FleeTarget { get; set; }
    public float CircleShiftDistance { get; set; }
    public bool CircleShiftLeft { get; set; }

    public EnemySteeringBehaviours(EnemyMotor motor)
    {
        enemyMotor = motor;
        steeringForce = Vector3.zero;

        enabledBehaviours = new bool[(int)Behaviours.COUNT];
        SeekTarget = Vector3.zero;
	}

    /// <summary>
    /// Pulls toward the target at full speed. At the target, the normalized zero vector gives zero
    /// and leaves only a brake of -Velocity.
    /// </summary>
    public Vector3 Seek(Vector3 targetPosition)
    {
		Vector3 desiredVelocity = targetPosition - enemyMotor.Enemy.EnemyTransform.position;
		desiredVelocity.Normalize();
		desiredVelocity = desiredVelocity * enemyMotor.MaxSpeed;
		
        return desiredVelocity - enemyMotor.Velocity;
	}

	public Vector3 Arrive(Vector3 targetPosition)
	{
		Vector3 toTarget = targetPosition - enemyMotor.Enemy.EnemyTransform.position;
		float distance = toTarget.magnitude;

		
		if (distance > 0)
		{
			// Example: 2 units away gives speed 2.22; 9 units away gives 10, which is capped to
			// MaxSpeed.
			float speed = Mathf.Min((distance / ARRIVE_DECELERATION_RATE), enemyMotor.MaxSpeed);
			// toTarget / distance is the unit direction, so this is direction × speed.
			Vector3 RequiredVelocity = toTarget * speed / distance;
			
            return RequiredVelocity - enemyMotor.Velocity;
		}
		
		return Vector3.zero;
	}

	public Vector3 Flee(Vector3 targetPosition)
	{
		Vector3 position = enemyMotor.Enemy.EnemyTransform.position;
		float distanceFromTarget = Vector3.Distance(position, targetPosition);
		
		// Beyond 2 units, Flee contributes nothing.
		if (distanceFromTarget <= FLEE_PANIC_DISTANCE)
		{
			Vector3 desiredVelocity = position - targetPosition;
			desiredVelocity = desiredVelocity.normalized * enemyMotor.MaxSpeed;
			
            return desiredVelocity - enemyMotor.Velocity;
		}

		return Vector3.zero;
	}

	public Vector3 Hold()
	{
        // Steers the velocity toward zero.
        return Vector3.zero - enemyMotor.Velocity;
    }

	/// <summary>
	/// Adds one unit-length push per neighbour, not scaled by distance. When both enemies are in
	/// the inner circle and the neighbour lies ahead (dot ≥ 0), it sidesteps. The cross-product
	/// test is positive for a neighbour on the right, giving a step left; otherwise it steps right.
	/// The strafe is dropped while this enemy is attacking. An enemy outside the inner circle is
	/// pushed straight away from neighbours inside it, and other pairs add nothing.
	/// </summary>
	public Vector3 Seperation(List<KeyValuePair<EnemyBase, float>> neighbours)
	{
        Vector3 seperationForce = Vector3.zero;
        Vector3 pos = enemyMotor.transform.position;

        bool inInnerCircle = enemyMotor.Enemy.AI.InInnerCircle;

        for (int i = 0; i < neighbours.Count; ++i)
        {
            EnemyBase ene = neighbours[i].Key;
            Vector3 distFromTarget = (pos - ene.EnemyTransform.position).normalized;
            Vector3 inverseDistFromTarget = -distFromTarget;

            float distance = neighbours[i].Value;

            if (distance <= 0.1f)
            {
                distance = WEIGHT_SEPERATION;
            }

            if (inInnerCircle && ene.AI.InInnerCircle)
            {
                // Get the dot product of enemy's and the neighbour
                var dot = Vector3.Dot(enemyMotor.transform.forward, inverseDistFromTarget);

                Vector3 strafe = Vector3.zero;
                if (dot >= 0.0f) 
                {
                    // Get the dot product of the cross product of enemy's forward and neighbour
                    var angle = Vector3.Dot(Vector3.up, Vector3.Cross(enemyMotor.transform.forward, inverseDistFromTarget));

                    if (angle > 0.1f) {
                        // Strafe left
                        strafe = -enemyMotor.transform.right;
                    } else {
                        // Strafe right
                        strafe = enemyMotor.transform.right;
                    }
                }
                // Only strafe if not attacking
                if (!enemyMotor.Enemy.CombatController.isAttacking())
                {
                    seperationForce += strafe;
                }
            }
            else if (!inInnerCircle && ene.AI.InInnerCircle)
            {
                // In this case we're out of the innercircle but the ene is in the innercircle, move away from him
                seperationForce += distFromTarget;
            }
        }
        
        return seperationForce;
	}

    /// <summary>
    /// Aims for a point on a circle of radius distanceFromTarget around the attack target. The
    /// point is nudged toward the enemy's own left or right by shiftForce, and the enemy approaches
    /// it the same way Arrive does. Example: 4 units from the target with radius 3, the point sits
    /// 3 units from the target on the enemy's side, slightly sideways, so the enemy moves inward
    /// and around. AI.AttackTarget must be set.
    /// </summary>
    public Vector3 CircleShift(float distanceFromTarget, bool shiftToLeft, float shiftForce)
    {
        Vector3 position = enemyMotor.Enemy.EnemyTransform.position;
        Vector3 pos = enemyMotor.Enemy.AI.AttackTarget.transform.position;

        Vector3 normal = shiftToLeft ? Vector3.left : Vector3.right;

        // Turns the world left or right into the enemy's own sideways direction.
        normal = enemyMotor.Enemy.EnemyTransform.TransformDirection(normal);
        normal *= shiftForce;

        Vector3 target = position - pos + normal;

        target.Normalize();

        target *= distanceFromTarget;

        target += pos;
        
        Vector3 toTarget = target - position;

        float distance = toTarget.magnitude;
       
        if (distance > 0)
        {
            float speed = distance / ARRIVE_DECELERATION_RATE;

            speed = Mathf.Min(speed, enemyMotor.MaxSpeed);

            Vector3 RequiredVelocity = toTarget * speed / distance;

            return RequiredVelocity - enemyMotor.Velocity;
        }

        return Vector3.zero;
    }

    public void SetBehaviourEnabled(Behaviours behaviour, bool value)
    {
        enabledBehaviours[(int)behaviour] = value;
    }

    public bool isOn(Behaviours behaviour)
    {
		return enabledBehaviours[(int)behaviour];
    }

    /// <summary>
    /// The budget is MaxSpeed of total length. Example: with MaxSpeed 5 and a running total of
    /// length 3, a force of length 4 is cut to length 2 before it is added. Once the total's length
    /// reaches MaxSpeed, this returns false and adds nothing.
    /// </summary>
    bool AccumulateForce(ref Vector3 runningTotal, Vector3 forceToAdd)
    {
        float magnitudeRunningTotal = runningTotal.magnitude;

        float magnitudeRemaining = enemyMotor.MaxSpeed - magnitudeRunningTotal;

        if (magnitudeRemaining <= 0.0f)
        {
            return false;
        }

        float magnitudeForceToAdd = forceToAdd.magnitude;

        if (magnitudeForceToAdd < magnitudeRemaining)
        {
            runningTotal += forceToAdd;
        }
        else
        {
            runningTotal += ((forceToAdd.normalized) * magnitudeRemaining);
        }

        return true;
    }

    /// <summary>
    /// Priority order is Separation, Hold, Flee, Arrive, CircleShift, Seek. Earlier forces use the
    /// budget first, and a false from AccumulateForce returns the total so far and skips the rest.
    /// </summary>
    public Vector3 Calculate()
    {
        // Reset on every call so forces do not carry over between frames.
        steeringForce = Vector3.zero;

		Vector3 force = Vector3.zero;

        if (isOn(Behaviours.Seperation))
        {
            force = Seperation(enemyMotor.Enemy.AI.GetEnemiesTooNear());
            force *= WEIGHT_SEPERATION;

            if (!AccumulateForce(ref steeringForce, force))
                return steeringForce;
        }

        if (isOn(Behaviours.Hold)) 
        {
            force = Hold();
            force *= WEIGHT_HOLD;

            if (!AccumulateForce(ref steeringForce, force))
                return steeringForce;
        }

        if (isOn(Behaviours.Flee)) 
        {
            force = Flee(FleeTarget);
            force *= WEIGHT_FLEE;

            if (!AccumulateForce(ref steeringForce, force))
                return steeringForce;
        }

		if (isOn(Behaviours.Arrive))
		{
			force = Arrive(SeekTarget);
			force *= WEIGHT_ARRIVE;

			if (!AccumulateForce(ref steeringForce, force))
				return steeringForce;
		}

        if (isOn(Behaviours.CircleShift)) 
        {
            force = CircleShift(CircleShiftDistance, CircleShiftLeft, CIRCLE_SHIFT_FORCE);
            force *= WEIGHT_CIRCLE_SHIFT;

            if (!AccumulateForce(ref steeringForce, force))
                return steeringForce;
        }

        if (isOn(Behaviours.Seek)) 
        {
            force = Seek(SeekTarget);
            force *= WEIGHT_SEEK;

            if (!AccumulateForce(ref steeringForce, force))
                return steeringForce;
        }

		return steeringForce;
    }

	/// <summary>
	/// Switches Separation on without clearing the other flags.
	/// </summary>
	public void EnableDefaultBehaviours()
	{
		SetBehaviourEnabled(Behaviours.Seperation, true);
	}

    /// <summary>
    /// Clears every flag, so Calculate returns zero until a behaviour is switched on again.
    /// </summary>
    public void ResetEnabledBehaviours()
    {
        for (int i = 0; i < (int)Behaviours.COUNT; ++i)
        {
            enabledBehaviours[i] = false;
        }
    }

}
