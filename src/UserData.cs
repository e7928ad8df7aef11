/*
 * Holds the player's profile: the selected deck index, id, country, last connection time, level,
 * experience, name, ranking point, clan details and daily ranking numbers. UserDataInfo carries
 * one of these as userData, and UserDataList assets store a list of them. The large constructor
 * takes its arguments in field declaration order and copies each one unchanged.
 */
using System;
using UnityEngine;
using UnityEngine.SocialPlatforms.GameCenter;

[Serializable]
public class UserData
{
    /// <summary>
    /// For indexing to work, the value must lie from 0 to cardDecks.Length minus 1; this class does
    /// not check it.
    /// </summary>
    public int selectCardDeck;                      // 선택한 덱 (cardDecks의 인덱스)

    public string id;                               // 고유 아이디
    public string country;                          // 국가
    /// <summary>
    /// Stored as a string, and this class neither parses nor checks its format.
    /// </summary>
    public string lastConnectionTime;               // 마지막 접속 시간

    public int level;                               // 사령관 레벨
    public int experience;                          // 경험치
    public string name;                             // 사용자 이름
    public int rankingPoint;                        // 글로벌 '랭킹'에 사용됨
    

    // 클랜 정보
    public string clanId;
    public string clanName;
    public int clanPoint;
    /// <summary>
    /// Like clanState, this defaults to the enum value 0 when the parameterless constructor is
    /// used.
    /// </summary>
    public CLAN_RANK clanRank;
    public CLAN_SUBSCRIPTION_SATE clanState;

    // 일일 랭킹
    public int rankingAll;                          // 전체 랭킹
    public int rankingLocal;                        // 지역 랭킹

    public UserData() {}
    public UserData(
        int selectCardDeck,
        string id, 
        string country,
        string lastConnectionTime,
        int level,
        int experience,
        string name,
        int rankingPoint,
        string clanId,
        string clanName,
        int clanPoint,
        CLAN_RANK clanRank,
        CLAN_SUBSCRIPTION_SATE clanState,
        int rankingAll,
        int rankingLocal)
    {
        this.selectCardDeck = selectCardDeck;

        this.id = id;
        this.country = country;
        this.lastConnectionTime = lastConnectionTime;

        this.level = level;
        this.experience = experience;
        this.name = name;
        this.rankingPoint = rankingPoint;

        this.clanId = clanId;
        this.clanName = clanName;
        this.clanPoint = clanPoint;
        this.clanRank = clanRank;
        this.clanState = clanState;
        
        this.rankingAll = rankingAll;
        this.rankingLocal = rankingLocal;
    }
}
