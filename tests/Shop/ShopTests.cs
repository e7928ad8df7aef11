// J16-J19: the Shop scene (reached from the Lobby after a login, or started directly): packs bought with gems, cubes
// opened, gem packs paid through the store stand-in, rewarded ads.
using System;
using System.Linq;
using Renvanex;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.SceneManagement;
using Xunit;

public class ShopTests
{
    /// <summary>
    /// An instance that exists but is inactive counts as not shown.
    /// </summary>
    static T Shown<T>() where T : Component
    {
        T popup = UnityEngine.Object.FindObjectOfType<T>();
        return popup != null && popup.gameObject.activeInHierarchy ? popup : null;
    }

    /// <summary>
    /// rareCube in the second cube panel means the shop has filled its panels, not just created the
    /// manager.
    /// </summary>
    static bool ShopReady() { return ShopManager.Instance != null && ShopManager.Instance.cubePanels[1].itemId == "rareCube"; }

    /// <summary>The developer login with player 10001, then the Lobby's shop button.</summary>
    static ShopManager LogInAndOpenShop(Servers s)
    {
        s.EnterLobby("10001");
        Game.Frames(2);
        Game.Click(LobbyManager.Instance.shopButton);
        // Waiting for the data as well as the scene keeps the panels from being read while still
        // empty.
        Assert.True(Game.Until(() => SceneManager.GetActiveScene().name == "Shop" && ShopReady()), Game.LogText);
        Game.Frames(2);
        return ShopManager.Instance;
    }

    [Fact]
    public void J16_Shop_FillsThePanelsAndBuysCoinsAndEnergyWithGems()
    {
        using (Servers s = Servers.Start("TempIntro"))
        {
            ShopManager shop = LogInAndOpenShop(s);
            GameServer.Account a = s.State.Accounts["10001"];
            Assert.Equal(NGUILocalization.GetValue("gemPack01"), shop.gemPanels[0].titleLabel.text);
            Assert.Equal(NGUILocalization.GetValue("epicCube"), shop.cubePanels[2].titleLabel.text);
            Assert.Equal("+1", shop.cubePanels[2].cubeCardLabels[3].text);
            // 1000 is 10% of the 10000 coin storage.
            Assert.Equal("(1000/10000)", shop.shopCoinPanels[0].getCountLabel.text);
            Assert.Equal("20", shop.shopCoinPanels[0].priceLabel.text);          // 10 + 5 per coin storage level (2)
            Assert.Equal("30", shop.shopEnergyPanels[1].priceLabel.text);        // 20 + 5 per energy storage level (2)

            Game.Click(shop.shopCoinPanels[0].purchraseButton);
            // 3000 + 1000 from the coin pack.
            Assert.True(Game.Until(() => GameData.userDataInfo.userResourceData.coin == 4000), Game.LogText);
            Game.Click(shop.shopEnergyPanels[1].purchraseButton);
            // 80 + 100 from the energy pack.
            Assert.True(Game.Until(() => GameData.userDataInfo.userResourceData.energy == 180), Game.LogText);

            // 500 - 20 - 30.
            Assert.Equal(450, GameData.userDataInfo.userResourceData.gem);
            Assert.Equal((450, 4000, 180), (a.Res.gem, a.Res.coin, a.Res.energy));
            TopMenuManager top = TopMenuManager.Instance;
            // The top bar formats with "n0", so separators follow the current culture.
            Assert.True(Game.Until(() => top.coinLabel.text == 4000.ToString("n0") && top.energyLabel.text == 180.ToString("n0")), top.coinLabel.text + " " + top.energyLabel.text);
            Assert.Equal(450.ToString("n0"), top.gemLabel.text);
        }
    }

    [Fact]
    public void Shop_AFullStoreShowsMaxStoreAndTooFewGemsOpenTheCheckPopup()
    {
        using (Servers s = Servers.Start("TempIntro"))
        {
            GameServer.Account a = s.State.Accounts["10001"];
            lock (s.State.Sync)
            {
                // 9500 + 1000 = 10500, over the 10000 storage.
                a.Res.coin = 9500;   // 10% of the 10000 coin storage no longer fits
                a.Res.gem = 25;      // more than the energy pack's base price (20), less than its shown price (30)
            }
            ShopManager shop = LogInAndOpenShop(s);

            Game.Click(shop.shopCoinPanels[0].purchraseButton);
            Assert.Equal(NGUILocalization.GetValue("maxStore"), Shown<ConfirmPopupManager>().descriptionLabel.text);
            Game.Click(Shown<ConfirmPopupManager>().confirmButton);
            // Confirming only closes the popup. Nothing is bought.
            Assert.Null(Shown<ConfirmPopupManager>());

            Game.Click(shop.shopEnergyPanels[1].purchraseButton);
            Game.Frames(3);
            Assert.NotNull(Shown<CheckPopupManager>());
            Assert.Equal(NGUILocalization.GetValue("DNHEG"), Shown<CheckPopupManager>().descriptionLabel.text);
            Assert.Null(Shown<ConfirmPopupManager>());
            // Neither purchase reached the server, and all three amounts are unchanged.
            Assert.DoesNotContain(s.State.Requests, r => r.Path == "/shop/itemBuy");
            Assert.Equal((25, 9500, 80), (a.Res.gem, a.Res.coin, a.Res.energy));
        }
    }

    [Fact]
    public void J17_Cube_BuysWithGemsRevealsTheCardsAndAddsThemToThePlayersCards()
    {
        using (Servers s = Servers.Start("Shop"))
        {
            lock (s.State.Sync) s.State.Random = new FixedDraws(3);    // the NORMAL pool's 4th card is garam
            Assert.True(Game.Until(ShopReady), Game.LogText);
            ShopManager shop = ShopManager.Instance;
            Assert.Null(GameData.gameCardDataInfoList.First(c => c.cardData.id == "garam").userCardData);

            Game.Click(shop.cubePanels[1].purchraseButton);                       // rareCube: 6 normal, 3 rare, 1 epic
            Assert.True(Game.Until(() => Shown<CubeOpenEffect>() != null), Game.LogText);
            Assert.Equal("box_b", Shown<CubeOpenEffect>().cubeSprite.spriteName);
            Assert.True(Game.Until(() => Shown<CubeOpenPopup>() != null), Game.LogText);
            CubeOpenPopup popup = Shown<CubeOpenPopup>();
            Game.Click(popup.allconfirmButton);                                    // ignored until every card is dealt
            Game.Seconds(1.5f);
            CubeOpneCard[] cards = popup.GetComponentsInChildren<CubeOpneCard>();
            Assert.Equal(10, cards.Length);
            // Card backs run from normal at the first card to epic at the tenth.
            Assert.Equal("cardBack_nomal", cards[0].button.normalSprite);
            Assert.Equal("cardBack_epic", cards[9].button.normalSprite);

            Game.Click(cards[0]);                                                  // one by one
            Game.Seconds(1f);
            Assert.Equal("garam", cards[0].button.normalSprite);
            Assert.Equal(NGUILocalization.GetValue("garam"), cards[0].cardName.text);
            Assert.False(popup.closeButton.gameObject.activeSelf);
            Game.Click(popup.allconfirmButton);                                    // the rest at once
            Assert.True(Game.Until(() => popup.closeButton.gameObject.activeSelf), Game.LogText);
            Assert.All(cards, c => Assert.Equal(c.cardData.id, c.button.normalSprite));
            Assert.All(cards, c => Assert.Equal(NGUILocalization.GetValue(c.cardData.id), c.cardName.text));

            GameServer.Account a = s.State.Accounts["10001"];
            // 500 - 100 for the rareCube.
            Assert.Equal(400, GameData.userDataInfo.userResourceData.gem);
            Assert.Equal(400, a.Res.gem);
            foreach (string id in cards.Select(c => c.cardData.id).Distinct())
                Assert.Equal(a.Card(id).cnt, GameData.gameCardDataInfoList.First(c => c.cardData.id == id).userCardData.cnt);
            // A card's copies are counted as cnt + 1. All six normal draws are garam: the first
            // creates the card and the other five make cnt 5.
            Assert.Equal(5, GameData.gameCardDataInfoList.First(c => c.cardData.id == "garam").userCardData.cnt);
            // The mission count is waited for on both sides, since it may update after the
            // purchase reply.
            Assert.True(Game.Until(() => a.Mission("a_a_treasureHunter").cnt == 3 && GameData.useMissionDataDictionary["a_a_treasureHunter"].cnt == 3),
                a.Mission("a_a_treasureHunter").cnt + " opened cubes");     // one more cube opened

            Game.Click(popup.closeButton);
            Assert.Null(Shown<CubeOpenPopup>());
        }
    }

    [Fact]
    public void J18_GemPack_TheStoreAnswersUnpaidUntilATestPaysThenGemsRiseAndThePurchaseIsConfirmed()
    {
        using (Servers s = Servers.Start("Shop"))
        {
            Assert.True(Game.Until(ShopReady), Game.LogText);
            ShopManager shop = ShopManager.Instance;
            Game.Frames(2);

            Game.Click(shop.gemPanels[0].purchraseButton);
            Assert.True(Game.Until(() => Shown<ConfirmPopupManager>() != null), Game.LogText);
            Assert.Equal(NGUILocalization.GetValue("payCancel"), Shown<ConfirmPopupManager>().descriptionLabel.text);
            Game.Click(Shown<ConfirmPopupManager>().confirmButton);
            // The unpaid attempt leaves the 500 gems.
            Assert.Equal(500, s.State.Accounts["10001"].Res.gem);

            // Only the next purchase is paid, which is why the first attempt above was refused.
            StandInStore.PayNextPurchase();
            Game.Click(shop.gemPanels[0].purchraseButton);                         // gemPack01: 100 gems
            Assert.True(Game.Until(() => Shown<ConfirmPopupManager>() != null), Game.LogText);
            Assert.Equal(NGUILocalization.GetValue("paySuccess"), Shown<ConfirmPopupManager>().descriptionLabel.text);
            Assert.Equal(600, GameData.userDataInfo.userResourceData.gem);
            Assert.Equal(600, s.State.Accounts["10001"].Res.gem);
            // A Unity IAP purchase stays pending until it is confirmed, so the paid transaction
            // must show up among the confirmed ones.
            Assert.Contains(StandInStore.PaidTransactionIds.Last(), StandInStore.ConfirmedTransactionIds);
            Assert.True(Game.Until(() => TopMenuManager.Instance.gemLabel.text == 600.ToString("n0")), TopMenuManager.Instance.gemLabel.text);
        }
    }

    [Fact]
    public void J19_RewardedAd_OpensACubeOrAddsEnergyThenTheButtonWaitsOutItsResetTimer()
    {
        using (Servers s = Servers.Start("TempIntro"))
        {
            // A five-second reset lets the button come back within the ten-second wait below.
            lock (s.State.Sync) s.State.AdResetSeconds = 5;
            ShopManager shop = LogInAndOpenShop(s);
            UIButton cubeAd = shop.cubePanels[0].purchraseButton;
            // Each card counts as cnt + 1 copies, so a new card and an extra copy each add one.
            int cardsBefore = GameData.userDataInfo.userCardDataList.Sum(c => c.cnt) + GameData.userDataInfo.userCardDataList.Count;

            Game.Click(cubeAd);
            Assert.True(Game.Until(() => Shown<CubeOpenPopup>() != null), Game.LogText);
            Assert.Equal("box_un", UnityEngine.Object.FindObjectOfType<CubeOpenEffect>().cubeSprite.spriteName);
            Assert.False(cubeAd.isEnabled);
            Assert.Equal("main_button_off", cubeAd.normalSprite);
            // The free ad cube deals five cards.
            Assert.Equal(5, GameData.userDataInfo.userCardDataList.Sum(c => c.cnt) + GameData.userDataInfo.userCardDataList.Count - cardsBefore);
            // Each user card must be the very object its game card refers to, new cards included.
            Assert.All(GameData.userDataInfo.userCardDataList, c => Assert.Same(c, GameData.gameCardDataInfoList.Single(g => g.cardData.id == c.id).userCardData));
            Assert.Contains(GameData.adResetTimeDataList, t => t.timerId == "adResetTimer_Cube");

            Assert.True(Game.Until(() => cubeAd.isEnabled, 10), Game.LogText);
            Assert.Equal(NGUILocalization.GetValue("seeAd"), shop.cubePanels[0].priceLabel.text);
            Assert.Equal("main_button_on", cubeAd.normalSprite);

            Game.Click(Shown<CubeOpenPopup>().allconfirmButton);
            Assert.True(Game.Until(() => Shown<CubeOpenPopup>().closeButton.gameObject.activeSelf), Game.LogText);
            Game.Click(Shown<CubeOpenPopup>().closeButton);
            Game.Click(shop.shopEnergyPanels[0].purchraseButton);                  // the 25% energy pack is the energy ad
            Assert.True(Game.Until(() => GameData.userDataInfo.userResourceData.energy == 130), Game.LogText);   // 80 + 25% of 200
            Assert.Equal(130, s.State.Accounts["10001"].Res.energy);
            // The energy ad button now waits out its own reset timer.
            Assert.False(shop.shopEnergyPanels[0].purchraseButton.isEnabled);
        }
    }
}
