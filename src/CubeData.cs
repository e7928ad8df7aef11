using System;
using System.Collections.Generic;

[Serializable]
public class CubeCardData
{
    /// <summary>
    /// Rank and count are both kept as strings, not as the enum or an int.
    /// </summary>
    public string CARD_RANK_TYPE;
    public string cardCnt;

    public CubeCardData()
    {

    }

    public CubeCardData(string CARD_RANK_TYPE, string cardCnt)
    {
        this.CARD_RANK_TYPE = CARD_RANK_TYPE;
        this.cardCnt = cardCnt;
    }
}

[Serializable]
public class CubeData
{
    public string cubeId;
    public int price;
    public List<CubeCardData> cubeCardDataList = new List<CubeCardData>();

    public CubeData() { }

    /// <summary>
    /// Leaves cubeCardDataList as the empty list from its initializer.
    /// </summary>
    public CubeData(string cubeId, int price)
    {
        this.cubeId = cubeId;
        this.price = price;
    }

    public CubeData(string cubeId, int price, List<CubeCardData> cubeCardDataList)
    {
        this.cubeId = cubeId;
        this.price = price;
        this.cubeCardDataList = cubeCardDataList;
    }
}
