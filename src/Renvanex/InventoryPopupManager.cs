/*
 * Shows the player's inventory as a scrollable grid with one panel per owned unit, filtered by a
 * tab. The tab toggles wired in Start store the chosen index and redraw through Setting, which
 * hides every pooled panel and then passes either the whole GameData inventory list or its energy,
 * coin or cube subset to the list overload of PopupSetting. That overload reuses hidden panels in
 * order and instantiates new ones under the grid only when the pool runs short, so panels are
 * never destroyed. The public PopupSetting redraws whichever tab was last chosen.
 */
namespace Renvanex
{
    using System.Collections.Generic;
    using UnityEngine;

    /// <summary>
    /// 인벤토리 팝입
    /// </summary>
    public class InventoryPopupManager : MonoBehaviour
    {
        /// <summary>
        /// Instance
        /// </summary>
        private static InventoryPopupManager instance;

        /// <summary>
        /// Instance 속성값
        /// </summary>
        public static InventoryPopupManager Instance
        {
            get
            {
                // Lazily looks the manager up in the scene on first access; Unity's bool check
                // also treats a destroyed instance as missing and searches again.
                if (!instance)
                {
                    instance = FindObjectOfType(typeof(InventoryPopupManager)) as InventoryPopupManager;
                    if (!instance)
                    {
                        // When nothing is found only a log is written and null is returned, so
                        // callers must cope with a null Instance.
                        UnityEngine.Debug.Log("InventoryPopupManager 찾을 수 없음");
                    }
                }

                return instance;
            }
        }

        /// <summary>
        /// 인벤토리 패널
        /// </summary>
        private List<InventoryItemPanel> inventoryItemPanelList = new List<InventoryItemPanel>();

        /// <summary>
        /// 닫기 버튼
        /// </summary>
        public UIButton closeButton;

        /// <summary>
        /// 인벤토리 패널 프리팹
        /// </summary>
        public GameObject inventoryItemPanelPrefab;

        /// <summary>
        /// UI 스크롤 뷰
        /// </summary>
        public UIScrollView uiScrollView;

        /// <summary>
        /// UI 그리드
        /// </summary>
        public UIGrid uiGrid;

        /// <summary>
        /// 탭 토글들
        /// </summary>
        public UIToggle[] tabToggles;

        /// <summary>
        /// 탭 인덱스
        /// </summary>
        private int tabIndex = 0;

        /// <summary>
        /// Start is called before the first frame update
        /// </summary>
        private void Start()
        {
            //// 인벤토리 팝업 닫기
            this.closeButton.onClick.Add(new EventDelegate(() =>
            {
                // Closing is ignored while a web request has the shared busy flag set, so the
                // popup cannot be closed mid-request.
                if (!GameData.isCheckWebMessage)
                {
                    ////Sound Effect
                    if (SoundManager.Instance != null)
                    {
                        SoundManager.Instance.EffectSoundPlay("Button");
                    }

                    UnityEngine.Debug.Log("인벤토리 팝업 닫기");
                    PopupManager.Instance.CloseAllPopup();
                }
            }));

            for (int i = 0; i < this.tabToggles.Length; i++)
            {
                // A per-iteration copy is needed because a C# for loop shares one variable across
                // iterations; without it every lambda would see the final value of i.
                int tempIndex = i;

                ////탭 변경
                this.tabToggles[i].onChange.Add(new EventDelegate(() =>
                {
                    // onChange also fires on the toggle being switched off, so only the toggle
                    // that turns on redraws the list.
                    if (UIToggle.current.value)
                    {
                        this.tabIndex = tempIndex;
                        this.Setting(this.tabIndex);
                    }
                }));
            }
        }

        /// <summary>
        /// 팝업 새로고침
        /// </summary>
        public void PopupSetting()
        {
            // Redraws the current tab, 0 (all items) until a toggle changes it.
            this.Setting(this.tabIndex);
        }

        /// <summary>
        /// 인벤토리 설정
        /// </summary>
        /// <param name="tabIndex">탭 인덱스</param>
        private void Setting(int tabIndex)
        {
            // Hiding first keeps panels left over from a longer previous list from staying
            // visible.
            this.HideAllPanel();

            // Tab 0 shows everything; tabs 1 to 3 filter by ENERGY, COIN and CUBE. Any other index
            // leaves every panel hidden.
            switch (tabIndex)
            {
                case 0:
                    this.PopupSetting(GameData.userDataInfo.userInventoryDataList);
                    break;

                case 1:
                    this.PopupSetting(GameData.userDataInfo.userInventoryDataList.FindAll(userInventoryData => userInventoryData.rewardType == REWARD_TYPE.ENERGY));
                    break;

                case 2:
                    this.PopupSetting(GameData.userDataInfo.userInventoryDataList.FindAll(userInventoryData => userInventoryData.rewardType == REWARD_TYPE.COIN));
                    break;

                case 3:
                    this.PopupSetting(GameData.userDataInfo.userInventoryDataList.FindAll(userInventoryData => userInventoryData.rewardType == REWARD_TYPE.CUBE));
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// 인벤토리 설정
        /// </summary>
        /// <param name="userInventoryDataList">유저 인벤토리 데이터 리스트</param>
        private void PopupSetting(List<UserInventoryData> userInventoryDataList)
        {
            // Running index into the panel pool, shared across all items so their panels are laid
            // out one after another.
            int inventoryPanelPrefabIndex = 0;
            for (int i = 0; i < userInventoryDataList.Count; i++)
            {
                // Each unit of cnt gets its own panel: items with cnt 3 and 2 fill indices 0 to 4,
                // and an item with cnt 0 gets none.
                for (int n = 0; n < userInventoryDataList[i].cnt; n++)
                {
                    if (this.inventoryItemPanelList.Count > inventoryPanelPrefabIndex)
                    {
                        this.inventoryItemPanelList[inventoryPanelPrefabIndex].gameObject.SetActive(true);
                    }
                    else
                    {
                        // New panels are tied to the scroll view so dragging over them scrolls the
                        // list.
                        GameObject tempInventoryItemPanelPrefab = NGUITools.AddChild(this.uiGrid.gameObject, this.inventoryItemPanelPrefab);
                        tempInventoryItemPanelPrefab.GetComponent<UIDragScrollView>().scrollView = this.uiScrollView;
                        this.inventoryItemPanelList.Add(tempInventoryItemPanelPrefab.GetComponent<InventoryItemPanel>());
                    }

                    // Both reused and freshly created panels are filled from the same item here.
                    this.inventoryItemPanelList[inventoryPanelPrefabIndex].Setting(userInventoryDataList[i]);
                    inventoryPanelPrefabIndex++;
                }
            }

            // Lays the grid out again after panels were shown or hidden.
            this.uiGrid.Reposition();
        }

        /// <summary>
        /// 모든 패널 숨기기
        /// </summary>
        private void HideAllPanel()
        {
            for (int i = 0; i < this.inventoryItemPanelList.Count; i++)
            {
                this.inventoryItemPanelList[i].gameObject.SetActive(false);
            }
        }
    }
}
