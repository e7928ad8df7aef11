/*
 * Fills a coin or energy shop panel and records the itemType and itemId that ShopManager later
 * sends to the server to buy it. Each overload looks its texts up in the localization dictionary
 * and leaves a label alone when its key is missing. It then finds the player's matching storage
 * room to show the amount gained against the storage maximum and the gem price at the current room
 * level.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Renvanex
{
    public class ShopPanel : MonoBehaviour
    {
        /// <summary>
        /// Slot position in the price-sorted list; ShopManager logs it on clicks.
        /// </summary>
        [HideInInspector] public int index;

        public UILabel titleLabel;
        public UILabel descriptionLabel;
        public UILabel getPercentLabel;
        public UILabel getCountLabel;
        public UIButton purchraseButton;
        public UILabel priceLabel;
        /// <summary>
        /// Holds "COIN" or "ENERGY"; ShopManager.RequestShopItemBuyToWebServer chooses its response
        /// callback from this value.
        /// </summary>
        [HideInInspector] public string itemType;
        [HideInInspector] public string itemId;

        public void Setting(int index, ShopCoinData shopCoinData)
        {
            this.index = index;
            this.itemType = "COIN";
            this.itemId = shopCoinData.coinId;
            if (NGUILocalization.languageDictionary.ContainsKey(shopCoinData.coinId))
            {
                titleLabel.text = NGUILocalization.languageDictionary[shopCoinData.coinId];
            }
            if (NGUILocalization.languageDictionary.ContainsKey("coinDescription"))
            {
                descriptionLabel.text = NGUILocalization.languageDictionary["coinDescription"];
            }
            if (NGUILocalization.languageDictionary.ContainsKey("coinChargeDescription"))
            {
                getPercentLabel.text = string.Format(NGUILocalization.languageDictionary["coinChargeDescription"],
                    new System.Text.StringBuilder("[FFD800FF]").Append(shopCoinData.percent).Append("[-]"));
            }
            // Only a room whose user data id is "coinStorage" updates the count and price labels;
            // if none matches, both keep their previous text.
            for (int i = 0; i < GameData.gameRoomDataInfoList.Count; i++)
            {
                if (GameData.gameRoomDataInfoList[i].userRoomData != null && GameData.gameRoomDataInfoList[i].userRoomData.id.Equals("coinStorage"))
                {
                    // 코인 상점의 최대 저장량을 구한다.(고정이라 roomUpgradeCostData 에서 만렙일때 값을 가져와도 됨)
                    int maxCoin = GameData.gameRoomDataInfoList[i].roomUpgradeCostData.valuse[0];
                    // 코인 퍼센트에 따라 증가되는 코인 양과 최대 저장량을 텍스트로 표시함.
                    System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder("(").Append(maxCoin * shopCoinData.percent / 100)
                        .Append("/").Append(maxCoin).Append(")");
                    getCountLabel.text = stringBuilder.ToString();
                    // The price grows with the storage room level; for example, price 10 and
                    // addToPrice 5 at level 3 give 25. ShopManager checks the gem balance with the
                    // same formula.
                    priceLabel.text = (shopCoinData.price + (shopCoinData.addToPrice * GameData.gameRoomDataInfoList[i].userRoomData.level)).ToString("n0");
                }
            }
        }

        public void Setting(int index, ShopEnergyData shopEnergyData)
        {
            this.index = index;
            this.itemType = "ENERGY";
            this.itemId = shopEnergyData.energyId;
            if (NGUILocalization.languageDictionary.ContainsKey(shopEnergyData.energyId))
            {
                titleLabel.text = NGUILocalization.languageDictionary[shopEnergyData.energyId];
            }
            if (NGUILocalization.languageDictionary.ContainsKey("energyDescription"))
            {
                descriptionLabel.text = NGUILocalization.languageDictionary["energyDescription"];
            }
            if (NGUILocalization.languageDictionary.ContainsKey("coinChargeDescription"))
            {
                getPercentLabel.text = string.Format(NGUILocalization.languageDictionary["coinChargeDescription"],
                    new System.Text.StringBuilder("[FFD800FF]").Append(shopEnergyData.percent).Append("[-]"));
            }
            for (int i = 0; i < GameData.gameRoomDataInfoList.Count; i++)
            {
                if (GameData.gameRoomDataInfoList[i].userRoomData != null && GameData.gameRoomDataInfoList[i].userRoomData.id.Equals("energyStorage"))
                {
                    // 에너지 저장소의 최대 저장량을 구한다.(고정이라 roomUpgradeCostData 에서 만렙일때 값을 가져와도 됨)
                    int maxEnergy = GameData.gameRoomDataInfoList[i].roomUpgradeCostData.valuse[0];
                    // 에너지 퍼센트에 따라 증가되는 에너지 양과 최대 저장량을 텍스트로 표시함.
                    System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder("(").Append(maxEnergy * shopEnergyData.percent / 100)
                        .Append("/").Append(maxEnergy).Append(")");
                    getCountLabel.text = stringBuilder.ToString();
                    // The first energy slot gets no gem price here; ShopManager's ad countdown and
                    // EnableEnergyAdButton write that slot's price label instead.
                    if (index != 0)
                    {
                        priceLabel.text = (shopEnergyData.price + (shopEnergyData.addToPrice * GameData.gameRoomDataInfoList[i].userRoomData.level)).ToString("n0");
                    }
                }
            }
        }
    }
}
