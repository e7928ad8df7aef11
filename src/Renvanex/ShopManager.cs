/*
 * Runs the shop screen. On Awake it either fetches the shop catalogs and ad reset timers from the
 * web server, retrying up to five times, or, with no WebManager, uses what GameData already holds.
 * InitUI then sorts the catalogs by price, initializes the market or MyCard payment path, fills
 * the gem, cube, coin and energy panels and attaches a click handler to each. Cube, coin and
 * energy purchases check local balances, then go through RequestShopItemBuyToWebServer, whose
 * callbacks write server-reported balances and cards back into GameData.
 * GameData.isCheckWebMessage is set while a request is outstanding, and the cube and coin buttons
 * ignore clicks while it is set.
 */
using CodeStage.AntiCheat.Storage;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SocialPlatforms.GameCenter;
using UnityEngine.UI;
using static MyCardPayManager;

namespace Renvanex
{
    public class ShopManager : MonoBehaviour
    {
        public UIButton[] tabButtons;
        public UIButton backButton;
        /// <summary>
        /// Must hold at least as many panels as GameData.shopGemDataList has entries, because
        /// InitUI walks the data list's count and indexes these panels with it.
        /// </summary>
        public ShopGemPanel[] gemPanels;
        /// <summary>
        /// Walked by panel count, so GameData.cubeDataList needs at least this many entries; slot 0
        /// is the advertisement slot.
        /// </summary>
        public ShopCubePanel[] cubePanels;
        /// <summary>
        /// Like cubePanels, these are walked by panel count and each one reads the entry at the
        /// same index of its price-sorted data list.
        /// </summary>
        public ShopPanel[] shopCoinPanels;
        public ShopPanel[] shopEnergyPanels;

        public UIToggle[] uIToggles;

        /// <summary>
        /// Counts consecutive shop data requests; RequestShopDataToWebServer stops after five, and
        /// a successful response resets it to zero.
        /// </summary>
        private int shopDataTryCount;

        private static ShopManager instance = null;
        public static ShopManager Instance
        {
            get
            {
                // Unity's overloaded bool test treats a destroyed ShopManager as missing, so the
                // scene is searched again instead of returning the stale reference.
                if (!instance)
                {
                    // The found instance is cached; when none exists the getter logs a message and
                    // returns null, searching again on every access.
                    instance = FindObjectOfType(typeof(ShopManager)) as ShopManager;

                    if (instance == null)
                    {
                        Debug.Log("ShopManager 찾을 수 없음");
                    }
                }
                return instance;
            }
        }

        void Awake()
        {
            TopMenuManager.Instance.gameObject.SetActive(true);
            // The back button plays the click sound when a SoundManager exists and then hands off
            // to SceneLoadManager.BeforeSceneLoad.
            backButton.onClick.Add(new EventDelegate(() =>
            {
                if (SoundManager.Instance != null)
                {
                    SoundManager.Instance.EffectSoundPlay("Button");
                }
                SceneLoadManager.Instance.BeforeSceneLoad();
            }));
            // From this class the tab buttons only get the click sound.
            for (int i = 0; i < tabButtons.Length; i++)
            {
                tabButtons[i].onClick.Add(new EventDelegate(() =>
                {
                    if (SoundManager.Instance != null)
                    {
                        SoundManager.Instance.EffectSoundPlay("Button");
                    }
                }));
            }
            // Without a WebManager the panels are built from whatever GameData already holds;
            // otherwise InitUI runs only after a successful shop data response.
            if (WebManager.Instance == null)
            {
                InitUI();
            }
            else
            {
                RequestShopDataToWebServer();
            }
        }

        /// <summary>
        /// Waits one second before each check, so the label first changes one second after the
        /// start. Once less than a second remains, it calls end once and stops. Example: with
        /// endTime 3 seconds ahead, the label is written at about 1 s and 2 s (1 s left is not
        /// under 1), and end runs at about 3 s.
        /// </summary>
        private IEnumerator AdResetTimer(UILabel uiLabel, DateTime endTime, Action end)
        {
            while (true)
            {
                yield return new WaitForSeconds(1);
                // Remaining time is measured against TimerManager.nowDateTime, not the device
                // clock.
                if ((endTime - TimerManager.nowDateTime).TotalSeconds < 1)
                {
                    end();
                    break;
                }
                else
                {
                    uiLabel.text = CommonUtility.RemainingTime(endTime - TimerManager.nowDateTime);
                }
            }
        }

        /// <summary>
        /// Disables the first cube panel only when an "adResetTimer_Cube" entry exists, then counts
        /// down on its price label and re-enables it through EnableCubeAdButton. If endTime has
        /// already passed, the button comes back after the first one-second tick. The method is
        /// also handed to AdManager.SettingData as the cube ad callback.
        /// </summary>
        private void DisableCubeAdButton()
        {
            int index = GameData.adResetTimeDataList.FindIndex(tempData => tempData.timerId.Equals("adResetTimer_Cube"));
            if (index >= 0)
            {
                cubePanels[0].purchraseButton.enabled = false;
                cubePanels[0].purchraseButton.normalSprite = "main_button_off";

                StartCoroutine(this.AdResetTimer(cubePanels[0].priceLabel, Convert.ToDateTime(GameData.adResetTimeDataList[index].endTime), EnableCubeAdButton));
            }
        }

        /// <summary>
        /// Restores the button's enabled state and sprite, and replaces the countdown text with the
        /// localized "seeAd" label.
        /// </summary>
        private void EnableCubeAdButton()
        {
            cubePanels[0].purchraseButton.enabled = true;
            cubePanels[0].purchraseButton.normalSprite = "main_button_on";
            cubePanels[0].priceLabel.text = NGUILocalization.GetValue("seeAd");
        }

        /// <summary>
        /// Same pattern as DisableCubeAdButton, applied to the first energy panel and keyed on
        /// "adResetTimer_Energy".
        /// </summary>
        private void DisableEnergyAdButton()
        {
            int index = GameData.adResetTimeDataList.FindIndex(tempData => tempData.timerId.Equals("adResetTimer_Energy"));
            if (index >= 0)
            {
                shopEnergyPanels[0].purchraseButton.enabled = false;
                shopEnergyPanels[0].purchraseButton.normalSprite = "main_button_off";

                StartCoroutine(this.AdResetTimer(shopEnergyPanels[0].priceLabel, Convert.ToDateTime(GameData.adResetTimeDataList[index].endTime), EnableEnergyAdButton));
            }
        }

        private void EnableEnergyAdButton()
        {
            shopEnergyPanels[0].purchraseButton.enabled = true;
            shopEnergyPanels[0].purchraseButton.normalSprite = "main_button_on";
            shopEnergyPanels[0].priceLabel.text = NGUILocalization.GetValue("seeAd");
        }

        /// <summary>
        /// Expects the GameData catalogs to be filled before it runs. Handlers are attached with
        /// onClick.Add, so each extra call would register every click handler once more.
        /// </summary>
        private void InitUI()
        {
            DisableCubeAdButton();
            DisableEnergyAdButton();
            // The ascending price sort fixes the slot order: entry i of each list feeds panel i,
            // so the cheapest cube entry lands in advertisement slot 0.
            GameData.shopGemDataList.Sort(delegate (ShopGemData a, ShopGemData b)
            {
                return a.price.CompareTo(b.price);
            });
            GameData.cubeDataList.Sort(delegate (CubeData a, CubeData b)
            {
                return a.price.CompareTo(b.price);
            });
            GameData.shopCoinDataList.Sort(delegate (ShopCoinData a, ShopCoinData b)
            {
                return a.price.CompareTo(b.price);
            });
            GameData.shopEnergyDataList.Sort(delegate (ShopEnergyData a, ShopEnergyData b)
            {
                return a.price.CompareTo(b.price);
            });

            // Defaults to the market path when no WebManager exists.
            int paymentCode = (int)PAYMENT_CODE.MARKET;
            if (WebManager.Instance != null)
            {
                paymentCode = WebManager.Instance.PaymentTypeCode;
            }

            // Only one payment SDK is initialized. A code that matches neither constant
            // initializes none, and the gem buttons then only play the sound and log.
            if(paymentCode == (int)PAYMENT_CODE.MARKET)
            {
                if (IAPManager.Instance != null)
                {
                    IAPManager.Instance.InitializePurchasing();
                }
            }
            else if(paymentCode == (int)PAYMENT_CODE.MYCARD)
            {
                if (MyCardPayManager.Instance != null)
                {
                    MyCardPayManager.Instance.InitMyCardSDK();
                }
            }

            for (int i = 0; i < GameData.shopGemDataList.Count; i++)
            {
                // Copies the loop counter so each closure keeps its own slot; capturing i would
                // give every handler the final value, one past the last panel.
                int index = i;
                // In MyCard mode this loop does not fill the gem panels' labels; it only attaches
                // their click handlers.
                if (paymentCode == (int)PAYMENT_CODE.MARKET)
                {
                    gemPanels[i].Setting(index, GameData.shopGemDataList[i]);
                }

                gemPanels[i].purchraseButton.onClick.Add(new EventDelegate(() =>
                {
                    if (SoundManager.Instance != null)
                    {
                        SoundManager.Instance.EffectSoundPlay("Button");
                    }
                    Debug.Log(gemPanels[index].index + "상점 버튼! / " + GameData.shopGemDataList[index].gemId);
                    // paymentCode is captured by the closure, so the purchase route is fixed when
                    // InitUI runs. Gem purchases go straight to the store or the MyCard SDK by
                    // gemId, not through RequestShopItemBuyToWebServer.
                    if (paymentCode == (int)PAYMENT_CODE.MARKET)
                    {
                        if (IAPManager.Instance != null)
                        {
                            IAPManager.Instance.BuyProductID(GameData.shopGemDataList[index].gemId);
                        }
                    }
                    else if(paymentCode == (int)PAYMENT_CODE.MYCARD)
                    {
                        if(MyCardPayManager.Instance != null)
                        {
                            MyCardPayManager.Instance.BuyItemUsingMyCard(GameData.shopGemDataList[index].gemId);
                        }
                    }
                }));
            }

            for (int i = 0; i < cubePanels.Length; i++)// 큐브
            {
                int index = i;
                cubePanels[i].Setting(index, GameData.cubeDataList[i]);
                // Slot 0 starts an advertisement for the cube reward instead of spending gems,
                // passing DisableCubeAdButton as the callback for AdManager.SettingData.
                if (i == 0)
                {
                    cubePanels[i].purchraseButton.onClick.Add(new EventDelegate(() =>
                    {
                        if (SoundManager.Instance != null)
                        {
                            SoundManager.Instance.EffectSoundPlay("Button");
                        }
                        Debug.Log(cubePanels[index].index + "광고 버튼");
                        if (AdManager.Instance != null)
                        {
                            AdManager.Instance.SettingData(REWARD_TYPE.CUBE.ToString(), DisableCubeAdButton);
                        }
                    }));
                }
                else
                {
                    cubePanels[i].purchraseButton.onClick.Add(new EventDelegate(() =>
                    {
                        // Clicks are ignored while another shop request is outstanding.
                        if (!GameData.isCheckWebMessage)
                        {
                            if (SoundManager.Instance != null)
                            {
                                SoundManager.Instance.EffectSoundPlay("Button");
                            }
                            // With too few gems, a check popup offers TopMenuManager.GoShopGem and
                            // no request is sent. The server can still answer INSUFFICIENT_GEM,
                            // which the callbacks turn into a message.
                            if (GameData.userDataInfo.userResourceData.gem < GameData.cubeDataList[index].price)
                            {
                                PopupManager.Instance.OpenPopup("CheckPopup").GetComponent<CheckPopupManager>().ShowCheckPopup("GEM", NGUILocalization.GetValue("DNHEG"), TopMenuManager.Instance.GoShopGem);
                                return;
                            }
                            RequestShopItemBuyToWebServer(cubePanels[index].itemType, cubePanels[index].itemId);
                        }
                    }));
                }
            }

            for (int i = 0; i < shopCoinPanels.Length; i++)
            {
                int index = i;
                shopCoinPanels[i].Setting(index, GameData.shopCoinDataList[i]);
                shopCoinPanels[i].purchraseButton.onClick.Add(new EventDelegate(() =>
                {
                    // The same outstanding-request guard as the cube buttons.
                    if (!GameData.isCheckWebMessage)
                    {
                        if (SoundManager.Instance != null)
                        {
                            SoundManager.Instance.EffectSoundPlay("Button");
                        }
                        // Example for the checks below: with coinStorageMax 10000 and percent 30,
                        // the gain is 3000, so holding 8000 coins gives 11000 and the overflow
                        // popup stops the purchase.
                        Debug.Log(shopCoinPanels[index].index + " / 상점 코인 버튼");
                        // 보유 코인과 코인 퍼센트에 따른 증가 코인 양을 구한다.
                        int plusCoin = GameData.coinStorageMax * GameData.shopCoinDataList[index].percent / 100;
                        // 보유 코인과 코인 퍼센트에 따라 증가되는 코인 양을 더한 값이 보유 코인 양보다 큰지 체크
                        if (GameData.userDataInfo.userResourceData.coin + plusCoin > GameData.coinStorageMax)
                        {
                            // 팝업창.
                            PopupManager.Instance.OpenPopup("ConfirmPopup").GetComponent<ConfirmPopupManager>().ShowConfirmPopup(NGUILocalization.GetValue("maxStore"));
                            return;
                        }
                        // The gem cost grows with the coin storage room level, using the same
                        // formula ShopPanel displays: price 10, addToPrice 5 at level 3 needs 25
                        // gems.
                        if (GameData.userDataInfo.userResourceData.gem < GameData.shopCoinDataList[index].price + GameData.shopCoinDataList[index].addToPrice * GameData.gameRoomDataInfoList.Find(room => room.userRoomData != null && room.userRoomData.id.Equals("coinStorage")).userRoomData.level)
                        {
                            PopupManager.Instance.OpenPopup("CheckPopup").GetComponent<CheckPopupManager>().ShowCheckPopup("GEM", NGUILocalization.GetValue("DNHEG"), TopMenuManager.Instance.GoShopGem);
                            return;
                        }
                        // The panel's itemType "COIN" routes the response to
                        // CallbackShopResourceItemBuyToWebServer.
                        RequestShopItemBuyToWebServer(shopCoinPanels[index].itemType, shopCoinPanels[index].itemId);
                    }
                }));
            }

            for (int i = 0; i < shopEnergyPanels.Length; i++)
            {
                int index = i;
                shopEnergyPanels[i].Setting(index, GameData.shopEnergyDataList[i]);
                shopEnergyPanels[i].purchraseButton.onClick.Add(new EventDelegate(() =>
                {
                    if (SoundManager.Instance != null)
                    {
                        SoundManager.Instance.EffectSoundPlay("Button");
                    }
                    // The offer whose percent is 25 is treated as the advertisement energy offer,
                    // whatever its slot; every other percent is a gem purchase.
                    if (GameData.shopEnergyDataList[index].percent == 25)
                    {
                        // DisableEnergyAdButton is the callback here, mirroring the cube
                        // advertisement slot.
                        AdManager.Instance.SettingData(REWARD_TYPE.ENERGY.ToString(), DisableEnergyAdButton);
                    }
                    else
                    {
                        // 에너지 최대 저장량과 에너지 퍼센트에 따른 증가 에너지 양을 구한다.
                        int plusEnergy = GameData.energyStorageMax * GameData.shopEnergyDataList[index].percent / 100;
                        // 보유 에너지와 증가되는 에너지 양을 더한 값이 최대 저장량보다 큰지 체크
                        if (GameData.userDataInfo.userResourceData.energy + plusEnergy > GameData.energyStorageMax)
                        {
                            // 팝업창.
                            PopupManager.Instance.OpenPopup("ConfirmPopup").GetComponent<ConfirmPopupManager>().ShowConfirmPopup(NGUILocalization.GetValue("maxStore"));
                            return;
                        }
                        // Same gem check as for coins, but using the energyStorage room level.
                        // Before it, an energyStorageMax of 200 at 50 percent adds 100, so holding
                        // 150 energy would exceed the maximum and show the popup.
                        if (GameData.userDataInfo.userResourceData.gem < GameData.shopEnergyDataList[index].price + GameData.shopEnergyDataList[index].addToPrice * GameData.gameRoomDataInfoList.Find(room => room.userRoomData != null && room.userRoomData.id.Equals("energyStorage")).userRoomData.level)
                        {
                            PopupManager.Instance.OpenPopup("CheckPopup").GetComponent<CheckPopupManager>().ShowCheckPopup("GEM", NGUILocalization.GetValue("DNHEG"), TopMenuManager.Instance.GoShopGem);
                            return;
                        }
                        // The panel's itemType "ENERGY" also routes the response to
                        // CallbackShopResourceItemBuyToWebServer.
                        RequestShopItemBuyToWebServer(shopEnergyPanels[index].itemType, shopEnergyPanels[index].itemId);
                    }
                }));
            }
        }

        #region RequestShopDataToWebServer
        /// <summary>
        /// Sends at most five attempts in a row, because each failed response calls back here. On
        /// the sixth call the counter is reset to zero and nothing is sent, so InitUI is not
        /// reached.
        /// </summary>
        private void RequestShopDataToWebServer()
        {
            if (shopDataTryCount < 5)
            {
                // Set before sending; CallbackShopDataToWebServer clears it whatever the result.
                GameData.isCheckWebMessage = true;
                shopDataTryCount++;
                string serverURL = "/shop/data";
                List<WebParameter> webParameterList = new List<WebParameter>();
                webParameterList.Add(new WebParameter("cmd", "req_shop_data"));
                webParameterList.Add(new WebParameter("userId", GameData.userDataInfo.userData.id));
                webParameterList.Add(new WebParameter("paymentTypeCode", WebManager.Instance.PaymentTypeCode.ToString()));
                StartCoroutine(WebManager.Instance.RequestToWebServer(serverURL, webParameterList, CallbackShopDataToWebServer));
            }
            else
            {
                shopDataTryCount = 0;
            }
        }

        /// <summary>
        /// On success, each typed response block is parsed into its list; any other result code
        /// repeats the request through RequestShopDataToWebServer.
        /// </summary>
        private void CallbackShopDataToWebServer(string wwwStr)
        {
            GameData.isCheckWebMessage = false;
            WebResult webResult = JsonUtility.FromJson<WebResult>(wwwStr);
            if (webResult.resultCode == (int)RESULT_TYPE.SUCCESS)
            {
                WebResponseData webResponseData = null;

                List<ShopGemData> tempShopGemDataList = null;
                List<ShopCoinData> tempShopCoinDataList = null;
                List<ShopEnergyData> tempShopEnergyDataList = null;
                List<CubeData> tempCubeDataList = null;
                List<TimerData> tempAdResetTimeDataList = null;

                // Block types not named in the switch are ignored, and a type that appears twice
                // overwrites its earlier parse.
                for (int i = 0; i < webResult.responseData.Count; i++)
                {
                    webResponseData = webResult.responseData[i];
                    switch (webResponseData.type)
                    {
                        case "ShopCoinData":
                            tempShopCoinDataList = JsonHelper.FromJson<ShopCoinData>(webResponseData.data);
                            break;
                        case "ShopEnergyData":
                            tempShopEnergyDataList = JsonHelper.FromJson<ShopEnergyData>(webResponseData.data);
                            break;
                        case "ShopGemData":
                            tempShopGemDataList = JsonHelper.FromJson<ShopGemData>(webResponseData.data);
                            break;
                        case "ShopCubeData":
                            tempCubeDataList = JsonHelper.FromJson<CubeData>(webResponseData.data);
                            break;
                        case "MyCardPaymentData":
                            JsonHelper.FromJson<MyCardPaymentData>(webResponseData.data);
                            break;
                        case "AdResetTimerData":
                            tempAdResetTimeDataList = JsonHelper.FromJson<TimerData>(webResponseData.data);
                            break;
                    }
                }
                // The catalogs are replaced wholesale, so a type absent from the response leaves
                // its GameData list null.
                GameData.shopGemDataList = tempShopGemDataList;
                GameData.shopCoinDataList = tempShopCoinDataList;
                GameData.shopEnergyDataList = tempShopEnergyDataList;
                GameData.cubeDataList = tempCubeDataList;
                // Ad timers are merged by timerId: a matching entry is replaced, a new one is
                // appended, and local timers missing from the response stay as they were.
                if (tempAdResetTimeDataList != null)
                {
                    TimerData tempTimerData;
                    int index;
                    for (int i = 0; i < tempAdResetTimeDataList.Count; i++)
                    {
                        tempTimerData = tempAdResetTimeDataList[i];
                        index = GameData.adResetTimeDataList.FindIndex(tempData => tempData.timerId.Equals(tempTimerData.timerId));
                        if (index >= 0)
                        {
                            GameData.adResetTimeDataList[index] = tempTimerData;
                        }
                        else
                        {
                            GameData.adResetTimeDataList.Add(tempTimerData);
                        }
                    }
                }
                // InitUI runs after the merge, so the advertisement buttons see the server's
                // timers; the try counter is then reset for the next visit.
                InitUI();
                shopDataTryCount = 0;
            }
            else
            {
                RequestShopDataToWebServer();
            }
        }
        #endregion

        #region RequestShopItemBuyToWebServer
        /// <summary>
        /// Remembers which cube was bought so the cube callback can choose the open effect; it is
        /// rewritten on every cube request.
        /// </summary>
        private string openCubeId = "";

        private void RequestShopItemBuyToWebServer(string itemType, string itemId)
        {
            // Set before sending, so cube and coin buttons ignore clicks until a callback clears
            // it.
            GameData.isCheckWebMessage = true;
            string serverURL = "/shop/itemBuy";
            List<WebParameter> webParameterList = new List<WebParameter>();
            webParameterList.Add(new WebParameter("cmd", "req_buy_shop_item"));
            webParameterList.Add(new WebParameter("userId", GameData.userDataInfo.userData.id));
            webParameterList.Add(new WebParameter("itemType", itemType));
            webParameterList.Add(new WebParameter("itemId", itemId));

            // The item type picks the callback: COIN and ENERGY share the resource callback, and
            // CUBE uses the cube callback.
            if(itemType.Equals("COIN") || itemType.Equals("ENERGY"))
            {
                StartCoroutine(WebManager.Instance.RequestToWebServer(serverURL, webParameterList, CallbackShopResourceItemBuyToWebServer));
            }
            else if (itemType.Equals("CUBE"))
            {
                openCubeId = itemId;
                StartCoroutine(WebManager.Instance.RequestToWebServer(serverURL, webParameterList, CallbackShopCubeItemBuyToWebServer));
            }
        }

        /// <summary>
        /// Applies totals reported by the server instead of adding deltas: the spent GEM amount and
        /// the gained COIN or ENERGY amount overwrite the local values, and then the top menu is
        /// refreshed.
        /// </summary>
        private void CallbackShopResourceItemBuyToWebServer(string wwwStr)
        {
            // Cleared first, so the buttons accept clicks again whether the purchase succeeded or
            // failed.
            GameData.isCheckWebMessage = false;
            Debug.Log(wwwStr);
            WebResult webResult = JsonUtility.FromJson<WebResult>(wwwStr);

            if (webResult.resultCode == (int)RESULT_TYPE.SUCCESS)
            {
                WebResponseData webResponseData = null;

                RewardResourceData playUseResourceData = null;
                RewardResourceData getUseResourceData = null;
                for (int i = 0; i < webResult.responseData.Count; i++)
                {
                    webResponseData = webResult.responseData[i];
                    switch (webResponseData.type)
                    {
                        case "UseResourceData":
                            playUseResourceData = JsonUtility.FromJson<RewardResourceData>(webResponseData.data);
                            break;
                        case "GetResourceData":
                            getUseResourceData = JsonUtility.FromJson<RewardResourceData>(webResponseData.data);
                            break;

                    }
                }
                // (기존 값 - 쓴 값 + 얻은 값) = 현재 값
                if (playUseResourceData.resourceType.Equals("GEM"))
                {
                    GameData.userDataInfo.userResourceData.gem = playUseResourceData.currentAmount;
                }
                // UseResource is called whatever resource type was reported as spent.
                TopMenuManager.Instance.UseResource();
                if (getUseResourceData.resourceType.Equals("COIN"))
                {
                    GameData.userDataInfo.userResourceData.coin = getUseResourceData.currentAmount;
                    TopMenuManager.Instance.GetCoin();
                }
                else if (getUseResourceData.resourceType.Equals("ENERGY"))
                {
                    GameData.userDataInfo.userResourceData.energy = getUseResourceData.currentAmount;
                    TopMenuManager.Instance.GetEnergy();
                }
            }
            else
            {
                // Maps the three known failure codes to localized messages; any other code opens
                // the popup with the message left at its initial value.
                string confirmStr = "";
                switch (webResult.resultCode)
                {
                    case (int)RESULT_TYPE.RESPONSE_ERROR:
                        confirmStr = NGUILocalization.GetValue("serverResponseError");
                        break;
                    case (int)RESULT_TYPE.REQUEST_ERROR:
                        confirmStr = NGUILocalization.GetValue("serverRequestError");
                        break;
                    case (int)RESULT_TYPE.INSUFFICIENT_GEM:
                        confirmStr = NGUILocalization.GetValue("needMoreGem");
                        break;
                }
                PopupManager.Instance.OpenPopup("ConfirmPopup").GetComponent<ConfirmPopupManager>().ShowConfirmPopup(confirmStr);
            }
        }

        /// <summary>
        /// Applies a cube purchase. It updates gems and, when open results are present, builds
        /// mission progress messages and sets up the open effect. In every successful case it then
        /// merges the returned user cards into GameData.
        /// </summary>
        private void CallbackShopCubeItemBuyToWebServer(string wwwStr)
        {
            GameData.isCheckWebMessage = false;
            Debug.Log(wwwStr);
            WebResult webResult = JsonUtility.FromJson<WebResult>(wwwStr);

            if (webResult.resultCode == (int)RESULT_TYPE.SUCCESS)
            {
                WebResponseData webResponseData = null;

                RewardResourceData playUseResourceData = null;
                List<CardData> openCardDataList = null;
                List<UserCardData> tempUserCardDataList = null;
                List<UserCardData> newUserCardDataList = null;
                for (int k = 0; k < webResult.responseData.Count; k++)
                {
                    webResponseData = webResult.responseData[k];
                    switch (webResponseData.type)
                    {
                        case "UseResourceData":
                            playUseResourceData = JsonUtility.FromJson<RewardResourceData>(webResponseData.data);
                            break;
                        case "CubeOpenResultDataList":
                            openCardDataList = JsonHelper.FromJson<CardData>(webResponseData.data);
                            break;
                        case "UserCardDataList":
                            tempUserCardDataList = JsonHelper.FromJson<UserCardData>(webResponseData.data);
                            break;
                        case "UserNewCardDataList":
                            newUserCardDataList = JsonHelper.FromJson<UserCardData>(webResponseData.data);
                            break;
                    }
                }
                // (기존 값 - 쓴 값 + 얻은 값) = 현재 값
                if (playUseResourceData.resourceType.Equals("GEM"))
                {
                    GameData.userDataInfo.userResourceData.gem = playUseResourceData.currentAmount;
                }
                TopMenuManager.Instance.UseResource();


                int i = 0;
                // count is read before the branch, so the final merge loop runs whether or not
                // opened cards came back.
                int count = tempUserCardDataList.Count;
                if (openCardDataList != null)
                {
                    List<MissionMessageData> tempList = new List<MissionMessageData>();

                    // A first-time mission is reported only when it has no record yet or its
                    // counter is still zero.
                    if (!GameData.useMissionDataDictionary.ContainsKey("m_a_firstOpenCube") ||
                        (GameData.useMissionDataDictionary.ContainsKey("m_a_firstOpenCube") &&
                        GameData.useMissionDataDictionary["m_a_firstOpenCube"].cnt == 0)) // 진행도 미션
                    {
                        tempList.Add(new MissionMessageData("m_a_firstOpenCube", 1));
                    }

                    // Both branches report treasureHunter progress of one for the opened cube.
                    if (!GameData.useMissionDataDictionary.ContainsKey("a_a_treasureHunter")) // 업적 미션
                    {
                        tempList.Add(new MissionMessageData("a_a_treasureHunter", 1));
                    }
                    else
                    {
                        tempList.Add(new MissionMessageData("a_a_treasureHunter",
                            1));
                    }
                    // 내가 가지고 있는 카드들력을 다시 초기화 시킨다.
                    for (i = 0; i < tempUserCardDataList.Count; i++)
                    {
                        // Updates only when the card info at the same position has the same id, so
                        // the two lists are matched by position; an entry whose userCardData is
                        // null is passed over by the ?. operator.
                        if (GameData.gameCardDataInfoList[i].cardData.id == tempUserCardDataList[i].id)
                        {
                            GameData.gameCardDataInfoList[i].userCardData?.CopyUserCardData(tempUserCardDataList[i]);
                        }
                    }
                    // 어떤 등급의 카드가 몇개 나왔는지 배열로 표시한다.
                    int[] cardRankCnt = new int[4];
                    // Tally example: 3 normal and 1 epic card give {3,0,1,0}. The loop below then
                    // adds normalCollector 3 and epicCollector 1, plus each of those ranks'
                    // first-get mission when it is not yet done.
                    for (i = 0; i < openCardDataList.Count; i++)
                    {
                        switch (openCardDataList[i].cardRankType)
                        {
                            case CARD_RANK_TYPE.NORMAL:
                                cardRankCnt[0]++;
                                break;
                            case CARD_RANK_TYPE.RARE:
                                cardRankCnt[1]++;
                                break;
                            case CARD_RANK_TYPE.EPIC:
                                cardRankCnt[2]++;
                                break;
                            case CARD_RANK_TYPE.LEGENDARY:
                                cardRankCnt[3]++;
                                break;
                        }
                    }

                    // Each rank case reassigns missionId before the first-get check below uses it.
                    string missionId = "";
                    for (i = 0; i < cardRankCnt.Length; i++)
                    {
                        if (cardRankCnt[i] > 0)
                        {
                            switch (i)
                            {
                                case 0:
                                    tempList.Add(new MissionMessageData("a_a_normalCollector", cardRankCnt[i]));
                                    missionId = "m_a_firstGetCard_normal";
                                    break;
                                case 1:
                                    tempList.Add(new MissionMessageData("a_a_rareCollector", cardRankCnt[i]));
                                    missionId = "m_a_firstGetCard_rare";
                                    break;
                                case 2:
                                    tempList.Add(new MissionMessageData("a_a_epicCollector", cardRankCnt[i]));
                                    missionId = "m_a_firstGetCard_epic";
                                    break;
                                case 3:
                                    tempList.Add(new MissionMessageData("a_a_legendaryCollector", cardRankCnt[i]));
                                    missionId = "m_a_firstGetCard_legendary";
                                    break;
                            }
                            if (!GameData.useMissionDataDictionary.ContainsKey(missionId) ||
                                (GameData.useMissionDataDictionary.ContainsKey(missionId) &&
                                GameData.useMissionDataDictionary[missionId].cnt == 0))
                            {
                                tempList.Add(new MissionMessageData(missionId, 1));
                            }
                        }
                    }
                    // Maps the bought cube to its effect id and rank index; for example,
                    // "rareCube" becomes "box_b" with index 1. An unlisted id keeps its value and
                    // uses index 0.
                    int cubeRankTypeIndex = 0;
                    switch (openCubeId)
                    {
                        case "normalCube":
                            openCubeId = "box_c";
                            cubeRankTypeIndex = 0;
                            break;
                        case "rareCube":
                            openCubeId = "box_b";
                            cubeRankTypeIndex = 1;
                            break;
                        case "epicCube":
                            openCubeId = "box_a";
                            cubeRankTypeIndex = 2;
                            break;
                    }

                    CubeOpenEffect.Instance.Setting(openCubeId, openCardDataList, newUserCardDataList, cubeRankTypeIndex);
                    // Mission messages are sent after the open effect is set up, with null as the
                    // second argument.
                    MissionDataManager.Instance.MissionDataMessage(tempList, null);
                }

                // New cards are appended and linked into every gameCardDataInfoList entry with the
                // same id; cards the player already owns only have their count updated.
                for (i = 0; i < count; i++)
                {
                    UserCardData tempUserCardData = tempUserCardDataList[i];
                    // The lambda reads i while FindIndex runs, before the loop advances, so it
                    // compares against the current card.
                    int index = GameData.userDataInfo.userCardDataList.FindIndex(tempData => tempData.id.Equals(tempUserCardDataList[i].id));
                    if (index < 0)
                    {
                        // 카드가 없을 때(배열에 추가)
                        GameData.userDataInfo.userCardDataList.Add(tempUserCardData);
                        for (int j = 0; j < GameData.gameCardDataInfoList.Count; j++)
                        {
                            if (GameData.gameCardDataInfoList[j].cardData.id.Equals(tempUserCardData.id))
                            {
                                GameData.gameCardDataInfoList[j].userCardData = tempUserCardData;
                            }
                        }
                    }
                    else
                    {
                        // Only cnt is copied for an owned card; its other fields keep their local
                        // values.
                        GameData.userDataInfo.userCardDataList[index].cnt = tempUserCardData.cnt;
                    }
                }
            }
            else
            {
                // Same failure-code mapping and popup as the resource callback.
                string confirmStr = "";
                switch (webResult.resultCode)
                {
                    case (int)RESULT_TYPE.RESPONSE_ERROR:
                        confirmStr = NGUILocalization.GetValue("serverResponseError");
                        break;
                    case (int)RESULT_TYPE.REQUEST_ERROR:
                        confirmStr = NGUILocalization.GetValue("serverRequestError");
                        break;
                    case (int)RESULT_TYPE.INSUFFICIENT_GEM:
                        confirmStr = NGUILocalization.GetValue("needMoreGem");
                        break;
                }
                PopupManager.Instance.OpenPopup("ConfirmPopup").GetComponent<ConfirmPopupManager>().ShowConfirmPopup(confirmStr);
            }
        }
        #endregion
    }
}
