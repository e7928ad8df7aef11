/*
 * Runs the first tutorial as a step machine over a shared TalkManager. NextTalk switches on index
 * and shows lines from a StoryData list addressed by talkIndex. Some steps wait for the next
 * button. Others wait for a highlighted lobby button, a hidden button placed over a room, a
 * finished camera spring or a server reply, and each of these calls NextTalk again. While a UI
 * element is highlighted, it is moved under TalkManager's front transform and moved back to its
 * old parent afterwards. At the end, a tutorial progress record is sent to the server and merged
 * into GameData.
 */
using System;
using Spine.Unity;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace Renvanex
{
    public class Tutorial01 : MonoBehaviour
    {
        private static Tutorial01 instance;

        /// <summary>
        /// Creates a new GameObject holding this component on first use. Unity then runs Start,
        /// which shows the first line.
        /// </summary>
        public static Tutorial01 Instance
        {      
            get
            {
                if(instance == null)
                {
                    instance = new GameObject("tutorial01").AddComponent<Tutorial01>();

                    if (!instance)
                    {
                        Debug.Log("Tutorial01 찾을 수 없음");
                    }
                }

                return instance;
            }
        }
        
        private TalkManager talkManager;

        private StoryData tutorial01;

        private EventDelegate nextButton;
        private EventDelegate skipButton;

        /// <summary>
        /// index picks the NextTalk case. talkIndex picks the talkDataList entry. They advance
        /// together on plain steps and split at 21–26, where some clicks move only index.
        /// </summary>
        private int index; // 메서드 별 넘버링
        private int talkIndex; // data 별 넘버링

        /// <summary>
        /// Sasha's Spine illustration, parented under TalkManager and hidden on most steps.
        /// </summary>
        private SkeletonAnimation sasha;

        private NamePopup namePopup;

        /// <summary>
        /// beforeParent and uiObjectTransform hold the one element currently moved in front of the
        /// dialogue overlay, so a later step can put it back under its old parent.
        /// </summary>
        private Transform beforeParent;
        private Transform uiObjectTransform;
        /// <summary>
        /// Guide arrow, created in ShelterViewChange at step 8 and reused until TutorialEnd
        /// destroys it.
        /// </summary>
        private Transform arrow;

        private UISprite bgSprite;

        /// <summary>
        /// Reused at step 12 for the coinStorage room, so from then on it no longer holds
        /// coinProduction.
        /// </summary>
        private RoomManager coinProduction;

        /// <summary>
        /// Invisible button created at step 11 and placed over whatever the arrow points at. Each
        /// later step removes its one click handler and adds a new one, so exactly one handler
        /// stays on the list.
        /// </summary>
        private UIButton resourceButton;

        /// <summary>
        /// Counts attempts for the current request, up to maxTryCount, before it gives up and
        /// resets.
        /// </summary>
        private int requestTryCount = 0;
        private const int maxTryCount = 5;

        /// <summary>
        /// Before loading the text, it switches to the tutorial background, fetches Sasha, hooks
        /// NextTalk to the next button and hides the skip button.
        /// </summary>
        private void Start()
        {
            talkManager = TalkManager.Instance;
            
            TalkManager.Instance.background01.SetActive(false);
            TalkManager.Instance.background02.SetActive(true);

            sasha = IllustSpineMnager.Instance.GetIllustSpine(TalkManager.Instance.gameObject,"sasha",4001).GetComponent<SkeletonAnimation>();

            // Kept as a field so step 9 can remove the same delegate from the lobby change button.
            nextButton = new EventDelegate(NextTalk);
            talkManager.nextButton.onClick.Add(nextButton);
            talkManager.skipButton.onClick.Add(skipButton);

            talkManager.nextButton.gameObject.SetActive(true);
            talkManager.skipButton.gameObject.SetActive(false);
            
            
                LanguageScriptObject.Key_Language languageDic;
                string currentLanguage;

                // Only a Korean system language loads Korean text; every other language falls back
                // to English.
                switch (Application.systemLanguage)  // 기본 언어설정 한, 영 이외에는 영어
                {
                    case SystemLanguage.Korean:
                        currentLanguage = SystemLanguage.Korean.ToString();
                        break;
                    default:
                        currentLanguage = SystemLanguage.English.ToString();
                        break;
                }

                // Builds a resource path such as "Korean/Tutorial01" and hands its dictionary to
                // TalkManager before the first SetTalk needs it.
                languageDic = Resources.Load<LanguageScriptObject>(new StringBuilder(currentLanguage).Append("/Tutorial01").ToString()).languageDictionary;
                
                talkManager.Setting(languageDic);
            
            tutorial01 = Resources.Load(new StringBuilder("Story/Tutorial01-01").ToString()) as StoryData;

            // Shows entry 0; the increments below leave index and talkIndex at 1, so steps 1–5
            // reach the shared path at the end of NextTalk.
            talkManager.SetTalk(tutorial01.talkDataList[0],true);

            talkIndex++;
            index++;
        }

        /// <summary>
        /// Cases that return handle their own advancing. Cases that break, and any index with no
        /// case (1–5 and 29), fall through to the shared path at the end, which shows the next line
        /// with the button enabled and advances both counters.
        /// </summary>
        private void NextTalk()
        {
            switch (index)
            {
                // The line is shown with the button disabled, so the flow pauses until the name is
                // saved. The popup's confirm button starts the server request.
                case 6:    // 유저 이름 생성

                    talkManager.SetTalk(tutorial01.talkDataList[talkIndex],false);
                    talkIndex++;
                    index++;
                    
                    namePopup = NGUITools.AddChild(talkManager.gameObject, Resources.Load("Popup/NamePopup") as GameObject).GetComponent<NamePopup>();
                    namePopup.confirmButton.onClick.Add(new EventDelegate(SaveUserName));
                    sasha.gameObject.SetActive(false);
                    
                    return;
                
                case 7:
                    // Reached only from the name-save callback; after this, the shared path shows
                    // the next line.
                    namePopup.gameObject.SetActive(false);
                    Destroy(namePopup);
                    // next
                    break;
                
                // Moves the lobby change button in front and makes its click call NextTalk. The
                // dialogue's own next button stays disabled until then.
                case 8:

                    talkManager.SetTalk(tutorial01.talkDataList[talkIndex],false);
                    talkIndex++;
                    index++;
                    
                    ShelterViewChange();
                    
                    return;
                
                case 9:
                    // Reached from the change button click. The delegate is removed so later
                    // clicks on that button no longer drive the tutorial.
                    LobbyManager.Instance.changeButton.onClick.Remove(nextButton);
                    arrow.gameObject.SetActive(false);
                    
                    uiObjectTransform.gameObject.SetActive(false);
                    uiObjectTransform.SetParent(beforeParent);
                    uiObjectTransform.gameObject.SetActive(true);
                    
                    // bgSprite is first fetched here; steps 15 to 30 and TutorialEnd change its
                    // color without fetching it again.
                    bgSprite = talkManager.bgTrnasform.GetComponent<UISprite>();
                    bgSprite.color = CommonUtility.HexToColor("00000001");
                    
                    var ShelterViewChangeCameraPos = ShelterCamera.Instance.transform.localPosition;
                    ShelterViewChangeCameraPos.y = 1;
                    ShelterCamera.Instance.transform.localPosition = ShelterViewChangeCameraPos;
                    
                   // next
                    break;

                case 10: // cameraMove 01
                    
                    // Selects the coin production room and points the arrow at a spot 0.3 units
                    // above it.
                    coinProduction = ShelterManager.Instance.roomManagerDictionary["coinProduction"].GetComponent<RoomManager>();
                    ShelterCamera.Instance.TutorialSelectRoom(coinProduction);
                    
                    var arrowTransformPos = coinProduction.transform.position;
                    arrowTransformPos.y += 0.3f;
                        
                    // Converts the world point to screen space through the main camera, then to
                    // the NGUI camera's world space, and zeroes z so the arrow lies in the UI
                    // plane.
                    arrowTransformPos = Camera.main.WorldToScreenPoint(arrowTransformPos);
                    arrowTransformPos = UICamera.mainCamera.ScreenToWorldPoint(arrowTransformPos);
                    arrowTransformPos.z = 0; 

                    arrow.position = arrowTransformPos;
                    arrow.eulerAngles = new Vector3(0, 0, 0);
                    arrow.gameObject.SetActive(true);
                        
                    // The arrow's bobbing tween is switched off until step 11.
                    arrow.GetComponentInChildren<TweenPosition>().enabled = false;
                        
                    talkManager.SetTalk(tutorial01.talkDataList[talkIndex],true);
                    talkIndex++;
                    index++;
                    
                    sasha.gameObject.SetActive(false);
                    
                    return;
                
                // Nothing is advanced here: the line is shown without a button, and only a click
                // on the invisible button collecting coinProduction's resources moves both
                // counters on to step 12.
                case 11:
                    arrow.GetComponentInChildren<TweenPosition>().enabled = true;
                    var arrowCheckPos = arrow.position;
                    arrowCheckPos.y -= 0.1f;

                    arrow.position = arrowCheckPos;
                    
                    // The button is placed where the arrow now sits, 0.1 units below its step 10
                    // position.
                    resourceButton = NGUITools.AddChild(talkManager.gameObject, Resources.Load("UI/EmptyButton") as GameObject).GetComponent<UIButton>();
                    resourceButton.transform.position = arrowCheckPos;
                    resourceButton.onClick.Add(new EventDelegate(() =>
                    {
                        if (SoundManager.Instance != null)
                        {
                            SoundManager.Instance.EffectSoundPlay("Button");
                        }
                    
                        ShelterManager.Instance.GetResources(coinProduction);
                    
                        talkIndex++;
                        index++;
                        NextTalk();
                        resourceButton.gameObject.SetActive(false);
                    }));

                    talkManager.SetTalk(tutorial01.talkDataList[talkIndex],false);
                    sasha.gameObject.SetActive(false);
                    return;
                
                case 12: // cameraMove 02
                    
                    // Same as step 10, but for the coinStorage room. The arrow is already active
                    // from step 10, so it is only moved.
                    coinProduction = ShelterManager.Instance.roomManagerDictionary["coinStorage"].GetComponent<RoomManager>();
                    ShelterCamera.Instance.TutorialSelectRoom(coinProduction);
                    
                    var arrowTransformPos2 = coinProduction.transform.position;
                    arrowTransformPos2.y += 0.3f;
                        
                    arrowTransformPos2 = Camera.main.WorldToScreenPoint(arrowTransformPos2);
                    arrowTransformPos2 = UICamera.mainCamera.ScreenToWorldPoint(arrowTransformPos2);
                    arrowTransformPos2.z = 0; 

                    arrow.position = arrowTransformPos2;
                    arrow.eulerAngles = new Vector3(0, 0, 0);
                        
                    arrow.GetComponentInChildren<TweenPosition>().enabled = false;
                        
                    talkManager.SetTalk(tutorial01.talkDataList[talkIndex],true);
                    talkIndex++;
                    index++;
                    
                    sasha.gameObject.SetActive(false);
                    
                    return;
                
                
                case 13: // next 
                
                    talkManager.SetTalk(tutorial01.talkDataList[talkIndex],true);
                    talkIndex++;
                    index++;
                    
                    sasha.gameObject.SetActive(false);
                    
                    return;
                
                
                case 14: // resource 생산량 올림  코인 생산량 올림
                    
                    talkManager.SetTalk(tutorial01.talkDataList[talkIndex],true);
                    talkIndex++;
                    index++;

                    sasha.gameObject.SetActive(false);

                    return;
                
                
                // Dims the background and moves the top background sprite in front, with the arrow
                // rotated 180 degrees beside it. The break lets the shared path show the next
                // line.
                case 15: // next // 영역 터치:메일 확인

                    GameData.isCheckWebMessage = true;
                    bgSprite.color = CommonUtility.HexToColor("000000B4");
                    // Found by object name, so renaming that object in the scene makes Find return
                    // null here.
                    uiObjectTransform = GameObject.Find("Sprite_TopBackground").transform;
                    beforeParent = uiObjectTransform.parent;
                    
                    uiObjectTransform.gameObject.SetActive(false);
                    uiObjectTransform.SetParent(talkManager.frontTransform);
                    uiObjectTransform.gameObject.SetActive(true);

                    var arrowCheckPos2 = uiObjectTransform.position;
                    arrowCheckPos2.y -= 0.13f;
                    arrowCheckPos2.x -= 0.9f;
                    
                    arrow.position = arrowCheckPos2;
                    arrow.eulerAngles = new Vector3(0, 0, 180);
                    arrow.gameObject.SetActive(true);

                    ShelterCamera.Instance.TouchEmptySpace();
                    
                    break;
                
                
                case 16: // 우편함
                    
                    // Puts the top background sprite back under its saved parent and hides the
                    // arrow.
                    GameData.isCheckWebMessage = false;

                    uiObjectTransform.gameObject.SetActive(false);
                    uiObjectTransform.SetParent(beforeParent);
                    uiObjectTransform.gameObject.SetActive(true);
                    
                    arrow.gameObject.SetActive(false);

                    break;

                
                case 17: // next , shelterCamera 내리기 카메라 무브 03
                    
                    // Springs the shelter camera to y -0.9; EndCameraMove places the arrow and
                    // button once the camera settles.
                    bgSprite.color = CommonUtility.HexToColor("00000001");

                    var targetCameraPos = ShelterCamera.Instance.transform.localPosition;
                    
                    targetCameraPos.y = -0.9f;
                    
                    // z is rounded so the spring target keeps the camera's depth on a whole value.
                    targetCameraPos.z = Mathf.Round(targetCameraPos.z);

                    SpringPanel panel = (SpringPanel.Begin(ShelterCamera.Instance.gameObject, targetCameraPos, 10f, 0.5f));
                    panel.onFinished = EndCameraMove;
                    
                    talkManager.SetTalk(tutorial01.talkDataList[talkIndex],false);
                    talkIndex++;
                    index++;
                    
                    sasha.gameObject.SetActive(false);
                    
                    return;


                case 18: // next
                    
                    arrow.gameObject.SetActive(false);
                    
                    talkManager.SetTalk(tutorial01.talkDataList[talkIndex], true);
                    talkIndex++;
                    index++;
                    
                    sasha.gameObject.SetActive(false);
                    
                    return;

                
                case 19: // next

                    talkManager.SetTalk(tutorial01.talkDataList[talkIndex], true);
                    talkIndex++;
                    index++;
                    
                    sasha.gameObject.SetActive(false);
                    
                    return;
                
                
                case 20: // next
                    
                    talkManager.SetTalk(tutorial01.talkDataList[talkIndex], true);
                    talkIndex++;
                    index++;
                    
                    sasha.gameObject.SetActive(false);
                    
                    return;
                
                
                // Highlights build button 0 and moves the arrow and the invisible button to the
                // front layer under it. talkIndex is not advanced; the click handler moves only
                // index.
                case 21: // 입장권 건설 룸 버튼 to 전력 생산시설 건설 작업 이벤트

                    GameData.isCheckWebMessage = true;
                    
                    bgSprite.color = CommonUtility.HexToColor("000000B4");
                    uiObjectTransform = RoomBuildManager.Instance.GetUIButton(0);
                    beforeParent = uiObjectTransform.parent;
                    
                    uiObjectTransform.gameObject.SetActive(false);
                    uiObjectTransform.SetParent(talkManager.frontTransform);
                    uiObjectTransform.gameObject.SetActive(true);

                    var energyArrow = uiObjectTransform.position;
                    energyArrow.y -= 0.5f;
                    
                    arrow.position = energyArrow;
                    arrow.eulerAngles = new Vector3(0, 0, 0);
                    
                    
                    // Reparenting the arrow to the front transform keeps it visible above the
                    // dimmed overlay that now covers the build popup.
                    arrow.gameObject.SetActive(false);
                    arrow.SetParent(talkManager.frontTransform);
                    arrow.gameObject.SetActive(true);

                    resourceButton.transform.position = energyArrow;
                    
                    
                    resourceButton.gameObject.SetActive(false);
                    
                    resourceButton.transform.SetParent(talkManager.frontTransform);
                    resourceButton.gameObject.SetActive(true);


                    // Drops the handler added by the previous step, so a click cannot still run
                    // the old action.
                    resourceButton.onClick.RemoveAt(0);
                    
                    resourceButton.onClick.Add(new EventDelegate(() =>
                    {
                        if (SoundManager.Instance != null)
                        {
                            SoundManager.Instance.EffectSoundPlay("Button");
                        }
                        
                        uiObjectTransform.gameObject.SetActive(false);
                        uiObjectTransform.SetParent(beforeParent);
                        uiObjectTransform.gameObject.SetActive(true);
                        
                        resourceButton.gameObject.SetActive(false);
                        
                        // Only index moves, so step 22 runs next while talkIndex still points past
                        // the line shown at step 21.
                        index++;
                        
                        var routine = ShelterManager.Instance.roomManagerDictionary["energyStorage"];
                        routine.gameObject.SetActive(true);
                        
                        
                        NextTalk();
                        

                    }));
                    
                    talkManager.SetTalk(tutorial01.talkDataList[talkIndex], false);
                    sasha.gameObject.SetActive(false);
                    
                    return;

                
                case 22:  // 전력 생산시설 버튼 비활성 , 전력 생산시설 버튼 활성 
                    // Moves the highlight to build button 1. The handler swap happens at step 23,
                    // after a 0.1 s Invoke.
                    uiObjectTransform = RoomBuildManager.Instance.GetUIButton(1);
                    beforeParent = uiObjectTransform.parent;
                    
                    uiObjectTransform.gameObject.SetActive(false);
                    uiObjectTransform.SetParent(talkManager.frontTransform);
                    uiObjectTransform.gameObject.SetActive(true);

                    var energyArrow2 = uiObjectTransform.position;
                    energyArrow2.y -= 0.5f;
                    
                    arrow.position = energyArrow2;
                    arrow.eulerAngles = new Vector3(0, 0, 0);
                    
                    arrow.gameObject.SetActive(false);
                    arrow.SetParent(talkManager.frontTransform);
                    arrow.gameObject.SetActive(true);

                    resourceButton.transform.position = energyArrow2;
                    resourceButton.gameObject.SetActive(false);
                    resourceButton.transform.SetParent(talkManager.frontTransform);
                    resourceButton.gameObject.SetActive(true);
                  
                    index++; 
                    Invoke(nameof(NextTalk),0.1f);
                    
                    return;


                case 23: // 전력 생신시설 건설
                    
                    // The click activates the energy production room and hides both build panels.
                    // It then moves index and talkIndex on to step 24.
                    resourceButton.onClick.RemoveAt(0);
                    resourceButton.onClick.Add(new EventDelegate(() =>
                    {
                        if (SoundManager.Instance != null)
                        {
                            SoundManager.Instance.EffectSoundPlay("Button");
                        }
                        
                        var routine = ShelterManager.Instance.roomManagerDictionary["energyProduction"];
                        routine.gameObject.SetActive(true);
                        
                        RoomBuildManager.Instance.HidePanel(0);
                        RoomBuildManager.Instance.HidePanel(1);
                        
                        resourceButton.gameObject.SetActive(false);

                        index++;
                        talkIndex++;
                        NextTalk();
                    }));
                    
                    return;

                
                case 24: // 카메라 이동 04 , 힐러 룸 (입장권 다음꺼 ), next
                    // Springs the camera down to y -2.5 and closes the build popup. EndCameraMove
                    // fires again once the spring settles, and its button click leads to step 25.
                    bgSprite.color = CommonUtility.HexToColor("00000001");
                    arrow.gameObject.SetActive(false);

                    var targetCameraPos2 = ShelterCamera.Instance.transform.localPosition;
                    
                    targetCameraPos2.y = -2.5f;
                    
                    targetCameraPos2.z = Mathf.Round(targetCameraPos2.z);

                    SpringPanel panel2 = (SpringPanel.Begin(ShelterCamera.Instance.gameObject, targetCameraPos2, 10f, 0.5f));
                    panel2.onFinished = EndCameraMove;
                    
                    ShelterManager.Instance.SetAddRommPos(4); // 수평 배치

                    GameData.isCheckWebMessage = false;
                    PopupManager.Instance.ClosePopup();
                    
                    talkManager.SetTalk(tutorial01.talkDataList[talkIndex], false);
                    talkIndex++;
                    index++;
                    
                    sasha.gameObject.SetActive(false);
                    
                    return;

                // Sets isCheckWebMessage, then after 0.1 s runs step 26 without showing a line.
                case 25: // next , 카메라 고정
                    index++;

                    GameData.isCheckWebMessage = true;
                    
                    Invoke(nameof(NextTalk),0.1f);
                    
                    return;

                
                // Highlights build button 2; its click activates the itemStorage room and calls
                // NextTalk with index 27.
                case 26: // 입장권 건설 버튼 안내 후 숙소 건설 유도
                    bgSprite.color = CommonUtility.HexToColor("000000B4");
                    
                    uiObjectTransform = RoomBuildManager.Instance.GetUIButton(2);
                    beforeParent = uiObjectTransform.parent;
                    
                    uiObjectTransform.gameObject.SetActive(false);
                    uiObjectTransform.SetParent(talkManager.frontTransform);
                    uiObjectTransform.gameObject.SetActive(true);

                    var energyArrow3 = uiObjectTransform.position;
                    energyArrow3.y -= 0.5f;
                    
                    arrow.position = energyArrow3;
                    arrow.eulerAngles = new Vector3(0, 0, 0);
                    
                    arrow.gameObject.SetActive(false);
                    arrow.SetParent(talkManager.frontTransform);
                    arrow.gameObject.SetActive(true);

                    resourceButton.transform.position = energyArrow3;
                    resourceButton.gameObject.SetActive(false);
                    resourceButton.transform.SetParent(talkManager.frontTransform);
                    resourceButton.gameObject.SetActive(true);
                    
                    resourceButton.onClick.RemoveAt(0);
                    
                    resourceButton.onClick.Add(new EventDelegate(() =>
                    {
                        if (SoundManager.Instance != null)
                        {
                            SoundManager.Instance.EffectSoundPlay("Button");
                        }
                        
                      index++;
                      var routine = ShelterManager.Instance.roomManagerDictionary["itemStorage"];
                      routine.gameObject.SetActive(true);
                      
                      resourceButton.gameObject.SetActive(false);
                      
                      NextTalk();
                      
                    }));
                    
                    return;

                
                // Tidies the build UI, closes the popup and shows Sasha again. The break lets the
                // shared path show the next line.
                case 27: // 숙소 베치
                    arrow.gameObject.SetActive(false);
                    RoomBuildManager.Instance.ResetScrollPosition();
                    RoomBuildManager.Instance.HidePanel(2);
                    ShelterManager.Instance.SetAddRommPos(5);
                    
                    GameData.isCheckWebMessage = false;
                    PopupManager.Instance.ClosePopup();
                    
                    sasha.gameObject.SetActive(true);
                    
                    break;

                // Shows the warning object; TutorialEnd hides it again.
                case 28: // next , 위험 시뮬레이션 설명
                    TalkManager.Instance.warningObject.SetActive(true);
                    break;

                // The last step. Clearing onFinished keeps EndCameraMove from placing the arrow
                // and button again after they are destroyed.
                case 30: // 쉘터 뷰 복귀
                    
                    var targetCameraPos3 = ShelterCamera.Instance.transform.localPosition;
                    
                    targetCameraPos3.y = -0.9f;
                    
                    targetCameraPos3.z = Mathf.Round(targetCameraPos3.z);

                    SpringPanel panel3 = (SpringPanel.Begin(ShelterCamera.Instance.gameObject, targetCameraPos3, 10f, 0.5f));
                    panel3.onFinished = null;
                    
                    TutorialEnd();

                    return;


            }

            // Shared path for steps that break or have no case: the line is shown with the next
            // button enabled.
            talkManager.SetTalk(tutorial01.talkDataList[talkIndex],true);
            talkIndex++;
            index++;
        }

        // 카메라 무브 시
        private void EndCameraMove()
        {
            // Runs when a camera spring finishes. It points the arrow and the invisible button at
            // the room slot from ShelterManager.addRoomTransform, and the button's click opens the
            // room build popup in tutorial mode and calls NextTalk.
            var arrowCheckPos = ShelterManager.Instance.addRoomTransform.position;
            arrowCheckPos.y += 0.3f;

            arrowCheckPos = Camera.main.WorldToScreenPoint(arrowCheckPos);
            arrowCheckPos = UICamera.mainCamera.ScreenToWorldPoint(arrowCheckPos);
            arrowCheckPos.z = 0; 

            arrow.position = arrowCheckPos;
            arrow.eulerAngles = new Vector3(0, 0, 0);
            arrow.gameObject.SetActive(true);
            
            arrow.GetComponentInChildren<TweenPosition>().enabled = true;
            
            resourceButton.transform.position = arrowCheckPos;
            
            resourceButton.gameObject.SetActive(true);
                    
            resourceButton.onClick.RemoveAt(0);
            resourceButton.onClick.Add(new EventDelegate(() =>
            {
                if (SoundManager.Instance != null)
                {
                    SoundManager.Instance.EffectSoundPlay("Button");
                }
                
                PopupManager.Instance.OpenPopup("RoomBuildManager").GetComponent<RoomBuildManager>().TutorialPopupSetting();
                NextTalk();
                resourceButton.gameObject.SetActive(false);
            }));
            
        }
        
        /// <summary>
        /// Destroys the arrow and the button, and parks Sasha hidden under the lobby. It then hides
        /// the dialogue and sends the progress request.
        /// </summary>
        private void TutorialEnd()
        {
            if (arrow != null)
            {
                Destroy(arrow.gameObject);
            }

            if (resourceButton != null)
            {
                Destroy(resourceButton.gameObject);
            }

            // Moving Sasha under LobbyManager keeps the illustration alive after the dialogue
            // object is hidden.
            sasha.transform.SetParent(LobbyManager.Instance.transform);
            sasha.gameObject.SetActive(false);


            sasha.GetComponent<IllustSpine>().SettingIllustSpine(3001);
            
            sasha.gameObject.SetActive(false);
            
            bgSprite.color = CommonUtility.HexToColor("000000B4");
            talkManager.gameObject.SetActive(false);

            TalkManager.Instance.warningObject.SetActive(false);
            
            RequestSaveTutorialProgressToWebServer();
        }

        // 전투 버튼 클릭
        private void ShelterViewChange() // 전투 버튼 클릭
        {
            // Highlights the lobby change button, makes its click call NextTalk and creates the
            // arrow rotated 90 degrees at the button's local position.
            uiObjectTransform = LobbyManager.Instance.changeButton.transform;
            beforeParent = uiObjectTransform.parent;
            
            uiObjectTransform.gameObject.SetActive(false);
            uiObjectTransform.SetParent(talkManager.frontTransform);
            uiObjectTransform.gameObject.SetActive(true);
            
            LobbyManager.Instance.changeButton.onClick.Add(nextButton);

            arrow = NGUITools.AddChild(talkManager.gameObject, Resources.Load("UI/Arrow") as GameObject).transform;
            arrow.eulerAngles = new Vector3(0, 0, 90);
            arrow.localPosition = uiObjectTransform.localPosition;
        }

        /// <summary>
        /// Clearing the static field makes the next Instance read build a new tutorial object.
        /// </summary>
        private void EndTutorial()
        {
            instance = null;
            Destroy(this.gameObject);
        }

        // 유저 이름 생성
        private void SaveUserName() // 유저 이름 생성 버튼
        {
            // Starting at zero gives each press of the confirm button its full set of attempts.
            Debug.Log("유저 이름 저장 " + namePopup.nameInput.value);
            requestTryCount = 0;
            RequestChangeUserNameToWebServer();
        }

        /// <summary>
        /// Continues from step 7, which closes the name popup.
        /// </summary>
        private void NameSaveToNext()
        {
            NextTalk();
        }
        
        // 유저 이름 폅집 요청
        private void RequestChangeUserNameToWebServer()
        {
            // Sends the name typed in the popup. At most maxTryCount attempts are made, so with a
            // limit of 5 the sixth call sends nothing and only resets the counter.
            GameData.isCheckWebMessage = true;
            if (requestTryCount < maxTryCount)
            {
                requestTryCount++;

                var serverURL = "/account/userManage";

                var webParameterList = new List<WebParameter>();
                webParameterList.Add(new WebParameter("cmd", "req_change_user_name"));
                webParameterList.Add(new WebParameter("userId", GameData.userDataInfo.userData.id));
                webParameterList.Add(new WebParameter("changeUserName", namePopup.nameInput.value));

                StartCoroutine(WebManager.Instance.RequestToWebServer(serverURL, webParameterList, CallbackChangeUserNameToWebServer));
            }
            else
            {
                requestTryCount = 0;
            }
        }

        /// <summary>
        /// Parses the reply as a WebResult. On success it replaces the cached user data and resumes
        /// the tutorial.
        /// </summary>
        private void CallbackChangeUserNameToWebServer(string wwwStr)
        {
            // 메세지 팝업 띄우는걸 중지
            GameData.isCheckWebMessage = false;
            
            Debug.Log(wwwStr);
            var result = JsonUtility.FromJson<WebResult>(wwwStr);
            if (result.resultCode == (int)RESULT_CODE.RESULT_SUCCESS)
            {
                var userData = JsonUtility.FromJson<UserData>(result.responseData[0].data);
                GameData.userDataInfo.userData = userData;

                LobbyManager.Instance.SettingUserInfo();
                
                NameSaveToNext();
            }
            else if (result.resultCode == (int)RESULT_CODE.RESULT_FAIL_DB)
            {
                // A database failure sends the request again, using the next attempt.
                RequestChangeUserNameToWebServer();
            }
            else if (result.resultCode == (int)RESULT_CODE.INVALID_PARAMETER)
            {
                
            }
            else if (result.resultCode == (int)RESULT_CODE.DUPLICATE_USER_NAME)
            {
                // A duplicate name keeps the popup open with a message, so the user can type
                // another name and confirm again.
                namePopup.guideLabel.text = NGUILocalization.GetValue("duplicateName");
            }
        }
        
        // 튜토리얼 진행 상황 요청
        private void RequestSaveTutorialProgressToWebServer()
        {
            // Shares requestTryCount with the name request and is not reset before this call, so
            // attempts left over from the name request count toward the same limit.
            if (requestTryCount < maxTryCount)
            {
                GameData.isCheckWebMessage = true;
                requestTryCount++;

                var serverURL = "/account/userTutorial";

                var webParameterList = new List<WebParameter>();
                webParameterList.Add(new WebParameter("cmd", "req_save_tutorial_progress"));
                webParameterList.Add(new WebParameter("userId", GameData.userDataInfo.userData.id));
                webParameterList.Add(new WebParameter("tutorialId", "Tutorial01"));

                StartCoroutine(WebManager.Instance.RequestToWebServer(serverURL, webParameterList, CallbackSaveTutorialProgressToWebServer));
            }
            else
            {
                requestTryCount = 0;
            }
        }
        
        /// <summary>
        /// Any result other than success sends the request again until the attempt limit is
        /// reached.
        /// </summary>
        private void CallbackSaveTutorialProgressToWebServer(string wwwStr)
        {
            GameData.isCheckWebMessage = false;
            
            Debug.Log(wwwStr);
            var result = JsonUtility.FromJson<WebResult>(wwwStr);
            if (result.resultCode == (int)RESULT_CODE.RESULT_SUCCESS)
            {
                var userTutorialData = JsonUtility.FromJson<UserTutorialData>(result.responseData[0].data);

                var findIndex = -1;
                // Looks for an existing record with the same tutorialId, so the list never holds
                // two records for one tutorial.
                findIndex = GameData.userDataInfo.userTutorialDataList.FindIndex(tempData => tempData.tutorialId.Equals(userTutorialData.tutorialId));

                if (findIndex < 0)
                {
                    GameData.userDataInfo.userTutorialDataList.Add(userTutorialData);
                    // New records are inserted and the list is kept ordered by tutorialId. Only
                    // this branch destroys the tutorial object.
                    GameData.userDataInfo.userTutorialDataList.Sort((data1, data2) => data1.tutorialId.CompareTo(data2.tutorialId));
                    Destroy(gameObject);
                }
                else
                {
                    GameData.userDataInfo.userTutorialDataList[findIndex] = userTutorialData;
                }
                
            }
            else
            {
                RequestSaveTutorialProgressToWebServer();
            }
        }
    }
}
