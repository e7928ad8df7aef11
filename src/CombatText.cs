/*
 * Floating combat label that turns a value and a DamageType into TextMeshPro text and a colour.
 * One StringBuilder is reused across calls to build the text.
 */
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class CombatText : MonoBehaviour
{
    public Animator textAnim;
    public TextMeshPro textMesh;
    private StringBuilder stringBuilder;
    public Color damageColorTop;
    public Color damageColorBottom;
    public Color CritColor;
    public Color healColor;
    public Color missColor;

    private void Awake()
    {
        if (!textMesh)
        {
            textMesh = GetComponent<TextMeshPro>();
        }

        if (!textAnim)
        {
            textAnim = GetComponent<Animator>();
        }
        stringBuilder = new StringBuilder();

        // Puts the text renderer on the BattleUI sorting layer with order 7; a MeshRenderer must
        // exist on this object or a child.
        MeshRenderer temp = GetComponentInChildren<MeshRenderer>();
        temp.sortingLayerName = "BattleUI";
        temp.sortingOrder = 7;
    }

    public void SetText(int value, DamageType type)
    {
        // Empties the builder first so the previous value's text is not carried over.
        stringBuilder.Remove(0, stringBuilder.Length);
        switch (type)
        {
            case DamageType.Damage:
                stringBuilder.Append("-");
                stringBuilder.Append(value);
                textMesh.text = stringBuilder.ToString();
                textMesh.color = damageColorTop;
                break;
            // A crit shows two lines in CritColor; for example, value 120 gives Critical above
            // -120.
            case DamageType.Crit:
                stringBuilder.Append("Critical");
                stringBuilder.Append("\n");
                stringBuilder.Append("-");
                stringBuilder.Append(value);
                textMesh.text = stringBuilder.ToString();
                textMesh.color = CritColor;
                break;
            case DamageType.Heal:
                stringBuilder.Append("+");
                stringBuilder.Append(value);
                textMesh.text = stringBuilder.ToString();
                textMesh.color = healColor;
                break;
            case DamageType.Miss:
                textMesh.text = "Miss";
                textMesh.color = missColor;
                break;
            case DamageType.Invincible:
                textMesh.text = "Invincible";
                textMesh.color = missColor;
                break;
            // Any other type leaves the previous text and colour in place.
            default:
                break;
        }
    }

}
