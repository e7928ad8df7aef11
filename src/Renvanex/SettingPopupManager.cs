/*
 * Settings popup. Start shows the user id and app version, sets the two sound toggles' animators
 * from the values saved in PlayerPrefs, and wires every button. The sound toggles flip the saved
 * value and inform SoundManager, and the two page buttons open an address chosen by system
 * language. The device-change button asks the server for a code and, on success, opens
 * ChangeDevicePopup in Send mode with that code. The account-linking button opens the same popup
 * in Receive mode, where the user types an id and a code from another device.
 */
using UnityEngine;

namespace Renvanex
{
    public class SettingPopupManager : MonoBehaviour
    {
        private static SettingPopupManager instance;

        public static SettingPopupManager Instance
        {
            get
            {
                if (!instance)
                {
                    instance = FindObjectOfType(typeof(SettingPopupManager)) as SettingPopupManager;
                    if (!instance)
                    {
                        Debug.Log("SettingManager 찾을 수 없음");
                    }
                }
                return instance;
            }
        }

        public UIButton closeButton;

        public UILabel userIdLabel;

        public UIButton effectSoundButton;
        public Animator effectButtonAnimation;
        public UIButton backgroundSoundButton;
        public Animator backgroundButtonAnimation;

        public UIButton privacyLinkButton;
        public UIButton deviceChangeButton;
        public UIButton accountLinkingButton;
        public UIButton userLicenseAgreementButton;

        public UILabel gameVersionLabel;

        private void Start()
        {
            // Unlike the other buttons here, the close button plays no click sound.
            closeButton.onClick.Add(new EventDelegate(() => { PopupManager.Instance.ClosePopup(); }));

            userIdLabel.text = GameData.userDataInfo.userData.id;

            //셋팅 팝업이 On 될때 체크 
            if (PlayerPrefs.GetInt("effectSound") == (int) SoundManager.CheckMode.ON)
            {
                // A zero-length CrossFade switches straight to "OnState" or "OffState". Clicks
                // later move to the "On" and "Off" states instead.
                effectButtonAnimation.CrossFade("OnState", 0);
            }
            else
            {
                effectButtonAnimation.CrossFade("OffState", 0);
            }

            if (PlayerPrefs.GetInt("backgroundSound") == (int) SoundManager.CheckMode.ON)
            {
                backgroundButtonAnimation.CrossFade("OnState", 0);
            }
            else
            {
                backgroundButtonAnimation.CrossFade("OffState", 0);
            }

            if (PlayerPrefs.GetInt("effectSound") == (int) SoundManager.CheckMode.ON)
            {
                effectButtonAnimation.CrossFade("OnState", 0);
            }
            else
            {
                effectButtonAnimation.CrossFade("OffState", 0);
            }

            // Each click reads the saved value, writes its opposite and plays the matching
            // animator state, so PlayerPrefs alone holds the toggle's state. For example, a saved
            // ON becomes OFF, "Off" plays, and SetEffectSoundMute receives false.
            effectSoundButton.onClick.Add(new EventDelegate(() =>
            {
                if (SoundManager.Instance != null)
                {
                    SoundManager.Instance.EffectSoundPlay("Button");
                }

                if (PlayerPrefs.GetInt("effectSound") == (int) SoundManager.CheckMode.ON)
                {
                    effectButtonAnimation.CrossFade("Off", 0);
                    PlayerPrefs.SetInt("effectSound", (int) SoundManager.CheckMode.OFF);
                    SoundManager.Instance.SetEffectSoundMute(false);
                }
                else
                {
                    effectButtonAnimation.CrossFade("On", 0);
                    PlayerPrefs.SetInt("effectSound", (int) SoundManager.CheckMode.ON);
                    SoundManager.Instance.SetEffectSoundMute(true);
                }
            }));

            if (PlayerPrefs.GetInt("backgroundSound") == (int) SoundManager.CheckMode.ON)
            {
                backgroundButtonAnimation.CrossFade("OnState", 0);
            }
            else
            {
                backgroundButtonAnimation.CrossFade("OffState", 0);
            }

            // Same toggle pattern as the effect button, using the backgroundSound key, the
            // background animator and SetMusicSoundMute.
            backgroundSoundButton.onClick.Add(new EventDelegate(() =>
            {
                if (SoundManager.Instance != null)
                {
                    SoundManager.Instance.EffectSoundPlay("Button");
                }

                if (PlayerPrefs.GetInt("backgroundSound") == (int) SoundManager.CheckMode.ON)
                {
                    backgroundButtonAnimation.CrossFade("Off", 0);
                    PlayerPrefs.SetInt("backgroundSound", (int) SoundManager.CheckMode.OFF);
                    SoundManager.Instance.SetMusicSoundMute(false);
                }
                else
                {
                    backgroundButtonAnimation.CrossFade("On", 0);
                    PlayerPrefs.SetInt("backgroundSound", (int) SoundManager.CheckMode.ON);
                    SoundManager.Instance.SetMusicSoundMute(true);
                }
            }));

            privacyLinkButton.onClick.Add(new EventDelegate(() =>
            {
                if (SoundManager.Instance != null)
                {
                    SoundManager.Instance.EffectSoundPlay("Button");
                }

                // A Korean system language gets one page and every other language gets another.
                // The license button uses the same split.
                if (Application.systemLanguage == SystemLanguage.Korean)
                {
                    Application.OpenURL("http://www.gamestudio.example/?page_id=1113");
                }
                else
                {
                    Application.OpenURL("http://www.gamestudio.example/?page_id=1107");
                }
            }));

            deviceChangeButton.onClick.Add(new EventDelegate(() =>
            {

                if (SoundManager.Instance != null)
                {
                    SoundManager.Instance.EffectSoundPlay("Button");
                }

                // This only starts the request. The popup opens in the callback after the server
                // returns a code.
                RequestConnectOtherDeviceToWebServer();
                
            }));

            accountLinkingButton.onClick.Add(new EventDelegate(() =>
            {
                if (SoundManager.Instance != null)
                {
                    SoundManager.Instance.EffectSoundPlay("Button");
                }

                // Receive mode lets the user type the id and backup code obtained on the other
                // device.
                PopupManager.Instance.OpenPopup("ChangeDevicePopup").GetComponent<ChangeDevicePopupManager>().CheckPopup("Receive");
            }));

            userLicenseAgreementButton.onClick.Add(new EventDelegate(() =>
            {
                if (SoundManager.Instance != null)
                {
                    SoundManager.Instance.EffectSoundPlay("Button");
                }

                if (Application.systemLanguage == SystemLanguage.Korean)
                {
                    Application.OpenURL("http://www.gamestudio.example/?page_id=1115");
                }
                else
                {
                    Application.OpenURL("http://www.gamestudio.example/?page_id=1119");
                }
            }));

            // Application.version is the version string set in the player build settings.
            gameVersionLabel.text = Application.version;
        }

        /// <summary>
        /// Asks the server for a device-change code for the current user and sends the saved Google
        /// id as platformId. The apply step in ChangeDevicePopupManager sends the local
        /// social-platform id instead.
        /// </summary>
        private void RequestConnectOtherDeviceToWebServer()
        {
            string url = "/account/userManage";
            string platformId = "";

            platformId = GameData.userDataInfo.userAccountData.googleId;

            var paramList = new System.Collections.Generic.List<WebParameter>();

            paramList.Add(new WebParameter("cmd", "req_change_user_device"));
            paramList.Add(new WebParameter("userId", GameData.userDataInfo.userData.id));
            paramList.Add(new WebParameter("platformId", platformId));

            StartCoroutine(
                WebManager.Instance.RequestToWebServer(url, paramList, CallbackConnectOtherDeviceToWebServer));
        }

        /// <summary>
        /// RequestConnectOtherDeviceToWebServer()의 CallbackFunction입니다.
        /// </summary>
        private void CallbackConnectOtherDeviceToWebServer(string wwwStr)
        {
            WebResult webResult = JsonUtility.FromJson<WebResult>(wwwStr);
            string code;

            if (webResult.resultCode == (int)RESULT_CODE.Succeed)
            {
                // The code is the data of the first response entry. ChangeDevicePopup shows it
                // read-only in Send mode, beside the user id.
                code = webResult.responseData[0].data;

                PopupManager.Instance.OpenPopup("ChangeDevicePopup").GetComponent<ChangeDevicePopupManager>().CheckPopup("Send", code);
            }
            else
            {
                string message = "";

                // Unlike the apply callback, this one does not map WrongRequest or
                // ServerMaintenance. Those codes and any other unlisted code show an empty confirm
                // popup.
                switch (webResult.resultCode)
                {
                    case (int)RESULT_CODE.ServerError:
                        message = NGUILocalization.GetValue("serverResponseError");
                        break;

                    case (int)RESULT_CODE.ClientError:
                        message = NGUILocalization.GetValue("serverRequestError");
                        break;

                    case (int)RESULT_CODE.AlreadyAccountLinked:
                        message = NGUILocalization.GetValue("alreadyAccountLinked");
                        break;
                }

                PopupManager.Instance.OpenPopup("ConfirmPopup").GetComponent<ConfirmPopupManager>().ShowConfirmPopup
                    (message);
            }
        }
    }
}
