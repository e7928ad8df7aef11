// J26-J27: building a room from the build list, upgrading a room from its info popup.
using System;
using System.Linq;
using Renvanex;
using UnityEngine;
using Xunit;

public class RoomBuildTests
{
    /// <summary>
    /// Single requires exactly one build panel for the room.
    /// </summary>
    static RoomBuildPanel OpenBuildList(string roomId)
    {
        ShelterPlay.ShowShelter();
        ShelterPlay.ScrollTo(ShelterManager.Instance.addRoomTransform);
        ShelterPlay.Tap(ShelterManager.Instance.addRoomTransform);
        Game.Frames(2);
        return UnityEngine.Object.FindObjectsOfType<RoomBuildPanel>().Single(p => p.roomDataInfo.id == roomId);
    }

    [Fact]
    public void J26_BuildRoom_CoinsStartConstructionAndItsTimerEndsIt()
    {
        using (Servers servers = ShelterPlay.LogIn(a => { a.User.level = 3; a.User.experience = 290; }))
        {
            // The lab needs commander level 4: it is grey until the workshop's upgrade brings the level.
            RoomBuildPanel panel = OpenBuildList("scienceLab");
            Assert.True(panel.roomSprite.isGrayScale);
            Game.Click(PopupManager.Instance.background);
            // The workshop's gem finish brings enough experience to take level 3 to level 4.
            Game.Click(OpenRoomInfo("coinProduction").gemButton);
            Assert.True(Game.Until(() => GameData.userDataInfo.userData.level == 4, 5f), Game.LogText);
            Game.Click(RoomInfoPopupManager.Instance.closeButton);
            panel = OpenBuildList("scienceLab");
            Assert.False(panel.roomSprite.isGrayScale);
            Assert.Equal(Color.white, panel.roomSprite.color);
            // The cost changes with the room: the lab is 1200 coins, leaving 1800 of 3000.
            Assert.Equal("1200", panel.coinCntLabel.text);
            Game.Click(panel.coinButton);
            Assert.True(Game.Until(() => ShelterManager.Instance.roomManagerDictionary.ContainsKey("scienceLab"), 5f));
            Game.Frames(2);

            RoomManager lab = ShelterPlay.Room("scienceLab");
            Assert.Equal(1800, GameData.userDataInfo.userResourceData.coin);
            Assert.Equal(RoomManager.ROOM_STATE.UPGRADE, lab.roomState);
            Assert.True(lab.upgradeProgressBar.gameObject.activeSelf);
            Assert.False(ShelterManager.Instance.addRoomTransform.gameObject.activeSelf);   // every room is owned now
            // While it is being built the room is level 0 on the server.
            Assert.Equal(0, servers.State.Accounts["10001"].Room("scienceLab").level);

            // Its info popup shows the build under way: only the gem finish, at the price of the time left.
            RoomInfoPopupManager popup = OpenRoomInfo("scienceLab");
            Assert.Equal("Lv.0", popup.roomLevelLabel.text);
            Assert.Equal(NGUILocalization.GetValue("upgradeing"), popup.roomConditionLabel.text);
            Assert.False(popup.coinButton.gameObject.activeSelf);
            Assert.False(popup.cardUIObject.activeSelf);
            // The build takes about two minutes and the finish costs a gem a minute, so the price
            // is 2, or 1 once time has passed.
            Assert.InRange(int.Parse(popup.gemCntLabel.text), 1, 2);

            ShelterPlay.Away(servers, TimeSpan.FromMinutes(2));
            Assert.True(Game.Until(() => lab.roomState == RoomManager.ROOM_STATE.NORMAL, 5f));
            Assert.Equal("Lv.1", popup.roomLevelLabel.text);
            Assert.True(popup.coinButton.gameObject.activeSelf);
            Assert.Equal(1, servers.State.Accounts["10001"].Room("scienceLab").level);
            Assert.Equal(1, lab.gameRoomDataInfo.userRoomData.level);
            Assert.False(lab.upgradeProgressBar.gameObject.activeSelf);
            // Finishing also updates the selected room's name label.
            Assert.Equal(NGUILocalization.GetValue("scienceLab") + " Lv.1", LobbyManager.Instance.roomNameLabel.text);
            ShelterPlay.NoFaults();
        }
    }

    static RoomInfoPopupManager OpenRoomInfo(string roomId)
    {
        ShelterPlay.SelectAndPress(roomId, LobbyManager.Instance.roomInfoPopupButton);
        return RoomInfoPopupManager.Instance;
    }

    [Fact]
    public void J27_UpgradeRoom_CoinsStartTheUpgradeAndGemsFinishIt()
    {
        using (Servers servers = ShelterPlay.LogIn(a => a.Res.energy = 300))    // a full battery: the generator's stock stays uncollected
        {
            RoomInfoPopupManager popup = OpenRoomInfo("coinStorage");
            Assert.Equal("Lv.2", popup.roomLevelLabel.text);
            // The vault shows its stored coins over its capacity at Lv.2.
            Assert.Equal("3000/10000", popup.productSaveCntLabel.text);
            Assert.Equal("1,500", popup.coinCntLabel.text);

            Game.Click(popup.coinButton);
            RoomManager vault = ShelterPlay.Room("coinStorage");
            Assert.True(Game.Until(() => vault.roomState == RoomManager.ROOM_STATE.UPGRADE, 5f));
            // 3000 less the 1500 upgrade price.
            Assert.Equal(1500, GameData.userDataInfo.userResourceData.coin);
            Assert.False(popup.coinButton.gameObject.activeSelf);
            // The gem price follows the running timer, so it is read after a second has passed.
            Game.Seconds(1);
            int gems = int.Parse(popup.gemCntLabel.text);
            Assert.InRange(gems, 4, 5);                     // five minutes left, a gem a minute

            Game.Click(popup.gemButton);
            Assert.True(Game.Until(() => vault.roomState == RoomManager.ROOM_STATE.NORMAL, 5f));
            Assert.Equal(3, servers.State.Accounts["10001"].Room("coinStorage").level);
            // The gems paid are whatever the label showed when the button was pressed.
            Assert.Equal(500 - gems, GameData.userDataInfo.userResourceData.gem);
            // At Lv.3 the vault's capacity is 20000 and there is no further level.
            Assert.Equal(20000, GameData.coinStorageMax);
            Assert.Equal("Lv.Max", popup.roomLevelLabel.text);

            // After a trip to the Shop the pooled construction effect shows on the next upgrade.
            Game.Click(popup.closeButton);
            Game.Click(Game.Object("LobbyManager/right/shopButton"));
            Assert.True(Game.Until(() => ShopManager.Instance != null, 10f));
            Game.Seconds(1);
            Game.Click(ShopManager.Instance.backButton);
            // Coming back from the Shop rebuilds the shelter, so the test waits for rooms to exist
            // again.
            Assert.True(Game.Until(() => ShelterManager.Instance != null && ShelterManager.Instance.roomManagerDictionary.Count > 0, 10f));
            Game.Seconds(1);
            Game.Click(OpenRoomInfo("energyStorage").coinButton);
            RoomManager battery = ShelterPlay.Room("energyStorage");
            Assert.True(Game.Until(() => battery.roomState == RoomManager.ROOM_STATE.UPGRADE, 5f));
            Transform effect = battery.transform.Find("roomUpgradeEffect");
            Assert.True(effect != null && effect.gameObject.activeInHierarchy);
            Game.Click(RoomInfoPopupManager.Instance.gemButton);
            // The effect must be hidden again once the upgrade ends.
            Assert.True(Game.Until(() => battery.roomState == RoomManager.ROOM_STATE.NORMAL && !effect.gameObject.activeSelf, 5f));

            // The generator upgraded at once with gems: the label shows its new level, its stock shows again and grows at the new rate.
            Game.Click(RoomInfoPopupManager.Instance.closeButton);
            RoomManager generator = ShelterPlay.Room("energyProduction");
            // Two minutes away give the generator stock to show.
            ShelterPlay.Away(servers, TimeSpan.FromMinutes(2));
            Assert.True(generator.roomResourcesObject.activeSelf);
            Game.Click(OpenRoomInfo("energyProduction").gemButton);
            Assert.True(Game.Until(() => generator.gameRoomDataInfo.userRoomData.level == 2, 5f));
            Assert.Equal(NGUILocalization.GetValue("energyProduction") + " Lv.2", LobbyManager.Instance.roomNameLabel.text);
            // Two frames let the stock object and labels refresh after the level change.
            Game.Frames(2);
            Assert.True(generator.roomResourcesObject.activeSelf);
            int stock = generator.resourceCnt;
            ShelterPlay.Away(servers, TimeSpan.FromMinutes(1));
            Assert.Equal(stock + 4, generator.resourceCnt);                // 4 a minute at Lv.2
            Assert.Equal(generator.resourceCnt.ToString(), generator.resourceLabel.text);
            ShelterPlay.NoFaults();
        }
    }

    [Fact]
    public void UpgradeRules_ExactCoinsAreEnough_TooFewOpenTheCoinPrompt()
    {
        using (Servers servers = ShelterPlay.LogIn(a => a.Res.coin = 1500))   // what the vault's next level costs
        {
            RoomInfoPopupManager popup = OpenRoomInfo("coinStorage");
            Game.Click(popup.coinButton);
            Assert.True(Game.Until(() => ShelterPlay.Room("coinStorage").roomState == RoomManager.ROOM_STATE.UPGRADE, 5f));
            // Exactly the price is enough: the coins fall to 0 and no prompt appears.
            Assert.Equal(0, servers.State.Accounts["10001"].Res.coin);
            Assert.Null(PopupManager.Instance.AccessPopup("CheckPopup"));

            Game.Click(popup.closeButton);
            RoomManager battery = ShelterPlay.Room("energyStorage");
            // With no coins left, the battery's upgrade cannot be paid.
            ShelterPlay.Tap(battery);
            Game.Click(LobbyManager.Instance.roomInfoPopupButton);
            Game.Click(popup.coinButton);
            Game.Frames(2);
            CheckPopupManager check = PopupManager.Instance.AccessPopup("CheckPopup").GetComponent<CheckPopupManager>();
            Assert.True(check.gameObject.activeSelf);
            Assert.Equal("COIN", check.iconSprite.spriteName);
            Assert.Equal(RoomManager.ROOM_STATE.NORMAL, battery.roomState);
            // The single upgrade request is the vault's. The battery's was never sent.
            Assert.Single(servers.State.Requests, r => r.Cmd == "req_room_upgrade_start");
            ShelterPlay.NoFaults();
        }
    }

    [Fact]
    public void BuildRules_GemsBuildAtOnce()
    {
        using (Servers servers = ShelterPlay.LogIn())
        {
            RoomBuildPanel panel = OpenBuildList("scienceLab");
            Game.Click(panel.gemButton);
            Assert.True(Game.Until(() => ShelterManager.Instance.roomManagerDictionary.ContainsKey("scienceLab")
                && ShelterPlay.Room("scienceLab").gameRoomDataInfo.userRoomData.level == 1, 5f));
            Game.Frames(2);
            Assert.Equal(RoomManager.ROOM_STATE.NORMAL, ShelterPlay.Room("scienceLab").roomState);
            // The lab's gem price is 50, taken from 500, and the coins are left alone.
            Assert.Equal(450, GameData.userDataInfo.userResourceData.gem);
            Assert.Equal(3000, servers.State.Accounts["10001"].Res.coin);
            ShelterPlay.NoFaults();
        }
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void BuildRules_TooFewGemsLeadToTheShopsGemTab(bool spentElsewhere)
    {
        // The lab costs 50 gems: the client sees 40 itself, or the server refuses gems spent since the login.
        using (Servers servers = ShelterPlay.LogIn(a => a.Res.gem = spentElsewhere ? 500 : 40))
        {
            // The server's gems are lowered after login, so the client still believes it holds 500
            // and sends the request.
            if (spentElsewhere) lock (servers.State.Sync) servers.State.Accounts["10001"].Res.gem = 40;
            RoomBuildPanel panel = OpenBuildList("scienceLab");
            Game.Click(panel.gemButton);
            Assert.True(Game.Until(() => PopupManager.Instance.AccessPopup("CheckPopup") != null, 5f));
            CheckPopupManager check = PopupManager.Instance.AccessPopup("CheckPopup").GetComponent<CheckPopupManager>();
            Assert.Equal("GEM", check.iconSprite.spriteName);
            // The client refuses on its own when it sees 40 gems, so the request goes out only in
            // the spent-elsewhere case.
            Assert.Equal(spentElsewhere, servers.State.Requests.Any(r => r.Cmd == "req_user_buy_room_start"));

            Game.Click(check.confirmButton);
            Assert.True(Game.Until(() => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "Shop"
                && ShopManager.Instance != null, 10f));
            Game.Seconds(1);
            Assert.True(ShopManager.Instance.uIToggles[0].value);   // the gem tab
        }
    }

    [Fact]
    public void RoomInfo_AWorkshopShowsItsRateAndStock_FromItsFirstMinute()
    {
        using (Servers servers = ShelterPlay.LogIn())
        {
            RoomInfoPopupManager popup = OpenRoomInfo("coinProduction");
            Assert.Equal("600", popup.productCntLabe.text);            // 10 a minute
            // Stock counts from zero at the first minute, not only after a full cycle.
            Assert.Equal("0/600", popup.productSaveCntLabel.text);
            ShelterPlay.Away(servers, TimeSpan.FromMinutes(10));
            // Ten minutes at 10 a minute make 100.
            Assert.Equal("100/600", popup.productSaveCntLabel.text);
            ShelterPlay.NoFaults();
        }
    }
}
