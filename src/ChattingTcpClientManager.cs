/*
 * Keeps one chat connection to a TCP server over TLS, shared between Unity coroutines on the main
 * thread and async socket callbacks on worker threads through the networkStat, receiveNow and
 * queue fields. ConnectToTcpServer starts a coroutine that calls TryConnect, which resolves the
 * host and begins an async connect; the callback runs the TLS handshake and sets networkStat. The
 * coroutine polls that field each frame and, once CONNECTED, starts the keep-alive, receive and
 * processing coroutines and sends a login message. Received text is gathered until the socket is
 * drained, split on the end marker, parsed into ChattingSocketData and queued under a lock for the
 * processing coroutine to dispatch by protocol. After a pause, the client IP reported by the web
 * server decides whether the stopped coroutines resume or a fresh connection is made.
 */
using System;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Collections;
using System.Collections.Generic;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Authentication;
using System.Security.Cryptography.X509Certificates;
using UnityEngine;
using Newtonsoft.Json;
using Renvanex;

public class ChattingTcpClientManager : MonoBehaviour
{
    private static ChattingTcpClientManager instance;
    public static ChattingTcpClientManager Instance {
        get {
            // Unity's bool conversion treats a destroyed component as false, so a destroyed
            // instance is also replaced here; OnDestroy clears the field for the same purpose.
            if (!instance) {
                var temp = new GameObject(){name = "ChattingTcpClientManager"};
                DontDestroyOnLoad(temp);  // 씬 전환 시 파괴 방지, 이거 없으면 각 씬마다 생성된다, 이거 있으면 씬 전환 시 이 스크립트는 살아있다.
                instance = temp.AddComponent<ChattingTcpClientManager>();
                if (!instance) {
                    Debug.Log("ChattingTcpClientManager 찾을 수 없음");
                }
            }
            return instance;
        }
    }

    private NetworkStat networkStat; //network Status
    /// <summary>
    /// Allocated only after a successful connect and shared by each BeginRead and its callback, so
    /// at most one read may use it at a time.
    /// </summary>
    private byte[] dataArray; //received bytes from server

    private const int BUFFER_SIZE = 8300;

    //Server info
    [ReadOnly]
    [SerializeField]
    private string serverIP = "chat-server.example";

    [ReadOnly]
    [SerializeField]
    private int serverPort = 56901;

    //TcpClient, Stream, SslStream
    private TcpClient tcpClient;
    private NetworkStream networkStream;
    private SslStream sslStream;

    [ReadOnly]
    [SerializeField]
    private const bool usingSSL = true;

    private X509Certificate2Collection x509Certificate2Collection;

    // certificate shipped with the app, trusted for the server connection
    private static X509Certificate2 trustedServerCertificate;

    /// <summary>
    /// Filled from the data of the server's LOGIN reply and compared after a resume with the IP the
    /// web server reports.
    /// </summary>
    string connectClientIP = string.Empty;
    //server address type Ipv4, Ipv6
    private enum AddressType 
    { 
        IPv4,
        IPv6,
    }

    /// <summary>
    /// The same marker is appended to every outgoing message and used to split incoming text into
    /// separate JSON messages.
    /// </summary>
    string[] dataPatten = { "#{$END}#" };
    /// <summary>
    /// Filled on the read callback's thread and drained on the main thread, which is why every
    /// Enqueue and Dequeue holds a lock on it.
    /// </summary>
    Queue<ChattingSocketData> receiveDataQueue = new Queue<ChattingSocketData>();

    bool processNow = false;
    /// <summary>
    /// True only after the server's LOGIN reply arrives; TryConnect resets it, and the keep-alive
    /// loop waits on it.
    /// </summary>
    bool connectNow = false;
    bool receiveNow = false; // a read on the secure stream is pending

    public bool ProcessNow { get { return processNow; } set { processNow = value; } }

    WaitForEndOfFrame waitForEndOfFrame = null;
    /// <summary>
    /// Seconds between keep-alive messages, so one is sent every five minutes while logged in.
    /// </summary>
    const float LIFE_MESSAGE_WAIT = 300.0f;
    WaitForSeconds waitForSecondsBySendLife = null;

    //thread status value
    public NetworkStat NetworkStat{ get { return networkStat; } }
    /// <summary>
    /// The iterators are kept so StartCoroutine can resume the same enumerator after
    /// StopAllCoroutines, continuing from its last yield rather than starting over.
    /// </summary>
    IEnumerator serverConnectStatusIEnumerator = null; // 접속 상태
    IEnumerator sendLifeMessageIEnumerator = null; // 생존 메시지 보내기
    IEnumerator receiveDataFromTcpServerIEnumerator = null; // 서버에서 수신한 데이터 저장(Queue)
    IEnumerator processReceiveDataIEnumerator = null; // Queue에 저장된 데이터 처리

    void Awake()
    {
        // The bundled text is decoded by AES.AESDecrypt256 and its UTF-8 bytes become the
        // certificate that CertificateValidationCallback compares against.
        TextAsset tempTextAsset = Resources.Load<TextAsset>("SSL/ssl");
        x509Certificate2Collection = new X509Certificate2Collection();
        trustedServerCertificate = new X509Certificate2(Encoding.UTF8.GetBytes(AES.AESDecrypt256(tempTextAsset.text)));
        // Starting true lets queued messages be dispatched from the first frame.
        processNow = true;
        waitForEndOfFrame = new WaitForEndOfFrame();
        waitForSecondsBySendLife = new WaitForSeconds(LIFE_MESSAGE_WAIT);
    }

    void OnDestroy()
    {
        instance = null;
        // 코루틴 전부 종료
        StopAllCoroutines();
        // 서버와의 연결 종료
        DisconnetToServer();
    }

    void OnApplicationPause(bool pause)
    {
        // Pausing stops every coroutine on this component but leaves the socket open, so resuming
        // must either restart the saved iterators or reconnect.
        if (pause) 
        {
            StopAllCoroutines();
            return;
        }

        // Once logged in, the public IP is checked first; a changed IP means the existing socket
        // belongs to an older route and is replaced.
        if (connectNow)
        {
            GetCurrentClientIP();
            return;
        }

        // With no connect check pending and no login, any half-open connection is closed before a
        // new try.
        if (serverConnectStatusIEnumerator == null)
        {
            DisconnetToServer();
        }
        else
        {
            // The pause stopped a connect check that is still running: it goes on where it was.
            StartCoroutine(serverConnectStatusIEnumerator);
        }
        // ConnectToTcpServer returns at once while the check iterator is still set, so in the
        // resume branch only the resumed check runs.
        ConnectToTcpServer();
    }

    void OnApplicationQuit()
    {
        StopAllCoroutines();
        if (networkStat == NetworkStat.CONNECTED)
        {
            DisconnetToServer();
        }
    }

    /// <summary>
    /// Counts web requests in one IP check; with a maximum of 5, the sixth call sees 5 &lt; 5 as
    /// false, resets the count and disconnects without reconnecting.
    /// </summary>
    int webRequestTryCount = 0;
    const int webRequestTryMaxCount = 5;

    public void GetCurrentClientIP() // 웹서버에서 현재 IP를 확인
	{
        webRequestTryCount = 0;
        RequestClientIPToWebServer();
	}

    void RequestClientIPToWebServer()
    {
        if (webRequestTryCount < webRequestTryMaxCount) {
            webRequestTryCount++;
            string _url = "/check/client";
            List<WebParameter> _parameters = new List<WebParameter> (){
                    new WebParameter("cmd", "req_client_ip_data"),
                    new WebParameter ("userId", GameData.userDataInfo.userData.id)
                };
            // CallbackClientIPToWebServer is passed as the handler for the response text.
            StartCoroutine(WebManager.Instance.RequestToWebServer(_url, _parameters, CallbackClientIPToWebServer));
        } else {
            webRequestTryCount = 0;
            DisconnetToServer();
        }
    }

    void CallbackClientIPToWebServer(string wwwStr)
    {
        Debug.LogWarning(wwwStr);
        WebResult webResult = JsonUtility.FromJson<WebResult>(wwwStr);

        // Any other result code retries through RequestClientIPToWebServer, which counts against
        // the five-attempt limit.
        if (webResult.resultCode == 1)
        {
            var clientIP = webResult.responseData[0].data;
            // A matching IP resumes the saved receive, processing and keep-alive loops where they
            // paused; a different IP or no login IP yet forces a fresh connection.
            if (!string.IsNullOrEmpty(connectClientIP))
            {
                if (connectClientIP.Equals(clientIP)){
                    if (processReceiveDataIEnumerator != null){
                        StartCoroutine(processReceiveDataIEnumerator);
                    }

                    if (receiveDataFromTcpServerIEnumerator != null){
                        StartCoroutine(receiveDataFromTcpServerIEnumerator);
                    }

                    if (sendLifeMessageIEnumerator != null){
                        StartCoroutine(sendLifeMessageIEnumerator);
                    }
                } else {
                    DisconnetToServer();
                    ConnectToTcpServer();
                }
            } else {
                DisconnetToServer();
                ConnectToTcpServer();
            }
        } else {            
            RequestClientIPToWebServer();
        }
    }

    #region Public Method
    //Connect to Tcp Server
    public void ConnectToTcpServer()
    { 
        // Prevents two connect checks at once; the field is cleared again by
        // CallbackConnectToTcpServer and DisconnetToServer.
        if(serverConnectStatusIEnumerator != null)
        {
            return;
        }
        serverConnectStatusIEnumerator = ConnectedToTcpServerCheckCoroutine();
        StartCoroutine(serverConnectStatusIEnumerator);
    }

    //Send data to Tcp Server
    public void SendToTcpServer(string dataString)
    {
        if (string.IsNullOrEmpty(dataString))
        {
            Debug.LogError("Data Is Null! / Function = SendToTcpServer!");
        }
        // Strips the end marker from the payload so it cannot contain the delimiter that
        // SendMessageToTcpServer appends.
        dataString = dataString.Replace("#{$END}#","");
        SendMessageToTcpServer(dataString);
    }
    #endregion //Public Method

    #region Coroutine

    /// <summary>
    /// TryConnect only starts an async connect, so this loop polls networkStat once per frame until
    /// a callback sets CONNECTED or DISCONNECTED.
    /// </summary>
    IEnumerator ConnectedToTcpServerCheckCoroutine()
    {
        Debug.LogWarning("TCP Connection Start!");
        TryConnect();

        while(true)
        {
            if(networkStat == NetworkStat.CONNECTED)
            { 
                break;
            }
            // The connect callbacks run on a worker thread and only mark a failed try; it is tried again here.
            if(networkStat == NetworkStat.DISCONNECTED)
            {
                // DisconnetToServer clears the iterator field, which lets ConnectToTcpServer's
                // guard pass and start a new check; there is no delay between tries.
                DisconnetToServer();
                ConnectToTcpServer();
                yield break;
            }
            yield return waitForEndOfFrame;
        }

        CallbackConnectToTcpServer();
    }

    /// <summary>
    /// Each loop's old enumerator is stopped before a new one is made, so a reconnect never runs
    /// two copies of the same loop.
    /// </summary>
    void CallbackConnectToTcpServer()
    {
        if(sendLifeMessageIEnumerator != null)
        {
            StopCoroutine(sendLifeMessageIEnumerator);
        }
        sendLifeMessageIEnumerator = SendLifeMessageCoroutine();
        StartCoroutine(sendLifeMessageIEnumerator);

        if(receiveDataFromTcpServerIEnumerator != null)
        {
            StopCoroutine(receiveDataFromTcpServerIEnumerator);
        }
        receiveDataFromTcpServerIEnumerator = ReceiveDataFromTcpServerCoroutine();
        StartCoroutine(receiveDataFromTcpServerIEnumerator);

        if (processReceiveDataIEnumerator != null)
        {
            StopCoroutine(processReceiveDataIEnumerator);
        }
        processReceiveDataIEnumerator = ProcessReceiveDataCoroutine();
        StartCoroutine(processReceiveDataIEnumerator);

        // The login message carries only the user id; the server's LOGIN reply is what sets
        // connectNow and the connected IP.
        ChattingSocketData loginData = new ChattingSocketData("", 0, "", "");
        loginData.userId = Renvanex.GameData.userDataInfo.userData.id;
        loginData.protocol = CHATTING_PROTOCOL.LOGIN;

        SendToTcpServer(JsonUtility.ToJson(loginData)); // 로그인 메시지 전송
        // Cleared only now, so later ConnectToTcpServer calls can begin a new check.
        serverConnectStatusIEnumerator = null;
        Debug.LogWarning("TCP Connected!");

    }

    /// <summary>
    /// The message is serialized once, since its user id and protocol never change within one run
    /// of the loop.
    /// </summary>
    IEnumerator SendLifeMessageCoroutine()
    {
        ChattingSocketData lifeData = new ChattingSocketData("", 0, "", "");
        lifeData.userId = Renvanex.GameData.userDataInfo.userData.id;
        lifeData.protocol = CHATTING_PROTOCOL.LIFE_MESSAGE;
        string sendData = JsonUtility.ToJson(lifeData);
        float totalTime = 0;
        while (true)
        {
            //네트워크 연결 중이고 && 처리 중인 상태이고 && 연결 상태 일 때,
            if (networkStat == NetworkStat.CONNECTED && processNow && connectNow)
            {
                // The wait happens before the send, so the first keep-alive goes out 300 seconds
                // after login is confirmed.
                yield return waitForSecondsBySendLife;
                SendToTcpServer(sendData);
                totalTime += LIFE_MESSAGE_WAIT;
            }
            else
            {
                yield return waitForEndOfFrame;
            }
        }       
    }

    void AddReceiveDataToQueue(string dataString)
    {
        // Removing the final marker (8 characters, the marker's length) leaves only inner
        // delimiters; for "{a}#{$END}#{b}#{$END}#" the text becomes "{a}#{$END}#{b}" and splits
        // into "{a}" and "{b}".
        int indexOfString = dataString.LastIndexOf("#{$END}#");
        if (indexOfString >= 0)
        {
            dataString = dataString.Remove(indexOfString,8);
        }

        string[] tempDataStringArray = dataString.Split(dataPatten,StringSplitOptions.RemoveEmptyEntries);
        int i = 0;
        int tempDataLength = tempDataStringArray.Length;
        ChattingSocketData tempData = null;

        for (i = 0; i < tempDataLength; i++)
        {
            if (!string.IsNullOrEmpty(tempDataStringArray[i]))
            {
                try
                {
                    // A fragment that fails to parse is logged by the catch below and skipped,
                    // while the rest of the batch is still queued.
                    tempData = JsonUtility.FromJson<ChattingSocketData>(tempDataStringArray[i]);
                    lock (receiveDataQueue) receiveDataQueue.Enqueue(tempData);
                }
                catch (Exception tempE)
                {
                    Debug.Log(tempDataStringArray[i] + "\nCause = " +tempE);   
                }
            }    
        }
    }

    /// <summary>
    /// A read starts only when bytes are waiting and no earlier read is pending; receiveNow stops a
    /// second BeginRead from sharing dataArray.
    /// </summary>
    IEnumerator ReceiveDataFromTcpServerCoroutine()
    {
        while (true)
        {
            if (networkStat == NetworkStat.CONNECTED)
            {
                if (networkStream != null && networkStream.DataAvailable && !receiveNow)
                {
                    ReceiveMessageToTcpServer();
                }
                yield return waitForEndOfFrame;
            }
            else
            {
                yield return waitForEndOfFrame;
            }
        }     
    }

    IEnumerator ProcessReceiveDataCoroutine()
    {
        ChattingSocketData tempSocketData = null;
        int i = 0;
        int tempQueueCount = 0;
        while (true)
        {
            // The count is a snapshot, so messages queued by the callback during this pass wait
            // for the next frame.
            tempQueueCount = receiveDataQueue.Count;
            if(tempQueueCount > 0){
                Debug.LogWarning ("Queue = " + receiveDataQueue.Count + " / " + processNow);
            }
            // While processNow is false, messages stay queued and are dispatched later in arrival
            // order.
            if (processNow && tempQueueCount > 0)
            {
                for (i = 0; i < tempQueueCount; i++)
                {
                    lock (receiveDataQueue) tempSocketData = receiveDataQueue.Dequeue();

                    switch(tempSocketData.protocol)
                    {
                        case CHATTING_PROTOCOL.LOGIN:
                        //개별 로그대신 현재 내가 접속한 서버 IP 저장
                        connectClientIP = tempSocketData.data;

                        // Marks login complete, which enables the keep-alive loop.
                        connectNow = true;
                            break;

                        case CHATTING_PROTOCOL.LOGOUT:
                            // Closes the connection and stops every coroutine; no reconnect is
                            // started here.
                            DisconnetToServer();
                            break;

                        case CHATTING_PROTOCOL.CLAN_MESSAGE:
                            // 받은 아이디를 통해 정보 찾기
                            UserData sendUserData = Renvanex.GameData.clanMemberList.Find(tempData => tempData.id.Equals(tempSocketData.userId));
                            ChatData chatData = new ChatData();
                            chatData.id = tempSocketData.userId;
                            chatData.chat = tempSocketData.data;
                            chatData.sendTime = tempSocketData.time;
                            // A sender not found among clan members is shown by its user id with
                            // level -1.
                            if(sendUserData != null){
                                chatData.name = sendUserData.name;
                                chatData.level = sendUserData.level;
                            } else {
                                chatData.name = tempSocketData.userId;
                                chatData.level = -1;
                            }
                            // Without a clan chat UI instance the message is dropped after being
                            // dequeued.
                            if (Renvanex.ClanChatManager.Instance != null) {
                                Renvanex.ClanChatManager.Instance.ChatUIUpdate (chatData);
                            }
                            break;
                        default:
                            break;
                    }
                }
            }
            yield return waitForEndOfFrame;
        }
    }
    #endregion //Coroutine

    #region Private Method
    bool CheckPatternOnServerIP(string _serverIp)
    {
        //IPv4 address Check
        return Regex.Match(_serverIp, @"\b\d{1,3}\.\d{1,3}\.\d{1,3}\.\d{1,3}\b").Success;
    }

    // ipv6 checking
    string GetProtocolTypeAddress(string _serverIp)
    {
        // Always tags the input as IPv4, giving "<ip>&&ipv4".
        return string.Format("{0}&&ipv4", _serverIp);
    }

    //get ip address using AddessFamily
    void GetConvertedHostAddress(string _serverIp, out string convertedServerIp, out AddressFamily addressFamily) {
        addressFamily = AddressFamily.InterNetwork;
        convertedServerIp = _serverIp;

        try{
            string nativeIP = GetProtocolTypeAddress(_serverIp);
            if (!string.IsNullOrEmpty(nativeIP)) {
                // The tagged string splits on "&&" into address and family; only an "ipv6" tag
                // switches the family, otherwise the input address and InterNetwork stay as set
                // above.
                string[] splitIP = Regex.Split(nativeIP, "&&");
                if(splitIP != null && splitIP.Length >= 2 && "ipv6".Equals(splitIP[1])){
                    convertedServerIp = splitIP[0];
                    addressFamily = AddressFamily.InterNetworkV6;
                }
            }

        }
        catch (Exception tEx)
        {
            Debug.Log("Error = " + tEx.Message);
        }
    }

    string GetIPAddress(string _serverIp, AddressType addressType)
        {
            // Returns null when IPv6 is asked for but unsupported or the name is empty, and an
            // empty string when lookup fails or finds no matching address.
            if (addressType == AddressType.IPv6 && !Socket.OSSupportsIPv6) {
                return null;
            }
            
            if (string.IsNullOrEmpty(_serverIp)) {
                return null;
            }

            string ip = string.Empty;
            try
            {
                // Dns.GetHostEntry blocks, and this runs on the main thread through TryConnect.
                var _hostIP = Dns.GetHostEntry(_serverIp);
                var tempLength = _hostIP.AddressList.Length;
                for (var i = 0; i < tempLength; i++)
                {
                    // For IPv4 the first match wins and the loop stops; for IPv6 it keeps looping,
                    // so the last IPv6 address in the list wins.
                    if (addressType == AddressType.IPv4 && _hostIP.AddressList[i].AddressFamily == AddressFamily.InterNetwork)
                    {
                        ip = _hostIP.AddressList[i].ToString();
                        break;
                    }
                    else if (addressType == AddressType.IPv6 && _hostIP.AddressList[i].AddressFamily == AddressFamily.InterNetworkV6)
                    {
                        ip = _hostIP.AddressList[i].ToString();
                    }
                }            
            }
            catch (Exception tEx)
            {
                Debug.Log("Error = " + tEx.Message);
            }
            return ip;
    }

    //Connect to Server
    void TryConnect()
    {
        connectNow = false;
        networkStat = NetworkStat.TRY_CONNECT;
        if(tcpClient != null || networkStream != null || sslStream != null){
            DisconnetToServer();
        }
        
        string convertedServerIp = string.Empty;
        AddressFamily convertedAddresssFamily = AddressFamily.InterNetwork;

        // A dotted IPv4 literal skips DNS; a host name tries IPv6 first and falls back to IPv4.
        if(CheckPatternOnServerIP(serverIP)){ //IPv4
            GetConvertedHostAddress(serverIP, out convertedServerIp, out convertedAddresssFamily);
        }
        else {  // Domain
            convertedServerIp = GetIPAddress(serverIP, AddressType.IPv6);
            if (string.IsNullOrEmpty(convertedServerIp)) { // IPv6 is null
                convertedServerIp = GetIPAddress(serverIP, AddressType.IPv4);
            } else { // IPv6 is not null
                convertedAddresssFamily = AddressFamily.InterNetworkV6;
            } 
        }

        // If resolution yields nothing, BeginConnect gets the configured name and resolves it
        // itself.
        if (string.IsNullOrEmpty(convertedServerIp)) {
            convertedServerIp = serverIP;
        }

        // The socket's address family has to match the resolved address, which is why it is chosen
        // before the client is created.
        tcpClient = new TcpClient(convertedAddresssFamily);
        // The client rides along as AsyncState so the callback can read it on its worker thread.
        tcpClient.BeginConnect(convertedServerIp, serverPort, new AsyncCallback(ConnectToServerUsingSSLCallBack), tcpClient);
    }

    //CallBack method for connection
    void ConnectToServerCallBack(IAsyncResult asyncResult)
    {
        tcpClient = (TcpClient)asyncResult.AsyncState;

        //연결이 완료되면,
        if (tcpClient.Connected)
        {
            tcpClient.SendTimeout = 2500;
            tcpClient.ReceiveTimeout = 2500;
            networkStream = tcpClient.GetStream(); //네트워크 스트림 획득
            dataArray = new byte[BUFFER_SIZE];
            networkStat = NetworkStat.CONNECTED;
        }
        else
        {
            networkStat = NetworkStat.DISCONNECTED;
        }
    }

    //CallBack method for connection using SSL
    void ConnectToServerUsingSSLCallBack(IAsyncResult asyncResult)
    {
        tcpClient = (TcpClient)asyncResult.AsyncState;

        //연결이 완료되면,
        if (tcpClient.Connected)
        {
            // Timeouts are in milliseconds and apply to synchronous socket calls such as the
            // blocking handshake below.
            tcpClient.SendTimeout = 2500;
            tcpClient.ReceiveTimeout = 2500;
            networkStream = tcpClient.GetStream(); //네트워크 스트림 획득
            // leaveInnerStreamOpen is false, so closing the secure stream also closes the network
            // stream under it.
            sslStream = new SslStream(networkStream, false, CertificateValidationCallback, CertificateSelectionCallback); // 서버와 인증 후 서버와 SSL스트림 사용
            try
            {
                // The handshake blocks this callback thread; the server's certificate has to fit
                // serverIP as the target host unless CertificateValidationCallback accepts it, and
                // revocation is checked.
                sslStream.AuthenticateAsClient(serverIP, x509Certificate2Collection, SslProtocols.Tls12 | SslProtocols.Tls11 | SslProtocols.Tls, true);
            }
            catch (Exception)
            {
                // A rejected handshake is a failed try like a failed connect.
                networkStat = NetworkStat.DISCONNECTED;
                return;
            }
            // CONNECTED is set last, after the secure stream and buffer exist, because the
            // coroutines use both once they see it.
            dataArray = new byte[BUFFER_SIZE];
            networkStat = NetworkStat.CONNECTED;
        }
        else
        {
            networkStat = NetworkStat.DISCONNECTED;
        }
    }

    //server certificate validation
    static bool CertificateValidationCallback(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors)
    {
        // Platform validation errors do not reject outright; the certificate is still accepted
        // when it or any chain element has the same hash as the bundled certificate.
        if (sslPolicyErrors == SslPolicyErrors.None)
        {
            return true;
        }

        if (trustedServerCertificate == null || certificate == null)
        {
            return false;
        }

        string trustedHash = trustedServerCertificate.GetCertHashString();
        if (trustedHash.Equals(certificate.GetCertHashString()))
        {
            return true;
        }

        if (chain != null)
        {
            foreach (X509ChainElement element in chain.ChainElements)
            {
                if (element.Certificate != null && trustedHash.Equals(element.Certificate.GetCertHashString()))
                {
                    return true;
                }
            }
        }
        return false;
    }

    static X509Certificate CertificateSelectionCallback(object sender, string targetHost, X509CertificateCollection localCertificates, X509Certificate remoteCertificate, string[] acceptableIssuers)
    {
        return localCertificates.Count > 0 ? localCertificates[0] : null; // no client certificate is offered (the collection is empty)
    }

    // Disconnect
    void DisconnetToServer()
    {
        // Set first so the coroutines stop treating the connection as usable before the streams
        // are closed.
        networkStat = NetworkStat.DISCONNECTED;
        if (sslStream != null)
        {
            sslStream.Close();
        }

        if (networkStream != null)
        {
            networkStream.Close();
        }

        if (tcpClient != null)
        {
            tcpClient.Close();
        }

        sslStream = null;
        networkStream = null;
        tcpClient = null;
        // a read pending on the closed stream never finishes, and a new connection starts reading afresh
        receiveNow = false;
        receiveString = string.Empty;

        // Stops every coroutine on this component, including the check loop that may have called
        // this, so reconnecting needs a separate ConnectToTcpServer call, as the failure paths
        // make.
        StopAllCoroutines();
        serverConnectStatusIEnumerator = null;
    }

    //Send Message to Tcp Server
    void SendMessageToTcpServer(string dataString)
    {
        StringBuilder tempBuilder = new StringBuilder();
        // The appended marker frames each message so the receiving side can split messages that
        // arrive together in one read.
        tempBuilder.Append (dataString).Append("#{$END}#");

        dataString = tempBuilder.ToString();
        byte[] sendData = Encoding.UTF8.GetBytes(dataString);

        // Without a secure stream the message is dropped and a reconnect starts instead.
        if (sslStream != null)
        {
            try
            {
                // The stream itself is passed as AsyncState so the callback can finish the write
                // on that stream even if the field is replaced later.
                sslStream.BeginWrite(sendData, 0, sendData.Length, new AsyncCallback(CallBackSendMessageToServer), sslStream);
            }
            catch (Exception)
            {
                DisconnetToServer();
                ConnectToTcpServer();
            }
        }
        else
        {
            DisconnetToServer();
            ConnectToTcpServer();
        }
    }

    //CallBack For Send
    void CallBackSendMessageToServer(IAsyncResult asyncResult)
    {
        SslStream tempStream = (SslStream)asyncResult.AsyncState;
        tempStream.EndWrite(asyncResult);
    }

    //Receive Message From Tcp Server
    void ReceiveMessageToTcpServer()
    {
        try
        {
            if(networkStat == NetworkStat.CONNECTED){
                // Set before BeginRead so the receive loop cannot start a second read next frame
                // while this one is pending.
                receiveNow = true;
                sslStream.BeginRead(dataArray, 0, dataArray.Length, new AsyncCallback(CallBackReceiveMessageToTcpServer), sslStream);
            }
        }
        catch (Exception)
        {
            // Any failure to start the read is treated like a lost connection and leads to a fresh
            // connect.
            networkStat = NetworkStat.DISCONNECTED;
            DisconnetToServer();
            ConnectToTcpServer();
        }
    }

    string receiveString = string.Empty; // text read until the stream has no more waiting

    //CallBack For Receive
    void CallBackReceiveMessageToTcpServer(IAsyncResult asyncResult)
    {
        SslStream tempStream = (SslStream)asyncResult.AsyncState;

        // EndRead gives the number of bytes actually read, so only that part of dataArray is
        // decoded.
        int readLength = tempStream.EndRead(asyncResult);
        receiveString += Encoding.UTF8.GetString(dataArray, 0, readLength);  //시간이 걸리므로
        //대기중인 데이터가 있으면 받아들이고 없으면 종료(지연시간 단축)
        ResetDataArray();
        //read complete
        while (networkStream.DataAvailable) //read all data on array
        {
            // Acts as an if: while bytes are still waiting, another read is chained and this
            // callback ends; for 10000 waiting bytes, one read takes up to 8300 and a second takes
            // the rest before parsing.
            tempStream.BeginRead(dataArray, 0, dataArray.Length, new AsyncCallback(CallBackReceiveMessageToTcpServer), tempStream);
            return;
        }

        //다 읽었을경우, 스트랑에 대기 중인 데이터가 없으면
        if (!networkStream.DataAvailable)
        {
            // Only once the socket is drained is the gathered text parsed, and clearing receiveNow
            // lets the receive loop start the next read.
            AddReceiveDataToQueue(receiveString);
            receiveString = string.Empty;
            receiveNow = false;
        }
    }

    void ResetDataArray()
    {
        // Zeroes all BUFFER_SIZE bytes of the shared buffer between reads.
        for (int i = 0; i < BUFFER_SIZE; i++)
        {
            dataArray[i] = 0;
        }
    }
    #endregion //Private Method
}
