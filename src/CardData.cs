using System;
using System.Collections.Generic;

[Serializable]
public class CardData
{
    public string id;
    public CARD_TYPE cardType;
    public int core;
    public CARD_RANK_TYPE cardRankType;
    public string position;
    public List<string> iconTagList = new List<string>();

    public CardData() { }

    /// <summary>
    /// Leaves iconTagList as the empty list from its initializer.
    /// </summary>
    public CardData(string id, CARD_TYPE cardType, int core, CARD_RANK_TYPE cardRankType, string position)
    {
        this.id = id;
        this.cardType = cardType;
        this.core = core;
        this.cardRankType = cardRankType;
        this.position = position;
    }

    /// <summary>
    /// Replaces iconTagList with the caller's list, not a copy; passing null leaves it null.
    /// </summary>
    public CardData(string id, CARD_TYPE cardType, int core, CARD_RANK_TYPE cardRankType, string position, List<string> iconTagList)
    {
        this.id = id;
        this.cardType = cardType;
        this.core = core;
        this.cardRankType = cardRankType;
        this.position = position;
        this.iconTagList = iconTagList;
    }
}
