/*
 * Fires EnemyProjectile prefabs from Muzzle on a timer, either straight along the muzzle or at a
 * Target that defaults to Shuyan's transform. In target mode, the muzzle's yaw is clamped to a
 * cone around its starting yaw, and a shot fires only when the target is within ShootingRange and
 * that cone. Shots come in clips of AmmoCount spaced by AttackCooldown, with ReloadTime added
 * after each clip, and firing pauses while GameManager is in focus mode.
 */
using UnityEngine;

public class ProjectileThrowTrap : MonoBehaviour 
{
	public enum ShootType									{ ShootStraight, ShootAtTarget };

	public ShootType		ProjectileShootType;

	public EnemyProjectile	ProjectilePrefab;

	public int				AmmoCount =				1;
	public float			AttackCooldown =		0.5f;
	public float			ProjectileSpeed=		12.0f;
	public float			StartDelay=				0.0f;
	public float			ReloadTime=				0.0f;
	public float			ShootingAngle =			90.0f;
	public float			ShootingRange =			10.0f;

	public Transform		Muzzle;

	[Header("Shoot At Target Options")]
	public Transform		Target;

	int						CurrentAmmoCount;
	float					NextAttackTime;

	Vector3					MuzzleInitialRotation;
	Vector3					MuzzleInitialForward;

	float					MaxShootingAngle;
	float					MinShootingAngle;

	AudioSource				SoundEffect;

	void Start()
	{
		CurrentAmmoCount=					AmmoCount;
		// The first shot can come no earlier than StartDelay seconds after the level loads.
		NextAttackTime=						Time.timeSinceLevelLoad + StartDelay;
		SoundEffect=						GetComponent<AudioSource>();

		if(Muzzle!=null)
		{
			MuzzleInitialForward=			Muzzle.forward;
			MuzzleInitialRotation=			Muzzle.eulerAngles;

			// For a starting yaw of 350 and a ShootingAngle of 90, the allowed yaw runs from 305
			// to 395. A look yaw of 10 is +20 from the start, so it becomes 370, which lies in
			// range.
			MaxShootingAngle=				MuzzleInitialRotation.y + ShootingAngle*0.5f;
			MinShootingAngle=				MuzzleInitialRotation.y - ShootingAngle*0.5f;
		}

		if(ProjectileShootType==ShootType.ShootAtTarget && Target==null)
		{
			Target=							Singleton<GameManager>.Instance.Shuyan.ShuyanTransform;
		}
	}

	void Update()
	{
		if(Singleton<GameManager>.Instance.FocusModeTriggered || Singleton<GameManager>.Instance.GameMode==GameManager.GameModes.Focus)
		{
			return;
		}

		if(ProjectileShootType==ShootType.ShootAtTarget && Muzzle!=null && Target!=null)
		{			
			Muzzle.LookAt(Target.position, Vector3.up);
			// The yaw is taken as an offset from the starting yaw, so limits that cross 0 or 360 hold.
			Muzzle.eulerAngles=				new Vector3(0.0f, Mathf.Clamp(MuzzleInitialRotation.y + Mathf.DeltaAngle(MuzzleInitialRotation.y, Muzzle.eulerAngles.y), MinShootingAngle, MaxShootingAngle), 0.0f);
		}

		if(NextAttackTime<Time.timeSinceLevelLoad)
		{
			FireProjectile();
		}
	}

	void FireProjectile()
	{
		if(Muzzle==null)
		{
			return;
		}

		// A straight shot aims one unit ahead along the muzzle.
		Vector3			TargetPos=			Muzzle.position + Muzzle.forward;

		if(ProjectileShootType==ShootType.ShootAtTarget)
		{
			if(Target==null)
			{
				Target=						Singleton<GameManager>.Instance.Shuyan.ShuyanTransform;
			}			

			TargetPos=						Target.position;

			// An out-of-range target skips the shot (and its sound) without spending ammo or
			// resetting the timer, so it retries every frame.
			if(!TargetInShootingRange(TargetPos))
			{
				return;
			}
		}

		if(SoundEffect!=null)
		{
			SoundEffect.Play();
		}

		EnemyProjectile ProjectileInstance=	(EnemyProjectile)Instantiate(ProjectilePrefab, Muzzle.position, Muzzle.rotation);

		if(ProjectileInstance!=null)
		{
			// A straight shooter puts the muzzle back to its starting rotation if the Euler angles
			// have drifted by more than 5.
			if(ProjectileShootType==ShootType.ShootStraight && Vector3.Distance(MuzzleInitialRotation, Muzzle.eulerAngles)>5.0f)
			{
				Muzzle.eulerAngles=		MuzzleInitialRotation;
			}

			ProjectileInstance.Throw(null, TargetPos, ProjectileSpeed);

			CurrentAmmoCount--;

			// With AmmoCount 3, a cooldown of 0.5 and a reload of 2, shots fire at 0, 0.5 and 1.0
			// s, and the next one at 3.5 s.
			if(CurrentAmmoCount>0)
			{
				NextAttackTime=			Time.timeSinceLevelLoad + AttackCooldown;
			}
			else
			{
				NextAttackTime=			Time.timeSinceLevelLoad + AttackCooldown + ReloadTime;
				CurrentAmmoCount=		AmmoCount;
			}
		}
	}

	bool TargetInShootingRange(Vector3 TargetPos)
	{
		// Range is measured flat at the muzzle's height, so differences in height are ignored. The
		// cone is measured around the starting forward, not the current one.
		Vector3		TargetPosFlat=		new Vector3(TargetPos.x, Muzzle.position.y, TargetPos.z);

		if(Vector3.Distance(Muzzle.position, TargetPosFlat)>ShootingRange)
		{
			return			false;
		}

		Vector3		DirToTargetPos=		TargetPosFlat - Muzzle.position;

		if(Vector3.Angle(MuzzleInitialForward, DirToTargetPos)>ShootingAngle*0.5f)
		{
			return			false;
		}

		return				true;
	}

	void OnDrawGizmos()
	{
	}
}
