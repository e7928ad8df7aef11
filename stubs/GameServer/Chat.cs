// Stand-in for the game's chat server: TLS on 127.0.0.1, JSON frames ending "#{$END}#"; LOGIN, LIFE_MESSAGE and CLAN_MESSAGE.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Authentication;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading.Tasks;

namespace GameServer
{
    sealed class ChatServer : IDisposable
    {
        const string End = "#{$END}#";
        static readonly byte[] EndBytes = Encoding.UTF8.GetBytes(End);

        sealed class Session
        {
            public TcpClient Client;
            public SslStream Stream;
            public string Address, UserId;
        }

        readonly GameServer server;
        readonly TcpListener listener;
        readonly List<Session> sessions = new List<Session>();

        public int Port { get; }

        public ChatServer(GameServer server)
        {
            this.server = server;
            listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            Port = ((IPEndPoint)listener.LocalEndpoint).Port;
            Task.Run(AcceptLoop);
        }

        ServerState State => server.State;

        async Task AcceptLoop()
        {
            while (true)
            {
                TcpClient client;
                try { client = await listener.AcceptTcpClientAsync(); }
                catch (Exception) { return; }
                _ = Task.Run(() => Serve(client));
            }
        }

        void Serve(TcpClient client)
        {
            var session = new Session { Client = client, Address = ((IPEndPoint)client.Client.RemoteEndPoint).Address.ToString() };
            try
            {
                session.Stream = new SslStream(client.GetStream(), false);
                session.Stream.AuthenticateAsServer(server.ChatCertificate, false, SslProtocols.None, false);
                lock (sessions) sessions.Add(session);
                var pending = new List<byte>();
                var chunk = new byte[8192];
                int read;
                while ((read = session.Stream.Read(chunk, 0, chunk.Length)) > 0)
                {
                    pending.AddRange(chunk.Take(read));
                    int at;
                    while ((at = IndexOfEnd(pending)) >= 0)
                    {
                        string frame = Encoding.UTF8.GetString(pending.GetRange(0, at).ToArray());
                        pending.RemoveRange(0, at + EndBytes.Length);
                        if (frame.Trim().Length > 0) Handle(session, frame);
                    }
                }
            }
            catch (Exception) { }
            finally
            {
                lock (sessions) sessions.Remove(session);
                client.Close();
            }
        }

        static int IndexOfEnd(List<byte> bytes)
        {
            for (int i = 0; i + EndBytes.Length <= bytes.Count; i++)
            {
                int j = 0;
                while (j < EndBytes.Length && bytes[i + j] == EndBytes[j]) j++;
                if (j == EndBytes.Length) return i;
            }
            return -1;
        }

        void Handle(Session session, string frame)
        {
            JsonNode node;
            try { node = JsonNode.Parse(frame); } catch (Exception) { return; }
            string userId = node?["userId"]?.ToString() ?? "";
            int protocol = int.TryParse(node?["protocol"]?.ToString(), out int p) ? p : Enums.Parse("CHATTING_PROTOCOL", node?["protocol"]?.ToString());
            string data = node?["data"]?.ToString() ?? "";
            lock (State.Sync)
            {
                State.Requests.Add(new RequestRecord { Path = "chat", Cmd = Enums.Name("CHATTING_PROTOCOL", protocol), Form = new Dictionary<string, string> { ["userId"] = userId, ["data"] = data } });
                Account account = State.Find(userId);
                if (protocol == Enums.Chat("LOGIN"))
                {
                    session.UserId = userId;
                    if (account != null)
                    {
                        account.ClientAddress = session.Address;
                        account.ChatLastSeen = ServerState.Format(State.Now);
                    }
                    Send(session, Frame(userId, Enums.Chat("LOGIN"), session.Address, ServerState.Format(State.Now)));
                }
                else if (protocol == Enums.Chat("LIFE_MESSAGE"))
                {
                    if (account != null) account.ChatLastSeen = ServerState.Format(State.Now);
                }
                else if (protocol == Enums.Chat("CLAN_MESSAGE") && session.UserId != null)
                {
                    ClanMessageLocked(session.UserId, data);
                }
            }
        }

        static string Frame(string userId, int protocol, string data, string time) =>
            Json.Write(new ChattingSocketData { userId = userId, protocol = protocol, data = data, time = time }) + End;

        void Send(Session session, string frame)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(frame);
            try
            {
                lock (session)
                {
                    session.Stream.Write(bytes, 0, bytes.Length);
                    session.Stream.Flush();
                }
            }
            catch (Exception) { }
        }

        public void ClanMessage(string userId, string text)
        {
            lock (State.Sync) ClanMessageLocked(userId, text);
        }

        /// <summary>Keeps the message in the clan's history and sends it, with the server time, to every connected member (the sender too).</summary>
        void ClanMessageLocked(string userId, string text)
        {
            Account account = State.Find(userId);
            Clan clan = State.Clans.FirstOrDefault(c => c.Members.Contains(userId));
            if (account == null || clan == null) return;
            string time = ServerState.Format(State.Now);
            clan.Chat.Add(new ChatData { id = userId, name = account.User.name, level = account.User.level, chat = text, sendTime = time });
            if (clan.Chat.Count > 100) clan.Chat.RemoveAt(0);
            string frame = Frame(userId, Enums.Chat("CLAN_MESSAGE"), text, time);
            List<Session> targets;
            lock (sessions) targets = sessions.Where(s => s.UserId != null && clan.Members.Contains(s.UserId)).ToList();
            foreach (Session s in targets) Send(s, frame);
        }

        public void Logout(string userId)
        {
            List<Session> targets;
            lock (sessions) targets = sessions.Where(s => s.UserId == userId).ToList();
            foreach (Session s in targets) Send(s, Frame(userId, Enums.Chat("LOGOUT"), "", ""));
        }

        public void Dispose()
        {
            listener.Stop();
            List<Session> all;
            lock (sessions) all = sessions.ToList();
            foreach (Session s in all) s.Client.Close();
        }
    }
}
