/*
 * Holds static game state shared by the whole game: user, mission, mail, chat, clan, friend and
 * shop data, lookup dictionaries for cards, characters, science, buildings and room upgrade costs,
 * and the selected stage with its battle setup and results. Static fields last for the app domain,
 * so values survive scene changes until something reassigns them. Among the reference fields, only
 * the card, room, basecamp level and ad-reset timer lists start non-null; every other reference
 * starts null until assigned elsewhere.
 */
using System.Collections.Generic;
using LitJson;
using UnityEngine;

namespace Renvanex
{
    public static class GameData
    {
        public static UserDataInfo userDataInfo;
        public static UserMissionDataDictionary.Id_UserMissionData useMissionDataDictionary;
        public static List<UserLevelInfo> userLevelInfoList;
        public static List<NoticeData> noticeList;
        public static List<DailyingAttendanceEventData> dailyingAttendanceEventDataList;
        public static List<MailData> mailDataList;
        public static List<ChatData> chatDataList;
        /// <summary>
        /// Created empty at load so callers can add to it without a null check, unlike most lists
        /// here.
        /// </summary>
        public static List<GameCardDataInfo> gameCardDataInfoList = new List<GameCardDataInfo>();//카드 데이터 정보 리스트
        public static List<GameRoomDataInfo> gameRoomDataInfoList = new List<GameRoomDataInfo>();//룸 데이터 정보 리스트
        public static ClanData clanData;//현재 보유중인 클랜 정보(없으면 null)
        public static List<ClanData> clanDataList;
        public static List<UserData> clanMemberList;
        public static List<UserData> userDataList;
        public static List<BasecampLevelData> basecampLevelDataList = new List<BasecampLevelData>();
        public static List<ChapterData> chapterDataList;
        /// <summary>
        /// Both storage caps read 0 until assigned.
        /// </summary>
        public static int energyStorageMax = 0;
        public static int coinStorageMax = 0;
        public static CardLevelInfoDictionary.CARD_RANK_TYPE_CardLevelInfo cardLevelInfoDictionary;
        public static CharacterDataDictionary.Id_CharacterData characterDataDictionary;
        public static CharacterStatDataInfoDictionary.Id_CharacterStatDataInfo characterStatDataInfoDictionary;
        public static CharacterSkillStatDataInfoDictionary.Id_CharacterSkillStatDataInfo characterSkillStatDataInfoDictionary;
        public static ScienceDataDictionary.Id_ScienceData scienceDataDictionary;
        public static ScienceStatDataInfoDictionary.Id_ScienceStatDataInfo scienceStatDataInfoDictionary;
        public static BuildingDataDictionary.Id_BuildingData buildingDataDictionary;
        public static BuildingStatDataInfoDictionary.Id_BuildingStatDataInfo buildingStatDataInfoDictionary;
        public static List<ShopGemData> shopGemDataList;
        public static List<CubeData> cubeDataList;
        public static List<ShopCoinData> shopCoinDataList;
        public static List<ShopEnergyData> shopEnergyDataList;
        public static RoomUpgradeCostDataInfoDictionary.Id_RoomUpgradeCostDataInfo roomUpgradeCostDataDictionary;
        public static List<UserData> friendDataList;
        public static List<UserData> friendResponseDataList;
        public static List<UserData> friendRequestDataList;
        public static List<MissionDataInfo> missionDataInfoList;

        public static bool isCheckWebMessage = false;

        //stage
        public static StageData selectStageData;
        /// <summary>
        /// These battle results stay set until overwritten, so a reader sees the values from an
        /// earlier stage if none were stored for the current one.
        /// </summary>
        public static int resultGold;                   //획득 코인
        public static int resultExp;                    //획득 경험치
        public static string getCubeId;                 //획득 큐브
        public static string prevResult;                //전투 전 , 후 마을 UI 연출
        public static List<ObstacleListData> obstacleDatas;//장애물 데이터
        public static List<EnemyListData> enemyListDatas; //적 데이터
        public static List<BattleStageData> battleStageDatas; //전투 스테이지 데이터들
        public static List<StarConditionListData> starConditionListDatas; //별 조건 데이터들

        /// <summary>
        /// Being static readonly rather than const, the value 30 is read at run time instead of
        /// being copied into other assemblies at build time.
        /// </summary>
        public static readonly int timeToGem = 30;
        /// <summary>
        /// Starts at -1, so code that reads it before any assignment sees -1 rather than 0.
        /// </summary>
        public static int selectDifficulty = -1;

        /// <summary>
        /// Starts empty rather than null, like the other pre-built lists.
        /// </summary>
        public static List<TimerData> adResetTimeDataList = new List<TimerData>();
    }
}
