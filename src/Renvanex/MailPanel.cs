namespace Renvanex
{
    using System.Text;
    using UnityEngine;

    /// <summary>
    /// 메일 패널
    /// </summary>
    public class MailPanel : MonoBehaviour
    {
        /// <summary>
        /// 보상 스프라이트
        /// </summary>
        public UISprite rewardSprite;

        /// <summary>
        /// 보상 갯수 라벨
        /// </summary>
        public UILabel rewardCntLabel;

        /// <summary>
        /// 메일 제목 라벨
        /// </summary>
        public UILabel mailTitleLabel;

        /// <summary>
        /// 메일 내용 라벨
        /// </summary>
        public UILabel mailContentsLabel;

        /// <summary>
        /// 보낸 사람 라벨
        /// </summary>
        public UILabel fromLabel;

        /// <summary>
        /// 타이머 라벨
        /// </summary>
        public UILabel timerLabel;

        /// <summary>
        /// 수령 버튼
        /// </summary>
        public UIButton receiveButton;

        /// <summary>
        /// 투명도 트윈
        /// </summary>
        public TweenAlpha tweenAlpha;

        /// <summary>
        /// 메일 데이터
        /// </summary>
        private MailData mailData;

        /// <summary>
        /// Awake is called when the script instance is being loaded.
        /// </summary>
        private void Awake()
        {
            // Registered in Awake so the handler exists before Setting is first called from the
            // manager's Start.
            this.receiveButton.onClick.Add(new EventDelegate(this.ReveiveButtonOnclickEvent));
        }

        /// <summary>
        /// Setting UI
        /// </summary>
        /// <param name="mailData">MailData</param>
        public void Setting(MailData mailData)
        {
            // The sprite name is the reward type's enum name, so the atlas must hold a sprite
            // named after each type.
            this.rewardSprite.spriteName = mailData.rewardType.ToString();
            this.rewardSprite.MakePixelPerfect();

            // Produces text like "X5" for a reward count of 5.
            StringBuilder tempRewardCntStr = new StringBuilder("X").Append(mailData.rewardCnt);
            this.rewardCntLabel.text = tempRewardCntStr.ToString();

            this.mailTitleLabel.text = mailData.title;
            this.mailContentsLabel.text = mailData.contents;

            StringBuilder tempFormatStr = new StringBuilder("From.").Append(mailData.sender);
            this.fromLabel.text = tempFormatStr.ToString();

            // Kept so the receive button can send this mail's id to the server.
            this.mailData = mailData;
        }

        /// <summary>
        /// 수령 버튼 클릭 이벤트
        /// </summary>
        private void ReveiveButtonOnclickEvent()
        {
            // Blocks a second claim while any server request is pending, which stops duplicate
            // reward requests.
            if (GameData.isCheckWebMessage)
            {
                return;
            }

            ////Sound Effect
            if (SoundManager.Instance != null)
            {
                SoundManager.Instance.EffectSoundPlay("Button");
            }

            MailPopupManager.Instance.ReceiveMail(this.mailData, this);
        }
    }
}
