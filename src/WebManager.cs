/*
 * Singleton that sends form-encoded POST requests over HTTPS with a client certificate, either to
 * the game web server or to the CDN server, and hands the response text to a callback. Awake
 * builds the server base URLs, reads app and device details and loads the certificate. Each
 * request coroutine then appends parameters to the caller's list, posts them through
 * HttpWebRequest's asynchronous begin/end calls, and polls a flag once per frame until a
 * thread-pool callback stores the body. Web-server replies are checked for session and update
 * result codes, which open a popup instead of calling back. The classes below are the request and
 * response shapes.
 */
using UnityEngine;

using System.Net;
using System.Net.Security;
using System.Text;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using System.Collections;
using System.Collections.Generic;

using Renvanex;

public class WebManager : MonoBehaviour
{
	#region Variable
	private const bool usingSSL = true;

	[ReadOnly]
	[SerializeField] private int paymentTypeCode = 1;
    [ReadOnly]
	[SerializeField] private string webServerIP = "https://game.example";
	[ReadOnly]
	[SerializeField] private int webServerPort = 56910;
	[ReadOnly]
	[SerializeField] private string webServerURL = "";
	[ReadOnly]
	[SerializeField] private string cdnServerIP = "game.example";
	[ReadOnly]
	[SerializeField] private int cdnServerPort = 56000;
	[ReadOnly]
	[SerializeField] private int cdnServerPortUsingSSL = 56003;
	[ReadOnly]
	[SerializeField] private string cdnServerURL = "";
	[ReadOnly]
	[SerializeField] private string cdnServerURLUsingSSL = "";
	[ReadOnly]
	[SerializeField] private string osType = "";					//IOS = A, AOS = G, WIN = W
	[ReadOnly]
	[SerializeField] private string deviceId = "";
	[ReadOnly]
	[SerializeField] private string appVersion = "";
	[ReadOnly]
	[SerializeField] private int bundleVersion = 0;

	WaitForSeconds waitForSeconds = new WaitForSeconds(0.1f);
	WaitForEndOfFrame waitForEndOfFrame = new WaitForEndOfFrame();

	string requestMethodStr = "POST";
	string requestContentTypeStr = "application/x-www-form-urlencoded";
	X509Certificate2 certFile = null;
	const string certCode = "CERT_PASSWORD_PLACEHOLDER";
	#endregion

	private static WebManager instance = null;

	#region Properties
	public static WebManager Instance
	{
		get
		{
			// AddComponent runs Awake at once, and Awake finds instance still null and registers
			// this component, so this assignment stores the same object.
			if(instance == null)
				instance = (new GameObject("WebManager")).AddComponent<WebManager>();
			if(instance == null)
				Debug.Log("WebManager가 붙은 Object가 없음");

			return instance;
		}
	}

	public string OsType
	{
		get { return osType; }
	}

	public string CdnServerURL
	{
		get { return cdnServerURL; }
	}

	public int PaymentTypeCode
    {
		get { return paymentTypeCode; }
		set { paymentTypeCode = value; }
    }

	public int BundleVersion
	{
		get { return bundleVersion; }
		set { bundleVersion = value; }
	}
	#endregion

	void Awake()
    {
		// A second copy, such as one in a newly loaded scene, destroys itself so only the first
		// survives.
		if(instance != null)
		{
			Destroy(this.gameObject);
			return;
		}

		instance = this;
		DontDestroyOnLoad(this.gameObject);

		osType = "A";
		paymentTypeCode = 1;
		// Only the text before the first underscore is sent, so a version of "1.2.3_7" reports
		// "1.2.3".
		string[] versionArray = Application.version.Split('_');
		appVersion = versionArray[0];
		deviceId = SystemInfo.deviceUniqueIdentifier;
		bundleVersion = 0;

		StringBuilder stringBuilder = new StringBuilder();
		// webServerIP already carries its scheme, so only the port is appended; the CDN host has
		// none, and both an http and an https URL are built from it.
		stringBuilder.Append(webServerIP).Append(":").Append(webServerPort);
		webServerURL = stringBuilder.ToString();
		stringBuilder = stringBuilder.Remove(0, stringBuilder.Length);
		stringBuilder.Append("http://").Append(cdnServerIP).Append(":").Append(cdnServerPort);
		cdnServerURL = stringBuilder.ToString();
		stringBuilder = stringBuilder.Remove(0, stringBuilder.Length);
		stringBuilder.Append("https://").Append(cdnServerIP).Append(":").Append(cdnServerPortUsingSSL);
		cdnServerURLUsingSSL = stringBuilder.ToString();

		TextAsset certAsset = Resources.Load<TextAsset>("SSL/ssl");
		// The Resources text asset is passed through AES.AESDecrypt256, its UTF-8 bytes are read
		// as certificate data opened with certCode, and the result is attached to every request.
		certFile = new X509Certificate2(System.Text.Encoding.UTF8.GetBytes(AES.AESDecrypt256(certAsset.text)), certCode);
	}

	void OnDestroy()
	{
		instance = null;
	}

	/// <summary>
	/// web server로 설정 값을 포함해 서버와 통신
	/// </summary>
	/// <param name="requestURL">url build</param>
	/// <param name="parameterList">web parameter list</param>
	/// <param name="action">callback event</param>
	/// <returns></returns>
	public IEnumerator RequestToWebServer(string requestURL, List<WebParameter> parameterList, System.Action<string> action = null)
    {
		// A path whose only slash is its first character, like "/login", is refused, while
		// "/user/login" and a path with no slash pass; a refusal ends the coroutine without
		// calling the action.
		if(string.IsNullOrEmpty(requestURL) || requestURL.LastIndexOf('/') == 0 || parameterList == null)
        {
			Debug.LogError("Request To Web Server Failed!");
			yield break;
		}

		// These four entries go into the caller's list itself, so passing the same list again
		// sends them twice.
		parameterList.Add(new WebParameter("osType", osType));
		parameterList.Add(new WebParameter("deviceId", deviceId));
		parameterList.Add(new WebParameter("appVersion", appVersion));
		parameterList.Add(new WebParameter("bundleVersion", bundleVersion.ToString()));

		StringBuilder stringBuilder = new StringBuilder();
		// Keys and values are joined as given, without URL encoding, so ("id","7") and
		// ("name","a") become "id=7&name=a&osType=A&..." with the appended fields last.
		for(int i = 0, iMax = parameterList.Count ; i < iMax ; i++)
		{
			if(i == 0)
				stringBuilder.Append(parameterList[i].key).Append("=").Append(parameterList[i].value);
			else
				stringBuilder.Append("&").Append(parameterList[i].key).Append("=").Append(parameterList[i].value);
		}
		string parameterString = stringBuilder.ToString();

		stringBuilder = stringBuilder.Remove(0, stringBuilder.Length);
		stringBuilder.Append(webServerURL).Append(requestURL);
		Debug.Log(stringBuilder.ToString());

		HttpWebRequest request = (HttpWebRequest)WebRequest.Create(stringBuilder.ToString());
		request.Method = requestMethodStr;
		request.ClientCertificates.Add(certFile);
		// The validation callback lives on ServicePointManager for the whole process and is
		// replaced on each request; it accepts a server certificate only when there are no SSL
		// policy errors.
		ServicePointManager.ServerCertificateValidationCallback = (sender, certificate, chain, sslPolicyErrors) => { return sslPolicyErrors == SslPolicyErrors.None; };
		request.ContentType = requestContentTypeStr;
		byte[] parameterByteArray = Encoding.UTF8.GetBytes(parameterString);
		// The length is the UTF-8 byte count, matching the bytes written, not the character count.
		request.ContentLength = parameterByteArray.Length;

		bool isDone = false;
		string wwwStr = string.Empty;
		// The callbacks run off the main thread and talk to the coroutine only through wwwStr and
		// isDone; each outcome handled below, a write failure, a read response or a response
		// failure, sets isDone so the wait loop can end.
		request.BeginGetRequestStream((requestAsuncResult) => {
			try
			{
				using(Stream stream = request.EndGetRequestStream(requestAsuncResult))
				{
					if(parameterByteArray != null)
						stream.Write(parameterByteArray, 0, parameterByteArray.Length);
				}
			}
			catch(System.Exception e)
			{
				Debug.LogError("Web Request Error! / " + e.Message);
				// A failure becomes a SYSTEM_ERROR result serialized to JSON, so the code after
				// the wait still has a WebResult body to parse.
				WebResult result = new WebResult((int)ErrorCode.SYSTEM_ERROR, null);
				wwwStr = JsonUtility.ToJson(result);
				isDone = true;
				return;
			}

			// The response is only requested after the write succeeded, so the error text already
			// stored is not replaced.
			request.BeginGetResponse((responseAsuncResult) => {
				try
				{
					using(HttpWebResponse response = (HttpWebResponse)request.EndGetResponse(responseAsuncResult))
					{
						using(StreamReader reader = new StreamReader(response.GetResponseStream()))
						{
							wwwStr = reader.ReadToEnd();
							Debug.Log("Response = " + wwwStr);
							isDone = true;
						}
					}
				}
				catch(System.Exception e)
				{
					Debug.LogError("Web Response Error! / " + e.Message);
					WebResult result = new WebResult((int)ErrorCode.SYSTEM_ERROR, null);
					wwwStr = JsonUtility.ToJson(result);
					isDone = true;
				}
			}, null);
		}, null);

		// Waiting here keeps the result handling and the action on Unity's main thread.
		while(!isDone)
		{
			yield return waitForEndOfFrame;
		}

		WebResult webResult = JsonUtility.FromJson<WebResult>(wwwStr);
		// A login from elsewhere shows the localized session-expired message, and confirming it
		// quits the application; the action is not called.
		if(webResult.resultCode == (int)ErrorCode.ANOTHER_LOGIN_ERROR)
        {
			stringBuilder = stringBuilder.Remove(0, stringBuilder.Length);
			stringBuilder.Append(NGUILocalization.GetValue("serverSessionExpire"));
			PopupManager.Instance.OpenPopup("ConfirmPopup").GetComponent<ConfirmPopupManager>().ShowConfirmPopup(stringBuilder.ToString(), EventCallbackApplicationQuit, false);
			yield break;
		}
		else if(webResult.resultCode == (int)ErrorCode.SERVER_UPDATE || webResult.resultCode == (int)ErrorCode.USER_UPDATE)
        {
			// Either update code sends the player back to the Intro scene once confirmed, also
			// without calling the action.
			stringBuilder = stringBuilder.Remove(0, stringBuilder.Length);
			stringBuilder.Append(NGUILocalization.GetValue("newUpdate"));
			PopupManager.Instance.OpenPopup("ConfirmPopup").GetComponent<ConfirmPopupManager>().ShowConfirmPopup(stringBuilder.ToString(), EventCallbackChangeIntroScene, false);
			yield break;
		}
		else if(action != null)
        {
			// Any other result code, including the SYSTEM_ERROR built above, reaches the action as
			// raw response text.
			action(wwwStr);
        }
	}

	/// <summary>
	/// cdn server로부터 파일을 다운로드
	/// </summary>
	/// <param name="requestURL">url build</param>
	/// <param name="parameterList">web parameter list</param>
	/// <param name="action">callback event</param>
	/// <returns></returns>
	public IEnumerator RequestToCdnServer(string requestURL, List<WebParameter> parameterList, System.Action<string> action = null)
	{
		if(string.IsNullOrEmpty(requestURL) || requestURL.LastIndexOf('/') == 0 || parameterList == null)
		{
			Debug.LogError("Request To Web Server Failed!");
			yield break;
		}

		// The CDN request carries only osType, with W sent as A, and none of the device or version
		// fields.
		string osTypeValue = osType;
		if(osTypeValue.Equals("W"))
			osTypeValue = "A";
		parameterList.Add(new WebParameter("osType", osTypeValue));

		StringBuilder stringBuilder = new StringBuilder();
		for(int i = 0, iMax = parameterList.Count ; i < iMax ; i++)
		{
			if(i == 0)
				stringBuilder.Append(parameterList[i].key).Append("=").Append(parameterList[i].value);
			else
				stringBuilder.Append("&").Append(parameterList[i].key).Append("=").Append(parameterList[i].value);
		}
		string parameterString = stringBuilder.ToString();

		Debug.Log(parameterString);

		stringBuilder = stringBuilder.Remove(0, stringBuilder.Length);
		// CDN requests go to the https URL; the plain http URL is only exposed through
		// CdnServerURL.
		stringBuilder.Append(cdnServerURLUsingSSL).Append(requestURL);
		Debug.Log(stringBuilder.ToString());

		HttpWebRequest request = (HttpWebRequest)WebRequest.Create(stringBuilder.ToString());
		request.Method = requestMethodStr;
		request.ClientCertificates.Add(certFile);
		ServicePointManager.ServerCertificateValidationCallback = (sender, certificate, chain, sslPolicyErrors) => { return sslPolicyErrors == SslPolicyErrors.None; };
		request.ContentType = requestContentTypeStr;
		byte[] parameterByteArray = Encoding.UTF8.GetBytes(parameterString);
		request.ContentLength = parameterByteArray.Length;

		bool isDone = false;
		string wwwStr = string.Empty;
		request.BeginGetRequestStream((requestAsuncResult) => {
			try
			{
				using(Stream stream = request.EndGetRequestStream(requestAsuncResult))
				{
					if(parameterByteArray != null)
						stream.Write(parameterByteArray, 0, parameterByteArray.Length);
				}
			}
			catch(System.Exception e)
			{
				Debug.LogError("Web Request Error! / " + e.Message);
				WebResult result = new WebResult((int)ErrorCode.SYSTEM_ERROR, null);
				wwwStr = JsonUtility.ToJson(result);
				isDone = true;
				return;
			}

			request.BeginGetResponse((responseAsuncResult) => {
				try
				{
					using(HttpWebResponse response = (HttpWebResponse)request.EndGetResponse(responseAsuncResult))
					{
						using(StreamReader reader = new StreamReader(response.GetResponseStream()))
						{
							wwwStr = reader.ReadToEnd();
							Debug.Log("Response = " + wwwStr);
							isDone = true;
						}
					}
				}
				catch(System.Exception e)
				{
					Debug.LogError("Web Response Error! / " + e.Message);
					WebResult result = new WebResult((int)ErrorCode.SYSTEM_ERROR, null);
					wwwStr = JsonUtility.ToJson(result);
					isDone = true;
				}
			}, null);
		}, null);

		while(!isDone)
		{
			yield return waitForEndOfFrame;
		}

		// Unlike the web-server path, no result code is inspected; the action gets the raw text,
		// or the SYSTEM_ERROR JSON on failure.
		if(action != null)
		{
			action(wwwStr);
		}
	}

	/// <summary>
	/// Confirm-popup callback for the update result codes; the change goes through the normal
	/// loading overlay.
	/// </summary>
	public void EventCallbackChangeIntroScene()
    {
		SceneLoadManager.Instance.ChangeScene("Intro");
	}

	public void EventCallbackApplicationQuit()
    {
		Application.Quit();
	}
}

/// <summary>
/// 웹 리퀘스트를 보내기 위한 Parameter 구조
/// </summary>
public class WebParameter
{
	public string key;
	public string value;

	public WebParameter(string _key, string _value)
	{
		key = _key;
		value = _value;
	}
}

/// <summary>
/// 서버 결과를 Serialization / Deserialization 하기 위한 basic result 구조
/// </summary>
public class WebResult
{
	public int resultCode;
	public List<WebResponseData> responseData;

	/// <summary>
	/// responseData is never left null, so an error result serializes with an empty list.
	/// </summary>
	public WebResult(int _result, List<WebResponseData> _response = null)
	{
		resultCode = _result;
		if(_response != null)
			responseData = _response;
		else
			responseData = new List<WebResponseData>();
	}
}

/// <summary>
/// WebResult에 받은 리스트 내부 구조
/// </summary>
[System.Serializable]
public class WebResponseData
{
	public string type;
	public string data;
}

/// <summary>
/// JsonUtility fills nested lists only for types marked Serializable, which is why this reply shape
/// and BundleData carry the attribute.
/// </summary>
[System.Serializable]
public class BundleCheckResult
{
	public int resultCode;
	public int version;
	public List<BundleData> updateBundleList;
	public List<BundleData> removeBundleList;
	public long updateBundleSize;
}

[System.Serializable]
public class BundleData
{
	public string bundleName;
	public int bundleVersion;
	public string bundlePath;
	public string bundleFileName;
	public long bundleFileSize;

	public BundleData(string _name = "", int _version = 0, string _path = "", string _fileName = "", long _fileSize = 0)
	{
		bundleName = _name;
		bundleVersion = _version;
		bundlePath = _path;
		bundleFileName = _fileName;
		bundleFileSize = _fileSize;
	}
}

[System.Serializable]
public class BundleList
{
	public int version;
	public List<BundleData> bundleDataList;

	/// <summary>
	/// A new list starts at version 0 with an empty, non-null entry list.
	/// </summary>
	public BundleList()
	{
		version = 0;
		bundleDataList = new List<BundleData>();
	}
}

///// 새로 정의되는 Web Class 정의 /////
[System.Serializable]
public class MyCardPaymentData
{
	public string gemId;
	public string amount;
	public string currency;
}

public class GameCardDataInfo
{
	public CardData cardData;
	public UserCardData userCardData;
}

public class GameRoomDataInfo
{
	public RoomDataInfo roomDataInfo;
	public RoomUpgradeCostData roomUpgradeCostData;
	public UserRoomData userRoomData;
}
