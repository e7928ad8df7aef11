using System;

[Serializable]
public class ShopCoinData
{
    public string coinId;
    public int percent;
    public int price;
    public int addToPrice;

    public ShopCoinData() { }

    /// <summary>
    /// Values are stored as given; nothing checks ranges or signs.
    /// </summary>
    public ShopCoinData(string coinId, int percent, int price, int addToPrice)
    {
        this.coinId = coinId;
        this.percent = percent;
        this.price = price;
        this.addToPrice = addToPrice;
    }
}
