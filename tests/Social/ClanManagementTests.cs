// J41: the clan master edits the description, approves and rejects applicants, ejects a member, and deletes a clan.
using System.Linq;
using Renvanex;
using UnityEngine;
using Xunit;

public class ClanManagementTests
{
    /// <summary>
    /// Reaches management through the chat popup and its detail button. The player here is the clan
    /// master, so the detail button opens ClanManager. Chat is logged in first so the popup is
    /// fully connected before the test goes on.
    /// </summary>
    static ClanManager OpenManagement(Servers servers)
    {
        Game.Click(ClanPopupManager.Instance.clanOpenButton);
        Game.Frames(1);
        ClanChatManager chat = ClanChatManager.Instance;
        Social.Opened(chat.closeButton);
        Social.ChatLoggedIn(servers, GameData.userDataInfo.userData.id);
        Game.Click(chat.detailPopupOpenButton);
        Game.Frames(1);
        ClanManager manager = ClanManager.Instance;
        Social.Opened(manager.closeButton);
        return manager;
    }

    /// <summary>
    /// Names in row order for one of the manager's two lists: members or applicants.
    /// </summary>
    static string[] Names(GameObject list) { return Social.Rows<ClanManagerMemberPanel>(list.transform).Select(r => r.nameLabel.text).ToArray(); }

    [Fact]
    public void J41_ClanManagement_DescriptionApproveRejectAndEject()
    {
        // Leo (10005) applies before login. Five entries means three members plus the two
        // applicants, Kai and Leo.
        using (Servers servers = Social.LogIn("10001", s => s.Server.HandleWeb("/clan/join", "cmd=req_clan_join&userId=10005&clanId=clan001")))
        {
            Assert.True(Game.Until(() => GameData.clanMemberList.Count == 5), Game.LogText);
            ClanManager manager = OpenManagement(servers);
            Assert.Equal("Iron Shelter", manager.clanNameLabel.text);
            Assert.Equal(new[] { "Commander", "Mina", "Jun" }, Names(manager.clanMemberListObject));
            Assert.Equal(new[] { "Kai", "Leo" }, Names(manager.clanJoinListObject));
            // Deleting stays disabled while the master has other members. Compare the lone-master
            // test below.
            Assert.False(manager.deleteButton.enabled);

            manager.descriptionLabel.transform.parent.GetComponent<UIInput>().value = "Night shifts welcome";
            Game.Click(manager.modifiedButton);
            Assert.True(Game.Until(() => GameData.clanData.clanDescription == "Night shifts welcome"), Game.LogText);
            Assert.Equal("Night shifts welcome", servers.State.FindClan("clan001").Data.clanDescription);

            // Kai is the first applicant. After approval the server lists him as 10007.
            ClanManagerMemberPanel kai = Social.Rows<ClanManagerMemberPanel>(manager.clanJoinListObject.transform)[0];
            Game.Click(kai.okButton);
            Assert.True(Game.Until(() => Names(manager.clanMemberListObject).Length == 4), Game.LogText);
            Assert.Equal(new[] { "Leo" }, Names(manager.clanJoinListObject));
            Assert.Contains("10007", servers.State.FindClan("clan001").Members);

            ClanManagerMemberPanel leo = Social.Rows<ClanManagerMemberPanel>(manager.clanJoinListObject.transform)[0];
            Game.Click(leo.rejectButton);
            Assert.True(Game.Until(() => Names(manager.clanJoinListObject).Length == 0), Game.LogText);
            Assert.Empty(servers.State.FindClan("clan001").Applicants);

            ClanManagerMemberPanel commander = Social.Rows<ClanManagerMemberPanel>(manager.clanMemberListObject.transform).Single(r => r.nameLabel.text == "Commander");
            // The master's own row hides the eject button.
            Assert.False(commander.secessionButton.gameObject.activeSelf);
            ClanManagerMemberPanel jun = Social.Rows<ClanManagerMemberPanel>(manager.clanMemberListObject.transform).Single(r => r.nameLabel.text == "Jun");
            Game.Click(jun.secessionButton);
            Assert.True(Game.Until(() => !Names(manager.clanMemberListObject).Contains("Jun")), Game.LogText);
            // Ejecting Jun (10003) keeps the remaining members in their order, with the approved
            // 10007 last.
            Assert.Equal(new[] { "10001", "10002", "10007" }, servers.State.FindClan("clan001").Members);
            Assert.Empty(Servers.Errors);
        }
    }

    [Fact]
    public void J41_ClanManagement_ALoneMasterDeletesTheClan()
    {
        // 10006 is alone in clan003, so the delete button starts enabled.
        using (Servers servers = Social.LogIn("10006"))
        {
            Assert.True(Game.Until(() => GameData.clanMemberList.Count == 1), Game.LogText);
            ClanManager manager = OpenManagement(servers);
            Assert.True(manager.deleteButton.enabled);

            Game.Click(manager.deleteButton);
            // Two frames let the check popup appear before its confirm button is clicked.
            Game.Frames(2);
            Game.Click(Game.Find<CheckPopupManager>().confirmButton);
            Assert.True(Game.Until(() => ClanPopupManager.Instance.clanOpenButton.gameObject.activeSelf && !manager.gameObject.activeSelf), Game.LogText);
            // After deletion the client holds no clan data and no subscription state, and the
            // server has dropped clan003.
            Assert.Null(GameData.clanData);
            Assert.Equal(CLAN_SUBSCRIPTION_SATE.NONE, GameData.userDataInfo.userData.clanState);
            Assert.Null(servers.State.FindClan("clan003"));
            Assert.Empty(Servers.Errors);
        }
    }
}
