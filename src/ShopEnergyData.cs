using System;

[Serializable]
public class ShopEnergyData
{
    public string energyId;
    public int percent;
    public int price;
    public int addToPrice;

    public ShopEnergyData() { }

    /// <summary>
    /// Values are stored as given; no range or sign checks are made.
    /// </summary>
    public ShopEnergyData(string energyId, int percent, int price, int addToPrice)
    {
        this.energyId = energyId;
        this.percent = percent;
        this.price = price;
        this.addToPrice = addToPrice;
    }
}
