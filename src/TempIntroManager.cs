/*
 * Runs a login flow for an intro screen. The start button sends the typed ID to a user-login
 * endpoint, and the response is parsed into user data stored on GameData. On success, a second
 * request fetches default game data, fills lookup dictionaries and builds the room list, then
 * passes ChangeScene to TimerManager.CheckNowTime. Start loads the language dictionary and font
 * for NGUILocalization if no earlier scene has. Each response's text is echoed into contentLabel,
 * and any result code other than 1 shows a message and ends the chain.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections.Generic;
using System.Linq;
using Renvanex;

public class TempIntroManager : MonoBehaviour
{
	[SerializeField] private UIInput idInput;
	[SerializeField] private UIButton startButton;

	[SerializeField] private UILabel contentLabel;

	private const int requestMaxTryCount = 5;
	private int roomBuildingEndTryCount;

	void Awake ()
	{
		// Clicking the start button begins the request chain through StartButtonOnclickEvent.
		startButton.onClick.Add(new EventDelegate(StartButtonOnclickEvent));
	}

	void Start ()
	{
		WebManager.Instance.BundleVersion = -1;
		// The dictionary is static, so once a scene has loaded it, later scenes keep that
		// language.
		if(NGUILocalization.languageDictionary == null)
		{
			string strLanguageFile;
			// Korean, Traditional Chinese and English use their enum names as the folder; every
			// other language falls back to English. For example, Korean gives the paths
			// "Korean/UILanuage" and "Font/Korean".
			switch(Application.systemLanguage)
			{
			case SystemLanguage.Korean:
			case SystemLanguage.ChineseTraditional:
			case SystemLanguage.English:
				strLanguageFile = Application.systemLanguage.ToString();
				break;
			default:
				strLanguageFile = SystemLanguage.English.ToString();
				break;
			}
			// The asset at folder/UILanuage is cast to LanguageScriptObject, and its dictionary is
			// stored for NGUILocalization labels and GetValue to read.
			NGUILocalization.languageDictionary = (Resources.Load (new System.Text.StringBuilder(strLanguageFile).Append("/").Append("UILanuage").ToString()) as LanguageScriptObject).languageDictionary;
			NGUILocalization.font = Resources.Load(("Font/" + strLanguageFile)) as Font;
		}
	}

	#region 튜토리얼 관련 처리
	void StartButtonOnclickEvent ()
	{
		// A null or empty ID stops here with a message, and no request is sent.
		if (string.IsNullOrEmpty(idInput.value))
		{
			contentLabel.text = "ID값 없음";
			return;
		}

		TempIntroReqUserDataToWeb();
	}
		
	void TempIntroReqUserDataToWeb ()
	{
		const string path = "/account/userLogin";

		List<WebParameter> parameters = new List<WebParameter>();
		// cmd selects the server command; the typed ID, the SystemInfo device model and OS string,
		// and an empty platformId go with it.
		parameters.Add(new WebParameter("cmd", "req_user_login"));
		parameters.Add(new WebParameter("userId", idInput.value));
		parameters.Add(new WebParameter("deviceModel", SystemInfo.deviceModel));
		parameters.Add(new WebParameter("osVersion", SystemInfo.operatingSystem));
		parameters.Add(new WebParameter("platformId", ""));
		// The coroutine runs on this MonoBehaviour and hands the response text to
		// TempIntroCallbackUserDataToWeb.
		StartCoroutine(WebManager.Instance.RequestToWebServer(path, parameters, TempIntroCallbackUserDataToWeb));
	}

	void TempIntroCallbackUserDataToWeb(string wwwStr)
	{
		Debug.Log (wwwStr);
		contentLabel.text = wwwStr;
		WebResult webResult = JsonUtility.FromJson<WebResult>(wwwStr);
		// resultCode 1 is the only branch that stores data and continues the chain.
		if (webResult.resultCode == 1)
		{
			// Each local stays null unless the response carries an entry of that type.
			UserData userData = null;
			UserAccountData userAccountData = null;
			List<UserDailyingData> userDailyingDataList = null;
			List<MailData> userMailDataList = null;
			List<UserRoomData> userRoomDataList = null;
			UserResourceData userresourceData =null;
			UserSaveData userSaveData = null;
			List<UserMissionData> userMissionDataList = null;
            List<UserCardData> userCardDataList = null;
            List<CardDeckData> cardDeckDataList = null;
            UserBasecampData userBasecampData = null;
			List<UserBuffData> userBuffDataList = null;
			List<UserInventoryData> userInventoryDataList = null;
			List<ClearStageData> clearStageDataList = null;
			List<UserTutorialData> userTutorialDataList = null;

            WebResponseData webResponseData = null;
            int i = 0;
			int nLength = webResult.responseData.Count;
			// Entries are dispatched by type string: single objects go through JsonUtility and
			// lists through JsonHelper. An unknown type is ignored, and a repeated type overwrites
			// the earlier value.
			for (i = 0 ; i < nLength ; ++i)
			{
				webResponseData = webResult.responseData[i];
				switch (webResponseData.type)
				{
				case "UserData":
						userData = JsonUtility.FromJson<UserData> (webResponseData.data);
					break;
				case "UserAccountData":
						userAccountData = JsonUtility.FromJson<UserAccountData> (webResponseData.data);
					break;
				case "UserDailyingData":
						userDailyingDataList = JsonHelper.FromJson<UserDailyingData> (webResponseData.data);
					break;
				case "MailData":
						userMailDataList = JsonHelper.FromJson<MailData> (webResponseData.data);
					break;
				case "UserRoomData":
						userRoomDataList = JsonHelper.FromJson<UserRoomData> (webResponseData.data);
					break;
				case "UserSaveData":
						userSaveData = JsonUtility.FromJson<UserSaveData> (webResponseData.data);
					break;
				case "UserResourceData":
						userresourceData = JsonUtility.FromJson<UserResourceData> (webResponseData.data);
					break;
				case "UserMissionData":
						userMissionDataList = JsonHelper.FromJson<UserMissionData> (webResponseData.data);
					break;
				case "UserCardData":
					userCardDataList = JsonHelper.FromJson<UserCardData> (webResponseData.data);
					break;
				case "CardDeckData":
					cardDeckDataList = JsonHelper.FromJson<CardDeckData>(webResponseData.data);
					break;
				case "UserBasecampData":
					userBasecampData = JsonUtility.FromJson<UserBasecampData> (webResponseData.data);
					break;
				case "UserBuffData":
					userBuffDataList = JsonHelper.FromJson<UserBuffData>(webResponseData.data);
					break;
				case "UserInventoryData":
					userInventoryDataList = JsonHelper.FromJson<UserInventoryData> (webResponseData.data);
					break;
				case "ClearStageData":
					clearStageDataList = JsonHelper.FromJson<ClearStageData> (webResponseData.data);
					break;
				case "UserTutorialData":
					userTutorialDataList = JsonHelper.FromJson<UserTutorialData> (webResponseData.data);
					break;
				}
			}

			// 게임 데이타
			GameData.userDataInfo = Resources.Load<UserDataInfoScriptableObject> ("UserDataInfo").scriptObject;
			// Every field is assigned, so a type missing from the response leaves null in the
			// loaded object.
			GameData.userDataInfo.userData = userData;
			GameData.userDataInfo.userAccountData = userAccountData;
			GameData.userDataInfo.userDailyingDataList = userDailyingDataList;
			GameData.userDataInfo.userRoomDataList = userRoomDataList;
			GameData.userDataInfo.userResourceData = userresourceData;
			GameData.userDataInfo.userSaveData = userSaveData;
			// Mail goes onto GameData itself rather than into userDataInfo.
			GameData.mailDataList = userMailDataList;
			GameData.userDataInfo.userCardDataList = userCardDataList;
			GameData.userDataInfo.userBasecampData = userBasecampData;
			GameData.userDataInfo.userBuffDataList = userBuffDataList;
			GameData.userDataInfo.userInventoryDataList = userInventoryDataList;
			GameData.userDataInfo.clearStageDataList = clearStageDataList;
			GameData.userDataInfo.userTutorialDataList = userTutorialDataList;

            // The deck list is copied into an array of the same length with null slots replaced by
            // default decks, so the array holds no nulls; for example, [deckA, null] becomes
            // [deckA, new CardDeckData()].
            nLength = cardDeckDataList.Count;
            GameData.userDataInfo.cardDecks = new CardDeckData[nLength];
            for (i = 0; i < nLength; ++i)
            {
                if (cardDeckDataList[i] != null)
                    GameData.userDataInfo.cardDecks[i] = cardDeckDataList[i];
                else
                    GameData.userDataInfo.cardDecks[i] = new CardDeckData();
            }

            // A new mission dictionary keyed by mission id replaces any earlier one on each login.
            GameData.useMissionDataDictionary = new UserMissionDataDictionary.Id_UserMissionData();
			UserMissionData userMissionData = null;
			nLength = userMissionDataList.Count;
			for(i = 0 ; i < nLength ; ++i)
			{
				userMissionData = userMissionDataList [i];
				GameData.useMissionDataDictionary.Add (userMissionData.id, userMissionData);
			}

            // Sent only after user data is stored, because the game-data callback reads
            // GameData.userDataInfo.userRoomDataList.
            TempIntroReqGameDataToWeb();
		}
		else if (webResult.resultCode == 2)
		{
			// Codes 2 and 3 get their own messages, and the chain stops here without the game-data
			// request.
			contentLabel.text = "서버 오류";
		}
		else if (webResult.resultCode == 3)
		{
			contentLabel.text = "요청 오류";
		}
		else
			contentLabel.text = "?????";
	}

	void TempIntroReqGameDataToWeb ()
	{
		const string path = "/intro/gameData";

		List<WebParameter> parameters = new List<WebParameter>();
		parameters.Add(new WebParameter("cmd", "req_default_game_data"));
		// Only the command and the typed ID are sent with this request.
		parameters.Add(new WebParameter("userId", idInput.value));
		StartCoroutine(WebManager.Instance.RequestToWebServer(path, parameters, TempIntroCallbackGameDataToWeb));
	}

	void TempIntroCallbackGameDataToWeb(string wwwStr)
	{
		Debug.Log (wwwStr);
		contentLabel.text = wwwStr;
        // Set only at the end of the success branch; the scene change depends on it.
        bool isResultSuccess = false;

        WebResult webResult = JsonUtility.FromJson<WebResult>(wwwStr);
		if (webResult.resultCode == 1)
		{
			WebResponseData webResponseData = null;
			List<DailyingAttendanceEventData> dailyingAttendanceEventDataList = null;
			List<UserLevelInfo> userLevelDataInfoList = null;
			List<CardLevelInfo> cardLevelInfoList = null;
			List<RoomUpgradeCostDataInfo> roomUpgradeCostDataInfoList = null;

			int i = 0;
			int nLength = webResult.responseData.Count;
			for (i = 0 ; i < nLength ; ++i)
			{
				webResponseData = webResult.responseData[i];
				switch (webResponseData.type)
				{
				case "DailyingAttendanceEventData":
						dailyingAttendanceEventDataList = JsonHelper.FromJson<DailyingAttendanceEventData> (webResponseData.data);
					break;
				case "UserLevelExpData":
						userLevelDataInfoList = JsonHelper.FromJson<UserLevelInfo> (webResponseData.data);
					break;
				case "CardUpgradeData":
						cardLevelInfoList = JsonHelper.FromJson<CardLevelInfo> (webResponseData.data);
					break;
				case "RoomUpgradeData":
						roomUpgradeCostDataInfoList = JsonHelper.FromJson<RoomUpgradeCostDataInfo> (webResponseData.data);
					break;
				}
			}

			// 게임 데이타
			GameData.dailyingAttendanceEventDataList = dailyingAttendanceEventDataList;
			GameData.userLevelInfoList = userLevelDataInfoList;

			// Created only when absent; an existing dictionary is updated rather than replaced.
			if (GameData.cardLevelInfoDictionary == null) {
				GameData.cardLevelInfoDictionary = new CardLevelInfoDictionary.CARD_RANK_TYPE_CardLevelInfo ();
			}
			nLength = cardLevelInfoList.Count;
			for(i = 0 ; i < nLength ; ++i)
			{
				// Indexer assignment inserts or replaces by cardType, so a later entry with the
				// same type wins, even over one kept from an earlier call.
				GameData.cardLevelInfoDictionary[cardLevelInfoList [i].cardType] = cardLevelInfoList[i];
			}

			if (GameData.roomUpgradeCostDataDictionary == null) {
				GameData.roomUpgradeCostDataDictionary = new RoomUpgradeCostDataInfoDictionary.Id_RoomUpgradeCostDataInfo ();
			}
			nLength = roomUpgradeCostDataInfoList.Count;
			for(i = 0 ; i < nLength ; ++i)
			{
				// Same rule keyed by roomId: existing entries are overwritten, not duplicated.
				GameData.roomUpgradeCostDataDictionary[roomUpgradeCostDataInfoList [i].roomId] = roomUpgradeCostDataInfoList[i];
			}

			// 시설 비주얼 데이타
			List<RoomDataInfo> roomDataInfoList = Resources.Load<RoomDataInfoList> ("RoomDataInfoList").list;
			// Relies on the rooms stored by the login callback.
			List<UserRoomData> userRoomDataList = GameData.userDataInfo.userRoomDataList;
			// Sorting makes a new list, so the stored list keeps its order; the shared output list
			// is cleared so a repeat run does not duplicate entries.
			userRoomDataList = userRoomDataList.OrderBy (a => a.roomIndex).ToList ();
			GameData.gameRoomDataInfoList.Clear ();

			// 보유한 시설 이펙트 넣기
			for (int k = 0; k < userRoomDataList.Count; k++) {
				GameRoomDataInfo gameRoomDataInfo = new GameRoomDataInfo ();

				gameRoomDataInfo.userRoomData = userRoomDataList [k];

				// Rooms other than itemStorage with a level above 0 get the cost entry at index
				// level - 1; a level 3 room gets entry 2 of its roomUpgradeCostDataList, and level
				// 0 rooms get no cost data.
				if (!"itemStorage".Equals (userRoomDataList [k].id) && userRoomDataList[k].level > 0) {
					gameRoomDataInfo.roomUpgradeCostData = GameData.roomUpgradeCostDataDictionary[userRoomDataList[k].id].roomUpgradeCostDataList [userRoomDataList[k].level - 1];
				}

				// The entry is added once for each visual info with a matching id, so an owned
				// room whose id has no visual info is left out.
				for (int a = 0; a < roomDataInfoList.Count; a++) {
					if (userRoomDataList [k].id.Equals (roomDataInfoList [a].id)) {
						gameRoomDataInfo.roomDataInfo = roomDataInfoList[ a];
						GameData.gameRoomDataInfoList.Add (gameRoomDataInfo);
					}
				}
			}
			//보유하지 않은 시설 이펙트 또한 넣어줌
			for (int i1 = 0; i1 < roomDataInfoList.Count; i1++) {
				// Stays true when no built entry has this id yet, and the visual info is then
				// added without user or cost data.
				bool bExited = true;

				// The scan does not stop at the first match, but the flag comes out the same
				// either way.
				for (int j = 0; j < GameData.gameRoomDataInfoList.Count; j++) {
					if (GameData.gameRoomDataInfoList [j].roomDataInfo.id.Equals (roomDataInfoList [i1].id)) {
						bExited = false;
					}
				}
				if (bExited) {
					GameRoomDataInfo gameRoomDataInfo = new GameRoomDataInfo ();
					gameRoomDataInfo.roomDataInfo = roomDataInfoList [i1];
					GameData.gameRoomDataInfoList.Add (gameRoomDataInfo);
				}
			}
            isResultSuccess = true;
		}
		else if (webResult.resultCode == 2)
		{
			contentLabel.text = "서버 오류";
		}
		else if (webResult.resultCode == 3)
		{
			contentLabel.text = "요청 오류";
		}
		else
			contentLabel.text = "?????";
        
        // 게임 시작
        if (isResultSuccess)
    		Renvanex.TimerManager.Instance.CheckNowTime (ChangeScene);
    }

	/// <summary>
	/// Passed as the callback to CheckNowTime; loading by name replaces the current scene.
	/// </summary>
	void ChangeScene()
	{
		SceneManager.LoadScene ("Lobby");
	}
	#endregion
	
}
