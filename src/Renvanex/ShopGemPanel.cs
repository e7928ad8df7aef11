/*
 * Fills one gem product panel in the shop from a ShopGemData entry, looking each text up in the
 * NGUI localization dictionary and leaving a label unchanged when its key is absent. ShopManager
 * calls the first overload on the store-market payment path. The second overload fills the same
 * labels but takes the price from MyCard payment data and shows it in TWD.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Renvanex
{
    public class ShopGemPanel : MonoBehaviour
    {
        /// <summary>
        /// Slot position set by Setting; ShopManager reads it back only for its purchase log line.
        /// </summary>
        [HideInInspector] public int index;
        public UILabel titleLabel;
        public UILabel descriptionLabel;
        public UILabel getCountLabel;
        public UIButton purchraseButton;
        public UILabel priceLabel;
        public void Setting(int index, ShopGemData shopGemData)
        {
            this.index = index;
            if(NGUILocalization.languageDictionary.ContainsKey(shopGemData.gemId))
            {
                titleLabel.text = NGUILocalization.languageDictionary[shopGemData.gemId];
            }
            if (NGUILocalization.languageDictionary.ContainsKey("acquiredGemDescription"))
            {
                // The "n0" format inserts group separators and drops decimals, so a count of 12000
                // shows as "12,000" in an en-US culture.
                descriptionLabel.text = string.Format(NGUILocalization.languageDictionary["acquiredGemDescription"], shopGemData.cnt.ToString("n0"));
            }
            if(NGUILocalization.languageDictionary.ContainsKey("count"))
            {
                // Builds the count text as the formatted amount followed by the localized "count"
                // suffix, e.g. "1,200" plus that entry.
                getCountLabel.text = new System.Text.StringBuilder(shopGemData.cnt.ToString("n0")).Append(NGUILocalization.languageDictionary["count"]).ToString();
            }
            priceLabel.text = shopGemData.price.ToString("n0");
        }

        public void Setting(int index, ShopGemData shopGemData, MyCardPaymentData myCardPaymentData)
        {
            this.index = index;
            if (NGUILocalization.languageDictionary.ContainsKey(shopGemData.gemId))
            {
                titleLabel.text = NGUILocalization.languageDictionary[shopGemData.gemId];
            }
            if (NGUILocalization.languageDictionary.ContainsKey("acquiredGemDescription"))
            {
                descriptionLabel.text = string.Format(NGUILocalization.languageDictionary["acquiredGemDescription"], shopGemData.cnt.ToString("n0"));
            }
            if (NGUILocalization.languageDictionary.ContainsKey("count"))
            {
                getCountLabel.text = new System.Text.StringBuilder(shopGemData.cnt.ToString("n0")).Append(NGUILocalization.languageDictionary["count"]).ToString();
            }
            // The price comes from the MyCard data instead of shopGemData.price and gets a fixed "
            // TWD" suffix, so an amount of 150 shows "150 TWD".
            priceLabel.text = new System.Text.StringBuilder().Append(myCardPaymentData.amount).Append(" TWD").ToString();
        }
    }
}
