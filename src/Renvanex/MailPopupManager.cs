/*
 * Runs the mailbox popup: it builds one MailPanel per cached mail, asks the web server for newly
 * arrived mail each time it is enabled, and claims a mail's reward when a panel's receive button
 * calls ReceiveMail. Both server exchanges run as WebManager coroutines that call back into this
 * class, and each counts its attempts up to five before the counter resets. While a claim is
 * pending, GameData.isCheckWebMessage stays set, and panel receive buttons check that flag to
 * ignore clicks. A successful claim writes gem and inventory changes into GameData, fades out the
 * chosen panel and removes the mail from GameData.mailDataList.
 */
namespace Renvanex
{
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using UnityEngine;

    /// <summary>
    /// 메일 팝업 매니저
    /// </summary>
    public class MailPopupManager : MonoBehaviour
    {
        /// <summary>
        /// 인스턴스
        /// </summary>
        private static MailPopupManager instance;

        /// <summary>
        /// 인스턴스 속성값
        /// </summary>
        public static MailPopupManager Instance
        {
            get
            {
                // Lazy scene lookup; Unity's bool check also treats a destroyed instance as
                // missing.
                if (!instance)
                {
                    instance = FindObjectOfType(typeof(MailPopupManager)) as MailPopupManager;
                    if (!instance)
                    {
                        // Only logs when not found, so Instance can return null.
                        UnityEngine.Debug.Log("MailPopupManager 찾을 수 없음");
                    }
                }

                return instance;
            }
        }

        /// <summary>
        /// 메일 패널 리스트
        /// </summary>
        public List<MailPanel> mailPanelList = new List<MailPanel>();

        /// <summary>
        /// 닫기 버튼
        /// </summary>
        public UIButton closeButton;

        /// <summary>
        /// 메일 프리팹
        /// </summary>
        public GameObject mailPanelPrefab;

        /// <summary>
        /// 그리드
        /// </summary>
        public UIGrid grid;

        /// <summary>
        /// 모두 받기 버튼
        /// </summary>
        public UIButton receiveAllButton;

        /// <summary>
        /// 우편함 데이터 추가 시도 횟수
        /// </summary>
        private int mailboxAddDataTryCount = 0;

        /// <summary>
        /// 우편함 보상 수령 시도 횟수
        /// </summary>
        private int mailboxRewardReceiveTryCount = 0;

        /// <summary>
        /// 요청한 보상 메일 고유 번호
        /// </summary>
        private int reqeustRewardMailId = 0;

        /// <summary>
        /// 선택된 메일 패널
        /// </summary>
        private MailPanel selectMailPanel;

        /// <summary>
        /// Start is called before the first frame update
        /// </summary>
        private void Start()
        {
            //// 메일 팝업 닫기
            this.closeButton.onClick.Add(new EventDelegate(() =>
            {
                ////Sound Effect
                if (SoundManager.Instance != null)
                {
                    SoundManager.Instance.EffectSoundPlay("Button");
                }

                // Closes the popup through the shared PopupManager.
                PopupManager.Instance.ClosePopup();
            }));

            // Builds panels from the cached mail list once at Start; mails added later by the
            // server sync get their panels in its callback.
            for (int i = 0; i < GameData.mailDataList.Count; i++)
            {
                // Panels already in the public list are reused by index; a new one is instantiated
                // under the grid only for indices past its end.
                if (this.mailPanelList.Count <= i)
                {
                    GameObject tempMailPanel = NGUITools.AddChild(this.grid.gameObject, this.mailPanelPrefab);
                    this.mailPanelList.Add(tempMailPanel.GetComponent<MailPanel>());
                }

                // Each panel keeps its MailData so its receive button can pass it back to
                // ReceiveMail.
                this.mailPanelList[i].Setting(GameData.mailDataList[i]);
            }
        }

        /// <summary>
        /// 패널 닫기 코루틴
        /// </summary>
        /// <returns>코루틴 리턴 값</returns>
        private IEnumerator ClosePanel(MailPanel mailPanel)
        {
            // The fade starts and the button is disabled at once, so a second click cannot claim
            // the same mail during the one-second wait.
            mailPanel.tweenAlpha.PlayForward();
            mailPanel.receiveButton.isEnabled = false;

            yield return new WaitForSeconds(1.0f);

            // The button is enabled again before the panel is hidden, so the panel works if it is
            // shown later.
            mailPanel.receiveButton.isEnabled = true;
            mailPanel.gameObject.SetActive(false);
            // Repositioning after hiding closes the gap the panel left in the grid.
            this.grid.Reposition();
        }

        /// <summary>
        /// 보상 받기
        /// </summary>
        /// <param name="mailPanel">MailPanel</param>
        private void GetReward(MailPanel mailPanel)
        {
            // Lays the grid out once, then starts the fade; ClosePanel repositions again after the
            // panel is hidden.
            this.grid.Reposition();
            this.StartCoroutine(this.ClosePanel(mailPanel));
        }

        /// <summary>
        /// This function is called when the object becomes enabled and active.
        /// </summary>
        private void OnEnable()
        {
            // Asks for new mail each time the popup is shown, but only when a WebManager exists in
            // the scene.
            if (WebManager.Instance != null)
            {
                this.RequestMailboxAddDataToWebServer();
            }
        }

        /// <summary>
        /// 우편함 데이터 추가 요청
        /// </summary>
        private void RequestMailboxAddDataToWebServer()
        {
            // At most five attempts in a row; a sixth call only resets the counter and sends
            // nothing, so the next call starts a fresh round.
            if (this.mailboxAddDataTryCount < 5)
            {
                this.mailboxAddDataTryCount++;

                // Sends the highest mail id held locally, or 0 when the list is empty; for ids 3,
                // 7 and 5 the parameter is "7".
                int mailId = 0;
                if (GameData.mailDataList.Count != 0)
                {
                    mailId = GameData.mailDataList.Max(tempData => tempData.mailId);
                }

                string apiStr = "/mail/mailbox";

                List<WebParameter> webParameters = new List<WebParameter>();
                webParameters.Add(new WebParameter("cmd", "check_add_mail"));
                webParameters.Add(new WebParameter("userId", GameData.userDataInfo.userData.id));
                webParameters.Add(new WebParameter("mailId", mailId.ToString()));

                this.StartCoroutine(WebManager.Instance.RequestToWebServer(apiStr, webParameters, this.CallbackMailboxAddDataToWebServer));
            }
            else
            {
                this.mailboxAddDataTryCount = 0;
            }
        }

        /// <summary>
        /// 우편함 데이터 추가 콜백
        /// </summary>
        /// <param name="wwwStr">wwwStr</param>
        private void CallbackMailboxAddDataToWebServer(string wwwStr)
        {
            UnityEngine.Debug.Log(wwwStr);

            // The reply is a WebResult envelope whose responseData entries each carry a type name
            // and a JSON payload.
            WebResult webResult = JsonUtility.FromJson<WebResult>(wwwStr);

            // Result code 1 means success; any other code sends the same request again until the
            // attempt cap is reached.
            if (webResult.resultCode == 1)
            {
                List<MailData> loadMailDataList = null;

                // Only the first response entry is read, and its payload is parsed only when it is
                // typed MailData.
                WebResponseData responseData = webResult.responseData[0];
                if (responseData.type.Equals("MailData"))
                {
                    loadMailDataList = JsonHelper.FromJson<MailData>(responseData.data);
                }

                int tempCount = 0;
                int loadMailDataListCount = loadMailDataList.Count;
                for (tempCount = 0; tempCount < loadMailDataListCount; tempCount++)
                {
                    // Each new mail goes into the shared cache and also gets a freshly
                    // instantiated panel.
                    GameData.mailDataList.Add(loadMailDataList[tempCount]);

                    // A new panel, since panels of claimed mails stay in the list hidden.
                    MailPanel tempMailPanel = NGUITools.AddChild(this.grid.gameObject, this.mailPanelPrefab).GetComponent<MailPanel>();
                    this.mailPanelList.Add(tempMailPanel);
                    tempMailPanel.Setting(loadMailDataList[tempCount]);
                }

                // Lays the grid out once after all new panels are added, rather than once per
                // panel.
                this.grid.Reposition();

                // A success resets the counter so a later sync gets all five attempts again.
                this.mailboxAddDataTryCount = 0;
            }
            else
            {
                // Retries straight away; this method raises the counter and stops after five
                // attempts.
                this.RequestMailboxAddDataToWebServer();
            }
        }

        /// <summary>
        /// 메일 수령
        /// </summary>
        /// <param name="mailData">메일 데이터</param>
        /// <param name="mailPanel">메일 패널</param>
        public void ReceiveMail(MailData mailData, MailPanel mailPanel)
        {
            // The panel is remembered for the callback, which fades it and uses its reward sprite
            // position.
            this.selectMailPanel = mailPanel;
            this.RequestMailboxRewardReceiveToWebServer(mailData.mailId);
        }

        /// <summary>
        /// 우편함 보상 수령 요청
        /// </summary>
        /// <param name="mailId">mailId</param>
        public void RequestMailboxRewardReceiveToWebServer(int mailId)
        {
            // The counter resets only on success or after the cap. A failed reply shows a message
            // without retrying, so failures add up across claims, and once five are counted the
            // next call resets the counter without sending.
            if (this.mailboxRewardReceiveTryCount < 5)
            {
                // Sets the shared busy flag; panel receive buttons and the inventory close button
                // ignore clicks while it is set.
                GameData.isCheckWebMessage = true;
                // The requested id is stored on the manager; the callback identifies the mail by
                // the MailData returned in the reply.
                this.reqeustRewardMailId = mailId;
                this.mailboxRewardReceiveTryCount++;

                string apiStr = "/mail/mailbox";

                List<WebParameter> webParameters = new List<WebParameter>();
                webParameters.Add(new WebParameter("cmd", "req_mail_reward_receive"));
                webParameters.Add(new WebParameter("userId", GameData.userDataInfo.userData.id));
                webParameters.Add(new WebParameter("mailId", mailId.ToString()));

                this.StartCoroutine(WebManager.Instance.RequestToWebServer(apiStr, webParameters, this.CallbackMailboxRewardReceiveToWebServer));
            }
            else
            {
                this.mailboxRewardReceiveTryCount = 0;
            }
        }

        /// <summary>
        /// 우편함 보상 수령 콜백
        /// </summary>
        /// <param name="wwwStr">wwwStr</param>
        private void CallbackMailboxRewardReceiveToWebServer(string wwwStr)
        {
            // The busy flag is cleared on every reply, before the result code is checked.
            GameData.isCheckWebMessage = false;
            UnityEngine.Debug.Log(wwwStr);

            WebResult webResult = JsonUtility.FromJson<WebResult>(wwwStr);

            // Result code 1 is a successful claim; any other code shows an error popup.
            if (webResult.resultCode == 1)
            {
                WebResponseData responseData = null;
                MailData mailData = null;
                RewardResourceData getResourceData = null;
                UserInventoryData userInventoryData = null;

                int i = 0;
                // Entries are picked out by type name, and a later entry of the same type
                // overwrites an earlier one.
                for (i = 0; i < webResult.responseData.Count; i++)
                {
                    responseData = webResult.responseData[i];

                    switch (responseData.type)
                    {
                        case "MailData":
                            mailData = JsonUtility.FromJson<MailData>(responseData.data);
                            break;

                        case "GetResourceData":
                            getResourceData = JsonUtility.FromJson<RewardResourceData>(responseData.data);
                            break;

                        case "UserInventoryData":
                            userInventoryData = JsonUtility.FromJson<UserInventoryData>(responseData.data);
                            break;
                    }
                }

                if (getResourceData != null)
                {
                    // Only a GEM resource change is applied here: the stored gem total is replaced
                    // with the server's current amount.
                    if (getResourceData.resourceType.Equals(REWARD_TYPE.GEM.ToString()))
                    {
                        GameData.userDataInfo.userResourceData.gem = getResourceData.currentAmount;
                        // The reward animation starts from the selected panel's reward sprite and
                        // shows the changed amount.
                        Vector2 pos = this.selectMailPanel.rewardSprite.transform.position;
                        TopMenuManager.Instance.GetResource(pos, "GEM", getResourceData.changeAmount);
                    }
                }

                if (userInventoryData != null)
                {
                    i = -1;
                    // An inventory entry matches on id, reward type and reward count together; a
                    // match has its cnt replaced by the server value, otherwise the entry is
                    // appended.
                    i = GameData.userDataInfo.userInventoryDataList.FindIndex(tempData => tempData.id.Equals(userInventoryData.id) && tempData.rewardType == userInventoryData.rewardType && tempData.rewardCnt == userInventoryData.rewardCnt);

                    if (i >= 0)
                    {
                        GameData.userDataInfo.userInventoryDataList[i].cnt = userInventoryData.cnt;
                    }
                    else
                    {
                        GameData.userDataInfo.userInventoryDataList.Add(userInventoryData);
                    }
                }

                // The mail is located by the id the server returned. It is removed from the cache
                // after the panel fade starts.
                i = GameData.mailDataList.FindIndex(tempData => tempData.mailId == mailData.mailId);

                //// UI 패널 갱신
                this.GetReward(this.selectMailPanel);

                //// 데이터 리스트 에서 제거
                GameData.mailDataList.RemoveAt(i);

                // A successful claim resets the attempt counter.
                this.mailboxRewardReceiveTryCount = 0;
            }
            else
            {
                // Result codes other than 2, 3 and 4 leave the message empty.
                string resultStr = "";
                switch (webResult.resultCode)
                {
                    case 2:
                        //// 에러, 잘못된 요청
                        resultStr = NGUILocalization.GetValue("serverResponseError");
                        break;

                    case 3:
                        //// 서버에서 유효하지 않는 요청임을 알림.
                        resultStr = NGUILocalization.GetValue("serverRequestError");
                        break;

                    case 4:
                        //// 보유 젬 초과
                        resultStr = NGUILocalization.GetValue("ownedGemOverflow");
                        break;
                }

                // Shows the localized message in a confirm popup that PopupManager opens by name.
                PopupManager.Instance.OpenPopup("ConfirmPopup").GetComponent<ConfirmPopupManager>().ShowConfirmPopup(resultStr);
            }
        }
    }
}
