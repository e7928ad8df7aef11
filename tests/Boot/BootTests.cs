// J1: the boot chain from IntroManager, behind the certificate: server and version checks, the bundle check and
// download, sign-in, account mapping or creation, login, game data, server time, then the Lobby.
using System.IO;
using System.Linq;
using Renvanex;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class BootTests
{
    static bool InLobby() { return SceneManager.GetActiveScene().name == "Lobby"; }

    static ConfirmPopupManager OpenConfirmPopup()
    {
        ConfirmPopupManager popup = Object.FindObjectOfType<ConfirmPopupManager>();
        // A popup that exists but is not active in the hierarchy counts as none.
        return popup != null && popup.gameObject.activeInHierarchy ? popup : null;
    }

    [Fact]
    public void J1_Boot_DownloadsBundlesSignsInLogsInAndLoadsTheLobby()
    {
        using (Servers servers = Servers.Start())
        {
            // Maps the sign-in id to the seeded account so the boot logs into it instead of
            // creating one.
            servers.State.MapPlatform("g-player-1", "10001");
            Engine.LoadScene("Intro");

            Assert.True(Game.Until(() => Object.FindObjectOfType<CheckPopupManager>() != null), Game.LogText);
            CheckPopupManager check = Object.FindObjectOfType<CheckPopupManager>();
            // Only the notice's start is compared because more text follows it.
            Assert.StartsWith(NGUILocalization.GetValue("bundleDownloadNotice"), check.descriptionLabel.text);
            Game.Click(check.confirmButton);

            // The server time comes last in the chain, so it marks a finished boot.
            Assert.True(Game.Until(() => InLobby() && TimerManager.isGetTimer), Game.LogText);
            Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, "bundles", "fullillustspine")));
            Assert.Equal(servers.State.BundleVersion, WebManager.Instance.BundleVersion);
            Assert.NotNull(Object.FindObjectOfType<IllustSpine>());
            Assert.Equal("10001", GameData.userDataInfo.userData.id);
            Assert.Equal(servers.State.Accounts["10001"].Res.coin, GameData.userDataInfo.userResourceData.coin);
            Assert.NotEmpty(GameData.gameRoomDataInfoList);
        }
    }

    [Fact]
    public void Boot_CreatesAnAccountForANewSignIn()
    {
        // No mapping is made for g-player-1 here, so sign-in must create a new account.
        using (Servers servers = Servers.Start("Intro"))
        {
            Assert.True(Game.Until(() => Object.FindObjectOfType<CheckPopupManager>() != null), Game.LogText);
            Game.Click(Object.FindObjectOfType<CheckPopupManager>().confirmButton);
            Assert.True(Game.Until(InLobby), Game.LogText);
            string id = GameData.userDataInfo.userData.id;
            Assert.NotEqual("10001", id);
            Assert.Equal(id, servers.State.Platforms["g-player-1"]);
            Assert.Contains(servers.State.Requests, r => r.Path == "/account/userCreate");
        }
    }

    [Fact]
    public void Boot_MaintenanceShowsTheNoticeAndStops()
    {
        using (Servers servers = Servers.Start())
        {
            servers.State.Maintenance = "back at noon";
            Engine.LoadScene("Intro");
            Assert.True(Game.Until(() => OpenConfirmPopup() != null), Game.LogText);
            // The server's maintenance message is appended to the localised notice.
            Assert.Equal(NGUILocalization.GetValue("serverMaintenanceNotice") + "back at noon", OpenConfirmPopup().descriptionLabel.text);
            Game.Click(OpenConfirmPopup().confirmButton);
            Assert.True(Engine.QuitRequested);
            // The boot stops before the version check.
            Assert.DoesNotContain(servers.State.Requests, r => r.Path == "/check/appVersion");
        }
    }

    [Fact]
    public void Boot_FiveFailedTriesShowTheServerError()
    {
        using (Servers servers = Servers.Start())
        {
            // The first five server checks fail with code 2.
            servers.Server.Fail("/check/server", 5, 2);
            Engine.LoadScene("Intro");
            Assert.True(Game.Until(() => OpenConfirmPopup() != null), Game.LogText);
            Assert.StartsWith(NGUILocalization.GetValue("serverResponseError"), OpenConfirmPopup().descriptionLabel.text);
            // Exactly five tries: none are made after the fifth failure.
            Assert.Equal(5, servers.State.Requests.Count(r => r.Path == "/check/server"));
            Assert.False(InLobby());
        }
    }
}
