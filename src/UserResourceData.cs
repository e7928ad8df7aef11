using System;
using UnityEngine;

/// <summary>
/// 서버에 업로드해서 어뷰징 방지할려고 만든 구조체
/// </summary>
[Serializable]
public class UserResourceData
{
    /// <summary>
    /// These three currencies are kept apart from UserData so they can be uploaded on their own.
    /// </summary>
    public int energy;
    public int coin;
    public int gem;

    public UserResourceData() { }

    public UserResourceData(int energy, int coin, int gem) 
    {
        this.energy = energy;
        this.coin = coin;
        this.gem = gem;
    }
}
