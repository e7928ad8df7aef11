/*
 * Runs the clan management popup. It shows the clan's name, master, mark and description. It keeps
 * two pooled lists of ClanManagerMemberPanel rows, one for JOIN members and one for SUBSCRIPTION
 * applicants, both drawn from GameData.clanMemberList. Rows call back into Instance through
 * Secession, Ok and JoinReject, which remember the tapped row in clanManagerMemberPanel and post a
 * /clan/manage command; the matching callback updates GameData.clanMemberList and hides that row.
 * Description editing and clan deletion use the same WebManager request-and-callback pattern.
 * Every callback parses a WebResult whose first responseData entry holds the returned object as
 * JSON.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Renvanex
{
    /// <summary>
    /// 클랜 관리 팝업
    /// </summary>
    public class ClanManager : MonoBehaviour
    {
        /// <summary>
        /// Cached scene instance, filled lazily by Instance.
        /// </summary>
        private static ClanManager instance;
        /// <summary>
        /// 닫기 버튼
        /// </summary>
        public UIButton closeButton;
        /// <summary>
        /// 트윈
        /// </summary>
        private TweenPosition tweenPosition;
        /// <summary>
        /// 클랜 이름 라벨
        /// </summary>
        public UILabel clanNameLabel;
        /// <summary>
        /// 클랜 방장 이름 라벨
        /// </summary>
        public UILabel masterNameLabel;
        /// <summary>
        /// 클랜 아이콘 이미지
        /// </summary>
        public UISprite clanIconSprite;
        /// <summary>
        /// 클랜 설명 라벨
        /// </summary>
        public UILabel descriptionLabel;
        /// <summary>
        /// 수정하기 버튼
        /// </summary>
        public UIButton modifiedButton;
        /// <summary>
        /// 클랜원 목록 부모 오브젝트
        /// </summary>
        public GameObject clanMemberListObject;
        /// <summary>
        /// 클랜 가입 승인 대기중인 인원 오브젝트
        /// </summary>
        public GameObject clanJoinListObject;
        /// <summary>
        /// 클랜원 목록 그리드
        /// </summary>
        UIGrid clanMemberGrid;
        /// <summary>
        /// 클랜 가입 승인 대기중인 인원 그리드
        /// </summary>
        UIGrid clanJoinGrid;
        /// <summary>
        /// 클랜 삭제 버튼
        /// </summary>
        public UIButton deleteButton;
        /// <summary>
        /// 클랜 삭제 라벨
        /// </summary>
        public UILabel deleteLabel;
        /// <summary>
        /// 클랜원 멤버 패널 오브젝트
        /// </summary>
        public GameObject clanMemberPanelObject;
        /// <summary>
        /// 유저 패널 스크립트
        /// </summary>
        ClanManagerMemberPanel clanManagerMemberPanel;
        /// <summary>
        /// 팝업창 오픈 여부
        /// </summary>
        bool isOpen = false;
        /// <summary>
        /// ClanManager 싱글톤
        /// </summary>
        public static ClanManager Instance
        {
            get
            {
                // A missing or destroyed cached reference triggers a scene search; if nothing is
                // found Instance returns null after logging.
                if (!instance)
                {
                    instance = FindObjectOfType(typeof(ClanManager)) as ClanManager;

                    if (!instance)
                    {
                        Debug.Log("ClanDetailManager 찾을 수 없음");
                    }
                }

                return instance;
            }
        }
        /// <summary>
        /// 최초 실행
        /// </summary>
        void Awake()
        {
            // Components are cached in Awake so that OnEnable, which follows it, can already play
            // the tween, and so the grids are ready for the callbacks' Reposition calls.
            tweenPosition = GetComponent<TweenPosition>();
            clanMemberGrid = clanMemberListObject.GetComponent<UIGrid>();
            clanJoinGrid = clanJoinListObject.GetComponent<UIGrid>();
        }
        /// <summary>
        /// 활성화 시
        /// </summary>
        void OnEnable()
        {
            tweenPosition.PlayForward();
        }
        /// <summary>
        /// 시작시
        /// </summary>
        void Start()
        {
            // Close only plays the slide back and disables itself; deactivation happens in the
            // closing branch of CheckAnimation.
            closeButton.onClick.Add(new EventDelegate(() =>
            {
                if (SoundManager.Instance != null)
                {
                    SoundManager.Instance.EffectSoundPlay("Button");
                }

                tweenPosition.PlayReverse();
                closeButton.enabled = false;
            }));

            closeButton.enabled = false;

            // Sends the current description label text; the length check happens in
            // RequestModifyClanDescriptionToWebServer.
            modifiedButton.onClick.Add(new EventDelegate(() =>
            {
                if (SoundManager.Instance != null)
                {
                    SoundManager.Instance.EffectSoundPlay("Button");
                }

                Debug.Log("수정 버튼");

                RequestModifyClanDescriptionToWebServer();
            }));

            deleteButton.onClick.Add(new EventDelegate(() =>
            {
                if (SoundManager.Instance != null)
                {
                    SoundManager.Instance.EffectSoundPlay("Button");
                }

                // DeleteClan is handed to the check popup as its callback, so this click itself
                // sends nothing.
                PopupManager.Instance.OpenPopup("CheckPopup").GetComponent<CheckPopupManager>().ShowCheckPopup(NGUILocalization.GetValue("clanDeleteGuide"), DeleteClan);

                Debug.Log("클랜 삭제 버튼");
            }));


            // Clan info and both lists are filled only at Start; later changes reach the lists
            // only through the callbacks below.
            ClanInfoSetting();
        }
        /// <summary>
        /// 클랜 삭제
        /// </summary>
        void DeleteClan()
        {
            string urlPath = "";
            List<WebParameter> webParameter = new List<WebParameter>();

            UserData userData = GameData.userDataInfo.userData;

            // Deleting the clan posts req_clan_leave with the clanId from the user's own data
            // rather than from GameData.clanData.
            urlPath = "/clan/leave";
            webParameter.Add(new WebParameter("cmd", "req_clan_leave"));
            webParameter.Add(new WebParameter("userId", userData.id));
            webParameter.Add(new WebParameter("clanId", userData.clanId));

            StartCoroutine(WebManager.Instance.RequestToWebServer(urlPath, webParameter, CallbackClanLeaveToWebServer));
        }
        /// <summary>
        /// 클랜 정보 셋팅
        /// </summary>
        void ClanInfoSetting()
        {
            ClanData clanData = GameData.clanData;

            clanNameLabel.text = clanData.clanName;
            masterNameLabel.text = clanData.masterName;
            clanIconSprite.spriteName = clanData.clanIconName;

            descriptionLabel.text = clanData.clanDescription;
            ClanMemberListSetting();
            ClanJoinListSetting();
        }
        /// <summary>
        /// 가입 상태가 가입인 경우 리스트에 담기
        /// </summary>
        void ClanMemberListSetting()
        {
            // Rows already in memberList are reused in order, new rows are created only when there
            // are more JOIN entries than rows, and leftover rows are hidden. For example, with 5
            // pooled rows and 3 JOIN entries, rows 0 to 2 are refilled and shown and rows 3 to 4
            // are hidden.
            List<UserData> clanMemberList = GameData.clanMemberList;

            int count = 0;

            for (int i = 0; i < clanMemberList.Count; i++)
            {
                if (clanMemberList[i].clanState == CLAN_SUBSCRIPTION_SATE.JOIN)
                {
                    if (count >= memberList.Count)
                    {
                        // NGUITools.AddChild creates the row as a child of the member grid object.
                        ClanManagerMemberPanel tempCMMP = NGUITools.AddChild(clanMemberListObject, clanMemberPanelObject).GetComponent<ClanManagerMemberPanel>();
                        memberList.Add(tempCMMP);
                    }
                    else
                    {
                        memberList[count].gameObject.SetActive(true);
                    }

                    // true marks the row as a member, so it shows the eject button unless that
                    // user is the master.
                    memberList[count].Setting(clanMemberList[i], true);
                    count += 1;
                }
            }

            for (int i = count; i < memberList.Count; i++)
            {
                memberList[i].gameObject.SetActive(false);
            }

            // The count covers every entry, applicants included. A master alone gives 1 and
            // enables delete, while a master plus one pending applicant gives 2 and disables it.
            if (clanMemberList.Count > 1)
            {
                DeleteButtonEnable(false);
            }
            else
            {
                DeleteButtonEnable(true);
            }
        }
        /// <summary>
        /// 삭제 버튼 활성화
        /// </summary>
        /// <param name="isActive"></param>
        void DeleteButtonEnable(bool isActive)
        {
            // Each look pairs a sprite and an outline colour with the UIButton component's enabled
            // flag, the same on/off switch the close button uses.
            if (isActive)
            {
                deleteButton.normalSprite = "i_go";
                deleteLabel.effectColor = CommonUtility.HexToColor("FF7900FF");
                deleteButton.enabled = true;
            }
            else
            {
                deleteButton.normalSprite = "search";
                deleteLabel.effectColor = CommonUtility.HexToColor("454545FF");
                deleteButton.enabled = false;
            }
        }
        /// <summary>
        /// 가입 상태가 가입 신청중인 경우 리스트에 담기
        /// </summary>
        void ClanJoinListSetting()
        {
            // Same pooling as ClanMemberListSetting, but for SUBSCRIPTION entries in joinList
            // under the applicant grid, and with no delete-button update.
            List<UserData> clanMemberList = GameData.clanMemberList;

            int count = 0;

            for (int i = 0; i < clanMemberList.Count; i++)
            {
                if (clanMemberList[i].clanState == CLAN_SUBSCRIPTION_SATE.SUBSCRIPTION)
                {
                    if (count >= joinList.Count)
                    {
                        ClanManagerMemberPanel tempCMMP = NGUITools.AddChild(clanJoinListObject, clanMemberPanelObject).GetComponent<ClanManagerMemberPanel>();
                        joinList.Add(tempCMMP);
                    }
                    else
                    {
                        joinList[count].gameObject.SetActive(true);
                    }
                    // false marks the row as an applicant, so it shows approve and reject.
                    joinList[count].Setting(clanMemberList[i], false);
                    count += 1;
                }
            }

            for (int i = count; i < joinList.Count; i++)
            {
                joinList[i].gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// 탈퇴
        /// </summary>
        public void Secession(ClanManagerMemberPanel selectPanel)
        {
            // Only the last tapped row is kept; CallbackClanEjectToWebServer hides whichever row
            // this holds when the reply arrives.
            clanManagerMemberPanel = selectPanel;

            UserData targetUserData = GameData.clanMemberList.Find(tempData => tempData.id.Equals(selectPanel.userId));

            // The request is sent only when the target id differs from the current user's id;
            // tapping one's own row does nothing.
            if (!targetUserData.id.Equals(GameData.userDataInfo.userData.id))
            {
                string urlPath = "";
                List<WebParameter> webParameter = new List<WebParameter>();

                urlPath = "/clan/manage";
                webParameter.Add(new WebParameter("cmd", "req_clan_eject"));
                webParameter.Add(new WebParameter("userId", GameData.userDataInfo.userData.id));
                webParameter.Add(new WebParameter("clanId", GameData.userDataInfo.userData.clanId));
                webParameter.Add(new WebParameter("targetUserId", targetUserData.id));


                StartCoroutine(WebManager.Instance.RequestToWebServer(urlPath, webParameter, CallbackClanEjectToWebServer));
            }

        }

        /// <summary>
        /// 클랜 가입 승인
        /// </summary>
        /// <param name="selectPanel"></param>
        public void Ok(ClanManagerMemberPanel selectPanel)
        {
            // Approving sends req_clan_join_auth for the tapped applicant, and the callback acts
            // only on an OK reply.
            clanManagerMemberPanel = selectPanel;

            UserData targetUserData = GameData.clanMemberList.Find(tempData => tempData.id.Equals(selectPanel.userId));

            string urlPath = "/clan/manage";
            List<WebParameter> webParameter = new List<WebParameter>();

            webParameter.Add(new WebParameter("cmd", "req_clan_join_auth"));
            webParameter.Add(new WebParameter("userId", GameData.userDataInfo.userData.id));
            webParameter.Add(new WebParameter("clanId", GameData.userDataInfo.userData.clanId));
            webParameter.Add(new WebParameter("targetUserId", targetUserData.id));

            StartCoroutine(WebManager.Instance.RequestToWebServer(urlPath, webParameter, CallbackClanJoinAuthToWebServer));
        }

        /// <summary>
        /// Rejects the tapped applicant with req_clan_join_reject; an OK reply removes the entry
        /// from GameData.clanMemberList and hides the row.
        /// </summary>
        public void JoinReject(ClanManagerMemberPanel selectPanel)
        {
            clanManagerMemberPanel = selectPanel;

            UserData targetUserData = GameData.clanMemberList.Find(tempData => tempData.id.Equals(selectPanel.userId));

            string urlPath = "/clan/manage";
            List<WebParameter> webParameter = new List<WebParameter>();

            webParameter.Add(new WebParameter("cmd", "req_clan_join_reject"));
            webParameter.Add(new WebParameter("userId", GameData.userDataInfo.userData.id));
            webParameter.Add(new WebParameter("clanId", GameData.userDataInfo.userData.clanId));
            webParameter.Add(new WebParameter("targetUserId", targetUserData.id));

            StartCoroutine(WebManager.Instance.RequestToWebServer(urlPath, webParameter, CallbackClanJoinRejectToWebServer));
        }
        
        /// <summary>
        /// Row pools for the two grids. Rows are only added or hidden, never destroyed, so the
        /// count used in the list-setting methods indexes them directly.
        /// </summary>
        List<ClanManagerMemberPanel> memberList = new List<ClanManagerMemberPanel>();
        List<ClanManagerMemberPanel> joinList = new List<ClanManagerMemberPanel>();
        /// <summary>
        /// 열림 체크 및 애니메이션 실행
        /// </summary>
        public void CheckAnimation()
        {
            // Each call flips isOpen. Closing restores the chat popup's close button and buttons
            // and deactivates this object. Opening only arms the close button and does not refresh
            // the clan info.
            if (isOpen)
            {
                isOpen = false;
                ClanChatManager.Instance.closeButton.gameObject.SetActive(true);
                ClanChatManager.Instance.ButtonActive();
                gameObject.SetActive(false);
            }
            else
            {
                isOpen = true;
                closeButton.enabled = true;
            }
        }
        /// <summary>
        /// 클랜 설명 수정 요청
        /// </summary>
        void RequestModifyClanDescriptionToWebServer()
        {
            // The text is read from the label, so whatever the label currently shows is what gets
            // sent.
            string description = descriptionLabel.text;

            // The text is sent only if it is non-empty and at most 150 characters; a 151-character
            // text is logged as an error and no request is made.
            if (!string.IsNullOrEmpty(description) && description.Length <= 150)
            {
                string urlPath = "/clan/manage";

                List<WebParameter> webParameter = new List<WebParameter>();
                webParameter.Add(new WebParameter("cmd", "modify_clan_description"));
                webParameter.Add(new WebParameter("userId", GameData.userDataInfo.userData.id));
                webParameter.Add(new WebParameter("clanId", GameData.userDataInfo.userData.clanId));
                webParameter.Add(new WebParameter("clanDescription", description));

                StartCoroutine(WebManager.Instance.RequestToWebServer(urlPath, webParameter, CallbackModifyClanDescriptionToWebServer));
            }
            else
            {
                Debug.LogError("클랜 설명 문자열이 없거나 150자 초과");
            }
        }
        /// <summary>
        /// 클랜 설명 수정 요청 결과 콜백
        /// </summary>
        /// <param name="wwwStr"></param>
        void CallbackModifyClanDescriptionToWebServer(string wwwStr)
        {
            Debug.Log(wwwStr);

            WebResult webResult = JsonUtility.FromJson<WebResult>(wwwStr);

            if (webResult.resultCode == (int)RESULT_CODE.OK)
            {
                // The server's ClanData replaces GameData.clanData; the labels here are not
                // rebuilt from it.
                GameData.clanData = JsonUtility.FromJson<ClanData>(webResult.responseData[0].data);
            }
            else
            {
                string resultCodeText = "";
                switch (webResult.resultCode)
                {
                    case (int)RESULT_CODE.ERROR_SERVER_RESPONSE:
                        resultCodeText = NGUILocalization.GetValue("serverResponseError");
                        break;

                    case (int)RESULT_CODE.ERROR_SERVER_REQUEST:
                        resultCodeText = NGUILocalization.GetValue("serverRequestError");
                        break;
                }
                PopupManager.Instance.OpenPopup("ConfirmPopup").GetComponent<ConfirmPopupManager>().ShowConfirmPopup(resultCodeText);
            }
        }
        /// <summary>
        /// 클랜 삭제 요청 결과
        /// </summary>
        /// <param name="wwwStr"></param>
        void CallbackClanLeaveToWebServer(string wwwStr)
        {
            Debug.Log(wwwStr);

            WebResult webResult = JsonUtility.FromJson<WebResult>(wwwStr);

            // On success all local clan state is dropped, the member list is emptied, and this
            // popup and the chat popup close. A failure code changes nothing and opens no popup.
            if (webResult.resultCode == (int)RESULT_CODE.OK)
            {
                UserData userData = JsonUtility.FromJson<UserData>(webResult.responseData[0].data);
                GameData.userDataInfo.userData = userData;
                GameData.clanData = null;
                GameData.clanMemberList.Clear();
                tweenPosition.PlayReverse();
                closeButton.enabled = false;
                ClanChatManager.Instance.ClosePopup();
            }
        }
        /// <summary>
        /// 강제 탈퇴 요청 결과
        /// </summary>
        /// <param name="wwwStr"></param>
        void CallbackClanEjectToWebServer(string wwwStr)
        {
            Debug.Log(wwwStr);

            WebResult webResult = JsonUtility.FromJson<WebResult>(wwwStr);

            // ERROR_MAX1 is handled like OK here, so its payload is parsed and the member removed
            // as well.
            if (webResult.resultCode == (int)RESULT_CODE.OK || webResult.resultCode == (int)RESULT_CODE.ERROR_MAX1)
            {
                UserData resultUserData = JsonUtility.FromJson<UserData>(webResult.responseData[0].data);

                // The entry is located by the id the server returned, not by the tapped row's
                // userId.
                int index = GameData.clanMemberList.FindIndex(tempData => tempData.id.Equals(resultUserData.id));

                GameData.clanMemberList.RemoveAt(index);
                
                clanManagerMemberPanel.gameObject.SetActive(false);
                // Both grids are repositioned so the remaining visible rows close up the hidden
                // row's slot.
                clanMemberGrid.GetComponent<UIGrid>().Reposition();
                clanJoinGrid.GetComponent<UIGrid>().Reposition();
            }
            else
            {
                string resultCodeText = "";
                switch (webResult.resultCode)
                {
                    case (int)RESULT_CODE.ERROR_SERVER_RESPONSE:
                        resultCodeText = NGUILocalization.GetValue("serverResponseError");
                        break;

                    case (int)RESULT_CODE.ERROR_SERVER_REQUEST:
                        resultCodeText = NGUILocalization.GetValue("serverRequestError");
                        break;
                }
                PopupManager.Instance.OpenPopup("ConfirmPopup").GetComponent<ConfirmPopupManager>().ShowConfirmPopup(resultCodeText);
            }
        }
        /// <summary>
        /// 가입 승인 요청 결과
        /// </summary>
        /// <param name="wwwStr"></param>
        void CallbackClanJoinAuthToWebServer(string wwwStr)
        {
            Debug.Log(wwwStr);

            WebResult webResult = JsonUtility.FromJson<WebResult>(wwwStr);

            if (webResult.resultCode == (int)RESULT_CODE.OK)
            {
                UserData resultUserData = JsonUtility.FromJson<UserData>(webResult.responseData[0].data);

                // The entry is replaced in place with the server's copy, so when
                // ClanMemberListSetting reruns, the returned clanState decides whether it lands
                // among members.
                int index = GameData.clanMemberList.FindIndex(tempData => tempData.id.Equals(resultUserData.id));
                GameData.clanMemberList[index] = resultUserData;

                // Only the member list is rebuilt; the applicant row is removed by hiding the
                // tapped panel, and joinList's other rows stay as they were.
                ClanMemberListSetting();

                clanManagerMemberPanel.gameObject.SetActive(false);

                clanMemberGrid.GetComponent<UIGrid>().Reposition();
                clanJoinGrid.GetComponent<UIGrid>().Reposition();
            }
        }
        /// <summary>
        /// 가입 거절 요청 결과
        /// </summary>
        /// <param name="wwwStr"></param>
        void CallbackClanJoinRejectToWebServer(string wwwStr)
        {
            Debug.Log(wwwStr);

            WebResult webResult = JsonUtility.FromJson<WebResult>(wwwStr);

            if (webResult.resultCode == (int)RESULT_CODE.OK)
            {
                UserData resultUserData = JsonUtility.FromJson<UserData>(webResult.responseData[0].data);

                int index = GameData.clanMemberList.FindIndex(tempData => tempData.id.Equals(resultUserData.id));

                // The data entry is removed and the tapped applicant row hidden, as eject does.
                GameData.clanMemberList.RemoveAt(index);
                clanManagerMemberPanel.gameObject.SetActive(false);
            }
            else
            {
                // Only the two server error codes get localized text; other failure codes open the
                // confirm popup without any.
                string resultCodeText = "";
                switch (webResult.resultCode)
                {
                    case (int)RESULT_CODE.ERROR_SERVER_RESPONSE:
                        resultCodeText = NGUILocalization.GetValue("serverResponseError");
                        break;

                    case (int)RESULT_CODE.ERROR_SERVER_REQUEST:
                        resultCodeText = NGUILocalization.GetValue("serverRequestError");
                        break;
                }
                PopupManager.Instance.OpenPopup("ConfirmPopup").GetComponent<ConfirmPopupManager>().ShowConfirmPopup(resultCodeText);
            }
        }
    }

}
