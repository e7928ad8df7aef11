/*
 * Drives the buff production popup for one room: a row of buff panels, a slot showing the chosen
 * buff, and buttons to finish early with gems, cancel, or collect. PopupSettting must run first to
 * bind a RoomManager, whose production state, timer label and progress bar this popup mirrors
 * instead of timing on its own. The popup moves between three views: empty (ResetPopup), producing
 * (StartProduction), and finished (CompletedProduction). Each button and drag-drop sends a request
 * to the web server. The matching callback copies the returned data into the RoomManager and
 * GameData, then switches the view.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Renvanex
{
    public class BuffPopupManager : MonoBehaviour
    {
        /// <summary>
        /// Cached scene instance behind the Instance property; the setter can replace it.
        /// </summary>
        private static BuffPopupManager instance;
        public static BuffPopupManager Instance
        {
            // Looks the popup up in the scene on first use, and again whenever the cached object
            // has been destroyed, since Unity's bool check treats a destroyed object as false. If
            // none exists, it logs and returns null.
            get
            {
                if (!instance)
                {
                    instance = FindObjectOfType(typeof(BuffPopupManager)) as BuffPopupManager;
                    if (!instance)
                    {
                        Debug.Log("BuffPopupManager 찾을 수 없음");
                    }
                }
                return instance;
            }

            set
            {
                instance = value;
            }
        }



        #region Panel Variable
        public UIButton closeButton;
        /// <summary>
        /// Panels are created once, in PanelSetting, and reused on later refreshes; the list index
        /// matches the buff slot.
        /// </summary>
        private List<BuffPanel> buffPanelList = new List<BuffPanel>();

        public GameObject panelPrefab;
        public UIGrid grid;
        #endregion

        #region Status Variable
        public BoxCollider emptyBuff;
        public UISprite selectBuffSprite;
        public GameObject descriptionObject;

        public GameObject tiemObject;
        public UITable timerTable;
        public UILabel timerLabel;
        public UIProgressBar uiProgressBar;
        public UITable gemUITable;
        public UILabel gemCntLabel;

        /// <summary>
        /// An empty value means no buff is chosen. Only then does OnDragDropRelease start a new
        /// request. StartProduction and CompletedProduction set it to a non-empty value, and
        /// ResetPopup clears it.
        /// </summary>
        private string selectBuffId = "";
        #endregion

        #region Button Variable
        public UIButton immediatelyButton;
        public UIButton cancelButton;
        public UIButton completeButton;
        #endregion

        #region Variable
        /// <summary>
        /// Mirrors the view state; set true in StartProduction and false in CompletedProduction and
        /// ResetPopup.
        /// </summary>
        private bool isProduction = false;
        /// <summary>
        /// Bound in PopupSettting; every button handler and web request reads from it, so it must
        /// be set before any of them runs.
        /// </summary>
        private RoomManager roomManager;
        #endregion




        /// <summary>
        /// Attaches the click handlers and builds the buff panels. While GameData.isCheckWebMessage
        /// is set, every handler does nothing, which blocks a second click while a complete or
        /// cancel request is pending.
        /// </summary>
        void Start()
        {
            closeButton.onClick.Add(new EventDelegate(() =>
            {
                if (!GameData.isCheckWebMessage)
                {
                    if (SoundManager.Instance != null)
                    {
                        SoundManager.Instance.EffectSoundPlay("Button");
                    }

                    PopupManager.Instance.ClosePopup();
                }
            }));

            immediatelyButton.onClick.Add(new EventDelegate(() =>
            {
                if (!GameData.isCheckWebMessage)
                {
                    if (SoundManager.Instance != null)
                    {
                        SoundManager.Instance.EffectSoundPlay("Button");
                    }

                    // 잼이 충분히 있는지 확인
                    if (GameData.userDataInfo.userResourceData.gem < CommonUtility.GemForRemainderTime(roomManager.remainTime))
                    {
                        PopupManager.Instance.OpenPopup("CheckPopup").GetComponent<CheckPopupManager>()
                            .ShowCheckPopup(REWARD_TYPE.GEM.ToString(), NGUILocalization.GetValue("DNHEG"), TopMenuManager.Instance.GoShopGem);
                    }
                    else
                    {
                        // The "GEM" cost type asks the server to finish early with gems; the
                        // collect button sends "TIME" for a finished timer.
                        RequestProduceBuffEndToWebServer("GEM");

                    }
                }
            }));

            cancelButton.onClick.Add(new EventDelegate(() =>
            {
                if (!GameData.isCheckWebMessage)
                {
                    if (SoundManager.Instance != null)
                    {
                        SoundManager.Instance.EffectSoundPlay("Button");
                    }

                    RequestProduceBuffCancelToWebServer();
                }
            }));

            completeButton.onClick.Add(new EventDelegate(() =>
            {
                if (!GameData.isCheckWebMessage)
                {
                    if (SoundManager.Instance != null)
                    {
                        SoundManager.Instance.EffectSoundPlay("Button");
                    }

                    RequestProduceBuffEndToWebServer("TIME");
                }
            }));

            PanelSetting();
        }

        /// <summary>
        /// Picks the view from the room's state. A room still producing shows the live view. A room
        /// that has stopped but still has a productName has finished but not been collected, so it
        /// shows the completed view with the room's last timer text and progress. Any other room
        /// gets the empty view.
        /// </summary>
        public void PopupSettting(RoomManager roomManager)
        {
            this.roomManager = roomManager;

            if (roomManager.isProduction)
            {
                StartProduction(roomManager.gameRoomDataInfo.userRoomData.productName);
            }
            else
            {
                if (roomManager.gameRoomDataInfo.userRoomData.productName != null && !"".Equals(roomManager.gameRoomDataInfo.userRoomData.productName))
                {
                    CompletedProduction(roomManager.gameRoomDataInfo.userRoomData.productName);
                    timerLabel.text = roomManager.upgradeProgressBarTimeLabel.text;
                    uiProgressBar.value = roomManager.upgradeProgressBar.value;
                    timerTable.Reposition();
                }
                else
                {
                    ResetPopup();
                }
            }
        }

        /// <summary>
        /// 버프판넬 세팅
        /// </summary>
        public void PanelSetting(int index = -1)
        {
            for (int k = 0; k < 4; k++)
            {
                if (buffPanelList.Count <= k)
                {
                    buffPanelList.Add(NGUITools.AddChild(grid.gameObject, panelPrefab).GetComponent<BuffPanel>());
                }

                string id = "buff0" + (k + 1);
                int cnt = 0;

                for (int j = 0; j < GameData.userDataInfo.userBuffDataList.Count; j++)
                {
                    if (id.Equals(GameData.userDataInfo.userBuffDataList[j].id))
                    {
                        cnt = GameData.userDataInfo.userBuffDataList[j].cnt;

                        if (index == j)
                        {
                            buffPanelList[k].UpgradeComplete();
                        }
                    }
                }

                buffPanelList[k].PanelSetting(id, cnt);
            }

            // Lays out the grid again, since panels may have just been added.
            grid.Reposition();
        }

        /// <summary>
        /// Called when a buff is dropped on the slot; ignored while another buff is producing or
        /// finished.
        /// </summary>
        public void OnDragDropRelease(string id)
        {
            if (selectBuffId == null || "".Equals(selectBuffId))
            {
                RequestProduceBuffStartToWebServer(id);
            }
        }

        /// <summary>
        /// 생산 시작
        /// </summary>
        /// <param name="id">버프 아이디</param>
        public void StartProduction(string id)
        {
            Debug.Log("버프 생산 시작 UI 갱신");
            // 팝업 상태 가변
            selectBuffId = id;
            emptyBuff.enabled = false;
            selectBuffSprite.gameObject.SetActive(true);
            selectBuffSprite.spriteName = id;

            immediatelyButton.gameObject.SetActive(true);
            cancelButton.gameObject.SetActive(true);
            completeButton.gameObject.SetActive(false);
            tiemObject.SetActive(true);
            descriptionObject.SetActive(false);
            isProduction = true;

            buffProdution = BuffProduction;
            TimerManager.AddTimerAction(buffProdution);

            BuffProduction();
        }

        /// <summary>
        /// Holds the delegate handed to TimerManager, so later RemoveAction calls pass the same
        /// delegate that AddTimerAction received.
        /// </summary>
        System.Action buffProdution;
        /// <summary>
        /// 생산 중 UI 갱신
        /// </summary>
        private void BuffProduction()
        {
            if (roomManager.isProduction)
            {
                timerLabel.text = roomManager.upgradeProgressBarTimeLabel.text;
                uiProgressBar.value = roomManager.upgradeProgressBar.value;
                timerTable.Reposition();
                gemCntLabel.text = (CommonUtility.GemForRemainderTime(roomManager.remainTime)).ToString();
                gemUITable.Reposition();
            }
            else
            {
                TimerManager.RemoveAction(buffProdution);
                CompletedProduction(roomManager.gameRoomDataInfo.userRoomData.productName);
            }
        }

        /// <summary>
        /// 생산 완료 시 UI 갱신
        /// </summary>
        public void CompletedProduction(string id)
        {
            selectBuffId = "id";

            emptyBuff.enabled = true;
            selectBuffSprite.gameObject.SetActive(true);
            selectBuffSprite.spriteName = id;
            immediatelyButton.gameObject.SetActive(false);
            cancelButton.gameObject.SetActive(false);
            completeButton.gameObject.SetActive(true);
            tiemObject.SetActive(true);
            timerLabel.text = NGUILocalization.GetValue("complete");
            descriptionObject.SetActive(false);
            isProduction = false;
        }

        /// <summary>
        /// 팝업 초기화 UI 갱신
        /// </summary>
        public void ResetPopup()
        {
            TimerManager.RemoveAction(buffProdution);

            Debug.Log("팝업 초기화 UI 갱신");
            // 팝업 상태 가변
            selectBuffId = "";
            emptyBuff.enabled = true;
            selectBuffSprite.gameObject.SetActive(false);
            immediatelyButton.gameObject.SetActive(false);
            cancelButton.gameObject.SetActive(false);
            completeButton.gameObject.SetActive(false);
            tiemObject.SetActive(false);
            descriptionObject.SetActive(true);
            isProduction = false;
        }

        /// <summary>
        /// Puts the top menu panel back to depth 9 and stops the per-tick refresh while the popup
        /// is hidden. OnEnable raises the depth to 11.
        /// </summary>
        void OnDisable()
        {
            TopMenuManager.Instance.topUiPanel.depth = 9;
            TimerManager.RemoveAction(buffProdution);
        }


        #region Web Request

        /// <summary>
        /// 버프 생산 시작 웹서버 요청
        /// </summary>
        /// <param name="itemId">생산 아이템 아이디</param>
        private void RequestProduceBuffStartToWebServer(string itemId)
        {
            string url = "/room/produceItem";
            List<WebParameter> webParameterList = new List<WebParameter>();
            webParameterList.Add(new WebParameter("cmd", "req_produce_item_start"));
            webParameterList.Add(new WebParameter("userId", GameData.userDataInfo.userData.id));
            webParameterList.Add(new WebParameter("roomId", roomManager.gameRoomDataInfo.userRoomData.id));
            webParameterList.Add(new WebParameter("itemId", itemId));

            StartCoroutine(WebManager.Instance.RequestToWebServer(url, webParameterList, CallbackProduceBuffStartToWebServer));
        }

        /// <summary>
        /// 버프 생산 시작 웹서버 콜백
        /// </summary>
        /// <param name="wwwStr">웹서버 요청 결과</param>
        private void CallbackProduceBuffStartToWebServer(string wwwStr)
        {
            Debug.Log(wwwStr);

            // The server replies with a result code, and on success a list of typed data entries.
            WebResult webResult = JsonUtility.FromJson<WebResult>(wwwStr);

            if (webResult.resultCode == (int)WEB_RESULTCODE.SUCCESS)
            {
                // On success the first entry is read as the room's data. It is copied into the
                // room before roomManager.ProductionStart. The view then uses the product name the
                // server returned, not the id that was dropped.
                UserRoomData userRoomData = JsonUtility.FromJson<UserRoomData>(webResult.responseData[0].data);
                roomManager.gameRoomDataInfo.userRoomData.CopyUserRoomData(userRoomData);

                roomManager.ProductionStart();
                StartProduction(userRoomData.productName);
            }
            else
            {
                // Only the two known failure groups get a localized text. Any other code opens the
                // confirm popup with the message left at its initial value.
                string errorMessage = "";
                if (webResult.resultCode == (int)WEB_RESULTCODE.SERVER_RESPONSE_ERROR)
                {
                    errorMessage = NGUILocalization.GetValue("serverResponseError");
                }
                else if (webResult.resultCode == (int)WEB_RESULTCODE.REQ_PARAMETER_ERROR || webResult.resultCode == (int)WEB_RESULTCODE.REQ_METHOD_ERROR)
                {
                    errorMessage = NGUILocalization.GetValue("serverRequestError");
                }

                PopupManager.Instance.OpenPopup("ConfirmPopup").GetComponent<ConfirmPopupManager>()
                    .ShowConfirmPopup(errorMessage);
            }
        }

        /// <summary>
        /// 버프 생산 완료 웹서버 요청
        /// </summary>
        /// <param name="costType">생산 비용 타입</param>
        private void RequestProduceBuffEndToWebServer(string costType)
        {
            // Set before the request so the button handlers ignore clicks until the callback
            // clears it.
            GameData.isCheckWebMessage = true;

            string url = "/room/produceItem";
            List<WebParameter> webParameterList = new List<WebParameter>();
            webParameterList.Add(new WebParameter("cmd", "req_produce_item_end"));
            webParameterList.Add(new WebParameter("userId", GameData.userDataInfo.userData.id));
            webParameterList.Add(new WebParameter("roomId", roomManager.gameRoomDataInfo.userRoomData.id));
            webParameterList.Add(new WebParameter("itemId", roomManager.gameRoomDataInfo.userRoomData.productName));
            webParameterList.Add(new WebParameter("costType", costType));

            StartCoroutine(WebManager.Instance.RequestToWebServer(url, webParameterList, CallbackProduceBuffEndToWebServer));
        }

        /// <summary>
        /// 버프 생산 완료 웹서버 콜백
        /// </summary>
        /// <param name="wwwStr">웹서버 요청 결과</param>
        private void CallbackProduceBuffEndToWebServer(string wwwStr)
        {
            // Cleared first, whatever the outcome, so the buttons work again after a failure too.
            GameData.isCheckWebMessage = false;

            Debug.Log(wwwStr);

            WebResult webResult = JsonUtility.FromJson<WebResult>(wwwStr);

            if (webResult.resultCode == (int)WEB_RESULTCODE.SUCCESS)
            {
                UserRoomData userRoomData = null;
                UserBuffData userBuffData = null;
                RewardResourceData rewardResourceData = null;

                WebResponseData webResponseData = null;

                int i = 0, listSize = 0;

                // Sorts the typed entries by their type field. Entries of any other type are
                // skipped, and if a type repeats, the last entry wins.
                listSize = webResult.responseData.Count;
                for (i = 0; i < listSize; i++)
                {
                    webResponseData = webResult.responseData[i];

                    switch (webResponseData.type)
                    {
                        case "UserRoomData":
                            userRoomData = JsonUtility.FromJson<UserRoomData>(webResponseData.data);
                            break;
                        case "UserBuffData":
                            userBuffData = JsonUtility.FromJson<UserBuffData>(webResponseData.data);
                            break;
                        case "UseResourceData":
                            rewardResourceData = JsonUtility.FromJson<RewardResourceData>(webResponseData.data);
                            break;
                    }
                }

                roomManager.gameRoomDataInfo.userRoomData.CopyUserRoomData(userRoomData);
                // Replaces the user's stored entry for this buff, or appends it if the user had
                // none. When it is appended, buffIndex stays -1, so PanelSetting below plays no
                // UpgradeComplete.
                int buffIndex = GameData.userDataInfo.userBuffDataList.FindIndex(tempData => tempData.id.Equals(userBuffData.id));
                if (buffIndex < 0)
                {
                    GameData.userDataInfo.userBuffDataList.Add(userBuffData);
                }
                else
                {
                    GameData.userDataInfo.userBuffDataList[buffIndex] = userBuffData;
                }

                // Only a gem amount is written back. The server sends the current total, not a
                // change, and the top menu is then told to refresh.
                if (rewardResourceData != null)
                {
                    if (rewardResourceData.resourceType.Equals(REWARD_TYPE.GEM.ToString()))
                    {
                        GameData.userDataInfo.userResourceData.gem = rewardResourceData.currentAmount;
                        TopMenuManager.Instance.UseResource();
                    }
                }
               
                // Clears the room's production state and refreshes the panels with the updated
                // counts, then empties the popup. The buff list must be updated before
                // PanelSetting reads it.
                roomManager.CancelProduction();
                Debug.Log("업그레이드 인덱스 : " + buffIndex);
                PanelSetting(buffIndex);
                ResetPopup();
            }
            else if (webResult.resultCode == (int)WEB_RESULTCODE.SHORTAGE_BALANCE_ERROR)
            {
                PopupManager.Instance.OpenPopup("CheckPopup").GetComponent<CheckPopupManager>()
                    .ShowCheckPopup(REWARD_TYPE.GEM.ToString(), NGUILocalization.GetValue("DNHEG"), TopMenuManager.Instance.GoShopGem);
            }
            else
            {
                string errorMessage = "";
                if (webResult.resultCode == (int)WEB_RESULTCODE.SERVER_RESPONSE_ERROR)
                {
                    errorMessage = NGUILocalization.GetValue("serverResponseError");
                }
                else if (webResult.resultCode == (int)WEB_RESULTCODE.REQ_PARAMETER_ERROR || webResult.resultCode == (int)WEB_RESULTCODE.REQ_METHOD_ERROR)
                {
                    errorMessage = NGUILocalization.GetValue("serverRequestError");
                }

                PopupManager.Instance.OpenPopup("ConfirmPopup").GetComponent<ConfirmPopupManager>()
                    .ShowConfirmPopup(errorMessage);
            }
        }

        /// <summary>
        /// Sends the cancel command for the room's current product, with the same click guard as
        /// the complete request.
        /// </summary>
        private void RequestProduceBuffCancelToWebServer()
        {
            GameData.isCheckWebMessage = true;

            string url = "/room/produceItem";
            List<WebParameter> webParameterList = new List<WebParameter>();
            webParameterList.Add(new WebParameter("cmd", "req_produce_item_cancel"));
            webParameterList.Add(new WebParameter("userId", GameData.userDataInfo.userData.id));
            webParameterList.Add(new WebParameter("roomId", roomManager.gameRoomDataInfo.userRoomData.id));
            webParameterList.Add(new WebParameter("itemId", roomManager.gameRoomDataInfo.userRoomData.productName));

            StartCoroutine(WebManager.Instance.RequestToWebServer(url, webParameterList, CallbackProduceBuffCancelToWebServer));
        }

        private void CallbackProduceBuffCancelToWebServer(string wwwStr)
        {
            GameData.isCheckWebMessage = false;
            Debug.Log(wwwStr);

            WebResult webResult = JsonUtility.FromJson<WebResult>(wwwStr);

            if (webResult.resultCode == (int)WEB_RESULTCODE.SUCCESS)
            {
                // On success the first entry is read as the room's data. The room's production is
                // then cleared and the popup emptied.
                UserRoomData userRoomData = JsonUtility.FromJson<UserRoomData>(webResult.responseData[0].data);

                roomManager.gameRoomDataInfo.userRoomData.CopyUserRoomData(userRoomData);
                roomManager.CancelProduction();
                ResetPopup();
            }
            else
            {
                string errorMessage = "";
                if (webResult.resultCode == (int)WEB_RESULTCODE.SERVER_RESPONSE_ERROR)
                {
                    errorMessage = NGUILocalization.GetValue("serverResponseError");
                }
                else if (webResult.resultCode == (int)WEB_RESULTCODE.REQ_PARAMETER_ERROR || webResult.resultCode == (int)WEB_RESULTCODE.REQ_METHOD_ERROR || webResult.resultCode == (int)WEB_RESULTCODE.SHORTAGE_BALANCE_ERROR)
                {
                    errorMessage = NGUILocalization.GetValue("serverRequestError");
                }

                PopupManager.Instance.OpenPopup("ConfirmPopup").GetComponent<ConfirmPopupManager>()
                    .ShowConfirmPopup(errorMessage);
            }
        }
        #endregion

        /// <summary>
        /// Raises the top menu panel to depth 11 while the popup is shown; OnDisable lowers it
        /// again.
        /// </summary>
        public void OnEnable()
        {
            TopMenuManager.Instance.topUiPanel.depth = 11;
        }
    }
}
