/*
 * Builds the shelter scene's grid of rooms and the characters placed in them, and relays room
 * actions (upgrades, resource collection, card production and room purchase) to the web server,
 * applying each reply to the shared GameData. Awake decides whether the tutorial runs, then calls
 * CreateShelterRoom, which instantiates one RoomManager per owned room and registers it in
 * roomManagerDictionary under the room id. Every server callback later finds its room through that
 * dictionary by the returned room id, so a room must be registered before any reply about it
 * arrives. Each request method posts a command through WebManager as a coroutine and names a
 * matching callback. That callback parses the WebResult JSON, copies the returned room data into
 * the RoomManager and refreshes the top menu and popups. GameData.isCheckWebMessage is set before
 * most requests and cleared in their callbacks; GetResources skips sending while it is set.
 */
using System;
using System.Text;
using UnityEngine;

namespace Renvanex
{
    public class ShelterManager : MonoBehaviour
    {
        /// <summary>
        /// Cached scene instance behind Instance; it stays null until the first Instance read.
        /// </summary>
        static ShelterManager instance;
        /// <summary>
        /// Finds the component lazily on first access and after the cached one is destroyed;
        /// returns null, after logging, when the scene has none.
        /// </summary>
        public static ShelterManager Instance
        {
            get
            {
                // UnityEngine.Object overloads the bool test, so a destroyed but still referenced
                // component also counts as missing and triggers a new scene search.
                if (!instance)
                {
                    instance = GameObject.FindObjectOfType<ShelterManager>();

                    if (!instance)
                    {
                        Debug.Log("ShelterManager 찾을 수 없음");
                    }
                }

                return instance;
            }
        }
        
        /// <summary>
        /// World camera used by the resource-collection callback to project a room's world position
        /// into screen space before moving it into NGUI's UI space.
        /// </summary>
        public Camera mainCamera = null;

        //############## 방 관련 프리팹
        public GameObject roomPrefab = null;  // 방 옵젝 프리팹
        /// <summary>
        /// Spawned once per moving-line entry found on a room model, both at scene build and when a
        /// single room is added later.
        /// </summary>
        public GameObject minirobotPrefab = null; // 미니로봇 프리팹

        /// <summary>
        /// Set by CreateShelterRoom only when some rooms are not yet owned; CreateRoom and
        /// SetAddRommPos move this transform, so they need it to exist.
        /// </summary>
        [HideInInspector]
        public Transform addRoomTransform = null; // 방 추가 트랜스폼

        /// <summary>
        /// Handed to every ShelterCharacter spawned here, both those inside rooms and those without
        /// a room.
        /// </summary>
        public GameObject talkBubbleObject = null; // 대사창 프리팹

        /// <summary>
        /// Parent given to characters whose card is not assigned to any room.
        /// </summary>
        public Transform shelterTopTrnasform = null;


        /// <summary>
        /// Cost type ("COIN" or "GEM") of the latest upgrade-start request; its callback reads it
        /// to choose which shop prompt to show when the server reports a shortage.
        /// </summary>
        private string roomUpgradeCost;
        
        // 만들어진 Room 담아둠
        [HideInInspector]
        public System.Collections.Generic.Dictionary<string, RoomManager> roomManagerDictionary = new System.Collections.Generic.Dictionary<string, RoomManager>();

        #region View

        /// <summary>
        /// Order matters here: the tutorial record must be found or created first, because its
        /// progressedValue decides whether the shelter is built in tutorial mode.
        /// </summary>
        private void Awake()
        {
            //현재시간 한번 갱신해두기.
            TimerManager.Instance.GetServerNowTime();

            //튜토리얼 진행안했을시, 캐릭터 클릭시 튜토리얼 진입
            var index = GameData.userDataInfo.userTutorialDataList.FindIndex(el => "Tutorial01".Equals(el.tutorialId));
            // A missing record is treated as not yet played: one is appended with progressedValue
            // false, so the else branch below starts the tutorial.
            if (index == -1)
            {
                UserTutorialData userTutorialData = new UserTutorialData(string.Empty, false);
                userTutorialData.tutorialId = "Tutorial01";
                userTutorialData.progressedValue = false;

                // Taken before Add, so with 3 existing records index becomes 3, the slot the new
                // record lands in.
                index = GameData.userDataInfo.userTutorialDataList.Count;
            
                GameData.userDataInfo.userTutorialDataList.Add(userTutorialData);
            }

            //튜토리얼 끝냈을때
            if (GameData.userDataInfo.userTutorialDataList[index].progressedValue)
            {
                //방 없이 캐릭터만 생성
                CreateShelterRoom(false);
                // A finished tutorial builds every owned room normally and passes false to
                // SetMainCharacter; the tutorial path passes true and builds with isTutorial set.
                LobbyManager.Instance.SetMainCharacter(false);
            }
            else
            {
                //튜토리얼 시작
                Tutorial01.Instance.gameObject.SetActive(true);

                LobbyManager.Instance.SetMainCharacter(true);
                
                //work01튜토리얼보다 나중에 플레이어(실행순서때문)
                CreateShelterRoom(true);
            }
        }

        #endregion

        #region Lobby Function

        /// <summary>
        /// COIN, ENERGY and UNKNOWN rooms open the room button UI with false; every other product
        /// type, such as card-producing rooms, opens it with true.
        /// </summary>
        public void SelectRoom(RoomManager roomManager)
        {
            if (roomManager.gameRoomDataInfo.roomDataInfo.productType == ROOM_PRODUCT_TYPE.COIN || roomManager.gameRoomDataInfo.roomDataInfo.productType == ROOM_PRODUCT_TYPE.ENERGY || roomManager.gameRoomDataInfo.roomDataInfo.productType == ROOM_PRODUCT_TYPE.UNKNOWN)
            {
                LobbyManager.Instance.ShowRoomButtonUI(false, roomManager);
            }
            else
            {
                LobbyManager.Instance.ShowRoomButtonUI(true, roomManager);
            }
        }
        #endregion

        #region for Create

        /// <summary>
        /// Returns false when the room's storage is full (showing a warning at the room) or when
        /// the room produces neither coin nor energy; otherwise returns true and posts the collect
        /// request.
        /// </summary>
        public bool GetResources(RoomManager roomManager)
        {
            // The test is <=, so a value equal to the cap already counts as full: with
            // coinStorageMax 1000 and 1000 coins, the warning shows and nothing is requested.
            if (roomManager.gameRoomDataInfo.roomDataInfo.productType == ROOM_PRODUCT_TYPE.COIN)
            {
                //코인 방이 꽉 차있을 때

                if (GameData.coinStorageMax <= GameData.userDataInfo.userResourceData.coin)
                {
                    TopMenuManager.Instance.ShowWarningLabel(NGUILocalization.GetValue("maxResource"), roomManager.transform.position);
                    return false;
                }
                
                // 꽉 차있지 않을 때 코인 획득
                if (!GameData.isCheckWebMessage)
                {
                    // While another request is still waiting for its reply, no request is sent,
                    // but the method still returns true to its caller.
                    RequestProduceResourceEndToWebServer(roomManager.gameRoomDataInfo.roomDataInfo.id);
                }
                
                return true;
            }
            
            if (roomManager.gameRoomDataInfo.roomDataInfo.productType == ROOM_PRODUCT_TYPE.ENERGY)
            {
                //에너지 방이 꽉 차있을 때
                if (GameData.energyStorageMax <= GameData.userDataInfo.userResourceData.energy)
                {
                    TopMenuManager.Instance.ShowWarningLabel(NGUILocalization.GetValue("maxResource"), roomManager.transform.position);
                    return false;
                }
                
                // 꽉 차있지 않을 때 에너지 획득
                if (!GameData.isCheckWebMessage)
                {
                    RequestProduceResourceEndToWebServer(roomManager.gameRoomDataInfo.roomDataInfo.id);
                }

                return true;
            }

            // Non-COIN, non-ENERGY rooms have nothing to collect here.
            return false;
        }
        
        //쉘터 방 생성
        public void CreateShelterRoom(bool isTutorial)
        {
            //카드 방에 넣기 아직 구현이 안되서 임시로 리스트에 저장
            System.Collections.Generic.List<string> tempCardInRoom = new System.Collections.Generic.List<string>();
            // Collects the ids of every unit card the user owns; ids placed in a room are struck
            // off below, and the rest are spawned as free characters at the end.
            for (int i = 0; i < GameData.gameCardDataInfoList.Count; i++)
            {
                if (GameData.gameCardDataInfoList[i].userCardData != null && GameData.gameCardDataInfoList[i].cardData.cardType == CARD_TYPE.UNIT)
                {
                    tempCardInRoom.Add(GameData.gameCardDataInfoList[i].cardData.id);
                }
            }

            // Starting anchor for the two-column layout; each row is 1.6 units below the last, and
            // the left column sits at x -2.1, the right at x 2.1.
            Vector3 roomPosition = new Vector3(-2, 5.5f, 0);
            int roomCount = 0;

            for (int i = 0; i < GameData.gameRoomDataInfoList.Count; i++)
            {
                if (GameData.gameRoomDataInfoList[i].userRoomData != null)
                {
                    // An even count before this room (0, 2, 4...) starts a new row on the left:
                    // room 0 goes to (-2.1, 3.9), room 1 to (2.1, 3.9), room 2 to (-2.1, 2.3).
                    if ((roomCount + 1) % 2 == 1)
                    {
                        roomPosition.x = -2.1f;
                        roomPosition.y -= 1.6f;                        
                    }
                    else
                    {
                        roomPosition.x = 2.1f;
                    }

                    // Counts only rooms actually placed, so the add-room button below lands in the
                    // first free slot after them.
                    roomCount++;

                    //방 옵젝 만들어서 데이터 저장하기

                    var roomObject = GameObject.Instantiate(roomPrefab).transform;
                    // The room object takes its position in this manager's local space, so moving
                    // the manager moves the whole grid.
                    roomObject.SetParent(transform);
                    roomObject.localPosition = roomPosition;

                    
                    // 방 데이터
                    GameRoomDataInfo gameRoomDataInfo = GameData.gameRoomDataInfoList[i];


                    StringBuilder sb = new StringBuilder();
                    sb.Append("Room/").Append(gameRoomDataInfo.roomDataInfo.id);

                    // The room's visual model is loaded from Resources by room id, as "Room/"
                    // followed by the id; the prefab at that path must exist for this room.
                    var roomModelObject = GameObject.Instantiate(Resources.Load<GameObject>(sb.ToString())).transform;
                    roomModelObject.SetParent(roomObject);
                    // The model sits half a unit below the room origin and is turned 180 degrees
                    // about Y inside the room object.
                    roomModelObject.localPosition = new Vector3(0, -0.5f, 0.001f);
                    roomModelObject.localEulerAngles = new Vector3(0, 180, 0f);

                    // 방 매니저에 데이터 넣기
                    RoomManager roomManager = roomObject.GetComponent<RoomManager>();
                    // The RoomManager must be on roomPrefab's root; the data is given to it before
                    // registration so callbacks that find it by id see the room's data.
                    roomManager.gameRoomDataInfo = gameRoomDataInfo;
                    // Dictionary.Add throws on a duplicate key, so each room id can be built only
                    // once per scene; callbacks later index this by userRoomData.id, so the two
                    // ids have to match.
                    roomManagerDictionary.Add(gameRoomDataInfo.roomDataInfo.id, roomManager);

                    if (gameRoomDataInfo.userRoomData != null)
                    {
                        //RoomCharacter 생성

                        for (int j = 0; j < gameRoomDataInfo.userRoomData.roomCharacterList.Count; j++)
                        {
                            //방에 들어간 캐릭터는 임시 리스트에서 제외
                            for (int k = tempCardInRoom.Count - 1; k >= 0; k--)
                            {
                                // Removes a single matching entry, so two rooms holding the same
                                // card id strike off two separate owned cards.
                                if (gameRoomDataInfo.userRoomData.roomCharacterList[j].Equals(tempCardInRoom[k]))
                                {
                                    tempCardInRoom.RemoveAt(k);
                                    break;
                                }
                            }

                            StringBuilder sb2 = new StringBuilder();
                            sb2.Append("RoomCharacter/").Append(gameRoomDataInfo.userRoomData.roomCharacterList[j]);

                            // Character prefabs load from "RoomCharacter/" plus the card id, and
                            // each gets its room object as parent through Setting.
                            var roomCharacterObject = GameObject.Instantiate(Resources.Load<GameObject>(sb2.ToString())).transform;

                            var shelterCharacter = roomCharacterObject.GetComponent<ShelterCharacter>();
                            // Characters placed inside a room pass true as the last argument; the
                            // free characters spawned at the end pass false.
                            shelterCharacter.Setting(gameRoomDataInfo.userRoomData.roomCharacterList[j], roomObject, talkBubbleObject, true);
                            roomManager.shelterCharacterList.Add(shelterCharacter);
                        }
                    }
                    
                    //미니로봇 이동선이 있는 방이면 미니로봇 움직이게 하기

                    //포인트 가져옴
                    var minibotObject = roomModelObject.GetComponent<MinibotMovingLineManager>();
                    // Room models without a MinibotMovingLineManager get no minibots; each entry
                    // in its moving-line data spawns one minibot on that line.
                    if (minibotObject != null)
                    {
                        for (int j = 0; j < minibotObject.minirobotMovingLineData.Length; j++)
                        {
                            GameObject temp = GameObject.Instantiate(minirobotPrefab);
                            temp.transform.SetParent(roomObject);
                            temp.GetComponent<Minibot>().Setting(minibotObject.minirobotMovingLineData[j].minirobotMovingLine);
                        }
                    }

                    // Called last, after the model, characters and minibots exist under the room
                    // object.
                    roomManager.Setting(gameRoomDataInfo);
                }
            }

            // Runs when the counts of all rooms and owned rooms differ, and places the add-room
            // button in the next free slot.
            if (GameData.gameRoomDataInfoList.Count != GameData.userDataInfo.userRoomDataList.Count)
            {
                if (isTutorial)
                {
                    // These indexers throw KeyNotFoundException if any of the three rooms was not
                    // built above, so the tutorial path needs all three owned.
                    var energyStorageManager = roomManagerDictionary["energyStorage"];
                    energyStorageManager.gameObject.SetActive(false);
                    
                    var energyProductionManager = roomManagerDictionary["energyProduction"];
                    energyProductionManager.gameObject.SetActive(false);
                    
                    var itemStorageManager = roomManagerDictionary["itemStorage"];
                    itemStorageManager.gameObject.SetActive(false);

                    // The three hidden rooms free their slots, so the button is placed as if they
                    // did not exist: 7 placed rooms are laid out as 4.
                    roomCount -= 3;
                }
                
                roomPosition = new Vector3(-2, 5.5f, 0);
                // C# keeps the sign in %, so for roomCount 0 the test is -1 == 1, false, and the
                // button goes right; for roomCount 4 it is 3 % 2 == 1, left.
                if ((roomCount - 1) % 2 == 1)
                {
                    roomPosition.x = -2.1f;
                }
                else
                {
                    roomPosition.x = 2.1f;
                }

                // (roomCount + 2) / 2 is integer division before the float multiply: roomCount 4
                // gives 3 rows, so y = 5.5 - 4.8 = 0.7; roomCount 3 gives 2 rows, y = 2.3, to the
                // right of room 2.
                roomPosition.y -= (roomCount + 2) / 2 * 1.6f;

                //방 추가 버튼
                addRoomTransform = GameObject.Instantiate(Resources.Load<GameObject>("Room/AddRoom")).transform;
                // Parented to this manager like the rooms, so its local position uses the same
                // grid as the rooms.
                addRoomTransform.SetParent(transform);
                addRoomTransform.localPosition = roomPosition;
            }

            //방에 넣지 않은 캐릭터
            for (int i = 0; i < tempCardInRoom.Count; i++)
            {
                StringBuilder sb2 = new StringBuilder();
                sb2.Append("RoomCharacter/").Append(tempCardInRoom[i]);

                GameObject roomCharacterPrefab = Resources.Load<GameObject>(sb2.ToString());
                
                // Cards without a matching character prefab are skipped silently here.
                if (roomCharacterPrefab != null)
                {
                    var roomCharacterObject = GameObject.Instantiate(roomCharacterPrefab).transform;
                    var shelterCharacter = roomCharacterObject.GetComponent<ShelterCharacter>();

                    // Unplaced characters hang under shelterTopTrnasform rather than under a room.
                    shelterCharacter.Setting(tempCardInRoom[i], shelterTopTrnasform, talkBubbleObject, false);
                }
            }
        }

        //방 생성
        public void CreateRoom(GameRoomDataInfo gameRoomDataInfo)
        {
            //방 옵젝 만들어서 데이터 저장하기

            var roomObject = GameObject.Instantiate(roomPrefab).transform;
            roomObject.SetParent(transform);
            // A new room takes over the add-room button's slot, so the button must already sit at
            // the next free cell when this is called.
            roomObject.localPosition = addRoomTransform.localPosition;
            
            StringBuilder sb = new StringBuilder();
            sb.Append("Room/").Append(gameRoomDataInfo.roomDataInfo.id);

            var roomModelObject = GameObject.Instantiate(Resources.Load<GameObject>(sb.ToString())).transform;
            roomModelObject.SetParent(roomObject);
            roomModelObject.localPosition = new Vector3(0, -0.5f, 0.001f);
            roomModelObject.localEulerAngles = new Vector3(0, 180, 0f);
            
            // 방 매니저에 데이터 넣기
            RoomManager roomManager = roomObject.GetComponent<RoomManager>();
            roomManager.gameRoomDataInfo = gameRoomDataInfo;
            Debug.Log(gameRoomDataInfo.roomDataInfo.id);
            // Throws if a room with this id is already registered, so a purchased room must not
            // already be in the dictionary.
            roomManagerDictionary.Add(gameRoomDataInfo.roomDataInfo.id, roomManager);
            Debug.Log(roomManagerDictionary[gameRoomDataInfo.roomDataInfo.id].gameRoomDataInfo.roomDataInfo.id);
            
            
            //미니로봇 이동선이 있는 방이면 미니로봇 움직이게 하기

            var minibotObject = roomModelObject.GetComponent<MinibotMovingLineManager>();
            if (minibotObject != null)
            {
                for (int j = 0; j < minibotObject.minirobotMovingLineData.Length; j++)
                {
                    GameObject temp = GameObject.Instantiate(minirobotPrefab);
                    temp.transform.SetParent(roomObject);
                    temp.GetComponent<Minibot>().Setting(minibotObject.minirobotMovingLineData[j].minirobotMovingLine);
                }
            }

             //방 추가 버튼 위치 바꾸기 전체 방 숫자 가져오기
             var roomCount = GameData.userDataInfo.userRoomDataList.Count;
             // When the owned count reaches the total room count the button is hidden; its
             // position is still updated below.
             if(roomCount == GameData.gameRoomDataInfoList.Count){
                 addRoomTransform.gameObject.SetActive(false);
             }
                 var aroomPosition = new Vector3(-2, 5.5f, 0);
                 // Same slot formula as in CreateShelterRoom, with the owned-room count as the
                 // number of placed rooms: 5 rooms gives 4 % 2 == 0, so x = 2.1, and 7 / 2 = 3
                 // rows, so y = 0.7.
                 if ((roomCount - 1) % 2 == 1)
                 {
                     aroomPosition.x = -2.1f;
                 }
                 else
                 {
                     aroomPosition.x = 2.1f;
                 }

                 aroomPosition.y -= (roomCount+2)/2 * 1.6f;
                 addRoomTransform.localPosition = aroomPosition;

            // Setting runs after the minibots are spawned, as in CreateShelterRoom.
            roomManager.Setting(gameRoomDataInfo);
        }
        
        //보관함에서 방을 지울 때 방 이동시키는 방법
        public void SetAddRommPos(int index)
        {
            // Moves the add-room button to the slot that follows index placed rooms: index 2 gives
            // (1 % 2 == 1) x = -2.1 and y = 5.5 - 2 * 1.6 = 2.3, the first cell of the second row.
            var roomPosition = new Vector3(-2, 5.5f, 0);
            
            if ((index-1) % 2 == 1)
            {
                roomPosition.x = -2.1f;
            }
            else
            {
                roomPosition.x = 2.1f;
            }
    
            roomPosition.y -= (index+2)/2 * 1.6f;
            
            addRoomTransform.localPosition = roomPosition;
        }
        #endregion

        #region for Upgrade

        /// <summary>
        /// Coin upgrades only start here; the callback then starts the room's upgrade timer.
        /// </summary>
        public void UseACoinToStartUpgrade(RoomManager roomManager)
        {
            RequestRoomUpgradeStartToWebServer(roomManager.gameRoomDataInfo.userRoomData.id, REWARD_TYPE.COIN.ToString()); //use coin
        }

        /// <summary>
        /// Chooses the gem request from the room's state: during an upgrade it asks the server to
        /// finish it, otherwise it asks to start one, which the start callback completes at once
        /// when paid in gems.
        /// </summary>
        public void ImmediatelyUpgrade(RoomManager roomManager, int gemCnt)
        {
            if(roomManager.roomState == RoomManager.ROOM_STATE.UPGRADE)
            {
                // Level 0 during an upgrade is a room still being built, so completion goes
                // through the purchase endpoint keyed by the room data id, not the upgrade
                // endpoint.
                if (roomManager.gameRoomDataInfo.userRoomData.level == 0)
                {
                    Instance.RequestEndBuildingRoomToWebServer(roomManager.gameRoomDataInfo.roomDataInfo.id, REWARD_TYPE.GEM.ToString());
                }
                else
                {
                    RequestRoomUpgradeEndToWebServer(roomManager.gameRoomDataInfo.userRoomData.id, REWARD_TYPE.GEM.ToString());
                }
            }
            else
            {
                RequestRoomUpgradeStartToWebServer(roomManager.gameRoomDataInfo.userRoomData.id, REWARD_TYPE.GEM.ToString());
            }
        }

        /// <summary>
        /// 방 업그레이드 시작 요청
        /// res_room_upgrade_start
        /// </summary>
        void RequestRoomUpgradeStartToWebServer(string roomId, string costType)
        {
            // The cost type is kept before sending because the callback needs it to pick the coin
            // or gem shop prompt on a shortage reply.
            GameData.isCheckWebMessage = true;
            roomUpgradeCost = costType;
            string _url = "/room/upgrade";

            System.Collections.Generic.List<WebParameter> parameterList = new System.Collections.Generic.List<WebParameter>();
            parameterList.Add(new WebParameter("cmd", "req_room_upgrade_start"));
            parameterList.Add(new WebParameter("userId", GameData.userDataInfo.userData.id));
            parameterList.Add(new WebParameter("roomId", roomId));
            parameterList.Add(new WebParameter("costType", costType));

            // The request runs as a coroutine on this component, so the callback fires in a later
            // frame, and only while this object stays active.
            StartCoroutine(WebManager.Instance.RequestToWebServer(_url, parameterList, CallbackRoomUpgradeStartToWebServer));
        }

        /// <summary>
        /// 방 업그레이드 시작 결과
        /// </summary>
        void CallbackRoomUpgradeStartToWebServer(string wwwStr)
        {
            // Cleared before parsing, so GetResources can send again even when this reply is a
            // failure.
            GameData.isCheckWebMessage = false;
            Debug.Log(wwwStr);
            WebResult webResult = JsonUtility.FromJson<WebResult>(wwwStr);

            if (webResult.resultCode == (int)WEB_RESULT.SUCCESS)
            {
                RewardResourceData useResourceData = null;
                UserRoomData userRoomData = null;
                UserData userData = null;
                WebResponseData webResponseData = null;

                int i = 0;
                var count = webResult.responseData.Count;
                for (i = 0; i < count; i++)
                {
                    webResponseData = webResult.responseData[i];

                    // Each entry's data is a JSON string whose shape is named by type; only the
                    // room data, used resource and current user level are kept.
                    switch (webResponseData.type)
                    {
                        case "UseResourceData":
                            useResourceData = JsonUtility.FromJson<RewardResourceData>(webResponseData.data);
                            break;
                        case "UserRoomData":
                            userRoomData = JsonUtility.FromJson<UserRoomData>(webResponseData.data);
                            break;
                        case "UserChangeExpData":
                            var userChangeExpData = JsonUtility.FromJson<RewardResourceData>(webResponseData.data);
                            break;
                        case "UserCurrentLevelData":
                            userData = JsonUtility.FromJson<UserData>(webResponseData.data);
                            break;
                        case "CreateResourceData":
                            var createResourceData = JsonUtility.FromJson<RewardResourceData>(webResponseData.data);
                            break;
                        default:
                            break;
                    }
                }

                //방데이터 최신화하기
                roomManagerDictionary[userRoomData.id].gameRoomDataInfo.userRoomData.CopyUserRoomData(userRoomData);

                // Success replies must carry both UserRoomData and UseResourceData, since both are
                // read here without a null check.
                if (useResourceData.resourceType.Equals(REWARD_TYPE.COIN.ToString()))
                {
                    GameData.userDataInfo.userResourceData.coin = useResourceData.currentAmount;
                    // A coin payment only starts the timed upgrade; a gem payment finishes it in
                    // the branch below.
                    roomManagerDictionary[userRoomData.id].RoomUpgradeStart(); // 방 업그레이드 start

                    RoomInfoPopupManager.Instance.HideCoinButton();
                }
                else if (useResourceData.resourceType.Equals(REWARD_TYPE.GEM.ToString()))
                {
                    //유저 레벨이 올랐으면
                    GameData.userDataInfo.userData.level = userData.level;
                    GameData.userDataInfo.userData.experience = userData.experience;
                    LobbyManager.Instance.SettingUserLevel();
                    
                    GameData.userDataInfo.userResourceData.gem = useResourceData.currentAmount;
                    // Cost tables are indexed from zero while room levels start at 1, so a room
                    // that has reached level 3 reads entry 2 as its current level's data.
                    roomManagerDictionary[userRoomData.id].gameRoomDataInfo.roomUpgradeCostData = GameData.roomUpgradeCostDataDictionary[userRoomData.id].roomUpgradeCostDataList[userRoomData.level - 1];
                    roomManagerDictionary[userRoomData.id].RoomUpgradeEnd(); // 방 업그레이드 end
                    if ("coinStorage".Equals(userRoomData.id))
                    {
                        // For the storage rooms, valuse[0] of the new level's data becomes the
                        // storage cap that GetResources compares against.
                        GameData.coinStorageMax = roomManagerDictionary[userRoomData.id].gameRoomDataInfo.roomUpgradeCostData.valuse[0];
                        TopMenuManager.Instance.maxCoinLabel.text = GameData.coinStorageMax.ToString();
                    }
                    else if ("energyStorage".Equals(userRoomData.id))
                    {
                        GameData.energyStorageMax = roomManagerDictionary[userRoomData.id].gameRoomDataInfo.roomUpgradeCostData.valuse[0];
                        TopMenuManager.Instance.maxEnergyLabel.text = GameData.energyStorageMax.ToString();
                    }

                    // The popup is refreshed only when one exists in the scene.
                    if (RoomInfoPopupManager.Instance != null)
                    {
                        RoomInfoPopupManager.Instance.UpgradeCompletedChangeRoomState(roomManagerDictionary[userRoomData.id]);
                    }
                    LobbyManager.Instance.SelectRoomLevelUpLabelChange();
                }

                // Runs for either payment type after the matching resource total has been written.
                TopMenuManager.Instance.UseResource();
            }
            else if (webResult.resultCode == (int)WEB_RESULT.WRONG_REQUEST_DATA)
            {
                // Each failure code opens a popup; replies coded neither as wrong data nor as
                // shortage fall to the upgrade-max notice at the end.
                var confirmPopupManager = PopupManager.Instance.OpenPopup("ConfirmPopup").GetComponent<ConfirmPopupManager>();
                confirmPopupManager.ShowConfirmPopup(NGUILocalization.GetValue("serverResponseError"));
            }
            else if(webResult.resultCode == (int)WEB_RESULT.SERVER_DATA_NOT_ENOUGH)
            {
                // Uses the cost type stored at request time, since the reply does not carry it.
                if(roomUpgradeCost.Equals(REWARD_TYPE.COIN.ToString()))
                {
                    var checkPopupManager = PopupManager.Instance.OpenPopup("CheckPopup").GetComponent<CheckPopupManager>();
                    checkPopupManager.ShowCheckPopup("COIN", NGUILocalization.GetValue("DNHECTU"), TopMenuManager.Instance.GoShopCoin);
                }
                else if (roomUpgradeCost.Equals(REWARD_TYPE.GEM.ToString()))
                {
                    var checkPopupManager = PopupManager.Instance.OpenPopup("CheckPopup").GetComponent<CheckPopupManager>();
                    checkPopupManager.ShowCheckPopup("GEM", NGUILocalization.GetValue("DNHEG"), TopMenuManager.Instance.GoShopGem);
                }
            }
            else
            {
                var confirmPopupManager = PopupManager.Instance.OpenPopup("ConfirmPopup").GetComponent<ConfirmPopupManager>();
                confirmPopupManager.ShowConfirmPopup(NGUILocalization.GetValue("upgradeMaxNotice"));
            }
        }

        /// <summary>
        /// 방 업그레이드 진행 중 젬을 사용해서 방 업그레이드 완료 요청
        /// res_room_upgrade_end
        /// </summary>
        public void RequestRoomUpgradeEndToWebServer(string roomId, string costType)
        {
            // Sets the busy flag and names CallbackRoomUpgradeEndToWebServer, which may send this
            // same request again.
            GameData.isCheckWebMessage = true;
            string _url = "/room/upgrade";

            System.Collections.Generic.List<WebParameter> parameterList = new System.Collections.Generic.List<WebParameter>();
            parameterList.Add(new WebParameter("cmd", "req_room_upgrade_end"));
            parameterList.Add(new WebParameter("userId", GameData.userDataInfo.userData.id));
            parameterList.Add(new WebParameter("roomId", roomId));
            parameterList.Add(new WebParameter("costType", costType));

            StartCoroutine(WebManager.Instance.RequestToWebServer(_url, parameterList, CallbackRoomUpgradeEndToWebServer));
        }

        /// <summary>
        /// 방 업그레이드 진행 중 젬을 사용해서 방 업그레이드 완료 결과
        /// </summary>
        void CallbackRoomUpgradeEndToWebServer(string wwwstr)
        {
            // Cleared before handling, so a retry sent from this callback sets the flag again.
            GameData.isCheckWebMessage = false;
            Debug.Log(wwwstr);
            WebResult webResult = JsonUtility.FromJson<WebResult>(wwwstr);

            if (webResult.resultCode == (int)WEB_RESULT.SUCCESS)
            {
                RewardResourceData useResourceData = null;
                UserRoomData userRoomData = null;
                UserData userData = null;
                WebResponseData webResponseData = null;

                int i = 0;
                var count = webResult.responseData.Count;
                for (i = 0; i < count; i++)
                {
                    webResponseData = webResult.responseData[i];

                    switch (webResponseData.type)
                    {
                        case "UseResourceData":
                            useResourceData = JsonUtility.FromJson<RewardResourceData>(webResponseData.data);
                            break;
                        case "UserRoomData":
                            userRoomData = JsonUtility.FromJson<UserRoomData>(webResponseData.data);
                            break;
                        case "UserChangeExpData":
                            var userChangeExpData = JsonUtility.FromJson<RewardResourceData>(webResponseData.data);
                            break;
                        case "UserCurrentLevelData":
                            userData = JsonUtility.FromJson<UserData>(webResponseData.data);
                            break;
                        case "CreateResourceData":
                            var createResourceData = JsonUtility.FromJson<RewardResourceData>(webResponseData.data);
                            break;
                        default:
                            break;
                    }
                }

                //유저 레벨 최신화
                GameData.userDataInfo.userData.level = userData.level;
                // A success reply must carry UserCurrentLevelData, because the user level is read
                // above without a null check.
                GameData.userDataInfo.userData.experience = userData.experience;
                LobbyManager.Instance.SettingUserInfo(); //상층 UI의 경험치와 레벨 갱신

                // The gem total changes only when the reply includes a gem UseResourceData entry.
                if (useResourceData != null)
                {
                    if (useResourceData.resourceType.Equals(REWARD_TYPE.GEM.ToString()))
                    {
                        GameData.userDataInfo.userResourceData.gem = useResourceData.currentAmount;
                        TopMenuManager.Instance.UseResource();
                    }
                }

                //방데이터 최신화하기
                roomManagerDictionary[userRoomData.id].gameRoomDataInfo.userRoomData.CopyUserRoomData(userRoomData);
                // Same zero-based lookup as in the start callback: a room that reached level 2
                // reads entry 1, and the storage caps are then refreshed from it.
                roomManagerDictionary[userRoomData.id].gameRoomDataInfo.roomUpgradeCostData = GameData.roomUpgradeCostDataDictionary[userRoomData.id].roomUpgradeCostDataList[userRoomData.level - 1];
                roomManagerDictionary[userRoomData.id].RoomUpgradeEnd(); // 방 업그레이드 end
                if ("coinStorage".Equals(userRoomData.id))
                {
                    GameData.coinStorageMax = roomManagerDictionary[userRoomData.id].gameRoomDataInfo.roomUpgradeCostData.valuse[0];
                    TopMenuManager.Instance.maxCoinLabel.text = GameData.coinStorageMax.ToString();
                }
                else if ("energyStorage".Equals(userRoomData.id))
                {
                    GameData.energyStorageMax = roomManagerDictionary[userRoomData.id].gameRoomDataInfo.roomUpgradeCostData.valuse[0];
                    TopMenuManager.Instance.maxEnergyLabel.text = GameData.energyStorageMax.ToString();
                }

                if (RoomInfoPopupManager.Instance != null)
                {
                    RoomInfoPopupManager.Instance.UpgradeCompletedChangeRoomState(roomManagerDictionary[userRoomData.id]);
                }
                
                LobbyManager.Instance.SettingUserLevel();
                LobbyManager.Instance.SelectRoomLevelUpLabelChange();
            }
            else if (webResult.resultCode == (int)WEB_RESULT.SERVER_DATA_NOT_ENOUGH)
            {
                var checkPopupManager = PopupManager.Instance.OpenPopup("CheckPopup").GetComponent<CheckPopupManager>();
                checkPopupManager.ShowCheckPopup("GEM", NGUILocalization.GetValue("DNHEG"), TopMenuManager.Instance.GoShopGem);
            }
            else
            {
                // A failure other than a shortage is retried when the reply names the room and
                // cost type, and this repeats for as long as failure replies keep carrying both
                // entries.
                string roomId = string.Empty;
                string costType = string.Empty;
                WebResponseData webResponseData = null;

                int i = 0;
                var count = webResult.responseData.Count;
                for (i = 0; i < count; i++)
                {
                    webResponseData = webResult.responseData[i];

                    switch (webResponseData.type)
                    {
                        case "RoomId":
                            roomId = webResponseData.data;
                            break;
                        case "CostType":
                            costType = webResponseData.data;
                            break;
                        default:
                            break;
                    }
                }

                // Without both values, the failure ends here with no message shown.
                if (!string.IsNullOrEmpty(roomId) && !string.IsNullOrEmpty(costType))
                {
                    RequestRoomUpgradeEndToWebServer(roomId, costType);
                }
            }
        }
        #endregion

        #region for Production
        /// <summary>
        /// 방에서 자원 획득 시작
        /// res_produce_resource_start
        /// </summary>
        public void RequestProduceResourceStartToWebServer(string roomId)
        {
            //리워드 서버로 정보 보내기
            string _url = "/room/produceResource";

            // This start request neither sets nor reads isCheckWebMessage.
            System.Collections.Generic.List<WebParameter> parameterList = new System.Collections.Generic.List<WebParameter>();
            parameterList.Add(new WebParameter("cmd", "req_produce_resource_start"));
            parameterList.Add(new WebParameter("userId", GameData.userDataInfo.userData.id));
            parameterList.Add(new WebParameter("roomId", roomId));

            StartCoroutine(WebManager.Instance.RequestToWebServer(_url, parameterList, CallbackProduceResourceStartToWebServer));
        }

        /// <summary>
        /// 방에서 자원 획득 시작 결과
        /// </summary>
        void CallbackProduceResourceStartToWebServer(string wwwStr)
        {
            Debug.Log(wwwStr);
            WebResult webResult = JsonUtility.FromJson<WebResult>(wwwStr);

            if (webResult.resultCode == (int)WEB_RESULT.SUCCESS)
            {
                // A success reply's first entry must be the room data, since only responseData[0]
                // is read.
                UserRoomData userRoomData = JsonUtility.FromJson<UserRoomData>(webResult.responseData[0].data);

                roomManagerDictionary[userRoomData.id].gameRoomDataInfo.userRoomData.CopyUserRoomData(userRoomData);
                roomManagerDictionary[userRoomData.id].StartResourceProduction(); //방 생산 시작
            }
        }

        /// <summary>
        /// 방에서 일정 시간 지난 뒤 자원 획득
        /// res_produce_resource_end
        /// </summary>
        void RequestProduceResourceEndToWebServer(string roomId)
        {
            // Set here and cleared in the callback, which is the flag GetResources checks before
            // calling this method.
            GameData.isCheckWebMessage = true;

            //리워드 서버로 정보 보내기
            string _url = "/room/produceResource";

            System.Collections.Generic.List<WebParameter> parameterList = new System.Collections.Generic.List<WebParameter>();
            parameterList.Add(new WebParameter("cmd", "req_produce_resource_end"));
            parameterList.Add(new WebParameter("userId", GameData.userDataInfo.userData.id));
            parameterList.Add(new WebParameter("roomId", roomId));

            StartCoroutine(WebManager.Instance.RequestToWebServer(_url, parameterList, CallbackProduceResourceEndToWebServer));
        }

        /// <summary>
        /// 방에서 일정 시간 지난 뒤 자원 획득 결과
        /// </summary>
        void CallbackProduceResourceEndToWebServer(string wwwStr)
        {
            GameData.isCheckWebMessage = false;
            Debug.Log(wwwStr);
            WebResult webResult = JsonUtility.FromJson<WebResult>(wwwStr);

            if (webResult.resultCode == (int)WEB_RESULT.SUCCESS)
            {
                WebResponseData webResponseData = null;
                UserRoomData userRoomData = null;
                RewardResourceData rewardResourceData = null;

                int i = 0;
                var count = webResult.responseData.Count;
                for (i = 0; i < count; i++)
                {
                    webResponseData = webResult.responseData[i];

                    switch (webResponseData.type)
                    {
                        case "UserRoomData":
                            userRoomData = JsonUtility.FromJson<UserRoomData>(webResponseData.data);
                            break;
                        case "GetResourceData":
                            rewardResourceData = JsonUtility.FromJson<RewardResourceData>(webResponseData.data);
                            break;
                        default:
                            break;
                    }
                }

                // The reply must carry UserRoomData, since its id picks the room that marks its
                // production as collected.
                roomManagerDictionary[userRoomData.id].gameRoomDataInfo.userRoomData.CopyUserRoomData(userRoomData);
                roomManagerDictionary[userRoomData.id].GetResourceProducion();
                
                // Taken before the effect is placed so that both the effect and the flying
                // resource start from the room.
                Vector3 v = roomManagerDictionary[userRoomData.id].transform.position;
                string resourceType = string.Empty;

                // Only these two room ids update a total and set resourceType; any other id leaves
                // resourceType empty.
                if ("energyProduction".Equals(userRoomData.id))
                {
                    GameData.userDataInfo.userResourceData.energy = rewardResourceData.currentAmount; //유저 데이터 최신화
                    
                    resourceType = ROOM_PRODUCT_TYPE.ENERGY.ToString();
                    
                    // 에너지 이펙트
                    UIEffectManager.Instance.GetEffect("energyProductionClickEffect").transform.position = v;
                }
                else if ("coinProduction".Equals(userRoomData.id))
                {
                    GameData.userDataInfo.userResourceData.coin = rewardResourceData.currentAmount; //유저 데이터 최신화

                    resourceType = ROOM_PRODUCT_TYPE.COIN.ToString();
                    
                    // 코인 이펙트
                    UIEffectManager.Instance.GetEffect("coinProductionClickEffect").transform.position = v;
                }

                // The start point is moved half a unit up from the room before conversion.
                v.y += 0.5f;
                
                // 3D -> 2D로 변환
                v = mainCamera.WorldToScreenPoint(v);
                // World to screen through the scene camera, then screen to world through NGUI's UI
                // camera, gives the matching point in UI space for the top menu animation.
                v = UICamera.mainCamera.ScreenToWorldPoint(v);
                
                // The room's level is passed along with the point and type.
                TopMenuManager.Instance.GetResource(v, resourceType, roomManagerDictionary[userRoomData.id].gameRoomDataInfo.userRoomData.level);

                // Gem rewards are recorded after the animation call, from the same reward entry.
                if (rewardResourceData.resourceType.Equals(REWARD_TYPE.GEM.ToString()))
                {
                    GameData.userDataInfo.userResourceData.gem = rewardResourceData.currentAmount; //유저 데이터 최신화
                }
            }
        }
        #endregion

        #region for Produce Card

        //카드목록에서 생산할 카드를 선택한 후, 방에 생산요청
        public void RequestProduceCardStartToWebServer(string cardId, string roomId)
        {
            // Sets the busy flag until the production-start reply arrives.
            GameData.isCheckWebMessage = true;

            //리워드 서버로 정보 보내기
            string _url = "/room/produceCard";

            System.Collections.Generic.List<WebParameter> parameterList = new System.Collections.Generic.List<WebParameter>();
            parameterList.Add(new WebParameter("cmd", "req_produce_card_start"));
            parameterList.Add(new WebParameter("userId", GameData.userDataInfo.userData.id));
            parameterList.Add(new WebParameter("roomId", roomId));
            parameterList.Add(new WebParameter("cardId", cardId));

            StartCoroutine(WebManager.Instance.RequestToWebServer(_url, parameterList, CallbackProduceCardStartToWebServer));
        }

        //방에 생산요청 결과
        void CallbackProduceCardStartToWebServer(string wwwStr)
        {
            GameData.isCheckWebMessage = false;
            Debug.Log(wwwStr);
            WebResult webResult = JsonUtility.FromJson<WebResult>(wwwStr);

            if (webResult.resultCode == (int)WEB_RESULT.SUCCESS)
            {
                // Success replies must put the updated room data first in responseData.
                UserRoomData userRoomData = JsonUtility.FromJson<UserRoomData>(webResult.responseData[0].data);

                roomManagerDictionary[userRoomData.id].gameRoomDataInfo.userRoomData.CopyUserRoomData(userRoomData);
                roomManagerDictionary[userRoomData.id].ProductionStart();
                RoomCardPopupManager.Instance.StartProduction(); //팝업의 내용을 갱신
            }
            else
            {
                // Codes not listed here leave resultString empty, and the confirm popup still
                // opens with that empty text.
                string resultString = string.Empty;

                switch (webResult.resultCode)
                {
                    case (int)WEB_RESULT.SERVER_RESPONSE_ERROR:
                        resultString = NGUILocalization.GetValue("serverResponseError");
                        break;

                    case (int)WEB_RESULT.WRONG_REQUEST_DATA:
                    case (int)WEB_RESULT.SERVER_DATA_NOT_ENOUGH:
                    case (int)WEB_RESULT.WRONG_PERSONAL_TOKEN:
                        resultString = NGUILocalization.GetValue("serverRequestError");
                        break;

                    case (int)WEB_RESULT.PRODUCE_SLOT_FULL:
                        resultString = NGUILocalization.GetValue("productMaxNotice");
                        break;
                }

                // Every failure reply opens the confirm popup.
                var confirmPopupManager = PopupManager.Instance.OpenPopup("ConfirmPopup").GetComponent<ConfirmPopupManager>();
                confirmPopupManager.ShowConfirmPopup(resultString);
            }
        }

        /// <summary>
        /// 생산 성공
        /// 생산이 완료된 카드를 획득할 때 클라이언트에서 보냄
        /// res_produce_card_end
        /// </summary>
        public void RequestProduceCardEndToWebServer(string costType, UserRoomData userRoomData)
        {
            // The card id sent is the room's current productName, so the room data passed in must
            // be the one that is producing.
            GameData.isCheckWebMessage = true;

            //리워드 서버로 정보 보내기
            string _url = "/room/produceCard";

            System.Collections.Generic.List<WebParameter> parameterList = new System.Collections.Generic.List<WebParameter>();
            parameterList.Add(new WebParameter("cmd", "req_produce_card_end"));
            parameterList.Add(new WebParameter("userId", GameData.userDataInfo.userData.id));
            parameterList.Add(new WebParameter("roomId", userRoomData.id));
            parameterList.Add(new WebParameter("cardId", userRoomData.productName)); //cardId
            parameterList.Add(new WebParameter("costType", costType)); //costType N:젬으로 시간 경과, Y:젬으로 시간 단축

            StartCoroutine(WebManager.Instance.RequestToWebServer(_url, parameterList, CallbackProduceCardEndToWebServer));
        }

        /// <summary>
        /// 생산 성공
        /// 생산이 완료된 카드를 획득할 때 클라이언트에서 보냄 결과
        /// </summary>
        void CallbackProduceCardEndToWebServer(string wwwStr)
        {
            GameData.isCheckWebMessage = false;
            Debug.Log(wwwStr);
            WebResult webResult = JsonUtility.FromJson<WebResult>(wwwStr);

            if (webResult.resultCode == (int)WEB_RESULT.SUCCESS)
            {
                WebResponseData webResponseData = null;
                UserRoomData userRoomData = null;
                UserCardData userCardData = null;

                int i = 0;
                var count = webResult.responseData.Count;
                for (i = 0; i < count; i++)
                {
                    webResponseData = webResult.responseData[i];

                    switch (webResponseData.type)
                    {
                        case "UserRoomData":
                            userRoomData = JsonUtility.FromJson<UserRoomData>(webResponseData.data);
                            break;
                        case "UserCardData":
                            userCardData = JsonUtility.FromJson<UserCardData>(webResponseData.data);
                            break;
                        case "UseResourceData":
                            var rewardResourceData = JsonUtility.FromJson<RewardResourceData>(webResponseData.data);
                            break;
                        default:
                            break;
                    }
                }

                // Collecting a finished card clears the room's production through
                // CancelProduction, the same call used when production is cancelled.
                roomManagerDictionary[userRoomData.id].gameRoomDataInfo.userRoomData.CopyUserRoomData(userRoomData);
                roomManagerDictionary[userRoomData.id].CancelProduction();

                //카드 추가시키고
                var index = GameData.userDataInfo.userCardDataList.FindIndex((tempData) => {
                    return tempData.id.Equals(userCardData.id);
                });

                // The card list is keyed by card id: an owned card is replaced in place with the
                // returned data, and a new one is appended.
                if (index >= 0)
                {
                    GameData.userDataInfo.userCardDataList[index] = userCardData; //index가 -1만 아니면 카드 이미 보유하고 있기 떄문에 일단 넘어가고
                }
                else
                {
                    GameData.userDataInfo.userCardDataList.Add(userCardData);
                }
                // The popup gets the same card data that was just stored in the user's list.
                RoomCardPopupManager.Instance.GetComPletedCard(userCardData); //획득가능했던 카드 얻기
            }
            else
            {
                string resultString = string.Empty;

                switch (webResult.resultCode)
                {
                    case (int)WEB_RESULT.SERVER_RESPONSE_ERROR:
                        resultString = NGUILocalization.GetValue("serverResponseError");
                        break;
                    
                    case (int)WEB_RESULT.WRONG_REQUEST_DATA:
                    case (int)WEB_RESULT.SERVER_DATA_NOT_ENOUGH:
                        resultString = NGUILocalization.GetValue("serverRequestError");
                        break;
                }
                
                var confirmPopupManager = PopupManager.Instance.OpenPopup("ConfirmPopup").GetComponent<ConfirmPopupManager>();
                confirmPopupManager.ShowConfirmPopup(resultString);
            }
        }

        /// <summary>
        /// 카드 생산 시작을 취소
        /// 생산이 시작은 되었지만 취소할 때 클라이언트에서 보냄
        /// res_produce_card_cancel
        /// </summary>
        public void RequestProduceCardCancelToWebServer(UserRoomData userRoomData)
        {
            // Sends the room's current productName as the card whose production is cancelled.
            GameData.isCheckWebMessage = true;

            //리워드 서버로 정보 보내기
            string _url = "/room/produceCard";

            System.Collections.Generic.List<WebParameter> parameterList = new System.Collections.Generic.List<WebParameter>();
            parameterList.Add(new WebParameter("cmd", "req_produce_card_cancel"));
            parameterList.Add(new WebParameter("userId", GameData.userDataInfo.userData.id));
            parameterList.Add(new WebParameter("roomId", userRoomData.id));
            parameterList.Add(new WebParameter("cardId", userRoomData.productName)); //cardId

            StartCoroutine(WebManager.Instance.RequestToWebServer(_url, parameterList, CallbackProduceCardCancelToWebServer));
        }

        /// <summary>
        /// 카드 생산 취소 결과
        /// </summary>
        void CallbackProduceCardCancelToWebServer(string wwwStr)
        {
            GameData.isCheckWebMessage = false;
            Debug.Log(wwwStr);
            WebResult webResult = JsonUtility.FromJson<WebResult>(wwwStr);

            if (webResult.resultCode == (int)WEB_RESULT.SUCCESS)
            {
                // As with the start reply, the room data must be the first response entry.
                UserRoomData userRoomData = JsonUtility.FromJson<UserRoomData>(webResult.responseData[0].data);

                roomManagerDictionary[userRoomData.id].gameRoomDataInfo.userRoomData.CopyUserRoomData(userRoomData);
                roomManagerDictionary[userRoomData.id].CancelProduction();
                RoomCardPopupManager.Instance.CancelProduction(); //팝업의 진행 상황 취소
            }
            else
            {
                // Unlisted failure codes show the confirm popup with an empty message.
                string resultString = string.Empty;

                switch (webResult.resultCode)
                {
                    case (int)WEB_RESULT.SERVER_RESPONSE_ERROR:
                        resultString = NGUILocalization.GetValue("serverResponseError");
                        break;
                    
                    case (int)WEB_RESULT.WRONG_REQUEST_DATA:
                    case (int)WEB_RESULT.SERVER_DATA_NOT_ENOUGH:
                        resultString = NGUILocalization.GetValue("serverRequestError");
                        break;
                }
                
                var confirmPopupManager = PopupManager.Instance.OpenPopup("ConfirmPopup").GetComponent<ConfirmPopupManager>();
                confirmPopupManager.ShowConfirmPopup(resultString);
            }
        }
        #endregion

        #region for Buy Room

        //방 확장하기
        public void RequestEndBuildingRoomToWebServer(string roomId = "", string costType = "")
        {
            //roomID 있는지 확인
            if (string.IsNullOrEmpty(roomId))
            {
                // Empty arguments, including a call with both defaults, only log an error and send
                // nothing; costType must be exactly the GEM or COIN name.
                Debug.LogError("방 ID 없음! / Function = RequestEndBuildingRoomToWebServer");
                return;
            }
            
            //costType 있는지 확인
            if (string.IsNullOrEmpty(costType))
            {
                Debug.LogError("완료에 사용할 비용타입이 없음! / Function = RequestEndBuildingRoomToWebServer");
                return;
            }
            //costType이 있을때 Gem인지 coin인지 확인
            else if (!costType.Equals(REWARD_TYPE.GEM.ToString()) && !costType.Equals(REWARD_TYPE.COIN.ToString()))
            {
                Debug.LogError("비용타입이 잘못됨 / Function = RequestEndBuildingRoomToWebServer");
                return;
            }
            
            //리워드 서버로 정보 보내기
            string _url = "/room/buy";

            // Unlike the other requests, this one neither sets isCheckWebMessage nor clears it in
            // its callback.
            System.Collections.Generic.List<WebParameter> parameterList = new System.Collections.Generic.List<WebParameter>();
            parameterList.Add(new WebParameter("cmd", "req_user_buy_room_end"));
            parameterList.Add(new WebParameter("userId", GameData.userDataInfo.userData.id));
            parameterList.Add(new WebParameter("roomId", roomId));
            parameterList.Add(new WebParameter("costType", costType));

            StartCoroutine(WebManager.Instance.RequestToWebServer(_url, parameterList, CallbackEndBuildingRoomToWebServer));
        }
        
        //방 생설 완료
        void CallbackEndBuildingRoomToWebServer(string wwwStr)
        {
            // Handles the completion of building a room: success upgrades the room's data to
            // built, a shortage prompts the gem shop, other failures retry.
            Debug.Log(wwwStr);
            WebResult webResult = JsonUtility.FromJson<WebResult>(wwwStr);

            if (webResult.resultCode == (int)WEB_RESULT.SUCCESS)
            {
                RewardResourceData useResourceData = null;
                UserRoomData userRoomData = null;
                
                int i = 0;
                var count = webResult.responseData.Count;
                for (i = 0; i < count; i++)
                {
                    var webResponseData = webResult.responseData[i];

                    switch (webResponseData.type)
                    {
                        case "UseResourceData":
                            useResourceData = JsonUtility.FromJson<RewardResourceData>(webResponseData.data);
                            break;
                        case "UserRoomData":
                            userRoomData = JsonUtility.FromJson<UserRoomData>(webResponseData.data);
                            break;
                        default:
                            break;
                    }
                }
                // Only a gem payment updates a total here; a coin entry is parsed but not applied.
                if(useResourceData != null){
                    if (useResourceData.resourceType.Equals(REWARD_TYPE.GEM.ToString()))
                    {
                        GameData.userDataInfo.userResourceData.gem = useResourceData.currentAmount;
                        TopMenuManager.Instance.UseResource();
                    }
                }

                //방이 생성되었을때 실행
                if (userRoomData != null)
                {
                    // The user's room list is keyed by room id: an existing entry is updated in
                    // place, otherwise the returned data is appended.
                    int index = GameData.userDataInfo.userRoomDataList.FindIndex((tempData) =>
                    {
                        return tempData.id.Equals(userRoomData.id);
                    });
                    
                    if(index >= 0)
                    {
                        GameData.userDataInfo.userRoomDataList[index].CopyUserRoomData(userRoomData);
                    }
                    else
                    {
                        GameData.userDataInfo.userRoomDataList.Add(userRoomData);
                    }

                    // The room must already be registered through CreateShelterRoom or CreateRoom,
                    // or this indexer throws.
                    roomManagerDictionary[userRoomData.id].gameRoomDataInfo.userRoomData.CopyUserRoomData(userRoomData);
                    // itemStorage gets no cost data here; every other room takes the entry for its
                    // new level, so level 1 reads entry 0.
                    if (!"itemStorage".Equals(userRoomData.id))
                    {
                        roomManagerDictionary[userRoomData.id].gameRoomDataInfo.roomUpgradeCostData = GameData.roomUpgradeCostDataDictionary[userRoomData.id].roomUpgradeCostDataList[userRoomData.level - 1];
                    }
                    //건설중이던 방 건설완료로 최신화
                    roomManagerDictionary[userRoomData.id].RoomUpgradeEnd();
                    // The popup is refreshed only when one exists in the scene.
                    if (RoomInfoPopupManager.Instance != null)
                    {
                        //해당 방의 팝업이 띄워져있을 경우 팝업 버튼 최신화
                        RoomInfoPopupManager.Instance.UpgradeCompletedChangeRoomState(roomManagerDictionary[userRoomData.id]);
                    }
                    LobbyManager.Instance.SelectRoomLevelUpLabelChange();
                }
            }
            else if(webResult.resultCode == (int)WEB_RESULT.SERVER_DATA_NOT_ENOUGH)
            {
                var checkPopupManager = PopupManager.Instance.OpenPopup("CheckPopup").GetComponent<CheckPopupManager>();
                checkPopupManager.ShowCheckPopup("GEM", NGUILocalization.GetValue("DNHEG"), TopMenuManager.Instance.GoShopGem);
            }
            else
            {
                //서버와 클라이언트의 시간이 맞지 않을 때 딜레이가 남아있는 경우가 생기기 때문에 확인 후 다시 요청.
                //재요청해도 남은 시간이 나오지 않는다면 에러 (서버 응답 오류)
                string roomId = string.Empty;
                string costType = string.Empty;
                WebResponseData webResponseData = null;

                int i = 0;
                var count = webResult.responseData.Count;
                for (i = 0; i < count; i++)
                {
                    webResponseData = webResult.responseData[i];

                    switch (webResponseData.type)
                    {
                        case "RoomId":
                            roomId = webResponseData.data;
                            break;
                        case "CostType":
                            costType = webResponseData.data;
                            break;
                        default:
                            break;
                    }
                }

                // Retries with the room and cost type sent back in the failure reply, and repeats
                // while later failures still carry both; otherwise the failure is dropped
                // silently.
                if (!string.IsNullOrEmpty(roomId) && !string.IsNullOrEmpty(costType))
                {
                    RequestEndBuildingRoomToWebServer(roomId, costType);
                }
            }
        }
        #endregion
    }
}
