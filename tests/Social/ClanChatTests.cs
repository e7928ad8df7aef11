// J42: the clan chat popup loads the history, connects to the chat server (TLS), sends a message and shows the ones that arrive.
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;
using Renvanex;
using UnityEngine;
using Xunit;

public class ClanChatTests
{
    static string[] Shown(ClanChatManager chat)
    {
        return Social.Rows<ChatBubble>(chat.chatTableTransform)
            .OrderByDescending(b => b.transform.localPosition.y).Select(b => b.userNameLabel.text + ": " + b.bubbleChatLabel.text).ToArray();
    }

    [Fact]
    public void J42_ClanChat_LoadsHistoryConnectsSendsAndReceives()
    {
        using (Servers servers = Social.LogIn("10001", s =>
        {
            s.Server.SendClanChat("10002", "morning");
            s.Server.SendClanChat("10001", "hi Mina");
            s.Server.SendClanChat("10003", "raid at nine");
        }))
        {
            Game.Click(ClanPopupManager.Instance.clanOpenButton);
            Game.Frames(1);
            ClanChatManager chat = ClanChatManager.Instance;
            Social.Opened(chat.closeButton);
            Assert.True(Game.Until(() => Shown(chat).Length == 3), Game.LogText);
            Assert.Equal(new[] { "Mina: morning", "Commander: hi Mina", "Jun: raid at nine" }, Shown(chat));
            ChatBubble mine = Social.Rows<ChatBubble>(chat.chatTableTransform).Single(b => b.bubbleChatLabel.text == "hi Mina");
            Assert.True(mine.isPlayer);
            Assert.True(mine.masterMarkSprite.gameObject.activeSelf);
            Assert.False(Social.Rows<ChatBubble>(chat.chatTableTransform).Single(b => b.bubbleChatLabel.text == "morning").masterMarkSprite.gameObject.activeSelf);

            Social.ChatLoggedIn(servers, "10001");
            chat.chatInput.value = "on my way";
            Game.Click(chat.sendButton);
            Assert.True(Game.Until(() => Shown(chat).Length == 4), Game.LogText);
            Assert.Equal("Commander: on my way", Shown(chat)[3]);
            Assert.Equal("", chat.chatInput.value);

            servers.Server.SendClanChat("10002", "see you there");
            servers.Server.SendClanChat("10003", "me too");
            Assert.True(Game.Until(() => Shown(chat).Length == 6, 10f), string.Join("\n", Shown(chat)));
            Assert.Equal(new[] { "Mina: see you there", "Jun: me too" }, Shown(chat).Skip(4));
            Assert.Equal("on my way", servers.State.FindClan("clan001").Chat[3].chat);
            Assert.Empty(Servers.Errors);
        }
    }

    [Fact]
    public void ClanChat_ConnectFailuresAreTriedAgain()
    {
        using (Servers servers = Social.LogIn("10001"))
        {
            ChattingTcpClientManager client = ChattingTcpClientManager.Instance;
            var closed = new TcpListener(IPAddress.Loopback, 0);
            closed.Start();
            int closedPort = ((IPEndPoint)closed.LocalEndpoint).Port;
            closed.Stop();
            Servers.Set(client, "serverPort", closedPort);
            Game.Click(ClanPopupManager.Instance.clanOpenButton);
            Game.Frames(30);

            // The app goes to the background while the chat server can't be reached, and comes back once it can.
            Engine.Pause(true);
            Servers.Set(client, "serverPort", servers.Server.ChatPort);
            Servers.Set(client, "trustedServerCertificate", Servers.MakeCertificate());
            Engine.Pause(false);
            // Handshakes against a certificate the client doesn't trust take real time to fail.
            var handshakes = System.Diagnostics.Stopwatch.StartNew();
            while (handshakes.ElapsedMilliseconds < 1000) Game.Frames(1);
            Assert.Null(servers.State.Find("10001").ClientAddress);

            Servers.Set(client, "trustedServerCertificate", new X509Certificate2(servers.Certificate.Export(X509ContentType.Cert)));
            Social.ChatLoggedIn(servers, "10001");
            Assert.Equal(NetworkStat.CONNECTED, client.NetworkStat);
            Assert.Empty(Servers.Errors);
        }
    }
}
