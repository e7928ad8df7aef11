/*
 * Describes one enemy spawn entry: an int key, a spawn time, an X and Y position, a unit id and a
 * unit level. Entries are stored in an EnemyListDataList asset.
 */
using UnityEngine;

[System.Serializable]
public class EnemyListData
{
    public int key;
    public float spawnTime;
    public float spawnX;
    public float spawnY;
    public string unitId;
    public int unitLevel;

    public EnemyListData() { }

    public EnemyListData(int key, float spawnTime, float spawnX, float spawnY, string unitId, int unitLevel)
    {
        this.key = key;
        this.spawnTime = spawnTime;
        this.spawnX = spawnX;
        this.spawnY = spawnY;
        this.unitId = unitId;
        this.unitLevel = unitLevel;
    }
}
