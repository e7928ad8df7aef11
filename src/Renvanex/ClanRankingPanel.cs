/*
 * Fills one row of a clan ranking list from a clan's name, its points and its zero-based position
 * in the list.
 */
using UnityEngine;

namespace Renvanex
{
    public class ClanRankingPanel : MonoBehaviour
    {
        public UISprite topRankingSprite;
        public UILabel rankingLabel;
        public UILabel nameLabel;
        public UILabel rankingPointabel;

        public void Setting(ClanData clanData, int index)
        {
            // Positions 0 to 2 switch on the medal sprite named "1" to "3". Any other position
            // switches on the number label with the one-based rank, so index 4 shows "5". Only the
            // chosen element is activated here; the other one is left as it is.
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
            nameLabel.text = clanData.clanName;
            rankingPointabel.text = clanData.clanPoint.ToString();
        }
    }
}
