/*
 * Moves one Spine-animated character around a room or the open shelter area. Setting parents it
 * and a hidden destination transform to the room, and Update walks it toward random points from
 * GetPos, picking a new one within 0.2 of arrival. DragStart stops the walk for a drag; a drop
 * goes to DragInARoom, which moves the character between RoomManager lists and reports the move to
 * the web server, or to DragInAnEmptySpace, which makes Update slide it back to where the drag
 * began. A talk bubble coroutine loops on random timers, showing a localized line while
 * isSelectRoom is set and "..." otherwise.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Spine.Unity;
using Newtonsoft.Json;
using System.Text;

namespace Renvanex
{
    public class ShelterCharacter : MonoBehaviour
    {
        private Transform chTransform;
        /// <summary>
        /// Empty object created in Setting under the same parent as the character, holding the
        /// current walk target; isMove stays false until Setting has created it.
        /// </summary>
        private Transform destination;
        public float moveSpeed = 0.2f;
        private bool isMove;
        private Vector3 direction;
        /// <summary>
        /// x is the walking range and y is used as the local z range; posY is the fixed local
        /// height.
        /// </summary>
        private Vector2 maxPos = new Vector2(1.6f, 0.2f);
        private Vector2 minPos = new Vector2(-1.6f, 0f);
        private float posY = -0.48f;
        private SkeletonAnimation skeletonAnimation;
        [System.Serializable]
        public class NormalAnimation
        {
            public bool isLoop;
            public string name;
            /// <summary>
            /// Limits the inspector slider to 1–5.
            /// </summary>
            [Range(1, 5)]
            public float time;
        }
        public List<NormalAnimation> animationList = new List<NormalAnimation>();

        /* talkBubble */
        public GameObject bubblePanelObject;
        private TalkBubble talkBubble;
        /// <summary>
        /// The one running bubble cycle, kept so a new cycle or a hide can stop it first and two
        /// cycles never overlap.
        /// </summary>
        private IEnumerator talkIEnumerator;

        /* 방 관련 */
        private string characterName;
        [HideInInspector]
        public int characterIndex;
        /// <summary>
        /// Null while the character is in the open shelter area rather than in a room.
        /// </summary>
        [HideInInspector]
        public Transform nowRoomTransform;

        /* 방 배치 드래그 관련 */
        private float backSpeed = 15f;
        /// <summary>
        /// Local position at the start of a drag, where an empty drop returns the character.
        /// </summary>
        private Vector3 beforePos;
        private bool isBackToPreviousLocation;
        public BoxCollider boxCollider;

        /* 모션 관련*/
        public string drag = "drag";
        public string move = "move";

        /// <summary>
        /// Last talk line number, so ShowTalk never picks the same line twice in a row.
        /// </summary>
        private int beforeTalkIndex;
        [HideInInspector] public bool isSelectRoom;

        private void Awake()
        {
            skeletonAnimation = GetComponent<SkeletonAnimation>();
            chTransform = transform;
        }

        public void Setting(string characterName, Transform roomTransform, GameObject bubbleObject, bool isRoom)
        {
            this.characterName = characterName;
            talkBubble = NGUITools.AddChild(bubblePanelObject, bubbleObject).GetComponent<TalkBubble>();

            // The boundary is set before GetPos places the character, because GetPos reads it.
            SetCharacterBoundary(isRoom);

            // In a room the bubble shows "..." at once and its cycle starts after a random delay;
            // outside a room the bubble stays hidden.
            if (isRoom == true)
            {
                nowRoomTransform = roomTransform;
                ShowTalkBubble(true);
                HideTalk();
            }
            else
            {
                talkBubble.gameObject.SetActive(false);
            }

            chTransform.SetParent(roomTransform);
            chTransform.localPosition = GetPos();
            destination = new GameObject().transform;
            destination.name = "destination";
            destination.SetParent(roomTransform);
            StartMove();
        }

        /// <summary>
        /// Restarts the bubble cycle; with isStart it first waits a random whole 4 to 9 seconds,
        /// since the int Random.Range excludes its upper bound.
        /// </summary>
        public void ShowTalkBubble(bool isStart)
        {
            if (talkIEnumerator != null)
                StopCoroutine(talkIEnumerator);

            talkIEnumerator = TalkIEnumerator(isStart);
            StartCoroutine(talkIEnumerator);
        }

        private void HideTalkBubble()
        {
            if (talkIEnumerator != null)
                StopCoroutine(talkIEnumerator);

            talkBubble.gameObject.SetActive(false);
        }

        /// <summary>
        /// Shows the bubble, waits 4 to 9 s, hides the talk, waits 2 s and then calls
        /// ShowTalkBubble, which stops this coroutine and starts a new one, so the cycle repeats
        /// until HideTalkBubble.
        /// </summary>
        private IEnumerator TalkIEnumerator(bool isStart)
        {
            if(isStart == true)
                yield return new WaitForSeconds(Random.Range(4, 10));
            if(talkBubble.gameObject.activeSelf == false)
            {
                talkBubble.gameObject.SetActive(true);
            }
            if(isSelectRoom)
            {
                ShowTalk();
            }
            else
            {
                HideTalk();
            }
            yield return new WaitForSeconds(Random.Range(4, 10));
            talkBubble.HideTalk();
            yield return new WaitForSeconds(2f);
            ShowTalkBubble(false);
        }
        public void ShowTalk()
        {
            int randomIndex = 1;
            do
            {
                // Picks 1 to 3 until it differs from the previous line; on the first call
                // beforeTalkIndex is 0, so any pick is kept. The key is characterName followed by
                // "Talk" and the two-digit number, such as "Talk02".
                randomIndex = Random.Range(1, 4);
            } while (beforeTalkIndex == randomIndex);

            beforeTalkIndex = randomIndex;

            talkBubble.ShowTalk(NGUILocalization.GetValue(new StringBuilder(characterName).Append("Talk").Append(beforeTalkIndex.ToString("00")).ToString()));
        }

        public void HideTalk()
        {
            talkBubble.ShowTalk("...");
        }

        /// <summary>
        /// A room allows x from -1.6 to 1.6 and z from 0 to 0.2 at local height -0.48; the shelter
        /// area allows x from -3 to 3 on z = 0 at -0.03.
        /// </summary>
        private void SetCharacterBoundary(bool isRoom)
        {
            if (isRoom)
            {
                posY = -0.48f;
                maxPos = new Vector2(1.6f, 0.2f);
                minPos = new Vector2(-1.6f, 0f);
            }
            else
            {
                posY = -0.03f;
                maxPos = new Vector2(3f, 0f);
                minPos = new Vector2(-3f, 0f);
            }
        }

        private void StartMove()
        {
            // Picks a new target, faces it and loops the move animation; Update walks only while
            // isMove is true.
            destination.localPosition = GetPos();
            isMove = true;
            CheckDirection();
            skeletonAnimation.AnimationState.SetAnimation(0, move, true);
        }

        public void DragStart()
        {
            // Stopping the walk lets ShelterCamera place the character under the finger; the
            // larger scale and sorting order 20 draw it above the rest.
            isMove = false;
            skeletonAnimation.AnimationState.SetAnimation(0, drag, true);
            skeletonAnimation.gameObject.GetComponent<MeshRenderer>().sortingOrder = 20;
            chTransform.localScale = new Vector3(0.104f, 0.104f, 0.104f);
            HideTalkBubble();

            beforePos = chTransform.localPosition;
        }

        // 가장 가까운 방이나 타워를 클릭했을때
        public void DragInARoom(Transform roomTransform)
        {
            // Restores the normal scale and sorting order before the character is placed in its
            // new spot.
            chTransform.localScale = new Vector3(0.08f, 0.08f, 0.08f);
            skeletonAnimation.gameObject.GetComponent<MeshRenderer>().sortingOrder = 10;

            //드래그 되기 전과 후 방의 ID
            string preRoomId = "", roomId = "";

            if(roomTransform.CompareTag("Room") == true)
            {
                RoomManager newRoom = roomTransform.GetComponent<RoomManager>();

                // 방 배치수를 넘은 경우 빈 공간으로 간주.
                if(newRoom.shelterCharacterList.Count >= 3)
                {
                    DragInAnEmptySpace();
                    return;
                }

                // Only a drop into a different room changes the room lists and is saved to the
                // server; a drop into the same room just restarts the bubble and the walk.
                if (nowRoomTransform == null || nowRoomTransform.Equals(roomTransform) == false)
                {
                    if (nowRoomTransform != null)
                    {
                        RoomManager beforeRoom = nowRoomTransform.GetComponent<RoomManager>();
                        beforeRoom.shelterCharacterList.Remove(this);

                        beforeRoom.gameRoomDataInfo.userRoomData.roomCharacterList.Remove(characterName);

                        preRoomId = beforeRoom.gameRoomDataInfo.roomDataInfo.id;
                    }
                    nowRoomTransform = roomTransform;

                    newRoom.gameRoomDataInfo.userRoomData.roomCharacterList.Add(characterName);
                    newRoom.shelterCharacterList.Add(this);

                    roomId = newRoom.gameRoomDataInfo.roomDataInfo.id;

                    chTransform.SetParent(roomTransform.transform);
                    destination.SetParent(roomTransform.transform);

                    // Arriving from the shelter area sends an empty preRoomId.
                    RequestSaveRoomCharacterToWebServer(characterName, preRoomId, roomId);
                }
                ShowTalkBubble(false);
                SetCharacterBoundary(true);
            }

            else if(roomTransform.CompareTag("Shelter") == true)
            {
                // Leaving for the shelter area sends an empty roomId; when the character was
                // already there both ids are empty, so the request logs an error and is not sent.
                if (nowRoomTransform != null)
                {
                    RoomManager beforeRoom = nowRoomTransform.GetComponent<RoomManager>();
                    beforeRoom.shelterCharacterList.Remove(this);

                    beforeRoom.gameRoomDataInfo.userRoomData.roomCharacterList.Remove(characterName);

                    preRoomId = beforeRoom.gameRoomDataInfo.roomDataInfo.id;
                }
            
                // The character is reparented only when it leaves a room; one already in the
                // shelter area keeps its parent.
                if (nowRoomTransform != null)
                {
                    chTransform.SetParent(roomTransform.transform);
                    destination.SetParent(roomTransform.transform);
                }

                nowRoomTransform = null;
                SetCharacterBoundary(false);

                RequestSaveRoomCharacterToWebServer(characterName, preRoomId, roomId);
            }
            else
            {
                DragInAnEmptySpace();
            }
            // The dropped x is kept but clamped to the new range, while y and z come from a fresh
            // random point; for example x = 2.5 dropped into a room becomes 1.6.
            Vector3 posY = GetPos();
            posY.x = chTransform.localPosition.x;
            posY.x = minPos.x > posY.x ? minPos.x : posY.x;
            posY.x = maxPos.x < posY.x ? maxPos.x : posY.x;
            chTransform.localPosition = posY;
            StartMove();
        }

        // 빈 공간 클릭했을 때
        public void DragInAnEmptySpace()
        {
            // Update slides the character back to beforePos at speed 10, and it keeps its enlarged
            // drag scale until BackToPreviousLocationEnd.
            isBackToPreviousLocation = true;
            backSpeed = 10f;
        }

        /// <summary>
        /// Snaps exactly onto beforePos, restores the normal scale and restarts the bubble and the
        /// walk.
        /// </summary>
        public void BackToPreviousLocationEnd()
        {
            isBackToPreviousLocation = false;
            chTransform.localScale = new Vector3(0.08f, 0.08f, 0.08f);
            chTransform.localPosition = beforePos;
            ShowTalkBubble(false);
            StartMove();
        }

        private void CheckDirection()
        {
            // Faces the skeleton right when the target's local x is larger, otherwise left.
            if (chTransform.localPosition.x < destination.localPosition.x)
            {
                skeletonAnimation.skeleton.ScaleX = 1f;
            }
            else
            {
                skeletonAnimation.skeleton.ScaleX = -1f;
            }
        }

        private Vector3 GetPos()
        {
            // Float Random.Range is inclusive at both ends, so every point in the current boundary
            // can be picked.
            float randomRangeX = Random.Range(minPos.x, maxPos.x);
            float randomRangeZ = Random.Range(minPos.y, maxPos.y);
            return new Vector3(randomRangeX, posY, randomRangeZ);
        }

        private void Update()
        {
            if (isBackToPreviousLocation == true)
            {
                // Within 0.2 the character snaps home; within 3 the speed drops by 30 per second
                // until it falls below 4. From 10 at 60 fps it loses 0.5 a frame and settles at
                // 3.5.
                direction = beforePos - chTransform.localPosition;
                chTransform.Translate(direction.normalized * Time.deltaTime * backSpeed);

                float distance = Vector3.Distance(chTransform.localPosition, beforePos);
                if(distance < 0.2f)
                {
                    BackToPreviousLocationEnd();
                }
                else if(distance < 3f)
                {
                    backSpeed = backSpeed < 4f ? backSpeed : backSpeed - Time.deltaTime * 30f;
                }
            }

            if (isMove == true)
            {
                // The step direction uses world positions, while arrival is checked on local
                // positions under the shared parent.
                direction = destination.position - chTransform.position;
                chTransform.Translate(direction.normalized * Time.deltaTime * moveSpeed);
                if (Vector3.Distance(chTransform.localPosition, destination.localPosition) < 0.2f)
                {
                    destination.localPosition = GetPos();
                    CheckDirection();
                }
            }
        }

        void RequestSaveRoomCharacterToWebServer(string cardId = "", string preRoomId = "", string roomId = "")
        {
            // Needs a character id and at least one room id; otherwise it only logs an error.
            if(string.IsNullOrEmpty(cardId) || (string.IsNullOrEmpty(preRoomId) && string.IsNullOrEmpty(roomId)))
            {
                Debug.LogError("방 캐릭터 배치 단일 데이터 저장요청 불가능!");
                return;
            }

            // The flag stays set until the callback clears it.
            GameData.isCheckWebMessage = true;
            string url = "/room/deployCharacter";
            List<WebParameter> webParameters = new List<WebParameter>();
            webParameters.Add(new WebParameter("cmd", "save_deployed_character_in_room"));
            webParameters.Add(new WebParameter("userId", GameData.userDataInfo.userData.id));
            webParameters.Add(new WebParameter("cardId", cardId));
            webParameters.Add(new WebParameter("preRoomId", preRoomId));
            webParameters.Add(new WebParameter("roomId", roomId));
            StartCoroutine(WebManager.Instance.RequestToWebServer(url, webParameters, CallbackSaveRoomCharacterToWebServer));
        }

        void CallbackSaveRoomCharacterToWebServer(string wwwStr)
        {
            // Clears the flag set by the request, logs the raw response and parses it as a
            // WebResult.
            GameData.isCheckWebMessage = false;

            Debug.Log(wwwStr);
            WebResult webResult = JsonUtility.FromJson<WebResult>(wwwStr);
            int resultCode = webResult.resultCode;
        }
    }

}
