/*
 * Fills the static GameData tables from ScriptableObject assets under Resources when a scene
 * starts, so a scene works whether or not earlier scenes already loaded them. Awake first makes
 * sure the sound object is active and the UI text dictionary is loaded. It then loads a fixed
 * batch of tables only when GameData.userDataInfo is still null, and afterwards checks further
 * tables one by one and loads any that are still null. The last step builds
 * GameData.gameCardDataInfoList by pairing card definitions that have a sprite in uiAtlas with the
 * user's owned card records, so it needs userDataInfo loaded first.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace Renvanex
{
    //SerializeField 체크용 ScriptableObject 값 세팅용
    public class DataLoadManager : MonoBehaviour
    {
        /// <summary>
        /// Atlas whose sprite names decide which cards from CardDataList get an entry in
        /// gameCardDataInfoList; a card with no sprite of the same id is left out.
        /// </summary>
        public UIAtlas uiAtlas;

        private void Awake()
        {
            //소리 오브젝트 체크
            SoundManager.Instance.gameObject.SetActive(true);

            //인자 사전 체크
            if (NGUILocalization.languageDictionary == null)
            {
                SystemLanguage systemLanguage;
                string languageCheck;
                // Only English and Korean have their own text assets, and every other system
                // language falls back to English. The folder is named by the enum text, so Korean
                // loads "Korean/UILanuage".
                switch (Application.systemLanguage)
                {
                    case SystemLanguage.English:
                    case SystemLanguage.Korean:
                        systemLanguage = Application.systemLanguage;
                        languageCheck = systemLanguage.ToString();
                        break;
                    default:
                        systemLanguage = SystemLanguage.English;
                        languageCheck = systemLanguage.ToString();
                        break;
                }

                // Runs only once per session, because later scenes find the static dictionary
                // already set.
                NGUILocalization.languageDictionary = (Resources.Load(new StringBuilder(languageCheck).Append("/").Append("UILanuage").ToString()) as LanguageScriptObject).languageDictionary;
            }

            //데이터 로드 체크
            if (GameData.userDataInfo == null)
            {
                // This batch runs only when the user record is missing, treating a null
                // userDataInfo as a sign that nothing is loaded yet. When userDataInfo is already
                // set none of these lines run, and only the separate null checks below fill gaps.
                GameData.shopGemDataList = Resources.Load<ShopGemDataList>("ShopGemDataList").list;
                GameData.cubeDataList = Resources.Load<CubeDataList>("CubeDataList").list;
                GameData.shopCoinDataList = Resources.Load<ShopCoinDataList>("ShopCoinDataList").list;
                GameData.shopEnergyDataList = Resources.Load<ShopEnergyDataList>("ShopEnergyDataList").list;

                GameData.userDataInfo = Resources.Load<UserDataInfoScriptableObject>("UserDataInfo").scriptObject;
                GameData.useMissionDataDictionary = Resources.Load<UserMissionDataDictionary>("UserMissionDataDictionary").dictionary;

                GameData.userLevelInfoList = Resources.Load<UserLevelInfoList>("UserLevelInfoList").list;

                // Notices, attendance events and mail keep any list already present, so data set
                // before this scene is not replaced. Attendance and mail are also reloaded when
                // present but empty.
                if(GameData.noticeList == null)
                {
                    GameData.noticeList = Resources.Load<NoticeDataList>("NoticeDataList").list;
                }

                if (GameData.dailyingAttendanceEventDataList == null || GameData.dailyingAttendanceEventDataList.Count == 0)
                {
                    GameData.dailyingAttendanceEventDataList = Resources.Load<DailyingAttendanceEventDataList>("DailyingAttendanceEventDataList").list;
                }

                if (GameData.mailDataList == null || GameData.mailDataList.Count == 0)
                {
                    GameData.mailDataList = Resources.Load<MailDataList>("MailDataList").list;
                }

                GameData.clanData =  Resources.Load<ClanDataScriptableObject>("ClanData").scriptObject;

                GameData.clanDataList = Resources.Load<ClanDataList>("ClanDataList").list;

                GameData.userDataList = Resources.Load<UserDataList>("UserDataList").list;

                GameData.scienceDataDictionary = Resources.Load<ScienceDataDictionary>("ScienceDataDictionary").dictionary;
                GameData.scienceStatDataInfoDictionary = Resources.Load<ScienceStatDataInfoDictionary>("ScienceStatDataInfoDictionary").dictionary;
                GameData.buildingDataDictionary = Resources.Load<BuildingDataDictionary>("BuildingDataDictionary").dictionary;
                GameData.buildingStatDataInfoDictionary = Resources.Load<BuildingStatDataInfoDictionary>("BuildingStatDataInfoDictionary").dictionary;
            }

            //추가된 컨텐츠에 대한 데이터 로드
            if (GameData.buildingDataDictionary == null)
            {
                GameData.buildingDataDictionary = Resources.Load<BuildingDataDictionary>("BuildingDataDictionary").dictionary;
                GameData.buildingStatDataInfoDictionary = Resources.Load<BuildingStatDataInfoDictionary>("BuildingStatDataInfoDictionary").dictionary;
            }

            if (GameData.scienceDataDictionary == null)
            {
                GameData.scienceDataDictionary = Resources.Load<ScienceDataDictionary>("ScienceDataDictionary").dictionary;
                GameData.scienceStatDataInfoDictionary = Resources.Load<ScienceStatDataInfoDictionary>("ScienceStatDataInfoDictionary").dictionary;
            }

            if (GameData.missionDataInfoList == null)
            {
                GameData.missionDataInfoList = Resources.Load<MissionDataInfoList>("MissionDataInfoList").list;
            }

            if (GameData.chatDataList == null)
            {
                // Chat starts as a new empty list instead of being loaded from an asset.
                GameData.chatDataList = new List<ChatData>();
            }

            if (GameData.cardLevelInfoDictionary == null)
            {
                GameData.cardLevelInfoDictionary = Resources.Load<CardLevelInfoDictionary>("CardLevelInfoDictionary").dictionary;
            }

            if (GameData.chapterDataList == null)
            {
                GameData.chapterDataList = Resources.Load<ChapterDataList>("ChapterDataList").list;
            }

            if (GameData.basecampLevelDataList == null)
            {
                GameData.basecampLevelDataList = Resources.Load<BasecampLevelDataList>("BasecampLevelDataList").list;
            }

            if (GameData.obstacleDatas == null)
            {
                GameData.obstacleDatas = Resources.Load<ObstacleListDataList>("ObstacleListDataList").list;
            }

            if (GameData.enemyListDatas == null)
            {
                GameData.enemyListDatas = Resources.Load<EnemyListDataList>("EnemyListDataList").list;
            }

            if(GameData.battleStageDatas == null)
            {
                GameData.battleStageDatas = Resources.Load<BattleStageDataList>("BattleStageDataList").list;
            }

            if(GameData.starConditionListDatas == null)
            {
                GameData.starConditionListDatas = Resources.Load<StarConditionListDataList>("StarConditionListDataList").list;
            }

            if(GameData.characterStatDataInfoDictionary == null)
            {
                GameData.characterStatDataInfoDictionary = Resources.Load<CharacterStatDataInfoDictionary>("CharacterStatDataInfoDictionary").dictionary;
            }

            if(GameData.characterDataDictionary == null)
            {
                // Collected once so that every card id can be checked against the atlas sprites.
                BetterList<string> spriteNames = uiAtlas.GetListOfSprites();

                List<CardData> cardData = Resources.Load<CardDataList>("CardDataList").list;

                for(int i = 0; i < cardData.Count; i++)
                {
                    if (spriteNames.Contains(cardData[i].id))
                    {
                        GameCardDataInfo gameCardData = new GameCardDataInfo();
                        gameCardData.cardData = cardData[i];

                        // Scans every owned card for each kept card. If several share the id the
                        // last one wins, and a card the user does not own keeps a null
                        // userCardData.
                        for(int u = 0; u < GameData.userDataInfo.userCardDataList.Count; u++)
                        {
                            if (GameData.userDataInfo.userCardDataList[u].id == cardData[i].id)
                            {
                                gameCardData.userCardData = GameData.userDataInfo.userCardDataList[u];
                            }
                        }
                        // Appends to the existing list, which GameData must already provide as a
                        // non-null list.
                        GameData.gameCardDataInfoList.Add(gameCardData);
                    }
                }

                // Set after the loop, so the card list is built only while this dictionary is
                // still null. Once it is loaded, later scenes skip the loop and the card list is
                // not filled a second time.
                GameData.characterDataDictionary = Resources.Load<CharacterDataDictionary>("CharacterDataDictionary").dictionary;
            }
        }
    }
}
