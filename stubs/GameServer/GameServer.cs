// Stand-in for the game's servers: starts the web server, the CDN and the TLS chat server on 127.0.0.1 and routes each request.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading.Tasks;

namespace GameServer
{
    /// <summary>One web request: its path, cmd, form and the player its userId names.</summary>
    public sealed class Request
    {
        public string Path, Cmd, RemoteAddress;
        public Form Form;
        public Account Account;

        /// <summary>A form value, "" when absent.</summary>
        public string this[string key] => Form[key] ?? "";
        public int Int(string key) => int.TryParse(Form[key], out int v) ? v : 0;
    }

    public sealed partial class GameServer : IDisposable
    {
        public ServerState State { get; } = new ServerState();
        /// <summary>"http://127.0.0.1:port"; the scripts append the path.</summary>
        public string WebUrl { get; private set; }
        /// <summary>The CDN shares the web listener (paths /BangGongHoCdnServer/...).</summary>
        public string CdnUrl => WebUrl;
        public string ChatHost => "127.0.0.1";
        public int ChatPort => chat.Port;
        public X509Certificate2 ChatCertificate { get; }

        readonly Dictionary<string, Func<Request, Reply>> routes = new Dictionary<string, Func<Request, Reply>>();
        HttpListener http;
        ChatServer chat;

        GameServer(X509Certificate2 certificate) { ChatCertificate = certificate; }

        /// <summary>
        /// Seeds the state from the data assets under resourcesRoot (Assets/Resources) and starts listening on free
        /// ports of 127.0.0.1. The chat server uses the given certificate (with its private key); without one it makes
        /// a self-signed one.
        /// </summary>
        public static GameServer Start(string resourcesRoot, X509Certificate2 chatCertificate = null)
        {
            var server = new GameServer(chatCertificate ?? MakeCertificate());
            server.State.Seed(resourcesRoot);
            server.RegisterBoot();
            server.RegisterShop();
            server.RegisterShelter();
            server.RegisterBattle();
            server.RegisterSocial();
            server.StartHttp();
            server.chat = new ChatServer(server);
            return server;
        }

        static X509Certificate2 MakeCertificate()
        {
            using RSA rsa = RSA.Create(2048);
            var request = new CertificateRequest("CN=127.0.0.1", rsa, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
            using X509Certificate2 cert = request.CreateSelfSigned(DateTimeOffset.Now.AddDays(-1), DateTimeOffset.Now.AddYears(1));
            return X509CertificateLoader.LoadPkcs12(cert.Export(X509ContentType.Pfx), null);
        }

        void Route(string path, string cmd, Func<Request, Reply> handler) => routes[path + "|" + cmd] = handler;

        // ---- switches for the tests ----

        /// <summary>The next `times` requests to path ("*" = any path) answer `code` with no data (2 = server error; the client retries); the CDN check answers that resultCode and the download HTTP 500.</summary>
        public void Fail(string path, int times = int.MaxValue, int code = 2)
        {
            lock (State.Sync) State.Failures[path] = new[] { code, times };
        }

        public void ClearFailures()
        {
            lock (State.Sync) State.Failures.Clear();
        }

        /// <summary>Freezes the server clock at this time.</summary>
        public void SetTime(DateTime time)
        {
            lock (State.Sync) { State.FrozenTime = time; State.Offset = TimeSpan.Zero; }
        }

        /// <summary>Moves the server clock on.</summary>
        public void Advance(TimeSpan span)
        {
            lock (State.Sync) State.Offset += span;
        }

        /// <summary>Puts a bundle on the CDN (replacing one of the same name) and raises the bundle list version.</summary>
        public void SetBundle(string name, int version, string path, string fileName, byte[] bytes)
        {
            lock (State.Sync)
            {
                State.Bundles.RemoveAll(b => b.Data.bundleName == name);
                State.Bundles.Add(new Bundle
                {
                    Data = new BundleData { bundleName = name, bundleVersion = version, bundlePath = path, bundleFileName = fileName, bundleFileSize = bytes.LongLength },
                    Bytes = bytes,
                });
                State.BundleVersion++;
            }
        }

        public void RemoveBundle(string name)
        {
            lock (State.Sync) if (State.Bundles.RemoveAll(b => b.Data.bundleName == name) > 0) State.BundleVersion++;
        }

        /// <summary>Another clan member speaks: the message goes to the connected members and into the history.</summary>
        public void SendClanChat(string userId, string text) => chat.ClanMessage(userId, text);

        /// <summary>Sends LOGOUT to the player's chat connection.</summary>
        public void ChatLogout(string userId) => chat.Logout(userId);

        // ---- HTTP ----

        void StartHttp()
        {
            for (int attempt = 0; ; attempt++)
            {
                var probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                int port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
                var listener = new HttpListener();
                listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
                try
                {
                    listener.Start();
                    http = listener;
                    WebUrl = "http://127.0.0.1:" + port;
                    break;
                }
                catch (HttpListenerException) when (attempt < 20)
                {
                    listener.Close();
                }
            }
            Task.Run(AcceptLoop);
        }

        async Task AcceptLoop()
        {
            while (http.IsListening)
            {
                HttpListenerContext context;
                try { context = await http.GetContextAsync(); }
                catch (Exception) { return; }
                _ = Task.Run(() => Serve(context));
            }
        }

        int inFlight;
        DateTime lastArrival;

        void Serve(HttpListenerContext context)
        {
            System.Threading.Interlocked.Increment(ref inFlight);
            lastArrival = DateTime.UtcNow;
            try
            {
                string path = context.Request.Url.AbsolutePath;
                string body;
                using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8)) body = reader.ReadToEnd();
                string remote = context.Request.RemoteEndPoint?.Address.ToString() ?? "127.0.0.1";
                int status = 200;
                byte[] reply;
                if (path.StartsWith("/BangGongHoCdnServer/", StringComparison.Ordinal)) reply = ServeCdn(path, body, out status);
                else reply = Encoding.UTF8.GetBytes(HandleWeb(path, body, remote));
                context.Response.StatusCode = status;
                // One connection a request: a pooled connection to a stopped or restarted server can't be reused by mistake.
                context.Response.KeepAlive = false;
                context.Response.ContentType = path.EndsWith("/download", StringComparison.Ordinal) ? "application/octet-stream" : "application/json; charset=utf-8";
                context.Response.ContentLength64 = reply.Length;
                context.Response.OutputStream.Write(reply, 0, reply.Length);
                context.Response.Close();
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("GameServer: " + e);
                try { context.Response.StatusCode = 500; context.Response.Close(); } catch (Exception) { }
            }
            finally { System.Threading.Interlocked.Decrement(ref inFlight); }
        }

        /// <summary>Answers one web call (form body as the scripts send it, not URL-encoded) with the WebResult JSON.</summary>
        public string HandleWeb(string path, string body, string remoteAddress = "127.0.0.1")
        {
            var form = Form.Parse(body, false);
            lock (State.Sync)
            {
                var request = new Request { Path = path, Cmd = form["cmd"] ?? "", Form = form, RemoteAddress = remoteAddress, Account = State.Find(form["userId"]) };
                Reply reply;
                if (TakeFailure(path, out int code)) reply = new Reply(code);
                else if (!routes.TryGetValue(path + "|" + request.Cmd, out var handler)) reply = new Reply(3);
                else
                {
                    try { reply = handler(request); }
                    catch (Exception e)
                    {
                        Console.Error.WriteLine("GameServer: " + path + " " + request.Cmd + ": " + e);
                        reply = new Reply(2);
                    }
                }
                string json = reply.ToJson();
                State.Requests.Add(new RequestRecord { Path = path, Cmd = request.Cmd, Form = form.Values, ResultCode = reply.Code, Reply = json });
                if (State.Requests.Count > 2000) State.Requests.RemoveAt(0);
                return json;
            }
        }

        bool TakeFailure(string path, out int code)
        {
            code = 0;
            if (!State.Failures.TryGetValue(path, out int[] failure) && !State.Failures.TryGetValue("*", out failure)) return false;
            if (failure[1] <= 0) return false;
            failure[1]--;
            code = failure[0];
            return true;
        }

        public void Dispose()
        {
            // Requests already sent are answered first (until none is open and none came for 50 ms): stopping under them
            // would reset their connections, and their errors would be logged after the next start.
            DateTime quietFrom = DateTime.UtcNow;
            System.Threading.SpinWait.SpinUntil(() => inFlight == 0 && DateTime.UtcNow - (lastArrival > quietFrom ? lastArrival : quietFrom) > TimeSpan.FromMilliseconds(50), 2000);
            try { http?.Stop(); http?.Close(); } catch (Exception) { }
            chat?.Dispose();
        }
    }
}
