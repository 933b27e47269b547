using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Focus-mode health bar of the enemy being fought. Like ShuyanHealthBar, the main slider jumps to
/// current health and feedbackSlider trails behind it after a delay to show the damage just taken.
/// </summary>
public class EnemyHealthBar : MonoBehaviour
{
    private Slider HealthSlider;
    public Slider feedbackSlider;

    private float feedbackSpeed = 2.0f;
    private float health;

    private float waitTime = 0.0f;
    /// <summary>
    /// The trailing bar waits 0.5 s after the last health change before it starts to drain.
    /// </summary>
    private float waitTimeThreshold = 0.5f;

    private Animator animator;
    private EnemyBase enemy;

    private void Awake()
    {
        HealthSlider = GetComponent<Slider>();
        animator = GetComponent<Animator>();
    }

    private EnemyBase GetEnemy()
    {
        return Singleton<FocusModeManager>.Instance != null ? Singleton<FocusModeManager>.Instance.GetFocusEnemy() : null;
    }

    /// <summary>
    /// Sets both bars to the focused enemy's health at once, with no trailing drain. Works before
    /// the bar's first activation too (FocusHUDController calls it just before showing the bar).
    /// </summary>
    public void ResetHealthBar()
    {
        if (HealthSlider == null)
        {
            HealthSlider = GetComponent<Slider>();
        }
        enemy = GetEnemy();
        if (HealthSlider == null || enemy == null)
        {
            return;
        }
        health = enemy.GetCurrentHealth();
        HealthSlider.maxValue = enemy.MaxHealth;
        HealthSlider.value = health;
        if (feedbackSlider)
        {
            feedbackSlider.minValue = HealthSlider.minValue;
            feedbackSlider.maxValue = HealthSlider.maxValue;
            feedbackSlider.value = health;
        }
        waitTime = 0.0f;
    }

    private void Update()
    {
        if (HealthSlider)
        {
            // A different focused enemy starts from a fresh bar.
            if (enemy != GetEnemy())
            {
                ResetHealthBar();
            }
            if (enemy != null && health != enemy.GetCurrentHealth())
            {
                health = enemy.GetCurrentHealth();
                HealthSlider.value = health;
                // Each change delays the drain again.
                waitTime = 0.0f;
            }

            waitTime += Time.deltaTime;
            // Drains by feedbackSpeed units per frame, then snaps to health on overshoot or after
            // a heal.
            if (feedbackSlider && feedbackSlider.value != health && waitTime >= waitTimeThreshold)
            {
                feedbackSlider.value -= feedbackSpeed;
                if (feedbackSlider.value < health)
                {
                    feedbackSlider.value = health;
                    waitTime = 0.0f;
                }
            }
        }
    }

    public void StartPowerEffect(EnemyBase.EnemySpecialPowers Power)
    {
        // Only InnerHealing has an effect on the bar: the "healing" flag of its Animator.
        if (Power == EnemyBase.EnemySpecialPowers.InnerHealing && animator)
        {
            animator.SetBool("healing", true);
        }
    }

    public void StopPowerEffect()
    {
        if (animator)
        {
            animator.SetBool("healing", false);
        }
    }
}
