/*
 * Fills and drives one row of the clan management lists. Setting writes the user's level, name,
 * clan points and a rank mark, and stores the user id. It then shows either the eject button for
 * members or the approve and reject buttons for applicants. Each button hands this row to the
 * matching ClanManager.Instance method, which looks the user up by userId.
 */
using UnityEngine;

namespace Renvanex
{
    public class ClanManagerMemberPanel : MonoBehaviour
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
        /// 탈퇴 버튼
        /// </summary>
        public UIButton secessionButton;
        /// <summary>
        /// 거절 버튼
        /// </summary>
        public UIButton rejectButton;
        /// <summary>
        /// 확인 버튼
        /// </summary>
        public UIButton okButton;

        /// <summary>
        /// 유저 고유 번호
        /// </summary>
        [HideInInspector]
        public string userId;
        /// <summary>
        /// 시작시
        /// </summary>
        public void Start()
        {
            // Handlers are registered in Start, which Unity runs once per component, so reusing a
            // pooled row through SetActive and Setting does not stack duplicate handlers.
            secessionButton.onClick.Add(new EventDelegate(() =>
            {
                if (SoundManager.Instance != null)
                {
                    SoundManager.Instance.EffectSoundPlay("Button");
                }

                Debug.Log("삭제 버튼");

                ClanManager.Instance.Secession(this);
            }));

            rejectButton.onClick.Add(new EventDelegate(() =>
            {
                if (SoundManager.Instance != null)
                {
                    SoundManager.Instance.EffectSoundPlay("Button");
                }

                Debug.Log("삭제 버튼");

                ClanManager.Instance.JoinReject(this);
            }));

            okButton.onClick.Add(new EventDelegate(() =>
            {
                if (SoundManager.Instance != null)
                {
                    SoundManager.Instance.EffectSoundPlay("Button");
                }

                Debug.Log("승인 버튼");

                ClanManager.Instance.Ok(this);
            }));
        }
        /// <summary>
        /// 데이터 셋팅
        /// </summary>
        /// <param name="userData"></param>
        public void Setting(UserData userData, bool isMember)
        {
            // userId is what ClanManager later matches against GameData.clanMemberList when a
            // button on this row is pressed.
            userId = userData.id;
            levelLabel.text = userData.level.ToString();
            nameLabel.text = userData.name;
            // Integer division groups points into bands of 100: 0 to 99 gives clan_p4, 100 to 199
            // gives clan_p2, 200 to 299 gives clan_p3, and 300 or more falls to clan_p. For
            // example, 150 gives 1 and so clan_p2.
            switch (userData.rankingPoint / 100)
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

            if (isMember)
            {
                rejectButton.gameObject.SetActive(false);
                okButton.gameObject.SetActive(false);

                // A master row never shows the eject button, so the master cannot be ejected from
                // this list.
                if (userData.clanRank.Equals(CLAN_RANK.MASTER))
                {
                    secessionButton.gameObject.SetActive(false);
                }
                else
                {
                    secessionButton.gameObject.SetActive(true);
                }
            }
            else
            {
                // Applicant rows always show approve and reject and never eject.
                okButton.gameObject.SetActive(true);
                rejectButton.gameObject.SetActive(true);
                secessionButton.gameObject.SetActive(false);
            }
        }

    }
}
