/*
 * Drives the two-sided device-change popup. CheckPopup puts it in Send mode, where the current
 * user ID and a backup code are shown read-only, or in Receive mode, where the user types an ID
 * and a key. The single check button reads the inputMode flag that CheckPopup sets, so CheckPopup
 * must run before the button is used. In Receive mode the button checks both fields and posts an
 * apply request. Its callback either passes the intro-scene callback to a confirm popup or shows a
 * localized error.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace Renvanex
{
    public class ChangeDevicePopupManager : MonoBehaviour
    {
        private static ChangeDevicePopupManager instance;

        public static ChangeDevicePopupManager Instance
        {
            get
            {
                if (!instance)
                {
                    if (!instance)
                    {
                        Debug.Log("ChangeDevicePopupManager 찾을 수 없음");
                    }
                }
                return instance;
            }
        }

        public UILabel title;
        public UIButton checkButton;

        public UIInput inputUserId;
        public UIInput inputbackUpKey;


        public UILabel labelUserId;
        public UILabel labelbackUpKey;


        /// <summary>
        /// False means Send mode, where the button only closes the popup. True means Receive mode,
        /// where the button checks the fields and submits. Awake resets it to false and CheckPopup
        /// sets it.
        /// </summary>
        private bool inputMode = false;

        void Awake()
        {
            inputMode = false;

            // The handler is added once in Awake and stays across CheckPopup calls, so it branches
            // on inputMode at click time rather than at setup.
            checkButton.onClick.Add(new EventDelegate(() =>
            {
                if (SoundManager.Instance != null)
                {
                    SoundManager.Instance.EffectSoundPlay("Button");
                }

                if (!inputMode)
                {
                    PopupManager.Instance.ClosePopup();
                }
                else
                {
                    // The ID is checked before the key, so when both are empty only the ID prompt
                    // appears. The request is sent only when both fields are non-empty.
                    if (string.IsNullOrEmpty(inputUserId.value))
                    {
                        string tempMessage =("매핑할 유저 ID를 입력해주세요.");
                        PopupManager.Instance.OpenPopup("ConfirmPopup").GetComponent<ConfirmPopupManager>().ShowConfirmPopup(tempMessage);
                    }
                    else if (string.IsNullOrEmpty(inputbackUpKey.value))
                    {
                        string tempMessage =("백업키를 입력해주세요.");
                        PopupManager.Instance.OpenPopup("ConfirmPopup").GetComponent<ConfirmPopupManager>().ShowConfirmPopup(tempMessage);
                    }
                    else
                    {
                        RequestApplyChangeDeviceToWebServer();
                    }
                }
            }));

        }

        /// <summary>
        /// Any deviceValue other than "Send" or "Receive" changes nothing and keeps the previous
        /// mode and field contents. codeValue is used only in Send mode.
        /// </summary>
        public void CheckPopup(string deviceValue, string codeValue = "")
        {
            if(deviceValue == "Send")
            {
                inputMode = false;

                title.text = "기기 변경 : 데이터 보내기";

                inputUserId.value = GameData.userDataInfo.userData.id;
                inputbackUpKey.value = codeValue;

                // Disabling the UIInput components makes the filled values read-only, and the
                // darker sprite tint shows this. The Receive branch turns both back on and
                // restores white.
                inputUserId.gameObject.GetComponent<UIInput>().enabled = false;
                inputbackUpKey.gameObject.GetComponent<UIInput>().enabled = false;

                inputUserId.gameObject.GetComponent<UISprite>().color = new Color32(99, 88, 142, 255);
                inputbackUpKey.gameObject.GetComponent<UISprite>().color = new Color32(99, 88, 142, 255);
            }
            else if(deviceValue == "Receive")
            {
                inputMode = true;
                title.text = "기기 변경 : 데이터 받기";

                inputUserId.gameObject.GetComponent<UIInput>().enabled = true;
                inputbackUpKey.gameObject.GetComponent<UIInput>().enabled = true;

                inputUserId.gameObject.GetComponent<UISprite>().color = new Color32(255, 255, 255, 255);
                inputbackUpKey.gameObject.GetComponent<UISprite>().color = new Color32(255, 255, 255, 255);

                // Receive mode clears both inputs and their labels, so values shown in an earlier
                // Send session do not carry over.
                inputUserId.value = "";
                inputbackUpKey.value = "";

                labelUserId.text = "";
                labelbackUpKey.text = "";

            }
        }

        /// <summary>
        /// Sends the typed key as changeCodeValue and the typed ID as connectUserId, with the local
        /// social-platform user id as platformId. It uses the same endpoint the settings popup uses
        /// to request a code.
        /// </summary>
        void RequestApplyChangeDeviceToWebServer()
        {
            string url = "/account/userManage";
            var paramList = new System.Collections.Generic.List<WebParameter>();
            paramList.Add(new WebParameter("cmd", "apply_user_change_device"));
            paramList.Add(new WebParameter("platformId", Social.localUser.id));
            paramList.Add(new WebParameter("changeCodeValue", inputbackUpKey.value));
            paramList.Add(new WebParameter("connectUserId", inputUserId.value));
            StartCoroutine(
                WebManager.Instance.RequestToWebServer(url, paramList, CallbackApplyChangeDeviceToWebServer));
        }

        void CallbackApplyChangeDeviceToWebServer(string wwwStr)
        {
            WebResult webResult = JsonUtility.FromJson<WebResult>(wwwStr);

            // On success the confirm popup gets the localized success text, WebManager's
            // EventCallbackChangeIntroScene as its callback, and true as the third argument.
            if(webResult.resultCode == (int)RESULT_CODE.Succeed)
            {
                PopupManager.Instance.OpenPopup("ConfirmPopup").GetComponent<ConfirmPopupManager>().ShowConfirmPopup
                    (NGUILocalization.GetValue("changeDeviceSuccess"), WebManager.Instance.EventCallbackChangeIntroScene, true);
            }
            else
            {
                string message = "";

                // Result codes not listed here leave message empty, so an empty confirm popup is
                // shown for them.
                switch (webResult.resultCode)
                {
                    case (int)RESULT_CODE.ServerError:
                        message = NGUILocalization.GetValue("serverResponseError");
                        break;

                    case (int)RESULT_CODE.ClientError:
                    case (int)RESULT_CODE.WrongRequest:
                    case (int)RESULT_CODE.ServerMaintenance:
                        message = NGUILocalization.GetValue("serverRequestError");
                        break;

                    case (int)RESULT_CODE.AlreadyAccountLinked:
                        message = NGUILocalization.GetValue("alreadyAccountLinked");
                        break;
                }

                PopupManager.Instance.OpenPopup("ConfirmPopup").GetComponent<ConfirmPopupManager>().ShowConfirmPopup(message);

            }
        }
    }
}
