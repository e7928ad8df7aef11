using System.Collections.Generic;
using UnityEngine;

namespace Renvanex
{
    /// <summary>
    /// One row in the friend list with a delete button for that friend.
    /// </summary>
    public class FriendPanel : MonoBehaviour
    {
        //레벨
        public UILabel levelLabel;
        //닉네임
        public UILabel nameLabel;
        //포인트
        public UILabel pointLabel;
        //마지막 접속 일자
        public UILabel lastDateLabel;
        //친구 삭제
        public UIButton deleteButton;

        //유저의 ID
        private string targetUserId;

        //셋팅
        public void Setting(UserData userData, int index)
        {
            targetUserId = userData.id; //유저 ID 셋팅
            levelLabel.text = userData.level.ToString();    //레벨 셋팅
            nameLabel.text = userData.name; //이름 셋팅
            pointLabel.text = userData.rankingPoint.ToString(); //포인트 셋팅
            lastDateLabel.text = userData.lastConnectionTime.ToString();    //마지막 접속 시간
            // Listeners are added on every Setting call and never removed, so a reused panel
            // collects one extra delete handler per refresh.
            deleteButton.onClick.Add(new EventDelegate(() =>
            {
                if (!GameData.isCheckWebMessage)
                {
                    if (SoundManager.Instance != null)
                    {
                        SoundManager.Instance.EffectSoundPlay("Button");
                    }
                    Debug.Log("친구 삭제 버튼 : " + index);
                    RequestDeleteFriendToWebServer();   //친구 삭제 요청
                }
            }));
        }

        //친구 삭제 요청
        private void RequestDeleteFriendToWebServer()
        {
            // Sets the global busy flag; the click handler checks it before calling here.
            GameData.isCheckWebMessage = true;
            string url = "/friend/manage";
            // POST 필드 체성
            List<WebParameter> param = new List<WebParameter>();
            param.Add(new WebParameter("cmd", "req_delete_friend"));
            param.Add(new WebParameter("userId", GameData.userDataInfo.userData.id));   //유저 ID
            param.Add(new WebParameter("targetUserId", targetUserId));  //상대 유저 ID

            StartCoroutine(WebManager.Instance.RequestToWebServer(url, param, CallbackDeleteFriendToWebServer));
        }

        //친구 삭제 응답
        private void CallbackDeleteFriendToWebServer(string wwwStr)
        {
            GameData.isCheckWebMessage = false;
            Debug.Log(wwwStr);
            WebResult webResult = JsonUtility.FromJson<WebResult>(wwwStr);

            // Code 4 is handled like success, removing the returned user from the local friend
            // list.
            if (webResult.resultCode == 1 || webResult.resultCode == 4) //삭제 성공 또는 대상이 존재 하지 않음
            {
                UserData userData = JsonUtility.FromJson<UserData>(webResult.responseData[0].data);
                // FindIndex gives -1 when the id is absent, and RemoveAt(-1) throws.
                int index = GameData.friendDataList.FindIndex((UserData tempData) => tempData.id.Equals(userData.id));    //리스트 내 인덱스 찾기
                GameData.friendDataList.RemoveAt(index);    //친구 데이터 리스트에서 삭제
                FriendManager.Instance.ReReposition();  //재배치 요청
            }
        }
    }
}
