/*
 * Holds the requirements for one room level: the user level needed, gem, coin, time and
 * experience, plus an int array valuse. RoomUpgradeCostDataInfo keeps a list of these for each
 * room id, and the int fields default to 0.
 */
using UnityEngine;

[System.Serializable]
public class RoomUpgradeCostData
{
    public int roomLevel = 0;
    public int needUerLevel = 0;
    public int gem = 0;
    public int coin = 0;
    public int time = 0;
    public int experience = 0;
    public int[] valuse;

    public RoomUpgradeCostData() {}

    /// <summary>
    /// Leaves valuse null; the seven-argument constructor is the only one that sets it.
    /// </summary>
    public RoomUpgradeCostData(int roomLevel, int needUerLevel, int gem, int coin, int time, int experience) 
    {
        this.roomLevel = roomLevel;
        this.needUerLevel = needUerLevel;
        this.gem = gem;
        this.coin = coin;
        this.time = time;
        this.experience = experience;
    }

    /// <summary>
    /// Stores the valuse array by reference, so later changes to the caller's array show here.
    /// </summary>
    public RoomUpgradeCostData(int roomLevel, int needUerLevel, int gem, int coin, int time, int experience, int[] valuse) 
    {
        this.roomLevel = roomLevel;
        this.needUerLevel = needUerLevel;
        this.gem = gem;
        this.coin = coin;
        this.time = time;
        this.experience = experience;
        this.valuse = valuse;
    }
}
