// J7: on the first Lobby start FcmManager subscribes its topics and uploads its token; a delivered friend push updates the friend lists.
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using Firebase.Messaging;
using Renvanex;
using UnityEngine;
using Xunit;

public class PushTests
{
    // Another player's device acts on the server (a plain form post, as WebManager sends it).
    static void PostAs(Servers servers, string path, string form)
    {
        using (var http = new HttpClient())
            http.PostAsync(servers.Server.WebUrl + path, new StringContent(form, System.Text.Encoding.UTF8, "application/x-www-form-urlencoded")).Result.EnsureSuccessStatusCode();
    }

    // FCM hands the server's push for this player to the device.
    static void DeliverPushes(Servers servers, string userId)
    {
        GameServer.Push[] pushes;
        lock (servers.State.Sync) { pushes = servers.State.Pushes.Where(p => p.ToUserId == userId).ToArray(); servers.State.Pushes.Clear(); }
        foreach (GameServer.Push p in pushes)
            FirebaseMessaging.Deliver("/topics/user", new Dictionary<string, string> { { "cmd", p.Cmd }, { "responseData", p.ResponseData } });
    }

    [Fact]
    public void J7_PushMessages_SubscribeUploadTheTokenAndUpdateTheFriendLists()
    {
        using (Servers servers = Servers.Start("Lobby"))
        {
            Game.Frames(2);
            // FcmManager goes on in a continuation that runs on the main thread, in a later frame.
            Assert.True(Game.Until(() => FirebaseMessaging.SubscribedTopics.Length >= 2));
            Assert.Equal(new[] { "Country-KR", "RenvaNex-All" }, FirebaseMessaging.SubscribedTopics.OrderBy(t => t));
            Assert.True(Game.Until(() => servers.State.Accounts["10001"].FcmToken == FirebaseMessaging.StandInToken), Game.LogText);

            // The player asked 10002 to be friends earlier, and opens the friend screen.
            lock (servers.State.Sync)
            {
                servers.State.Accounts["10001"].SentRequests.Add("10002");
                servers.State.Accounts["10002"].ReceivedRequests.Add("10001");
            }
            Game.Click(LobbyManager.Instance.friendButton.button);
            Assert.True(Game.Until(() => GameData.friendDataList != null), Game.LogText);
            Assert.DoesNotContain(GameData.friendDataList, u => u.id == "10002");

            // 10002 accepts on their device; the push arrives.
            PostAs(servers, "/friend/manage", "cmd=req_add_friend_auth&userId=10002&targetUserId=10001");
            DeliverPushes(servers, "10001");
            Assert.Contains(GameData.friendDataList, u => u.id == "10002" && u.name == "Mina");
            Assert.DoesNotContain(GameData.friendRequestDataList.Concat(GameData.friendResponseDataList), u => u.id == "10002");

            // 10002 deletes the friendship; the push removes them.
            PostAs(servers, "/friend/manage", "cmd=req_delete_friend&userId=10002&targetUserId=10001");
            DeliverPushes(servers, "10001");
            Assert.DoesNotContain(GameData.friendDataList, u => u.id == "10002");
        }
    }

    [Fact]
    public void TokenUpload_TriesFiveTimesAndPushStartsOncePerApp()
    {
        using (Servers servers = Servers.Start())
        {
            servers.Server.Fail("/fcm/management", 5, 2);
            Engine.LoadScene("Lobby");
            Game.Frames(2);
            Assert.True(Game.Until(() => FirebaseMessaging.SubscribedTopics.Length >= 2));
            Game.Seconds(3);
            int Uploads() { lock (servers.State.Sync) return servers.State.Requests.Count(r => r.Path == "/fcm/management"); }
            Assert.Equal(5, Uploads());
            Assert.Null(servers.State.Accounts["10001"].FcmToken);

            // Back in the Lobby from another scene: push is not started again.
            Game.Click(LobbyManager.Instance.friendButton.button);
            Assert.True(Game.Until(() => GameData.friendDataList != null));
            Game.Seconds(1);
            Game.Click(FriendManager.Instance.backButton);
            Assert.True(Game.Until(() => Game.Find<LobbyManager>() != null), Game.LogText);
            Game.Seconds(3);
            Assert.Equal(5, Uploads());
            Assert.Null(servers.State.Accounts["10001"].FcmToken);
        }
    }

    [Fact]
    public void CountryTopic_AnUnsetCountryJoinsKR_AndTheNextStartLeavesItOnceTheCountryIsSet()
    {
        string stored;
        using (Servers servers = Servers.LogIn("10002", s => s.State.Accounts["10002"].User.country = "--"))
        {
            Assert.True(Game.Until(() => PlayerPrefs.HasKey("countryTopicValue")));
            stored = PlayerPrefs.GetString("countryTopicValue");
            Assert.Equal("KR", stored);
        }
        // The same device starts again with its saved code and its topics (a fresh app of the tests forgets both).
        using (Servers servers = Servers.LogIn("10002", s =>
        {
            s.State.Accounts["10002"].User.country = "US";
            PlayerPrefs.SetString("countryTopicValue", stored);
            FirebaseMessaging.SubscribeAsync("Country-" + stored);
        }))
        {
            Assert.True(Game.Until(() => PlayerPrefs.GetString("countryTopicValue") == "US"));
            Assert.Equal(new[] { "Country-US", "RenvaNex-All" }, FirebaseMessaging.SubscribedTopics.OrderBy(t => t));
        }
    }
}
