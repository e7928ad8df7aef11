// J28-J30: card production, basecamp upgrades and the buff lab, each from its room's popup.
using System;
using System.Linq;
using Renvanex;
using UnityEngine;
using Xunit;

public class ProductionTests
{
    static void SelectAndOpen(string roomId)
    {
        ShelterPlay.SelectAndPress(roomId, LobbyManager.Instance.cardPopupButton);
    }

    [Fact]
    public void J28_ProduceCards_DropACardToStartAndCollectItWhenDone()
    {
        using (Servers servers = ShelterPlay.LogIn())
        {
            SelectAndOpen("reinforceCharacter");
            RoomCardPopupManager popup = RoomCardPopupManager.Instance;
            CardPanel[] owned = popup.activeCardListGrid.GetComponentsInChildren<CardPanel>();
            CardPanel alice = owned.Single(c => c.name == "alice");
            // Only owned cards go in the active grid, and an unowned card is disabled, tinted and
            // shows no level.
            Assert.Equal(8, owned.Length);   // the owned unit cards
            CardPanel garam = popup.disableCardListGrid.GetComponentsInChildren<CardPanel>().Single(c => c.name == "garam");   // not owned: grey
            Assert.True(!garam.cardButton.isEnabled && garam.cardSprite.color != Color.white && !garam.levelLabel.gameObject.activeInHierarchy);

            // Dropping an owned card on the empty slot starts production of that card.
            ShelterPlay.DragDrop(alice.gameObject, popup.emptyCardObject);
            RoomManager room = ShelterPlay.Room("reinforceCharacter");
            Assert.True(Game.Until(() => room.isProduction, 5f));
            Assert.Equal("alice", servers.State.Accounts["10001"].Room("reinforceCharacter").productName);
            Assert.True(popup.cancelButton.gameObject.activeSelf);
            Assert.Equal("X1", popup.productCntLabel.text);

            // Another card pressed and dropped while alice is made leaves alice the card being made.
            CardPanel other = owned.First(c => c.name != "alice");
            UserCardData otherData = other.gameCardDataInfo.userCardData;
            // A drop while a card is being made changes neither the product nor the other card's
            // data object.
            ShelterPlay.DragDrop(other.gameObject, popup.emptyCardObject);

            // A minute away is enough to finish the card.
            ShelterPlay.Away(servers, TimeSpan.FromMinutes(1));
            Assert.True(popup.completedButton.gameObject.activeSelf);
            Assert.Equal("alice", popup.productCardSprite.spriteName);
            Game.Click(popup.completedButton);
            Assert.True(Game.Until(() => popup.emptyCardObject.activeSelf, 5f));
            Assert.Same(otherData, other.gameCardDataInfo.userCardData);
            // Client card, server card and the global card list must all end with the same count.
            Assert.Equal(3, alice.gameCardDataInfo.userCardData.cnt);
            Assert.Equal(3, servers.State.Accounts["10001"].Card("alice").cnt);
            Assert.Equal(3, GameData.userDataInfo.userCardDataList.Single(c => c.id == "alice").cnt);
            // Collecting clears the room's product name, which is what lets the empty slot show
            // again.
            Assert.Equal("", room.gameRoomDataInfo.userRoomData.productName);
            ShelterPlay.NoFaults();
        }
    }

    [Fact]
    public void J29_Basecamp_UpgradeAttackWithCoinsAndFinishWithGems()
    {
        using (Servers servers = ShelterPlay.LogIn())
        {
            SelectAndOpen("subletting");
            BasecampPopupManager popup = UnityEngine.Object.FindObjectOfType<BasecampPopupManager>();
            BasecampPanel attack = popup.basecampUpgradeUis[0];
            Assert.Equal("Lv.1", attack.levelLabel.text);
            int price = attack.upgradeCost;
            Assert.Equal(price.ToString("n0"), Game.Object("BasecampPopup/Attack/UpgradeButton/Table/Price").GetComponent<UILabel>().text);

            Game.Click(Game.Object("BasecampPopup/Attack/UpgradeButton"));                 // the popup's own buttons
            Assert.True(Game.Until(() => attack.immediatelyButton.gameObject.activeSelf, 5f));
            // The price shown on the button is what is taken from the 3000 starting coins.
            Assert.Equal(3000 - price, GameData.userDataInfo.userResourceData.coin);
            // On the server an upgrade in progress is held as the room's product name.
            Assert.Equal("ATTACK_POINT", servers.State.Accounts["10001"].Room("subletting").productName);

            Game.Click(Game.Object("BasecampPopup/Attack/ImmediatelyButton"));
            Assert.True(Game.Until(() => GameData.userDataInfo.userBasecampData.attackPointLevel == 2, 5f));
            Assert.Equal(2, servers.State.Accounts["10001"].Basecamp.attackPointLevel);
            Assert.Equal("Lv.2", attack.levelLabel.text);
            // The gem finish is charged on both sides alike and takes gems below the starting 500.
            Assert.Equal(servers.State.Accounts["10001"].Res.gem, GameData.userDataInfo.userResourceData.gem);
            Assert.True(GameData.userDataInfo.userResourceData.gem < 500);
            Assert.True(popup.upgradeParticles[0].activeSelf);
            ShelterPlay.NoFaults();
        }
    }

    [Fact]
    public void J30_BuffLab_DropABuffToProduceItAndFinishWithGems()
    {
        using (Servers servers = ShelterPlay.LogIn())
        {
            SelectAndOpen("itemProduction");
            BuffPopupManager popup = BuffPopupManager.Instance;
            BuffPanel[] panels = popup.grid.GetComponentsInChildren<BuffPanel>();
            Assert.Equal(new[] { "2", "1", "1", "0" }, panels.Select(p => p.buffCntLabel.text));

            ShelterPlay.DragDrop(panels[0].buffIconButton.gameObject, popup.emptyBuff.gameObject);
            RoomManager lab = ShelterPlay.Room("itemProduction");
            Assert.True(Game.Until(() => lab.isProduction, 5f));
            Assert.Equal("buff01", popup.selectBuffSprite.spriteName);
            Assert.True(popup.immediatelyButton.gameObject.activeSelf);
            Assert.Equal("5", popup.gemCntLabel.text);            // five minutes, a gem a minute

            Game.Click(popup.immediatelyButton);
            Assert.True(Game.Until(() => !lab.isProduction && popup.descriptionObject.activeSelf, 5f));
            // The lab's stock of the first buff goes from 2 to 3.
            Assert.Equal(3, servers.State.Accounts["10001"].Buffs.Single(b => b.id == "buff01").cnt);
            Assert.Equal("3", panels[0].buffCntLabel.text);
            // 500 gems less the 5-gem finish.
            Assert.Equal(495, GameData.userDataInfo.userResourceData.gem);
            ShelterPlay.NoFaults();
        }
    }

    [Fact]
    public void BuffRules_TooFewGemsToFinishLeadToTheShopsGemTab()
    {
        using (Servers servers = ShelterPlay.LogIn(a => a.Res.gem = 3))   // finishing now costs 5
        {
            SelectAndOpen("itemProduction");
            BuffPopupManager popup = BuffPopupManager.Instance;
            ShelterPlay.DragDrop(popup.grid.GetComponentsInChildren<BuffPanel>()[1].buffIconButton.gameObject, popup.emptyBuff.gameObject);
            Assert.True(Game.Until(() => ShelterPlay.Room("itemProduction").isProduction, 5f));

            Game.Click(popup.immediatelyButton);
            Game.Frames(2);
            CheckPopupManager check = PopupManager.Instance.AccessPopup("CheckPopup").GetComponent<CheckPopupManager>();
            Assert.Equal("GEM", check.iconSprite.spriteName);
            // With too few gems the client never sends the finish request and offers the gem
            // prompt instead.
            Assert.DoesNotContain(servers.State.Requests, r => r.Cmd == "req_produce_item_end");

            Game.Click(check.confirmButton);
            Assert.True(Game.Until(() => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "Shop"
                && ShopManager.Instance != null, 10f));
            Game.Seconds(1);
            Assert.True(ShopManager.Instance.uIToggles[0].value);   // the gem tab
        }
    }
}
