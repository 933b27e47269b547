using UnityEngine;

public class StayOnGround : MonoBehaviour
{
	internal Transform TargetTransform;

	void Update()
	{
		// Make Ripple fx always stay on ground. Ripple fx isn't child of Shuyan
		transform.rotation = Quaternion.Euler(0, 0, 0);
		// Clearing the local position first leaves it at the parent origin when no target is set.
		transform.localPosition = Vector3.zero;

		if (TargetTransform)
		{
			// Pins the effect to a fixed height of 0.022 under the target's x and z.
			Vector3 pos = new Vector3(TargetTransform.position.x, 0.022f, TargetTransform.position.z);
			transform.position = pos;
		}
	}
}
