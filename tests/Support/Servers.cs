// Test support: the stand-in servers on 127.0.0.1, and the step that begins behind the hidden certificate
// (README, "The hidden certificate"): WebManager and ChattingTcpClientManager get a certificate this test makes and the servers'
// addresses. Their Awake stops at the hidden certificate (Resources "SSL/ssl" through AES.AESDecrypt256, which
// is not decoded here); what it would have set after that line is set the same way.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using UnityEngine;
using UnityEngine.SceneManagement;

public sealed class Servers : IDisposable
{
    public readonly GameServer.GameServer Server;
    public readonly X509Certificate2 Certificate;

    public GameServer.ServerState State { get { return Server.State; } }

    Servers()
    {
        Certificate = MakeCertificate();
        Server = GameServer.GameServer.Start(Path.Combine(Engine.AssetsRoot, "Resources"), Certificate);
        Server.State.StoreIssued = transactionId => UnityEngine.Purchasing.StandInStore.PaidTransactionIds.Contains(transactionId);
    }

    /// <summary>A fresh app and fresh servers, with the client behind the certificate.</summary>
    public static Servers Start()
    {
        Game.Reset();
        var servers = new Servers();
        servers.BehindCertificate();
        return servers;
    }

    /// <summary>Starts a scene of the app behind the certificate.</summary>
    public static Servers Start(string scene)
    {
        Servers servers = Start();
        Engine.LoadScene(scene);
        return servers;
    }

    /// <summary>The developer login (J2) as the player types it, up to the Lobby with the server clock fetched;
    /// before runs first (e.g. to change the server's state for the test).</summary>
    public static Servers LogIn(string userId = "10001", Action<Servers> before = null)
    {
        Servers servers = Start("TempIntro");
        if (before != null) lock (servers.State.Sync) before(servers);
        servers.EnterLobby(userId);
        return servers;
    }

    /// <summary>On the developer login screen: types the id, presses start and waits for the Lobby.</summary>
    public void EnterLobby(string userId)
    {
        Game.Frames(2);
        Game.Object("TempIntroManager/idInput").GetComponent<UIInput>().value = userId;
        Game.Click(Game.Object("TempIntroManager/startButton"));
        Xunit.Assert.True(Game.Until(() => SceneManager.GetActiveScene().name == "Lobby" && Renvanex.TimerManager.isGetTimer), Game.LogText);
    }

    /// <summary>The errors logged, less the two every start behind the certificate logs (see the README).</summary>
    public static string[] Errors
    {
        get { return Game.Errors.Where(e => !e.Contains("WebManager.Awake") && !e.Contains("ChattingTcpClientManager.Awake")).ToArray(); }
    }

    public static X509Certificate2 MakeCertificate()
    {
        using (RSA rsa = RSA.Create(2048))
        {
            var request = new CertificateRequest("CN=localhost", rsa, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
            using (X509Certificate2 cert = request.CreateSelfSigned(DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddDays(30)))
                return X509CertificateLoader.LoadPkcs12(cert.Export(X509ContentType.Pfx), null);
        }
    }

    void BehindCertificate()
    {
        WebManager web = WebManager.Instance;
        Set(web, "certFile", Certificate);
        Set(web, "webServerURL", Server.WebUrl);
        Set(web, "cdnServerURL", Server.CdnUrl);
        Set(web, "cdnServerURLUsingSSL", Server.CdnUrl);

        ChattingTcpClientManager chat = ChattingTcpClientManager.Instance;
        Set(chat, "trustedServerCertificate", new X509Certificate2(Certificate.Export(X509ContentType.Cert)));
        Set(chat, "serverIP", Server.ChatHost);
        Set(chat, "serverPort", Server.ChatPort);
        Set(chat, "processNow", true);
        Set(chat, "waitForEndOfFrame", new WaitForEndOfFrame());
        Set(chat, "waitForSecondsBySendLife", new WaitForSeconds(300f));
    }

    public static void Set(object target, string field, object value)
    {
        Type type = target.GetType();
        FieldInfo f = type.GetField(field, BindingFlags.Instance | BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public);
        f.SetValue(f.IsStatic ? null : target, value);
    }

    public void Dispose()
    {
        // A chat handshake still running on its worker thread is let finish before the server stops.
        ChattingTcpClientManager chat = UnityEngine.Object.FindObjectOfType<ChattingTcpClientManager>();
        if (chat != null) System.Threading.SpinWait.SpinUntil(() => chat.NetworkStat != NetworkStat.TRY_CONNECT, 5000);
        Server.Dispose();
    }
}

/// <summary>Cube draws on the server that always take the same place in each rank's pool (or its last card).</summary>
public sealed class FixedDraws : System.Random
{
    readonly int m_Pick;
    public FixedDraws(int pick) { m_Pick = pick; }
    public override int Next(int maxValue) { return Math.Min(m_Pick, maxValue - 1); }
}
