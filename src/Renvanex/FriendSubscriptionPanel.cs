using System.Collections.Generic;
using UnityEngine;

namespace Renvanex {
    /// <summary>
    /// One row in the search results; its button sends a friend request to that player.
    /// </summary>
    public class FriendSubscriptionPanel : MonoBehaviour {
        //레벨
        public UILabel levelLabel;
        //닉네임
        public UILabel nameLabel;
        //포인트
        public UILabel pointLabel;
        //마지막 접속 일자
        public UILabel lastDateLabel;
        //버튼
        public UIButton addButton;

        //버튼 레이블
        public UILabel buttonLabel;

        //유저의 ID
        private string targetUserId;

        public void Setting(UserData userData, int index, bool isActive)
        {
            targetUserId = userData.id; //유저 ID 셋팅
            levelLabel.text = userData.level.ToString();    //레벨 셋팅
            nameLabel.text = userData.name; //이름 셋팅
            pointLabel.text = userData.rankingPoint.ToString(); //포인트 셋팅
            lastDateLabel.text = userData.lastConnectionTime.ToString();    //마지막 접속 시간
            // The listener is replaced on each Setting call (a reused row taps once), and this
            // handler does not check the global busy flag.
            addButton.onClick.Clear();
            addButton.onClick.Add(new EventDelegate(() =>
            {
                if (SoundManager.Instance != null)
                {
                    SoundManager.Instance.EffectSoundPlay("Button");
                }
                Debug.Log("친구 신청 버튼 : " + index);
                RequestAddFriendReqToWebServer();   //친구 요청 신청 요청
            }));
            if (isActive)
            {
                ActiveButton();
            }
            else
            {
                DisableButton();
            }
        }

        /// <summary>
        /// Active and disabled states differ only in sprite, label outline colour and whether the
        /// UIButton component is enabled.
        /// </summary>
        public void ActiveButton()
        {
            addButton.normalSprite = "info";
            buttonLabel.effectColor = CommonUtility.HexToColor("57A72FFF");
            addButton.enabled = true;
        }

        public void DisableButton()
        {
            addButton.normalSprite = "completion_off";
            buttonLabel.effectColor = CommonUtility.HexToColor("454545FF");
            addButton.enabled = false;
        }

        //친구 신청 요청
        private void RequestAddFriendReqToWebServer()
        {
            string url = "/friend/manage";
            // POST 필드 체성
            List<WebParameter> param = new List<WebParameter>();
            param.Add(new WebParameter("cmd", "req_add_friend"));
            param.Add(new WebParameter("userId", GameData.userDataInfo.userData.id));   //유저 ID
            param.Add(new WebParameter("targetUserId", targetUserId));  //상대 유저 ID

            StartCoroutine(WebManager.Instance.RequestToWebServer(url, param, CallbackAddFriendReqToWebServer));
        }

        //친구 신청 응답
        private void CallbackAddFriendReqToWebServer(string wwwStr)
        {
            Debug.Log(wwwStr);
            WebResult webResult = JsonUtility.FromJson<WebResult>(wwwStr);

            if (webResult.resultCode == 1)
            {
                UserData userData = JsonUtility.FromJson<UserData>(webResult.responseData[0].data);
                // The sent-request list may be null when the last friend-data response had no such
                // entry, so it is created on demand.
                if (GameData.friendRequestDataList == null)
                {
                    GameData.friendRequestDataList = new List<UserData>();  //리스트 초기화
                }
                // Appends to friendRequestDataList, the requests this user sent.
                GameData.friendRequestDataList.Add(userData);   //리스트에 추가
            }
            else
            {
                string messageStr = "";
                switch (webResult.resultCode)
                {
                    case 2: //서버 응답 에러
                        messageStr = NGUILocalization.GetValue("serverResponseError");
                        break;
                    case 3: //서버 요청 에러
                        messageStr = NGUILocalization.GetValue("serverRequestError");
                        break;
                    case 4: //기다려야함
                        messageStr = NGUILocalization.GetValue("waitingForFriendsToAccept");
                        break;
                    case 5: //친구 신청 이미 보낸 상대
                        messageStr = NGUILocalization.GetValue("canNotAddFriends");
                        break;
                }

                PopupManager.Instance.OpenPopup(PopupManager.PopupName.ConfirmPopup.ToString()).
                    GetComponent<ConfirmPopupManager>().ShowConfirmPopup(messageStr);
            }
        }
    }
}
