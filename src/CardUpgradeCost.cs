/*
 * Holds the costs tied to one card level: card count, coin, experience and energy, all ints that
 * default to 0. Instances make up CardLevelInfo.cardUpgradeCostList.
 */
using System;
using UnityEngine;
using Newtonsoft.Json;

[Serializable]
public class CardUpgradeCost
{
    public int cardLevel = 0;
    public int cardCnt = 0;
    public int coin = 0;
    public int experience = 0;
    public int energy = 0;

    public CardUpgradeCost() { }

    public CardUpgradeCost(int cardLevel, int cardCnt, int coin, int experience, int energy) 
    {
        this.cardLevel = cardLevel;
        this.cardCnt = cardCnt;
        this.coin = coin;
        this.experience = experience;
        this.energy = energy;
    }
}
