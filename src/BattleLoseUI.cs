/*
 * Shows the defeat screen: it turns on the background and result bar, stretches the bar to the
 * result screen's width, and picks a random localized tip from tip_1 to tip_7, since the integer
 * Random.Range excludes 8.
 */
using UnityEngine;

public class BattleLoseUI : MonoBehaviour
{
    public GameObject loseBackground;
    public UIWidget resultScreenWidget;
    public UIWidget resultBarWidget;
    public UILabel tipLabel;
    public void SetLoseUI()
    {
        loseBackground.SetActive(true);
        resultBarWidget.gameObject.SetActive(true);
        int width = resultScreenWidget.width;
        resultBarWidget.width = width;
        tipLabel.text = NGUILocalization.GetValue($"tip_{Random.Range(1, 8)}");
    }
}
