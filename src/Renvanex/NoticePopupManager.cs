/*
 * Runs the notice popup: it fetches the notice list from the web server, shows one tab per notice
 * with the text of the selected one, and checks the cached list's version when reopened. Start
 * sends the full list request. Its callback replaces GameData.noticeList, stores the notice
 * version and builds the tabs. OnEnable sends only a version check, and only once a notice
 * language is stored and a list is cached. A stale result there replaces the cache without
 * rebuilding the tabs. Both requests retry failures for at most five sends in all, then stop
 * silently.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Renvanex
{
    public class NoticePopupManager : MonoBehaviour
    {
        #region singletone        
        private static NoticePopupManager instance;
        public static NoticePopupManager Instance
        {
            // On first use it finds the first active NoticePopupManager in the scene and caches
            // it. When none exists it logs and returns null, so callers must check the result.
            get
            {
                if (!instance)
                {
                    instance = FindObjectOfType(typeof(NoticePopupManager)) as NoticePopupManager;

                    if (!instance)
                    {
                        Debug.Log("NoticePopupManager 찾을 수 없음");
                    }
                }
                return instance;
            }
        }

        #endregion singletone

        #region notice
        public GameObject tabParentGameObject;
        List<TabButton> tabButtonList = new List<TabButton>();
        private UIGrid tabGrid;
        private UIScrollView scrollView;
        public GameObject tabButtonPrefab;
        public UILabel noticeTitleLabel;
        public UILabel noticeContentsLabel;
        public UIButton closeButton;

        private TabButton selectTabButton;
        /// <summary>
        /// Because this field is static, the chosen notice stays selected across closing and
        /// reopening the popup and is shared by every instance.
        /// </summary>
        private static int selectTabIndex = 0;

        /// <summary>
        /// Each counts the sends in the current retry sequence of its request. A success, or a call
        /// made once the count has reached 5, sets it back to 0.
        /// </summary>
        private int noticeDataTryCount = 0;
        private int noticeCheckTryCount = 0;

        /// <summary>
        /// OnEnable runs on every opening and Start runs only on the first, so later openings send
        /// just the version check.
        /// </summary>
        private void OnEnable()
        {
            // With no stored language the check is skipped, and only Start's full request is sent.
            if (string.IsNullOrEmpty(PlayerPrefs.GetString("noticeLanguage", "")))
            {
                return;
            }
            if (WebManager.Instance != null && GameData.noticeList != null)
            {
                RequestCheckNoticeToWebServer();
            }
        }
        private void Start()
        {
            closeButton.onClick.Add(new EventDelegate(() =>
            {
                if (SoundManager.Instance != null) SoundManager.Instance.EffectSoundPlay("Button");
                PopupManager.Instance.ClosePopup();
            }));
            tabGrid = tabParentGameObject.GetComponent<UIGrid>();
            if (WebManager.Instance != null)
            {
                RequestNoticeDataToWebServer();
            }
        }

        /// <summary>
        /// Adds one tab per cached notice, labelled with its date. The notice at selectTabIndex
        /// fills the text and its tab is highlighted.
        /// </summary>
        private void InitTap()
        {
            List<NoticeData> noticeDataList = GameData.noticeList;
            // Tabs follow the order of the list. If selectTabIndex is past the end, no tab is
            // highlighted and the text labels keep their old content.
            for (int index = 0; index < noticeDataList.Count; ++index)
            {
                tabButtonList.Add(NGUITools.AddChild(tabParentGameObject, tabButtonPrefab).GetComponent<TabButton>());
                tabButtonList[index].buttonLabel.text = CommonUtility.ChangeDateSet(noticeDataList[index].getTime);

                if (index == selectTabIndex)
                {
                    noticeTitleLabel.text = noticeDataList[index].title;
                    noticeContentsLabel.text = noticeDataList[index].contents;
                }

                // The index is copied on each pass because otherwise every closure would share the
                // one loop variable and see its final value.
                int tempIndex = index;
                tabButtonList[index].GetComponent<UIDragScrollView>().scrollView = scrollView;
                tabButtonList[index].GetComponent<UIButton>().onClick.Add(new EventDelegate(() =>
                {
                    if (SoundManager.Instance != null) SoundManager.Instance.EffectSoundPlay("Button");
                    // Clicking the tab that is already selected does nothing. Clicking another tab
                    // stores its index in the static field, highlights it and fills the text.
                    if (selectTabButton != tabButtonList[tempIndex])
                    {
                        ButtonSound();
                        selectTabIndex = tempIndex;
                        SettingTab(tabButtonList[tempIndex]);
                        noticeTitleLabel.text = noticeDataList[tempIndex].title;
                        noticeContentsLabel.text = noticeDataList[tempIndex].contents;
                    }
                }));

                if (selectTabIndex == index)
                {
                    SettingTab(tabButtonList[index]);
                }
            }
            tabGrid.Reposition();
        }

        /// <summary>
        /// Puts the previous tab back to the off sprite at 200x75 and gives the new tab the on
        /// sprite at 220x80, then records it, so only one tab looks selected.
        /// </summary>
        void SettingTab(TabButton tabButton)
        {
            if (selectTabButton != null)
            {
                selectTabButton.buttonSprite.spriteName = "main_button_off";
                selectTabButton.buttonSprite.SetDimensions(200, 75);
                selectTabButton.buttonLabel.effectColor = new Color(0.272f, 0.272f, 0.272f, 1);
            }
            tabButton.buttonSprite.spriteName = "main_button_on";
            tabButton.buttonSprite.SetDimensions(220, 80);
            tabButton.buttonLabel.effectColor = new Color(0.574f, 0.262f, 0.0f, 1);
            selectTabButton = tabButton;
        }

        void ButtonSound()
        {
            if (SoundManager.Instance != null) SoundManager.Instance.EffectSoundPlay("Button");
        }
        private void RequestNoticeDataToWebServer()
        {
            // Counts 0 to 4 send and increment. A call with the count at 5 resets it without
            // sending, so at most five sends are made in one sequence.
            if (noticeDataTryCount < 5)
            {
                noticeDataTryCount++;
                // Uses the stored notice language, or the device language when none is stored.
                string languageValue = PlayerPrefs.GetString("noticeLanguage", "");
                if (string.IsNullOrEmpty(languageValue))
                {
                    languageValue = Application.systemLanguage.ToString();
                }
                string url = "/notice/notice";
                List<WebParameter> webParameters = new List<WebParameter>
                {
                    new WebParameter("cmd", "req_noticelist_data"),
                    new WebParameter("userId", GameData.userDataInfo.userData.id),
                    new WebParameter("languageValue", languageValue)
                };
                StartCoroutine(WebManager.Instance.RequestToWebServer(url, webParameters, CallbackNoticeDataToWebServer));
            }
            else
            {
                noticeDataTryCount = 0;
            }
        }
        private void CallbackNoticeDataToWebServer(string wwwStr)
        {
            Debug.Log(wwwStr);
            WebResult webResult = JsonUtility.FromJson<WebResult>(wwwStr);
            if (webResult.resultCode == 1)//정상처리
            {
                WebResponseData webResponse = null;
                int tempInt = 0;
                int webResposneCount = webResult.responseData.Count;
                List<NoticeData> noticeDataList = null;
                UserSaveData tempUserSaveData = null;

                tempInt = 0;
                for (; tempInt < webResposneCount; ++tempInt)
                {
                    webResponse = webResult.responseData[tempInt];

                    // Only NoticeData and UserSaveData entries are used. UserSaveData must be
                    // present, because its version is read without a check.
                    if (webResponse.type.Equals("NoticeData"))
                    {
                        noticeDataList = JsonHelper.FromJson<NoticeData>(webResponse.data);
                    }
                    else if (webResponse.type.Equals("UserSaveData"))
                    {
                        tempUserSaveData = JsonUtility.FromJson<UserSaveData>(webResponse.data);
                    }
                }
                if (GameData.noticeList != null)
                {
                    // The old list object is emptied before it is replaced, so any other holder of
                    // that reference sees it empty.
                    GameData.noticeList.Clear();
                }
                GameData.noticeList = noticeDataList;
                GameData.userDataInfo.userSaveData.noticeVersion = tempUserSaveData.noticeVersion;

                InitTap();
                // Stores the device language rather than the value that was sent, so later
                // requests and checks ask for the device language.
                PlayerPrefs.SetString("noticeLanguage", Application.systemLanguage.ToString());
                PlayerPrefs.Save();
                noticeDataTryCount = 0;
            }
            else
            {
                // Any result code other than 1 retries through the counter.
                RequestNoticeDataToWebServer();
            }
        }

        private void RequestCheckNoticeToWebServer()
        {
            if (noticeCheckTryCount < 5)
            {
                noticeCheckTryCount++;
                string languageValue = PlayerPrefs.GetString("noticeLanguage", "");
                if (string.IsNullOrEmpty(languageValue))
                {
                    languageValue = Application.systemLanguage.ToString();
                }
                int noticeVersion = GameData.userDataInfo.userSaveData.noticeVersion;

                string url = "/notice/notice";
                List<WebParameter> webParameters = new List<WebParameter>
                {
                    new WebParameter("cmd", "check_noticelist"),
                    new WebParameter("userId", GameData.userDataInfo.userData.id),
                    new WebParameter("languageValue", languageValue),
                    new WebParameter("noticeVersion", noticeVersion.ToString())
                };
                StartCoroutine(WebManager.Instance.RequestToWebServer(url, webParameters, CallbackCheckNoticeToWebServer));
            }
            else
            {
                noticeCheckTryCount = 0;
            }
        }
        private void CallbackCheckNoticeToWebServer(string wwwStr)
        {
            Debug.Log(wwwStr);
            WebResult webResult = JsonUtility.FromJson<WebResult>(wwwStr);
            // Code 1 changes nothing and only resets the counter. Codes 2 and 3 retry, and code 4
            // carries a new list and version. Any other code leaves noticeCheckTryCount unchanged,
            // so that count carries over into the five sends of the next check.
            if (webResult.resultCode == 1)  //정상처리
            {
                noticeCheckTryCount = 0;
            }
            else if (webResult.resultCode == 2 || webResult.resultCode == 3)  // 데이터베이스 에러, 요청변수 에러
            {
                RequestCheckNoticeToWebServer();
            }
            else if (webResult.resultCode == 4)    //  만료된 공지사항, 재요청
            {
                WebResponseData webResponse = null;
                int tempInt = 0;
                int webResposneCount = webResult.responseData.Count;
                List<NoticeData> noticeDataList = null;
                UserSaveData tempUserSaveData = null;

                tempInt = 0;
                for (; tempInt < webResposneCount; ++tempInt)
                {
                    webResponse = webResult.responseData[tempInt];

                    if (webResponse.type.Equals("NoticeData"))
                    {
                        noticeDataList = JsonHelper.FromJson<NoticeData>(webResponse.data);
                    }
                    else if (webResponse.type.Equals("UserSaveData"))
                    {
                        tempUserSaveData = JsonUtility.FromJson<UserSaveData>(webResponse.data);
                    }
                }
                // Unlike the full request, this path does not clear the old list and does not
                // rebuild the tabs.
                GameData.noticeList = noticeDataList;
                GameData.userDataInfo.userSaveData.noticeVersion = tempUserSaveData.noticeVersion;

                PlayerPrefs.SetString("noticeLanguage", Application.systemLanguage.ToString());
                PlayerPrefs.Save();
                noticeCheckTryCount = 0;
            }
        }
        #endregion notice
    }
}
