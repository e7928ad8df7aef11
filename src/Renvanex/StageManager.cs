/*
 * Runs the stage selection scene in two views. The first is a chapter carousel, built once in
 * Start; the second is a stage list, rebuilt each time a centred chapter is tapped. Start finds
 * the latest cleared stage and unlocks chapters from it. A coroutine then springs the carousel to
 * the last unlocked chapter, and ChapterSetting fills the header when that motion ends. A stage
 * panel's battle button calls StageBattle, which checks energy, asks the web server to charge the
 * stage cost and, on success, opens a story or the battle scene. Selection state is shared through
 * GameData.
 */
using System.Collections.Generic;
using System.Collections;
using System.Text;
using System.Linq;
using UnityEngine;

namespace Renvanex
{
    /// <summary>
    /// 스테이지 선택 씬 매니저.
    /// </summary>
    public class StageManager : MonoBehaviour
    {
        /// <summary>
        /// Leaves for the lobby scene, but the click is ignored while any drag-and-drop item is
        /// still being dragged.
        /// </summary>
        public UIButton bakcButton;

        /// <summary>
        /// 챕터 보는 뷰 오브젝트.
        /// </summary>
        public GameObject chpaterViewObject;

        /// <summary>
        /// 챕터 스크롤뷰 오브젝트.
        /// </summary>
        public GameObject chapterScrollViewObject;

        /// <summary>
        /// 챕터 그리드 트랜스폼.
        /// </summary>
        public Transform chapterGridTransform;

        /// <summary>
        /// 챕터 배경 스프라이트.
        /// </summary>
        public UISprite chapterBgSprite;

        /// <summary>
        /// 챕터 라벨.
        /// </summary>
        public UILabel chapterLabel;

        /// <summary>
        /// 챕터 타이틀 라벨.
        /// </summary>
        public UILabel chapterTitleLabel;

        /// <summary>
        /// 챕터 팬널.
        /// </summary>
        public GameObject chapterPanelObject;

        /// <summary>
        /// Index of the highest unlocked chapter. It is set while the chapter panels are built and
        /// read by FirstOnFinished to fill the header after the first scroll.
        /// </summary>
        private int startIndex;

        /// <summary>
        /// 스테이지 보는 뷰 오브젝트.
        /// </summary>
        public GameObject stageViewObject;

        /// <summary>
        /// 뒤로 가기 버튼.
        /// </summary>
        public UIButton backButton;

        /// <summary>
        /// 스테이지 스크롤뷰 오브젝트.
        /// </summary>
        public GameObject stageScrollViewObject;

        /// <summary>
        /// 스테이지 그리드 트랜스폼.
        /// </summary>
        public Transform stageGridTransform;

        /// <summary>
        /// Cached in Start from stageGridTransform so StageSetting can re-lay the pooled panels.
        /// </summary>
        private UIGrid stageGrid;

        private UIPanel stageScrollViewPanel;

        private List<StageData> stageDataList = new List<StageData>();

        /// <summary>
        /// 스테이지 챕터 라벨.
        /// </summary>
        public UILabel stageChapterLabel;

        /// <summary>
        /// 스테이지 챕터 타이틀 라벨.
        /// </summary>
        public UILabel ctageChapterTitleLabel;

        /// <summary>
        /// Scroll view Y and grid position are captured in Start. Every StageSetting call then
        /// scrolls from the same baseline rather than from wherever the previous chapter left off.
        /// </summary>
        private float stageScrollViewStartY;

        private Vector3 stageGridStartPos;

        /// <summary>
        /// 스테이지 팬널 오브젝트.
        /// </summary>
        public GameObject stagePanelObject;

        /// <summary>
        /// Pool of stage panels, grown by StageSetting when a chapter has more stages than any
        /// shown before. Index j holds the panel for stage j of the current chapter.
        /// </summary>
        private List<StagePanel> stagePanelList = new List<StagePanel>();

        private static StageManager instance;

        /// <summary>
        /// Returns StageManager's Instance.
        /// </summary>
        public static StageManager Instance
        {
            // Looks the scene up with FindObjectOfType on first use and caches it; when none
            // exists it logs and returns null.
            get
            {
                if (!instance)
                {
                    instance = FindObjectOfType(typeof(StageManager)) as StageManager;

                    if (!instance)
                    {
                        Debug.Log("StageManager 찾을 수 없음");
                    }
                }

                return instance;
            }
        }

        private void Start()
        {
            // A non-null selected stage means a stage was chosen before this scene loaded, so the
            // resource bar is refreshed. After a win, a story flagged to play in the lobby
            // afterwards is started with the LA tag.
            if (GameData.selectStageData != null)
            {
                TopMenuManager.Instance.UseResource();

                // 스토리 스테이지 플레이 이후 처리
                if (GameData.selectStageData.isLobbyAfterStory && GameData.prevResult.Equals("win"))
                {
                    StoryManager.Instance.Setting(GameData.selectStageData, "LA", true);
                }
            }

            TopMenuManager.Instance.gameObject.SetActive(true);

            bakcButton.onClick.Add(new EventDelegate(() =>
            {
                if (UIDragDropItem.draggedItems.Count == 0)
                {
                    if (SoundManager.Instance != null)
                    {
                        SoundManager.Instance.EffectSoundPlay("Button");
                    }
                    
                    SceneLoadManager.Instance.ChangeScene("Lobby", SceneLoadManager.SCENE_TYPE.NORMAL);
                }
            }));

            this.chpaterViewObject.SetActive(true);
            this.stageViewObject.SetActive(false);

            // Returns from the stage list to the chapter carousel; the stage panels stay pooled
            // under the grid for the next chapter.
            this.backButton.onClick.Add(new EventDelegate(() =>
            {
				if (SoundManager.Instance != null)
				{
					SoundManager.Instance.EffectSoundPlay("Button");
				}
	            
                this.chpaterViewObject.SetActive(true);
                this.stageViewObject.SetActive(false);
            }));
            
            // These must be read before any StageSetting call moves the grid or scroll view, since
            // they serve as the reset baseline.
            this.stageScrollViewStartY = this.stageScrollViewObject.transform.localPosition.y;
            this.stageGridStartPos = this.stageGridTransform.localPosition;
            this.stageScrollViewPanel = this.stageScrollViewObject.GetComponent<UIPanel>();
            this.stageGrid = this.stageGridTransform.GetComponent<UIGrid>();

            UIScrollView chapterScrollView = this.chapterGridTransform.parent.GetComponent<UIScrollView>();

            ClearStageData clearStageData = null;

            // 최근달성 스테이지 객체 저장
            if (GameData.userDataInfo.clearStageDataList.Count != 0)
            {
                // The latest clear is the highest chapter, then the highest stage within it; for
                // example, clears 1-5, 2-1 and 2-3 yield 2-3. With no clears, a default record is
                // used instead.
                clearStageData = GameData.userDataInfo.clearStageDataList
                    .OrderByDescending(clearData => clearData.chapterNumber)
                    .ThenByDescending(clearData => clearData.stageNumber)
                    .First();
            }
            else
            {
                clearStageData = new ClearStageData(1, 1, 0, 0);
            }
            
            // 챕터 생성
            Transform nowPanelTransform = null;
            for (int i = 0; i < GameData.chapterDataList.Count; i++)
            {
                Transform chapterPanelTransform = NGUITools.AddChild(this.chapterGridTransform.gameObject, this.chapterPanelObject).transform;

                // Copied into a local so each click delegate captures its own chapter index
                // instead of the single loop variable shared by all iterations.
                int chapterIndex = i;

                ChapterPanel cp = chapterPanelTransform.GetComponent<ChapterPanel>();

                StringBuilder chapterIo = new StringBuilder();
                chapterIo.Append("Chapter").Append((i + 1).ToString("00"));

                // A chapter is unlocked when its index is below the latest cleared chapter number,
                // or equals it and every stage of that chapter is cleared; the index is zero-based
                // while chapterNumber is one-based, so with latest clear 2-3 chapters 0 and 1
                // unlock, and chapter index 2 unlocks only if stage 3 is chapter 2's last stage.
                if (i < clearStageData.chapterNumber
                    || (i == clearStageData.chapterNumber && GameData.chapterDataList[i - 1].stageDataList.Count == clearStageData.stageNumber))
                {
                    cp.SettingEnable(chapterIndex, chapterIo.ToString(), chapterScrollView);
                    // The unlocked branch runs in index order, so after the loop nowPanelTransform
                    // and startIndex point at the highest unlocked chapter.
                    nowPanelTransform = chapterPanelTransform;
                    startIndex = chapterIndex;
                }
                else
                {
                    cp.SettingDisable(chapterIndex, chapterIo.ToString(), chapterScrollView);
                }

                cp.chapterButton.onClick.Add(new EventDelegate(() =>
                {
                    if (SoundManager.Instance != null)
                    {
                        SoundManager.Instance.EffectSoundPlay("Button");
                    }
                    
                    // A tap opens the chapter only when its panel is within 10 units of the clip
                    // offset. For example, a panel at x 300 with clip offset x 295 opens its stage
                    // list. With clip offset 0, the scroll view instead springs to -300 to centre
                    // that panel first.
                    if (chapterPanelTransform.localPosition.x > chapterScrollView.panel.clipOffset.x - 10 &&
                        chapterPanelTransform.localPosition.x < chapterScrollView.panel.clipOffset.x + 10)
                    {
                        this.chpaterViewObject.SetActive(false);
                        this.stageViewObject.SetActive(true);
                        StageSetting(chapterIndex);
                    }
                    else
                    {
                        SpringPanel.Begin(chapterScrollView.gameObject, new Vector3(chapterPanelTransform.localPosition.x * -1f, -10f, 0), 10f, 0.01f);
                    }
                }));
            }

            // The coroutine starts before Reposition but waits for the end of the frame, so it
            // reads the panel position only after the grid has laid the panels out.
            StartCoroutine(ScrollMove(chapterScrollView, nowPanelTransform));
            this.chapterGridTransform.GetComponent<UIGrid>().Reposition();
        }

        IEnumerator ScrollMove(UIScrollView chapterScrollView, Transform nowPanelTransform)
        {
            yield return new WaitForEndOfFrame();

            // Springs the carousel so the chosen panel sits in the centre (its x negated), then
            // fills the header through FirstOnFinished when the motion ends.
            SpringPanel.Begin(
            chapterScrollView.gameObject, new Vector3(nowPanelTransform.localPosition.x * -1f, -10f, 0f), 10.0f, 0.01f).onFinished = this.FirstOnFinished;
            
            yield break;
        }
        
        private void FirstOnFinished()
        {
            Instance.ChapterSetting(startIndex);
        }

        /// <summary>
        /// 스테이지 설정.
        /// </summary>
        /// <param name="index">챕터 인덱스.</param>
        private void StageSetting(int index)
        {
            // Colours and title come from the chapter record. The label text is the localized
            // chapter word followed by the one-based number, so index 2 gives that word plus 3.
            this.stageChapterLabel.color = CommonUtility.HexToColor(GameData.chapterDataList[index].color);
            this.stageChapterLabel.effectColor = CommonUtility.HexToColor(GameData.chapterDataList[index].outLineColor);

            StringBuilder chapterIo = new StringBuilder(NGUILocalization.GetValue("chapter"));
            this.stageChapterLabel.text = chapterIo.Append(index + 1).ToString();
            this.ctageChapterTitleLabel.text = NGUILocalization.GetValue(GameData.chapterDataList[index].id);

            // 스테이지 오름차순 정렬
            List<ClearStageData> showClearStageDataList
                = GameData.userDataInfo.clearStageDataList.FindAll(clearStageData => clearStageData.chapterNumber == index + 1 && clearStageData.difficulty == 1);

            // Only difficulty 1 clears of this chapter are kept (chapterNumber is one-based, hence
            // index + 1). They are sorted by stage number so the j-th record lines up with the
            // j-th stage.
            showClearStageDataList.Sort((a, b) => a.stageNumber.CompareTo(b.stageNumber));

            // 스테이지 생성
            for (int j = 0; j < GameData.chapterDataList[index].stageDataList.Count; j++)
            {
                StagePanel sp = null;
                // Panels are pooled across chapters and only created when the pool runs short;
                // extra pooled panels from a longer chapter are hidden after this loop.
                if (j == this.stagePanelList.Count)
                {
                    // 스테이지 팬널이 부족하면 생성
                    GameObject newStageGameObject = Instantiate(this.stagePanelObject);
                    Transform stagePanelTransform = newStageGameObject.transform;

                    // Parented to the grid and rescaled to 1 so UIGrid.Reposition lays it out
                    // alongside the other panels.
                    stagePanelTransform.SetParent(this.stageGridTransform);
                    stagePanelTransform.localScale = new Vector3(1f, 1f, 1f);

                    sp = stagePanelTransform.GetComponent<StagePanel>();

                    this.stagePanelList.Add(sp);
                }
                else
                {
                    // 스테이지 재 사용
                    sp = this.stagePanelList[j];
                    sp.gameObject.SetActive(true);
                }

                // 클리어한 스테이지 보다 이후의 스테이지면 비활성화
                if (showClearStageDataList.Count > j)
                {
                    // Panels are paired with clear records by position. Stages before the clear
                    // count show their record's stars, the stage at exactly that count is the next
                    // playable one, and all later stages are locked. With 3 clears, stages 0 to 2
                    // show stars, stage 3 is playable and stage 4 onward is locked.
                    sp.Setting(GameData.chapterDataList[index].stageDataList[j], showClearStageDataList[j]);
                }
                else if (showClearStageDataList.Count == j)
                {
                    sp.Setting(GameData.chapterDataList[index].stageDataList[j], GameData.chapterDataList[index], true);
                }
                else
                {
                    sp.Setting(GameData.chapterDataList[index].stageDataList[j], GameData.chapterDataList[index], false);
                }
            }

            for (int k = GameData.chapterDataList[index].stageDataList.Count; k < this.stagePanelList.Count; k++)
            {
                this.stagePanelList[k].gameObject.SetActive(false);
            }

            this.stageGrid.Reposition();

            Vector3 gridStartPos = this.stageGridStartPos;

            // The grid returns to its starting position shifted by the panel's clip region x. The
            // scroll view's y is reset before any page offset is added.
            gridStartPos.x += this.stageScrollViewPanel.baseClipRegion.x;
            this.stageGridTransform.localPosition = gridStartPos;

            Vector3 scrollViewStartPos = this.stageScrollViewObject.transform.localPosition;
            scrollViewStartPos.y = this.stageScrollViewStartY;

            // 최근 클리어한 스테이지 중앙으로 이동(1페이지당 6개 스테이지)
            if (showClearStageDataList.Count != 0)
            {
                // The offset is the clear count, capped at stageCount - 6 so the last page of six
                // is not scrolled past. With 10 stages, 3 clears give 3 and y rises by 2.5 cell
                // heights. With 8 clears, the value is capped at 4, which is 3.5 cell heights.
                int pageNumber = (showClearStageDataList.Count - 1) < (GameData.chapterDataList[index].stageDataList.Count - 6)
                    ? showClearStageDataList.Count : (GameData.chapterDataList[index].stageDataList.Count - 6);

                scrollViewStartPos.y = scrollViewStartPos.y + (this.stageGrid.cellHeight * pageNumber) - this.stageGrid.cellHeight / 2;
            }

            // Animates the scroll view to the computed position instead of snapping to it.
            SpringPanel.Begin(this.stageScrollViewObject, scrollViewStartPos, 10.0f, 0.01f);
        }

        /// <summary>
        /// 선택한 스테이지 대한 provider.
        /// </summary>
        /// <param name="stageData">스테이지 데이터.</param>
        /// <param name="difficulty">난이도</param>
        public void StageBattle(StageData stageData, int difficulty = 1)
        {
            // The selection is stored first because the web request and its callback read it from
            // GameData rather than from parameters.
            GameData.selectStageData = stageData;
            GameData.selectDifficulty = difficulty;

            // 체력 부족
            if (GameData.userDataInfo.userResourceData.energy < DeckManager.Instance.enerygCnt)
            {
                // A local energy check against DeckManager.Instance.enerygCnt stops the request
                // before it is sent; the popup's action leads to the energy shop.
                PopupManager.Instance.OpenPopup("CheckPopup").GetComponent<CheckPopupManager>()
                    .ShowCheckPopup("ENERGY", NGUILocalization.GetValue("DNHEETETS"), TopMenuManager.Instance.GoShopEnergy);
            }
            else
            {
                RequestConsumeStageCostToWebServer();
            }
        }

        /// <summary>
        /// 챕터 설정.
        /// </summary>
        /// <param name="index">챕터 인덱스.</param>
        public void ChapterSetting(int index)
        {
            // Fills the carousel header the same way StageSetting fills the stage view header,
            // adding the background colour; index is zero-based.
            this.chapterBgSprite.color = CommonUtility.HexToColor(GameData.chapterDataList[index].bgColor);
            this.chapterLabel.color = CommonUtility.HexToColor(GameData.chapterDataList[index].color);
            this.chapterLabel.effectColor = CommonUtility.HexToColor(GameData.chapterDataList[index].outLineColor);

            StringBuilder chapterIo = new StringBuilder(NGUILocalization.GetValue("chapter"));
            this.chapterLabel.text = chapterIo.Append(index + 1).ToString();

            this.chapterTitleLabel.text = NGUILocalization.GetValue(GameData.chapterDataList[index].id);
        }

        /// <summary>
        /// 웹 서버 요청.
        /// </summary>
        public void RequestConsumeStageCostToWebServer()
        {
            // Sends the user, the selected chapter, stage, difficulty and card deck. The reply
            // arrives in CallbackConsumeStageCostToWebServer through WebManager's coroutine.
            string serviceKey = "/battle/stageCost";

            List<WebParameter> parameter = new List<WebParameter>();
            parameter.Add(new WebParameter("cmd", "req_consume_stage_cost"));
            parameter.Add(new WebParameter("userId", GameData.userDataInfo.userData.id));
            parameter.Add(new WebParameter("chapterId", GameData.selectStageData.chapterId.ToString()));
            parameter.Add(new WebParameter("stageId", GameData.selectStageData.stageId.ToString()));
            parameter.Add(new WebParameter("difficultyValue", GameData.selectDifficulty.ToString()));
            parameter.Add(new WebParameter("selectCardDeck", GameData.userDataInfo.userData.selectCardDeck.ToString()));

            StartCoroutine(WebManager.Instance.RequestToWebServer(serviceKey, parameter, CallbackConsumeStageCostToWebServer));
        }
        
        private void CallbackConsumeStageCostToWebServer(string wwwStr)
        {
            Debug.Log(wwwStr);

            // The reply's resultCode picks the branch: 1 is success, 4 is not enough energy, and 2
            // and 3 show error messages. Any other code opens the confirm popup with an empty
            // message.
            WebResult webResult = JsonUtility.FromJson<WebResult>(wwwStr);

            // 스테이지 사용시 행동력 차감하게 되는 웹 서버 요청 성공
            if (webResult.resultCode == 1)
            {
                // On success, the first response entry holds the resource change. For energy, the
                // absolute change goes to the mission tracker (-5 is reported as 5), and displayed
                // energy becomes the server's current amount.
                RewardResourceData revardResourceData = JsonUtility.FromJson<RewardResourceData>(webResult.responseData[0].data);

                if (revardResourceData.resourceType.Equals(REWARD_TYPE.ENERGY.ToString()))
                {
                    List<MissionMessageData> messageData = new List<MissionMessageData>();

                    messageData.Add(new MissionMessageData("a_a_useEnergy", Mathf.Abs(revardResourceData.changeAmount)));
                    MissionDataManager.Instance.MissionDataMessage(messageData, null);

                    GameData.userDataInfo.userResourceData.energy = revardResourceData.currentAmount;
                    TopMenuManager.Instance.UseResource();
                }

                if (GameData.selectStageData.isLobbyBeforeStory)
                {
                    // A stage with a story before battle hands control to StoryManager with the LB
                    // tag instead of loading the battle scene here.
                    StoryManager.Instance.Setting(GameData.selectStageData, "LB", true);
                    return;
                }
                else
                {
                    SceneLoadManager.Instance.ChangeScene("BattleScene", SceneLoadManager.SCENE_TYPE.STORY);
                }
            }
            // 행동력이 부족함
            else if (webResult.resultCode == 4)
            {
                PopupManager.Instance.OpenPopup("CheckPopup").GetComponent<CheckPopupManager>()
                    .ShowCheckPopup("ENERGY", NGUILocalization.GetValue("DNHEETETS"), TopMenuManager.Instance.GoShopEnergy);
            }
            else
            {
                string message = "";

                // 서버 인증 실패
                if (webResult.resultCode == 2)
                {
                    message = NGUILocalization.GetValue("serverResponseError");
                }
                // 서버로 클라이언트의 데이터 이상 송신
                else if (webResult.resultCode == 3)
                {
                    message = NGUILocalization.GetValue("serverRequestError");
                }

                PopupManager.Instance.OpenPopup("ConfirmPopup").GetComponent<ConfirmPopupManager>().ShowConfirmPopup(message);
            }
        }
    }
}
