// J8 (the lobby: player info, the lobby/shelter switch, the menu buttons) and J9 (the main character: talk and change).
using System.Linq;
using Renvanex;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class LobbyTests
{
    [Fact]
    public void J8_Lobby_ShowsThePlayerSwitchesViewsAndOpensTheMenus()
    {
        using (Login())
        {
            LobbyManager lobby = LobbyManager.Instance;
            Assert.Equal("Commander", lobby.userNameLabel.text);
            Assert.Equal("Iron Shelter", lobby.clanNameLabel.text);
            Assert.Equal("5", lobby.userLevelLabel.text);
            // 120 of 500 gives a fill of 0.24, compared to three decimals.
            Assert.Equal(120f / 500f, lobby.userLevelSprite.fillAmount, 3);
            Assert.Equal("10,000", TopMenuManager.Instance.maxCoinLabel.text);
            Assert.Equal("200", TopMenuManager.Instance.maxEnergyLabel.text);
            Assert.True(lobby.backgroundObject.activeSelf);
            Assert.Null(Game.Find<ShelterCamera>());

            // The change button fades to the shelter view and keeps the choice.
            Game.Click(Game.Object("LobbyManager/top/changeButton"));
            Game.Seconds(1);
            // LobbyViewIndex is 1 for the shelter view and 0 for the lobby view.
            Assert.Equal(1, PlayerPrefs.GetInt("LobbyViewIndex"));
            Assert.False(lobby.backgroundObject.activeSelf);
            Assert.True(lobby.roomButtonGrid.transform.parent.gameObject.activeSelf);
            // The button's sprite names the view it leads to: transition_home in the shelter,
            // transition_shelter in the lobby.
            Assert.Equal("transition_home", lobby.changeButtonSprite.spriteName);
            Assert.Equal(ShelterCamera.SHELTER_MODE.SHELTER, Game.Find<ShelterCamera>().shelterMode);

            // The next start of the lobby opens the shelter view; the button brings the lobby back.
            Engine.LoadScene("Lobby");
            Game.Seconds(1);
            lobby = LobbyManager.Instance;
            Assert.False(lobby.backgroundObject.activeSelf);
            Assert.NotNull(Game.Find<ShelterCamera>());
            Game.Click(Game.Object("LobbyManager/top/changeButton"));
            Game.Seconds(1);
            Assert.Equal(0, PlayerPrefs.GetInt("LobbyViewIndex"));
            Assert.True(lobby.backgroundObject.activeSelf);
            Assert.Equal("transition_shelter", lobby.changeButtonSprite.spriteName);
            Assert.Null(Game.Find<ShelterCamera>());

            // Each menu button opens its popup and that popup's close button removes it.
            foreach (var (button, popup) in new[] {
                ("left/noticeButton", "NoticePopup"), ("left/eventButton", "EventPopup"), ("left/postButton", "MailPopup"),
                ("top/settingButton", "SettingPoppup"), ("right/inventoryButton", "InventoryPopup"), ("right/fightButton", "SelectModePopup") })
            {
                Game.Click(Game.Object("LobbyManager/" + button));
                Game.Seconds(0.5f);
                Game.Click(Game.Object(popup + "/closeButton"));
                Game.Frames(1);
                // GameObject.Find returns only active objects, so a popup that is merely hidden
                // also passes.
                Assert.Null(GameObject.Find(popup));
            }
            Assert.Empty(Servers.Errors);

            // Each scene is reached from a freshly loaded lobby, because leaving the lobby unloads
            // it.
            foreach (var (button, scene) in new[] {
                ("left/friendButton", "Friend"), ("right/shopButton", "Shop"), ("right/rankingButton", "Ranking"), ("right/missionButton", "Mission") })
            {
                Engine.LoadScene("Lobby");
                Game.Seconds(0.5f);
                Game.Click(Game.Object("LobbyManager/" + button));
                Assert.True(Game.Until(() => SceneManager.GetActiveScene().name == scene, 10), scene);
                Game.Seconds(1);
            }

            // The battle button's mode popup leads to the stage choice.
            Engine.LoadScene("Lobby");
            Game.Seconds(0.5f);
            Game.Click(Game.Object("LobbyManager/right/fightButton"));
            Game.Frames(2);
            Game.Click(Game.Object("SelectModePopup/storyButton"));
            Assert.True(Game.Until(() => SceneManager.GetActiveScene().name == "BattlePreparation", 10));
        }
    }

    [Fact]
    public void J9_MainCharacter_TapTalksAndLongPressChangesTheCharacter()
    {
        using (Servers.Start("Lobby"))
        {
            Game.Seconds(1);
            LobbyManager lobby = LobbyManager.Instance;
            Assert.Equal("sasha", lobby.illustSpine.name);
            Assert.True(lobby.illustSpine.gameObject.activeInHierarchy);
            // The idle animation on track 0.
            Assert.Equal("emotion1", lobby.illustSpine.AnimationState.GetCurrent(0).Animation.Name);

            GameObject illust = Game.Object("LobbyManager/illustButton");
            Game.Click(illust);
            Game.Frames(1);
            Assert.True(lobby.talkTween.gameObject.activeSelf);
            Assert.Equal("Sasha", lobby.characterNameLabel.text);
            // A tap shows one of Sasha's four lines, sashaTalk01 to sashaTalk04.
            Assert.Contains(lobby.chatacterTalk.text, Enumerable.Range(1, 4).Select(i => NGUILocalization.GetValue("sashaTalk0" + i)));
            // The talk bubble is gone within 3.2 seconds.
            Game.Seconds(3.2f);
            Assert.False(lobby.talkTween.gameObject.activeSelf);

            // A long press opens the change popup with one cell per owned unit.
            illust.SendMessage("OnPress", true);
            Game.Seconds(0.6f);
            illust.SendMessage("OnPress", false);
            GameObject popup = Game.Object("IllustChangePopup");
            Game.Seconds(0.5f);
            UIButton[] cells = popup.GetComponentsInChildren<IllustCardPanel>().Select(c => c.GetComponent<UIButton>()).ToArray();
            // One cell per owned unit, in this order.
            Assert.Equal(new[] { "sasha", "tracey", "sena", "alice", "eva", "veronica", "kuroyami", "iris" }, cells.Select(c => c.normalSprite));

            // cells[1] is tracey; her portrait replaces the animated one at once.
            Game.Click(cells[1]);
            Game.Frames(1);
            Assert.True(lobby.illustTexture.gameObject.activeInHierarchy);
            Assert.False(lobby.illustSpine.gameObject.activeInHierarchy);
            Game.Click(Game.Object("IllustChangePopup/saveButton"));
            Game.Frames(1);
            Assert.Null(GameObject.Find("IllustChangePopup"));
            Assert.False(GameData.isCheckWebMessage);
            // The choice is kept in PlayerPrefs, which the reload below reads.
            Assert.Equal("tracey", PlayerPrefs.GetString("SelectMainCharacter"));
            Assert.Equal("tracey", lobby.illustTexture.mainTexture.name);
            Assert.True(lobby.illustTexture.gameObject.activeInHierarchy);
            Game.Click(illust);
            Assert.Equal("Tracey", lobby.characterNameLabel.text);

            // The choice is kept for the next start of the lobby.
            Engine.LoadScene("Lobby");
            Game.Seconds(1);
            Assert.True(LobbyManager.Instance.illustTexture.gameObject.activeInHierarchy);
            Assert.Equal("tracey", LobbyManager.Instance.illustTexture.mainTexture.name);
            Assert.Empty(Servers.Errors);
        }
    }

    /// <summary>The lobby as a player reaches it: the developer login (J2) with the seeded player's id.</summary>
    public static Servers Login(System.Action<GameServer.ServerState> seed = null)
    {
        // The seed changes the server state before the login.
        Servers servers = Servers.LogIn("10001", s => seed?.Invoke(s.State));
        // One second for the lobby to set up after the login.
        Game.Seconds(1);
        return servers;
    }
}
