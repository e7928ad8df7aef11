using System.Collections.Generic;
using UnityEngine;

namespace Renvanex {
    /// <summary>
    /// Screen controller for the friend list, player search and received friend requests; panels
    /// are pooled per list and reused on every refresh.
    /// </summary>
    public class FriendManager : MonoBehaviour {
        //백버튼
        public UIButton backButton;

        //유저 아이디
        public UILabel userIdLabel;

        #region [FriendPanel]
        /// <summary>
        /// Panel pools grow only and are never destroyed; entries past the current data count are
        /// deactivated instead.
        /// </summary>
        List<FriendPanel> friendPanelList = new List<FriendPanel>();
        public GameObject friendPanelPrefab;  //친구 우저 패널 프리팹
        public UILabel friendCnt; //친구수
        public UIGrid friendListUIGrid;   //친구 리스트 그리드
        #endregion

        #region [FriendSearchPanel]
        List<FriendSubscriptionPanel> friendSubscriptionPanelList = new List<FriendSubscriptionPanel>();
        public GameObject friendSearchPanelPrefab;    //검색 결과 패널 프리팹
        public UIGrid searchFriendListUIGrid; //검색 결과 리스트 그리드
        public UIPopupList searchKindPopupList;   //검색 종류
        public UIInput searchInput;   //검색어
        public UIButton searchButton; //검색하기 버튼

        //이전 검색어
        private string beforeSearchText;
        #endregion

        #region [FriendAddPanel]
        List<FriendAddPanel> friendAddPanelList = new List<FriendAddPanel>();
        public GameObject friendRequestedPanelPrefab; //친구 요청 패널 프리팹
        public UIGrid addFriendListUIGrid;    //친구 요청 리스트 그리드
        public UIButton removeAllButton;  //모두 수락버튼
        #endregion

        /// <summary>
        /// Counts friend-data requests; after 5 failed attempts it resets to 0 and stops retrying
        /// until the next OnEnable.
        /// </summary>
        private int userFriendDataTryCount;

        //인스턴스
        private static FriendManager instance;
        /// <summary>
        /// Lazy lookup by FindObjectOfType; returns null, after logging, when no FriendManager is
        /// in the scene.
        /// </summary>
        public static FriendManager Instance
        {
            get
            {
                if (!instance)
                {
                    instance = FindObjectOfType(typeof(FriendManager)) as FriendManager;
                    if (!instance)
                    {
                        Debug.Log("FriendManager 찾을 수 없음");
                    }
                }
                return instance;
            }
        }


        private void Start()
        {
            // The floating top menu is shown whenever this screen starts.
            TopMenuManager.Instance.gameObject.SetActive(true);     //플로팅 메뉴 셋팅

            //백버튼
            backButton.onClick.Add(new EventDelegate(() =>
            {
                // Presses are ignored while another web request is in flight, so the scene cannot
                // change under a pending callback.
                if (!GameData.isCheckWebMessage)
                {
                    if (SoundManager.Instance != null)
                    {
                        SoundManager.Instance.EffectSoundPlay("Button");
                    }
                    SceneLoadManager.Instance.ChangeScene("Lobby", SceneLoadManager.SCENE_TYPE.NORMAL);
                }
            }));

            //유저 아이디
            userIdLabel.text = GameData.userDataInfo.userData.id;

            #region [FriendSearch]
            // The popup items show display text while itemData holds the value sent as searchType
            // ("ID" or "NAME").
            searchKindPopupList.keepValue = true;
            searchKindPopupList.items = new List<string> { "ID", "이름" };  //검색 종류
            searchKindPopupList.itemData = new List<object> { "ID", "NAME" };   //검색 종류 값
            searchKindPopupList.Set("ID", true);    //검색 종류 초기값 : ID 검색

            // Seeds the previous search text with the label's initial text, so searching for that
            // exact text is ignored.
            beforeSearchText = searchInput.label.text;  //검색어 초기값 셋팅

            searchButton.onClick.Add(new EventDelegate(() =>
            {
                RequsetSearchUserToWebServer(); //검색결과 요청
            }));
            #endregion

            removeAllButton.onClick.Add(new EventDelegate(() =>
            {
                RequestAddFriendAllRejectToWebServer();     //친구요청 모두거절
            }));
        }

        /// <summary>
        /// Friend data is refetched every time the object is enabled, not only on first load.
        /// </summary>
        private void OnEnable()
        {
            if (WebManager.Instance != null)
            {
                RequestUserFriendDataToWebServer(); //친구리스트 및 요청리스트 요청
            }
        }

        //재배치 요청
        public void ReReposition()
        {
            // Rebuilds both lists from cached GameData without a server round trip, for example
            // after a local removal; the requests grid from the same list as its first fill.
            SettingFriendList(GameData.friendDataList);
            SettingRequestedFriendList(GameData.friendResponseDataList);
        }

        //친구 리스트 셋팅 함수
        private void SettingFriendList(List<UserData> userDataList)
        {
            int index = 0;
            // The displayed cap is the fixed text "/20"; nothing here enforces 20 friends.
            // Example: 3 friends shows "(3/20)".
            friendCnt.text = new System.Text.StringBuilder("(").Append(userDataList.Count).Append("/20")
                                                               .Append(")").ToString();     //친구수 셋팅
            // Reuses pooled panels by index and creates new ones only when the data outgrows the
            // pool.
            for (index = 0; index < userDataList.Count; index++)
            {
                if (friendPanelList.Count <= index)     //패널리스트에 패널이 없을 경우
                {
                    friendPanelList.Add(NGUITools.AddChild(friendListUIGrid.gameObject, friendPanelPrefab)
                                        .GetComponent<FriendPanel>());  //패널 추가 생성
                }
                else
                {
                    friendPanelList[index].gameObject.SetActive(true);
                }

                friendPanelList[index].Setting(userDataList[index], index); //패널 셋팅
            }

            // Hides every pooled panel whose index is at or past the data count, so stale entries
            // from a longer earlier list disappear.
            for (index = 0; index < friendPanelList.Count; index++)
            {
                if (userDataList.Count <= index)   //사라져야할 게시글 수
                {
                    friendPanelList[index].gameObject.SetActive(false); //패널 비활성화
                }
            }

            // Reposition runs after activation changes so the grid lays out only the visible
            // panels.
            friendListUIGrid.Reposition();  //그리드 리스트 재정렬
        }

        //친구 검색 리스트 셋팅 함수
        private void SettingSearchFriendList(List<UserData> userDataList)
        {
            int index = 0;
            for (index = 0; index < userDataList.Count; index++)
            {
                if (friendSubscriptionPanelList.Count <= index)     //패널리스트에 패널이 없을 경우
                {
                    friendSubscriptionPanelList.Add(NGUITools.AddChild(searchFriendListUIGrid.gameObject, friendSearchPanelPrefab)
                                                    .GetComponent<FriendSubscriptionPanel>());  //패널 추가 생성
                }
                else
                {
                    friendSubscriptionPanelList[index].gameObject.SetActive(true);
                }
                // Search results always get an active add button.
                friendSubscriptionPanelList[index].Setting(userDataList[index], index, true);   //패널 셋팅
            }

            for (index = 0; index < friendSubscriptionPanelList.Count; index++)
            {
                if (userDataList.Count <= index)   //사라져야할 게시글 수
                {
                    friendSubscriptionPanelList[index].gameObject.SetActive(false); //패널 비활성화
                }
            }

            searchFriendListUIGrid.Reposition();    //그리드 리스트 재정렬
        }

        //친구 신청 리스트 셋팅 함수
        private void SettingRequestedFriendList(List<UserData> userDataList)
        {
            int index = 0;
            for (index = 0; index < userDataList.Count; index++)
            {
                if (friendAddPanelList.Count <= index)     //패널리스트에 패널이 없을 경우
                {
                    friendAddPanelList.Add(NGUITools.AddChild(addFriendListUIGrid.gameObject, friendRequestedPanelPrefab)
                                           .GetComponent<FriendAddPanel>());  //패널 추가 생성
                }
                else
                {
                    friendAddPanelList[index].gameObject.SetActive(true);
                }
                friendAddPanelList[index].Setting(userDataList[index], index);  //패널 셋팅
            }

            for(index = 0;index< friendAddPanelList.Count; index++)
            {
                if(userDataList.Count <= index) //사라져야할 게시글 수
                {
                    friendAddPanelList[index].gameObject.SetActive(false);  //패널 비활성화
                }
            }

            addFriendListUIGrid.Reposition();   //그리드 리스트 재정렬
        }

        //유저 정보 요청
        private void RequestUserFriendDataToWebServer()
        {
            // Bounds the retry chain started by a failing callback to 5 requests.
            if (userFriendDataTryCount < 5)
            {
                userFriendDataTryCount += 1;
                string url = "/friend/data";
                // POST 필드 체성
                List<WebParameter> param = new List<WebParameter>();
                param.Add(new WebParameter("cmd", "req_friend_data"));
                param.Add(new WebParameter("userId", GameData.userDataInfo.userData.id));   //유저 ID

                StartCoroutine(WebManager.Instance.RequestToWebServer(url, param, CallbackUserFriendDataToWebServer));
            }
            else
            {
                userFriendDataTryCount = 0;
            }
        }

        //유저 정보 응답
        private void CallbackUserFriendDataToWebServer(string wwwStr)
        {
            WebResult webResult = JsonUtility.FromJson<WebResult>(wwwStr);

            // Any result code other than 1 retries the request through the counter above.
            if (webResult.resultCode == 1)
            {
                userFriendDataTryCount = 0;
                WebResponseData responseData = null;
                List<UserData> friendDataList = null;   //친구 데이터
                List<UserData> friendResponseDataList = null;   //친구 신청을 보낸 데이터
                List<UserData> friendRequestedDataList = null;  //친구 요청을 받은 데이터

                int jj = 0;
                int jLength = webResult.responseData.Count;
                for (jj = 0; jj < jLength; jj++)
                {
                    responseData = webResult.responseData[jj];
                    // Unrecognized response types are ignored; a type missing from the response
                    // leaves its list null and that null is stored in GameData.
                    switch (responseData.type)
                    {
                        case "FriendData":
                            friendDataList = JsonHelper.FromJson<UserData>(responseData.data); //친구 데이터 셋팅
                            break;
                        case "FriendResponseData":
                            friendResponseDataList = JsonHelper.FromJson<UserData>(responseData.data); //내가 요청보낸 친구 데이터 셋팅
                            break;
                        case "FriendRequestData":
                            friendRequestedDataList = JsonHelper.FromJson<UserData>(responseData.data);    //요청받은 친구 데이터 셋팅
                            break;
                    }
                }

                // The GameData lists are replaced wholesale, so references held to the old lists
                // stop reflecting the server.
                GameData.friendDataList = friendDataList;   //게임 데이터쪽에 친구 데이터 리스트 셋팅
                GameData.friendResponseDataList = friendResponseDataList;   //게임 데이터쪽에 친구 요청 데이터 리스트 셋팅
                GameData.friendRequestDataList = friendRequestedDataList;   //게임 데이타쪽에 요청 받은 데이터 리스트 셋팅
                SettingFriendList(GameData.friendDataList);
                // The requests grid is filled from the requests this user received (accept and
                // reject work on this list).
                SettingRequestedFriendList(GameData.friendResponseDataList);
            }
            else
            {
                RequestUserFriendDataToWebServer(); //유저 정보 다시 요청
            }
        }

        //유저 검색 결과 요청
        private void RequsetSearchUserToWebServer()
        {
            // isCheckWebMessage acts as a global busy flag; it is set before the request and
            // cleared in the callback or when the search is skipped.
            if (!GameData.isCheckWebMessage)
            {
                GameData.isCheckWebMessage = true;
                if (SoundManager.Instance != null)
                {
                    SoundManager.Instance.EffectSoundPlay("Button");
                }
                string searchType = searchKindPopupList.data.ToString();    //검색 종류
                string searchValue = searchInput.value; //검색어

                // Empty input, or input equal to the remembered text, sends nothing and releases
                // the busy flag at once.
                if (!string.IsNullOrEmpty(searchValue) && !beforeSearchText.Equals(searchValue))  //검색어가 비어있지 않고 이전 검색어와 같지 않을 경우
                {
                    string url = "/friend/data";
                    // POST 필드 체성
                    List<WebParameter> param = new List<WebParameter>();
                    param.Add(new WebParameter("cmd", "req_user_search"));
                    param.Add(new WebParameter("userId", GameData.userDataInfo.userData.id));   //유저 ID
                    param.Add(new WebParameter("searchType", searchType));  //검색 종류
                    param.Add(new WebParameter("searchValue", searchValue));    //검색어
                    StartCoroutine(WebManager.Instance.RequestToWebServer(url, param, CallbackSearchUserToWebServer));
                }
                else
                {
                    GameData.isCheckWebMessage = false;
                }
            }
        }

        //유저 검색 결과 응답
        private void CallbackSearchUserToWebServer(string wwwStr)
        {
            // The busy flag is cleared before parsing, so it is released on every result code.
            GameData.isCheckWebMessage = false;
            Debug.Log(wwwStr);
            WebResult webResult = JsonUtility.FromJson<WebResult>(wwwStr);

            if (webResult.resultCode == 1)
            {
                // The search result is read only from the first response entry.
                GameData.userDataList = JsonHelper.FromJson<UserData>(webResult.responseData[0].data);   //유저 데이터 리스트 셋팅
                SettingSearchFriendList(GameData.userDataList); //검색 리스트 패널 셋팅
            }
            else
            {
                // Result codes other than 2 and 3 open the popup with an empty message.
                string messageStr = "";
                switch (webResult.resultCode)
                {
                    case 2: //서버 응답 에러
                        messageStr = NGUILocalization.GetValue("serverResponseError"); 
                        break;
                    case 3: //서버 요청 에러
                        messageStr = NGUILocalization.GetValue("serverRequestError"); 
                        break;
                }

                PopupManager.Instance.OpenPopup(PopupManager.PopupName.ConfirmPopup.ToString())
                .GetComponent<ConfirmPopupManager>().ShowConfirmPopup(messageStr);
            }
        }

        //모두 받지 않기 요청
        private void RequestAddFriendAllRejectToWebServer()
        {
            if (!GameData.isCheckWebMessage)
            {
                GameData.isCheckWebMessage = true;
                if (SoundManager.Instance != null)
                {
                    SoundManager.Instance.EffectSoundPlay("Button");
                }
                string url = "/friend/manage";
                // POST 필드 체성
                List<WebParameter> param = new List<WebParameter>();
                param.Add(new WebParameter("cmd", "req_add_friend_all_reject"));
                param.Add(new WebParameter("userId", GameData.userDataInfo.userData.id));   //유저 ID

                StartCoroutine(WebManager.Instance.RequestToWebServer(url, param, CallbackAddFriendAllRejectToWebServer));
            }
        }

        //모두 받지 않기 응답
        private void CallbackAddFriendAllRejectToWebServer(string wwwStr)
        {
            GameData.isCheckWebMessage = false;
            Debug.Log(wwwStr);
            WebResult webResult = JsonUtility.FromJson<WebResult>(wwwStr);

            if (webResult.resultCode == 1)
            {
                // Clears the sent-requests list in place, then redraws the requests grid from it.
                GameData.friendResponseDataList.Clear();  //요청 리스트 초기화
                SettingRequestedFriendList(GameData.friendResponseDataList);    //친구 요청 리스트 셋팅
            }
            else
            {
                string messageStr = "";
                switch (webResult.resultCode)
                {
                    case 2: //서버 응답 에러
                        messageStr = NGUILocalization.GetValue("serverResponseError");
                        break;
                    case 3: //서버 요청 에러
                        messageStr = NGUILocalization.GetValue("serverRequestError");
                        break;
                }

                PopupManager.Instance.OpenPopup(PopupManager.PopupName.ConfirmPopup.ToString())
                .GetComponent<ConfirmPopupManager>().ShowConfirmPopup(messageStr);
            }
        }
    }
}
