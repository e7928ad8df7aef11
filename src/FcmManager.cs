using Firebase;
using Renvanex;
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading.Tasks;
using Firebase.Messaging;
using Firebase.Extensions;
using UnityEngine;

public class FcmManager : MonoBehaviour
{
    private string fcmTokenValue = string.Empty;

    /// <summary>
    /// 국가 토픽 값
    /// </summary>
    private string countryTopicValue = string.Empty;

    /// <summary>
    /// Firebase 의존성 상태
    /// </summary>
    private DependencyStatus dependencyStatus = DependencyStatus.UnavailableOther;

    /// <summary>
    /// 웹서버에 전달할 최대 횟수
    /// </summary>
    private const int requestMaxTryCount = 5;

    /// <summary>
    /// 웹서버에 fcm토큰을 업데이트 한 횟수
    /// </summary>
    private int updateFcmTokenTryCount = 0;

    #region Singleton
    /// <summary>
    /// 싱글톤 인스턴스
    /// </summary>
    private static FcmManager instance;

    /// <summary>
    /// 싱글톤 가져오기(관련 오브젝트가 없으면 새로 생성)
    /// </summary>
    public static FcmManager Instance
    {
        get
        {
            if (instance == null)
            {
                // Searches the scene first, and otherwise creates a persistent FcmManager object.
                instance = FindObjectOfType<FcmManager>();

                if (instance == null)
                {
                    var gameObj = new GameObject
                    {
                        name = "FcmManager"
                    };

                    DontDestroyOnLoad(gameObj);

                    instance = gameObj.AddComponent<FcmManager>();
                }
            }

            if (instance == null)
            {
                Debug.Log("FcmManager가 붙은 Object가 없음");
            }

            return instance;
        }
    }
    #endregion

    /// <summary>
    /// MonoBehaviour 라이프 사이클 - 컴포넌트를 분리함
    /// </summary>
    private void OnDestroy()
    {
        // Without this, the static Firebase events would keep calling into this destroyed
        // component. Clearing instance lets the getter find or create a new one.
        FirebaseMessaging.MessageReceived -= OnMessageReceived;
        FirebaseMessaging.TokenReceived -= OnTokenReceived;
        instance = null;
    }
    
    /// <summary>
    /// fcm 처리를 위해 Firebase를 초기화하고 토픽을 구독
    /// </summary>
	public void InitializeFirebase()
	{
        FirebaseApp.CheckAndFixDependenciesAsync().ContinueWithOnMainThread(task =>
        {
            dependencyStatus = task.Result;

            if (dependencyStatus == DependencyStatus.Available)
            {
                // Handlers are attached only when dependencies are available; otherwise no tokens
                // or messages are handled.
                FirebaseMessaging.TokenReceived += OnTokenReceived;
                FirebaseMessaging.MessageReceived += OnMessageReceived;
                Debug.Log("Firebase Messaging Initialized");

                string tempCountry = GameData.userDataInfo.userData.country;

                // DB에 들어가 있는 국가코드를 가져온 값이 세팅이 안되어있다면,
                if (string.IsNullOrEmpty(tempCountry) || tempCountry.Equals("--"))
                {
                    // An empty country or "--" falls back to "KR".
                    tempCountry = "KR";
                }

                StringBuilder stringBuilder = new StringBuilder();

                // 토픽 값을 가져온다.
                countryTopicValue = PlayerPrefs.GetString("countryTopicValue", "");

                // topic 값이 있다면,
                if (string.IsNullOrEmpty(countryTopicValue) == false)
                {
                    // topic 값이 다르다면,
                    if (countryTopicValue.Equals(tempCountry) == false)
                    {
                        stringBuilder = stringBuilder.Remove(0, stringBuilder.Length);
                        stringBuilder.Append("Country-").Append(countryTopicValue);

                        string tempTopicValue = stringBuilder.ToString();

                        // PlayerPrefs keeps the bare country code. The old "Country-" topic is
                        // unsubscribed only when a saved code exists and differs from the current
                        // one.
                        FirebaseMessaging.UnsubscribeAsync(tempTopicValue).ContinueWith(CallbackUnsubscribeAsync, tempTopicValue); // 토픽 구독 취소 / Firebase MessageQueueing 데드락 회피
                    }
                }

                stringBuilder = stringBuilder.Remove(0, stringBuilder.Length);
                stringBuilder.Append("Country-").Append(tempCountry);
                // From here on, countryTopicValue holds the full topic name, which
                // CallbackSubscribeAsync compares against to recognise the country subscription.
                countryTopicValue = stringBuilder.ToString();

                FirebaseMessaging.SubscribeAsync(countryTopicValue).ContinueWithOnMainThread(task => CallbackSubscribeAsync(task, countryTopicValue)); // 토픽 구독 / Firebase MessageQueueing 데드락 회피
                // Every initialisation also joins the global topic.
                FirebaseMessaging.SubscribeAsync("RenvaNex-All").ContinueWith(CallbackSubscribeAsync, "RenvaNex-All"); // 토픽 구독 / Firebase MessageQueueing 데드락 회피
            }
            else
            {
                Debug.LogError("Could not resolve all Firebase dependencies: " + dependencyStatus);
            }
        });
    }

    /// <summary>
    /// 구독 결과 처리
    /// </summary>
    /// <param name="task"></param>
    /// <param name="topicValue"></param>
    private void CallbackSubscribeAsync(Task task, object topicValue)
    {
        // topicValue is the topic name the subscription was for.
        var tempTopicValue = topicValue.ToString();

        if (task.IsCompleted)
        {
            Debug.Log("Firebase Messaging SubscribeAsync Completed! / topicValue = " + tempTopicValue);

            // 현재 구독한 토픽이 국가 토픽이라면,

            if (tempTopicValue.Equals(countryTopicValue))
            {
                // 국가 코드 기억 처리
                Debug.Log("SaveData / " + tempTopicValue + " / " + countryTopicValue);
                // Stores the bare country code of the topic just joined, not the topic name, matching
                // what InitializeFirebase reads back.
                PlayerPrefs.SetString("countryTopicValue", tempTopicValue.Substring("Country-".Length));

                // 강제로 데이터 업데이트
                PlayerPrefs.Save();
            }
        }
        else
        {
            Debug.Log("Firebase Messaging SubscribeAsync Failed! / topicValue = " + topicValue.ToString());
        }
    }

    private void CallbackUnsubscribeAsync(Task task, object topicValue)
    {
        var tempTopicValue = topicValue.ToString();

        if (task.IsCompleted)
        {
            Debug.Log("Firebase Messaging UnsubscribeAsync Completed! / TopicValue = " + tempTopicValue);
        }
        else
        {
            Debug.Log("Firebase Messaging UnsubscribeAsync Failed! / TopicValue = " + tempTopicValue);
        }
    }

    /// <summary>
    /// 토큰 수신
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="token"></param>
    private void OnTokenReceived(object sender, TokenReceivedEventArgs token)
    {
        Debug.Log("Received Registration Token");
        fcmTokenValue = token.Token;

        // Each new token is sent to the web server.
        RequestUpdateUserFcmTokenToWebServer();
    }

    /// <summary>
    /// 메시지 수신
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void OnMessageReceived(object sender, MessageReceivedEventArgs e)
    {
        Debug.Log("Received a new message from: " + e.Message.From);

        // Dictionary Containes Key
        if (e.Message.Data.ContainsKey("cmd") == false)
        {
            Debug.LogWarning("FCM Data - Cmd Value Null!");
            return;
        }

        if (e.Message.Data.ContainsKey("responseData") == false)
        {
            Debug.LogWarning("FCM Data - ResponseData Value Null!");
            return;
        }

        // Messages need both "cmd" and "responseData", and other cmd values are ignored.
        switch (e.Message.Data["cmd"])
		{
			case "Friend Add Auth":
				ProcessingFriendAddAuth(e.Message.Data["responseData"]);
				break;

			case "Friend Delete":
				ProcessingFriendDelete(e.Message.Data["responseData"]);
				break;
		}
    }

    /// <summary>
    /// 웹서버에 userFcmToken 업데이트 요청
    /// </summary>
    private void RequestUpdateUserFcmTokenToWebServer()
    {
        // 최대 요청 횟수 내일 경우에만 전송
        if (updateFcmTokenTryCount < requestMaxTryCount)
        {
            // Sends up to requestMaxTryCount requests. After the last failure the counter resets,
            // and nothing more is sent until the next token arrives.
            updateFcmTokenTryCount++;

            // 명령어 세팅
            string cmd = "/fcm/management";

            // 파라미터 리스트 세팅
            List<WebParameter> paramList = new List<WebParameter>();

            paramList.Add(new WebParameter("cmd", "update_user_fcm_token"));            // 웹 서버에서 처리할 키값
            paramList.Add(new WebParameter("userId", GameData.userDataInfo.userData.id)); // 유저 고유 ID
            paramList.Add(new WebParameter("fcmTokenValue", fcmTokenValue));            // firebase에서 사용 중인 fcm토큰값

            StartCoroutine(WebManager.Instance.RequestToWebServer(cmd, paramList, CallbackUpdateUserFcmTokenToWebServer));
        }
        else
        {
            // 재시도는 웹서버에 데이터 수신이 안될 경우에 프로세스(네트워크 오류)
            updateFcmTokenTryCount = 0;
        }
    }
    
    /// <summary>
    /// 웹서버에 userFcmToken 업데이트 요청 후 후속 처리
    /// </summary>
    /// <param name="wwwStr">반환된 문자열</param>
    private void CallbackUpdateUserFcmTokenToWebServer(string wwwStr)
    {
        Debug.Log(wwwStr);

        WebResult result = JsonUtility.FromJson<WebResult>(wwwStr);

        // Only resultCode 1 counts as success, and any other code retries through the capped
        // request.
        if (result.resultCode == 1)
        {
            updateFcmTokenTryCount = 0;
        }
        else
        {
            RequestUpdateUserFcmTokenToWebServer();
        }
    }

    /// <summary>
    /// progress >= FriendAddAuth
    /// </summary>
    /// <param name="responseData"></param>
	private void ProcessingFriendAddAuth(string responseData)
	{
		Debug.LogWarning("Processing Friend Add Auth!");
		
		// 다시 Json으로 해석
		List<WebResponseData> webResponseDataList = JsonHelper.FromJson<WebResponseData>(responseData);
        
        // UserData(Json) > UserData 클래스로 변환
        UserData userData = JsonUtility.FromJson<UserData>(webResponseDataList[0].data);
		
        // 친구수락은 전체 친구리스트, 친구수락요청리스트, 친구요청리스트에서 처리
		int index = -1;
		// responseData is a JSON array read through JsonHelper. Only its first element is used,
		// and that element's data field is itself UserData JSON. Pending request and response
		// entries for this id are cleared first.
		index = GameData.friendRequestDataList.FindIndex(tempData => tempData.id.Equals(userData.id)); // UserData.id 매치되는 친구요청데이터 검색해서 인덱스 구하기

		// UserData.id가 매치되는 친구요청데이터가 존재할 경우에는
		if (index >= 0)
		{
            GameData.friendRequestDataList.RemoveAt(index); // 친구요청리스트에서 제거
		}

		// 친구수락요청데이터는?
		index = -1;
		index = GameData.friendResponseDataList.FindIndex(tempData => tempData.id.Equals(userData.id));
		
		// 매치되는 친구수락요청데이터가 있을 경우에는 친구수락요청데이터관련 처리
		if (index >= 0)
		{
			GameData.friendResponseDataList.RemoveAt(index); // 친구수락요청리스트에서 제거
		}
		
		// 친구데이터에 중복되는 친구데이터가 있는지 확인
		index = -1;
		index = GameData.friendDataList.FindIndex(tempData => tempData.id.Equals(userData.id));
		
		// Replacing an existing entry keeps friendDataList to one entry per id.
		if (index >= 0)
		{
			GameData.friendDataList[index] = userData;
		}
		else
		{
			GameData.friendDataList.Add(userData);
		}

		Debug.LogWarning("Processing Friend Add Auth Completed!");
	}
	
	/// <summary>
    /// progress >= FriendDelete
    /// </summary>
    /// <param name="responseData"></param>
	private void ProcessingFriendDelete(string responseData)
	{
		Debug.LogWarning("Processing Friend Delete!");
		
		// 다시 Json으로 해석
		List<WebResponseData> webResponseDataList = JsonHelper.FromJson<WebResponseData>(responseData);
		
		// 삭제된 친구데이터의 아이디값
		string deleteUserId = webResponseDataList[0].data;
		
		// / 전체 친구리스트에서 제거 / -------->
		UserData item = GameData.friendDataList.Find(tempData => tempData.id.Equals(deleteUserId));

		// The first element's data is the id itself. Only friendDataList changes: an unknown id is
		// a no-op, and only the first entry with that id is removed.
		if (item != null)
		{
			GameData.friendDataList.Remove(item);
		}
		// < -------- / 전체 친구리스트에서 제거 /

		Debug.LogWarning("Processing Friend Delete Completed!");
	}
}
