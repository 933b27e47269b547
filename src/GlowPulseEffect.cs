/*
 * Pulses the alpha of a colour on the first Renderer found on this object or its children, between
 * MinAlpha and MaxAlpha. Start reads the starting colour from _RimColor when ColorType is RimColor
 * and the material has that property, otherwise from _TintColor. Update eases the alpha toward the
 * current target, writes the colour back to the same property, and flips the target once the alpha
 * is within 0.01 of it. Nothing moves while GameManager.IsPaused.
 */
using UnityEngine;

public class GlowPulseEffect : MonoBehaviour
{
	public float MaxAlpha = 0.4f;
	public float MinAlpha;
	public float PulseSpeed = 0.08f;
	public ColorTypes ColorType;

	private Renderer ObjectRenderer;
	private float TargetValue;
	private Color TargetColor;

	public enum ColorTypes
	{
		RimColor,
		TintColor,
	}

	// Use this for initialization
	void Awake()
	{
		ObjectRenderer = GetComponentInChildren<Renderer>();
		TargetValue = MaxAlpha;
	}

	void Start()
	{
		if (ObjectRenderer)
		{
			if (ColorType == ColorTypes.RimColor && ObjectRenderer.material.HasProperty("_RimColor"))
			{
				TargetColor = ObjectRenderer.material.GetColor("_RimColor");
			}
			else if (ObjectRenderer.material.HasProperty("_TintColor"))
			{
				TargetColor = ObjectRenderer.material.GetColor("_TintColor");
			}
		}
	}

	/// <summary>
	/// Update is called every frame, if the MonoBehaviour is enabled.
	/// </summary>
	void Update()
	{
		if (!GameManager.IsPaused)
		{
			if (ObjectRenderer)
			{
				if (Mathf.Abs(TargetColor.a - TargetValue) < 0.01f)
				{
					SwitchTargetValue();
				}

				// Each frame closes 8% of the remaining gap with PulseSpeed 0.08, so starting at 0
				// toward 0.4 the alpha goes to 0.032, then about 0.061.
				TargetColor.a = Mathf.Lerp(TargetColor.a, TargetValue, PulseSpeed);
				if (ColorType == ColorTypes.RimColor && ObjectRenderer.material.HasProperty("_RimColor"))
				{
					ObjectRenderer.material.SetColor("_RimColor", TargetColor);
				}
				else if (ObjectRenderer.material.HasProperty("_TintColor"))
				{
					ObjectRenderer.material.SetColor("_TintColor", TargetColor);
				}
			}
		}
	}

	void SwitchTargetValue()
	{
		// The exact comparison holds because TargetValue is only ever assigned MinAlpha or
		// MaxAlpha directly.
		if (TargetValue == MinAlpha)
		{
			TargetValue = MaxAlpha;
		}
		else
		{
			TargetValue = MinAlpha;
		}
	}

	public void OnDestroy()
	{
		if (ObjectRenderer && ObjectRenderer.material)
		{
			if (ObjectRenderer.material.HasProperty("_RimColor"))
			{
				Color rimColor = ObjectRenderer.material.GetColor("_RimColor");
				// Zeroing the rim alpha on destroy happens whatever ColorType is set.
				rimColor.a = 0;
				ObjectRenderer.material.SetColor("_RimColor", rimColor);
			}
		}
	}
}
