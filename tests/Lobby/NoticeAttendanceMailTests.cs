// J12 (notices), J13 (daily attendance) and J14 (mail): the lobby's server-fed popups.
using System.Linq;
using Renvanex;
using UnityEngine;
using Xunit;

/// <summary>
/// Each case starts its own servers and account and changes server state only while holding
/// State.Sync.
/// </summary>
public class NoticeAttendanceMailTests
{
    [Fact]
    public void J12_Notices_OneTabPerNoticeAndATabShowsItsText()
    {
        using (Servers s = Servers.Start("Lobby"))
        {
            lock (s.State.Sync)
                s.State.Notices.Add(new GameServer.NoticeData { noticeId = 3, getTime = "2025-02-14 09:00:00", title = "Patch notes", contents = "Faster rooms." });
            Game.Seconds(1);
            Game.Click(Game.Object("LobbyManager/left/noticeButton"));
            var notice = Game.Find<NoticePopupManager>();
            // Three tabs are the two notices the server starts with plus the one added above,
            // which comes last.
            Assert.True(Game.Until(() => notice.tabParentGameObject.transform.childCount == 3, 5), Game.LogText);

            TabButton[] tabs = notice.tabParentGameObject.GetComponentsInChildren<TabButton>();
            Assert.Equal(new[] { "01mo 02d", "01mo 05d", "02mo 14d" }, tabs.Select(t => t.buttonLabel.text));
            // The popup opens on the first tab: it is lit and its notice is the one shown.
            Assert.Equal("Welcome, Commander", notice.noticeTitleLabel.text);
            Assert.Equal("main_button_on", tabs[0].buttonSprite.spriteName);

            Game.Click(tabs[2]);
            Assert.Equal("Patch notes", notice.noticeTitleLabel.text);
            Assert.Equal("Faster rooms.", notice.noticeContentsLabel.text);
            Assert.Equal("main_button_on", tabs[2].buttonSprite.spriteName);
            Assert.Equal("main_button_off", tabs[0].buttonSprite.spriteName);
            // The first fetch saves the server's notice version, so a later open can tell whether
            // the list changed.
            Assert.Equal(1, GameData.userDataInfo.userSaveData.noticeVersion);

            // Reopened after the notices changed: the cache is replaced, and the tabs shown still work.
            Game.Click(notice.closeButton);
            // Dropping a notice and raising the version to 2 is what makes the next open fetch
            // again instead of using the cache.
            lock (s.State.Sync) { s.State.Notices.RemoveAt(0); s.State.NoticeVersion = 2; }
            Game.Click(Game.Object("LobbyManager/left/noticeButton"));
            // The saved version reaching 2 marks the refetched list as stored.
            Assert.True(Game.Until(() => GameData.userDataInfo.userSaveData.noticeVersion == 2, 5), Game.LogText);
            Assert.Equal(2, GameData.noticeList.Count);
            // These buttons were gathered before the refetch, and the list behind them is now one
            // shorter.
            Game.Click(tabs[1]);
            Assert.Equal("Weekend bonus", notice.noticeTitleLabel.text);

            // After a reload the rebuilt tabs show the text of the tab that stays lit.
            Engine.LoadScene("Lobby");
            Game.Seconds(1);
            Game.Click(Game.Object("LobbyManager/left/noticeButton"));
            notice = Game.Find<NoticePopupManager>();
            Assert.True(Game.Until(() => notice.tabParentGameObject.transform.childCount == 2, 5), Game.LogText);
            tabs = notice.tabParentGameObject.GetComponentsInChildren<TabButton>();
            // After the reload the lit tab and the shown title must agree: the second tab is lit
            // and the second notice is shown.
            Assert.Equal("main_button_on", tabs[1].buttonSprite.spriteName);
            Assert.Equal("Patch notes", notice.noticeTitleLabel.text);
            Assert.Empty(Servers.Errors);
        }
    }

    /// <summary>
    /// Inactive rows are included, so there is one flag per day in row order, whether or not a row
    /// is showing.
    /// </summary>
    static bool[] Checks(EventPopupManager popup)
    {
        return popup.dailyingAttendanceListParent.GetComponentsInChildren<DailyingAttendancePanel>(true)
            .Select(p => p.checkImageObject.activeSelf).ToArray();
    }

    [Fact]
    public void J13_DailyAttendance_ClaimsTodayAndShowsTheChecks()
    {
        using (Servers s = Servers.Start())
        {
            // At 21:30 there are 2.5 hours, 9000 seconds, left in the day, which the
            // remaining-time label is checked against below.
            s.Server.SetTime(new System.DateTime(2025, 1, 10, 21, 30, 0));
            Engine.LoadScene("Lobby");
            Game.Seconds(1);
            Game.Click(Game.Object("LobbyManager/left/eventButton"));
            // Opening the event popup claims today's reward. Today is the third day, whose reward
            // is gems, so gems reach 510.
            Assert.True(Game.Until(() => GameData.userDataInfo.userResourceData.gem == 510, 5), Game.LogText);
            Game.Seconds(0.5f);
            lock (s.State.Sync)
            {
                Assert.Equal(510, s.State.Accounts["10001"].Res.gem);
                Assert.True(s.State.Accounts["10001"].Daily[2].rewardCheck);
            }
            var popup = Game.Find<EventPopupManager>();
            DailyingAttendancePanel[] rows = popup.dailyingAttendanceListParent.GetComponentsInChildren<DailyingAttendancePanel>();
            Assert.Equal(new[] { "01", "02", "03", "04", "05", "06", "07" }, rows.Select(r => r.listNumberLabel.text));
            Assert.Equal(new[] { "COIN", "ENERGY", "GEM" }, rows.Take(3).Select(r => r.rewardSprite.spriteName));
            Assert.Equal("X500", rows[0].rewardCntLabel.text);
            // The two earlier days plus today's claim give three checks.
            Assert.Equal(new[] { true, true, true, false, false, false, false }, Checks(popup));
            Assert.True(GameData.userDataInfo.userDailyingDataList[2].rewardCheck);

            // Later the same day the list shows today's check, and nothing more is given.
            Engine.LoadScene("Lobby");
            Game.Seconds(1);
            Game.Click(Game.Object("LobbyManager/left/eventButton"));
            Game.Seconds(1);
            popup = Game.Find<EventPopupManager>();
            // A second open on the same day draws the same checks and claims nothing. Gems stay
            // 510 on both client and server.
            Assert.Equal(new[] { true, true, true, false, false, false, false }, Checks(popup));
            Assert.Equal(CommonUtility.RemainingTime(9000, NGUILocalization.GetValue("remain")), popup.remainingTimeLabel.text);
            Assert.Equal(510, GameData.userDataInfo.userResourceData.gem);
            lock (s.State.Sync) Assert.Equal(510, s.State.Accounts["10001"].Res.gem);

            // The next day gives a 1000-coin item beside the 500-coin one held; the opening that claims it checks its row.
            Game.Click(popup.closeButton);
            // A day away makes the fourth row today's reward.
            ShelterPlay.Away(s, System.TimeSpan.FromDays(1));
            Game.Click(Game.Object("LobbyManager/left/eventButton"));
            Assert.True(Game.Until(() => GameData.userDataInfo.userDailyingDataList[3].rewardCheck, 5), Game.LogText);
            Assert.Equal(new[] { true, true, true, true, false, false, false }, Checks(popup));
            // The server keeps rewardType as an int, so the client's enum is cast to compare the
            // two inventories item by item.
            lock (s.State.Sync)
                Assert.Equal(s.State.Accounts["10001"].Inventory.Select(i => (i.id, i.rewardType, i.rewardCnt, i.cnt)),
                    GameData.userDataInfo.userInventoryDataList.Select(i => (i.id, (int)i.rewardType, i.rewardCnt, i.cnt)));
            Assert.Empty(Servers.Errors);
        }
    }

    /// <summary>
    /// Only active rows are returned, so a claimed row that has been hidden drops out of the count.
    /// </summary>
    static MailPanel[] Rows()
    {
        return Game.Find<MailPopupManager>().grid.GetComponentsInChildren<MailPanel>();
    }

    [Fact]
    public void J14_Mail_FetchesNewMailAndAClaimAppliesItsRewardAndRemovesTheRow()
    {
        using (Servers s = Servers.Start("Lobby"))
        {
            lock (s.State.Sync)
                s.State.Accounts["10001"].Mail.Add(new GameServer.MailData { mailId = 4, rewardType = 1, rewardCnt = 5, title = "Late gift", sender = "HQ" });
            Game.Seconds(1);
            Game.Click(Game.Object("LobbyManager/left/postButton"));
            Assert.True(Game.Until(() => GameData.mailDataList.Any(m => m.mailId == 4), 5), Game.LogText);
            MailPanel[] rows = Rows();
            Assert.Equal(new[] { "Welcome gift", "Supply drop", "Weekend bonus", "Late gift" }, rows.Select(r => r.mailTitleLabel.text));
            Assert.Equal("X50", rows[0].rewardCntLabel.text);
            Assert.Equal("From.Shelter HQ", rows[0].fromLabel.text);
            Assert.Equal("GEM", rows[0].rewardSprite.spriteName);

            // A gem mail: the gems rise and the row goes.
            Game.Click(rows[0].receiveButton);
            // The first mail's 50 gems take 500 to 550.
            Assert.True(Game.Until(() => GameData.userDataInfo.userResourceData.gem == 550, 5), Game.LogText);
            // The claimed row is hidden only after a short delay, and 1.2 s waits past it.
            Game.Seconds(1.2f);
            Assert.False(rows[0].gameObject.activeSelf);
            Assert.Equal(3, Rows().Length);
            Assert.DoesNotContain(GameData.mailDataList, m => m.mailId == 1);
            lock (s.State.Sync)
            {
                Assert.Equal(550, s.State.Accounts["10001"].Res.gem);
                Assert.DoesNotContain(s.State.Accounts["10001"].Mail, m => m.mailId == 1);
            }

            // A coin mail becomes an inventory item.
            Game.Click(rows[1].receiveButton);
            // A coin mail adds no coins. It arrives as a 1000-coin inventory item.
            Assert.True(Game.Until(() => GameData.userDataInfo.userInventoryDataList.Any(i => i.rewardType == REWARD_TYPE.COIN && i.rewardCnt == 1000), 5));
            Game.Seconds(1.2f);
            Assert.Equal(new[] { "Weekend bonus", "Late gift" }, Rows().Select(r => r.mailTitleLabel.text));

            // Opened again: no row is drawn twice, and the fetched mail's row claims it.
            Game.Click(Game.Object("MailPopup/closeButton"));
            Game.Click(Game.Object("LobbyManager/left/postButton"));
            Game.Seconds(1);
            // Reopening must not draw a second copy of rows already shown.
            Assert.Equal(new[] { "Weekend bonus", "Late gift" }, Rows().Select(r => r.mailTitleLabel.text));
            Game.Click(Rows()[1].receiveButton);
            // The late gift's 5 takes the gems from 550 to 555.
            Assert.True(Game.Until(() => GameData.userDataInfo.userResourceData.gem == 555, 5), Game.LogText);
            Game.Seconds(1.2f);
            Assert.Equal(new[] { "Weekend bonus" }, Rows().Select(r => r.mailTitleLabel.text));
            lock (s.State.Sync) Assert.DoesNotContain(s.State.Accounts["10001"].Mail, m => m.mailId == 4);
            Assert.Empty(Servers.Errors);
        }
    }

    [Fact]
    public void Mail_FailedClaimsNeverLockTheScreen()
    {
        using (Servers s = Servers.Start("Lobby"))
        {
            Game.Seconds(1);
            Game.Click(Game.Object("LobbyManager/left/postButton"));
            Game.Seconds(1);
            MailPanel row = Rows()[0];
            s.Server.Fail("/mail/mailbox", 5, 2);
            for (int i = 0; i < 5; i++)
            {
                // Each failed claim raises the error popup, and it has to be confirmed before the
                // next tap can reach the row.
                Game.Click(row.receiveButton);
                Assert.True(Game.Until(() => GameObject.Find("ConfirmPopup") != null, 5));
                Assert.Equal(NGUILocalization.GetValue("serverResponseError"), Game.Find<ConfirmPopupManager>().descriptionLabel.text);
                Game.Click(Game.Object("ConfirmPopup/confirmButton"));
            }

            // After five failures the next tap starts the count afresh without a request; the screen stays usable.
            Game.Click(row.receiveButton);
            Game.Seconds(0.5f);
            // No request is left waiting, which would otherwise hold the screen.
            Assert.False(GameData.isCheckWebMessage);
            Game.Click(row.receiveButton);
            // The claim that follows goes through: 500 plus the first mail's 50.
            Assert.True(Game.Until(() => GameData.userDataInfo.userResourceData.gem == 550, 5), Game.LogText);
            Game.Click(Game.Object("MailPopup/closeButton"));
            Game.Frames(1);
            // Closing works at once, so nothing from the failures is still holding the popup.
            Assert.Null(GameObject.Find("MailPopup"));
        }
    }
}
