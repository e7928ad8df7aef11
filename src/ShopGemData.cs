using System;

[Serializable]
public class ShopGemData
{
    public string gemId;
    public int price;
    public int cnt;

    public ShopGemData() { }

    /// <summary>
    /// Stores values as given, with no range or sign checks.
    /// </summary>
    public ShopGemData(string gemId, int price, int cnt)
    {
        this.gemId = gemId;
        this.price = price;
        this.cnt = cnt;
    }
}
