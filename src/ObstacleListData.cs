/*
 * Places one obstacle: an int key, an obstacleKey and a float X and Y position.
 * ObstacleListDataList assets hold these entries.
 */
using UnityEngine;

[System.Serializable]
public class ObstacleListData
{
    public int key;
    public int obstacleKey;
    public float posX;
    public float posY;

    public ObstacleListData() { }

    public ObstacleListData(int key, int obstacleKey, float posX, float posY) {
        this.key = key;
        this.obstacleKey = obstacleKey;
        this.posX = posX;
        this.posY = posY;
    }
}
