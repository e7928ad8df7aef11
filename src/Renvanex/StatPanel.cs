/*
 * Fills one stat row: the icon sprite name is set to iconName, and the labels show statName and
 * statPoint as integer text.
 */
using UnityEngine;

namespace Renvanex
{
    public class StatPanel : MonoBehaviour
    {
        public UISprite statIconSprite;
        public UILabel statNameLabel;
        public UILabel statLabel;
      
        public void Setting(string iconName, string statName, int statPoint)
        {
            statIconSprite.spriteName = iconName;
            statNameLabel.text = statName;
            statLabel.text = statPoint.ToString();
        }

    }
}
