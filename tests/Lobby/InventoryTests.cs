// J15: the inventory popup's tabs, and using coins, energy and cubes from it.
using System.Linq;
using Renvanex;
using UnityEngine;
using Xunit;

public class InventoryTests
{
    static InventoryItemPanel[] Shown()
    {
        return Game.Find<InventoryPopupManager>().uiGrid.GetComponentsInChildren<InventoryItemPanel>();
    }

    static void Use(string sprite)
    {
        // With two cubes listed, the first one is used.
        Game.Click(Shown().First(p => p.sprite.spriteName == sprite).button);
        Game.Frames(1);
    }

    static string Ask()
    {
        Assert.True(Game.Until(() => GameObject.Find("ConfirmPopup") != null || GameObject.Find("CheckPopup") != null, 5));
        GameObject check = GameObject.Find("CheckPopup");
        // Whichever popup appeared is read, CheckPopup first when both exist.
        return check != null ? check.GetComponent<CheckPopupManager>().descriptionLabel.text : Game.Find<ConfirmPopupManager>().descriptionLabel.text;
    }

    [Fact]
    public void J15_Inventory_ListsItemsByTabAndUsingThemAddsCoinsOrOpensACube()
    {
        using (Servers s = LobbyTests.Login())
        {
            Game.Click(Game.Object("LobbyManager/right/inventoryButton"));
            Game.Frames(2);
            Assert.Equal(new[] { "COIN", "ENERGY", "in_cube", "in_cube" }, Shown().Select(p => p.sprite.spriteName));
            Game.Click(Game.Object("InventoryPopup/tabs/energy"));
            Assert.Equal(new[] { "x20" }, Shown().Select(p => p.cntLabel.text));
            Game.Click(Game.Object("InventoryPopup/tabs/coin"));
            Assert.Equal(new[] { "COIN" }, Shown().Select(p => p.sprite.spriteName));
            Game.Click(Game.Object("InventoryPopup/tabs/cube"));
            // The two cubes differ in their button sprites.
            Assert.Equal(new[] { "box", "inventory1" }, Shown().Select(p => p.button.normalSprite));
            Assert.Equal("1ch", Shown()[1].itmeLabel.text);
            Game.Click(Game.Object("InventoryPopup/tabs/all"));

            // Coins within the storage: one confirmation, then the coins are added and the item goes.
            Use("COIN");
            Assert.Equal("X500", Ask());
            Game.Click(Game.Object("ConfirmPopup/confirmButton"));
            // 3000 coins before plus the item's 500 gives 3500, within the 10,000 storage.
            Assert.True(Game.Until(() => GameData.userDataInfo.userResourceData.coin == 3500, 5), Game.LogText);
            Game.Frames(2);
            lock (s.State.Sync) Assert.Equal(3500, s.State.Accounts["10001"].Res.coin);
            Assert.Equal(new[] { "ENERGY", "in_cube", "in_cube" }, Shown().Select(p => p.sprite.spriteName));

            // A cube: the server draws its cards, they join the player's cards, and the cube effect plays.
            Use("in_cube");
            Assert.Equal(NGUILocalization.GetValue("openCubeTitle"), Ask());
            Game.Click(Game.Object("ConfirmPopup/confirmButton"));
            // The cube used has id CUBE; the other cube stays listed.
            Assert.True(Game.Until(() => !GameData.userDataInfo.userInventoryDataList.Any(i => i.id == "CUBE"), 5), Game.LogText);
            lock (s.State.Sync)
                Assert.Equal(s.State.Accounts["10001"].Cards.Select(c => c.id + "x" + c.cnt).OrderBy(x => x),
                    GameData.userDataInfo.userCardDataList.Select(c => c.id + "x" + c.cnt).OrderBy(x => x));
            CubeOpenEffect effect = Game.Find<CubeOpenEffect>();
            Assert.NotNull(effect);
            Assert.Equal("box_un", effect.cubeSprite.spriteName);
            Assert.Equal(new[] { "ENERGY", "in_cube" }, Shown().Select(p => p.sprite.spriteName));
            Assert.True(Game.Until(() => Game.Find<CubeOpenPopup>() != null, 5));
            lock (s.State.Sync) Assert.Equal(3, s.State.Accounts["10001"].Mission("a_a_treasureHunter").cnt);   // one more cube opened
            Assert.Empty(Servers.Errors);
        }
    }

    [Fact]
    public void Inventory_EnergyIsCheckedAgainstTheEnergyStorage()
    {
        // 190 energy plus the item's 20 would give 210, past the 200 storage, so a warning comes
        // before the energy is added.
        using (Servers s = LobbyTests.Login(state => state.Accounts["10001"].Res.energy = 190))
        {
            Game.Click(Game.Object("LobbyManager/right/inventoryButton"));
            Game.Frames(2);
            Use("ENERGY");
            Assert.Equal("X20", Ask());
            Game.Click(Game.Object("ConfirmPopup/confirmButton"));
            // One frame for the storage warning to replace the confirmation.
            Game.Frames(1);
            Assert.Equal(NGUILocalization.GetValue("resourceCheck"), Ask());
            Game.Click(Game.Object("CheckPopup/confirmButton"));
            // The energy stops at the 200 storage, and the item is still used up.
            Assert.True(Game.Until(() => GameData.userDataInfo.userResourceData.energy == 200, 5), Game.LogText);
            lock (s.State.Sync) Assert.DoesNotContain(s.State.Accounts["10001"].Inventory, i => i.id == "ENERGY");
        }
    }
}
