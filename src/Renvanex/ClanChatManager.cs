/*
 * Shows the clan chat log in an NGUI scroll view by reusing a fixed pool of chat bubbles instead
 * of creating one per message. Awake wires the buttons and, for a joined member with no cached
 * log, fetches the log from the web server in up to five attempts. On success the callback stores
 * the log in GameData.chatDataList, builds the first screen through InitChattingUI and connects
 * the chat TCP client. While the view has vertical momentum, Update places pooled bubbles above
 * topMaxY or below bottomMinY, and the check routines return bubbles that drift more than two view
 * heights away. ChatUIUpdate appends each incoming message at the bottom.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Renvanex
{
    // 클랜 채팅들에 대한 관리하는 매니저입니다.
    public class ClanChatManager : MonoBehaviour
    {
        // 인스턴스
        private static ClanChatManager instance;
        // 스크롤 패널의 트랜스폼
        public Transform scrollPanelTransform;
        // 스크롤 패널
        private UIPanel scrollPanel;
        // 채팅 UI들의 사이즈합이 스크롤 뷰 사이즈보다 클 수 있으므로
        private float scrollViewSize = 410f;
        // UIScrollView
        private UIScrollView scrollView;
        // 채팅 차곡차곡쌓이는 테이블
        public Transform chatTableTransform;
        // 채팅 버블
        public GameObject otherUserChatBubblePanelObject, userChatBubblePanelObject;
        // 유저의 채팅 버블 스택
        private Stack<ChatBubble> userChatBubbleStack = new Stack<ChatBubble>();
        // 다른 유저와의 채팅 버블 스택
        private Stack<ChatBubble> otherUserChatBubbleStack = new Stack<ChatBubble>();
        // 채팅 칸 사이
        public int space = 10;
        // 채팅 유아이 인풋
        public UIInput chatInput;
        // 전송버튼
        public UIButton sendButton;
        // 창 닫음
        public UIButton closeButton;
        // 게임 들어온 화면에서 창 여는 트윈 컴포넌트
        private TweenPosition tweenPosition;
        // 채팅창 뒤에 작은 보기 버튼
        public UIButton detailPopupOpenButton;
        // 라벨
        public UILabel detailInfoLabel;
        // 변경된 상단 버블
        private List<ChatBubble> changeTopChatBubbleList = new List<ChatBubble>();
        // 변경된 하단 버블
        private List<ChatBubble> changeBottomChatBubbleList = new List<ChatBubble>();
        // 내용 사이즈
        private int contentsSize;
        // 시작 하단 위치
        private Vector2 bottomPos = new Vector2(0f, 40f);
        // 보여줄 채팅 최소값
        public int minChatCnt;
        // 보여줄 채팅 최대 개수
        private const int minChatMaxCnt = 10;
        // 최상위 인덱스
        // 먼저
        private int topIndex;
        // 최하위 인덱스
        // 나중에
        private int bottomIndex;
        // 하단 체크 루틴
        private IEnumerator bottomCheck;
        // 상단 체크 루틴
        private IEnumerator topcheck;
        // 이전 인덱스
        private int beforeIndex = -1;
        // 상단 체크 최대값
        private int topMaxY = 200;
        // 하단 체크 최소값
        private int bottomMinY = -256;
        // 시작 애니메이션 체크
        private bool isOpen;
        // 클랜 채팅 데이터를 얻어오는 실패 시도 횟수
        private int clanChattingDataTryCount;
        // 요청 시도횟수
        private const int requestTryMaxCount = 5;

        // 인스턴스 프로퍼티
        public static ClanChatManager Instance
        {
            get
            {
                // Unity's bool conversion treats a destroyed component as false, so a cached
                // instance whose object was destroyed is looked up again; if the scene has none,
                // null is returned after the log line.
                if (!instance)
                {
                    instance = FindObjectOfType(typeof(ClanChatManager)) as ClanChatManager;

                    if (instance == null)
                        Debug.Log("ClanChatManager 찾을 수 없음");
                }

                return instance;
            }
        }

        // Use this for initialization
        void Awake()
        {
            // The chattingGuide localized text is formatted with 150 as its argument and written
            // into the input's label.
            chatInput.label.text = string.Format(NGUILocalization.GetValue("chattingGuide"), 150);
            scrollPanel = scrollPanelTransform.GetComponent<UIPanel>();
            // The panel's real view height replaces the 410 default; Update, the check routines,
            // ChatUIUpdate and the layout in InitChattingUI all measure against it.
            scrollViewSize = scrollPanel.GetViewSize().y;
            scrollView = scrollPanelTransform.GetComponent<UIScrollView>();
            tweenPosition = GetComponent<TweenPosition>();
           
            // 닫는 버튼
            closeButton.onClick.Add(new EventDelegate(() =>
            {
                if (SoundManager.Instance != null)
                    SoundManager.Instance.EffectSoundPlay("Button");
                ClosePopup();
            }));

            // 전송 버튼
            sendButton.onClick.Add(new EventDelegate(() =>
            {
                if (SoundManager.Instance != null)
                    SoundManager.Instance.EffectSoundPlay("Button");

                // Only a member whose clan state is JOIN can send; anyone else gets a confirm
                // popup instead.
                if(GameData.userDataInfo.userData.clanState == CLAN_SUBSCRIPTION_SATE.JOIN)
                    SendChatMessage();
                else
                    PopupManager.Instance.OpenPopup("ConfirmPopup").GetComponent<ConfirmPopupManager>().ShowConfirmPopup("잘못된 요청입니다.\n가입대기");
            }));
            // The close button stays disabled until CheckAnimation runs with isOpen false, so it
            // cannot start the reverse tween before the window is marked open.
            closeButton.enabled = false;

            // 잠은 보기 버튼
            detailPopupOpenButton.onClick.Add(new EventDelegate(() =>
            {
                if (SoundManager.Instance != null)
                    SoundManager.Instance.EffectSoundPlay("Button");

                // The detail button is greyed out and disabled until ButtonActive restores it; a
                // clan master gets the management popup and every other rank the info popup, both
                // under the detail parent.
                DisableDetailPopupOpenButton();
                if (GameData.userDataInfo.userData.clanRank == CLAN_RANK.MASTER)
                    ClanPopupManager.Instance.OpenPopup("ClanManagerPopup", ClanPopupManager.Instance.detailParentTransform);
                else
                    ClanPopupManager.Instance.OpenPopup("ClanInfoPopup", ClanPopupManager.Instance.detailParentTransform);
                closeButton.gameObject.SetActive(false);
            }));

            // 채팅 데이터 받아오기
            ChattingTcpClientManager.Instance.ToString();
            // The log is requested only when none is cached and the user has joined; the try
            // counter is reset first so five fresh attempts are available.
            if(GameData.chatDataList == null || GameData.chatDataList.Count == 0)
            {
                if(GameData.userDataInfo.userData.clanState == CLAN_SUBSCRIPTION_SATE.JOIN)
                {
                    clanChattingDataTryCount = 0;
                    RequestClanChattingDataToWebServer();
                }
            }
        }


        private void OnEnable()
        {
            // Each enable replays the slide-in tween; a joined member also reconnects the chat
            // socket if it is not already connected.
            tweenPosition.PlayForward();
            if (GameData.userDataInfo.userData.clanState == CLAN_SUBSCRIPTION_SATE.JOIN)
            {
                // 채팅 서버 연결
                if(ChattingTcpClientManager.Instance.NetworkStat != NetworkStat.CONNECTED)
                {
                    ChattingTcpClientManager.Instance.ConnectToTcpServer();
                }
            }
        }

        // 채팅 UI 초기화
        public void InitChattingUI()
        {
            // Fills each pool with 15 bubbles of its style, then lays out up to ten of the newest
            // messages, stopping early once their summed slots exceed the view height. Each bubble
            // is given the scroll view, panel and this manager.
            ChatBubble chatBubble;

            for (int i = 0; i < 15; i++)
            {
                // 유저 측 채팅 버블 Instantiate
                var clone = Instantiate(userChatBubblePanelObject).transform;
                // Pooled bubbles wait under the table's parent, outside the table; the unit scale
                // is set after reparenting.
                clone.SetParent(chatTableTransform.parent);
                clone.localScale = new Vector3(1f, 1f, 1f);
                chatBubble = clone.GetComponent<ChatBubble>();
                chatBubble.uiScrollView = scrollView;
                chatBubble.scrollPanel = scrollPanel;
                chatBubble.clanChatManger = this;
                // Pop on an empty Stack throws, so at most 15 bubbles of each style can be out of
                // the pool at the same time.
                userChatBubbleStack.Push(chatBubble);

                // 다른 유저와의 채팅버블 Instantiate
                var clone2 = Instantiate(otherUserChatBubblePanelObject).transform;
                clone2.SetParent(chatTableTransform.parent);
                clone2.localScale = new Vector3(1f, 1f, 1f);
                chatBubble = clone2.GetComponent<ChatBubble>();
                chatBubble.uiScrollView = scrollView;
                chatBubble.scrollPanel = scrollPanel;
                chatBubble.clanChatManger = this;
                otherUserChatBubbleStack.Push(chatBubble);
            }

            List<ChatBubble> chatBubbleList = new List<ChatBubble>();
        
            // Log 리스트의 뒤에서부터 최소 개수만큼(Num) Push.
            // 아직 최소 개수만큼에도 미치지 못 한다면, Log 리스트의 총 개수만큼만 Push.

            if(GameData.chatDataList == null)
            {
                // A null log becomes an empty list so the count below and the Add in ChatUIUpdate
                // can run.
                GameData.chatDataList = new List<ChatData>();
            }

            // At most ten are shown at first. With 25 messages this gives 10, with 4 it gives 4,
            // and with an empty list it gives 0, so the loop below never runs.
            minChatCnt = GameData.chatDataList.Count;

            if (minChatCnt > minChatMaxCnt)
                minChatCnt = minChatMaxCnt;

            // j walks from the newest message back, in step with topIndex, so each bubble shows the
            // message its style was chosen for.
            var j = GameData.chatDataList.Count - 1;
            bool duty = false;
            // Both indices start at the newest message; topIndex moves up as older messages are
            // placed, while bottomIndex stays on the newest.
            topIndex = bottomIndex = GameData.chatDataList.Count - 1;
            var chatContentsSize = 0;
            var addSize = 0;

            for (var i = 0; i < minChatCnt; i++)
            {
                // The pool is chosen by whether the sender of the message at topIndex is this
                // user.
                if (GameData.chatDataList[topIndex].id.Equals(GameData.userDataInfo.userData.id))
                    chatBubble = userChatBubbleStack.Pop();
                else
                    chatBubble = otherUserChatBubbleStack.Pop();

                chatBubble.panelTransform.SetParent(chatTableTransform);
                // Each older message becomes the first sibling, so after the loop the table's
                // children run from oldest to newest.
                chatBubble.panelTransform.SetAsFirstSibling();

                // Because minChatCnt never exceeds the list count, j stays at 0 or above inside
                // the loop, so this branch runs on every pass.
                if (j >= 0)
                {
                    duty = false;
                    // duty marks a message sent by the clan master, compared against
                    // clanData.masterId.
                    if (GameData.clanData.masterId.Equals(GameData.chatDataList[j].id))
                        duty = true;

                    // The value returned by Setting plus space is this bubble's slot in
                    // chatContentsSize; a return of 60 with space 10 adds 70.
                    addSize = chatBubble.Setting(GameData.chatDataList[j], duty, j) + space;
                    chatBubble.gameObject.SetActive(true);
                }

                chatBubbleList.Add(chatBubble);
                chatContentsSize += addSize;

                // 스크롤 뷰 영역보다 커졌을 때 반복문 끝.
                // 조금 더 넉넉한 값을 가지고 종료해준다.
                if (chatContentsSize > scrollViewSize)
                    break;

                // The break comes before these decrements, so after an early stop topIndex still
                // names the oldest shown message; after a full run it moves one further up unless
                // it is already 0. With 25 messages and ten shown, it ends at 14.
                if (topIndex != 0)
                    --topIndex;
                
                --j;
            }

            // Content that fits the view hangs down from topMaxY (200). chatBubbleList holds the
            // newest first, so walking it backwards puts the oldest at 200; two bubbles with
            // 70-wide slots sit at 200 and 130, and bottomMinY ends at 60 for the next arrival.
            if (chatContentsSize < scrollViewSize)
            {
                bottomMinY = topMaxY;
                for (var i = chatBubbleList.Count - 1; i >= 0; i--)
                {
                    chatBubbleList[i].panelTransform.localPosition = new Vector2(0f, bottomMinY);
                    bottomMinY -= (chatBubbleList[i].bubbleSize + space);
                    contentsSize += (chatBubbleList[i].bubbleSize + space);

                    // Every placed bubble is recorded in both lists, so the check routines can
                    // return it to its pool and the Set methods can see that its index is already
                    // on screen.
                    changeTopChatBubbleList.Add(chatBubbleList[i]);
                    changeBottomChatBubbleList.Add(chatBubbleList[i]);
                }
            }
            else
            {
                // 밀어 올리는 중.
                topMaxY = bottomMinY;
                // Content taller than the view is stacked upward from bottomMinY (-256), newest
                // first, each placed after topMaxY is raised by its slot. With 70-wide slots the
                // newest sits at -186 and the next at -116, and bottomMinY stays at -256 for new
                // arrivals.
                for (var i = 0; i < chatBubbleList.Count; i++)
                {
                    topMaxY += chatBubbleList[i].bubbleSize + space;
                    chatBubbleList[i].panelTransform.localPosition = new Vector2(0f, topMaxY);
                    contentsSize += (chatBubbleList[i].bubbleSize + space);

                    changeTopChatBubbleList.Add(chatBubbleList[i]);
                    changeBottomChatBubbleList.Add(chatBubbleList[i]);
                }
            }
        }

        public void DisableDetailPopupOpenButton()
        {
            // Shows the completion_off sprite with a dark outline and stops the button from taking
            // clicks; ButtonActive undoes all three.
            detailPopupOpenButton.normalSprite = "completion_off";
            detailInfoLabel.effectColor = CommonUtility.HexToColor("454545FF");
            detailPopupOpenButton.enabled = false;
        }

        public void ClosePopup()
        {
            // Plays the slide-in tween backwards; closeButton stays disabled until the next
            // CheckAnimation call marks the window open.
            tweenPosition.PlayReverse();
            closeButton.enabled = false;
        }

        // 상세 보기 버튼 활성화
        public void ButtonActive()
        {
            // Restores the info sprite and the green outline, and lets the button take clicks
            // again.
            detailPopupOpenButton.normalSprite = "info";
            detailInfoLabel.effectColor = CommonUtility.HexToColor("57A72FFF");
            detailPopupOpenButton.enabled = true;
        }

        void Update()
        {
            // Nothing is added while the view is still. Each Set method adds at most one bubble
            // per frame, and only when the edge it extends has come within one view height of the
            // clip offset.
            if (Mathf.Abs(scrollView.currentMomentum.y) > 0)
            {
                if (topMaxY < scrollPanel.clipOffset.y + scrollViewSize)
                    SetTopChatBubble();
                if (bottomMinY > scrollPanel.clipOffset.y - scrollViewSize)
                    SetBottomChatBubble();
                
                if (beforeIndex != topIndex)
                    beforeIndex = topIndex;
            }

        }

        // 채팅을 입력한 후 전송하면 서버에 전송.
        void SendChatMessage()
        {
            // Starts from empty strings and 0, then fills in the sender, the protocol and the
            // typed text before sending it as JSON over the chat socket. The input is cleared by
            // ChatUIUpdate, not here.
            ChattingSocketData sData = new ChattingSocketData("",0, "", "");
            sData.userId = GameData.userDataInfo.userData.id;
            sData.protocol = CHATTING_PROTOCOL.CLAN_MESSAGE;
            sData.data = chatInput.value;
            ChattingTcpClientManager.Instance.SendToTcpServer(JsonUtility.ToJson(sData));
        }

        // 서버에서 전송 받은 채팅 데이터를 유니티상에 UI 추가.
        public void ChatUIUpdate(ChatData chatData)
        {
            // bottomIndex advances by one before the arriving message is appended to chatDataList
            // and shown below the current bottom.
            ++bottomIndex;

            bool duty = false;
            // Here duty means the sender is this user and picks the user pool; the master flag
            // passed to Setting is computed separately below.
            if (GameData.userDataInfo.userData.id.Equals(chatData.id))
                duty = true;

            ChatBubble chatBubble = null;

            if (duty)
                chatBubble = userChatBubbleStack.Pop();
            else
                chatBubble = otherUserChatBubbleStack.Pop();

            GameData.chatDataList.Add(chatData);

            bool master = false;
            if (GameData.clanData.masterId.Equals(chatData.id))
                master = true;

            chatBubble.Setting(chatData, master, bottomIndex);
            chatBubble.gameObject.SetActive(true);

            chatBubble.panelTransform.SetParent(chatTableTransform);
            chatBubble.panelTransform.SetAsLastSibling();
            // The bubble goes at bottomMinY, the free line under the lowest bubble, which is
            // lowered by this bubble's slot at the end.
            chatBubble.panelTransform.localPosition = new Vector2(0f, bottomMinY);

            changeTopChatBubbleList.Add(chatBubble);
            changeBottomChatBubbleList.Add(chatBubble);

            // The input is cleared for every arriving message, including ones from other members.
            chatInput.value = "";

            // If content already fills the view, the spring target moves down one slot and the
            // panel springs there. If this message is the one that makes it overflow, only the
            // overflow is added to bottomPos, without springing: view 410, content 380, bubble 50
            // and space 10 add 30. Otherwise the view is reset.
            if (contentsSize >= scrollViewSize)
            {
                bottomPos.y += chatBubble.bubbleSize + space;
                SpringPanel.Begin(scrollPanelTransform.gameObject, bottomPos, 10f, 0.01f);
            }
            else
            {
                var compareSize = contentsSize + chatBubble.bubbleSize + space;
                if (compareSize > scrollViewSize)
                {
                    bottomPos.y += (contentsSize + chatBubble.bubbleSize + space - scrollViewSize);
                } else
                {
                    scrollView.ResetPosition();
                }
            }

            // bottomMinY and contentsSize change only after the scroll decision, so the tests
            // above see the size before this bubble.
            bottomMinY -= (chatBubble.bubbleSize + space);
            contentsSize += (chatBubble.bubbleSize + space);
        }

        // 업데이트 함수에서 채팅의 상단에 추가(현재 스크롤 뷰의 상단 영역 영력부터의 경계값보다 값이 내려가면 추가함).
        void SetTopChatBubble()
        {
            // Adds the next older message above topMaxY. It stops at the first message, when
            // topMaxY is already more than two view heights above the clip offset, or when a
            // bubble for that index is already placed.
            if (topIndex <= 0)
                return;

            if (topMaxY > scrollPanel.clipOffset.y + 2 * scrollViewSize)
                return;

            // 이미 변경된 채팅 버블들의 리스트를 순회하여 해당 인덱스가 없다면 업데이트 해줌.
            ChatBubble changedBubble = changeTopChatBubbleList.Find((ChatBubble bubble) => { return bubble.index == topIndex - 1; });
            if (changedBubble != null)
                return;

            --topIndex;

            ChatBubble chatBubble;
            if (GameData.chatDataList[topIndex].id.Equals(GameData.userDataInfo.userData.id))
                chatBubble = userChatBubbleStack.Pop();
            else
                chatBubble = otherUserChatBubbleStack.Pop();

            // topMaxY is raised by Setting's return value before placing and by space afterwards,
            // so the next older bubble lands above this one with a gap. The master flag passed
            // here is false.
            topMaxY += chatBubble.Setting(GameData.chatDataList[topIndex], false, topIndex);
            chatBubble.gameObject.SetActive(true);

            chatBubble.panelTransform.SetParent(chatTableTransform);
            chatBubble.panelTransform.SetAsFirstSibling();
            chatBubble.panelTransform.localPosition = new Vector2(0f, topMaxY);

            changeTopChatBubbleList.Add(chatBubble);
            changeBottomChatBubbleList.Add(chatBubble);

            topMaxY += space;
            contentsSize += (chatBubble.bubbleSize + space);
        }

        // 업데이트 함수에서 채팅의 하단에 추가(현재 스크롤 뷰의 하단 영역 영력부터의 경계값보다 값이 올라가면 추가함).
        void SetBottomChatBubble()
        {
            // Adds the next newer message below bottomMinY unless the newest is already shown, the
            // clip-offset test fails, or a bubble already holds that index.
            if (bottomIndex == GameData.chatDataList.Count - 1)
                return;

            if (topMaxY < scrollPanel.clipOffset.y - 2 * scrollViewSize)
                return;

            // 이미 변경된 채팅 버블들의 리스트를 순회하여 해당 인덱스가 없다면 업데이트 해줌.
            ChatBubble changedBubble = changeBottomChatBubbleList.Find((ChatBubble bubble) => { return bubble.index == bottomIndex + 1; });
            if (changedBubble != null)
                return;

            ++bottomIndex;

            ChatBubble chatBubble = null;
            if (GameData.chatDataList[bottomIndex].id.Equals(GameData.userDataInfo.userData.id))
                chatBubble = userChatBubbleStack.Pop();
            else
                chatBubble = otherUserChatBubbleStack.Pop();

            // The gap is taken before placing and the bubble's height afterwards, the downward
            // mirror of SetTopChatBubble.
            bottomMinY -= space;
            chatBubble.Setting(GameData.chatDataList[bottomIndex], false, bottomIndex);
            chatBubble.gameObject.SetActive(true);

            chatBubble.panelTransform.SetParent(chatTableTransform);
            chatBubble.panelTransform.SetAsLastSibling();
            chatBubble.panelTransform.localPosition = new Vector2(0f, bottomMinY);

            changeTopChatBubbleList.Add(chatBubble);
            changeBottomChatBubbleList.Add(chatBubble);

            bottomMinY -= chatBubble.bubbleSize;
            contentsSize += (chatBubble.bubbleSize + space);
        }

        // 상단에 위치한 버블의 스택을 관리하는 루틴문 호출.
        public void TopCheck(ChatBubble chatBubble)
        {
            // Stopping the previous routine before starting a new one keeps at most one top check
            // running.
            if (topcheck != null)
                StopCoroutine(topcheck);

            topcheck = TopCheckRoutine();
            StartCoroutine(topcheck);
        }

        public IEnumerator TopCheckRoutine()
        {
            // Walks backwards so that RemoveAt(i) does not shift entries still to be visited. Each
            // bubble more than two view heights above the clip offset goes back to its pool by
            // isPlayer, leaves both lists, is hidden and moved out of the table, and contentsSize,
            // topMaxY and topIndex are adjusted.
            for (var i = changeTopChatBubbleList.Count - 1; i >= 0; i--)
            {
                // 인덱스의 맨 앞쪽에 도달하였다면 Return.
                if (topIndex >= GameData.chatDataList.Count)
                    break;

                // 값이 내 위에 있다면 해당 버블 스택에 추가시킴.
                if (changeTopChatBubbleList[i].panelTransform.localPosition.y > scrollPanel.clipOffset.y + 2f * scrollViewSize)
                {
                    ChatBubble chatBubble = changeTopChatBubbleList[i];

                    if (chatBubble.isPlayer)
                        userChatBubbleStack.Push(chatBubble);
                    else
                        otherUserChatBubbleStack.Push(chatBubble);

                    // 두 태그 중 하나에서 찾게 되면 리스트에서 제거해 준다.
                    if (changeBottomChatBubbleList.Contains(chatBubble))
                        changeBottomChatBubbleList.Remove(chatBubble);

                    changeTopChatBubbleList.RemoveAt(i);
                    chatBubble.gameObject.SetActive(false);

                    chatBubble.panelTransform.SetParent(chatTableTransform.parent);
                    contentsSize -= (chatBubble.bubbleSize + space);
                    topMaxY -= (chatBubble.bubbleSize + space);
                    ++topIndex;

                }
            }
            yield return null;
        }

        // 하단에 위치한 버블의 스택을 관리하는 루틴문 호출.
        public void BottomCheck(ChatBubble chatBubble)
        {
            if (bottomCheck != null)
                StopCoroutine(bottomCheck);

            bottomCheck = BottomCheckRoutine();
            StartCoroutine(bottomCheck);
        }

        public IEnumerator BottomCheckRoutine()
        {
            // Mirrors TopCheckRoutine for bubbles more than two view heights below the clip
            // offset: each one returned raises bottomMinY by its slot and moves bottomIndex up one
            // message. The loop stops once bottomIndex reaches 0.
            for (var i = changeBottomChatBubbleList.Count - 1; i >= 0; i--)
            {
                // 인덱스의 맨 뒤쪽에 도달하였다면 Return.
                if (bottomIndex <= 0)
                    break;

                // 값이 내 아래에 있다면 해당 버블 스택에 추가시킴.
                if (changeBottomChatBubbleList[i].panelTransform.localPosition.y < scrollPanel.clipOffset.y - 2f * scrollViewSize)
                {
                    ChatBubble chatBubble = changeBottomChatBubbleList[i];

                    if (chatBubble.isPlayer)
                        userChatBubbleStack.Push(chatBubble);
                    else
                        otherUserChatBubbleStack.Push(chatBubble);

                    // 두 태그 중 하나에서 찾게 되면 리스트에서 제거해 준다.
                    if (changeTopChatBubbleList.Contains(chatBubble))
                        changeTopChatBubbleList.Remove(chatBubble);

                    changeBottomChatBubbleList.RemoveAt(i);
                    chatBubble.gameObject.SetActive(false);

                    chatBubble.panelTransform.SetParent(chatTableTransform.parent);
                    contentsSize -= (chatBubble.bubbleSize + space);
                    bottomMinY += (chatBubble.bubbleSize + space);
                    --bottomIndex;
                }
            }
            yield return null;
        }

        public void CheckAnimation()
        {
            // Alternates on each call. The first call marks the window open and enables the close
            // button; the next marks it closed, shows the clan open button again and deactivates
            // this object.
            if (isOpen)
            {
                isOpen = false;
                ClanPopupManager.Instance.clanOpenButton.gameObject.SetActive(true);
                gameObject.SetActive(false);
            }
            else
            {
                isOpen = true;
                closeButton.enabled = true;
                return;
            }
        }

        // 클랜 채팅UI 세팅을 위한 데이터 얻어오기
        void RequestClanChattingDataToWebServer()
        {
            // Attempts one to five each send a request, and the callback comes back here on any
            // resultCode other than 1. After five failures the sixth call only resets the counter,
            // and the log stays unloaded.
            if(clanChattingDataTryCount < requestTryMaxCount)
            {
                clanChattingDataTryCount++;
                string url = "/clan/chatting";

                List<WebParameter> parameters = new List<WebParameter>();
                parameters.Add(new WebParameter("cmd", "req_clan_chatting_data"));
                parameters.Add(new WebParameter("userId", GameData.userDataInfo.userData.id));
                parameters.Add(new WebParameter("clanId", GameData.userDataInfo.userData.clanId));
                StartCoroutine(WebManager.Instance.RequestToWebServer(url, parameters, CallbackClanChattingDataToWebServer));
            }
            else // 실패 횟수 초기화
            {
                clanChattingDataTryCount = 0;
            }
        }
        void CallbackClanChattingDataToWebServer(string wwwStr)
        {
            WebResult result = JsonUtility.FromJson<WebResult>(wwwStr);
            if(result.resultCode == 1)
            {
                // The first response entry's data is read as a ChatData array and replaces the
                // cached log; the UI is built from it, and only then is the chat socket connected
                // if needed.
                GameData.chatDataList = JsonHelper.FromJson<ChatData>(result.responseData[0].data);
                InitChattingUI();
                if(ChattingTcpClientManager.Instance.NetworkStat != NetworkStat.CONNECTED)
                {
                    ChattingTcpClientManager.Instance.ConnectToTcpServer();
                }
            }
            else
            {
                RequestClanChattingDataToWebServer();
            }
        }

    }
}
