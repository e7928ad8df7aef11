/*
 * Drives the clan search panel, which slides in with a TweenPosition, takes a search term, queries
 * the web server and lists the results in a pooled scroll grid. The close and search buttons start
 * disabled. Text changes re-enable search, and a search is sent only when the term differs from
 * the last one sent and contains none of the listed special characters. A successful reply
 * replaces GameData.clanDataList and rebuilds the panel rows; a failed one shows a localized error
 * in a confirm popup. CheckAnimation flips the open state, hiding the panel and restoring the clan
 * open button on the call after it was opened.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Renvanex
{
    public class ClanSearchManager : MonoBehaviour
    {
        private static ClanSearchManager instance;
        public static ClanSearchManager Instance
        {
            get
            {
                if (!instance)
                {
                    instance = FindObjectOfType(typeof(ClanSearchManager)) as ClanSearchManager;

                    if (!instance)
                    {
                        Debug.Log("ClanSearchManager 찾을 수 없음");
                    }
                }
                return instance;
            }
        }

        [SerializeField] public UIButton closeButton;
        private TweenPosition tweenPosition;

        [SerializeField] public UIButton createButton;
        [SerializeField] public UILabel createLabel;
        [SerializeField] public UIInput searchInput;
        [SerializeField] public UIButton searchButton;
        [SerializeField] public UILabel searchLabel;

        [SerializeField] public GameObject clanGridObjec;
        private UIGrid clanPanelListUIGrid;
        private UIScrollView uiScrollView;
        [SerializeField] public GameObject clanPanelObject;

        /// <summary>
        /// False until the first CheckAnimation call, which sets it to true; the next call resets
        /// it and hides the panel.
        /// </summary>
        private bool isOpen;

        List<ClanPanel> clanPanelList = new List<ClanPanel>();

        /// <summary>
        /// Holds the last term sent to the server, or the label's initial text. A search button
        /// press with the same text is ignored.
        /// </summary>
        private string beforeSearchText = "";

        private string regexp = "";

        void Awake()
        {
            // Character class: any single listed character anywhere in the term makes IsMatch true
            // and blocks the request.
            regexp = @"[~!@\#$%^&*\()\=+|\\/:;?""<>']";
            tweenPosition = GetComponent<TweenPosition>();
            clanPanelListUIGrid = clanGridObjec.GetComponent<UIGrid>();
            uiScrollView = clanGridObjec.transform.parent.GetComponent<UIScrollView>();
        }

        void OnEnable()
        {
            // Plays the slide-in each time the panel is enabled, including after Close hid it
            // through CheckAnimation.
            tweenPosition.PlayForward();
        }

        private void Start()
        {
            closeButton.onClick.Add(new EventDelegate(() => {
                if (SoundManager.Instance != null)
                {
                    SoundManager.Instance.EffectSoundPlay("Button");
                }
                Close();
            }));

            // The close button stays disabled until CheckAnimation marks the panel as open, so the
            // slide-in cannot be reversed while it is still playing.
            closeButton.enabled = false;

            // This reads the label's text, not the input's value, so the initial text shown on the
            // label counts as already searched.
            beforeSearchText = searchInput.label.text;

            searchInput.onChange.Add(new EventDelegate(() => {
                TextSubmit();
            }));

            searchButton.onClick.Add(new EventDelegate(() => {
                // Repeating the same term plays no sound and sends nothing.
                if (!beforeSearchText.Equals(searchInput.label.text))
                {
                    if (SoundManager.Instance != null)
                    {
                        SoundManager.Instance.EffectSoundPlay("Button");
                    }
                    Debug.Log("클랜 검색");
                    RequestSearchClanToWebServer();
                }
            }));

            searchButton.enabled = false;

            createButton.onClick.Add(new EventDelegate(() => {
                if (SoundManager.Instance != null)
                {
                    SoundManager.Instance.EffectSoundPlay("Button");
                }
                // The create button is greyed out and disabled while the create popup is open;
                // ButtonActive restores it.
                createButton.normalSprite = "completion_off";
                createLabel.effectColor = CommonUtility.HexToColor("454545FF");
                createButton.enabled = false;
                ClanPopupManager.Instance.OpenPopup("ClanCreatePopup", ClanPopupManager.Instance.detailParentTransform);
                Debug.Log("생성 버튼");
            }));
        }

        /// <summary>
        /// Empty input switches the search button to the "search" sprite with a grey effect and
        /// disables it. Any other text switches it to "application" with a green effect and enables
        /// it.
        /// </summary>
        public void TextSubmit()
        {
            if ("".Equals(searchInput.value))
            {
                searchButton.normalSprite = "search";
                searchLabel.effectColor = CommonUtility.HexToColor("454545FF");
                searchButton.enabled = false;

                return;
            }

            searchButton.normalSprite = "application";
            searchLabel.effectColor = CommonUtility.HexToColor("57A72FFF");
            searchButton.enabled = true;
        }

        public void ButtonActive()
        {
            createButton.normalSprite = "make";
            createLabel.effectColor = CommonUtility.HexToColor("B03C86FF");
            createButton.enabled = true;
        }


        public void Close()
        {
            // Reversing the tween only slides the panel out; the object is deactivated later, in
            // CheckAnimation.
            tweenPosition.PlayReverse();
            closeButton.enabled = false;
        }

        /// <summary>
        /// Reuses panels from clanPanelList as a pool, creating only the missing rows and
        /// deactivating the spare ones. For example, with 3 panels and 5 clans, panels 0 to 2 are
        /// reused and 2 are created. A later result of 2 clans reuses panels 0 and 1 and
        /// deactivates panels 2 to 4.
        /// </summary>
        void SetClanList()
        {
            List<ClanData> tempList = GameData.clanDataList;
            for (int count = 0; count < tempList.Count; ++count)
            {
                if (count >= clanPanelList.Count) //OBJect Pool 구현
                {
                    GameObject tempParticipantPanel = NGUITools.AddChild(clanGridObjec, clanPanelObject);
                    // A new row is linked to the scroll view so that dragging on it scrolls the
                    // list.
                    tempParticipantPanel.GetComponent<UIDragScrollView>().scrollView = uiScrollView;
                    clanPanelList.Add(tempParticipantPanel.GetComponent<ClanPanel>());
                }
                else
                {
                    clanPanelList[count].gameObject.SetActive(true);
                }
                //Panel Setting 합니다.
                clanPanelList[count].Setting(tempList[count], count);
            }

            for (int count = 0; count < clanPanelList.Count; ++count)
            {
                if (count >= tempList.Count) //남아돈다면...비활성화 합니다.
                {
                    clanPanelList[count].gameObject.SetActive(false);
                }
            }

            // Repositioning runs after the rows are activated and deactivated, so the grid lays
            // out only the visible rows.
            clanPanelListUIGrid.Reposition();
        }

        public void CheckAnimation()
        {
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
            }
        }

        private void RequestSearchClanToWebServer()
        {
            string searchValue = searchInput.value;
            if (!System.Text.RegularExpressions.Regex.IsMatch(searchValue, regexp))
            {
                // The term is recorded only when the request is sent, so a rejected term can be
                // pressed again after editing it.
                beforeSearchText = searchValue;
                string url = "/clan/data";
                List<WebParameter> webParameterList = new List<WebParameter>();
                webParameterList.Add(new WebParameter("cmd", "req_clan_search"));
                webParameterList.Add(new WebParameter("userId", GameData.userDataInfo.userData.id));
                webParameterList.Add(new WebParameter("searchValue", searchValue));
                StartCoroutine(WebManager.Instance.RequestToWebServer(url, webParameterList, CallbackSearchClanToWebServer));
            }else
            {
                Debug.LogError("검색어에 특수문자 포함됨");
            }
        }

        private void CallbackSearchClanToWebServer(string wwwStr)
        {
            Debug.Log(wwwStr);
            WebResult data = JsonUtility.FromJson<WebResult>(wwwStr);
            if (data.resultCode == 1)
            {
                // Only the first response entry is read. If it is not "ClanData", the list is set
                // to empty.
                WebResponseData items = data.responseData[0];
                List<ClanData> tempList = new List<ClanData>();
                if (items.type.Equals("ClanData"))
                {
                    tempList = JsonHelper.FromJson<ClanData>(items.data);
                }
                GameData.clanDataList = tempList;
                SetClanList();
            }else
            {
                string message = "";
                // Code 2 and code 3 each map to a localized message. Any other failure code leaves
                // the message empty, but the popup is still shown.
                switch(data.resultCode)
                {
                    case 2:
                        message = NGUILocalization.GetValue("serverResponseError");
                        break;
                    case 3:
                        message = NGUILocalization.GetValue("serverRequestError");
                        break;
                }
                //경고창 띄우기...
                PopupManager.Instance.OpenPopup("ConfirmPopup").GetComponent<ConfirmPopupManager>().ShowConfirmPopup(message);
            }
        }
    }
}
