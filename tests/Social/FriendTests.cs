// J43: the Friend scene lists friends and received requests, searches players by id or name, sends a request,
// accepts, rejects and rejects all, and deletes a friend.
using System.Linq;
using Renvanex;
using UnityEngine;
using Xunit;

public class FriendTests
{
    /// <summary>Servers where other players have sent the player (10001) friend requests, and the Friend scene started directly.</summary>
    public static Servers StartWithRequests(params string[] from)
    {
        // No login step is used. The requests are made before the scene loads so that the first
        // list load includes them.
        Servers servers = Servers.Start();
        foreach (string id in from) servers.Server.HandleWeb("/friend/manage", "cmd=req_add_friend&userId=" + id + "&targetUserId=10001");
        Engine.LoadScene("Friend");
        return servers;
    }

    static string[] Friends(UIGrid grid) { return Social.Rows<FriendPanel>(grid).Select(r => r.nameLabel.text).ToArray(); }
    static string[] Requests(UIGrid grid) { return Social.Rows<FriendAddPanel>(grid).Select(r => r.nameLabel.text).ToArray(); }
    static string[] Found(UIGrid grid) { return Social.Rows<FriendSubscriptionPanel>(grid).Select(r => r.nameLabel.text).ToArray(); }

    [Fact]
    public void J43_Friends_ListSearchRequestAcceptRejectAndDelete()
    {
        using (Servers servers = StartWithRequests("10002", "10003", "10004"))
        {
            FriendManager friends = FriendManager.Instance;
            Assert.True(Game.Until(() => Requests(friends.addFriendListUIGrid).Length == 3), Game.LogText);
            // Requests are listed in the order they were sent.
            Assert.Equal(new[] { "Mina", "Jun", "Hana" }, Requests(friends.addFriendListUIGrid));
            // Friend count over the limit.
            Assert.Equal("(0/20)", friends.friendCnt.text);
            Assert.Equal("10001", friends.userIdLabel.text);

            // The default search kind is by id; 10005 is Leo.
            friends.searchInput.value = "10005";
            Game.Click(friends.searchButton);
            Assert.True(Game.Until(() => Found(friends.searchFriendListUIGrid).SequenceEqual(new[] { "Leo" })), Game.LogText);
            Game.Click(Social.Rows<FriendSubscriptionPanel>(friends.searchFriendListUIGrid)[0].addButton);
            // The request is checked on the target's side on the server.
            Assert.True(Game.Until(() => servers.State.Find("10005").ReceivedRequests.Contains("10001")), Game.LogText);

            // Switches the search kind so that "yu" matches Yuri by name.
            friends.searchKindPopupList.value = "이름";
            friends.searchInput.value = "yu";
            Game.Click(friends.searchButton);
            Assert.True(Game.Until(() => Found(friends.searchFriendListUIGrid).SequenceEqual(new[] { "Yuri" })), Game.LogText);

            // Accepting the first request (Mina) moves her to the friend list and raises the count
            // to one.
            Game.Click(Social.Rows<FriendAddPanel>(friends.addFriendListUIGrid)[0].addButton);
            Assert.True(Game.Until(() => friends.friendCnt.text == "(1/20)"), Game.LogText);
            Assert.Equal(new[] { "Mina" }, Friends(friends.friendListUIGrid));
            Assert.Equal(new[] { "Jun", "Hana" }, Requests(friends.addFriendListUIGrid));
            Assert.Contains("10002", servers.State.Find("10001").Friends);

            Game.Click(Social.Rows<FriendAddPanel>(friends.addFriendListUIGrid)[0].deleteButton);
            Assert.True(Game.Until(() => Requests(friends.addFriendListUIGrid).SequenceEqual(new[] { "Hana" })), Game.LogText);

            Game.Click(friends.removeAllButton);
            Assert.True(Game.Until(() => Requests(friends.addFriendListUIGrid).Length == 0), Game.LogText);
            Assert.Empty(servers.State.Find("10001").ReceivedRequests);

            // Deleting a friend removes the link on both sides, so 10002's list is empty too.
            Game.Click(Social.Rows<FriendPanel>(friends.friendListUIGrid)[0].deleteButton);
            Assert.True(Game.Until(() => friends.friendCnt.text == "(0/20)"), Game.LogText);
            Assert.Empty(Friends(friends.friendListUIGrid));
            Assert.Empty(servers.State.Find("10002").Friends);
            Assert.Empty(Servers.Errors);
        }
    }

    [Fact]
    public void FriendRequests_AcceptingOneAlreadyAFriendListsTheFriend()
    {
        using (Servers servers = StartWithRequests("10002", "10003"))
        {
            FriendManager friends = FriendManager.Instance;
            Assert.True(Game.Until(() => Requests(friends.addFriendListUIGrid).Length == 2), Game.LogText);
            // Mina became a friend elsewhere meanwhile: accepting her request answers code 6.
            lock (servers.State.Sync) { servers.State.Find("10001").Friends.Add("10002"); servers.State.Find("10002").Friends.Add("10001"); }
            Game.Click(Social.Rows<FriendAddPanel>(friends.addFriendListUIGrid)[0].addButton);
            // Reads server requests under State.Sync. It also waits until no web message is
            // pending, so the next tap is not swallowed.
            Assert.True(Game.Until(() => { lock (servers.State.Sync) return !GameData.isCheckWebMessage && servers.State.Requests.Any(r => r.Cmd == "req_add_friend_auth"); }), Game.LogText);
            // Both rows are still listed after the code-6 answer. Index 1 is Jun.
            Game.Click(Social.Rows<FriendAddPanel>(friends.addFriendListUIGrid)[1].deleteButton);
            Assert.True(Game.Until(() => Requests(friends.addFriendListUIGrid).Length == 0), Game.LogText);
            // After the list empties, Mina shows as a friend.
            Assert.Equal(new[] { "Mina" }, Friends(friends.friendListUIGrid));
        }
    }

    [Fact]
    public void FriendRequests_OneTapSendsOneRequestAndRefusalsSayWhy()
    {
        using (Servers servers = StartWithRequests())
        {
            FriendManager friends = FriendManager.Instance;
            Assert.True(Game.Until(() => friends.friendCnt.text == "(0/20)"), Game.LogText);
            friends.searchInput.value = "10005";
            Game.Click(friends.searchButton);
            Assert.True(Game.Until(() => Found(friends.searchFriendListUIGrid).SequenceEqual(new[] { "Leo" })), Game.LogText);
            // A second search replaces the previous results.
            friends.searchInput.value = "10006";
            Game.Click(friends.searchButton);
            Assert.True(Game.Until(() => Found(friends.searchFriendListUIGrid).SequenceEqual(new[] { "Yuri" })), Game.LogText);

            FriendSubscriptionPanel yuri = Social.Rows<FriendSubscriptionPanel>(friends.searchFriendListUIGrid)[0];
            Game.Click(yuri.addButton);
            Assert.True(Game.Until(() => servers.State.Find("10006").ReceivedRequests.Contains("10001")), Game.LogText);
            // One second leaves time for any duplicate request from the single tap. Exactly one
            // must reach the server.
            Game.Seconds(1f);
            Assert.Single(servers.State.Requests, r => r.Cmd == "req_add_friend");
            Assert.Null(Game.Find<ConfirmPopupManager>());

            // Tapping the same row again brings up the waitingForFriendsToAccept popup.
            Game.Click(yuri.addButton);
            Assert.True(Game.Until(() => Game.Find<ConfirmPopupManager>() != null), Game.LogText);
            Assert.Equal(NGUILocalization.GetValue("waitingForFriendsToAccept"), Game.Find<ConfirmPopupManager>().descriptionLabel.text);
            Game.Click(Game.Find<ConfirmPopupManager>().confirmButton);

            // A limit of zero makes any new request fail with canNotAddFriends. Hana (10004)
            // receives nothing.
            lock (servers.State.Sync) servers.State.FriendMax = 0;
            friends.searchInput.value = "Hana";
            friends.searchKindPopupList.value = "이름";
            Game.Click(friends.searchButton);
            Assert.True(Game.Until(() => Found(friends.searchFriendListUIGrid).SequenceEqual(new[] { "Hana" })), Game.LogText);
            Game.Click(Social.Rows<FriendSubscriptionPanel>(friends.searchFriendListUIGrid)[0].addButton);
            Assert.True(Game.Until(() => Game.Find<ConfirmPopupManager>() != null), Game.LogText);
            Assert.Equal(NGUILocalization.GetValue("canNotAddFriends"), Game.Find<ConfirmPopupManager>().descriptionLabel.text);
            Assert.Empty(servers.State.Find("10004").ReceivedRequests);
        }
    }
}
