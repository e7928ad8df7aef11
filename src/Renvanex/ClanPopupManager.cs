/*
 * Coordinates the clan UI and keeps the player's clan data in sync with the web server through
 * static GameData. On Awake it loads the clan, and for a clan master the join wait list, when no
 * clan data is cached. The open button shows either the search popup or the chat popup depending
 * on the player's clan state. Popups are loaded from Resources once and then reused from a
 * dictionary. Each server request has its own retry counter: a failed callback re-sends the
 * request until five attempts have been made.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Renvanex
{
    public class ClanPopupManager : MonoBehaviour
    {
        private static ClanPopupManager instance;
        /// <summary>
        /// Lazy singleton: the first access looks up the scene object and caches it. If none is
        /// found it logs a message and returns null, and the lookup is repeated on the next access.
        /// </summary>
        public static ClanPopupManager Instance
        {
            get
            {
                if (!instance)
                {
                    instance = FindObjectOfType(typeof(ClanPopupManager)) as ClanPopupManager;

                    if (!instance)
                    {
                        Debug.Log("ClanManager 찾을 수 없음");
                    }
                }
                return instance;
            }
        }

        /// <summary>
        /// Maps popup name to its instance. An entry is added on first open and never removed, so
        /// later opens reuse the same object.
        /// </summary>
        [ReadOnly(false)] [SerializeField] Dictionary<string, GameObject> popupDictionary = new Dictionary<string, GameObject>();

        [SerializeField] public UIButton clanOpenButton;

        [SerializeField] public Transform clanParentTransform;
        [SerializeField] public Transform detailParentTransform;

        /// <summary>
        /// Attempt counters, one per request type. A request goes out only while its counter is
        /// below 5. The call after the fifth attempt sends nothing and resets the counter to 0; a
        /// success also resets it.
        /// </summary>
        private int getClanDataTryCount = 0;
        private int getClanJoinWaitListTryCount = 0;
        private int getUserNowDataTryCount = 0;


        private void Awake()
        {
            if (WebManager.Instance != null)
            {
                // Loads only when no clan is cached, so re-entering a scene with data already in
                // GameData sends no requests.
                if (GameData.clanData == null)
                {
                    // The member list is created fresh here because the clan data callback appends
                    // to it rather than replacing it.
                    GameData.clanMemberList = new List<UserData>();
                    if(GameData.userDataInfo.userData.clanState == CLAN_SUBSCRIPTION_SATE.SUBSCRIPTION)
                    {
                        RequestClanDataToWebServer();
                    }else if (GameData.userDataInfo.userData.clanState == CLAN_SUBSCRIPTION_SATE.JOIN)
                    {
                        RequestClanDataToWebServer();
                        // Only a clan master also loads the join wait list; the wait-list callback
                        // merges those users into the same member list.
                        if (GameData.userDataInfo.userData.clanRank == CLAN_RANK.MASTER) {
                            RequestClanJoinWaitListToWebServer();
                        } 
                    }
                }
            }
        }

        void Start()
        {
            //열기버튼...
            clanOpenButton.onClick.Add(new EventDelegate(() =>
            {
                // Clicks are ignored while GameData.isCheckWebMessage is set.
                if (GameData.isCheckWebMessage) // 웹서버 아직 동작 중이면 못열게함...
                {
                    return;
                }
                if (SoundManager.Instance != null)
                {
                    SoundManager.Instance.EffectSoundPlay("Button");
                }
                if (GameData.userDataInfo.userData.clanState == CLAN_SUBSCRIPTION_SATE.NONE)
                {
                    OpenPopup("ClanSearchPopup", clanParentTransform);
                    clanOpenButton.gameObject.SetActive(false);
                }
                else
                {
                    // A player in the SUBSCRIPTION state has their user data refreshed, so that a
                    // changed state (joined or no clan) updates the cached clan data. The chat
                    // popup opens straight away without waiting for the reply.
                    if (GameData.userDataInfo.userData.clanState == CLAN_SUBSCRIPTION_SATE.SUBSCRIPTION)
                    {
                        RequestUserNowDataToWebServer();
                    }
                    OpenPopup("ClanChatPopup", clanParentTransform);
                    clanOpenButton.gameObject.SetActive(false);
                }
            }));
        }

        /// <summary>
        /// On first use it loads "Popup/&lt;name&gt;" from Resources, parents it under
        /// parentTransform and resets the scale to 1. Later calls only reactivate the cached
        /// instance and do not reparent it, so parentTransform is ignored after the first open.
        /// </summary>
        public GameObject OpenPopup(string popupName, Transform parentTransform) //팝업을 여는곳
        {

            if (!popupDictionary.ContainsKey(popupName))  //팝업이 Dictionary에 없으면.. 생성해서 넣는다.
            {
                GameObject popup = Instantiate(Resources.Load<GameObject>(new System.Text.StringBuilder("Popup/").Append(popupName).ToString()));
                popup.transform.SetParent(parentTransform);
                // Reparenting under a scaled UI root changes the local scale, so it is reset to 1
                // to keep the prefab's size.
                popup.transform.localScale = new Vector3(1, 1, 1);
                popupDictionary.Add(popupName, popup);
                return popup;
            }
            else //팝업이 Dictionary에 있으면 그걸 띄운다.
            {
                popupDictionary[popupName].SetActive(true);
                return popupDictionary[popupName];
            }
        }

        //----------------------------- 서버에서 클랜 데이터 가져오기
        private void RequestClanDataToWebServer()
        {
            if(getClanDataTryCount < 5)
            {
                getClanDataTryCount++;
                string url = "/clan/data";
                List<WebParameter> webParameterList = new List<WebParameter>();
                webParameterList.Add(new WebParameter("cmd", "get_clan_data"));
                webParameterList.Add(new WebParameter("userId", GameData.userDataInfo.userData.id));
                webParameterList.Add(new WebParameter("clanId", GameData.userDataInfo.userData.clanId));
                // The response arrives asynchronously through the callback; the counter is already
                // incremented when the coroutine starts.
                StartCoroutine(WebManager.Instance.RequestToWebServer(url, webParameterList, CallbackClanDataToWebServer));
            }else
            {
                getClanDataTryCount = 0;
            }
        }
        private void CallbackClanDataToWebServer(string wwwStr)
        {
            Debug.Log(wwwStr);
            WebResult data = JsonUtility.FromJson<WebResult>(wwwStr);
            // A resultCode other than 1 sends the request again through the retry counter. After
            // five failures, nothing more is sent and the clan data stays unchanged.
            if (data.resultCode == 1)
            {
                //정상               
                WebResponseData items;
                ClanData tempClanData = null;
                List<UserData> tempClanMemberList = null;
                int count = 0;
                int listCnt;

                listCnt = data.responseData.Count;
                // Response entries are matched by their type field; entries of other types are
                // skipped. If several entries share a type, the last one wins.
                for (; count < listCnt; ++count)
                {
                    items = data.responseData[count];
                    switch (items.type)
                    {
                        case "ClanData":
                            tempClanData = JsonUtility.FromJson<ClanData>(items.data);
                            break;
                        case "UserData":
                            tempClanMemberList = JsonHelper.FromJson<UserData>(items.data);
                            break;
                    }
                }
                // If the response has no "ClanData" entry, the cached clan is set to null.
                GameData.clanData = tempClanData;
                // Members are only copied for a JOIN player; they are appended to the list already
                // in GameData.
                if(GameData.userDataInfo.userData.clanState == CLAN_SUBSCRIPTION_SATE.JOIN)
                {
                    listCnt = tempClanMemberList.Count;
                    for (count = 0; count < listCnt; ++count)
                    {
                        GameData.clanMemberList.Add(tempClanMemberList[count]);
                    }
                }
                getClanDataTryCount = 0;
            }
            else
            {
                RequestClanDataToWebServer();
            }
        }

        //-------------------------------------- 클랜장일 경우 가입 대기 리스트 호출....
        private void RequestClanJoinWaitListToWebServer()
        {
            if(getClanJoinWaitListTryCount < 5)
            {
                getClanJoinWaitListTryCount++;
                string url = "/clan/data";
                List<WebParameter> webParameterList = new List<WebParameter>();
                webParameterList.Add(new WebParameter("cmd", "get_join_waitlist"));
                webParameterList.Add(new WebParameter("userId", GameData.userDataInfo.userData.id));
                webParameterList.Add(new WebParameter("clanId", GameData.userDataInfo.userData.clanId));
                StartCoroutine(WebManager.Instance.RequestToWebServer(url, webParameterList, CallbackClanJoinWaitListToWebServer));
            }else
            {
                getClanJoinWaitListTryCount = 0;
            }
        }
        private void CallbackClanJoinWaitListToWebServer(string wwwStr)
        {
            Debug.Log(wwwStr);
            WebResult data = JsonUtility.FromJson<WebResult>(wwwStr);
            if(data.resultCode == 1)
            {
                // Only the first response entry is parsed, as a list of users.
                List<UserData> tempUserList = JsonHelper.FromJson<UserData>(data.responseData[0].data);
                UserData tempUserData;
                int count;
                int listCnt = tempUserList.Count;
                for (count = 0; count < listCnt; ++count)
                {
                    tempUserData = tempUserList[count];
                    // Users are matched by id: an existing member entry is replaced with the
                    // server copy, and an unknown user is appended. For example, a list holding
                    // users A and B that receives B and C ends up as A, the new B, and C.
                    int foundIndex = GameData.clanMemberList.FindIndex(tempData => tempData.id.Equals(tempUserData.id));
                    if(foundIndex >= 0)
                    {
                        GameData.clanMemberList[foundIndex] = tempUserData;
                    }else
                    {
                        GameData.clanMemberList.Add(tempUserData);
                    }
                }
                getClanJoinWaitListTryCount = 0;
            }else
            {
                RequestClanJoinWaitListToWebServer();
            }
        }

        //---------------------------------- 유저 현재 정보 불러오기
        private void RequestUserNowDataToWebServer()
        {
            if(getUserNowDataTryCount < 5)
            {
                getUserNowDataTryCount++;
                string url = "/account/userData";
                List<WebParameter> webParameterList = new List<WebParameter>();
                webParameterList.Add(new WebParameter("cmd", "req_user_data"));
                webParameterList.Add(new WebParameter("userId", GameData.userDataInfo.userData.id));
                StartCoroutine(WebManager.Instance.RequestToWebServer(url, webParameterList, CallbackUserNowDataToWebServer));
            }else
            {
                getUserNowDataTryCount = 0;
            }
        }
        private void CallbackUserNowDataToWebServer(string wwwStr)
        {
            Debug.Log(wwwStr);
            WebResult data = JsonUtility.FromJson<WebResult>(wwwStr);
            if(data.resultCode == 1)
            {
                // The whole cached user record is replaced with the server copy, including
                // clanState.
                UserData userData = JsonUtility.FromJson<UserData>(data.responseData[0].data);
                GameData.userDataInfo.userData = userData;
                // JOIN loads the clan; NONE drops the cached clan and members. Any other state
                // only replaces the user record.
                if(userData.clanState == CLAN_SUBSCRIPTION_SATE.JOIN)
                {
                    RequestClanDataToWebServer();
                }else if(userData.clanState == CLAN_SUBSCRIPTION_SATE.NONE)
                {
                    GameData.clanData = null;
                    GameData.clanMemberList.Clear();
                }
                getUserNowDataTryCount = 0;
            }else
            {
                RequestUserNowDataToWebServer();
            }
        }
    }
}
