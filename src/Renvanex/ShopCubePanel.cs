/*
 * Fills one cube shop card from CubeData. It records the index, the item type "CUBE" and the id
 * for later use. The title and description come from the localization dictionary when those keys
 * exist, each card label gets "+count", and the price is shown.
 */
using System.Text;
using UnityEngine;

namespace Renvanex
{
    public class ShopCubePanel : MonoBehaviour
    {
        [HideInInspector]
        public int index;

        public UILabel titleLabel;
        public UILabel descriptionLabel;
        public UILabel[] cubeCardLabels;
        public UIButton purchraseButton;
        public UILabel priceLabel;

        [HideInInspector]
        public string itemType;
        [HideInInspector]
        public string itemId;

        public void Setting(int index, CubeData cubeData)
        {
            this.index = index;
            itemType = "CUBE";
            itemId = cubeData.cubeId;

            // A missing localization key leaves the prefab's text in place instead of throwing.
            if (NGUILocalization.languageDictionary.ContainsKey(cubeData.cubeId))
            {
                titleLabel.text = NGUILocalization.languageDictionary[cubeData.cubeId];
            }

            if (NGUILocalization.languageDictionary.ContainsKey(new StringBuilder(cubeData.cubeId).Append("Description").ToString()))
            {
                descriptionLabel.text =
                    NGUILocalization.languageDictionary[new StringBuilder(cubeData.cubeId).Append("Description").ToString()];
            }


            StringBuilder tempSb = new StringBuilder();

            // Needs cubeCardDataList to have at least as many entries as cubeCardLabels. The
            // builder is emptied after each label, so a cardCnt of 3 gives "+3" and not a running
            // string.
            for (int i = 0; i < cubeCardLabels.Length; i++)
            {
                tempSb.Append("+").Append(cubeData.cubeCardDataList[i].cardCnt);

                cubeCardLabels[i].text = tempSb.ToString();
                tempSb.Remove(0, tempSb.Length);
            }

            // The card at index 0 keeps its prefab price text. The others show the price with
            // group separators, for example 12000 as "12,000" under an English culture.
            if(index != 0)
            {
                priceLabel.text = cubeData.price.ToString("n0");
            }
        }
    }
}
