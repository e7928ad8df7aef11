using UnityEngine;

namespace Renvanex
{
    /// <summary>
    /// One row in the clan info member list, read-only with no buttons.
    /// </summary>
    public class ClanMemberPanel : MonoBehaviour
    {
        /// <summary>
        /// 레벨 라벨
        /// </summary>
        public UILabel levelLabel;
        /// <summary>
        /// 이름 라벨
        /// </summary>
        public UILabel nameLabel;
        /// <summary>
        /// 등급 표시
        /// </summary>
        public UISprite markSprite;
        /// <summary>
        /// 클랜 포인트 라벨
        /// </summary>
        public UILabel clanPointLabel;
        /// <summary>
        /// 마지막 접속 시간 라벨
        /// </summary>
        public UILabel lastAccessDateLabel;
        /// <summary>
        /// 데이터 셋팅
        /// </summary>
        /// <param name="userData"></param>
        public void Setting(UserData userData, int index)
        {
            levelLabel.text = userData.level.ToString();
            nameLabel.text = userData.name;
            // The mark follows list position, not points: the first three rows get their own marks
            // and every later row the default.
            switch (index)
            {
                case 0:
                    markSprite.spriteName = "clan_p4";
                    break;

                case 1:
                    markSprite.spriteName = "clan_p2";
                    break;

                case 2:
                    markSprite.spriteName = "clan_p3";
                    break;

                default:
                    markSprite.spriteName = "clan_p";
                    break;
            }
            clanPointLabel.text = userData.clanPoint.ToString();
            // Shown with the value's default ToString, with no formatting.
            lastAccessDateLabel.text = userData.lastConnectionTime.ToString();
        }
    }
}
