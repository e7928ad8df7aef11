/*
 * Shows a team-coloured level badge with an optional fill bar. InitGaugeBar hides the bar, centres
 * the badge, writes the level and applies team colours. OnGaugeBar then reveals the bar and moves
 * the badge to levelPos. UpdateGauge scales the bar horizontally by a clamped fraction.
 */
using TMPro;
using UnityEngine;

public class GaugeBar : MonoBehaviour
{
    [SerializeField]
    private Transform barTransform;

    [SerializeField]
    private GameObject allyGauge;
    [SerializeField]
    private GameObject enemyGauge;
    [SerializeField]
    private GameObject allyGaugeBezel;
    [SerializeField]
    private GameObject enemyGaugeBezel;

    [SerializeField]
    private TextMeshPro textMesh;

    [SerializeField]
    private Transform levelGreen;
    [SerializeField]
    private Transform levelRed;
    [SerializeField]
    private Transform levelPos;
    [SerializeField]
    private Transform levelTr;

    [SerializeField]
    private GameObject geugeBarTr;

    [SerializeField]
    private Color redColor;
    [SerializeField]
    private Color blueColor;

    private Transform tr;
    private void Awake()
    {
        tr = transform;
        // Falls back to the first child when no bar transform is assigned in the inspector.
        if(!barTransform)
        {
            barTransform = transform.GetChild(0).transform;
        }

        // Places the text in the BattleUI sorting layer at order 4.
        textMesh.sortingLayerID = SortingLayer.NameToID("BattleUI");
        textMesh.sortingOrder = 4;
    }

    public void InitGaugeBar(Team team, int level) {
        geugeBarTr.gameObject.SetActive(false);
        levelTr.gameObject.SetActive(true);
        levelTr.localPosition = Vector2.zero;
        textMesh.text = level.ToString();
        SetGaugeColor(team);
    }
    
    public void SetGaugeColor(Team team) {
        // Turns every team element off first, so only one team's set is visible after a switch.
        levelGreen.gameObject.SetActive(false);
        levelRed.gameObject.SetActive(false);
        allyGauge.SetActive(false);
        enemyGauge.SetActive(false);
        allyGaugeBezel.SetActive(false);
        enemyGaugeBezel.SetActive(false);
        if(team == Team.Ally) {
            levelGreen.gameObject.SetActive(true);
            allyGaugeBezel.SetActive(true);
            allyGauge.SetActive(true);
            // Reparents the level text under the active badge so it moves with it; OnGaugeBar
            // later zeroes its local position.
            textMesh.transform.SetParent(levelGreen);
            textMesh.outlineColor = blueColor;

        } else {
            levelRed.gameObject.SetActive(true);
            enemyGauge.SetActive(true);
            enemyGaugeBezel.SetActive(true);
            textMesh.transform.SetParent(levelRed);
            textMesh.outlineColor = redColor;
        }
    }

    public void OnGaugeBar() {
        geugeBarTr.SetActive(true);
        levelTr.localPosition = levelPos.localPosition;
        textMesh.transform.localPosition = Vector2.zero;
    }

    public void UpdateGauge(float gaugePersent) {
        // Example: 1.3 draws a full bar and -0.2 draws an empty one.
        var percent = Mathf.Clamp(gaugePersent, 0, 1f);
        barTransform.localScale = new Vector3(percent, barTransform.localScale.y, 1);
    }
}
