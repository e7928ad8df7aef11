/*
 * Plays rewarded video ads through Unity Ads or, when no Unity ad is ready, through Google Mobile
 * Ads, and turns a completed view into a reward. A caller passes a reward type and an optional
 * callback to SettingData, which stores both in fields that every later step reads. Both
 * completion paths end in AdRewardReceiveProcessing. The four resource types go to the web server,
 * whose reply updates cards, resources and ad reset timers in GameData before the callback runs;
 * any other type runs the callback at once. Awake must run before SettingData, since it
 * initializes both SDKs and preloads the first Google ad.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Advertisements;
using GoogleMobileAds.Api;
using System;
using UnityEngine.Purchasing;

using Renvanex;

public class AdManager : MonoBehaviour
{

    /// <summary>
    /// Cached singleton, filled lazily by Instance; Awake does not set it.
    /// </summary>
    static AdManager instance;


    /// <summary>
    /// Resolves the singleton in three steps: the cached field, then any AdManager already in the
    /// scene, then a new GameObject named AdManager. AddComponent runs the new component's Awake at
    /// once, so both SDKs are set up on that first access.
    /// </summary>
    public static AdManager Instance
    {
        get
        {

            if (instance == null)
            {

                instance = FindObjectOfType<AdManager>();

                if (instance == null)
                {
                    var adManager = new GameObject() { name = "AdManager" };

                    // Only an object created here survives scene loads; an AdManager found in the
                    // scene keeps its normal lifetime.
                    DontDestroyOnLoad(adManager);

                    instance = adManager.AddComponent<AdManager>();

                }

            }

            if (instance == null)
            {
                Debug.Log("AdManager가 붙은 Object가 없음");
            }

            return instance;

        }

    }

    private const string placementId = "rewardedVideo";

    /// <summary>
    /// Shared Google rewarded-video object. Handlers are attached once in Awake and removed in
    /// OnDestroy, and a new ad is loaded after each close.
    /// </summary>
    private RewardBasedVideoAd rewardBasedVideo;

    /// <summary>
    /// Reward context set by SettingData and read when a view completes. A second SettingData call
    /// before the first ad finishes replaces both this and rewardType.
    /// </summary>
    private Action callbackAction;
    string rewardType = string.Empty;

    /// <summary>
    /// Initializes Unity Ads with test mode on (the second argument), initializes Google Mobile
    /// Ads, wires the rewarded-video events and starts the first Google load.
    /// </summary>
    void Awake()
    {
        var gameId = string.Empty;
        var appId = string.Empty;

        gameId = "YOUR_UNITY_ADS_GAME_ID";
        appId = "YOUR_ADMOB_APP_ID";

        // Stops before any SDK setup when either id is empty, leaving rewardBasedVideo null and no
        // Google ad loaded.
        if (string.IsNullOrEmpty(gameId) || string.IsNullOrEmpty(appId))
        {
            Debug.Log("지원하지 않는 OS이거나 gameId, appId가 누락되어 있음! / " + "gameId = " + gameId + " / appId = " + appId);
            return;
        }

        // Unity Ads is initialized only where it reports support; Google Mobile Ads is set up in
        // either case.
        if (Advertisement.isSupported)
        {
            Advertisement.Initialize(gameId, true);
        }

        // Initialize the Google Mobile Ads SDK.
        MobileAds.Initialize(appId);

        // Get singleton reward based video ad reference.
        this.rewardBasedVideo = RewardBasedVideoAd.Instance;

        // RewardBasedVideoAd is a singleton, so handlers should only be registered once.
        this.rewardBasedVideo.OnAdLoaded += HandleRewardBasedVideoLoaded;
        this.rewardBasedVideo.OnAdFailedToLoad += HandleRewardBasedVideoFailedToLoad;
        this.rewardBasedVideo.OnAdOpening += HandleRewardBasedVideoOpened;
        this.rewardBasedVideo.OnAdStarted += HandleRewardBasedVideoStarted;
        this.rewardBasedVideo.OnAdRewarded += HandleRewardBasedVideoRewarded;
        this.rewardBasedVideo.OnAdClosed += HandleRewardBasedVideoClosed;
        this.rewardBasedVideo.OnAdLeavingApplication += HandleRewardBasedVideoLeftApplication;

        // Preloads a Google ad so UserOptToWatchAd has one to show; later loads come from
        // HandleRewardBasedVideoClosed.
        RequestRewardBasedVideo();
    }

    /// <summary>
    /// Detaches every handler attached in Awake from the SDK singleton, so a destroyed AdManager is
    /// no longer called back.
    /// </summary>
    private void OnDestroy()
    {
        this.rewardBasedVideo.OnAdLoaded -= HandleRewardBasedVideoLoaded;
        this.rewardBasedVideo.OnAdFailedToLoad -= HandleRewardBasedVideoFailedToLoad;
        this.rewardBasedVideo.OnAdOpening -= HandleRewardBasedVideoOpened;
        this.rewardBasedVideo.OnAdStarted -= HandleRewardBasedVideoStarted;
        this.rewardBasedVideo.OnAdRewarded -= HandleRewardBasedVideoRewarded;
        this.rewardBasedVideo.OnAdClosed -= HandleRewardBasedVideoClosed;
        this.rewardBasedVideo.OnAdLeavingApplication -= HandleRewardBasedVideoLeftApplication;
    }

    /// <summary>광고 시청 시, 보상하기위해서 사용되는 보상 타입 전달 매개변수 처리</summary>
    /// <param name="_rewardType">보상 타입</param>
    /// <param name="action">광고 시청 완료 후, 보상에 대한 처리 로직 함수</param>
    public void SettingData(string _rewardType = "", Action action = null)
    {
        // An empty reward type ends the request: no ad is shown and the callback is not stored.
        if (string.IsNullOrEmpty(_rewardType))
        {
            return;
        }

        rewardType = _rewardType;
        // Upper-casing lets mixed-case input match the enum names, e.g. "gem" becomes "GEM", which
        // equals REWARD_TYPE.GEM.ToString().
        rewardType = rewardType.ToUpper();
        callbackAction = action;

        // Unity Ads is preferred whenever it reports an ad ready; otherwise the preloaded Google
        // ad is tried.
        if (Advertisement.IsReady())
        {
            Debug.Log("유니티 광고");
            ShowAd();
        }
        else
        {
            Debug.Log("구글 광고");
            UserOptToWatchAd();
        }
    }

    #region 유니티 광고
    /// <summary>
    /// Shows the rewarded placement; the outcome arrives asynchronously in HandleShowResult.
    /// </summary>
    void ShowAd()
    {
        ShowOptions options = new ShowOptions();
        options.resultCallback = HandleShowResult;
        Advertisement.Show(placementId, options);
    }

    /// <summary>
    /// Only a finished view grants the reward. Skipped and failed views open a confirm popup, and
    /// the stored callback is not called.
    /// </summary>
    void HandleShowResult(ShowResult result)
    {
        if (result == ShowResult.Finished)
        {
            Debug.Log("동영상 시청에 대한 보상");
            AdRewardReceiveProcessing();
        }
        else if (result == ShowResult.Skipped)
        {
            Debug.LogWarning("동영상 스킵");
            PopupManager.Instance.OpenPopup("ConfirmPopup").GetComponent<ConfirmPopupManager>().ShowConfirmPopup("광고 스킵");
        }
        else if (result == ShowResult.Failed)
        {
            Debug.LogError("동영상 읽기 실패");
            PopupManager.Instance.OpenPopup("ConfirmPopup").GetComponent<ConfirmPopupManager>().ShowConfirmPopup("광고 가져오기 실패");
        }
    }
    #endregion

    #region 구글 광고
    /// <summary>
    /// If the Google ad has not finished loading, nothing happens: no popup and no callback, so the
    /// caller gets no signal.
    /// </summary>
    private void UserOptToWatchAd()
    {
        if (rewardBasedVideo.IsLoaded())
        {
            rewardBasedVideo.Show();
        }
    }

    /// <summary>
    /// Starts an asynchronous load with an empty request; success or failure arrives through the
    /// OnAdLoaded and OnAdFailedToLoad handlers, which only log.
    /// </summary>
    private void RequestRewardBasedVideo()
    {
        string adUnitId = "YOUR_ADMOB_REWARDED_AD_UNIT_ID";


        // create an empty ad request
        AdRequest request = new AdRequest.Builder().Build();

        // Load the rewarded video ad with the request.
        this.rewardBasedVideo.LoadAd(request, adUnitId);
    }

    #region 광고 시청 완료 후, 구글 자체적인 보상 발송 이벤트
    public void HandleRewardBasedVideoLoaded(object sender, EventArgs args)
    {
        Debug.Log("HandleRewardBasedVideoLoaded event received");
    }

    public void HandleRewardBasedVideoFailedToLoad(object sender, AdFailedToLoadEventArgs args)
    {
        Debug.Log("HandleRewardBasedVideoFailedToLoad event received with message: " + args.Message);
    }


    public void HandleRewardBasedVideoOpened(object sender, EventArgs args)
    {
        Debug.Log("HandleRewardBasedVideoOpened event received");
    }

    public void HandleRewardBasedVideoStarted(object sender, EventArgs args)
    {
        Debug.Log("HandleRewardBasedVideoStarted event received");
    }

    /// <summary>
    /// Reloads after every close, rewarded or not, so the next SettingData call can find a loaded
    /// ad.
    /// </summary>
    public void HandleRewardBasedVideoClosed(object sender, EventArgs args)
    {
        Debug.Log("HandleRewardBasedVideoClosed event received");
        RequestRewardBasedVideo();
    }

    /// <summary>
    /// The SDK's own reward type and amount are only logged; what is granted depends on the stored
    /// rewardType.
    /// </summary>
    public void HandleRewardBasedVideoRewarded(object sender, Reward args)
    {
        string type = args.Type;
        double amount = args.Amount;
        Debug.Log("HandleRewardBasedVideoRewarded event received for " + amount.ToString() + " " + type);

        AdRewardReceiveProcessing();
    }

    public void HandleRewardBasedVideoLeftApplication(object sender, EventArgs args)
    {
        Debug.Log("HandleRewardBasedVideoLeftApplication event received");
    }
    #endregion
    #endregion

    /// <summary>광고시청 보상을 받기위한 로직 처리</summary>
    private void AdRewardReceiveProcessing()
    {
        // CUBE, GEM, COIN and ENERGY are granted by the server, and their callback runs only after
        // a successful reply. Any other type, such as a caller-defined one, counts as a local
        // reward and runs the callback immediately.
        if (rewardType.Equals(REWARD_TYPE.CUBE.ToString()) ||
            rewardType.Equals(REWARD_TYPE.GEM.ToString()) ||
            rewardType.Equals(REWARD_TYPE.COIN.ToString()) ||
            rewardType.Equals(REWARD_TYPE.ENERGY.ToString()))
        {
            RequestReceiveAdRewardToWebServer();
        }
        else
        {
            if (callbackAction != null)
            {
                callbackAction();
            }
        }
    }

    /// <summary>광고 보상 받기 위해 웹서버에 요청하기</summary>
    private void RequestReceiveAdRewardToWebServer()
    {
        // Raised for the duration of the request; CallbackReceiveAdRewardToWebServer clears it as
        // its first step.
        GameData.isCheckWebMessage = true;

        string url = "/advertisement/reward";
        List<WebParameter> paramList = new List<WebParameter>();
        paramList.Add(new WebParameter("cmd", "req_process_ad_reward"));
        paramList.Add(new WebParameter("userId", GameData.userDataInfo.userData.id));
        paramList.Add(new WebParameter("rewardType", rewardType));

        // The request coroutine runs on this component, so destroying the AdManager stops it
        // before the reply is handled.
        StartCoroutine(WebManager.Instance.RequestToWebServer(url, paramList, CallbackReceiveAdRewardToWebServer));
    }

    /// <summary>보상 받기 웹서버 요청에 대한 응답 처리</summary>
    private void CallbackReceiveAdRewardToWebServer(string wwwStr)
    {
        GameData.isCheckWebMessage = false;

        Debug.LogWarning(wwwStr);

        // resultCode 1 means success; any other code skips every update below and opens an error
        // popup.
        WebResult webResult = JsonUtility.FromJson<WebResult>(wwwStr);

        if (webResult.resultCode == 1)
        {
            List<CardData> cardOpenDataList = null;

            List<UserCardData> userCardList = null;
            List<UserCardData> userNewCardList = null;
            RewardResourceData rewardResourceData = null;
            TimerData adResetTimerData = null;

            WebResponseData webData = null;
            int loopCount = 0;
            int i = 0;

            loopCount = webResult.responseData.Count;

            // Each response entry carries a type tag and a JSON payload. Unknown tags are ignored,
            // and a repeated tag overwrites the earlier parse.
            for (i = 0; i < loopCount; i++)
            {
                webData = webResult.responseData[i];

                if (webData.type == "CubeOpenResultDataList")
                {
                    cardOpenDataList = JsonHelper.FromJson<CardData>(webData.data);
                }
                else if (webData.type == "UserCardDataList")
                {
                    userCardList = JsonHelper.FromJson<UserCardData>(webData.data);
                }
                else if (webData.type == "UserNewCardDataList")
                {
                    userNewCardList = JsonHelper.FromJson<UserCardData>(webData.data);
                }
                else if (webData.type == "GetResourceData")
                {
                    rewardResourceData = JsonUtility.FromJson<RewardResourceData>(webData.data);
                }
                else if (webData.type == "AdResetTimerData")
                {
                    adResetTimerData = JsonUtility.FromJson<TimerData>(webData.data);
                }
            }

            //유저 카드 리스트 업데이트
            if (userCardList != null)
            {
                int findCardIndex = -1;

                UserCardData userCardData = null;

                loopCount = userCardList.Count;

                for (i = 0; i < loopCount; i++)
                {
                    userCardData = userCardList[i];

                    // Cards are upserted by id: an existing card is replaced and a new one is
                    // appended; the card's info entry then holds the same data.
                    findCardIndex = GameData.userDataInfo.userCardDataList.FindIndex(tempData => tempData.id.Equals(userCardData.id));

                    if (findCardIndex >= 0)
                    {
                        GameData.userDataInfo.userCardDataList[findCardIndex] = userCardData;
                    }
                    else
                    {
                        GameData.userDataInfo.userCardDataList.Add(userCardData);
                    }
                    GameData.gameCardDataInfoList.Find(tempData => tempData.cardData.id.Equals(userCardData.id)).userCardData = userCardData;
                }

                // The cube-opening effect starts only when a user card list came back, and it
                // receives the opened and new cards parsed above.
                CubeOpenEffect.Instance.Setting("box_un", cardOpenDataList, userNewCardList);
            }

            if (rewardResourceData != null)
            {
                // currentAmount is the new total, not a delta. It replaces the stored value, and
                // only that resource's top-menu display is refreshed. CUBE or any other type
                // changes nothing here.
                if (rewardResourceData.resourceType.Equals(REWARD_TYPE.ENERGY.ToString()))
                {
                    GameData.userDataInfo.userResourceData.energy = rewardResourceData.currentAmount;
                    TopMenuManager.Instance.GetEnergy();
                }
                else if (rewardResourceData.resourceType.Equals(REWARD_TYPE.COIN.ToString()))
                {
                    GameData.userDataInfo.userResourceData.coin = rewardResourceData.currentAmount;
                    TopMenuManager.Instance.GetCoin();
                }
                else if (rewardResourceData.resourceType.Equals(REWARD_TYPE.GEM.ToString()))
                {
                    GameData.userDataInfo.userResourceData.gem = rewardResourceData.currentAmount;
                    TopMenuManager.Instance.GetGem();
                }
            }

            //광고 리셋 시간
            if (adResetTimerData != null)
            {
                // Ad reset timers are upserted by timerId, the same way the cards are upserted by
                // id.
                var index = GameData.adResetTimeDataList.FindIndex(tempData => tempData.timerId.Equals(adResetTimerData.timerId));
                if (index >= 0)
                {
                    GameData.adResetTimeDataList[index] = adResetTimerData;
                }
                else
                {
                    GameData.adResetTimeDataList.Add(adResetTimerData);
                }
            }


            //정상 보상 후, callbackAction 값이 있으면 보상에 대한 호출 처리
            if (callbackAction != null)
            {
                // The callback runs last, after every GameData update, so it sees the new values.
                callbackAction();
            }
        }
        else
        {
            string errorStr = string.Empty;

            // Code 2 maps to a server-response message and codes 3 and 4 to a request message. Any
            // other failing code leaves errorStr empty, so the popup opens without text.
            switch (webResult.resultCode)
            {
                case 2:
                    errorStr = NGUILocalization.GetValue("serverResponseError");
                    break;

                case 3:
                case 4:

                    errorStr = NGUILocalization.GetValue("serverRequestError");
                    break;

            }

            PopupManager.Instance.OpenPopup("ConfirmPopup").GetComponent<ConfirmPopupManager>().ShowConfirmPopup(errorStr);
        }
    }
}
