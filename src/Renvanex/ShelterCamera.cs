/*
 * Drives the scrolling camera over a tower-like view from single-finger touches. Update reads the
 * first touch, StartTouch records where and when it began, and EndTouch turns it into a tap
 * (OnTouch), a fling, or the end of a character drag. Scrolling shares one velocity field:
 * LerpMove damps it and moves the camera along lerpVec, and ScreenOutFix then pushes the camera
 * back so minPosition and maxPosition never come inside the screen edges. A long hold on a
 * character starts a character drag. Tapping an already selected room runs LookAtRoom, which lerps
 * the camera into OBSERVE mode with horizontal scrolling and the room's bounds as limits, and a
 * second tap there lerps back to NOMAL.
 */
using UnityEngine;

namespace Renvanex
{
    public class ShelterCamera : MonoBehaviour
    {
        private static ShelterCamera instance;

        /// <summary>
        /// Looks the instance up with FindObjectOfType when the cache is unset or destroyed
        /// (Unity's bool conversion treats a destroyed object as false), and logs and returns null
        /// when none exists in the scene.
        /// </summary>
        public static ShelterCamera Instance
        {
            get
            {
                if (!instance)
                {
                    instance = FindObjectOfType<ShelterCamera>();

                    if (!instance)
                    {
                        Debug.Log("ShelterCamera 찾을 수 없음");
                    }
                }

                return instance;
            }
        }

        /* 변수 */
        public enum SHELTER_CAMERA_MODE
        {
            /// <summary>
            /// NOMAL scrolls vertically between the tower limits, OBSERVE scrolls horizontally
            /// inside one room, and ZOOM is what LookAtRoom sets while it lerps, which blocks
            /// scrolling, long touches and another zoom.
            /// </summary>
            NOMAL,
            ZOOM,
            OBSERVE
        } // maincamera 상태
        public enum SHELTER_MODE
        {
            /// <summary>
            /// In LOBBY, Update returns at once, so no touch moves the camera or selects anything.
            /// </summary>
            LOBBY,
            SHELTER
        } // 화면 상태
        public Transform shelterCameraTransform;
        /// <summary>
        /// Direction LerpMove translates along: down in NOMAL and left in OBSERVE, so a positive
        /// velocity moves the camera down or left.
        /// </summary>
        private Vector2 lerpVec = Vector2.down;
        private Camera shelterCamera;
        public SHELTER_CAMERA_MODE cameraMode = SHELTER_CAMERA_MODE.NOMAL;
        public SHELTER_MODE shelterMode = SHELTER_MODE.LOBBY;
        /// <summary>
        /// World points that ScreenOutFix keeps at or beyond the screen edges; LookAtRoom swaps
        /// them for the room's bounds in OBSERVE and restores the GameSettingValue limits
        /// afterwards.
        /// </summary>
        private Vector3 minPosition;
        private Vector3 maxPosition;
        /// <summary>
        /// isTouch means a finger went down on the scene, isDrag that it moved past dragCheck or is
        /// edge-scrolling during a character drag, isCharacterDrag that a long touch picked up a
        /// character; ResetInput clears all three.
        /// </summary>
        private bool isTouch;
        private bool isDrag;
        private bool isCharacterDrag;
        private Vector3 beginTouch;
        private Vector3 endTouch;
        private Vector3 prevTouch;
        private Vector3 curTouch;
        private Vector3 swipeDelta;
        private float touchTimeStart;
        private float touchTimeFinish;
        private float touchTimePrev;
        private float touchTimeCur;
        /// <summary>
        /// Camera speed per LerpMove call, written by GetVelocity, by edge scrolling during a
        /// character drag and zeroed by taps, StartTouch and ScreenOutFix.
        /// </summary>
        private float velocity;
        [SerializeField]
        private float dampen = 0.95f;
        [SerializeField]
        private float maxVelocity = 3f;
        [SerializeField]
        private float minVelocity = -3f;
        [SerializeField]
        private float scrollSpeed = 0.00001f;
        [SerializeField]
        private float dragCheck = 50f;
        [SerializeField]
        private float longTouchTimer = 0.3f;
        // Observe 모드 때 사용하는 변수
        private Vector3 beforeCamPos;
        /// <summary>
        /// Collider of the selected room; a tap on the same collider zooms in or out, a tap on
        /// another one just selects it.
        /// </summary>
        private Collider selectRoom;
        public Transform selectRoomMark;
        /// <summary>
        /// Room whose selection line is showing while a character is dragged over it.
        /// </summary>
        private RoomManager beforeRoom;
        private ShelterCharacter selectCharacter;
        /// <summary>
        /// NGUI camera object, hidden in OBSERVE so the room UI does not draw while zoomed in.
        /// </summary>
        private GameObject uiCameraObject;

        /* 함수 */
        private void Awake()
        {
            // The Camera must be fetched first because SetCameraZPostion projects points through
            // it.
            shelterCamera = shelterCameraTransform.GetComponent<Camera>();
            SetCameraZPostion();
            // 카메라 좌표 값 세팅
            minPosition = GameSettingValue.Instance.MinPosition();
            maxPosition = GameSettingValue.Instance.MaxPosition();
            scrollSpeed = 0.0002f;
        }

        private void Start()
        {
            // Cached for LookAtRoom, which turns this object off and on around OBSERVE mode.
            uiCameraObject = UICamera.mainCamera.gameObject;

            // 카메라 초기 좌표 세팅    
            Vector3 pos = shelterCameraTransform.position;
            // 카메라 x 좌표는 방 중앙
            pos.x = GameSettingValue.Instance.center.x;
            // 카메라 y 좌표는 타워 위치
            pos.y = GameSettingValue.Instance.MaxPosition().y;
            // The camera starts centred on the rooms at the top limit's height; ScreenOutFix then
            // moves it until maxPosition sits on the top edge.
            shelterCameraTransform.position = pos;
            ScreenOutFix();
        }

        /// <summary>
        /// Moves the camera along +z in 0.1 steps until the world segment from x = -4 to x = 4 on
        /// the z = 0 plane spans more than 75% of the screen width; for example a span of 60% keeps
        /// stepping until it exceeds 75%.
        /// </summary>
        public void SetCameraZPostion()
        {
            Vector3 pos1 = new Vector3(-4f, 0f, 0f);
            Vector3 pos2 = new Vector3(4f, 0f, 0f);

            while (true)
            {
                Vector3 checkPos1 = shelterCamera.WorldToScreenPoint(pos1);
                Vector3 checkPos2 = shelterCamera.WorldToScreenPoint(pos2);

                float width = (checkPos2.x - checkPos1.x) / Screen.width;
                if (width > 0.75f)
                {
                    break;
                }

                Vector3 pos = shelterCameraTransform.position;
                pos.z += 0.1f;
                shelterCameraTransform.position = pos;
            }
        }


        private void Update()
        {
            if (Instance.shelterMode == SHELTER_MODE.LOBBY)
                return;

            if (Input.touches.Length > 0)
            {
                if (Input.touches[0].phase == TouchPhase.Began)
                {
                    // CheckUI is true only when no NGUI widget other than "UI Root" is under the
                    // finger, so touches on buttons do not start camera input.
                    if (CheckUI())
                    {
                        StartTouch();
                    }
                }
                else if (Input.touches[0].phase == TouchPhase.Ended || Input.touches[0].phase == TouchPhase.Canceled)
                {
                    // The end of a character drag is always processed, even over UI; any other
                    // touch that is cancelled or ends over UI is dropped by ResetInput without a
                    // tap or a new fling.
                    if (isCharacterDrag || (Input.touches[0].phase == TouchPhase.Ended && CheckUI()))
                    {
                        EndTouch();
                    }
                    else
                    {
                        ResetInput();
                    }
                }
            }

            if (isCharacterDrag)
            {
                // The viewport position serves both to detect the screen edges and to place the
                // character under the finger.
                Vector3 viewPortPos = shelterCamera.ScreenToViewportPoint(GetTouchPos());

                // Layer mask 1 << 0 limits the ray to the Default layer, up to 50 units.
                RaycastHit[] hitinfos = Physics.RaycastAll(Camera.main.ScreenPointToRay(GetTouchPos()), 50f, 1 << 0);

                RoomManager curRoom = null;
                for(int i = 0; i < hitinfos.Length ; i++)
                {
                    // When several rooms are hit, the last one in the hit array keeps the
                    // selection line.
                    if (hitinfos[i].collider.CompareTag("Room"))
                    {
                        curRoom = hitinfos[i].collider.gameObject.GetComponent<RoomManager>();
                        if(beforeRoom == null || curRoom.GetInstanceID() != beforeRoom.GetInstanceID())
                        {
                            if(beforeRoom != null)
                            {
                                beforeRoom.HideSelectLine();
                            }

                            curRoom.ShowSelectLine();
                            beforeRoom = curRoom;
                        }
                    }
                }

                // Once the finger leaves every room, the line on the last room is hidden.
                if(curRoom == null && beforeRoom != null)
                {
                    beforeRoom.HideSelectLine();
                    beforeRoom = null;
                }

                // Holding the character in the bottom 5% of the screen scrolls with velocity 0.1
                // and in the top 10% with -0.1; LerpMove damps before moving, so each frame moves
                // 0.095.
                if (viewPortPos.y < 0.05f)
                {
                    isDrag = true;
                    velocity = 0.1f;
                    LerpMove();
                }
                else if (viewPortPos.y > 0.9f)
                {
                    isDrag = true;
                    velocity = -0.1f;
                    LerpMove();
                }
                else
                {
                    isDrag = false;
                }

                // A viewport point's z is its distance from the camera, so using the camera's |z|
                // puts the character on the world z = 0 plane when the camera faces along z.
                viewPortPos.z = Mathf.Abs(shelterCameraTransform.position.z);
                selectCharacter.transform.position = shelterCamera.ViewportToWorldPoint(viewPortPos);
            }
            else
            {
                if (isDrag == false && isTouch == true)
                {
                    // A touch turns into a drag once it strays more than dragCheck pixels from
                    // where it began, and stays a drag until ResetInput.
                    swipeDelta = GetTouchPos() - beginTouch;
                    if (swipeDelta.magnitude > dragCheck)
                        isDrag = true;
                }

                if (isDrag == true)
                {
                    // While dragging, the velocity comes from the finger's move since the previous
                    // frame; prevTouch and touchTimePrev carry that frame's values to the next.
                    touchTimeCur = Time.time;

                    curTouch = GetTouchPos();
                    velocity = GetVelocity(prevTouch, curTouch, touchTimePrev, touchTimeCur);
                    touchTimePrev = touchTimeCur;
                    prevTouch = GetTouchPos();
                }

                // During a zoom LerpMove is skipped so it does not fight the LookAtRoom lerp; the
                // velocity is kept and resumes afterwards.
                if (cameraMode != SHELTER_CAMERA_MODE.ZOOM)
                {
                    if(velocity != 0f)
                        LerpMove();
                }
            }
        } // Update

        private void StartTouch()
        {
            // The ray is cast before the touch state is recorded; every Character hit becomes
            // selectCharacter and schedules CharacterLongTouch, which ResetInput cancels if the
            // touch ends first.
            RaycastHit[] hitinfos = Physics.RaycastAll(Camera.main.ScreenPointToRay(GetTouchPos()), 50f, 1 << 0);

            beginTouch = GetTouchPos();
            prevTouch = GetTouchPos();
            isTouch = true;
            touchTimeStart = Time.time;
            // Zeroing the velocity stops a running fling as soon as a finger goes down.
            velocity = 0f;

            if (hitinfos.Length != 0)
            {
                for (int i = 0; i < hitinfos.Length; i++)
                {
                    if (hitinfos[i].collider.CompareTag("Character"))
                    {
                        selectCharacter = hitinfos[i].collider.GetComponent<ShelterCharacter>();
                        Invoke(nameof(CharacterLongTouch), longTouchTimer);
                    }
                }
            }
        }

        private void CharacterLongTouch()
        {
            // Fires only if the finger has not started a scroll drag and no zoom is running; in
            // OBSERVE it also zooms back out so the character can be dropped into another room.
            if (isDrag == false && cameraMode != SHELTER_CAMERA_MODE.ZOOM)
            {
                selectCharacter.DragStart();
                if (cameraMode == SHELTER_CAMERA_MODE.OBSERVE)
                {
                    StartCoroutine(LookAtRoom(selectRoom.gameObject, selectRoom.GetComponent<RoomManager>()));
                }

                isCharacterDrag = true;
            }
        }

        private void EndTouch()
        {
            isTouch = false;
            // Example: a 200-pixel swipe over 0.2 s gets a new fling velocity from the whole
            // swipe, while the same swipe over 0.5 s keeps the last per-frame velocity from Update
            // and lets it damp out.
            endTouch = GetTouchPos();
            swipeDelta = endTouch - beginTouch;

            touchTimeFinish = Time.time;
            touchTimePrev = Time.time;

            if (isCharacterDrag == true)
            {
                CharacterMoveEnd();
            }
            else
            {
                // A touch that never became a drag and ended within dragCheck pixels of its start
                // is a tap.
                if (isDrag == false && swipeDelta.magnitude <= dragCheck)
                {
                    OnTouch();
                }
                else
                {
                    if (touchTimeFinish - touchTimeStart <= 0.3f)
                    {
                        velocity = GetVelocity(beginTouch, endTouch, touchTimeStart, touchTimeFinish);
                    }
                }
            }
            ResetInput();
        }

        private void LerpMove()
        {
            // Speeds within ±0.001 snap to zero, which ends the calls from Update; ScreenOutFix
            // still runs on that last call.
            if (velocity <= 0.001f && velocity >= -0.001f)
            {
                velocity = 0f;
            }
            else
            {
                velocity *= dampen;
                shelterCameraTransform.Translate(lerpVec * velocity);
            }

            ScreenOutFix();
        }

        /// <summary>
        /// Uses the vertical screen delta in NOMAL and the horizontal delta otherwise, divided by
        /// the elapsed time and scaled by scrollSpeed, then clamped to ±3; for example 100 pixels
        /// up in 0.05 s gives 100 / 0.05 * 0.0002 = 0.4.
        /// </summary>
        private float GetVelocity(Vector3 prevPos, Vector3 curPos, float startTime, float finishTime)
        {
            Vector3 pos = curPos - prevPos;
            float time = finishTime - startTime;

            return Mathf.Clamp((cameraMode == SHELTER_CAMERA_MODE.NOMAL ? pos.y : pos.x) / time * scrollSpeed, minVelocity, maxVelocity);
        }

        private void ResetInput()
        {
            // Velocity is left alone, so a fling set just before this call keeps going.
            isDrag = false;
            isTouch = false;
            isCharacterDrag = false;
            swipeDelta = Vector2.zero;
            selectCharacter = null;

            CancelInvoke(nameof(CharacterLongTouch));
        }
        #region Character
        private void CharacterMoveEnd()
        {
            // Only the first Room or Shelter hit in the array receives the character; with no such
            // hit it slides back to where the drag began.
            RaycastHit[] hitInfos = Physics.RaycastAll(Camera.main.ScreenPointToRay(endTouch), 50f, 1 << 0);

            velocity = 0f;
            if (hitInfos.Length != 0)
            {
                for (int i = 0; i < hitInfos.Length; i++)
                {
                    if (hitInfos[i].collider.CompareTag("Room") || hitInfos[i].collider.CompareTag("Shelter"))
                    {
                        if (beforeRoom != null)
                        {
                            beforeRoom.HideSelectLine();
                        }
                        selectCharacter.DragInARoom(hitInfos[i].transform);
                        beforeRoom = null;
                        return;
                    }
                }
            }
            selectCharacter.DragInAnEmptySpace();
        }

        #endregion
        #region OnTouch Functions
        private void OnTouch()
        {
            // For a tap prevTouch still equals beginTouch, because Update advances it only while
            // dragging.
            RaycastHit[] hitInfos = Physics.RaycastAll(Camera.main.ScreenPointToRay(prevTouch), 50f, 1 << 0);

            velocity = 0f;
            if (hitInfos.Length != 0)
            {
                for (int i = 0; i < hitInfos.Length; i++)
                {
                    // A character tap in OBSERVE restarts its talk bubble and ends the tap; in
                    // NOMAL the loop goes on to whatever else the ray hit.
                    if (hitInfos[i].collider.CompareTag("Character"))
                    {
                        if (isCharacterDrag == false && cameraMode == SHELTER_CAMERA_MODE.OBSERVE)
                        {
                            hitInfos[i].collider.GetComponent<ShelterCharacter>().ShowTalkBubble(false);
                            return;
                        }
                    }

                    else if (hitInfos[i].collider.CompareTag("Tower"))
                    {
                        // Touching the tower opens the room-building popup.
                        PopupManager.Instance.OpenPopup("RoomBuildManager").GetComponent<RoomBuildManager>().PopupSetting();
                    }

                    else if (hitInfos[i].collider.CompareTag("Room"))
                    {
                        RoomManager roomManager = hitInfos[i].collider.gameObject.GetComponent<RoomManager>();
                        // A second tap on the selected room zooms into it from NOMAL or back out
                        // from OBSERVE.
                        if (selectRoom != null && hitInfos[i].collider == selectRoom)
                        {
                            StartCoroutine(LookAtRoom(hitInfos[i].collider.gameObject, roomManager));
                        }
                        else
                        {
                            selectRoom = hitInfos[i].collider;
                            SelectRoom(roomManager);
                        }
                    }
                }
            }
            else
            {
                // An empty tap clears the selection only in NOMAL; in OBSERVE it does nothing.
                if (cameraMode == SHELTER_CAMERA_MODE.NOMAL)
                {
                    TouchEmptySpace();
                }
            }
        }

        /// <summary>
        /// Plays the button sound when a SoundManager exists, places the selection mark just above
        /// the room, hands the room to ShelterManager and collects resources from resource rooms.
        /// </summary>
        public void SelectRoom(RoomManager roomManager)
        {
            // 사운드 효과음
            if (SoundManager.Instance != null)
            {
                SoundManager.Instance.EffectSoundPlay("Button");
            }

            selectRoomMark.gameObject.SetActive(true);
            Vector3 selectRoomPos = roomManager.transform.position;
            selectRoomPos.y = selectRoomPos.y + 0.045f;
            selectRoomMark.position = selectRoomPos;

            // 채굴소일 경우
            ShelterManager.Instance.SelectRoom(roomManager);
            if (roomManager.isResource == true)
            {
                ShelterManager.Instance.GetResources(roomManager);
            }
        }

        /// <summary>
        /// Same mark placement and ShelterManager selection as SelectRoom, without the sound or the
        /// resource collection.
        /// </summary>
        public void TutorialSelectRoom(RoomManager roomManager)
        {
            selectRoomMark.gameObject.SetActive(true);
            Vector3 selectRoomPos = roomManager.transform.position;
            selectRoomPos.y = selectRoomPos.y + 0.045f;
            selectRoomMark.position = selectRoomPos;
            ShelterManager.Instance.SelectRoom(roomManager);
        }

        public void TouchEmptySpace()
        {
            // With selectRoom cleared, the next tap on any room selects it instead of zooming.
            selectRoom = null;
            selectRoomMark.gameObject.SetActive(false);
            LobbyManager.Instance.HideRoombuttonUI();

        }

        /// <summary>
        /// Coroutine lerping the camera over about one second (t grows by deltaTime per frame),
        /// after which it switches modes; it returns at once if another zoom is already running.
        /// </summary>
        private System.Collections.IEnumerator LookAtRoom(GameObject targetObj, RoomManager roomManager)
        {
            if (cameraMode == SHELTER_CAMERA_MODE.ZOOM)
                yield break;

            SHELTER_CAMERA_MODE beforecameraMode = cameraMode;
            cameraMode = SHELTER_CAMERA_MODE.ZOOM;

            Collider targetCol = targetObj.GetComponent<Collider>();

            Vector3 camPos = shelterCameraTransform.position;
            float t = 0f;
            Vector3 targetPos;


            if (beforecameraMode == SHELTER_CAMERA_MODE.NOMAL)
            {
                if (roomManager.isResource == true)
                {
                    ShelterManager.Instance.GetResources(roomManager);
                }
                // 방에 들어가 볼 경우 클리어 체크창을 다시 실행 시킴
                // Raised after the collect above: GetResources skips its request while it is set.
                GameData.isCheckWebMessage = true;

                beforeCamPos = camPos;
                // The zoom target is the room's collider centre pulled 5 units back along z.
                targetPos = targetCol.bounds.center;
                targetPos.z -= 5f;
                roomManager.HideUI();
            }
            else
            {
                targetPos = beforeCamPos;
            }

            while (t <= 1f)
            {
                t += Time.deltaTime * 1f;
                // Vector3.Lerp clamps t to 1, so the final frame lands on the target even when t
                // overshoots.
                shelterCameraTransform.position = Vector3.Lerp(camPos, targetPos, t);
                yield return null;
            }

            if (beforecameraMode == SHELTER_CAMERA_MODE.NOMAL)
            {
                // NGUI's hovered and selected objects are cleared before its camera is hidden, so
                // CheckUI does not keep reporting a widget from the hidden UI.
                UICamera.hoveredObject = null;
                UICamera.selectedObject = null;
                uiCameraObject.SetActive(false);

                cameraMode = SHELTER_CAMERA_MODE.OBSERVE;
                lerpVec = Vector2.left;

                // In OBSERVE ScreenOutFix reads only x, so the room bounds become horizontal
                // limits and y is pinned to the camera's height.
                minPosition = targetCol.bounds.min;
                minPosition.y = shelterCameraTransform.position.y;
                minPosition.x -= 0.01f;
                maxPosition = targetCol.bounds.max;
                maxPosition.y = shelterCameraTransform.position.y;
                maxPosition.x += 0.3f;
            }
            else if (beforecameraMode == SHELTER_CAMERA_MODE.OBSERVE)
            {
                // Cleared on zoom-out before the collect, which GetResources would skip while it is
                // set.
                GameData.isCheckWebMessage = false;
                if (roomManager.isResource == true)
                {
                    ShelterManager.Instance.GetResources(roomManager);
                }
                roomManager.ShowUI();

                uiCameraObject.SetActive(true);

                cameraMode = SHELTER_CAMERA_MODE.NOMAL;
                lerpVec = Vector2.down;

                // Back in NOMAL the vertical tower limits from GameSettingValue apply again.
                minPosition = GameSettingValue.Instance.MinPosition();
                maxPosition = GameSettingValue.Instance.MaxPosition();
            }
        }
        #endregion
        private Vector3 GetTouchPos()
        {
            // Reads the first touch only; callers run while a touch exists or a touch state is
            // still set.
            return Input.touches[0].position;
        }

        public void EmptyHoveredObejct()
        {
            UICamera.hoveredObject = null;
            UICamera.selectedObject = null;

        }

        private bool CheckUI()
        {
            // Checks the hovered object first and the selected one only when nothing is hovered;
            // when neither is set it returns true.
            if (UICamera.hoveredObject != null)
            {
                if (UICamera.hoveredObject.name.Equals("UI Root"))
                {
                    return true;
                }
                return false;
            }
            else if (UICamera.selectedObject != null)
            {
                if (UICamera.selectedObject.name.Equals("UI Root"))
                {
                    return true;
                }
                return false;
            }
            else if (UICamera.selectedObject == null || UICamera.hoveredObject == null)
                return true;

            return false;
        }

        /// <summary>
        /// In NOMAL, if maxPosition projects below the top edge, the camera moves by the world gap
        /// to the top edge; for example maxPosition at screen y 1800 on a 1920-pixel screen is
        /// moved up to 1920. Otherwise, if minPosition projects above the bottom edge, it is moved
        /// down to the edge. OBSERVE does the same with x and the screen width. Either correction
        /// stops the velocity, and the top or right check takes priority.
        /// </summary>
        private void ScreenOutFix()
        {
            Vector3 camPos = shelterCamera.WorldToScreenPoint(maxPosition);
            Vector3 camPos2 = shelterCamera.WorldToScreenPoint(minPosition);
            if ((cameraMode == SHELTER_CAMERA_MODE.NOMAL && camPos.y < Screen.height) ||
                (cameraMode == SHELTER_CAMERA_MODE.OBSERVE && camPos.x < Screen.width))
            {
                Vector3 moveMaxPos;
                if (cameraMode == SHELTER_CAMERA_MODE.NOMAL)
                {
                    moveMaxPos = shelterCamera.ScreenToWorldPoint(new Vector3(camPos.x, Mathf.Max(Screen.height, camPos.y), camPos.z));
                }
                else
                {
                    moveMaxPos = shelterCamera.ScreenToWorldPoint(new Vector3(Mathf.Max(Screen.width, camPos.x), camPos.y, camPos.z));
                }

                Vector3 dif = moveMaxPos - maxPosition;
                shelterCameraTransform.position -= dif;
                velocity = 0f;
            }
            else if ((cameraMode == SHELTER_CAMERA_MODE.NOMAL && camPos2.y > 0) ||
                (cameraMode == SHELTER_CAMERA_MODE.OBSERVE && camPos2.x > 0))
            {
                Vector3 moveMinPos;
                if (cameraMode == SHELTER_CAMERA_MODE.NOMAL)
                {
                    moveMinPos = shelterCamera.ScreenToWorldPoint(new Vector3(camPos2.x, Mathf.Min(0f, camPos2.y), camPos2.z));
                }
                else
                {
                    moveMinPos = shelterCamera.ScreenToWorldPoint(new Vector3(Mathf.Min(0f, camPos2.x), camPos.y, camPos2.z));
                }

                Vector3 dif2 = moveMinPos - minPosition;
                shelterCameraTransform.position -= dif2;
                velocity = 0f;
            }
        }
    }
}
