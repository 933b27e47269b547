using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Small health bar carried by an enemy in arena mode. Hidden until the enemy loses health, then
/// shown for visibleTime seconds (each new hit restarts the count) with the fill at current health.
/// </summary>
public class ArenaEnemyHealthBar : MonoBehaviour
{
    public Image fillImage;
    public float visibleTime = 2f;

    private EnemyBase enemy;
    private float visibleTimer;

    public void SetEnemy(EnemyBase Enemy)
    {
        enemy = Enemy;
        UpdateFill();
        HideArenaHealthBar();
    }

    public void ShowArenaHealthBar()
    {
        visibleTimer = visibleTime;
        UpdateFill();
        gameObject.SetActive(true);
    }

    public void HideArenaHealthBar()
    {
        visibleTimer = 0f;
        gameObject.SetActive(false);
    }

    private void Update()
    {
        UpdateFill();
        visibleTimer -= Time.deltaTime;
        if (visibleTimer <= 0f)
        {
            HideArenaHealthBar();
        }
    }

    private void UpdateFill()
    {
        if (fillImage && enemy && enemy.MaxHealth > 0)
        {
            fillImage.fillAmount = Mathf.Clamp01(enemy.GetCurrentHealth() / enemy.MaxHealth);
        }
    }
}
