using System;
using UnityEngine;

[Serializable]
public class UserSaveData
{
    public int cardKeyCnt = 0;  // 카드 키 개수

    /// <summary>
    /// When false, the first purchase window is shown; when true, an ordinary ad is shown.
    /// </summary>
    public bool firstPurchase = false;      // 처음에 첫 구매했는지에 대한 정보를 저장 false라면 첫 구매창을 띄우게 되고, true라면 일반 광고를 띄움

    public int noticeVersion;

    public UserSaveData() { }

    public UserSaveData(int cardKeyCnt, bool firstPurchase, int noticeVersion) 
    {
        this.cardKeyCnt = cardKeyCnt;
        this.firstPurchase = firstPurchase;
        this.noticeVersion = noticeVersion;
    }
}
