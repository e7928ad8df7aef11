/*
 * Defines one room kind: its id, product type, color and bgColor strings, whether a card popup is
 * used, coin and gem costs, build time and the user level needed. The ints default to 0.
 * RoomDataInfoList and RoomDataInfoDictionary assets store these records, and the dictionary keys
 * them by string.
 */
using UnityEngine;

[System.Serializable]
public class RoomDataInfo
{
    public string id;
    public ROOM_PRODUCT_TYPE productType;
    public string color;
    public string bgColor;
    public bool useCardPopup;
    public int needCoin = 0;
    public int needGem = 0;
    public int buildTime = 0;
    public int needUserLevel = 0;

    public RoomDataInfo() { }

    public RoomDataInfo(string id, ROOM_PRODUCT_TYPE productType, string color, string bgColor, bool useCardPopup, int needCoin, int needGem, int buildTime, int needUserLevel)
    {
        this.id = id;
        this.productType = productType;
        this.color = color;
        this.bgColor = bgColor;
        this.useCardPopup = useCardPopup;
        this.needCoin = needCoin;
        this.needGem = needGem;
        this.buildTime = buildTime;
        this.needUserLevel = needUserLevel;
    }
}
