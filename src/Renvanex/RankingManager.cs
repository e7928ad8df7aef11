/*
 * Runs the ranking screen. Each time it is enabled, it requests ranking data from the web server.
 * It then fills three lists: global players, local players and global clans, each with a row for
 * the player or the player's clan. The callback decodes the reply by entry type, refreshes the
 * GameData caches and the player's own ranks, then builds each list from its prefab. Failed
 * replies are retried up to five sends, after which an error popup opens.
 */
using UnityEngine;

namespace Renvanex
{
    public class RankingManager : MonoBehaviour
    {
        #region globalPersonalRanking
        public UIButton backButton;

        public GameObject personalRankingListPrefab;
        public UIGrid globalUIGrid;
        public PersonalRankingPanel globalUserRankingPanel;

        public UIGrid localUIGrid;
        public PersonalRankingPanel localUserRankingPanel;

        #endregion globalPersonalRanking

        #region globalClanRanking
        public GameObject clanRankingListPrefab;
        public UIScrollView globalClanRankingScrollView;
        public UIGrid globalClanGrid;
        public ClanRankingPanel globalClanRankingPanel;
        public GameObject noneClanObject;
        #endregion globalClanRanking

        /// <summary>
        /// Counts the sends in the current retry sequence. It is reset on success and when the
        /// limit is reached.
        /// </summary>
        int rankingDataTryCount = 0;

        /// <summary>
        /// Sends a request each time the screen is enabled, which happens before Start on the first
        /// enable.
        /// </summary>
        void OnEnable()
        {
            RequestRankingDataToWebServer();
        }

        void Start()
        {
            // Start runs once: it shows the shared top menu and wires the back button, which plays
            // the click sound and loads Lobby as a normal scene change.
            TopMenuManager.Instance.gameObject.SetActive(true);
            backButton.onClick.Add(new EventDelegate(() =>
            {
                if (SoundManager.Instance != null) SoundManager.Instance.EffectSoundPlay("Button");

                Debug.Log("뒤로 가기 버튼");
                SceneLoadManager.Instance.ChangeScene("Lobby", SceneLoadManager.SCENE_TYPE.NORMAL);
            }));
        }

        void SettingGlobalPersonalRanking(System.Collections.Generic.List<UserData> userDataList, int userRanking)
        {
            // Each row's loop index is its zero-based rank, so the first three rows get medals.
            for (int index = 0; index < userDataList.Count; ++index)
            {
                NGUITools.AddChild(globalUIGrid.gameObject, personalRankingListPrefab).GetComponent<PersonalRankingPanel>().Setting(userDataList[index], index);
            }
            // The rank is passed as it is because Setting treats its index as 0-based, like the
            // server's rank: a rank of 0 shows the medal for first place.
            globalUserRankingPanel.Setting(GameData.userDataInfo.userData, userRanking);
            globalUIGrid.Reposition();
        }

        void SettingLocalPersonlRanking(System.Collections.Generic.List<UserData> userDataList, int userRanking)
        {
            for (int index = 0; index < userDataList.Count; ++index)
            {
                NGUITools.AddChild(localUIGrid.gameObject, personalRankingListPrefab).GetComponent<PersonalRankingPanel>().Setting(userDataList[index], index);
            }
            // As in the global list, the local rank is passed through unchanged.
            localUserRankingPanel.Setting(GameData.userDataInfo.userData, userRanking);
            localUIGrid.Reposition();
        }

        void SettingGlobalClanRanking(System.Collections.Generic.List<ClanData> clanDataList, int userClanRanking)
        {
            // Clan rows use the same zero-based loop index as the player lists.
            for (int index = 0; index < clanDataList.Count; ++index)
            {
                NGUITools.AddChild(globalClanGrid.gameObject, clanRankingListPrefab).GetComponent<ClanRankingPanel>().Setting(clanDataList[index], index);
            }
            // Only a player who has joined a clan sees the clan row; otherwise the no-clan object
            // is shown in its place.
            if (GameData.userDataInfo.userData.clanState==  CLAN_SUBSCRIPTION_SATE.JOIN)
            {
                globalClanRankingPanel.gameObject.SetActive(true);
                noneClanObject.SetActive(false);
                // Unlike the player ranks, weekRanking is one-based and is turned into the panel's
                // zero-based index. A rank of 1 becomes 0 and shows the first medal. The 0 passed
                // when no clan rank arrived becomes -1, which shows "0".
                globalClanRankingPanel.Setting(GameData.clanData, userClanRanking - 1);
            }
            else
            {
                globalClanRankingPanel.gameObject.SetActive(false);
                noneClanObject.SetActive(true);
            }
            globalClanGrid.Reposition();
        }

        private void RequestRankingDataToWebServer()
        {
            // Counts 0 to 4 send. A call at 5 resets the count and opens the server error popup,
            // so five failed replies end with that popup.
            if (rankingDataTryCount < 5)
            {
                rankingDataTryCount++;
                string url = "/ranking/data";
                System.Collections.Generic.List<WebParameter> webParameters = new System.Collections.Generic.List<WebParameter>
                {
                    new WebParameter("cmd", "req_ranking_data"),
                    new WebParameter("userId", GameData.userDataInfo.userData.id)
                };
                StartCoroutine(WebManager.Instance.RequestToWebServer(url, webParameters, CallbackRankingDataToWebServer));
            }
            else
            {
                rankingDataTryCount = 0;
                PopupManager.Instance.OpenPopup("ConfirmPopup").GetComponent<ConfirmPopupManager>().ShowConfirmPopup(NGUILocalization.GetValue("serverResponseError"));
            }
        }

        private void CallbackRankingDataToWebServer(string wwwStr)
        {
            WebResult webResult = JsonUtility.FromJson<WebResult>(wwwStr);
            if (webResult.resultCode == 1)//정상처리
            {
                WebResponseData webResponse = null;
                System.Collections.Generic.List<UserData> userGlobalRankingList = null;
                System.Collections.Generic.List<UserData> userLocalRankingList = null;
                System.Collections.Generic.List<ClanData> clanGlobalRankingList = null;
                ClanData clanRankingData = null;
                UserData userRankingData = null;
                int tempInt = 0;
                int webResposneCount = webResult.responseData.Count;

                tempInt = 0;
                for (; tempInt < webResposneCount; ++tempInt)
                {
                    webResponse = webResult.responseData[tempInt];
                    // Each entry is decoded according to its type, and unknown types are skipped.
                    switch (webResponse.type)
                    {
                        case "UserGlobalRankingList":   //유저 전체 랭킹 리스트
                            userGlobalRankingList = JsonHelper.FromJson<UserData>(webResponse.data);
                            break;
                        case "UserLocalRankingList":    //유저 로컬 랭킹 리스트
                            userLocalRankingList = JsonHelper.FromJson<UserData>(webResponse.data);
                            break;
                        case "ClanGlobalRankingList":   //클랜 전체 랭킹 리스트
                            clanGlobalRankingList = JsonHelper.FromJson<ClanData>(webResponse.data);
                            break;
                        case "ClanRankingData":         //클랜 랭킹 데이터
                            clanRankingData = JsonUtility.FromJson<ClanData>(webResponse.data);
                            break;
                        case "UserRankingData":         //유저 랭킹 데이터
                            userRankingData = JsonUtility.FromJson<UserData>(webResponse.data);
                            break;
                    }
                }

                // GameData.userDataList is rebuilt as the global list followed by the local list.
                // Both lists are read here before any null check, so the reply must contain both.
                if (GameData.userDataList == null)
                {
                    GameData.userDataList = new System.Collections.Generic.List<UserData>();
                }
                else
                {
                    GameData.userDataList.Clear();
                }
                webResposneCount = userGlobalRankingList.Count;
                tempInt = 0;
                for (; tempInt < webResposneCount; ++tempInt)
                {
                    GameData.userDataList.Add(userGlobalRankingList[tempInt]);
                }
                webResposneCount = userLocalRankingList.Count;
                tempInt = 0;
                for (; tempInt < webResposneCount; ++tempInt)
                {
                    GameData.userDataList.Add(userLocalRankingList[tempInt]);
                }
                // The clan caches are replaced only when they already exist and the reply carries
                // a new value.
                if (GameData.clanDataList != null && clanGlobalRankingList != null)
                {
                    GameData.clanDataList = clanGlobalRankingList;
                }
                if (GameData.clanData != null && clanRankingData != null)
                {
                    GameData.clanData = clanRankingData;
                }
                // Copies the player's global and local ranks so that the rows built below use the
                // fresh values.
                if (userRankingData != null)
                {
                    GameData.userDataInfo.userData.rankingAll = userRankingData.rankingAll;
                    GameData.userDataInfo.userData.rankingLocal = userRankingData.rankingLocal;
                }
                // Each list is built only if its entry arrived.
                if (userLocalRankingList != null)
                {
                    int userLocalRanking = GameData.userDataInfo.userData.rankingLocal;
                    SettingLocalPersonlRanking(userLocalRankingList, userLocalRanking);
                }
                if (userGlobalRankingList != null)
                {
                    int userGlobalRanking = GameData.userDataInfo.userData.rankingAll;
                    SettingGlobalPersonalRanking(userGlobalRankingList, userGlobalRanking);
                }
                if (clanGlobalRankingList != null)
                {
                    // When the clan ranking entry is missing, 0 is passed as the clan rank.
                    SettingGlobalClanRanking(clanGlobalRankingList, clanRankingData != null ? clanRankingData.weekRanking : 0);
                }
                rankingDataTryCount = 0;
            }
            else
            {
                // Any result code other than 1 retries.
                RequestRankingDataToWebServer();
            }
        }

        private Vector2 offset = new Vector2(0f, 0f);
        private Vector2 szie = new Vector2(996f, 388f);
        private Vector3 gridPos = new Vector3(0f, 145f, 0f);
    }
}
