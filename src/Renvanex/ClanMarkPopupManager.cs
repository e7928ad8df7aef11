/*
 * Fills a scrollable grid with one button per name in a fixed list of three mark sprites. Clicking
 * a button passes that name to the clan creation popup if it is active and then hides this popup.
 * The buttons are built once, in Start.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Renvanex
{
    /// <summary>
    /// 클랜마크 셋팅
    /// </summary>
    public class ClanMarkPopupManager : MonoBehaviour
    {
        private static ClanMarkPopupManager instance;
        /// <summary>
        /// 스크롤 뷰
        /// </summary>
        public UIScrollView uiscrollView;
        /// <summary>
        /// 클랜 마크 리스트 그리드
        /// </summary>
        public UIGrid uiGrid;
        /// <summary>
        /// 클랜 마크 프리팹
        /// </summary>
        public GameObject markPrefab;
        /// <summary>
        /// 클랜 마크 리스트
        /// </summary>
        List<string> clanMarkList = new List<string>() { "mark_1", "mark_2", "mark_3" };
        /// <summary>
        /// ClanMarkPopupManager 싱글톤
        /// </summary>
        public static ClanMarkPopupManager Instance
        {
            get
            {
                if (!instance)
                {
                    instance = FindObjectOfType(typeof(ClanMarkPopupManager)) as ClanMarkPopupManager;

                    if (!instance)
                    {
                        Debug.Log("ClanMarkPopupManager 찾을 수 없음");
                    }
                }

                return instance;
            }
        }
        /// <summary>
        /// 시작시
        /// </summary>
        private void Start()
        {
            for (int dwIndex = 0; dwIndex < clanMarkList.Count; dwIndex++)
            {
                GameObject tempItem = NGUITools.AddChild(uiGrid.gameObject, markPrefab);
                // Each item is told which scroll view to drag, so dragging on a mark scrolls the
                // list.
                tempItem.GetComponent<UIDragScrollView>().scrollView = uiscrollView;

                UIButton tempButton = tempItem.GetComponent<UIButton>();
                // The mark name doubles as the button's normal sprite, so each button looks like
                // the mark it selects.
                tempButton.normalSprite = clanMarkList[dwIndex];

                // This per-iteration copy is needed because the for-loop variable is shared by
                // every closure. Capturing dwIndex directly would give every button the final
                // value 3, which is past the end of clanMarkList.
                int index = dwIndex;

                tempButton.onClick.Add(new EventDelegate(() =>
                {
                    if (SoundManager.Instance != null)
                    {
                        SoundManager.Instance.EffectSoundPlay("Button");
                    }

                    Debug.Log("클랜 마크 변경");

                    // When the creation popup is missing or inactive, the click only closes this
                    // popup.
                    if (ClanCreateManager.Instance != null && ClanCreateManager.Instance.gameObject.activeSelf)
                    {
                        ClanCreateManager.Instance.ChangeClanMark(clanMarkList[index]);
                    }

                    gameObject.SetActive(false);
                }));

                uiGrid.Reposition();
            }
        }
    }
}
