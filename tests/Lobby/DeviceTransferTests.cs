// J11: moving the account to another device from the settings popup (send a code, receive with id and code).
using Renvanex;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class DeviceTransferTests
{
    /// <summary>
    /// Fills the receive fields and taps the check button.
    /// </summary>
    static void Check(string id, string code)
    {
        var popup = Game.Find<ChangeDevicePopupManager>();
        popup.inputUserId.value = id;
        popup.inputbackUpKey.value = code;
        Game.Click(Game.Object("ChangeDevicePopup/checkButton"));
    }

    static string Confirmation()
    {
        Assert.True(Game.Until(() => GameObject.Find("ConfirmPopup") != null, 5), Game.LogText);
        return Game.Find<ConfirmPopupManager>().descriptionLabel.text;
    }

    static void OpenSettings()
    {
        Game.Click(Game.Object("LobbyManager/top/settingButton"));
        Game.Frames(2);
    }

    [Fact]
    public void J11_DeviceTransfer_SendShowsTheCodeAndReceiveMovesTheAccount()
    {
        using (Servers s = Servers.Start("Lobby"))
        {
            Game.Seconds(1);
            OpenSettings();
            Game.Click(Game.Object("SettingPoppup/deviceChangeButton"));
            Assert.True(Game.Until(() => GameObject.Find("ChangeDevicePopup") != null, 5), Game.LogText);
            var popup = Game.Find<ChangeDevicePopupManager>();
            string code = s.State.Accounts["10001"].TransferCode;
            // The transfer code exists on the server once the send popup has opened.
            Assert.False(string.IsNullOrEmpty(code));
            Assert.Equal("10001", popup.inputUserId.value);
            Assert.Equal(code, popup.inputbackUpKey.value);
            Assert.Equal(code, popup.labelbackUpKey.text);
            // On the send side the code is shown but cannot be edited.
            Assert.False(popup.inputbackUpKey.enabled);
            Game.Click(Game.Object("ChangeDevicePopup/checkButton"));
            Game.Frames(1);
            Assert.Null(GameObject.Find("ChangeDevicePopup"));

            // Receiving: empty fields are refused, one message at a time.
            Game.Click(Game.Object("SettingPoppup/accountLinkingButton"));
            Game.Frames(1);
            // Receiving reuses the same popup with empty, editable fields.
            Assert.Equal("", popup.inputUserId.value);
            Assert.True(popup.inputUserId.enabled);
            Check("", "");
            // An empty id is refused before the key is looked at.
            Assert.Equal("매핑할 유저 ID를 입력해주세요.", Confirmation());
            Game.Click(Game.Object("ConfirmPopup/confirmButton"));
            Check("10001", "");
            Assert.Equal("백업키를 입력해주세요.", Confirmation());
            Game.Click(Game.Object("ConfirmPopup/confirmButton"));
            // Neither refusal sends a transfer request.
            lock (s.State.Sync) Assert.Null(s.State.Requests.Find(r => r.Cmd == "apply_user_change_device"));

            Check("10001", code);
            Assert.Equal(NGUILocalization.GetValue("changeDeviceSuccess"), Confirmation());
            // This device's platform id now maps to account 10001.
            lock (s.State.Sync) Assert.Equal("10001", s.State.Platforms[UnityEngine.Social.localUser.id]);
            Game.Click(Game.Object("ConfirmPopup/confirmButton"));
            // Confirming restarts the boot from Intro.
            Assert.True(Game.Until(() => SceneManager.GetActiveScene().name == "Intro", 10));
        }
    }

    [Fact]
    public void DeviceTransfer_RefusesAWrongCode()
    {
        using (Servers s = Servers.Start("Lobby"))
        {
            Game.Seconds(1);
            OpenSettings();
            Game.Click(Game.Object("SettingPoppup/deviceChangeButton"));
            Assert.True(Game.Until(() => GameObject.Find("ChangeDevicePopup") != null, 5));
            Game.Click(Game.Object("ChangeDevicePopup/checkButton"));
            Game.Frames(1);

            Game.Click(Game.Object("SettingPoppup/accountLinkingButton"));
            Game.Frames(1);
            Check("10001", "WRONG000");
            Assert.Equal(NGUILocalization.GetValue("serverRequestError"), Confirmation());
            // A wrong code leaves this device unmapped.
            lock (s.State.Sync) Assert.False(s.State.Platforms.ContainsKey(UnityEngine.Social.localUser.id));
            Game.Click(Game.Object("ConfirmPopup/confirmButton"));
            Game.Seconds(1);
            Assert.Equal("Lobby", SceneManager.GetActiveScene().name);
            // The scene stays Lobby and the popup stays open for another try.
            Assert.NotNull(GameObject.Find("ChangeDevicePopup"));
        }
    }
}
