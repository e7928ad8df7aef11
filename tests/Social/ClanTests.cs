// J40: clans — search, view, apply, cancel, create with an emblem (an empty name refused), and a member leaving.
using System.Linq;
using Renvanex;
using UnityEngine;
using Xunit;

public class ClanTests
{
    [Fact]
    public void J40_Clans_SearchViewApplyCancelAndCreateWithAnEmblem()
    {
        // 10005 has no clan, so the clan button opens the search popup rather than chat.
        using (Servers servers = Social.LogIn("10005"))
        {
            Game.Click(ClanPopupManager.Instance.clanOpenButton);
            Game.Frames(1);
            ClanSearchManager search = ClanSearchManager.Instance;
            Social.Opened(search.closeButton);

            search.searchInput.value = "Night";
            Game.Click(search.searchButton);
            Assert.True(Game.Until(() => Social.Rows<ClanPanel>(search.clanGridObjec.transform).Count == 1), Game.LogText);
            ClanPanel row = Social.Rows<ClanPanel>(search.clanGridObjec.transform)[0];
            Assert.Equal("Night Owls", row.clanName.text);
            // Member count over the limit: one member of twenty.
            Assert.Equal("1/20", row.clanMemberCnt.text);
            Assert.Equal("900", row.clanPoint.text);

            Game.Click(row.infoDetailButton);
            Game.Frames(1);
            ClanInfoManager info = ClanInfoManager.Instance;
            Social.Opened(info.closeButton);
            Assert.Equal("Night Owls", info.clanNameLabel.text);
            Assert.Equal("Hana", info.masterNameLabel.text);
            Assert.True(info.joinButton.gameObject.activeSelf);

            Game.Click(info.joinButton);
            // Applying swaps the join button for cancel and marks the player as subscribed. The
            // chat popup also opens.
            Assert.True(Game.Until(() => info.cancelButton.gameObject.activeSelf), Game.LogText);
            Assert.Equal(CLAN_SUBSCRIPTION_SATE.SUBSCRIPTION, GameData.userDataInfo.userData.clanState);
            Assert.Contains("10005", servers.State.FindClan("clan002").Applicants);
            Social.Opened(ClanChatManager.Instance.closeButton);

            Game.Click(info.cancelButton);
            // Cancelling closes both the info popup and the chat popup, and removes the
            // application on the server.
            Assert.True(Game.Until(() => !info.gameObject.activeSelf && !ClanChatManager.Instance.gameObject.activeSelf), Game.LogText);
            Assert.Equal(CLAN_SUBSCRIPTION_SATE.NONE, GameData.userDataInfo.userData.clanState);
            Assert.DoesNotContain("10005", servers.State.FindClan("clan002").Applicants);

            Game.Click(ClanPopupManager.Instance.clanOpenButton);
            Social.Opened(search.closeButton);
            Game.Click(search.createButton);
            Game.Frames(1);
            ClanCreateManager create = ClanCreateManager.Instance;
            Social.Opened(create.closeButton);
            // An empty name is refused with the clanNameNone popup.
            Game.Click(create.createButton);
            Game.Frames(2);
            // The two frames above let the popup appear before its text is read.
            Assert.Equal(NGUILocalization.GetValue("clanNameNone"), Game.Find<ConfirmPopupManager>().descriptionLabel.text);

            create.clanNameLabel.transform.parent.GetComponent<UIInput>().value = "Red Dawn";
            create.clanDescriptionInput.value = "Dawn patrol";
            Game.Click(create.clanMarkButton);
            Game.Frames(2);
            // Child index 1 is the second emblem, which the checks below expect as "mark_2".
            Game.Click(ClanMarkPopupManager.Instance.uiGrid.transform.GetChild(1));
            Game.Click(create.createButton);
            Assert.True(Game.Until(() => Game.Find<ClanManager>() != null), Game.LogText);
            Social.Opened(ClanManager.Instance.closeButton);

            Assert.Equal("Red Dawn", ClanManager.Instance.clanNameLabel.text);
            Assert.Equal("mark_2", ClanManager.Instance.clanIconSprite.spriteName);
            // The creator becomes master and the only member.
            Assert.Equal(CLAN_RANK.MASTER, GameData.userDataInfo.userData.clanRank);
            GameServer.Clan made = servers.State.Clans.Single(c => c.Data.clanName == "Red Dawn");
            Assert.Equal(new[] { "10005" }, made.Members);
            Assert.Equal("mark_2", made.Data.clanIconName);
            Social.ChatLoggedIn(servers, "10005");
            Assert.Empty(Servers.Errors);
        }
    }

    [Fact]
    public void J40_ClanMember_LeavesFromTheInfoPopupAndThenSearchesAgain()
    {
        // 10002 is a member of clan001 but not its master, so the detail button opens
        // ClanInfoManager, which offers leaving.
        using (Servers servers = Social.LogIn("10002"))
        {
            Game.Click(ClanPopupManager.Instance.clanOpenButton);
            Game.Frames(1);
            ClanChatManager chat = ClanChatManager.Instance;
            Social.Opened(chat.closeButton);
            Social.ChatLoggedIn(servers, "10002");
            Game.Click(chat.detailPopupOpenButton);
            Game.Frames(1);
            ClanInfoManager info = ClanInfoManager.Instance;
            Social.Opened(info.closeButton);
            Assert.Equal("Iron Shelter", info.clanNameLabel.text);
            Assert.Equal("3/20", info.memberCntLabel.text);
            Assert.Equal(new[] { "Commander", "Mina", "Jun" }, Social.Rows<ClanMemberPanel>(info.memberListParentTransform).Select(r => r.nameLabel.text));
            Assert.True(info.secessionButton.gameObject.activeSelf);

            Game.Click(info.secessionButton);
            // Waits for the state change first, then for both popups to close.
            Assert.True(Game.Until(() => GameData.userDataInfo.userData.clanState == CLAN_SUBSCRIPTION_SATE.NONE), Game.LogText);
            Assert.DoesNotContain("10002", servers.State.FindClan("clan001").Members);
            Assert.True(Game.Until(() => !info.gameObject.activeSelf && !chat.gameObject.activeSelf), Game.LogText);
            Assert.Null(GameData.clanData);
            // With no clan left, the clan button opens search again.
            Game.Click(ClanPopupManager.Instance.clanOpenButton);
            Game.Frames(1);
            Assert.NotNull(ClanSearchManager.Instance);
            Assert.True(ClanSearchManager.Instance.gameObject.activeInHierarchy);
            Assert.Empty(Servers.Errors);
        }
    }

    /// <summary>
    /// Waits for the confirm popup and dismisses it. It returns the description, plus " | " and the
    /// time label when popupTable02 is shown. Callers match penalty text with StartsWith because
    /// the remaining time varies.
    /// </summary>
    static string Confirmed()
    {
        Assert.True(Game.Until(() => Game.Find<ConfirmPopupManager>() != null), Game.LogText);
        ConfirmPopupManager popup = Game.Find<ConfirmPopupManager>();
        string text = popup.descriptionLabel.text + (popup.popupTable02.gameObject.activeSelf ? " | " + popup.timeLabel.text : "");
        Game.Click(popup.confirmButton);
        Game.Frames(1);
        return text;
    }

    [Fact]
    public void ClanRefusals_SpecialCharactersRejoinPenaltyDuplicateNameAndApplicantChat()
    {
        using (Servers servers = Social.LogIn("10005", s =>
        {
            // A 600-second rejoin wait starting now keeps 10005 under the dropout penalty for this
            // whole test.
            s.State.ClanRejoinWaitSeconds = 600;
            s.State.Find("10005").ClanLeftAt = s.State.Now;
        }))
        {
            Game.Click(ClanPopupManager.Instance.clanOpenButton);
            ClanSearchManager search = ClanSearchManager.Instance;
            Social.Opened(search.closeButton);
            search.searchInput.value = "Night&";
            Game.Click(search.searchButton);
            // Five frames leave room for a request; none may be sent for a query containing "&".
            Game.Frames(5);
            Assert.DoesNotContain(servers.State.Requests, r => r.Cmd == "req_clan_search");

            search.searchInput.value = "Night";
            Game.Click(search.searchButton);
            Assert.True(Game.Until(() => Social.Rows<ClanPanel>(search.clanGridObjec.transform).Count == 1), Game.LogText);
            Game.Click(Social.Rows<ClanPanel>(search.clanGridObjec.transform)[0].infoDetailButton);
            ClanInfoManager info = Game.Find<ClanInfoManager>();
            Social.Opened(info.closeButton);
            Game.Click(info.joinButton);
            Assert.StartsWith(NGUILocalization.GetValue("dropoutPenalty") + " | ", Confirmed());
            Assert.Equal(CLAN_SUBSCRIPTION_SATE.NONE, GameData.userDataInfo.userData.clanState);
            // The refused join leaves the player unsubscribed and adds no applicant.
            Assert.Empty(servers.State.FindClan("clan002").Applicants);
            Game.Click(info.closeButton);
            Assert.True(Game.Until(() => !info.gameObject.activeSelf), Game.LogText);

            Game.Click(search.createButton);
            ClanCreateManager create = Game.Find<ClanCreateManager>();
            Social.Opened(create.closeButton);
            // Differs from the existing "Night Owls" only in case. Once the penalty is lifted, the
            // test expects duplicateName.
            create.clanNameLabel.transform.parent.GetComponent<UIInput>().value = "night owls";
            Game.Click(create.createButton);
            Assert.StartsWith(NGUILocalization.GetValue("dropoutPenalty") + " | ", Confirmed());
            // Writes go under State.Sync, the lock the server state shares with the test's other
            // writes.
            lock (servers.State.Sync) servers.State.ClanRejoinWaitSeconds = 0;
            Game.Click(create.createButton);
            Assert.Equal(NGUILocalization.GetValue("duplicateName"), Confirmed());
            // Three clans means neither refused attempt created one.
            Assert.Equal(3, servers.State.Clans.Count);
            Game.Click(create.closeButton);
            Assert.True(Game.Until(() => !create.gameObject.activeSelf && search.createButton.enabled), Game.LogText);

            Game.Click(Social.Rows<ClanPanel>(search.clanGridObjec.transform)[0].infoDetailButton);
            Social.Opened(info.closeButton);
            // With the penalty gone the join succeeds and opens the applicant's chat. There, the
            // detail button is disabled.
            Game.Click(info.joinButton);
            Assert.True(Game.Until(() => Game.Find<ClanChatManager>() != null), Game.LogText);
            ClanChatManager chat = ClanChatManager.Instance;
            Social.Opened(chat.closeButton);
            Assert.False(chat.detailPopupOpenButton.enabled);
            chat.chatInput.value = "hello?";
            Game.Click(chat.sendButton);
            // The server's refusal text is shown verbatim, and nothing is stored in the clan chat.
            Assert.Equal("잘못된 요청입니다.\n가입대기", Confirmed());
            Assert.Empty(servers.State.FindClan("clan002").Chat);
        }
    }
}
