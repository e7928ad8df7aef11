using System;

/// <summary>
/// Clan summary with the master's id and name copied in; nothing here keeps them in step.
/// </summary>
[Serializable]
public class ClanData
{
    public string clanId;
    public string clanName;
    public string masterId;
    public string masterName;
    /// <summary>
    /// Nothing here keeps memberCnt within memberMaxCnt or either one non-negative.
    /// </summary>
    public int memberCnt;
    public int memberMaxCnt;
    public int weekRanking;
    public int clanPoint;
    public string clanIconName;
    public string clanDescription;

    public ClanData() { }

    public ClanData(string clanId, string clanName, string masterId, string masterName, int memberCnt, int memberMaxCnt, int weekRanking, int clanPoint, string clanIconName, string clanDescription)
    {
        this.clanId = clanId;
        this.clanName = clanName;
        this.masterId = masterId;
        this.masterName = masterName;
        this.memberCnt = memberCnt;
        this.memberMaxCnt = memberMaxCnt;
        this.weekRanking = weekRanking;
        this.clanPoint = clanPoint;
        this.clanIconName = clanIconName;
        this.clanDescription = clanDescription;
    }
}
