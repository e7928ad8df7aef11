// J45: a friend accepted on the Friend scene reports the first-friend mission (/mission/management); the Mission
// scene, reached through the Lobby, resets the dailies, lists the missions by type and claims the reward.
using System.Linq;
using Renvanex;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class MissionTests
{
    /// <summary>
    /// Returns null when the mission is not in that table. Absence checks rely on this.
    /// </summary>
    static MissionPanel Panel(UITable table, string missionId)
    {
        return Social.Rows<MissionPanel>(table).SingleOrDefault(p => p.missionDataInfo.id == missionId);
    }

    [Fact]
    public void J45_Missions_ProgressFromAFriendResetListAndClaim()
    {
        using (Servers servers = FriendTests.StartWithRequests("10002"))
        {
            FriendManager friends = FriendManager.Instance;
            Assert.True(Game.Until(() => Social.Rows<FriendAddPanel>(friends.addFriendListUIGrid).Count == 1), Game.LogText);
            Game.Click(Social.Rows<FriendAddPanel>(friends.addFriendListUIGrid)[0].addButton);
            // Accepting Mina's request reports the first-friend mission to the server with a count
            // of one. The client dictionary then picks it up.
            Assert.True(Game.Until(() => servers.State.Find("10001").Missions.Any(m => m.id == "m_a_firstFriend" && m.cnt == 1)), Game.LogText);
            Assert.True(Game.Until(() => GameData.useMissionDataDictionary.ContainsKey("m_a_firstFriend")), Game.LogText);

            Game.Click(friends.backButton);
            // Waits for the Lobby and for no pending web message, then settles another second
            // before tapping.
            Assert.True(Game.Until(() => SceneManager.GetActiveScene().name == "Lobby" && !GameData.isCheckWebMessage), Game.LogText);
            Game.Seconds(1f);
            Game.Click(LobbyManager.Instance.missionButton.button);
            Assert.True(Game.Until(() => SceneManager.GetActiveScene().name == "Mission" && Game.Find<MissionManager>() != null), Game.LogText);
            MissionManager missions = MissionManager.Instance;
            Game.Frames(2);

            // Entering the Mission scene resets the dailies: the count drops to 0 and the server
            // records today's date.
            Assert.True(Game.Until(() => GameData.useMissionDataDictionary["d_a_playStoryMode"].cnt == 0), Game.LogText);
            Assert.Equal(servers.State.Now.Date, servers.State.Find("10001").DailyMissionReset);
            Assert.Equal(new[] { "d_a_playStoryMode" }, Social.Rows<MissionPanel>(missions.dailyMissionTable).Select(p => p.missionDataInfo.id));
            // Progress over goal: 0 of 3.
            Assert.Equal("0/3", Panel(missions.dailyMissionTable, "d_a_playStoryMode").missionCntLabel.text);
            Assert.Contains("a_a_treasureHunter", Social.Rows<MissionPanel>(missions.achievementTable).Select(p => p.missionDataInfo.id));
            // Achievements appear only in their own table, not the mission table.
            Assert.Null(Panel(missions.missionTable, "a_a_treasureHunter"));

            MissionPanel friend = Panel(missions.missionTable, "m_a_firstFriend");
            Assert.Equal("First friend", friend.titleLabel.text);
            Assert.Equal("1/1", friend.missionCntLabel.text);
            // "X10" is the reward count; claiming adds exactly 10 gems.
            Assert.Equal("X10", friend.rewardCntLabel.text);
            Assert.True(friend.receiveButton.enabled);
            Assert.False(Panel(missions.missionTable, "m_a_firstCardUpgrade").receiveButton.enabled);

            int gems = GameData.userDataInfo.userResourceData.gem;
            Game.Click(friend.receiveButton);
            // A claimed panel is hidden.
            Assert.True(Game.Until(() => !friend.gameObject.activeSelf), Game.LogText);
            Assert.Equal(gems + 10, GameData.userDataInfo.userResourceData.gem);
            Assert.Equal(servers.State.Find("10001").Res.gem, GameData.userDataInfo.userResourceData.gem);
            Assert.Equal(1, GameData.useMissionDataDictionary["m_a_firstFriend"].receiveCnt);

            // The next day's visit draws again after the reset, with the claimed group left out: every panel stays under its own type's table.
            Game.Click(missions.backButton);
            Assert.True(Game.Until(() => SceneManager.GetActiveScene().name == "Lobby" && LobbyManager.Instance != null), Game.LogText);
            // Advancing one day makes the next visit trigger another daily reset.
            servers.Server.Advance(System.TimeSpan.FromDays(1));
            Game.Seconds(1f);
            Game.Click(LobbyManager.Instance.missionButton.button);
            Assert.True(Game.Until(() => servers.State.Find("10001").DailyMissionReset == servers.State.Now.Date), Game.LogText);
            // Half a second after the reset lets the new panels be built before they are checked.
            Game.Seconds(0.5f);
            missions = MissionManager.Instance;
            Assert.Null(Panel(missions.missionTable, "m_a_firstFriend"));
            Assert.Null(Panel(missions.missionTable, "a_a_treasureHunter"));
            Assert.NotNull(Panel(missions.achievementTable, "a_a_treasureHunter"));
            Assert.Empty(Servers.Errors);
        }
    }

    [Fact]
    public void MissionClaim_GemOverflowIsRefusedAndLaterStepsWaitForTheirGoal()
    {
        using (Servers servers = Servers.Start())
        {
            // The cap equals the current gems, so any gem reward would overflow it.
            lock (servers.State.Sync) servers.State.GemMax = servers.State.Find("10001").Res.gem;
            Engine.LoadScene("Mission");
            Game.Frames(3);
            MissionManager missions = MissionManager.Instance;
            Assert.Equal("2/5", Panel(missions.missionTable, "m_a_visit").missionCntLabel.text);
            // A visit mission at 2 of 5 cannot be claimed yet.
            Assert.False(Panel(missions.missionTable, "m_a_visit").receiveButton.enabled);

            MissionPanel cube = Panel(missions.missionTable, "m_a_firstOpenCube");
            int gems = GameData.userDataInfo.userResourceData.gem;
            Game.Click(cube.receiveButton);
            Assert.True(Game.Until(() => Game.Find<ConfirmPopupManager>() != null), Game.LogText);
            Assert.Equal(NGUILocalization.GetValue("ownedGemOverflow"), Game.Find<ConfirmPopupManager>().descriptionLabel.text);
            Assert.Equal(gems, GameData.userDataInfo.userResourceData.gem);
            // The refused claim changes no gems and keeps the panel.
            Assert.True(cube.gameObject.activeSelf);
            Game.Click(Game.Find<ConfirmPopupManager>().confirmButton);

            // Lifting the cap lets the same claim succeed, adding 20 gems.
            lock (servers.State.Sync) servers.State.GemMax = int.MaxValue;
            Game.Click(cube.receiveButton);
            Assert.True(Game.Until(() => !cube.gameObject.activeSelf), Game.LogText);
            Assert.Equal(gems + 20, GameData.userDataInfo.userResourceData.gem);
        }
    }
}
