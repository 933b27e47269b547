using UnityEngine;

/// <summary>
/// Class that keeps an object turned away from Shuyan on the horizontal plane.
/// </summary>
public class VerticalBillboard : MonoBehaviour
{
	void Update ()
	{
		// Only when a main camera exists
		if(Camera.main)
		{
			// The vector points from Shuyan to the object and is flattened to the horizontal
			// plane, so the sprite only turns about the vertical axis. If the object sits exactly
			// over Shuyan, the vector is zero.
			Vector3 targetToCam = transform.position - Singleton<GameManager>.Instance.Shuyan.ShuyanTransform.position;
			targetToCam.y = 0f;
            
            // make in the opposite direction, since it is in the back of the sprite
			transform.rotation = Quaternion.LookRotation(targetToCam);
		}
	}
}
