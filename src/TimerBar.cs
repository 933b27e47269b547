using UnityEngine;

/// <summary>
/// Scales barFill to value/max and pulses it once value falls below a third of max, e.g. under 1
/// when max is 3.
/// </summary>
public class TimerBar : MonoBehaviour
{

    public Transform barFill;
    public Gradient colorGradient;
    public Gradient pulseGradient;

    private Renderer barRenderer;
    private float pulseTime = 0f;


    public float pulseSpeed = 1.0f;
    public float max = 3.0f;
    public float value = 3.0f;

    // Use this for initialization
    void Start()
    {
        barRenderer = barFill.GetComponentInChildren<Renderer>();
    }

    // Update is called once per frame
    void Update()
    {
        var scale = barFill.localScale;
        // Clamped so overshoot or negative values keep the fill between empty and full.
        scale.x = Mathf.Clamp(value / max, 0f, 1f);
        barFill.localScale = scale;

        /// Manage bar coloring
        if (value < max / 3f)
        {
            /// Pulse the bar red inside pulseGradient from 0 to 1 and loop
            pulseTime += Time.fixedDeltaTime * pulseSpeed;
            // Wraps to keep the gradient position within 0 to 1.
            if (pulseTime > 1f)
                pulseTime--;
            barRenderer.material.color = pulseGradient.Evaluate(pulseTime);
        }
        else
        {
            /// bar coloration slides Red, Orange, Yellow, Green
            barRenderer.material.color = colorGradient.Evaluate(scale.x);
        }
    }
}
