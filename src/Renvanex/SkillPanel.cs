/*
 * Fills one skill row: the name is the localized skillId, and the description is the localized
 * skillId followed by "Description".
 */
using System.Text;
using UnityEngine;

namespace Renvanex
{
    public class SkillPanel : MonoBehaviour
    {
        public UILabel skillNameLabel;
        public UILabel skillDescriptionLabel;

        public void Setting(string skillId)
        {
            skillNameLabel.text = NGUILocalization.GetValue(skillId);
            skillDescriptionLabel.text = NGUILocalization.GetValue(new StringBuilder(skillId).Append("Description").ToString());
        }
    }
}
