/*
 * Runs the lobby scene: it switches between the lobby view (character illustration and side menus)
 * and the shelter view rendered by ShelterCamera, and it wires every menu button. Start restores
 * the view saved in PlayerPrefs under "LobbyViewIndex", fills in the user info and registers the
 * click handlers. ChangeView later flips the view with a fade coroutine and saves the new index.
 * Room selection goes through ShowRoomButtonUI, which stores selectRoom for the room-info and card
 * buttons to use. The main character is shown either as a Spine skeleton or as a texture, and
 * ShowUI, HideUI and the talk methods all check which of the two is in use.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text;
using Spine.Unity;
using UnityEngine;

namespace Renvanex
{
/// <summary>
/// 로비매니저
/// </summary>
    public class LobbyManager : MonoBehaviour
    {
        /// <summary>
        /// Cached scene instance that the Instance getter fills lazily.
        /// </summary>
        private static LobbyManager instance;

        /// <summary>
        /// Global access point. It searches the scene only while the cache is empty or refers to a
        /// destroyed object.
        /// </summary>
        public static LobbyManager Instance
        {
            // Unity's overloaded bool conversion treats a destroyed component as false, so a stale
            // reference also triggers a new search.
            get
            {
                //instance가 null인 경우
                if (!instance)
                {
                    // Object 형식의 LobbyManager를 찾은뒤 instance에 추가
                    instance = FindObjectOfType(typeof(LobbyManager)) as LobbyManager;

                    // 그래도 instance가 없을 경우
                    if (!instance)
                    {
                        // Nothing is thrown here: when no LobbyManager exists the getter logs and
                        // returns null, so callers get null.
                        Debug.Log("LobbyManager 찾을 수 없음");
                    }
                }
                // Later calls return the cached reference without searching the scene again.
                return instance;
            }
        }

        /// <summary>
        /// BG
        /// </summary>
        public GameObject backgroundObject;

        /// <summary>
        /// topObject
        /// </summary>
        public GameObject topObject;

        /// <summary>
        /// 공지사항 버튼 UI
        /// </summary>
        public LobbyButton noticeButton;

        /// <summary>
        /// 이벤트 버튼 UI 
        /// </summary>
        public LobbyButton eventButton;

        /// <summary>
        /// 우편 버튼 UI
        /// </summary>
        public LobbyButton postButton;
        
        /// <summary>
        /// 친구 버튼 UI
        /// </summary>
        public LobbyButton friendButton;

        /// <summary>
        /// 상점 버튼
        /// </summary>
        public UIButton shopButton;

        /// <summary>
        /// 설정 버튼
        /// </summary>
        public UIButton settingButton;

        /// <summary>
        /// 랭킹 버튼
        /// </summary>
        public UIButton rankingButton;
        
        /// <summary>
        /// 이미션 버튼 UI
        /// </summary>
        public LobbyButton missionButton;
        
        /// <summary>
        /// 가방 버튼 UI
        /// </summary>
        public LobbyButton inventoryButton;

        /// <summary>
        /// 조기경보 버튼 UI
        /// </summary>
        public UIButton fightButton;

        /// <summary>
        /// 좌측 UI
        /// </summary>
        public GameObject leftUIGameObject;
        /// <summary>
        /// 우측 UI
        /// </summary>
        public GameObject rightUIGameObject;
        /// <summary>
        /// 세이브 메인 캐릭터 정보
        /// </summary>
        [HideInInspector]
        public string mainIllustSpineName;
        /// <summary>
        /// 말풍선 애니메이션
        /// </summary>
        public TweenPosition talkTween;
        /// <summary>
        /// 캐릭터 이름 레이블
        /// </summary>
        public UILabel characterNameLabel;
        /// <summary>
        /// 캐릭터 대사 레이블
        /// </summary>
        public UILabel chatacterTalk;
        /// <summary>
        /// 캐릭터 터치 버튼
        /// </summary>
        public UIButton illustButton;
        /// <summary>
        /// 캐릭터 스파인
        /// </summary>
        [HideInInspector]
        public SkeletonAnimation illustSpine;
        /// <summary>
        /// 캐릭터 텍스쳐
        /// </summary>
        public UITexture illustTexture;
        /// <summary>
        /// 전환 버튼
        /// </summary>
        public UIButton changeButton;

        /// <summary>
        /// 사용자 이름 레이블
        /// </summary>
        public UILabel userNameLabel;
        /// <summary>
        /// 클랜명 레이블
        /// </summary>
        public UILabel clanNameLabel;
        /// <summary>
        /// 사용자 레벨 레이블
        /// </summary>
        public UILabel userLevelLabel;
        /// <summary>
        /// 사용자 레벨 게이지
        /// </summary>
        public UISprite userLevelSprite;


        /// <summary>
        /// 방 이름 레이블
        /// </summary>
        public UILabel roomNameLabel;
        
        /// <summary>
        /// 방 버튼 애니메이션
        /// </summary>
        public TweenPosition roomButtonTweenPosition;
        
        /// <summary>
        /// 방 버튼 길이에 따른 그리드
        /// </summary>
        public UIGrid roomButtonGrid;
        
        /// <summary>
        /// 카드 팝업 버튼
        /// </summary>
        public UIButton cardPopupButton;
        
        /// <summary>
        /// 방 상태에 따른 기능 스프라이트
        /// </summary>
        public UISprite roomFunction;

        /// <summary>
        /// 방 정보 팝업 버튼
        /// </summary>
        public UIButton roomInfoPopupButton;

        /// <summary>
        /// 선택된 방
        /// </summary>
        private RoomManager selectRoom;

        /// <summary>
        /// 화면 전환 트위인
        /// </summary>
        public TweenAlpha tweenAlpha;

        /// <summary>
        /// 진행 중인 화면 전환 코루틴
        /// </summary>
        private IEnumerator change;

        /// <summary>
        /// 이전 애니메이션 번호
        /// </summary>
        private int beforeAnimationIndex;

        /// <summary>
        /// 쉘터 화면 여부
        /// </summary>
        private bool isShelter;

        /// <summary>
        /// 전환 버튼 스프라이트
        /// </summary>
        public UISprite changeButtonSprite;

        /// <summary>
        /// 로비 모든 요소 보이기
        /// </summary>
        public void ShowUI()
        {
            // The switch button's sprite shows where it leads next, so the lobby view shows the
            // shelter icon; MakePixelPerfect resizes the sprite to its new image.
            changeButtonSprite.spriteName = "transition_shelter";
            changeButtonSprite.MakePixelPerfect();
            roomButtonGrid.transform.parent.gameObject.SetActive(false);
            
            // 배경 오브젝트 on
            backgroundObject.SetActive(true);
            illustButton.gameObject.SetActive(true);

            // The Spine object is used only while it exists and its name matches the saved
            // character name; otherwise the texture illustration is shown instead.
            if (illustSpine != null && mainIllustSpineName.Equals(illustSpine.name))
            {
                illustSpine.gameObject.SetActive(true);
            }
            else
            {
                illustTexture.gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// 로비UI 감추기
        /// </summary>
        public void HideUI()
        {
            // Mirrors ShowUI: the room button panel becomes visible for the shelter view, and any
            // open talk bubble is closed.
            changeButtonSprite.spriteName = "transition_home";
            changeButtonSprite.MakePixelPerfect();
            roomButtonGrid.transform.parent.gameObject.SetActive(true);
            
            // 배경 오브젝트 off
            backgroundObject.SetActive(false);
            illustButton.gameObject.SetActive(false);
            HideTalkBar();
            
            // Uses the same Spine-or-texture test as ShowUI so the same illustration object is
            // hidden that ShowUI showed.
            if (illustSpine != null && mainIllustSpineName.Equals(illustSpine.name))
            {
                illustSpine.gameObject.SetActive(false);
            }
            else
            {
                illustTexture.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// 쉘터 셋팅
        /// </summary>
        /// <returns></returns>
        IEnumerator SetShelter()
        {
            // 쉘터 카메라 쉘터 모드로 변경
            ShelterCamera.Instance.shelterMode = ShelterCamera.SHELTER_MODE.SHELTER;
            // Start's instant setup for the shelter view: unlike ShowShelter there is no fade, and
            // the camera is enabled before the lobby UI is hidden.
            ShelterCamera.Instance.gameObject.SetActive(true);
            if (illustSpine != null)
            {
                illustSpine.gameObject.SetActive(false);
            }
            else
            {
                // Without a Spine illustration the coroutine waits one frame before hiding the UI;
                // with one, it hides it in the same frame.
                yield return new WaitForEndOfFrame();
            }
            HideUI();
            // Runs last, after the view has switched.
            ShelterCamera.Instance.EmptyHoveredObejct();
        }

        /// <summary>
        /// 로비 셋팅
        /// </summary>
        /// <returns></returns>
        IEnumerator SetLobbyUI()
        {
            // 쉘터 카메라 로비 모드로 변경
            ShelterCamera.Instance.shelterMode = ShelterCamera.SHELTER_MODE.LOBBY;
            // The camera is turned off first, and the lobby UI is shown one frame later at the end
            // of that frame.
            ShelterCamera.Instance.gameObject.SetActive(false);
            yield return new WaitForEndOfFrame();
            ShowUI();
        }

        /// <summary>
        /// Order matters: the view restore coroutines start before the user info is filled in and
        /// before the button handlers are added, so these handlers are registered only once per
        /// Start.
        /// </summary>
        void Start()
        {
            // Push starts once: on the first Lobby start no FcmManager exists yet, and Instance
            // creates the persistent one.
            if (FindObjectOfType<FcmManager>() == null)
            {
                // FindObjectOfType returns null when no FcmManager is active yet, so Firebase is
                // set up only in that case.
                FcmManager.Instance.InitializeFirebase();
            }
            NotificationManager.Instance.gameObject.SetActive(true);
    
            // 상단 메뉴 활성화
            TopMenuManager.Instance.InitUI();
            TopMenuManager.Instance.SetActiveUI(true);

            // 0 restores the lobby view; any other saved value restores the shelter. ChangeView
            // writes 0 or 1 here.
            if (PlayerPrefs.GetInt("LobbyViewIndex") == 0)
            {
                isShelter = false;
                StartCoroutine(SetLobbyUI());
            }
            else
            {
                isShelter = true;
                StartCoroutine(SetShelter());
            }

            SettingUserInfo();

            // Each menu handler below returns early while GameData.isCheckWebMessage is true,
            // plays the button sound only when SoundManager exists, then opens a popup or changes
            // the scene.
            noticeButton.button.onClick.Add(new EventDelegate(() =>
                {
                    if (GameData.isCheckWebMessage)
                    {
                        return;
                    }
                    if (SoundManager.Instance != null)
                    {
                        SoundManager.Instance.EffectSoundPlay("Button");
                    }
                    PopupManager.Instance.OpenPopup("NoticePopup");
                    Debug.Log("공지 팝업 버튼");
                })
            );

            eventButton.button.onClick.Add(new EventDelegate(() =>
                {
                    if (GameData.isCheckWebMessage)
                    {
                        return;
                    }
                    if (SoundManager.Instance != null)
                    {
                        SoundManager.Instance.EffectSoundPlay("Button");
                    }
                    PopupManager.Instance.OpenPopup("EventPopup");
                    Debug.Log("이벤트 팝업 버튼");
                })
            );

            postButton.button.onClick.Add(new EventDelegate(() =>
                {
                    if (GameData.isCheckWebMessage)
                    {
                        return;
                    }
                    if (SoundManager.Instance != null)
                    {
                        SoundManager.Instance.EffectSoundPlay("Button");
                    }
                    PopupManager.Instance.OpenPopup("MailPopup");
                    Debug.Log("메일 팝업 버튼");
                })
            );

            friendButton.button.onClick.Add(new EventDelegate(() =>
                {
                    if (GameData.isCheckWebMessage)
                    {
                        return;
                    }
                    if (SoundManager.Instance != null)
                    {
                        SoundManager.Instance.EffectSoundPlay("Button");
                    }
                    SceneLoadManager.Instance.ChangeScene("Friend", SceneLoadManager.SCENE_TYPE.NORMAL);
                    Debug.Log("친구 씬 버튼");
                })
            );

            // The shop handler has no isCheckWebMessage check, so it changes the scene even while
            // that flag is set.
            shopButton.onClick.Add(new EventDelegate(() =>
                {
                    if (SoundManager.Instance != null)
                    {
                        SoundManager.Instance.EffectSoundPlay("Button");
                    }
                    SceneLoadManager.Instance.ChangeScene("Shop", SceneLoadManager.SCENE_TYPE.NORMAL);
                    Debug.Log("상점 씬 버튼");
                })
            );

            settingButton.onClick.Add(new EventDelegate(() =>
                {
                    if (GameData.isCheckWebMessage)
                    {
                        return;
                    }
                    if (SoundManager.Instance != null)
                    {
                        SoundManager.Instance.EffectSoundPlay("Button");
                    }
                    PopupManager.Instance.OpenPopup("SettingPoppup");
                    Debug.Log("설정 팝업 버튼");
                })
            );

            rankingButton.onClick.Add(new EventDelegate(() =>
                {
                    if (GameData.isCheckWebMessage)
                    {
                        return;
                    }
                    if (SoundManager.Instance != null)
                    {
                        SoundManager.Instance.EffectSoundPlay("Button");
                    }
                    SceneLoadManager.Instance.ChangeScene("Ranking", SceneLoadManager.SCENE_TYPE.NORMAL);
                    Debug.Log("친구 씬 버튼");
                })
            );

            missionButton.button.onClick.Add(new EventDelegate(() =>
                {
                    if (GameData.isCheckWebMessage)
                    {
                        return;
                    }
                    if (SoundManager.Instance != null)
                    {
                        SoundManager.Instance.EffectSoundPlay("Button");
                    }
                    SceneLoadManager.Instance.ChangeScene("Mission", SceneLoadManager.SCENE_TYPE.NORMAL);
                    Debug.Log("임무 씬 버튼");
                })
            );

            inventoryButton.button.onClick.Add(new EventDelegate(() =>
                {
                    if (GameData.isCheckWebMessage)
                    {
                        return;
                    }
                    if (SoundManager.Instance != null)
                    {
                        SoundManager.Instance.EffectSoundPlay("Button");
                    }
                    // The inventory popup needs PopupSetting called after it opens; the card
                    // button's INVENTORY case does the same thing.
                    PopupManager.Instance.OpenPopup("InventoryPopup").GetComponent<InventoryPopupManager>().PopupSetting();
                    Debug.Log("설정 팝업 버튼");
                })
            );

            fightButton.onClick.Add(new EventDelegate(() =>
                {
                    if (GameData.isCheckWebMessage)
                    {
                        return;
                    }
                    if (SoundManager.Instance != null)
                    {
                        SoundManager.Instance.EffectSoundPlay("Button");
                    }
                    PopupManager.Instance.OpenPopup("SelectModePopup");
                    Debug.Log("전투 씬 버튼");
                })
            );

            roomInfoPopupButton.onClick.Add(new EventDelegate(() =>
                {
                    if (GameData.isCheckWebMessage)
                    {
                        return;
                    }
                    if (SoundManager.Instance != null)
                    {
                        SoundManager.Instance.EffectSoundPlay("Button");
                    }
                    // Passes the room stored by ShowRoomButtonUI, so this handler depends on a
                    // room having been selected first.
                    PopupManager.Instance.OpenPopup("RoomInfoPopup").GetComponent<RoomInfoPopupManager>().Setting(selectRoom);
                    Debug.Log("방 정보 팝업");
                })
            );
            cardPopupButton.onClick.Add(new EventDelegate(() =>
            {
                if (GameData.isCheckWebMessage)
                {
                    return;
                }
                if (SoundManager.Instance != null)
                {
                    SoundManager.Instance.EffectSoundPlay("Button");
                }
    
                // ProductType
                // BUILDING_CARD/UNIT_CARD/SCIENCE_AND_TECHNOLOGY_CARD ==> RoomCardPopup
                // INVENTORY ==> InventoryPopup
                // BASECAMP ==> BasecampPopup
                // BUFF ==> BuffLabPopup
                switch (selectRoom.gameRoomDataInfo.roomDataInfo.productType)
                {
                    // The popup is chosen by the selected room's product type, and each popup is
                    // set up with selectRoom. TROOP_SUPPORT_CARD and unknown types open nothing.
                    case ROOM_PRODUCT_TYPE.BUILDING_CARD:
                    case ROOM_PRODUCT_TYPE.UNIT_CARD:
                    case ROOM_PRODUCT_TYPE.SCIENCE_AND_TECHNOLOGY_CARD:
                        PopupManager.Instance.OpenPopup("RoomCardPopup").GetComponent<RoomCardPopupManager>().Setting(selectRoom);
                        break;
                    case ROOM_PRODUCT_TYPE.INVENTORY:
                        PopupManager.Instance.OpenPopup("InventoryPopup").GetComponent<InventoryPopupManager>().PopupSetting();
                        break;
                    case ROOM_PRODUCT_TYPE.BASECAMP:
                        PopupManager.Instance.OpenPopup("BasecampPopup").GetComponent<BasecampPopupManager>().PopupSettting(selectRoom);
                        break;
                    case ROOM_PRODUCT_TYPE.BUFF:
                        PopupManager.Instance.OpenPopup("BuffLabPopup").GetComponent<BuffPopupManager>().PopupSettting(selectRoom);
                        break;
                    case ROOM_PRODUCT_TYPE.TROOP_SUPPORT_CARD:
                        break;
                    default:
                        break;
                }
            }));

            illustButton.onClick.Add(new EventDelegate(() =>
            {
                ShowMainCharacterTalk();
            }));

            // onPress fires on both press and release; IllustOnPress uses the pair to tell a long
            // touch from a tap, while onClick above shows the talk bubble.
            UIEventListener.Get(illustButton.gameObject).onPress += IllustOnPress;

            changeButton.onClick.Add(new EventDelegate(() =>
            {
                if (GameData.isCheckWebMessage)
                {
                    return;
                }

                if (SoundManager.Instance != null)
                {
                    SoundManager.Instance.EffectSoundPlay("Button");
                }

                ChangeView();
            }));
        }

        /// <summary>
        /// 왼쪽 하단의 메인 캐릭터 셋팅
        /// </summary>
        /// <param name="isFirst">처음 실행유무</param>
        public void SetMainCharacter(bool isFirst = false)
        {
            // The saved character name decides the illustration; when isFirst is true, the saved
            // value is replaced with the default.
            mainIllustSpineName = PlayerPrefs.GetString("SelectMainCharacter");
            // 문자가 비어있다면 사샤로 세팅
            if (string.IsNullOrEmpty(mainIllustSpineName) || isFirst)
            {
                // Resetting to the default character also resets the saved view to the lobby, so
                // the next Start opens the lobby.
                mainIllustSpineName = "sasha";
                PlayerPrefs.SetString("SelectMainCharacter", mainIllustSpineName);
                PlayerPrefs.SetInt("LobbyViewIndex", 0);
            }
            // 1. 스파인, 2. 텍스쳐(일러스트)
            switch (GameData.characterDataDictionary[mainIllustSpineName].illust[0])
            {
                // 스파인
                case 1:
                {
                    // The first entry of the character's illust array selects the kind: 1 creates
                    // a Spine object and loops "emotion1", 2 loads a texture. Other values create
                    // nothing.
                    illustSpine = IllustSpineMnager.Instance.GetIllustSpine(gameObject, mainIllustSpineName, 3001).GetComponent<SkeletonAnimation>();
                    illustSpine.AnimationState.SetAnimation(0, "emotion1", true);
                    break;
                }
                // 텍스쳐
                case 2:
                {
                    illustTexture.gameObject.SetActive(true);
                    IllustSpineMnager.Instance.GetIllusttexture(illustTexture, mainIllustSpineName);
                    break;
                }
            }
        }

        private void IllustOnPress(GameObject sender, bool isPressed)
        {
            if (isPressed)
            {
                // Pressing starts a 0.5 s timer and releasing earlier cancels it, so only a hold
                // of at least 0.5 s opens the character change popup.
                Invoke("IllustLongTouch", 0.5f);
            }
            else
            {
                CancelInvoke("IllustLongTouch");
            }
        }

        private void IllustLongTouch()
        {
            PopupManager.Instance.OpenPopup("IllustChangePopup");
        }

        /// <summary>
        /// 쉘터광장로 카메라RT출력 변경
        /// </summary>
        public void ChangeView()
        {
            // Flips isShelter and saves the matching LobbyViewIndex at once, before the fade has
            // finished, so the next Start restores this view.
            if (isShelter)
            {
                isShelter = false;
                change = ShowLobbyUI();
                PlayerPrefs.SetInt("LobbyViewIndex", 0);
            }
            else
            {
                isShelter = true;
                change = ShowShelter();
                PlayerPrefs.SetInt("LobbyViewIndex", 1);
            }

            // Re-entry during a fade is blocked because both coroutines disable changeButton for
            // the whole transition.
            StartCoroutine(change);
        }

        /// <summary>
        /// 쉘터광장UI 보여줌
        /// </summary>
        /// <returns></returns>
        IEnumerator ShowShelter()
        {
            // The button stays disabled for both 0.4 s waits, about 0.8 s, and is enabled again
            // only at the end of the coroutine.
            changeButton.enabled = false;
            ShelterCamera.Instance.gameObject.SetActive(true);
            //오브젝트 off시 글자 튀는 증상 숨김
            tweenAlpha.transform.parent.gameObject.SetActive(true);
            tweenAlpha.PlayForward();
            // The UI is swapped while the fade overlay covers the screen, then the overlay fades
            // back out.
            yield return new WaitForSeconds(0.4f);
            HideUI();
            tweenAlpha.PlayReverse();
            yield return new WaitForSeconds(0.4f);
            tweenAlpha.transform.parent.gameObject.SetActive(false);

            // 쉘터 카메라 쉘터 모드로 변경
            ShelterCamera.Instance.shelterMode = ShelterCamera.SHELTER_MODE.SHELTER;
            // In this direction the camera switches to shelter mode only after the fade;
            // ShowLobbyUI switches to lobby mode before its fade.
            changeButton.enabled = true;
            change = null;
            ShelterCamera.Instance.EmptyHoveredObejct();
        }

        /// <summary>
        /// 로비 UI 보여줌
        /// </summary>
        /// <returns></returns>
        IEnumerator ShowLobbyUI()
        {

            // Mirrors ShowShelter, but the camera is turned off only at the end, so the shelter
            // keeps rendering under the fade.
            changeButton.enabled = false;
            // 쉘터 카메라 로비 모드로 변경
            ShelterCamera.Instance.shelterMode = ShelterCamera.SHELTER_MODE.LOBBY;
            //오브젝트 off시 글자 튀는 증상 숨김
            tweenAlpha.transform.parent.gameObject.SetActive(true);
            tweenAlpha.PlayForward();
            yield return new WaitForSeconds(0.4f);
            ShowUI();
            tweenAlpha.PlayReverse();
            yield return new WaitForSeconds(0.4f);
            tweenAlpha.transform.parent.gameObject.SetActive(false);
            changeButton.enabled = true;
            change = null;
            // Clearing change marks that no transition is running.
            ShelterCamera.Instance.gameObject.SetActive(false);
        }

        /// <summary>
        /// 캐릭터 랜덤 애니메이션 재생
        /// </summary>
        void ShowMainCharacterTalk()
        {
            string talk;
            int num;
            // 중복 방지
            do
            {
                // Random.Range with int arguments excludes the upper bound, giving 0 to 3. The
                // loop rolls again until the result differs from the last one;
                // beforeAnimationIndex starts at 0, so the first tap never picks 0.
                num = Random.Range(0, 4);
            } while (beforeAnimationIndex == num);

            beforeAnimationIndex = num;

            // 텍스쳐에는 적용 안함
            if (illustTexture.gameObject.activeSelf == false)
            {
                // Animations play only when the texture illustration is inactive, which means the
                // Spine illustration is in use.
                switch (beforeAnimationIndex)
                {
                    case 0:
                        illustSpine.AnimationState.SetAnimation(0, "emotion1", false);
                        // Each case plays its emotion once and then queues "emotion1" to loop, so
                        // the character returns to its idle pose.
                        illustSpine.AnimationState.AddAnimation(0, "emotion1", true, 0);
                        break;
                    case 1:
                        illustSpine.AnimationState.SetAnimation(0, "emotion2", false);
                        illustSpine.AnimationState.AddAnimation(0, "emotion1", true, 0);
                        break;
                    case 2:
                        illustSpine.AnimationState.SetAnimation(0, "emotion3", false);
                        illustSpine.AnimationState.AddAnimation(0, "emotion1", true, 0);
                        break;
                    case 3:
                        illustSpine.AnimationState.SetAnimation(0, "emotion4", false);
                        illustSpine.AnimationState.AddAnimation(0, "emotion1", true, 0);
                        break;
                }
            }

            // The localization key is the character name plus "Talk" plus the 1-based index as two
            // digits; for index 1 and "sasha" that is "sashaTalk02".
            talk = NGUILocalization.GetValue(new StringBuilder(mainIllustSpineName).Append("Talk").Append((beforeAnimationIndex + 1).ToString("00")).ToString());
            //대사가 비어있지 않으면
            if (!"".Equals(talk))
            {
                //비활성화 된 일러스트 대사 창이라면
                if (!talkTween.gameObject.activeSelf)
                {
                    talkTween.gameObject.SetActive(true);
                    talkTween.PlayForward();
                }
                //이미 대사창이 떠서 내려가고 있다면 취소
                CancelInvoke("HideTalkBar");
                // Cancelling first restarts the 3 s hide timer, so each tap keeps the bubble open
                // for another 3 s.
                Invoke("HideTalkBar", (3.0f));
                //캐릭터 이름
                characterNameLabel.text = NGUILocalization.GetValue(mainIllustSpineName);
                //캐릭터 대사 변경
                chatacterTalk.text = talk;
            }
        }

        private void HideTalkBar()
        {
            // Rewinding the tween makes the next PlayForward in ShowMainCharacterTalk start the
            // slide-in from the beginning.
            talkTween.ResetToBeginning();
            talkTween.gameObject.SetActive(false);
        }

        /// <summary>
        /// 유저 정보 설정
        /// </summary>
        public void SettingUserInfo()
        {
            UserData userInfo = GameData.userDataInfo.userData;
            userNameLabel.text = userInfo.name;
            // An empty clan name shows the localized "noClan" text.
            if ("".Equals(userInfo.clanName))
            {
                clanNameLabel.text = NGUILocalization.GetValue("noClan");
            }
            else
            {
                clanNameLabel.text = userInfo.clanName;
            }

            SettingUserLevel();
            TopMenuManager.Instance.SetMaxResource();
        }

        /// <summary>
        /// 유저 레벨 설정
        /// </summary>
        public void SettingUserLevel()
        {
            // 최고 레벨
            if (GameData.userDataInfo.userData.level == GameData.userLevelInfoList.Count)
            {
                // When the level equals the number of level entries, it counts as the top level:
                // the gauge is shown full and the label reads "Max".
                userLevelLabel.text = "Max";
                userLevelSprite.fillAmount = 1.0f;
            }
            else
            {
                userLevelLabel.text = GameData.userDataInfo.userData.level.ToString();
                // The gauge is experience divided by the requirement at index level - 1. Level 3
                // with 150 experience and an entry value of 600 gives 0.25. The float cast keeps
                // the division from becoming integer division, which would give 0.
                userLevelSprite.fillAmount = (float)GameData.userDataInfo.userData.experience / GameData.userLevelInfoList[GameData.userDataInfo.userData.level - 1].experience;
            }
        }

        /// <summary>
        /// 방 상태에 따른 버튼
        /// </summary>
        /// <param name="useCardPopup"></param>
        /// <param name="roomManager"></param>
        public void ShowRoomButtonUI(bool useCardPopup, RoomManager roomManager)
        {
            //키
            //inventory ==> InventoryPopup
            //inventory 이외 ==> InfoPopup
            //일러스트
            //InventorySprite ==> inventory
            //InfoSprite ==> info_spanner
            //버튼 이벤트
            if (roomManager.gameRoomDataInfo.roomDataInfo.productType == ROOM_PRODUCT_TYPE.INVENTORY)
            {
                // Inventory rooms show the inventory icon and no info button; every other type
                // shows the spanner icon and the info button.
                roomFunction.spriteName = "inventory";
                roomInfoPopupButton.gameObject.SetActive(false);
            }
            else
            {
                roomFunction.spriteName = "info_spanner";
                roomInfoPopupButton.gameObject.SetActive(true);
            }
            roomFunction.MakePixelPerfect();

            // Stored here for the room-info and card-popup handlers and for
            // SelectRoomLevelUpLabelChange.
            selectRoom = roomManager;

            //카드 팝업 보여주기
            if (useCardPopup)
            {
                cardPopupButton.gameObject.SetActive(true);
            }
            else
            {
                cardPopupButton.gameObject.SetActive(false);
            }

            // Re-lay out the grid after the buttons are shown or hidden so the visible ones stay
            // evenly spaced.
            roomButtonGrid.Reposition();

            // The "itemStorage" room shows only its localized name; all other rooms add " Lv." and
            // the user's room level.
            if ("itemStorage".Equals(roomManager.gameRoomDataInfo.roomDataInfo.id))
            {
                roomNameLabel.text = new StringBuilder().Append(NGUILocalization.GetValue(roomManager.gameRoomDataInfo.roomDataInfo.id)).ToString();
            }
            else
            {
                roomNameLabel.text = new StringBuilder().Append(NGUILocalization.GetValue(roomManager.gameRoomDataInfo.roomDataInfo.id)).Append(" Lv.")
                                                        .Append(roomManager.gameRoomDataInfo.userRoomData.level).ToString();
            }
            
            // Slides the room button panel in; HideRoombuttonUI plays the same tween in reverse.
            roomButtonTweenPosition.PlayForward();
        }

        /// <summary>
        /// 방 라벨 변경(레벨업시)
        /// </summary>
        public void SelectRoomLevelUpLabelChange()
        {
            if(selectRoom != null)
            {
                // Does nothing until a room has been selected, and always appends the level, even
                // for "itemStorage".
                roomNameLabel.text = new StringBuilder().Append(NGUILocalization.GetValue(selectRoom.gameRoomDataInfo.roomDataInfo.id)).Append(" Lv.")
                                                        .Append(selectRoom.gameRoomDataInfo.userRoomData.level).ToString();
            }
        }

        /// <summary>
        /// 방 버튼 감추기
        /// </summary>
        public void HideRoombuttonUI()
        {
            // Only reverses the slide tween; selectRoom is kept.
            roomButtonTweenPosition.PlayReverse();
        }
    }
}
