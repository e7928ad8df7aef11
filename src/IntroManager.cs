/*
 * Runs the intro scene's startup as a chain of web requests, each started from the previous step's
 * callback. The chain goes from the server maintenance check to the app version check. Once
 * ProcessStartAuthentication is called, it continues with platform sign-in, account mapping or
 * creation, login and default game data, and ends by loading the Lobby scene. Every step shares
 * one retry counter, processTryCount: each attempt increments it, and each success resets it to
 * zero so the next step starts with a fresh budget of maxTryCount. A step that runs out shows a
 * confirm popup and sends no further request. Parsed results are stored in the static GameData
 * fields, which later steps read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using GooglePlayGames;
using GooglePlayGames.BasicApi;

using Renvanex;

public class IntroManager : MonoBehaviour{
	/// <summary>
	/// Cached by Instance and cleared in OnDestroy.
	/// </summary>
	private static IntroManager instance = null;

    /// <summary>
    /// Filled in Start and sent with the user creation and login requests.
    /// </summary>
    private string osVersion = string.Empty;
	/// <summary>
	/// Application.version up to its first underscore, set in Awake and sent with the version
	/// check.
	/// </summary>
	private string currentAppVersion = string.Empty;

	/// <summary>
	/// One shared buffer for every popup message; each use empties it with Remove(0, Length) before
	/// appending.
	/// </summary>
	private StringBuilder stringBuilder = new StringBuilder();

	/// <summary>
	/// Shared by every step. Attempts are sent while it is 0 through 4, so a step gets five tries;
	/// the call that finds it at 5 shows the error popup instead of sending.
	/// </summary>
	private int processTryCount = 0;
	private const int maxTryCount = 5;

	/// <summary>
	/// Set only when the version check replies with result code 4; GoAppStore reads it on quit.
	/// </summary>
	private bool goPlatformStore = false;

	//===========================================================================================
	// IntroManager Instance
	//============================================================================================
	public static IntroManager Instance{
		// Searches the scene on first access, or after OnDestroy cleared the cache, and keeps the
		// result. It logs and returns null when no IntroManager exists.
		get{
			if( !instance ){
				instance = FindObjectOfType( typeof( IntroManager ) ) as IntroManager;

				if( !instance ){
					Debug.Log( "IntroManager 찾을 수 없음" );
				}
			}
			return instance;
		}
	}

	//===========================================================================================
	//
	//============================================================================================
	void Awake(){
        
        // The dictionary is static, so this loading runs only while it is still unset; later
        // scenes find it already filled.
        if(NGUILocalization.languageDictionary == null){
            string localizationPath = string.Empty;
            SystemLanguage systemLanguage = Application.systemLanguage;
            // Only these three languages pick their own resource folder; any other system language
            // falls back to English.
            if(systemLanguage == SystemLanguage.English || systemLanguage == SystemLanguage.Korean || systemLanguage == SystemLanguage.ChineseTraditional){
                localizationPath = Application.systemLanguage.ToString();
            }else{
                localizationPath = SystemLanguage.English.ToString();
            }
            
            // Loads "<language>/UILanuage" as a LanguageScriptObject and the font from
            // "Font/<language>", using the same folder name for both.
            NGUILocalization.languageDictionary = ((LanguageScriptObject)Resources.Load(new StringBuilder(localizationPath).Append("/").Append("UILanuage").ToString())).languageDictionary;
            NGUILocalization.font = (Font)Resources.Load(new StringBuilder("Font/").Append(localizationPath).ToString());
        }

		// Google Play Game
		PlayGamesClientConfiguration config = new PlayGamesClientConfiguration.Builder().Build();
		// Google Play Game Platform
		PlayGamesPlatform.InitializeInstance(config);
		// Activate below makes Play Games the Social platform, which ProcessStartAuthentication
		// and the account requests rely on through Social.localUser.
		PlayGamesPlatform.DebugLogEnabled = true;
		// Google Play Game Activation
		PlayGamesPlatform.Activate();
		// Keeps the text before the first underscore: "1.2.0_7" gives "1.2.0", and a version
		// without an underscore is used whole.
		string[] version = Application.version.Split('_');
		currentAppVersion = version[0];

		// 19.08.22 버전 관련 텍스트 위치 처리 (강제로 off)
		TopMenuManager.Instance.SetActiveUI(false);
	}

	//===========================================================================================
	//
	//============================================================================================
	void Start () {
		osVersion = SystemInfo.operatingSystem.ToString();
		// The counter starts at zero for the first step of the chain.
		processTryCount = 0;

		// Starts the chain; every later step is reached from a callback.
		RequestCheckServerMaintenanceToWebServer();
	}

	//===========================================================================================
	//
	//============================================================================================
	void OnDestroy () {
		// Lets Instance search the scene again once this object is gone.
		instance = null;
    }

	//===========================================================================================
	//
	//============================================================================================
	private void OnApplicationQuit(){
		// Opens the store page only when the version check asked for an update.
		GoAppStore();
    }

    //===========================================================================================
	// 게임 서버 점검 여부 확인
	//============================================================================================
	private void RequestCheckServerMaintenanceToWebServer(){
		// Each call consumes one attempt, including retries made from the callback.
		if(processTryCount < maxTryCount){
			processTryCount += 1;

			string completeDomain = "/check/server";
			List<WebParameter> parameters = new List<WebParameter>();

			parameters.Add(new WebParameter("cmd", "req_server_maintenance"));

			// The response string is handed to CallbackCheckServerMaintenanceToWebServer when the
			// coroutine finishes.
			StartCoroutine(WebManager.Instance.RequestToWebServer(completeDomain, parameters, CallbackCheckServerMaintenanceToWebServer));
		}else{
			// Reset before giving up; after the popup no further request is made.
			processTryCount = 0;

			stringBuilder = stringBuilder.Remove(0, stringBuilder.Length);
			stringBuilder.Append(NGUILocalization.GetValue("serverResponseError")).Append("\n").Append(NGUILocalization.GetValue("appRestart"));
			PopupManager.Instance.OpenPopup("ConfirmPopup").GetComponent<ConfirmPopupManager>().ShowConfirmPopup(stringBuilder.ToString(), WebManager.Instance.EventCallbackApplicationQuit, false);
		}
	}

	//===========================================================================================
	//
	//============================================================================================
	private void CallbackCheckServerMaintenanceToWebServer(string wwwStr){
		// Result code 1 moves on to the version check with a fresh counter, 4 shows the
		// maintenance notice, and any other code retries.
		WebResult webResult = JsonUtility.FromJson<WebResult>(wwwStr);

		if(webResult.resultCode == 1){
			processTryCount = 0;
			RequestCheckAppVersionToWebServer();
		}else if(webResult.resultCode == 4){
			// The notice comes from the first response entry, so a code-4 reply must carry at
			// least one entry.
			string notice = webResult.responseData[0].data;

			stringBuilder = stringBuilder.Remove(0, stringBuilder.Length);
			stringBuilder.Append(NGUILocalization.GetValue("serverMaintenanceNotice")).Append(notice);
			PopupManager.Instance.OpenPopup("ConfirmPopup").GetComponent<ConfirmPopupManager>().ShowConfirmPopup(stringBuilder.ToString(), WebManager.Instance.EventCallbackApplicationQuit, false);
		}else{
			// Retries go through the request method, which checks and increments the counter.
			RequestCheckServerMaintenanceToWebServer();
		}
	}

	//===========================================================================================
	// 앱 버전 체크
	//============================================================================================
	private void RequestCheckAppVersionToWebServer(){
		// The maintenance step reset the counter, so this step gets its own five attempts.
		if(processTryCount < maxTryCount){
			processTryCount += 1;

			string completeDomain = "/check/appVersion";
			List<WebParameter> parameters = new List<WebParameter>();

			parameters.Add(new WebParameter("cmd", "req_check_app_version"));
			parameters.Add(new WebParameter("appVersion", currentAppVersion));

			StartCoroutine(WebManager.Instance.RequestToWebServer(completeDomain, parameters, CallbackCheckAppVersionToWebServer));
		}else{
			processTryCount = 0;

			stringBuilder = stringBuilder.Remove(0, stringBuilder.Length);
			stringBuilder.Append(NGUILocalization.GetValue("serverResponseError")).Append("\n").Append(NGUILocalization.GetValue("appRestart"));
			PopupManager.Instance.OpenPopup("ConfirmPopup").GetComponent<ConfirmPopupManager>().ShowConfirmPopup(stringBuilder.ToString(), WebManager.Instance.EventCallbackApplicationQuit, false);
		}
	}

	//===========================================================================================
	//
	//============================================================================================
	private void CallbackCheckAppVersionToWebServer(string wwwStr){
		// Code 1 hands off to BundleManager, code 4 sets the store flag and shows the update
		// popup, and other codes retry.
		WebResult webResult = JsonUtility.FromJson<WebResult>(wwwStr);

		if(webResult.resultCode == 1){
			processTryCount = 0;
			// Success leaves the counter at zero for whatever BundleManager starts next.
			BundleManager.Instance.CheckBundleDataResultProcess();
		}else if(webResult.resultCode == 4){
			processTryCount = 0;
			// GoAppStore reads this when the application quits.
			goPlatformStore = true;

			stringBuilder = stringBuilder.Remove(0, stringBuilder.Length);
			stringBuilder.Append(NGUILocalization.GetValue("updateAppFromStore"));
			PopupManager.Instance.OpenPopup("ConfirmPopup").GetComponent<ConfirmPopupManager>().ShowConfirmPopup(stringBuilder.ToString(), WebManager.Instance.EventCallbackApplicationQuit, false);
		}else{
			RequestCheckAppVersionToWebServer();
		}
    }

    //===========================================================================================
	// Google Play Game Service 인증
	//============================================================================================
	public void ProcessStartAuthentication(){
		// Public entry into the sign-in part of the chain; it uses the shared counter at whatever
		// value it holds when called.
		if(processTryCount < maxTryCount){
			processTryCount += 1;
			// Authentication is asynchronous; CallbackAuthentication either continues the chain or
			// calls back here for another attempt.
			Social.localUser.Authenticate(CallbackAuthentication);
		}else{
			// Signs out any session before showing the failure popup.
			LogoutGooglePlay(true);
			stringBuilder = stringBuilder.Remove(0, stringBuilder.Length);
			stringBuilder.Append(NGUILocalization.GetValue("googlePlayLoginFail")).Append("\n").Append(NGUILocalization.GetValue("appRestart"));
			PopupManager.Instance.OpenPopup("ConfirmPopup").GetComponent<ConfirmPopupManager>().ShowConfirmPopup(stringBuilder.ToString(), WebManager.Instance.EventCallbackApplicationQuit, false);
		}
	}

	//===========================================================================================
	// Google Play Game Service 인증 콜백
	//============================================================================================
	private void CallbackAuthentication(bool resultValue, string errorMessage){
		Debug.LogError("CallbackAuthentication / resultValue = " + resultValue);
		// A true result still needs an authenticated user whose id is not "1000"; otherwise it is
		// handled like a failure.
		if(resultValue){
			if(Social.localUser.authenticated && !Social.localUser.id.Equals("1000")){
				processTryCount = 0;
				RequestMappingUserIdToWebServer();
			}else{
				Debug.LogError("IntroManager > Authentication Failed! / Authenticated = " + Social.localUser.authenticated);
				// Signs out before retrying, so the next Authenticate call starts without a
				// signed-in user.
				LogoutGooglePlay(true);
				ProcessStartAuthentication();
			}
		}else{
			Debug.LogError("IntroManager > Authentication Failed! / Cause = " + errorMessage);
			LogoutGooglePlay(true);
			ProcessStartAuthentication();
		}
	}

	//===========================================================================================
	//
	//============================================================================================
	private void LogoutGooglePlay(bool nowLogout = false){
		// Signs out only when a user is authenticated and nowLogout is true; with false the call
		// changes nothing.
		if(Social.localUser.authenticated == true && nowLogout){
			PlayGamesPlatform.Instance.SignOut();
			Debug.Log("Google Play Logout! / " + Social.localUser.authenticated);
		}
    }

	//===========================================================================================
	// 구글 플레이 게임 서비스 아이디 매핑 요청
	//============================================================================================
	private void RequestMappingUserIdToWebServer(){
		// Reached after a successful sign-in reset the counter.
		if(processTryCount < maxTryCount){
			processTryCount += 1;

			string completeDomain = "/account/mapping";
			List<WebParameter> parameters = new List<WebParameter>();
			
			parameters.Add(new WebParameter("cmd", "req_mapping_userId"));
			parameters.Add(new WebParameter("platformId", Social.localUser.id));
			
			StartCoroutine(WebManager.Instance.RequestToWebServer(completeDomain, parameters, CallbackMappingUserIdToWebServer));
		}else{
			processTryCount = 0;
			LogoutGooglePlay(false);
			stringBuilder = stringBuilder.Remove(0, stringBuilder.Length);
			stringBuilder.Append(NGUILocalization.GetValue("serverResponseError")).Append("\n").Append(NGUILocalization.GetValue("appRestart"));
			PopupManager.Instance.OpenPopup("ConfirmPopup").GetComponent<ConfirmPopupManager>().ShowConfirmPopup(stringBuilder.ToString(), WebManager.Instance.EventCallbackApplicationQuit, false);
		}
    }

    //===========================================================================================
	//
	//============================================================================================
	private void CallbackMappingUserIdToWebServer(string wwwStr){
		// Code 1 stores the game user id from the first response entry and moves to login. Code 4
		// goes to account creation with a fresh counter, and other codes retry the mapping.
		WebResult webResult = JsonUtility.FromJson<WebResult>(wwwStr);
		
		if(webResult.resultCode == 1){
			// Creates any missing containers so the id can be stored before the login request
			// reads it.
			if(GameData.userDataInfo == null){
				GameData.userDataInfo = new UserDataInfo();
			}

			if(GameData.userDataInfo.userData == null){
				GameData.userDataInfo.userData = new UserData();
			}

			GameData.userDataInfo.userData.id = webResult.responseData[0].data;

			processTryCount = 0;
			RequestUserLoginToWebServer();
		}else if(webResult.resultCode == 4){
			processTryCount = 0;
			RequestCreateUserIdToWebServer();
		}else{
			RequestMappingUserIdToWebServer();
		}
	}

	//===========================================================================================
	// 유저 아이디 생성 요청
	//============================================================================================
	private void RequestCreateUserIdToWebServer(){
		// Reached only from a code-4 mapping reply, with the counter already reset.
		if(processTryCount < maxTryCount){
			processTryCount += 1;

			string completeDomain = "/account/userCreate";
			List<WebParameter> parameters = new List<WebParameter>();

			parameters.Add(new WebParameter("cmd", "req_user_create"));
			parameters.Add(new WebParameter("deviceModel", SystemInfo.deviceModel));
			parameters.Add(new WebParameter("osVersion", osVersion));
			parameters.Add(new WebParameter("platformId", Social.localUser.id));

			StartCoroutine(WebManager.Instance.RequestToWebServer(completeDomain, parameters, CallbackCreateUserIdToWebServer));
		}else{
			processTryCount = 0;
			LogoutGooglePlay(false);
			stringBuilder = stringBuilder.Remove(0, stringBuilder.Length);
			stringBuilder.Append(NGUILocalization.GetValue("serverResponseError")).Append("\n").Append(NGUILocalization.GetValue("appRestart"));
			PopupManager.Instance.OpenPopup("ConfirmPopup").GetComponent<ConfirmPopupManager>().ShowConfirmPopup(stringBuilder.ToString(), WebManager.Instance.EventCallbackApplicationQuit, false);
		}
    }

    //===========================================================================================
	//
	//============================================================================================
	private void CallbackCreateUserIdToWebServer(string wwwStr){
		// Code 1 stores the id the same way as the mapping callback and moves to login; any other
		// code retries creation.
		WebResult webResult = JsonUtility.FromJson<WebResult>(wwwStr);
		
		if(webResult.resultCode == 1){
			if(GameData.userDataInfo == null){
				GameData.userDataInfo = new UserDataInfo();
			}

			if(GameData.userDataInfo.userData == null){
				GameData.userDataInfo.userData = new UserData();
			}

			GameData.userDataInfo.userData.id = webResult.responseData[0].data;
			
			processTryCount = 0;
			RequestUserLoginToWebServer();
		}else{
			RequestCreateUserIdToWebServer();
		}
	}

	//===========================================================================================
	// 유저 로그인 및 인게임 진행에 필요한 기본 데이터 요청
	//============================================================================================
	private void RequestUserLoginToWebServer(){
		// Needs GameData.userDataInfo.userData.id, which the mapping or creation callback sets.
		if(processTryCount < maxTryCount){
			processTryCount += 1;

			string completeDomain = "/account/userLogin";
			List<WebParameter> parameters = new List<WebParameter>();

			parameters.Add(new WebParameter("cmd", "req_user_login"));
			parameters.Add(new WebParameter("userId", GameData.userDataInfo.userData.id));
			parameters.Add(new WebParameter("deviceModel", SystemInfo.deviceModel));
			parameters.Add(new WebParameter("osVersion", osVersion));
			parameters.Add(new WebParameter("platformId", Social.localUser.id));

			StartCoroutine(WebManager.Instance.RequestToWebServer(completeDomain, parameters, CallbackUserLoginToWebServer));
		}else{
			processTryCount = 0;
			LogoutGooglePlay(false);
			stringBuilder = stringBuilder.Remove(0, stringBuilder.Length);
			stringBuilder.Append(NGUILocalization.GetValue("serverResponseError")).Append("\n").Append(NGUILocalization.GetValue("appRestart"));
			PopupManager.Instance.OpenPopup("ConfirmPopup").GetComponent<ConfirmPopupManager>().ShowConfirmPopup(stringBuilder.ToString(), WebManager.Instance.EventCallbackApplicationQuit, false);
		}
    }

    //===========================================================================================
	//
	//============================================================================================
	private void CallbackUserLoginToWebServer(string wwwStr){
		WebResult webResult = JsonUtility.FromJson<WebResult>(wwwStr);
		
		if(webResult.resultCode == 1){
			UserData userData = null;
			UserAccountData userAccountData = null;
			List<UserDailyingData> userDailyingDataList = null;
			List<DailyingAttendanceEventData> dailyingAttendanceEventDataList = null;
			List<MailData> mailDataList = null;
			List<UserRoomData> userRoomDataList = null;
			UserResourceData userResourceData = null;
			UserSaveData userSaveData = null;
			List<UserMissionData> userMissionDataList = null;
			List<UserCardData> userCardDataList = null;
			List<CardDeckData> cardDeckList = null;
			UserBasecampData userBasecampData = null;
			List<UserBuffData> userBuffDataList = null;
			List<UserInventoryData> userInventoryDataList = null;
			List<ClearStageData> clearStageDataList = null;
			List<UserTutorialData> userTutorialDataList = null;
			
			WebResponseData webResponseData = null;
			int i = 0;
			// Each entry names its payload in type. The switch parses single objects with
			// JsonUtility and lists with JsonHelper, and ignores unknown types. If a type appears
			// twice, the last entry wins.
			int loopcount = webResult.responseData.Count;
			for(i = 0; i < loopcount; i++){
				webResponseData = webResult.responseData[i];
				
				switch(webResponseData.type){
				case "UserData":
					userData = JsonUtility.FromJson<UserData>(webResponseData.data);
					break;
				case "UserAccountData":
					userAccountData = JsonUtility.FromJson<UserAccountData>(webResponseData.data);
					break;
				case "UserDailyingData":
					userDailyingDataList = JsonHelper.FromJson<UserDailyingData>(webResponseData.data);
					break;
				case "DailyingAttendanceEventData":
					dailyingAttendanceEventDataList = JsonHelper.FromJson<DailyingAttendanceEventData>(webResponseData.data);
					break;
				case "MailData":
					mailDataList = JsonHelper.FromJson<MailData>(webResponseData.data);
					break;
				case "UserRoomData":
					userRoomDataList = JsonHelper.FromJson<UserRoomData>(webResponseData.data);
					break;
				case "UserSaveData":
					userSaveData = JsonUtility.FromJson<UserSaveData>(webResponseData.data);
					break;
				case "UserResourceData":
					userResourceData = JsonUtility.FromJson<UserResourceData>(webResponseData.data);
					break;
				case "UserMissionData":
					userMissionDataList = JsonHelper.FromJson<UserMissionData>(webResponseData.data);
					break;
				case "UserCardData":
					userCardDataList = JsonHelper.FromJson<UserCardData>(webResponseData.data);
					break;
				case "CardDeckData":
					cardDeckList = JsonHelper.FromJson<CardDeckData>(webResponseData.data);
					break;
				case "UserBasecampData":
					userBasecampData = JsonUtility.FromJson<UserBasecampData>(webResponseData.data);
					break;
				case "UserBuffData":
					userBuffDataList = JsonHelper.FromJson<UserBuffData>(webResponseData.data);
					break;
				case "UserInventoryData":
					userInventoryDataList = JsonHelper.FromJson<UserInventoryData>(webResponseData.data);
					break;
				case "ClearStageData":
					clearStageDataList = JsonHelper.FromJson<ClearStageData>(webResponseData.data);
					break;
				case "UserTutorialData":
					userTutorialDataList = JsonHelper.FromJson<UserTutorialData>(webResponseData.data);
					break;
				default:
					break;
				}
			}

			// Every field is overwritten, so a type missing from the reply becomes null in
			// GameData. This includes userData, which replaces the object whose id the previous
			// step set.
			GameData.userDataInfo.userData					= userData;
			GameData.userDataInfo.userAccountData			= userAccountData;
			GameData.userDataInfo.userDailyingDataList		= userDailyingDataList;
			GameData.userDataInfo.userRoomDataList			= userRoomDataList;
			GameData.userDataInfo.userResourceData			= userResourceData;
			GameData.userDataInfo.userSaveData				= userSaveData;
			GameData.dailyingAttendanceEventDataList		= dailyingAttendanceEventDataList;
			GameData.mailDataList							= mailDataList;
			GameData.userDataInfo.userCardDataList			= userCardDataList;
			// cardDeckList and userMissionDataList must be in the reply, because their Count is
			// read here and below without a null check.
			GameData.userDataInfo.cardDecks					= new CardDeckData[cardDeckList.Count];
			GameData.userDataInfo.userBasecampData			= userBasecampData;
			GameData.userDataInfo.userBuffDataList			= userBuffDataList;
			GameData.userDataInfo.userInventoryDataList		= userInventoryDataList;
			GameData.userDataInfo.clearStageDataList		= clearStageDataList;
			GameData.userDataInfo.userTutorialDataList		= userTutorialDataList;

			loopcount = cardDeckList.Count;
			GameData.userDataInfo.cardDecks = new CardDeckData[loopcount];
			// Null deck entries are replaced with an empty CardDeckData, so every slot in
			// cardDecks is non-null.
			for(i = 0; i < loopcount; i++){
				if(cardDeckList[i] != null){
					GameData.userDataInfo.cardDecks[i] = cardDeckList[i];
				}else{
					GameData.userDataInfo.cardDecks[i] = new CardDeckData();
				}
			}
			
			// Rebuilt from scratch on each login and keyed by mission id.
			GameData.useMissionDataDictionary = new UserMissionDataDictionary.Id_UserMissionData();
			
			UserMissionData missionData = null;
			loopcount = userMissionDataList.Count;
			for(i = 0; i < loopcount; i++){
				missionData = userMissionDataList[i];
				GameData.useMissionDataDictionary.Add(missionData.id, missionData);
			}

			processTryCount = 0;
			LogoutGooglePlay(false);
			// The next request reads userData.id, so the login reply must include a UserData
			// entry.
			RequestGameDefaultDataToWebServer();
		}else{
			RequestUserLoginToWebServer();
		}
	}

	//===========================================================================================
	// 유저 로그인 및 인게임 진행에 필요한 기본 데이터중
	// 바로 필요한 요청을 제외한 기본적으로 갖는 데이터 요청
	//============================================================================================
	private void RequestGameDefaultDataToWebServer(){
		// The login step reset the counter before calling here.
		if(processTryCount < maxTryCount){
			processTryCount += 1;

			string completeDomain = "/intro/gameData";
			List<WebParameter> parameters = new List<WebParameter>();

			parameters.Add(new WebParameter("cmd", "req_default_game_data"));
			parameters.Add(new WebParameter("userId", GameData.userDataInfo.userData.id));

			StartCoroutine(WebManager.Instance.RequestToWebServer(completeDomain, parameters, CallbackGameDefaultDataToWebServer));
		}else{
			processTryCount = 0;
			LogoutGooglePlay(false);
			stringBuilder = stringBuilder.Remove(0, stringBuilder.Length);
			stringBuilder.Append(NGUILocalization.GetValue("serverResponseError")).Append("\n").Append(NGUILocalization.GetValue("appRestart"));
			PopupManager.Instance.OpenPopup("ConfirmPopup").GetComponent<ConfirmPopupManager>().ShowConfirmPopup(stringBuilder.ToString(), WebManager.Instance.EventCallbackApplicationQuit, false);
		}
    }

    //===========================================================================================
	//
	//============================================================================================
	private void CallbackGameDefaultDataToWebServer(string wwwStr){
		// Parses up to four list types. Missing attendance or level lists are stored as null, but
		// the card and room upgrade lists must be present because their Count is read below.
		WebResult webResult = JsonUtility.FromJson<WebResult>(wwwStr);
		
		if(webResult.resultCode == 1){
			WebResponseData webResponseData = null;
			
			List<DailyingAttendanceEventData> dailyingAttendanceEventDataList = null;
			List<UserLevelInfo> userLevelInfoList = null;
			List<CardLevelInfo> cardLevelInfoList = null;
			List<RoomUpgradeCostDataInfo> roomUpgradeCostList = null;
			
			int i = 0;
			int loopcount = webResult.responseData.Count;
			for(i = 0; i < loopcount; i++){
				webResponseData = webResult.responseData[i];
				
				switch(webResponseData.type){
				case "DailyingAttendanceEventData":
					dailyingAttendanceEventDataList = JsonHelper.FromJson<DailyingAttendanceEventData>(webResponseData.data);
					break;
				case "UserLevelExpData":
					userLevelInfoList = JsonHelper.FromJson<UserLevelInfo>(webResponseData.data);
					break;
				case "CardUpgradeData":
					cardLevelInfoList = JsonHelper.FromJson<CardLevelInfo>(webResponseData.data);
					break;
				case "RoomUpgradeData":
					roomUpgradeCostList = JsonHelper.FromJson<RoomUpgradeCostDataInfo>(webResponseData.data);
					break;
				default:
					break;
				}
			}
			
			GameData.dailyingAttendanceEventDataList = dailyingAttendanceEventDataList;
			GameData.userLevelInfoList = userLevelInfoList;
			
			// Card Level Info Dictionary
			if(GameData.cardLevelInfoDictionary == null){
				GameData.cardLevelInfoDictionary = new CardLevelInfoDictionary.CARD_RANK_TYPE_CardLevelInfo();
			}else{
				GameData.cardLevelInfoDictionary.Clear();
			}
			
			loopcount = cardLevelInfoList.Count;
			for(i = 0; i < loopcount; i++){
				GameData.cardLevelInfoDictionary.Add(cardLevelInfoList[i].cardType, cardLevelInfoList[i]);
			}
			
			// Room Upgrade Cost Dictionary
			if(GameData.roomUpgradeCostDataDictionary == null){
				GameData.roomUpgradeCostDataDictionary = new RoomUpgradeCostDataInfoDictionary.Id_RoomUpgradeCostDataInfo();
			}else{
				GameData.roomUpgradeCostDataDictionary.Clear();
			}
			
			loopcount = roomUpgradeCostList.Count;
			for(i = 0; i < loopcount; i++){
				GameData.roomUpgradeCostDataDictionary.Add(roomUpgradeCostList[i].roomId, roomUpgradeCostList[i]);
			}
			
			// Game Room Data
			List<RoomDataInfo> roomDataInfoList = Resources.Load<RoomDataInfoList>("RoomDataInfoList").list;
			List<UserRoomData> userRoomDataList = GameData.userDataInfo.userRoomDataList;
			// Sorted by roomIndex into a new list, so gameRoomDataInfoList holds the user's rooms
			// in that order before the remaining rooms.
			userRoomDataList = userRoomDataList.OrderBy(a => a.roomIndex).ToList<UserRoomData>();
			
			if(GameData.gameRoomDataInfoList.Count > 0){
				GameData.gameRoomDataInfoList.Clear();
			}
			
			for(i = 0; i < userRoomDataList.Count; i++){
				GameRoomDataInfo gameRoomDataInfo = new GameRoomDataInfo();
				gameRoomDataInfo.userRoomData = userRoomDataList[i];
				
				// The cost is looked up by room id and taken at index level - 1, so a level-3 room
				// gets element 2. The itemStorage room and level-0 rooms get no cost, and any
				// other id must exist in the cost dictionary.
				if(!"itemStorage".Equals(userRoomDataList[i].id) && userRoomDataList[i].level > 0){
					gameRoomDataInfo.roomUpgradeCostData = GameData.roomUpgradeCostDataDictionary[userRoomDataList[i].id].roomUpgradeCostDataList[userRoomDataList[i].level - 1];
				}
				
				// A user room is added once for each static definition with the same id; one
				// without a matching definition is left out.
				for(int j = 0; j < roomDataInfoList.Count; j++){
					if(userRoomDataList[i].id.Equals(roomDataInfoList[j].id)){
						gameRoomDataInfo.roomDataInfo = roomDataInfoList[j];
						GameData.gameRoomDataInfoList.Add(gameRoomDataInfo);
					}
				}
			}
			
			// Adds every static room that is not yet in the list, with only roomDataInfo set and
			// no user data.
			for(int i2 = 0; i2 < roomDataInfoList.Count; i2++){
				bool unlock = true;
				for(int j2 = 0; j2 < GameData.gameRoomDataInfoList.Count; j2++){
					if(GameData.gameRoomDataInfoList[j2].roomDataInfo.id.Equals(roomDataInfoList[i2].id)){
						unlock = false; 
					}
				}
				
				if(unlock){
					GameRoomDataInfo gameRoomDataInfo = new GameRoomDataInfo();
					gameRoomDataInfo.roomDataInfo = roomDataInfoList[i2];
					GameData.gameRoomDataInfoList.Add(gameRoomDataInfo);
				}
			}
			
			// next step
			processTryCount = 0;
			// CheckNowTime receives ChangeScene as its callback, which loads the Lobby scene.
			TimerManager.Instance.CheckNowTime(ChangeScene);
		}else{
			RequestGameDefaultDataToWebServer();
		}
	}

	//=========================================================================================== 
	//
	//============================================================================================
	private void ChangeScene(){
		SceneLoadManager.Instance.ChangeScene("Lobby", SceneLoadManager.SCENE_TYPE.NORMAL);
    }

    //===========================================================================================
	//
	//============================================================================================
	private void GoAppStore(){
		// Opens this app's page in the platform store only when the version check set
		// goPlatformStore.
		if(goPlatformStore){
			Application.OpenURL("market://details?id=com.GalneLor.Renvanex");
		}
    }
}
