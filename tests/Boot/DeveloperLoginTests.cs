// J2: the developer login screen (TempIntroManager) logs a typed user id in and loads the Lobby.
using System.Linq;
using Renvanex;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class DeveloperLoginTests
{
    [Fact]
    public void J2_DeveloperLogin_RefusesAnEmptyIdAndLogsAKnownIdIn()
    {
        using (Servers servers = Servers.Start("TempIntro"))
        {
            Game.Frames(2);
            var label = Game.Object("TempIntroManager/contentLabel").GetComponent<UILabel>();
            var button = Game.Object("TempIntroManager/startButton");

            Game.Click(button);
            Assert.Equal("ID값 없음", label.text);

            Game.Object("TempIntroManager/idInput").GetComponent<UIInput>().value = "10001";
            // A first try whose time check fails stays on this screen; pressing start again logs in.
            servers.Server.Fail("/timer/manage", 5);
            Game.Click(button);
            Assert.True(Game.Until(() => { lock (servers.State.Sync) return servers.State.Requests.Count(r => r.Path == "/timer/manage") == 5; }), Game.LogText);
            Game.Seconds(1);
            Game.Click(button);
            Assert.True(Game.Until(() => SceneManager.GetActiveScene().name == "Lobby" && TimerManager.isGetTimer), Game.LogText);

            Assert.Equal("10001", GameData.userDataInfo.userData.id);
            Assert.Equal(servers.State.Accounts["10001"].Res.gem, GameData.userDataInfo.userResourceData.gem);
            Assert.True(Servers.Errors.Length == 0, string.Join("\n", Servers.Errors));
        }
    }
}
