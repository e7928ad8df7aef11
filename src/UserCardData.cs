/*
 * Holds one owned card's id, level and count.
 */
using System;
using UnityEngine;

[Serializable]
public class UserCardData
{
    public string id;
    public int level;
    public int cnt;

    public UserCardData() { }
    public UserCardData(string id, int level, int cnt) 
    {
        this.id = id;
        this.level = level;
        this.cnt = cnt;
    }

    /// <summary>
    /// Copies the three fields from another record into this one; a null argument throws
    /// NullReferenceException.
    /// </summary>
    public void CopyUserCardData(UserCardData userCardData)
    {
        this.id = userCardData.id;
        this.level = userCardData.level;
        this.cnt = userCardData.cnt;

    }

    
}
