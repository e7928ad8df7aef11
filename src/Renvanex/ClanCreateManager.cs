/*
 * Drives the clan creation window: it slides in on enable, takes a clan name, mark and
 * description, and posts them to the web server. A success reply makes the user master of a joined
 * clan and updates the resource the reply names. It then closes this window and the search window
 * and opens the chat and management popups. Known failure codes show a popup, while codes not
 * handled send the request again, up to five attempts in total.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Renvanex
{
    public class ClanCreateManager : MonoBehaviour
    {
        private static ClanCreateManager instance;

        public UIButton closeButton;
        private TweenPosition tweenPosition;

        public UILabel clanNameLabel;
        public UIButton clanMarkButton;
        public UIInput clanDescriptionInput;
        public UIButton createButton;

        private int clanCreateTryCount;

        public static ClanCreateManager Instance
        {
            get
            {
                // A destroyed or never-set instance is found again with FindObjectOfType; the
                // result can still be null.
                if (!instance)
                {
                    instance = FindObjectOfType(typeof(ClanCreateManager)) as ClanCreateManager;

                    if (instance == null)
                        Debug.Log("ClanCreateManager 찾을 수 없음");
                }

                return instance;
            }
        }

        bool isOpen = false;

        // Use this for initialization
        void Awake()
        {
            tweenPosition = GetComponent<TweenPosition>();
        }

        private void OnEnable()
        {
            tweenPosition.PlayForward();
        }

        void Start()
        {
            // Buttons are wired in Start, after Awake has cached the tween that Close uses.
            closeButton.onClick.Add(new EventDelegate(() =>
            {
                if (SoundManager.Instance != null)
                    SoundManager.Instance.EffectSoundPlay("Button");
                Close();
            }));

            createButton.onClick.Add(new EventDelegate(() =>
            {
                if (SoundManager.Instance != null) SoundManager.Instance.EffectSoundPlay("Button");
                // An empty name never reaches the server; the localized clanNameNone text is shown
                // instead.
                if (!string.IsNullOrEmpty(clanNameLabel.text))
                {
                    Debug.Log("생성 버튼");
                    RequestClanCreateToWebServer();
                }
                else
                {
                    PopupManager.Instance.OpenPopup("ConfirmPopup").GetComponent<ConfirmPopupManager>().ShowConfirmPopup(NGUILocalization.GetValue("clanNameNone"));
                    Debug.Log("클랜 이름이 필요 합니다.");
                }
            }));

            clanMarkButton.onClick.Add(new EventDelegate(() =>
            {
                if (SoundManager.Instance != null) SoundManager.Instance.EffectSoundPlay("Button");
                // The mark picker is created from the Popup/ClanMarkPopup resource as a child of
                // this window the first time and reactivated later; either way it is placed at the
                // same local position.
                if (ClanMarkPopupManager.Instance == null)
                    NGUITools.AddChild(gameObject, Resources.Load("Popup/ClanMarkPopup") as GameObject);
                else
                    ClanMarkPopupManager.Instance.gameObject.SetActive(true);

                ClanMarkPopupManager.Instance.transform.localPosition = new Vector3(-27, 104, 0);
            }));
        }

        // 클랜 표식 변경
        public void ChangeClanMark(string clanMarkName)
        {
            // The chosen sprite name is also the value RequestClanCreateToWebServer sends as
            // clanMark.
            clanMarkButton.normalSprite = clanMarkName;
        }
        public void Close()
        {
            tweenPosition.PlayReverse();
            closeButton.enabled = false;
        }

        public void CheckAnimation()
        {
            // Alternates like the chat window's CheckAnimation; on the closing call it also shows
            // the search window's close button and reactivates its buttons before hiding this
            // object.
            if (isOpen)
            {
                isOpen = false;
                ClanSearchManager.Instance.closeButton.gameObject.SetActive(true);
                ClanSearchManager.Instance.ButtonActive();
                gameObject.SetActive(false);
            }
            else
            {
                isOpen = true;
                closeButton.enabled = true;
                return;
            }
        }

        void CreateComplete()
        {
            // Both windows close before the user is added to clanMemberList and the chat and
            // management popups open.
            ClanSearchManager.Instance.Close();
            Close();
            GameData.clanMemberList.Add(GameData.userDataInfo.userData);
            // 팝업 열어주기
            ClanPopupManager.Instance.OpenPopup("ClanChatPopup", ClanPopupManager.Instance.clanParentTransform);
            ClanPopupManager.Instance.OpenPopup("ClanManagerPopup", ClanPopupManager.Instance.detailParentTransform);
        }

        ///// API 요청 /////

        void RequestClanCreateToWebServer()
        {
            // Five attempts are allowed. The callback comes back here on codes it does not handle,
            // and the sixth call resets the counter and shows serverResponseError instead of
            // sending.
            if (clanCreateTryCount < 5)
            {
                clanCreateTryCount++;
                string url = "/clan/create";

                // 마크 비었으면 1번으로
                string clanMarkValue = clanMarkButton.normalSprite;
                // If no mark has been chosen the button sprite is empty, and mark_1 is sent
                // instead.
                if (string.IsNullOrEmpty(clanMarkValue))
                    clanMarkValue = "mark_1";

                    Debug.Log("클랜 데이터 : " + clanDescriptionInput.value);  
                
                List<WebParameter> parameters = new List<WebParameter>();
                parameters.Add(new WebParameter("cmd", "req_clan_create"));
                parameters.Add(new WebParameter("userId", GameData.userDataInfo.userData.id));
                parameters.Add(new WebParameter("clanName", clanNameLabel.text));
                parameters.Add(new WebParameter("clanMark", clanMarkValue));
                parameters.Add(new WebParameter("clanDescription", clanDescriptionInput.value));
                StartCoroutine(WebManager.Instance.RequestToWebServer(url, parameters, CallbackClanCreateToWebServer));
            }
            else // 실패 횟수 초기화 후 오류 안내
            {
                clanCreateTryCount = 0;
                PopupManager.Instance.OpenPopup("ConfirmPopup").GetComponent<ConfirmPopupManager>().ShowConfirmPopup(NGUILocalization.GetValue("serverResponseError"));
            }
        }

        void CallbackClanCreateToWebServer(string wwwStr)
        {
            
             Debug.Log(wwwStr);

            WebResult result = JsonUtility.FromJson<WebResult>(wwwStr);
            if(result.resultCode == 1)
            {
                WebResponseData responseData = null;
                RewardResourceData rewardResourceData = null;
                ClanData clanData = null;
                int i, length = result.responseData.Count;
                // Entries are matched by their type string; if a type appears more than once the
                // last one wins, and other types are skipped.
                for(i = 0; i < length; i++)
                {
                    responseData = result.responseData[i];
                    switch(responseData.type)
                    {
                        case "RewardResourceData":
                            rewardResourceData = JsonUtility.FromJson<RewardResourceData>(responseData.data);
                            break;
                        case "ClanData":
                            clanData = JsonUtility.FromJson<ClanData>(responseData.data);
                            break;
                    }
                }

                GameData.clanData = clanData;
                if(rewardResourceData != null)
                {
                    // Only the resource named in the reply is overwritten with its currentAmount;
                    // any other type is logged as an error.
                    switch(rewardResourceData.resourceType)
                    {
                        case "GEM":
                            GameData.userDataInfo.userResourceData.gem = rewardResourceData.currentAmount;
                            break;
                        case "COIN":
                            GameData.userDataInfo.userResourceData.coin = rewardResourceData.currentAmount;
                            break;
                        case "ENERGY":
                            GameData.userDataInfo.userResourceData.energy = rewardResourceData.currentAmount;
                            break;
                        default:
                            Debug.LogError("Undefined Value! / " + rewardResourceData.resourceType);
                            break;
                    }
                }

                GameData.userDataInfo.userData.clanId = clanData.clanId;
                GameData.userDataInfo.userData.clanName = clanData.clanName;
                GameData.userDataInfo.userData.clanPoint = clanData.clanPoint;
                GameData.userDataInfo.userData.clanRank = CLAN_RANK.MASTER;
                GameData.userDataInfo.userData.clanState = CLAN_SUBSCRIPTION_SATE.JOIN;
                GameData.clanData = clanData;
                // The description comes from the local input and replaces whatever the reply
                // carried.
                GameData.clanData.clanDescription = clanDescriptionInput.value;

                 Debug.Log("클랜 데이터 : " + clanData.clanDescription);

                CreateComplete();
            }
            else if(result.resultCode == 4)
            {
                // Code 4 reads only the first entry and, if it is a RewardResourceData, shows its
                // resourceType with the dropoutPenalty text.
                WebResponseData responseData = result.responseData[0];
                RewardResourceData rewardResourceData = null;
                if(responseData.type.Equals("RewardResourceData"))
                {
                    rewardResourceData = JsonUtility.FromJson<RewardResourceData>(responseData.data);
                    PopupManager.Instance.OpenPopup("ConfirmPopup").GetComponent<ConfirmPopupManager>().ShowConfirmPopup(rewardResourceData.resourceType, NGUILocalization.GetValue("dropoutPenalty"));
                }
            }
            else if(result.resultCode == 5)
            {
                //  해당 이름이 존재함
                PopupManager.Instance.OpenPopup("ConfirmPopup").GetComponent<ConfirmPopupManager>().ShowConfirmPopup(NGUILocalization.GetValue("duplicateName"));
                 Debug.Log("클랜이름 중복");

            }
            else if (result.resultCode == 10) // 클랜탈퇴 패널티
            {
                // Code 10 reads the first entry as remaining time and shows it with the
                // dropoutPenalty text.
                RemainingTimeData remainingTimeData = JsonUtility.FromJson<RemainingTimeData>(result.responseData[0].data);
                PopupManager.Instance.OpenPopup("ConfirmPopup").GetComponent<ConfirmPopupManager>().ShowConfirmPopup(NGUILocalization.GetValue("dropoutPenalty"), remainingTimeData.timeValue);
                 Debug.Log("클랜 패널티");
            }
            else if(result.resultCode != 6)
            {
                // Any code not handled above, except 6, sends the request again.
                RequestClanCreateToWebServer();
            }

            // Codes 1, 4, 5 and 6 reset the counter so the next press starts with five fresh
            // attempts; code 10 leaves it as it is.
            switch (result.resultCode)
            {
                case 1:
                case 4:
                case 5:
                case 6:
                    clanCreateTryCount = 0;
                    break;
            }
        }
    }
}
