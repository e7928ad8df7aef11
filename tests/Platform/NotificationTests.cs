// J6: while the app is paused NotificationManager schedules one local notification for each running room upgrade and
// production; on resume it cancels them.
using System;
using System.Linq;
using Renvanex;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class NotificationTests
{
    // Resuming also reconnects the clan chat (ChattingTcpClientManager); let it log in before the test ends.
    static void Resume(Servers servers)
    {
        Engine.Pause(false);
        Assert.True(Game.Until(() => { lock (servers.State.Sync) return servers.State.Requests.Any(r => r.Path == "chat" && r.Cmd == "LOGIN"); }), Game.LogText);
    }

    [Fact]
    public void J6_LocalNotifications_ScheduledOnPauseForRunningRoomsAndCancelledOnResume()
    {
        // Earlier sessions left an upgrade and a production running on the server.
        using (Servers servers = Servers.LogIn("10001", s =>
        {
            var a = s.State.Accounts["10001"];
            a.Room("coinStorage").upgradeTimerData = s.State.NewTimer("coinStorage", 600);
            a.Room("itemProduction").productTimerData = s.State.NewTimer("itemProduction", 1200);
        }))
        {
            Game.Frames(5);

            Engine.Pause(true);
            var upgrade = LocalNotification.Pending.Single(n => n.message == NGUILocalization.GetValue("roomUpgradeComplete"));
            Assert.Equal(NGUILocalization.GetValue("gameTitle"), upgrade.title);
            Assert.InRange(upgrade.delay.TotalSeconds, 590, 600);
            var buff = LocalNotification.Pending.Single(n => n.message == NGUILocalization.GetValue("completeProductionOfBuff"));
            Assert.InRange(buff.delay.TotalSeconds, 1190, 1200);

            Resume(servers);
            Assert.Empty(LocalNotification.Pending);
            Assert.Contains(upgrade.id, LocalNotification.CancelledIds);
            Assert.Contains(buff.id, LocalNotification.CancelledIds);
        }
    }

    [Fact]
    public void ARoomUpgradingWhileProducing_GetsBothNotifications()
    {
        using (Servers servers = Servers.LogIn("10001", s =>
        {
            var a = s.State.Accounts["10001"];
            a.Room("subletting").upgradeTimerData = s.State.NewTimer("subletting", 600);
            a.Room("subletting").productTimerData = s.State.NewTimer("subletting", 300);
        }))
        {
            Game.Frames(5);

            Engine.Pause(true);
            Assert.Contains(LocalNotification.Pending, n => n.message == NGUILocalization.GetValue("roomUpgradeComplete"));
            Assert.Contains(LocalNotification.Pending, n => n.message == NGUILocalization.GetValue("completeUpgradeOfBattleShip"));
            Resume(servers);
            Assert.Empty(LocalNotification.Pending);
        }
    }
}
