// J10: the settings popup, opened from the Lobby's setting button, shows the user id and the version; its links open their pages.
using Renvanex;
using UnityEngine;
using Xunit;

public class SettingsTests
{
    [Fact]
    public void J10_Settings_ShowsUserIdAndVersionAndOpensTheLinks()
    {
        using (Servers servers = Servers.Start("Lobby"))
        {
            Game.Frames(5);
            Game.Click(LobbyManager.Instance.settingButton);
            Game.Frames(2);
            string popup = "PopupManager/panel/SettingPoppup/";
            Assert.Equal("10001", Game.Object(popup + "userIdLabel").GetComponent<UILabel>().text);
            Assert.Equal(Application.version, Game.Object(popup + "gameVersionLabel").GetComponent<UILabel>().text);

            Game.Click(Game.Object(popup + "privacyLinkButton"));
            Game.Click(Game.Object(popup + "userLicenseAgreementButton"));
            Assert.Equal(new[] { "http://www.gamestudio.example/?page_id=1107", "http://www.gamestudio.example/?page_id=1119" }, Application.OpenedUrls);

            Game.Click(Game.Object(popup + "closeButton"));
            Game.Frames(2);
            Assert.Null(GameObject.Find("PopupManager/panel/SettingPoppup"));
        }
    }
}
