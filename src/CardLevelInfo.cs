/*
 * Pairs a card rank type with its per-level upgrade cost list; the list constructor leaves
 * cardType at its enum default.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class CardLevelInfo
{
    public CARD_RANK_TYPE cardType;
    public List<CardUpgradeCost> cardUpgradeCostList = new List<CardUpgradeCost>();
    public CardLevelInfo() {}
    public CardLevelInfo(List<CardUpgradeCost> cardUpgradeCostList)
    {
        this.cardUpgradeCostList = cardUpgradeCostList;
    }
}
