/*
 * Drives the clan detail popup shown to a user looking at a clan. It fills labels from
 * GameData.clanData and builds one ClanMemberPanel per entry of GameData.clanMemberList. It shows
 * one of the join, cancel-application or leave buttons according to the user's clan state. Each
 * button posts a command to the web server through WebManager, and the matching callback parses
 * the JSON WebResult, writes the returned UserData back into GameData, and then either opens the
 * clan chat popup or slides this popup out. The popup slides in on enable, and CheckAnimation
 * alternates between filling the UI and deactivating the object.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace Renvanex
{
    /// <summary>
    /// 클랜 참가 가입/승인 대기 팝업
    /// </summary>
    public class ClanInfoManager : MonoBehaviour
    {
        /// <summary>
        /// Cached reference returned by Instance; it stays empty until the first Instance read
        /// finds the scene object.
        /// </summary>
        private static ClanInfoManager instance;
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
        /// 클랜 마크 이미지
        /// </summary>
        public UISprite clanIconSprite;
        /// <summary>
        /// 클랜 방장 이름 라벨
        /// </summary>
        public UILabel masterNameLabel;
        /// <summary>
        /// 클랜 맴버수 라벨
        /// </summary>
        public UILabel memberCntLabel;
        /// <summary>
        /// 클랜 주간 랭킹 라벨
        /// </summary>
        public UILabel weekRankingLabel;
        /// <summary>
        /// 클랜 포인트 라벨
        /// </summary>
        public UILabel clanPointLabel;

        /// <summary>
        /// 가입 버튼
        /// </summary>
        public UIButton joinButton;
        /// <summary>
        /// 탈퇴 버튼
        /// </summary>
        public UIButton secessionButton;
        /// <summary>
        /// 가입 취소 버튼
        /// </summary>
        public UIButton cancelButton;
        /// <summary>
        /// 클랜 설명 라벨
        /// </summary>
        public UILabel clanDescriptionLabel;
        /// <summary>
        /// 클랜원 리스트 부모
        /// </summary>
        public Transform memberListParentTransform;
        /// <summary>
        /// 클랜원 패널 프리팹
        /// </summary>
        public GameObject panelObject;
        /// <summary>
        /// 팝업창 오픈 여부
        /// </summary>
        bool isOpen = false;
        /// <summary>
        /// ClanInfoManager 싱글톤
        /// </summary>
        public static ClanInfoManager Instance
        {
            get
            {
                // Unity's overloaded boolean test treats a destroyed component as false, so a
                // destroyed and recreated popup is looked up again instead of the dead reference
                // being returned.
                if (!instance)
                {
                    instance = FindObjectOfType(typeof(ClanInfoManager)) as ClanInfoManager;

                    if (!instance)
                    {
                        // When no object is found only a log line is written and Instance returns
                        // null; nothing is created.
                        Debug.Log("ClanInfoManager 찾을 수 없음");
                    }
                }

                return instance;
            }
        }
        /// <summary>
        /// 최초 실행
        /// </summary>
        private void Awake()
        {
            // Fetched in Awake because OnEnable, which Unity runs right after Awake on an active
            // object, already plays this tween.
            tweenPosition = GetComponent<TweenPosition>();

            // The three state buttons are wired once here; whichever one is visible decides which
            // web request a click sends.
            joinButton.onClick.Add(new EventDelegate(JoinButtonOnclickEvent));
            secessionButton.onClick.Add(new EventDelegate(SecessionButtonOnclickEvent));
            cancelButton.onClick.Add(new EventDelegate(CancelButtonOnclickEvent));
        }
        /// <summary>
        /// 활성화시
        /// </summary>
        private void OnEnable()
        {
            // Slides the popup in every time the object is activated, including each reopen after
            // CheckAnimation deactivated it.
            tweenPosition.PlayForward();
        }
        /// <summary>
        /// 시작시
        /// </summary>
        void Start()
        {
            // Closing only plays the slide back; this handler does not deactivate the object,
            // which the closing branch of CheckAnimation does. The button disables itself so
            // further taps during the reverse tween do nothing.
            closeButton.onClick.Add(new EventDelegate(() =>
            {
                if (SoundManager.Instance != null)
                {
                    SoundManager.Instance.EffectSoundPlay("Button");
                }

                tweenPosition.PlayReverse();
                closeButton.enabled = false;
            }));

            // Kept off until the opening branch of CheckAnimation turns it on.
            closeButton.enabled = false;

            // The member list is built only here, in Start, so reopening the same object shows the
            // panels created the first time.
            MemberListStting();
        }
        /// <summary>
        /// UI 초기화
        /// </summary>
        void InitUI()
        {
            ClanData clanData = GameData.clanData;

            clanNameLabel.text = clanData.clanName;
            clanIconSprite.spriteName = clanData.clanIconName;
            masterNameLabel.text = clanData.masterName;
            // Shows current over maximum; for example memberCnt 12 and memberMaxCnt 30 give
            // "12/30".
            memberCntLabel.text = new StringBuilder().Append(clanData.memberCnt).Append("/").Append(clanData.memberMaxCnt).ToString();
            weekRankingLabel.text = clanData.weekRanking.ToString();
            clanPointLabel.text = clanData.clanPoint.ToString();
            clanDescriptionLabel.text = clanData.clanDescription;

            // Each known state leaves one action button visible: NONE shows join, SUBSCRIPTION
            // shows cancel, JOIN shows leave. A state outside these three leaves the buttons as
            // they were.
            switch (GameData.userDataInfo.userData.clanState)
            {
                case CLAN_SUBSCRIPTION_SATE.NONE:
                    joinButton.gameObject.SetActive(true);
                    secessionButton.gameObject.SetActive(false);
                    cancelButton.gameObject.SetActive(false);
                    break;
                case CLAN_SUBSCRIPTION_SATE.SUBSCRIPTION:
                    joinButton.gameObject.SetActive(false);
                    secessionButton.gameObject.SetActive(false);
                    cancelButton.gameObject.SetActive(true);
                    break;
                case CLAN_SUBSCRIPTION_SATE.JOIN:
                    joinButton.gameObject.SetActive(false);
                    secessionButton.gameObject.SetActive(true);
                    cancelButton.gameObject.SetActive(false);
                    break;
            }
        }
        /// <summary>
        /// 클랜원 리스트 셋팅
        /// </summary>
        void MemberListStting()
        {
            // One panel is instantiated per list entry, and nothing is pooled or removed, so
            // calling this again would add a second set of rows.
            List<UserData> memberList = GameData.clanMemberList;

            for (int i = 0; i < memberList.Count; i++)
            {
                Transform tempTransform = Instantiate(panelObject).transform;
                // SetParent keeps the world transform by default, which changes the local scale
                // under a scaled UI root, so the scale is reset to 1 right after.
                tempTransform.SetParent(memberListParentTransform);
                tempTransform.localScale = new Vector3(1, 1, 1);
                // The loop index is passed along; ClanMemberPanel uses it to pick the rank mark,
                // so rows 0, 1 and 2 get distinct marks and every later row shares clan_p.
                tempTransform.GetComponent<ClanMemberPanel>().Setting(memberList[i], i);
            }
        }
        /// <summary>
        /// 열림 체크 및 애니메이션 실행
        /// </summary>
        public void CheckAnimation()
        {
            // Each call flips isOpen. The closing branch hides this popup and re-shows the chat
            // and search popups' close buttons. The opening branch arms the close button and
            // refreshes the labels.
            if (isOpen)
            {
                isOpen = false;
                // Both other popups are optional here, so each is touched only if its singleton is
                // found.
                if (ClanChatManager.Instance != null)
                {
                    ClanChatManager.Instance.closeButton.gameObject.SetActive(true);
                    ClanChatManager.Instance.ButtonActive();
                }
                if (ClanSearchManager.Instance != null)
                {
                    ClanSearchManager.Instance.closeButton.gameObject.SetActive(true);
                }

                gameObject.SetActive(false);
            }
            else
            {
                isOpen = true;
                closeButton.enabled = true;
                // Labels are refreshed on every opening, unlike the member list, which Start
                // builds only once.
                InitUI();
            }
        }

        /// <summary>
        /// 가입 (클랜 가입 성공시)
        /// </summary>
        void Join()
        {
            // After a successful join request the user is shown as pending, so only the
            // cancel-application button stays visible.
            joinButton.gameObject.SetActive(false);
            secessionButton.gameObject.SetActive(false);
            cancelButton.gameObject.SetActive(true);

            // The search popup is closed, and the clan chat popup is opened under the clan parent
            // with its detail-popup button disabled.
            ClanSearchManager.Instance.Close();
            ClanPopupManager.Instance.OpenPopup("ClanChatPopup", ClanPopupManager.Instance.clanParentTransform).GetComponent<ClanChatManager>().DisableDetailPopupOpenButton();
        }
        /// <summary>
        /// 가입 취소
        /// </summary>
        void JoinCancel()
        {
            // Same slide-out and close-button lock as the close handler, followed by closing the
            // clan chat popup.
            tweenPosition.PlayReverse();
            closeButton.enabled = false;

            ClanChatManager.Instance.ClosePopup();
        }
        /// <summary>
        /// 클랜 가입 버튼 클릭
        /// </summary>
        void JoinButtonOnclickEvent()
        {
            if (SoundManager.Instance != null)
            {
                SoundManager.Instance.EffectSoundPlay("Button");
            }

            RequestClanJoinToWebServe();
        }
        /// <summary>
        /// 클랜 탈퇴 버튼 클릭
        /// </summary>
        void SecessionButtonOnclickEvent()
        {
            if (SoundManager.Instance != null)
            {
                SoundManager.Instance.EffectSoundPlay("Button");
            }

            RequestClanLevelToWebServer();
        }
        /// <summary>
        /// 클랜 가입 취소 버튼 클릭
        /// </summary>
        void CancelButtonOnclickEvent()
        {
            if (SoundManager.Instance != null)
            {
                SoundManager.Instance.EffectSoundPlay("Button");
            }

            RequestClanJoinCancelToWebServer();
        }
        /// <summary>
        /// 클랜 가입 요청
        /// </summary>
        void RequestClanJoinToWebServe()
        {
            // The join request and the join-cancel request both post to /clan/join and differ only
            // in the cmd value.
            string urlPath = "/clan/join";

            List<WebParameter> webParameter = new List<WebParameter>();
            webParameter.Add(new WebParameter("cmd", "req_clan_join"));
            webParameter.Add(new WebParameter("userId", GameData.userDataInfo.userData.id));
            webParameter.Add(new WebParameter("clanId", GameData.clanData.clanId));

            // The request runs as a coroutine on this component, and CallbackClanJoinToWebServer
            // receives the raw response string.
            StartCoroutine(WebManager.Instance.RequestToWebServer(urlPath, webParameter, CallbackClanJoinToWebServer));
        }
        /// <summary>
        /// 클랜 가입 요청 결과 콜백
        /// </summary>
        /// <param name="wwwStr"></param>
        void CallbackClanJoinToWebServer(string wwwStr)
        {
            Debug.Log(wwwStr);

            // On success the payload is the first responseData entry, itself a JSON string that is
            // parsed a second time into the target type.
            WebResult webResult = JsonUtility.FromJson<WebResult>(wwwStr);

            if (webResult.resultCode == (int)RESULT_CODE.OK)
            {
                UserData userData = JsonUtility.FromJson<UserData>(webResult.responseData[0].data);

                GameData.userDataInfo.userData = userData;
                // The stored clan is reselected from clanDataList by the clanId the server
                // returned; List.Find yields null when no loaded clan matches.
                GameData.clanData = GameData.clanDataList.Find(tempData => tempData.clanId.Equals(userData.clanId));

                Join();
            }
            else if (webResult.resultCode == (int)RESULT_CODE.ERROR_SECESSION)
            {
                // ERROR_SECESSION carries a RemainingTimeData payload, whose timeValue is shown
                // together with the localized dropoutPenalty message.
                RemainingTimeData remainingTimeData = JsonUtility.FromJson<RemainingTimeData>(webResult.responseData[0].data);
                PopupManager.Instance.OpenPopup("ConfirmPopup").GetComponent<ConfirmPopupManager>().ShowConfirmPopup(NGUILocalization.GetValue("dropoutPenalty"), remainingTimeData.timeValue);
            }
            else
            {
                string resultCodeText = "";
                // Only server response and server request errors get text, and ERROR_MAX1 and
                // ERROR_MAX2 share the request message. Every other code opens the confirm popup
                // with resultCodeText left empty.
                switch (webResult.resultCode)
                {
                    case (int)RESULT_CODE.OK:
                    case (int)RESULT_CODE.ERROR_FAIL:
                    case (int)RESULT_CODE.ERROR_LENGTH1:
                    case (int)RESULT_CODE.ERROR_LENGTH2:
                    case (int)RESULT_CODE.ERROR_EXIST1:
                    case (int)RESULT_CODE.ERROR_EXIST2:
                    case (int)RESULT_CODE.ERROR_EXIST3:
                        break;

                    case (int)RESULT_CODE.ERROR_SERVER_RESPONSE:
                        resultCodeText = NGUILocalization.GetValue("serverResponseError");
                        break;

                    case (int)RESULT_CODE.ERROR_SERVER_REQUEST:
                    case (int)RESULT_CODE.ERROR_MAX1:
                    case (int)RESULT_CODE.ERROR_MAX2:
                        resultCodeText = NGUILocalization.GetValue("serverRequestError");
                        break;
                }

                PopupManager.Instance.OpenPopup("ConfirmPopup").GetComponent<ConfirmPopupManager>().ShowConfirmPopup(resultCodeText);
            }
        }
        /// <summary>
        /// 클랜 탈퇴 요청
        /// </summary>
        void RequestClanLevelToWebServer()
        {
            // Leaving the clan sends cmd req_clan_level with the current user and clan ids, and
            // CallbackClanLevelToWebServer handles the reply.
            string urlPath = "/clan/level";

            List<WebParameter> webParameter = new List<WebParameter>();
            webParameter.Add(new WebParameter("cmd", "req_clan_level"));
            webParameter.Add(new WebParameter("userId", GameData.userDataInfo.userData.id));
            webParameter.Add(new WebParameter("clanId", GameData.clanData.clanId));

            StartCoroutine(WebManager.Instance.RequestToWebServer(urlPath, webParameter, CallbackClanLevelToWebServer));
        }
        /// <summary>
        /// 클랜 탈퇴 요청 결과 콜백
        /// </summary>
        /// <param name="wwwStr"></param>
        void CallbackClanLevelToWebServer(string wwwStr)
        {
            Debug.Log(wwwStr);

            WebResult webResult = JsonUtility.FromJson<WebResult>(wwwStr);

            if (webResult.resultCode == (int)RESULT_CODE.OK)
            {
                UserData userData = JsonUtility.FromJson<UserData>(webResult.responseData[0].data);

                // Leaving ends as a cancel does: clanData is cleared and the popups close.
                GameData.userDataInfo.userData = userData;
                GameData.clanData = null;
                JoinCancel();
            }
            else
            {
                string resultCodeText = "";
                // Only the two server error codes are translated; any other failure code still
                // opens the confirm popup, with no text.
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
        /// 클랜 가입 요청 취소
        /// </summary>
        void RequestClanJoinCancelToWebServer()
        {
            // Cancelling withdraws a pending application for the clan this popup shows.
            string urlPath = "/clan/join";

            List<WebParameter> webParameter = new List<WebParameter>();
            webParameter.Add(new WebParameter("cmd", "req_clan_join_cancel"));
            webParameter.Add(new WebParameter("userId", GameData.userDataInfo.userData.id));
            webParameter.Add(new WebParameter("clanId", GameData.clanData.clanId));

            StartCoroutine(WebManager.Instance.RequestToWebServer(urlPath, webParameter, CallbackClanJoinCancelToWebServer));
        }
        /// <summary>
        /// 클랜 가입 요청 취소 결과 콜백
        /// </summary>
        /// <param name="wwwStr"></param>
        void CallbackClanJoinCancelToWebServer(string wwwStr)
        {
            Debug.Log(wwwStr);

            WebResult webResult = JsonUtility.FromJson<WebResult>(wwwStr);

            // On success the user data is replaced, clanData is cleared, and JoinCancel slides
            // this popup out and closes the chat popup.
            if (webResult.resultCode == (int)RESULT_CODE.OK)
            {
                UserData userData = JsonUtility.FromJson<UserData>(webResult.responseData[0].data);
                GameData.userDataInfo.userData = userData;
                GameData.clanData = null;
                JoinCancel();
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
    }
}
