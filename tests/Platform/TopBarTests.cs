// J3: the top bar shows energy, coin and gem; a gain flies icons to its counter, which counts up; its shop buttons open
// scene Shop on their tab.
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Renvanex;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class TopBarTests
{
    static TopMenuManager Bar { get { return Game.Find<TopMenuManager>(); } }

    static int FlyingIcons() { return Bar.GetComponentsInChildren<ResourceMove>().Count(r => r.gameObject.activeInHierarchy); }

    static void OpenShopFromTheBar(int button)
    {
        Game.Click(Bar.shopButtons[button]);
        Assert.True(Game.Until(() => SceneManager.GetActiveScene().name == "Shop" && Bar.shopButtons.All(b => b.enabled)), Game.LogText);
    }

    [Fact]
    public void J3_TopResourceBar_ShowsTheResourcesCountsUpAGainAndOpensTheShopTab()
    {
        using (Servers s = Servers.LogIn())
        {
            Game.Seconds(1);
            UserResourceData res = GameData.userDataInfo.userResourceData;
            Assert.Equal(res.energy.ToString("n0"), Bar.energyLabel.text);
            Assert.Equal(res.coin.ToString("n0"), Bar.coinLabel.text);
            Assert.Equal(res.gem.ToString("n0"), Bar.gemLabel.text);
            Assert.Equal(GameData.coinStorageMax.ToString("n0"), Bar.maxCoinLabel.text);
            Assert.Equal(GameData.energyStorageMax.ToString("n0"), Bar.maxEnergyLabel.text);
            Assert.Equal((10000, 200), (GameData.coinStorageMax, GameData.energyStorageMax));   // the storage rooms at level 2

            // A gem mail is claimed: the gems rise, icons fly to the gem counter and it counts up to the new total.
            int gemBefore = res.gem;
            Game.Click(LobbyManager.Instance.postButton.button);
            Assert.True(Game.Until(() => Game.Find<MailPopupManager>() != null && Game.Find<MailPopupManager>().grid.GetComponentsInChildren<MailPanel>().Length > 0), Game.LogText);
            MailPanel gemMail = Game.Find<MailPopupManager>().grid.GetComponentsInChildren<MailPanel>().First(m => m.rewardSprite.spriteName == "GEM");
            Game.Click(gemMail.receiveButton);
            Assert.True(Game.Until(() => FlyingIcons() > 0), Game.LogText);
            Assert.Equal(20, FlyingIcons());
            Assert.Equal(gemBefore.ToString("n0"), Bar.gemLabel.text);

            var shown = new HashSet<string>();
            Assert.True(Game.Until(() => { shown.Add(Bar.gemLabel.text); return FlyingIcons() == 0 && Bar.gemLabel.text == res.gem.ToString("n0"); }), Game.LogText);
            Assert.True(res.gem > gemBefore);
            Assert.True(shown.Count > 3, string.Join(" ", shown));   // it counted up through several values

            // The energy shop button opens the Shop on its energy tab.
            OpenShopFromTheBar(0);
            Assert.True(ShopManager.Instance.uIToggles[3].value);
            Assert.False(ShopManager.Instance.uIToggles[0].value);

            // On a device that groups thousands with '.', a coin purchase counts up from "3.000" too.
            CultureInfo culture = CultureInfo.CurrentCulture;
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                Bar.UseResource();
                Assert.True(Game.Until(() => ShopManager.Instance.shopCoinPanels[0].itemId == "coinPack01"), Game.LogText);
                Game.Click(ShopManager.Instance.shopCoinPanels[0].purchraseButton);
                Assert.True(Game.Until(() => res.coin == 4000 && Bar.coinLabel.text == "4.000"), Bar.coinLabel.text);
            }
            finally { CultureInfo.CurrentCulture = culture; }
        }
    }

    [Fact]
    public void BackInTheLobby_AShopButtonActsOnceAndTheBarKeepsTwentyIcons()
    {
        using (Servers s = Servers.Start("Lobby"))
        {
            Game.Seconds(1);
            OpenShopFromTheBar(0);
            Game.Seconds(1);
            Game.Click(ShopManager.Instance.backButton);
            Assert.True(Game.Until(() => SceneManager.GetActiveScene().name == "Lobby" && Game.Find<LobbyManager>() != null), Game.LogText);
            Game.Seconds(1);

            AudioSource effect = GameObject.Find("SoundManager/effect").GetComponent<AudioSource>();
            int before = effect.Played.Count;
            Game.Click(Bar.shopButtons[1]);
            Assert.Equal(1, effect.Played.Count - before);
            Assert.Equal(20, Bar.GetComponentsInChildren<ResourceMove>(true).Length);
            Assert.True(Game.Until(() => SceneManager.GetActiveScene().name == "Shop" && Bar.shopButtons.All(b => b.enabled)), Game.LogText);
            Assert.True(ShopManager.Instance.uIToggles[2].value);
        }
    }
}
