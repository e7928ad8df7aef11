/*
 * Holds the sprite and label of one tab button for other scripts.
 */
using UnityEngine;

namespace Renvanex
{
    public class TabButton : MonoBehaviour
    {
        public UISprite buttonSprite;
        public UILabel buttonLabel;
    }
}
