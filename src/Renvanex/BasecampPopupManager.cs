/*
 * Drives the basecamp upgrade popup. PopupSettting takes the room's RoomManager and chooses one of
 * three displays from its production flag and product name: upgrading, finished but not yet
 * claimed, or idle. Button handlers wired in Start send start or end requests to the web server.
 * GameData.isCheckWebMessage then blocks further clicks until the callback clears it. A successful
 * start registers UpgradeBasecamp with TimerManager, so each tick copies the room's timer and
 * progress into this popup until production stops and the completed display is shown. A successful
 * end updates the basecamp data, refreshes the panels and resets the popup.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Renvanex
{
    public class BasecampPopupManager : MonoBehaviour
    {
        /// <summary>
        /// Member order sets the integers that BasecampUpgradeUI relies on. A parsed product name
        /// indexes upgradeParticles by its value, so "HEALTH_POINT" turns on upgradeParticles[1].
        /// CORE_PRODUCE + 1 = 3 is the number of panels it refreshes.
        /// </summary>
        public enum BASECAMP_UPGRADE_TYPE
        {
            ATTACK_POINT,
            HEALTH_POINT,
            CORE_PRODUCE
        }

        public Spine.Unity.SkeletonAnimation basecampSpineObj;
        /// <summary>
        /// One panel per upgrade type. Each handler created in Start captures its own index, and
        /// BasecampUpgradeUI always refreshes indexes 0 to 2, so the array needs at least three
        /// entries.
        /// </summary>
        public BasecampPanel[] basecampUpgradeUis;
        public UIButton closeButton; // 닫기 버튼

        /// <summary>
        /// Indexed by BASECAMP_UPGRADE_TYPE value. One is turned on after an upgrade finishes, and
        /// all are turned off again in OnDisable.
        /// </summary>
        public GameObject[] upgradeParticles;
        public GameObject descriptoinObject; // 설명
        public UIProgressBar uiProgressBar; // 현재 시간
        public UILabel timerLabel; // 타이머 숫자

        /// <summary>
        /// Set true in StartProduciton and false in CompletedProduction and ResetPopup; the timer
        /// tick decides by roomManager.isProduction.
        /// </summary>
        private bool isProduction;
        /// <summary>
        /// Assigned in PopupSettting. Every handler and request reads room data through it, so
        /// PopupSettting must run before any button is used.
        /// </summary>
        private RoomManager roomManager;
        /// <summary>
        /// Captured before an end request is sent. Its callback uses it for BasecampUpgradeUI after
        /// the room data has already been overwritten with the server's copy.
        /// </summary>
        private string productName;
        public UISprite basecampBackgroundSprite;
        public IllustSpine basecampSpine;

        private void Awake()
        {
            // Loads the level table from Resources only when the shared list is null or empty, so
            // later popups reuse the list that is already loaded.
            if (GameData.basecampLevelDataList == null || GameData.basecampLevelDataList.Count == 0)
            {
                GameData.basecampLevelDataList = Resources.Load<BasecampLevelDataList>("BasecampLevelDataList").list;
            }
        }

        public void OnEnable()
        {
            // Raises the top menu panel while this popup is shown; OnDisable puts it back to 9.
            TopMenuManager.Instance.topUiPanel.depth = 11;
            StartCoroutine(SetBasecampDepth());
        }

        /// <summary>
        /// Waits frame by frame until NGUI has given the background sprite a draw call. It then
        /// passes that render queue plus 10 to the illustration spine so it renders after the
        /// background; a queue of 3000 gives 3010.
        /// </summary>
        IEnumerator SetBasecampDepth()
        {
            while (true)
            {
                if (basecampBackgroundSprite.drawCall != null)
                {
                    basecampSpine.SettingIllustSpine(basecampBackgroundSprite.drawCall.renderQueue + 10);
                    break;
                }
                yield return new WaitForEndOfFrame();
            }
        }

        void Start()
        {
            // 닫기 버튼 이벤트
            closeButton.onClick.Add(new EventDelegate(() =>
            {
                // Clicks are ignored while a start or end request is pending, because those
                // request methods set GameData.isCheckWebMessage and only their callbacks clear
                // it.
                if (!GameData.isCheckWebMessage)
                {
                    if (SoundManager.Instance != null) { SoundManager.Instance.EffectSoundPlay("Button"); };
                    PopupManager.Instance.ClosePopup();
                }
            }));

            for (int i = 0; i < basecampUpgradeUis.Length; i++)
            {
                // Copies the loop counter so each lambda refers to its own panel rather than to
                // the final value of i.
                var index = i;
                // 업그레이드 버튼
                basecampUpgradeUis[i].upgradeButton.onClick.Add(new EventDelegate(() =>
                {
                    if (!GameData.isCheckWebMessage)
                    {
                        if (SoundManager.Instance != null) { SoundManager.Instance.EffectSoundPlay("Button"); };
                        // This is a local check against the panel's cost before asking the server.
                        // The server can still refuse with code 5, which the callback handles.
                        if (GameData.userDataInfo.userResourceData.coin < basecampUpgradeUis[index].upgradeCost)
                        {
                            PopupManager.Instance.OpenPopup("CheckPopup").GetComponent<CheckPopupManager>().ShowCheckPopup("COIN", NGUILocalization.GetValue("DNHECTU"), TopMenuManager.Instance.GoShopCoin);
                            return;
                        }
                        RequestUpgradeBasecampStartToWebServer(basecampUpgradeUis[index].basecampType.ToString());
                    }
                }));

                // 즉시 완료 버튼
                basecampUpgradeUis[i].immediatelyButton.onClick.Add(new EventDelegate(() =>
                {
                    if (!GameData.isCheckWebMessage)
                    {
                        if (SoundManager.Instance != null) { SoundManager.Instance.EffectSoundPlay("Button"); };

                        // The gem price is recomputed from the room's remaining time at click
                        // time. It uses the same call that UpgradeBasecamp uses to update the
                        // price shown on each tick.
                        if (GameData.userDataInfo.userResourceData.gem < CommonUtility.GemForRemainderTime(roomManager.remainTime))
                        {
                            PopupManager.Instance.OpenPopup("CheckPopup").GetComponent<CheckPopupManager>().ShowCheckPopup("GEM", NGUILocalization.GetValue("DNHEG"), TopMenuManager.Instance.GoShopGem);
                            return;
                        }

                        Debug.Log("즉시 완료 버튼");
                        // Pays with gems; the complete button sends "TIME" as the cost type
                        // instead.
                        RequestUpgradeBasecampEndToWebServer(REWARD_TYPE.GEM.ToString());
                    }
                }));


                // 완료 버튼
                basecampUpgradeUis[i].completeButton.onClick.Add(new EventDelegate(() =>
                {
                    if (!GameData.isCheckWebMessage)
                    {
                        if (SoundManager.Instance != null) { SoundManager.Instance.EffectSoundPlay("Button"); };
                        Debug.Log("완료 버튼");
                        RequestUpgradeBasecampEndToWebServer("TIME");
                    }
                }));
            }

            // 거실 스파인 애니
            basecampSpineObj.AnimationState.SetAnimation(0, "upgrade", true);
        }
       
        /// <summary>
        /// Entry point once the popup is opened for a room: it stores the room manager, refreshes
        /// the panels, then picks the display. Example: with isProduction false and productName
        /// "ATTACK_POINT", the upgrade has finished but is unclaimed. The room's last timer text
        /// and bar value are copied and the completed display is shown. A null or empty name gives
        /// the idle display.
        /// </summary>
        public void PopupSettting(RoomManager roomMnanager)
        {
            basecampSpineObj.AnimationState.SetAnimation(0, "upgrade", true);
            roomManager = roomMnanager;
            BasecampUpgradeUI();
            if (roomManager.isProduction)
            {
                StartProduciton();
            }
            else if (roomMnanager.gameRoomDataInfo.userRoomData.productName != null && !"".Equals(roomMnanager.gameRoomDataInfo.userRoomData.productName))
            {
                timerLabel.text = roomMnanager.upgradeProgressBarTimeLabel.text;
                uiProgressBar.value = roomMnanager.upgradeProgressBar.value;
                CompletedProduction();
            }
            else
            {
                ResetPopup();
            }
        }
       

        /// <summary>
        /// Called with no argument while configuring, and with the finished product name after an
        /// end request. A non-blank name is parsed to the enum, and the particle at its value is
        /// switched on. A name that is not an enum member makes Enum.Parse throw before the panels
        /// are refreshed.
        /// </summary>
        public void BasecampUpgradeUI(string productName = "")
        {
            if (!string.IsNullOrWhiteSpace(productName))
            {
                upgradeParticles[Convert.ToInt32((BASECAMP_UPGRADE_TYPE)Enum.Parse(typeof(BASECAMP_UPGRADE_TYPE), productName))].SetActive(true);
            }

            for (int i = 0; i < (int)BASECAMP_UPGRADE_TYPE.CORE_PRODUCE + 1; i++)
            {
                // Each panel gets the room level and its own index. The bound is fixed at three,
                // not basecampUpgradeUis.Length.
                basecampUpgradeUis[i].Setting(roomManager.gameRoomDataInfo.userRoomData.level, i);
            }
        }

        /// <summary>
        /// Shows the timer and bar in place of the description. The panel whose type name equals
        /// the room's productName goes into its upgrading state, and the rest are disabled. It then
        /// registers the tick and runs it once immediately, so current values appear without
        /// waiting for the first timer call.
        /// </summary>
        public void StartProduciton()
        {
            descriptoinObject.gameObject.SetActive(false);
            timerLabel.gameObject.SetActive(true);
            uiProgressBar.gameObject.SetActive(true);

            for (int i = 0; i < basecampUpgradeUis.Length; i++)
            {
                if (basecampUpgradeUis[i].basecampType.ToString().Equals(roomManager.gameRoomDataInfo.userRoomData.productName))
                {
                    basecampUpgradeUis[i].StartUpgrade();
                }
                else
                {
                    basecampUpgradeUis[i].DisableButton();
                }
            }

            isProduction = true;
            // Kept in a field so that OnDisable, ResetPopup and the tick itself can unregister the
            // same delegate that was added here.
            upgradeBasecamp = UpgradeBasecamp;
            TimerManager.AddTimerAction(upgradeBasecamp);
            upgradeBasecamp();
        }

        private Action upgradeBasecamp;
        /// <summary>
        /// Timer tick. While the room is producing, it copies the room's own timer label and
        /// progress value, then updates the matching panel's gem price from the remaining time. On
        /// the first tick that sees production ended, it unregisters itself and switches to the
        /// completed display.
        /// </summary>
        public void UpgradeBasecamp()
        {
            if (roomManager.isProduction)
            {
                timerLabel.text = roomManager.upgradeProgressBarTimeLabel.text;
                uiProgressBar.value = roomManager.upgradeProgressBar.value;
                for (int i = 0; i < basecampUpgradeUis.Length; i++)
                {
                    if (basecampUpgradeUis[i].basecampType.ToString().Equals(roomManager.gameRoomDataInfo.userRoomData.productName))
                    {
                        basecampUpgradeUis[i].UpgradingBaseCamp(CommonUtility.GemForRemainderTime(roomManager.remainTime));
                    }
                }
            }
            else
            {
                TimerManager.RemoveAction(upgradeBasecamp);
                CompletedProduction();
            }
        }

        private void OnDisable()
        {
            // Undoes OnEnable's depth change and detaches the tick, so a closed popup stops
            // following the timer. The particles are hidden so the next opening starts without
            // them.
            TopMenuManager.Instance.topUiPanel.depth = 9;
            TimerManager.RemoveAction(upgradeBasecamp);
            for (int i = 0; i < upgradeParticles.Length; i++)
            {
                upgradeParticles[i].SetActive(false);
            }
        }

        /// <summary>
        /// Completed display: the timer label shows the localized "complete" text while the bar
        /// keeps its last value. Only the matching panel gets CompletedUpdate, and the others are
        /// disabled. TimerManager is not touched here, so callers that registered the tick remove
        /// it themselves, as UpgradeBasecamp does.
        /// </summary>
        public void CompletedProduction()
        {
            descriptoinObject.gameObject.SetActive(false);
            timerLabel.gameObject.SetActive(true);
            timerLabel.text = NGUILocalization.GetValue("complete");
            uiProgressBar.gameObject.SetActive(true);

            for (int i = 0; i < basecampUpgradeUis.Length; i++)
            {
                if (basecampUpgradeUis[i].basecampType.ToString().Equals(roomManager.gameRoomDataInfo.userRoomData.productName))
                {
                    basecampUpgradeUis[i].CompletedUpdate();
                }
                else
                {
                    basecampUpgradeUis[i].DisableButton();
                }
            }

            isProduction = false;
        }

        public void ResetPopup()
        {
            // Idle display: detaches the tick and shows the description instead of the timer and
            // bar. The panels keep whatever BasecampUpgradeUI last set.
            TimerManager.RemoveAction(upgradeBasecamp);

            descriptoinObject.gameObject.SetActive(true);
            timerLabel.gameObject.SetActive(false);
            uiProgressBar.gameObject.SetActive(false);

            isProduction = false;
        }


        /// <summary>
        /// 업그레이드시작
        /// </summary>
        /// <param name="upgradeType">HP, ATK or CoreProduce(timer)</param>
        private void RequestUpgradeBasecampStartToWebServer(string upgradeType)
        {
            // A null or empty type only logs a warning; nothing is sent and the busy flag stays
            // clear.
            if (string.IsNullOrEmpty(upgradeType))
            {
                Debug.LogWarning("업그레이드 타입 X");
                return;
            }

            // Set before sending so every button handler ignores clicks until the callback clears
            // it.
            GameData.isCheckWebMessage = true;

            string url = "/room/upgradeBasecamp";
            List<WebParameter> parameterList = new List<WebParameter>()
            {
                new WebParameter("cmd", "req_upgrade_basecamp_start"),
                new WebParameter("userId", GameData.userDataInfo.userData.id),
                new WebParameter("roomId", roomManager.gameRoomDataInfo.userRoomData.id),
                new WebParameter("upgradeType", upgradeType)
            };

            StartCoroutine(WebManager.Instance.RequestToWebServer(url, parameterList, CallbackUpgradeBasecampStartToWebServer));
        }

        /// <summary>
        /// Clears the busy flag first, so clicks are accepted again whatever the result. Code 1 is
        /// success and code 5 is shown as a coin shortage. Codes 2, 3, 4 and 6 map to localized
        /// messages, and any other code opens the confirm popup with an empty message.
        /// </summary>
        private void CallbackUpgradeBasecampStartToWebServer(string wwwStr)
        {
            GameData.isCheckWebMessage = false;
            Debug.Log(wwwStr);

            WebResult webResult = JsonUtility.FromJson<WebResult>(wwwStr);

            if (webResult.resultCode == 1)
            {
                UserRoomData tempUserRoomData = null;
                RewardResourceData tempRewardResourceData = null;

                WebResponseData webResponseData;
                int i = 0, j = webResult.responseData.Count;

                // Response entries are picked out by their type name. Only the room data and the
                // "UseResourceData" entry are read, other types are skipped, and a later entry of
                // the same type overwrites an earlier one.
                for (i = 0; i < j; i++)
                {
                    webResponseData = webResult.responseData[i];

                    switch (webResponseData.type)
                    {
                        case nameof(UserRoomData):
                            tempUserRoomData = JsonUtility.FromJson<UserRoomData>(webResponseData.data);
                            break;

                        case "UseResourceData":
                            tempRewardResourceData = JsonUtility.FromJson<RewardResourceData>(webResponseData.data);
                            break;

                        default:
                            break;
                    }
                }

                // The room data is updated first so that ProductionStart, and then
                // StartProduciton's match against productName, use the server's values.
                roomManager.gameRoomDataInfo.userRoomData.CopyUserRoomData(tempUserRoomData);
                roomManager.ProductionStart();

                // Only a coin payment updates the local coin total and the top bar; other resource
                // types leave the totals as they are.
                if (tempRewardResourceData.resourceType.Equals(REWARD_TYPE.COIN.ToString()))
                {
                    GameData.userDataInfo.userResourceData.coin = tempRewardResourceData.currentAmount;
                    TopMenuManager.Instance.UseResource();
                }

                StartProduciton();
            }
            else if (webResult.resultCode == 5)
            {
                //코인 부족
                PopupManager.Instance.OpenPopup("CheckPopup").GetComponent<CheckPopupManager>().ShowCheckPopup("COIN", NGUILocalization.GetValue("DNHECTU"), TopMenuManager.Instance.GoShopCoin);
            }
            else
            {
                string errorMsg = "";
                switch (webResult.resultCode)
                {
                    case 2:
                        errorMsg = NGUILocalization.GetValue("serverResponseError"); //서버에 논리적인오류"
                        break;
                    case 3:
                    case 4:
                        errorMsg = NGUILocalization.GetValue("serverRequestError"); //서버 요청 에러
                        break;
                    case 6:
                        errorMsg = NGUILocalization.GetValue("upgradeMaxNotice");
                        break;
                    default: break;
                }

                PopupManager.Instance.OpenPopup("ConfirmPopup").GetComponent<ConfirmPopupManager>().ShowConfirmPopup(errorMsg);
            }
        }


        /// <summary>
        /// 업그레이드 종료 - 완료버튼 or 즉시완료버튼 
        /// </summary>
        private void RequestUpgradeBasecampEndToWebServer(string costType)
        {
            if (string.IsNullOrEmpty(costType))
            {
                Debug.LogWarning("비용종류 X");
                return;
            }

            GameData.isCheckWebMessage = true;

            // Saved here because the callback overwrites the room data before it needs this name
            // for the particle.
            productName = roomManager.gameRoomDataInfo.userRoomData.productName;

            string url = "/room/upgradeBasecamp";
            List<WebParameter> parameterList = new List<WebParameter>()
            {
                new WebParameter("cmd", "req_upgrade_basecamp_end"),
                new WebParameter("userId", GameData.userDataInfo.userData.id),
                new WebParameter("roomId", roomManager.gameRoomDataInfo.userRoomData.id),
                new WebParameter("upgradeType", roomManager.gameRoomDataInfo.userRoomData.productName),
                new WebParameter("costType", costType),
            };

            StartCoroutine(WebManager.Instance.RequestToWebServer(url, parameterList, CallbackUpgradeBasecampEndToWebServer));
        }

        /// <summary>
        /// On success, the room data is replaced and production is cancelled on the room manager. A
        /// gem payment updates the gem total and top bar. The returned basecamp data becomes the
        /// global copy, the finished type's particle is shown, and the popup returns to the idle
        /// display. Code 5 is shown as a gem shortage.
        /// </summary>
        private void CallbackUpgradeBasecampEndToWebServer(string wwwStr)
        {
            GameData.isCheckWebMessage = false;
            Debug.Log(wwwStr);

            WebResult webResult = JsonUtility.FromJson<WebResult>(wwwStr);

            if (webResult.resultCode == 1)
            {
                UserRoomData tempUserRoomData = null;
                RewardResourceData tempRewardResourceData = null;
                UserBasecampData tempUserBasecampData = null;

                WebResponseData webResponseData;
                int i = 0, j = webResult.responseData.Count;

                for (i = 0; i < j; i++)
                {
                    webResponseData = webResult.responseData[i];

                    switch (webResponseData.type)
                    {
                        case nameof(UserRoomData):
                            tempUserRoomData = JsonUtility.FromJson<UserRoomData>(webResponseData.data);
                            break;

                        case "UseResourceData":
                            tempRewardResourceData = JsonUtility.FromJson<RewardResourceData>(webResponseData.data);
                            break;

                        case nameof(UserBasecampData):
                            tempUserBasecampData = JsonUtility.FromJson<UserBasecampData>(webResponseData.data);
                            break;

                        default:
                            break;
                    }
                }

                roomManager.gameRoomDataInfo.userRoomData.CopyUserRoomData(tempUserRoomData);
                roomManager.CancelProduction();

                // The resource entry is optional here; when it is absent, the totals are left
                // unchanged.
                if (tempRewardResourceData != null)
                {
                    if (tempRewardResourceData.resourceType.Equals(REWARD_TYPE.GEM.ToString()))
                    {
                        GameData.userDataInfo.userResourceData.gem = tempRewardResourceData.currentAmount;

                        //상단바 코인, 다이아 정보 업데이트
                        TopMenuManager.Instance.UseResource();
                    }
                }

                //시설 및 베이스캠프 레벨 정보 전역변수에 반영
                GameData.userDataInfo.userBasecampData = tempUserBasecampData;
                //업그레이드 후 UI표시 변경 ("완료됨"문구 표시는 여기서)
                BasecampUpgradeUI(productName);
                //베이스캠프 업그레이드 팝업 타이머삭제 ...기타등등
                ResetPopup();
            }
            else if (webResult.resultCode == 5)
            {
                //다이아 부족
                PopupManager.Instance.OpenPopup("CheckPopup").GetComponent<CheckPopupManager>().ShowCheckPopup("GEM", NGUILocalization.GetValue("DNHEG"), TopMenuManager.Instance.GoShopGem);
            }
            else
            {
                string errorMsg = "";
                switch (webResult.resultCode)
                {
                    case 2:
                        errorMsg = NGUILocalization.GetValue("serverResponseError"); //서버에 논리적인오류"
                        break;
                    case 3:
                    case 4:
                        errorMsg = NGUILocalization.GetValue("serverRequestError"); //서버 요청 에러
                        break;
                    default: break;
                }

                PopupManager.Instance.OpenPopup("ConfirmPopup").GetComponent<ConfirmPopupManager>().ShowConfirmPopup(errorMsg);
            }
        }

        /// <summary>
        /// 업그레이드 취소
        /// </summary>
        private void RequestUpgradeBasecampCancelToWebServer()
        {
            string url = "/room/upgradeBasecamp";
            List<WebParameter> parameterList = new List<WebParameter>()
            {
                new WebParameter("cmd", "req_upgrade_basecamp_cancel"),
                new WebParameter("userId", GameData.userDataInfo.userData.id),
                new WebParameter("roomId", roomManager.gameRoomDataInfo.userRoomData.id),
                new WebParameter("upgradeType", roomManager.gameRoomDataInfo.userRoomData.productName),
            };

            StartCoroutine(WebManager.Instance.RequestToWebServer(url, parameterList, CallbackUpgradeBasecampCancelToWebServer));
        }

        private void CallbackUpgradeBasecampCancelToWebServer(string wwwStr)
        {
            Debug.Log(wwwStr);

            WebResult webResult = JsonUtility.FromJson<WebResult>(wwwStr);

            if (webResult.resultCode == 1)
            {
                // Reads only the first response entry as room data, without checking its type.
                UserRoomData userRoomData = JsonUtility.FromJson<UserRoomData>(webResult.responseData[0].data);
                roomManager.gameRoomDataInfo.userRoomData.CopyUserRoomData(userRoomData);
            }
            else
            {
                // In this callback, code 5 counts as a request error rather than as a shortage.
                string errorMsg = "";
                switch (webResult.resultCode)
                {
                    case 2:
                        errorMsg = NGUILocalization.GetValue("serverResponseError"); //서버에 논리적인오류"
                        break;
                    case 3:
                    case 4:
                    case 5:
                        errorMsg = NGUILocalization.GetValue("serverRequestError"); //서버 요청 에러
                        break;
                    default: break;
                }

                PopupManager.Instance.OpenPopup("ConfirmPopup").GetComponent<ConfirmPopupManager>().ShowConfirmPopup(errorMsg);
            }
        }
    }
}
