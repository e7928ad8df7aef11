/*
 * Fills one row of a player ranking list, or the player's own row, from a user's name, level and
 * ranking points and a zero-based rank.
 */
using UnityEngine;

namespace Renvanex
{
    public class PersonalRankingPanel : MonoBehaviour
    {
        public UISprite topRankingSprite;
        public UILabel rankingLabel;
        public UILabel nameLabel;
        public UILabel levelLabel;
        public UILabel rankingPointabel;

        public void Setting(UserData userData, int index)
        {
            // Ranks 0 to 2 show the medal sprites "1" to "3". Higher ranks show the rank plus one
            // as text, so 9 shows "10". Only the chosen element is activated; the other is not
            // hidden here.
            switch (index)
            {
                case 0:
                    topRankingSprite.gameObject.SetActive(true);
                    topRankingSprite.spriteName = "1";
                    break;
                case 1:
                    topRankingSprite.gameObject.SetActive(true);
                    topRankingSprite.spriteName = "2";
                    break;
                case 2:
                    topRankingSprite.gameObject.SetActive(true);
                    topRankingSprite.spriteName = "3";
                    break;
                default:
                    rankingLabel.gameObject.SetActive(true);
                    rankingLabel.text = (index + 1).ToString();
                    break;
            }
            nameLabel.text = userData.name;
            levelLabel.text = userData.level.ToString();
            rankingPointabel.text = userData.rankingPoint.ToString();
        }
    }
}
