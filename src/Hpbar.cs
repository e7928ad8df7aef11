/*
 * Draws health and shield as scaled gauges over a shared total of max health plus current shield,
 * so a shield shrinks the health fill.
 */
using UnityEngine;

public class Hpbar : MonoBehaviour
{
    [SerializeField]
    private Transform hpGauge;
    [SerializeField]
    private Transform shieldGauge;
    [SerializeField]
    private SpriteRenderer currentGaugeRenderer;
    [SerializeField]
    private SpriteRenderer maxGaugeRenderer;
    public void SetGaugeColor(Color currentColor, Color maxColor) {
        currentGaugeRenderer.color = currentColor;
        maxGaugeRenderer.color = maxColor;
    }
    public void UpdateHpbar(Entity entity) {
        // Example: max 100, health 50 and shield 25 give 50 / 125 = 0.4 for health; the shield
        // scale is 0.2, offset by 10 × 0.4 = 4.
        float percent = (float)entity.CurrentHealthPoint / (float)(entity.statList.stats[StatType.HealthPoint].FinalValue + entity.CurrentShieldPoint);
        hpGauge.localScale = new Vector2(percent, 1);

        if (entity.CurrentShieldPoint > 0) {
            shieldGauge.gameObject.SetActive(true);
            percent = (10f) * hpGauge.localScale.x;
            shieldGauge.localPosition = new Vector2(percent, 0);

            percent = (float)entity.CurrentShieldPoint / (float)(entity.statList.stats[StatType.HealthPoint].FinalValue + entity.CurrentShieldPoint);
            shieldGauge.localScale = new Vector2(percent, 1);
        }
        else {
            // The shield object is deactivated here; the branch above reactivates it when a
            // shield returns.
            shieldGauge.gameObject.SetActive(false);
        }
    }
}
