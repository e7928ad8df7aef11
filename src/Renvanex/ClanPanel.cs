/*
 * A row in the clan search list that shows one clan's icon, name, description, member count and
 * points. It remembers its position in GameData.clanDataList so that its detail button can select
 * that clan and open the info popup.
 */
using UnityEngine;

namespace Renvanex
{
    public class ClanPanel : MonoBehaviour
    {
        [SerializeField] public UIButton infoDetailButton;
        [SerializeField] public UISprite clanIconSprite;
        [SerializeField] public UILabel clanName;
        [SerializeField] public UILabel clanDescription;
        [SerializeField] public UILabel clanMemberCnt;
        [SerializeField] public UILabel clanPoint;

        /// <summary>
        /// This is the position in GameData.clanDataList passed to Setting. It must still match
        /// that list when the button is pressed.
        /// </summary>
        private int index;

        void Awake()
        {
            infoDetailButton.onClick.Add(new EventDelegate(InfoDetailButtonOnclickEvent));
        }

        public void Setting(ClanData clanData, int index)
        {
            this.index = index;
            clanIconSprite.spriteName = clanData.clanIconName;
            clanName.text = clanData.clanName;
            clanDescription.text = clanData.clanDescription;
            // Formats the count as "members/maximum", for example 12 and 30 give "12/30".
            clanMemberCnt.text = new System.Text.StringBuilder().Append(clanData.memberCnt).Append("/").Append(clanData.memberMaxCnt).ToString();
            clanPoint.text = clanData.clanPoint.ToString();
        }

        private void InfoDetailButtonOnclickEvent()
        {
            //상세 보기 눌림..

            if (SoundManager.Instance != null)
            {
                SoundManager.Instance.EffectSoundPlay("Button");
            }

            Debug.Log(this.index + " / 눌러짐?");
            Debug.Log(GameData.clanDataList[index].clanPoint);
            // Sets the chosen clan as the current one before opening the popup, so the info popup
            // opens with this clan already set.
            GameData.clanData = GameData.clanDataList[index];
            ClanPopupManager.Instance.OpenPopup("ClanInfoPopup", ClanPopupManager.Instance.detailParentTransform);
        }
    }
}
