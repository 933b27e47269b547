using UnityEngine;
using System.Collections;

/// <summary>
/// Offsets the local position along randomly picked editor curves. Each curve starts and ends at 0,
/// so a complete shake returns to the start position.
/// </summary>
public class CameraShake : MonoBehaviour
{
	// Editor values
	public AnimationCurve[] xCurve;
	public AnimationCurve[] yCurve;

	Vector3 initialPos;
	float curveLength = 1.0f;
	int runningShakes;



	void Start()
	{
		initialPos						= transform.localPosition;
	}
	/// <summary>
	/// Unity calls Reset when the component is added or reset in the editor, which fills in default
	/// curves.
	/// </summary>
	void Reset()
	{
		CreateAnimCurves();
	}
	void CreateAnimCurves()
	{
		xCurve							= new AnimationCurve[2];

		xCurve[0]						= new AnimationCurve(
			new Keyframe(0.0f, 0.0f),
			new Keyframe(curveLength * 0.15f, -0.22f),
			new Keyframe(curveLength * 0.35f,  0.18f),
			new Keyframe(curveLength * 0.60f, -0.20f),
			new Keyframe(curveLength * 0.85f,  0.20f),
			new Keyframe(curveLength, 0.0f));
			// Only the two end keys are smoothed. Inner keys keep the tangents the constructor
			// computed.
			xCurve[0].SmoothTangents(0, 1.0f);
			xCurve[0].SmoothTangents(xCurve[0].length - 1, 1.0f);

		xCurve[1]						= new AnimationCurve(
			new Keyframe(0.0f, 0.0f),
			new Keyframe(curveLength * 0.06f,  0.08f),
			new Keyframe(curveLength * 0.30f, -0.25f),
			new Keyframe(curveLength * 0.55f,  0.30f),
			new Keyframe(curveLength, 0.0f));
			xCurve[1].SmoothTangents(0, 1.0f);
			xCurve[1].SmoothTangents(xCurve[1].length - 1, 1.0f);

		yCurve							= new AnimationCurve[2];

		yCurve[0]						= new AnimationCurve(
			new Keyframe(0.0f, 0.0f),
			new Keyframe(curveLength * 0.25f, 0.2f), 
			new Keyframe(curveLength * 0.75f, -0.2f),
			new Keyframe(curveLength, 0.0f));
			yCurve[0].SmoothTangents(0, 1.0f);
			yCurve[0].SmoothTangents(yCurve[0].length - 1, 1.0f);

		yCurve[1]						= new AnimationCurve(
			new Keyframe(0.0f, 0.0f),
			new Keyframe(curveLength * 0.25f, -0.3f), 
			new Keyframe(curveLength * 0.85f,  0.2f),
			new Keyframe(curveLength, 0.0f));
			yCurve[1].SmoothTangents(0, 1.0f);
			yCurve[1].SmoothTangents(yCurve[1].length - 1, 1.0f);
	}
	public void Shake(float intensity, float time = 0.4f)
	{
		if(GameManager.Instance.gameCamera && GameManager.Instance.gameCamera.gameObject.activeSelf)
		{
			StartCoroutine(ShakeCameraWithAnimCurves(intensity, time));
		}
	}
	IEnumerator ShakeCameraWithAnimCurves(float shakeIntensity, float shakeTime)
	{
		// A null array would throw here. Only empty arrays are refilled.
		if(xCurve.Length == 0 || yCurve.Length == 0)
		{
			CreateAnimCurves();
		}

        // Scales the caller's intensity down. An intensity of 10 gives an amplitude factor of
        // 0.15.
        shakeIntensity *= 0.015f; // Around 0.07 is too much camera shake
		// The start position is taken from the current position unless another shake is running:
		// that one has displaced the object, and its rest position is kept.
		if(runningShakes++ == 0)
		{
			initialPos					= transform.localPosition;
		}
		Vector3 newPos					= transform.localPosition;

		float shakeCounter				= 0.0f;
		// Runs a little past the curve end, two frames' worth, so the last keys at 0 are reached.
		// Pausing ends the shake early, and the position is restored below.
		while(shakeCounter <= curveLength + 2.0f * Time.deltaTime && !GameManager.IsPaused)
		{
			// Select ranom curve for each axis and shake
			newPos.x					= initialPos.x + xCurve[Random.Range(0, xCurve.Length)].Evaluate(shakeCounter) * shakeIntensity;
			// A curve is picked again every frame, so the motion jumps between curves instead of
			// following one.
			newPos.y					= initialPos.y + yCurve[Random.Range(0, yCurve.Length)].Evaluate(shakeCounter) * shakeIntensity;

			// The lerp factor is the normalised progress, so the offset starts weak and reaches
			// full strength near the end.
			transform.localPosition		= Vector3.Lerp(transform.localPosition, newPos, shakeCounter);

			// Dividing by timeScale cancels the slow-down in deltaTime, so the shake lasts
			// shakeTime in real seconds. A timeScale of 0 would divide by zero.
			shakeCounter				+= (Time.deltaTime / (shakeTime * Time.timeScale));							// Don't use unscaledDeltaTime here. Camera shake's duration relies on slow motion.
			
			yield return null;
		}

		runningShakes--;
		// Enforce reset to initial position always even if coroutine gets cut short
		if(transform.localPosition	!= initialPos)
		{
			transform.localPosition	= initialPos;
		}

		yield return null;
	}
}
