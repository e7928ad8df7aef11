/*
 * Shows one pending friend request with accept and reject buttons. Setting stores the other user's
 * id, fills the labels and adds click handlers that send a web request unless
 * GameData.isCheckWebMessage shows one still waiting. That flag is set before each send and
 * cleared first in each reply, so one request at a time goes out from these buttons in every row.
 * On success, accept moves the user out of the pending lists into the friend list and may send the
 * first-friend mission, while reject only removes the user from the received list. Errors open a
 * confirm popup.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

namespace Renvanex
{
    public class FriendAddPanel : MonoBehaviour
    {
        public UILabel levelLabel;
        public UILabel nameLabel;
        public UILabel pointLabel;
        public UILabel lastDateLabel;
        public UIButton addButton;
        public UIButton deleteButton;

        private string targetUserId;

        public void Setting(UserData userData, int index)
        {
            targetUserId = userData.id;
            levelLabel.text = userData.level.ToString();
            nameLabel.text = userData.name;
            pointLabel.text = userData.rankingPoint.ToString();
            lastDateLabel.text = userData.lastConnectionTime.ToString();

            // Handlers are appended, not replaced, so calling Setting again on the same row adds
            // another pair.
            addButton.onClick.Add(new EventDelegate(() =>
            {
                //친구 추가
                if (!GameData.isCheckWebMessage)
                {
                    if (SoundManager.Instance != null)
                    {
                        SoundManager.Instance.EffectSoundPlay("Button");
                    }

                    // The row index is used only in this log line.
                    Debug.Log("친구 추가 버튼 : " + index);

                    RequestAddFriendAuthToWebServer();
                }
            }));

            deleteButton.onClick.Add(new EventDelegate(() =>
            {
                //친구 삭제
                if (!GameData.isCheckWebMessage)
                {
                    if (SoundManager.Instance != null)
                    {
                        SoundManager.Instance.EffectSoundPlay("Button");
                    }

                    Debug.Log("친구 삭제 버튼 : " + index);

                    RequestAddFriendRejectToWebServer();
                }
            }));
        }

        #region 친구 추가
        private void RequestAddFriendAuthToWebServer()
        {
            GameData.isCheckWebMessage = true;

            string url = "/friend/manage";
            List<WebParameter> paraList = new List<WebParameter>();
            paraList.Add(new WebParameter("cmd", "req_add_friend_auth"));
            paraList.Add(new WebParameter("userId", GameData.userDataInfo.userData.id));
            paraList.Add(new WebParameter("targetUserId", targetUserId));
            StartCoroutine(WebManager.Instance.RequestToWebServer(url, paraList, CallbackAddFriendAuthToWebServer));
        }

        private void CallbackAddFriendAuthToWebServer(string wwwStr)
        {
            // Cleared before the result is checked, so an error reply also unblocks the buttons.
            GameData.isCheckWebMessage = false;

            Debug.Log(wwwStr);
            WebResult w = JsonUtility.FromJson<WebResult>(wwwStr);
            UserData user = null;

            // Code 1: the user leaves the received and sent request lists, joins the friend list,
            // and the friend list is laid out again.
            if (w.resultCode == 1)
            {
                user = JsonUtility.FromJson<UserData>(w.responseData[0].data);

                int i = GameData.friendResponseDataList.FindIndex(delegate (UserData tempData) { return tempData.id.Equals(user.id); });
                if (i >= 0)
                {
                    GameData.friendResponseDataList.RemoveAt(i);
                }

                i = GameData.friendRequestDataList.FindIndex(delegate (UserData tempData) { return tempData.id.Equals(user.id); });
                if (i >= 0)
                {
                    GameData.friendRequestDataList.RemoveAt(i);
                }

                GameData.friendDataList.Add(user);

                // 첫 친구 미션 리퀘스트
                List<MissionMessageData> messageList = new List<MissionMessageData>();

                // True when the mission is missing or its count is 0, so the first-friend message
                // goes out only until it has been counted.
                if (!GameData.useMissionDataDictionary.ContainsKey("m_a_firstFriend") ||
                    (GameData.useMissionDataDictionary.ContainsKey("m_a_firstFriend") && GameData.useMissionDataDictionary["m_a_firstFriend"].cnt == 0))
                {
                    messageList.Add(new MissionMessageData("m_a_firstFriend", 1));
                    MissionDataManager.Instance.MissionDataMessage(messageList, null);
                }

                FriendManager.Instance.ReReposition();
            }
            // 자동 수락이 이루어 질경우
            else if (w.resultCode == 4 || w.resultCode == 5 || w.resultCode == 6)
            {
                // Codes 4 to 6 only drop the user from the received list; code 6 also adds them to
                // friends if not already there, and no relayout follows.
                user = JsonUtility.FromJson<UserData>(w.responseData[0].data);

                int i = 0;
                if (GameData.friendResponseDataList.Count > 0)
                {
                    i = GameData.friendResponseDataList.FindIndex(delegate (UserData tempData) { return tempData.id.Equals(user.id); });
                    if (i >= 0)
                    {
                        GameData.friendResponseDataList.RemoveAt(i);
                    }
                }

                if (w.resultCode == 6)
                {
                    i = GameData.friendDataList.FindIndex(delegate (UserData tempData) { return tempData.id.Equals(user.id); });

                    if (i < 0)
                    {
                        GameData.friendDataList.Add(user);
                    }
                }
            }
            else
            {
                // Codes 2 and 3 get a localized message; any other code opens the popup with an
                // empty message.
                string errorMessage = "";
                switch (w.resultCode)
                {
                    case 2:
                        errorMessage = NGUILocalization.GetValue("serverResponseError");
                        break;
                    case 3:
                        errorMessage = NGUILocalization.GetValue("serverRequestError");
                        break;
                    default:
                        break;
                }
                PopupManager.Instance.OpenPopup("ConfirmPopup").GetComponent<ConfirmPopupManager>().ShowConfirmPopup(errorMessage);
            }
        }
        #endregion

        #region 친구 삭제
        private void RequestAddFriendRejectToWebServer()
        {
            GameData.isCheckWebMessage = true;

            string url = "/friend/manage";
            List<WebParameter> paraList = new List<WebParameter>();
            paraList.Add(new WebParameter("cmd", "req_add_friend_reject"));
            paraList.Add(new WebParameter("userId", GameData.userDataInfo.userData.id));
            paraList.Add(new WebParameter("targetUserId", targetUserId));
            StartCoroutine(WebManager.Instance.RequestToWebServer(url, paraList, CallbackAddFriendRejectToWebServer));
        }

        private void CallbackAddFriendRejectToWebServer(string wwwStr)
        {
            GameData.isCheckWebMessage = false;

            Debug.Log(wwwStr);
            WebResult w = JsonUtility.FromJson<WebResult>(wwwStr);

            // Success removes the user from the received list only and lays out the friend list
            // again.
            if (w.resultCode == 1)
            {
                UserData user = JsonUtility.FromJson<UserData>(w.responseData[0].data);

                int i = GameData.friendResponseDataList.FindIndex(delegate (UserData tempData) { return tempData.id.Equals(user.id); });
                if (i >= 0)
                {
                    GameData.friendResponseDataList.RemoveAt(i);
                }

                FriendManager.Instance.ReReposition();
            }
            else
            {
                string errorMessage = "";
                switch (w.resultCode)
                {
                    case 2:
                        errorMessage = NGUILocalization.GetValue("serverResponseError");
                        break;
                    case 3:
                        errorMessage = NGUILocalization.GetValue("serverRequestError");
                        break;
                    default:
                        break;
                }
                PopupManager.Instance.OpenPopup("ConfirmPopup").GetComponent<ConfirmPopupManager>().ShowConfirmPopup(errorMessage);
            }
        }
        #endregion
    }
}
