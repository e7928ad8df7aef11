/*
 * Shows popups as a stack, each on its own NGUI panel ten depth units above the one beneath it,
 * with one shared background sprite kept on the top panel. OpenPopup instantiates a popup from
 * Resources "Popup/<name>" the first time and caches it by name, adding panels as the stack grows.
 * The close methods pop the top name, hide that popup and the panel above the remaining stack, and
 * move the background down. Panels and popup objects are not destroyed here, only hidden and
 * reused.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace Renvanex
{
    public class PopupManager : MonoBehaviour
    {
        /// <summary>
        /// Cache of every popup instantiated so far, keyed by the name passed to OpenPopup; entries
        /// stay after a popup closes.
        /// </summary>
        [ReadOnlyAttribute]
        [SerializeField]
        private Dictionary<string, GameObject> popupDictionary = new Dictionary<string, GameObject>();

        /// <summary>
        /// The panel at index n holds the popup at stack depth n + 1 and has depth (n + 1) * 10.
        /// </summary>
        public List<Transform> panelTransformList = new List<Transform>();
        private Stack<string> popupNameStack = new Stack<string>();

        /// <summary>
        /// curPopup and prevPopup change only in OpenPopup, so closing a popup does not move them
        /// back.
        /// </summary>
        private string curPopup = "";
        private string prevPopup = "";

        public UISprite background;
        public enum PopupName { ConfirmPopup, CheckPopup } // Resources "Popup/" names

        /// <summary>
        /// Looks for an existing PopupManager in the scene instead of creating one, so the scene
        /// must contain one; if none is found this logs and returns null.
        /// </summary>
        public static PopupManager Instance
        {
            get
            {
                if (!instance)
                {
                    instance = FindObjectOfType(typeof(PopupManager)) as PopupManager;

                    if (!instance)
                    {
                        Debug.Log("PopupManager 찾을 수 없음");
                    }
                }

                return instance;
            }
        }
        private void Start()
        {
            // Tapping the background closes only the top popup. It does nothing while a web
            // message check is running or an item is being dragged.
            background.transform.GetComponent<UIButton>().onClick.Add(new EventDelegate(() =>
            {
                //팝업 매니저 배경 터치시 해당 팝업 닫히는 버튼
                if (popupNameStack.Count != 0 && !GameData.isCheckWebMessage && UIDragDropItem.draggedItems.Count == 0
                    && !popupNameStack.Count.Equals(0))
                {
                    //사운드 매니저 체크
                    if (SoundManager.Instance != null)
                    {
                        SoundManager.Instance.EffectSoundPlay("Button");
                    }

                    ClosePopup();
                }
            }));
        }

        /// <summary>
        /// Clearing the static reference lets the next Instance access search the new scene.
        /// </summary>
        private void OnDestroy()
        {
            //팝업 매니저 비우기

            instance = null;

            popupDictionary.Clear();
            popupDictionary = null;
        }

        public GameObject OpenPopup(string popupName)
        {
            //팝업을 활성화 시킨다
            //매개변수 popupName 팝업 이름

            //팝업 등장 순서 체크
            popupNameStack.Push(popupName);

            //현제팝업과 이전팝업 체크
            prevPopup = curPopup;
            // Opening a name already on the stack pushes it a second time and moves the same
            // cached object to the new top panel.
            curPopup = popupName;
            GameObject checkPopup;

            //딕셔너리에 없을 경우
            if (!popupDictionary.ContainsKey(popupName))
            {
                //팝업창 생성
                string popUpPath = new StringBuilder("Popup/").Append(popupName).ToString();

                // Loaded and instantiated as a child of this manager only once per name; later
                // opens reuse the cached object.
                checkPopup = NGUITools.AddChild(gameObject, Resources.Load(popUpPath) as GameObject);

                //팝업 딕셔너리 저장
                popupDictionary.Add(popupName, checkPopup);
            }
            else
            {
                checkPopup = popupDictionary[popupName];
            }

            //팝업 별 패널 체크
            if (panelTransformList.Count < popupNameStack.Count)
            {

                // A panel is added only when the stack is deeper than ever before. For example,
                // opening a third popup while two panels exist creates a panel with depth 30 at
                // index 2.
                GameObject addPanel = NGUITools.AddChild(gameObject, true);
                //게임오브젝트에 panel 이름으로 생성한다.

                addPanel.name = "panel";

                //생성된 게임오브젝트에 UIpanel 컴포넌트 부착
                UIPanel tempPanel = addPanel.AddComponent<UIPanel>();
                tempPanel.depth = popupNameStack.Count * 10;
                panelTransformList.Add(addPanel.transform);
            }

            background.gameObject.SetActive(true);
            panelTransformList[popupNameStack.Count - 1].gameObject.SetActive(true);

            // The background moves to the same panel as the new popup. Turning the sprite off and
            // on again re-runs its enable handling after the move.
            background.transform.SetParent(panelTransformList[popupNameStack.Count - 1]);
            background.enabled = false;
            background.enabled = true;

            checkPopup.transform.SetParent(panelTransformList[popupNameStack.Count - 1]);
            checkPopup.gameObject.SetActive(true);

            return checkPopup;
        }

        public void ClosePopup()
        {
            //체크 중이 아닐 시 드래그 아이템이 없을 시, 팝업 스택이 0개가 아닐 시
            if (!GameData.isCheckWebMessage && UIDragDropItem.draggedItems.Count == 0 && !popupNameStack.Count.Equals(0))
            {
                // Hides the top popup, then the panel at the index equal to the new count, which
                // held it. The panel at index 0 stays active after the last popup closes; only the
                // background is hidden.
                popupDictionary[popupNameStack.Pop()].SetActive(false);

                //모든 팝업 비활성화 시
                if (popupNameStack.Count == 0)
                {
                    background.gameObject.SetActive(false);
                }
                else
                {
                    if (panelTransformList.Count > popupNameStack.Count)
                    {
                        panelTransformList[popupNameStack.Count].gameObject.SetActive(false);
                    }
                    background.transform.SetParent(panelTransformList[popupNameStack.Count - 1]);
                    background.enabled = false;
                    background.enabled = true;
                }
            }
        }

        /// <summary>
        /// Follows the same steps as ClosePopup but skips the web message check and plays the
        /// button sound itself.
        /// </summary>
        public void CloseCheckPopup()
        {
            //버튼으로만 사용한 팝업 닫는 스크립트
            if (UIDragDropItem.draggedItems.Count == 0 && !popupNameStack.Count.Equals(0))
            {
                //사운드 매니저 체크
                if (SoundManager.Instance != null)
                {
                    SoundManager.Instance.EffectSoundPlay("Button");
                }

                popupDictionary[popupNameStack.Pop()].SetActive(false);

                //모든 팝업 비활성화 시
                if (popupNameStack.Count == 0)
                {
                    background.gameObject.SetActive(false);
                }
                else
                {
                    if (panelTransformList.Count > popupNameStack.Count)
                    {
                        panelTransformList[popupNameStack.Count].gameObject.SetActive(false);
                    }
                    background.transform.SetParent(panelTransformList[popupNameStack.Count - 1]);
                    background.enabled = false;
                    background.enabled = true;
                }
            }
        }

        /// <summary>
        /// Pops until the stack is empty, with no drag or web message check, leaving every stacked
        /// popup and the background hidden.
        /// </summary>
        public void CloseAllPopup()
        {
            while (true)
            {
                //팝업 스택이 0개가 아닐 시 팝업 닫기 (현제꺼 있는 것 만)
                if (popupNameStack.Count != 0)
                {
                    popupDictionary[popupNameStack.Pop()].SetActive(false);

                    //마지막 팝업일 시 백그라운드 사라짐
                    if (popupNameStack.Count == 0)
                    {
                        background.gameObject.SetActive(false);
                    }
                    else
                    {
                        //다음 팝업이 존재시
                        if (panelTransformList.Count > popupNameStack.Count)
                        {
                            panelTransformList[popupNameStack.Count].gameObject.SetActive(false);
                        }
                        background.transform.SetParent(panelTransformList[popupNameStack.Count - 1]);
                        background.enabled = false;
                        background.enabled = true;
                    }
                }
                else
                {
                    break;
                }
            }
        }

        public GameObject AccessPopup(string popupName)
        {
            if (popupDictionary.ContainsKey(popupName))
            {
                return popupDictionary[popupName];
            }

            return null;
        }

        //현재 탑 패널 가져오기
        public int GetTopPanelDepth()
        {
            // Depth the next panel would get: with two popups open this returns 30, matching the
            // panel OpenPopup creates for a third.
            return (popupNameStack.Count + 1) * 10;
        }

        private static PopupManager instance;

        //현제 팝업이 있는지 체크
        public bool OnPopupCheck()
        {
            // Checks every cached popup, so any active cached popup counts whether or not it is on
            // the stack.
            foreach (KeyValuePair<string, GameObject> tempPopup in popupDictionary)
            {
                if (tempPopup.Value.activeSelf)
                {
                    return true;
                }
            }

            return false;
        }

        public GameObject GetPrevPopup()
        {
            // Returns the popup opened just before the latest OpenPopup call. It returns null if
            // that name is not cached, which includes the empty name before a second popup has
            // been opened.
            return AccessPopup(prevPopup);
        }
    }
}
