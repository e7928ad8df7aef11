/*
 * Fills one row of the daily attendance list: the day number padded to two digits, a reward icon
 * named after the reward type at its native size, the count prefixed with "X", and a check when
 * the reward was claimed. Example: index 3 with count 100 shows "03" and "X100".
 */
using UnityEngine;
using System.Text;

namespace Renvanex
{
    public class DailyingAttendancePanel : MonoBehaviour
    {
        public UILabel listNumberLabel;
        public UISprite rewardSprite;
        public UILabel rewardCntLabel;
        public GameObject checkImageObject;

        private void Start()
        {

        }

        public void Setting(int index, DailyingAttendanceEventData data, bool isReceive)
        {
            listNumberLabel.text = index.ToString("D2");
            rewardSprite.spriteName = data.rewardType.ToString();
            rewardSprite.MakePixelPerfect();
            rewardCntLabel.text = new StringBuilder("X").Append(data.rewardCnt).ToString();

            // The check is only ever switched on, so a reused row would keep an old check.
            if (isReceive)
            {
                checkImageObject.SetActive(true);
            }
        }
    }
}
