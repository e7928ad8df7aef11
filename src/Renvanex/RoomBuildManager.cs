/*
 * Builds and keeps up the scrollable list of room-build panels. Awake creates one panel for each
 * entry of GameData.gameRoomDataInfoList from index 2 on, and later calls restyle, hide or remove
 * those panels as the user's level and purchases change. PopupSetting and TutorialPopupSetting
 * match panels to room data by room id. GetUIButton and HidePanel take positions in the current
 * panel list. RoomBuildPanel calls ClosePopup after a successful purchase, which drops that panel
 * from the list and destroys it.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Renvanex
{
    public class RoomBuildManager : MonoBehaviour
    {
        private static RoomBuildManager instance;

        public static RoomBuildManager Instance
        {
            get
            {
                if (!instance)
                {
                    instance = FindObjectOfType(typeof(RoomBuildManager)) as RoomBuildManager;

                    if (!instance)
                    {
                        Debug.Log("RoomBuildManager 찾을 수 없음");
                    }
                }
                return instance;
            }
        }

        /// <summary>
        /// Holds the panels in creation order, and panel k first shows room k + 2. For example, 5
        /// rooms give 3 panels, for rooms 2, 3 and 4. Each removal in ClosePopup shifts the later
        /// positions down by one.
        /// </summary>
        private List<RoomBuildPanel> roomBuildPanelList = new List<RoomBuildPanel>();

        public GameObject panelPrefab;
        public UIScrollView scrollView;
        public UIGrid grid;

        private void Awake()
        {
            //쉘터, 눈물 시즌 주사기 방은 제외 하고 Panel을 생성 ~
            for (int i = 2; i < GameData.gameRoomDataInfoList.Count; i++)
            {
                // Creation and Setting run in two separate loops. Both start at 2 and stop at
                // Count, so the list length and the index counter stay in step.
                GameObject result = NGUITools.AddChild(grid.gameObject, panelPrefab);
                roomBuildPanelList.Add(result.GetComponent<RoomBuildPanel>());
            }

            //..RoomDataInfo 로 Setting 합니다.
            int index = 0;

            for (int i = 2; i < GameData.gameRoomDataInfoList.Count; i++)
            {
                roomBuildPanelList[index].Setting(GameData.gameRoomDataInfoList[i].roomDataInfo);
                // Each panel is given the scroll view, so dragging on a panel scrolls the whole
                // list.
                roomBuildPanelList[index].gameObject.GetComponent<UIDragScrollView>().scrollView = scrollView;
                index++;
            }
        }

        private void Start()
        {
            // In NGUI's SetAnchor argument order, this anchors the scroll view to the parent of
            // the top menu. Left, bottom and right sit on that parent's edges, and the top edge
            // sits 500 units above its bottom. Start runs after Awake, so the panels already exist
            // when ResetPosition recomputes the bounds.
            scrollView.GetComponent<UIPanel>().SetAnchor(TopMenuManager.Instance.transform.parent.gameObject, 0f, 0, 0f, 0, 1f, 0, 0f, 500);
            scrollView.ResetPosition();
        }

        /// <summary>
        /// A room with no userRoomData is not yet bought. Its panel is disabled when the user's
        /// level is below needUserLevel and enabled otherwise. Panels of bought rooms are
        /// deactivated, and the grid is repositioned so hidden panels leave no gaps. The first two
        /// rooms have no panel and so never match.
        /// </summary>
        public void PopupSetting()
        {
            //아직 구매하지 않은 방은 유저 레벨에 따라 DisablePanel 또는 EnablePanel
            for (int i = 0; i < GameData.gameRoomDataInfoList.Count; i++)
            {
                if (GameData.gameRoomDataInfoList[i].userRoomData == null)
                {
                    for (int j = 0; j < roomBuildPanelList.Count; j++)
                    {
                        if (roomBuildPanelList[j].roomDataInfo.id.Equals(GameData.gameRoomDataInfoList[i].roomDataInfo.id))
                        {
                            if (GameData.userDataInfo.userData.level < roomBuildPanelList[j].roomDataInfo.needUserLevel)
                            {
                                roomBuildPanelList[j].DisableSetting();
                            }
                            else
                            {
                                roomBuildPanelList[j].EnableSetting();
                            }
                        }
                    }
                }
            }


            //이미 구매한 아이템은 화면에서 제거
            for (int i = 0; i < GameData.gameRoomDataInfoList.Count; i++)
            {
                if (GameData.gameRoomDataInfoList[i].userRoomData != null)
                {
                    for (int j = roomBuildPanelList.Count - 1; j >= 0; j--)
                    {
                        if (roomBuildPanelList[j].roomDataInfo.id.Equals(GameData.gameRoomDataInfoList[i].roomDataInfo.id))
                        {
                            roomBuildPanelList[j].gameObject.SetActive(false);
                        }
                    }
                }
            }

            grid.Reposition();
        }

        /// <summary>
        /// index is a position in the current panel list. After removals in ClosePopup it no longer
        /// equals the room index minus 2.
        /// </summary>
        public Transform GetUIButton(int index)
        {
            return roomBuildPanelList[index].transform;
        }

        /// <summary>
        /// Unlike PopupSetting, this styles every panel by level whether or not its room is bought,
        /// and it hides none. The scroll view is pinned to the upper part of its parent, with the
        /// bottom edge 135 units below the middle, and the grid moves to y 370.
        /// </summary>
        public void TutorialPopupSetting()
        {
            //TutorialUI 잡을 수 있도록 Panel Grid 위치 재배치
            UIPanel scrollViewPanel = scrollView.GetComponent<UIPanel>();
            Transform scrollViewParentTransform = scrollView.transform.parent;

            scrollViewPanel.leftAnchor.Set(scrollViewParentTransform, 0, 0);
            scrollViewPanel.rightAnchor.Set(scrollViewParentTransform, 1f, 0);
            scrollViewPanel.topAnchor.Set(scrollViewParentTransform, 1f, 0);
            scrollViewPanel.bottomAnchor.Set(scrollViewParentTransform, 0.5f, -135f);

            Vector2 gridPosition = grid.transform.localPosition;
            gridPosition.y = 370f;
            grid.transform.localPosition = gridPosition;

            for (int i = 0; i < GameData.gameRoomDataInfoList.Count; i++)
            {
                for (int j = 0; j < roomBuildPanelList.Count; j++)
                {
                    if (roomBuildPanelList[j].roomDataInfo.id.Equals(GameData.gameRoomDataInfoList[i].roomDataInfo.id))
                    {
                        if (GameData.userDataInfo.userData.level < roomBuildPanelList[j].roomDataInfo.needUserLevel)
                        {
                            roomBuildPanelList[j].DisableSetting();
                        }
                        else
                        {
                            roomBuildPanelList[j].EnableSetting();
                        }
                    }
                }
            }

            grid.Reposition();
        }

        public void HidePanel(int index)
        {
            roomBuildPanelList[index].gameObject.SetActive(false);
            grid.Reposition();
        }

        /// <summary>
        /// This is the reverse of the tutorial layout. The scroll view takes the lower part of its
        /// parent, with the top edge 135 units above the middle, and the grid goes to y 145. The
        /// grid is not repositioned here.
        /// </summary>
        public void ResetScrollPosition()
        {
            UIPanel scrollViewPanel = scrollView.GetComponent<UIPanel>();
            Transform scrollViewParentTransform = scrollView.transform.parent;

            scrollViewPanel.leftAnchor.Set(scrollViewParentTransform, 0, 0);
            scrollViewPanel.rightAnchor.Set(scrollViewParentTransform, 1f, 0);
            scrollViewPanel.topAnchor.Set(scrollViewParentTransform, 0.5f, 135f);
            scrollViewPanel.bottomAnchor.Set(scrollViewParentTransform, 0, 0);

            Vector2 gridPosition = grid.transform.localPosition;
            gridPosition.y = 145f;
            grid.transform.localPosition = gridPosition;
        }

        /// <summary>
        /// The panel is removed from the list before Destroy, so later loops over
        /// roomBuildPanelList never reach a destroyed panel.
        /// </summary>
        public void ClosePopup(RoomBuildPanel roomBuildPanel)
        {
            roomBuildPanelList.Remove(roomBuildPanel);
            Destroy(roomBuildPanel.gameObject);

            PopupManager.Instance.ClosePopup();
        }
    }
}
