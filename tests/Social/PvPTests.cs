// J46: the mode popup (Lobby's fight button) shows the PvP keys and chooses PvP or story; PvP matching waits,
// shows the versus popup and loads BattleScene.
using System.Linq;
using Renvanex;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class PvPTests
{
    /// <summary>Watches the screen each frame (after the coroutines, before the scene load at the frame's end) for the versus popup.</summary>
    class VersusWatch : MonoBehaviour
    {
        public bool seen;
        void LateUpdate() { if (FindObjectOfType<MatchingPopup>() != null) seen = true; }
    }

    internal static SelectModePopup OpenModePopup()
    {
        Assert.True(Game.Until(() => LobbyManager.Instance != null && !GameData.isCheckWebMessage), Game.LogText);
        Game.Frames(5);
        Game.Click(LobbyManager.Instance.fightButton);
        Game.Frames(2);
        SelectModePopup popup = Game.Find<SelectModePopup>();
        Assert.NotNull(popup);
        return popup;
    }

    [Fact]
    public void J46_PvP_KeysMatchingVersusAndBattleScene()
    {
        using (Servers servers = Servers.LogIn("10001", s =>
        {
            GameServer.Account a = s.State.Accounts["10001"];
            a.Save.cardKeyCnt = 5;
            a.Cards = s.State.CardTable.Where(c => c.id != "mine").Select(c => new GameServer.UserCardData { id = c.id, level = 1, cnt = 1 }).ToList();
            s.State.Random = new FixedDraws(11);    // the NORMAL pool's 12th card is mine
        }))
        {
            SelectModePopup popup = OpenModePopup();
            PvPUIManager pvp = popup.GetComponentInChildren<PvPUIManager>();
            Assert.All(pvp.uiSpriteList, s => Assert.Equal("key_on", s.spriteName));
            Assert.Equal("box_on", pvp.cubeSprite.spriteName);

            // Five keys open the PvP cube: the server spends them and the drawn cards, the new mine too, join the player's.
            Game.Click(pvp.cubeOpenButton);
            Assert.True(Game.Until(() => Game.Find<CubeOpenPopup>() != null, 5f), Game.LogText);
            GameServer.Account account = servers.State.Accounts["10001"];
            Assert.True(Game.Until(() => account.Mission("a_a_treasureHunter").cnt == 3, 5f), Game.LogText);
            lock (servers.State.Sync)
            {
                Assert.Equal(0, account.Save.cardKeyCnt);
                Assert.Equal(account.Cards.Select(c => c.id + "x" + c.cnt).OrderBy(x => x), GameData.userDataInfo.userCardDataList.Select(c => c.id + "x" + c.cnt).OrderBy(x => x));
            }
            Assert.Same(GameData.userDataInfo.userCardDataList.Single(c => c.id == "mine"), GameData.gameCardDataInfoList.Single(c => c.cardData.id == "mine").userCardData);
            Assert.Empty(Servers.Errors);

            // The spent keys stay spent: a redrawn panel shows none and a closed cube.
            Engine.LoadScene("Lobby");
            popup = OpenModePopup();
            pvp = popup.GetComponentInChildren<PvPUIManager>();
            Assert.All(pvp.uiSpriteList, s => Assert.Equal("key_off", s.spriteName));
            Assert.Equal("box_off", pvp.cubeSprite.spriteName);

            var watch = new GameObject("watch").AddComponent<VersusWatch>();
            Object.DontDestroyOnLoad(watch.gameObject);
            Game.Click(popup.pvpButton);
            Game.Frames(1);
            MatchingLoadingPopup matching = Game.Find<MatchingLoadingPopup>();
            Assert.NotNull(matching);
            Assert.Equal("no", matching.cancelButton.normalSprite);
            Game.Seconds(0.9f);
            Assert.Equal("Lobby", SceneManager.GetActiveScene().name);
            Assert.False(watch.seen);

            Assert.True(Game.Until(() => SceneManager.GetActiveScene().name == "BattleScene", 10f), Game.LogText);
            Assert.True(watch.seen);
        }
    }

    [Fact]
    public void J46_ModePopup_StoryGoesToStagesAndMatchingCanBeCancelled()
    {
        using (Servers servers = Servers.Start("Lobby"))
        {
            SelectModePopup popup = OpenModePopup();
            Game.Click(popup.pvpButton);
            Game.Frames(1);
            Game.Click(Game.Find<MatchingLoadingPopup>().cancelButton);
            Game.Seconds(4f);
            Assert.Null(Game.Find<MatchingLoadingPopup>());
            Assert.Null(Game.Find<MatchingPopup>());
            Assert.Equal("Lobby", SceneManager.GetActiveScene().name);

            popup = OpenModePopup();
            Game.Click(popup.storyButton);
            Assert.True(Game.Until(() => SceneManager.GetActiveScene().name == "BattlePreparation", 10f), Game.LogText);
        }
    }
}
