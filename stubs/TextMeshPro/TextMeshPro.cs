// Stand-in for TextMeshPro's world-space text (TMPro.TextMeshPro): a holder of the text and colours the scripts set; its sorting is its MeshRenderer's.
using UnityEngine;

namespace TMPro
{
    [RequireComponent(typeof(MeshRenderer))]
    public class TextMeshPro : MonoBehaviour
    {
        public string text { get; set; } = "";
        public Color color { get; set; } = Color.white;
        public Color32 outlineColor { get; set; } = new Color32(0, 0, 0, 255);

        public int sortingLayerID
        {
            get { return GetComponent<MeshRenderer>().sortingLayerID; }
            set { GetComponent<MeshRenderer>().sortingLayerID = value; }
        }

        public int sortingOrder
        {
            get { return GetComponent<MeshRenderer>().sortingOrder; }
            set { GetComponent<MeshRenderer>().sortingOrder = value; }
        }
    }
}
