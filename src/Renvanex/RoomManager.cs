using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;
using System.Text;

namespace Renvanex
{
    /// <summary>
    /// Runs one room: build and upgrade timers, crafting timers, resource production display, and
    /// showing or hiding the UI and characters.
    /// </summary>
    public class RoomManager : MonoBehaviour
    {
        public enum ROOM_STATE
        {
            NORMAL,                                 //방의 일반적인 형태
            UPGRADE                                 //건설, 수리(방업그레이드) 상태
        }

        public UIProgressBar upgradeProgressBar;    //레벨업 , 건설 남은 시간
        public UILabel upgradeProgressBarTimeLabel; //레벨업 , 건설 남은 시간 설정 라벨
        [HideInInspector]
        public GameRoomDataInfo gameRoomDataInfo;   //현재 룸 정보
        [HideInInspector]
        public bool isResource;                     //자원의 실행여부
        [HideInInspector]
        public bool isProduction;                   //지원제작 실행여부

        public GameObject roomUIPanel;              //room버튼이 있는 panel
        [HideInInspector]
        public GameObject roomResourcesObject;      //room 생산시 목재 자원 오브젝트
        [HideInInspector]
        public UILabel resourceLabel;               //room 생산시 목재 자원 오브젝트 overay Label

        GameObject roomRoomUpgradeEffect;           //room 업그레이드의 경우 effect
        System.Action roomTimerAction;              //현재 Room이 가지는 timer action
        [HideInInspector]
        public TimeSpan remainTime;
        public SpriteRenderer roomOutLine;          //아웃라인

        [HideInInspector]
        public int resourceCnt;                     //확정된 자원개수

        public List<ShelterCharacter> shelterCharacterList = new List<ShelterCharacter>();
        [HideInInspector]
        public ROOM_STATE roomState;

        public void Setting(GameRoomDataInfo gameRoomDataInfo)
        {
            //timer 초기화를 완료 후 실행
            this.gameRoomDataInfo = gameRoomDataInfo;

            // Times are read only after the coroutine has waited for the server timer.
            StartCoroutine(WaiteTimeAndSetting());

        }
        /// <summary>
        /// 서버로부터 timer를 받아오기 전까지 대기
        /// </summary>
        IEnumerator WaiteTimeAndSetting()
        {
            // Checks once per frame until TimerManager.isGetTimer is set, because nowDateTime is
            // needed below.
            do
            {
                yield return new WaitForEndOfFrame();
            } while (!TimerManager.isGetTimer);

            // 업그레이드, 건설 진행중, 생산물이 있다면
            if (!string.IsNullOrEmpty(gameRoomDataInfo.userRoomData.upgradeTimerData.startTime))
            {
                RoomUpgradeStart();
            }
            else if ("energyProduction".Equals(gameRoomDataInfo.roomDataInfo.id) || "coinProduction".Equals(gameRoomDataInfo.roomDataInfo.id)) //energyProduction || coinProduction 
            {
                //제작 시간이 존재하지 않으면 생산 시작 요청
                if (string.IsNullOrEmpty(gameRoomDataInfo.userRoomData.productTimerData.startTime))
                {
                    // With no start time the server is asked to start production. Nothing is
                    // scheduled here.
                    ShelterManager.Instance.RequestProduceResourceStartToWebServer(gameRoomDataInfo.roomDataInfo.id);
                }
                else
                {
                    StartResourceProduction();
                }
            }
            // 제작 시간 중이라면
            else if (!string.IsNullOrEmpty(gameRoomDataInfo.userRoomData.productTimerData.startTime))
            {
                ProductionStart();
            }
        }

        /// <summary>
        /// 자원형태 건물의 경우 시작
        /// </summary>
        public void StartResourceProduction()
        {
            if ("energyProduction".Equals(gameRoomDataInfo.roomDataInfo.id))
            {
                // Only these two room ids register the timer. Both branches do the same work.
                roomTimerAction = ResourceProduction;
                TimerManager.AddTimerAction(roomTimerAction);
                // Called once now so the display does not wait for the first tick.
                ResourceProduction();//실행이 1초정도 딜레이되어 시간이 늦게 표시되기 때문에 예외적으로 한번 직접호출
            }
            else if ("coinProduction".Equals(gameRoomDataInfo.roomDataInfo.id))
            {
                roomTimerAction = ResourceProduction;
                TimerManager.AddTimerAction(roomTimerAction);
                ResourceProduction();//실행이 1초정도 딜레이되어 시간이 늦게 표시되기 때문에 예외적으로 한번 직접호출
            }
        }

        /// <summary>
        /// 자원 생산
        /// </summary>
        void ResourceProduction()
        {
            //자원 수량
            TimeSpan temp = TimerManager.nowDateTime - DateTime.Parse(gameRoomDataInfo.userRoomData.productTimerData.startTime);
            //비동기로 처리하는 서버의 문제에 따라 발생하는 자원 문제를 대비한 서버 수량 + 자원 기획에 따른 역산
            resourceCnt = gameRoomDataInfo.userRoomData.productCnt + (int)(temp).TotalMinutes * gameRoomDataInfo.roomUpgradeCostData.valuse[0];

            if (!isResource)
            {
                //1분이상이면 생산하기 표시
                if (temp.TotalSeconds > 60)
                {
                    ShowResource();
                }
                //총 생산량이 중간이상을 넘어가면
                else if (resourceCnt > gameRoomDataInfo.roomUpgradeCostData.valuse[1] / 60)
                {
                    ShowResource();
                }
            }
            else if (isResource)
            {
                // The cap at valuse[1] applies only once the resource is shown.
                if (gameRoomDataInfo.roomUpgradeCostData.valuse[1] < resourceCnt)
                {
                    resourceCnt = gameRoomDataInfo.roomUpgradeCostData.valuse[1];
                }
                resourceLabel.text = resourceCnt.ToString();
            }
        }

        /// <summary>
        /// 생산물 표시
        /// </summary>
        public void ShowResource()
        {
            // The resource is shown, and isResource set, only in NORMAL mode; in other modes the
            // next tick tries again.
            if (ShelterCamera.Instance.cameraMode == ShelterCamera.SHELTER_CAMERA_MODE.NOMAL)
            {
                //자원 생산이 완료된 경우
                isResource = true;

                if (roomResourcesObject == null)
                {
                    // Loaded from Room/RoomEffect/{id}Effect the first time and reused after that.
                    roomResourcesObject = NGUITools.AddChild(this.roomUIPanel, Resources.Load<GameObject>(new StringBuilder("Room/RoomEffect/").Append(gameRoomDataInfo.roomDataInfo.id).Append("Effect").ToString()));
                    resourceLabel = roomResourcesObject.GetComponentInChildren<UILabel>();
                }

                //해당 이펙트 보이게함
                roomResourcesObject.SetActive(true);
            }
        }

        /// <summary>
        /// 생산물 확정 콜백
        /// </summary>
        public void GetResourceProducion()
        {
            // Expects ShowResource to have created the effect and label already.
            isResource = false;

            resourceLabel.text = "0";

            //해당 이펙트 안보이게함
            roomResourcesObject.SetActive(false);
        }

        /// <summary>
        /// UI Show && Character Hide
        /// </summary>
        public void ShowUI()
        {
            //진행도 Bar 있는 ui를 보여줌
            upgradeProgressBar.transform.parent.gameObject.SetActive(true);

            for (int i = 0; i < shelterCharacterList.Count; i++)
            {
                shelterCharacterList[i].isSelectRoom = false;
                shelterCharacterList[i].HideTalk();
            }
        }

        public void HideUI()
        {
            //진행도 Bar 있는 ui를 숨김
            upgradeProgressBar.transform.parent.gameObject.SetActive(false);

            for (int i = 0; i < shelterCharacterList.Count; i++)
            {
                shelterCharacterList[i].isSelectRoom = true;
                shelterCharacterList[i].ShowTalk();
            }
        }

        /// <summary>
        /// 제작 시작
        /// </summary>
        public void ProductionStart()
        {
            isProduction = true;

            //진행도 Bar가 있는 객체 보여준 상태
            upgradeProgressBar.gameObject.SetActive(true);
            // The delegate is kept in roomTimerAction so the same instance can be removed later.
            roomTimerAction = ProductCheck;
            TimerManager.AddTimerAction(roomTimerAction);
            //실행이 1초정도 딜레이되어 시간이 늦게 표시되기 때문에 예외적으로 한번 직접호출
            ProductCheck();
        }

        /// <summary>
        /// 제작 취소
        /// </summary>
        public void CancelProduction()
        {
            isProduction = false;

            TimerManager.RemoveAction(roomTimerAction);
            //진행도 Bar가 있는 객체 숨김
            upgradeProgressBar.gameObject.SetActive(false);
        }

        /// <summary>
        /// 제작 확인
        /// </summary>
        public void ProductCheck() //public : 코루틴, 이벤트 함수는 public로 작성하여 수정할 수 있음
        {
            // remainTime goes negative after endTime, which pushes the progress value past 1.
            remainTime = DateTime.Parse(gameRoomDataInfo.userRoomData.productTimerData.endTime) - TimerManager.nowDateTime;
            TimeSpan totalTime = DateTime.Parse(gameRoomDataInfo.userRoomData.productTimerData.endTime) - DateTime.Parse(gameRoomDataInfo.userRoomData.productTimerData.startTime);

            upgradeProgressBarTimeLabel.text = CommonUtility.RemainingTime(remainTime, NGUILocalization.GetValue("remain"));
            // Progress is elapsed time divided by total time. A total of zero gives NaN or
            // Infinity rather than an exception.
            upgradeProgressBar.value = Convert.ToSingle((totalTime.TotalSeconds - remainTime.TotalSeconds) / totalTime.TotalSeconds);

            // Completes only once the remaining time is below zero, and only while isProduction is
            // set.
            if (isProduction && remainTime.TotalSeconds < 0)
            {
                TimerManager.RemoveAction(roomTimerAction);
                isProduction = false;

                upgradeProgressBarTimeLabel.text = NGUILocalization.GetValue("complete");//"완료";
            }
        }

        /// <summary>
        /// Room 업그레이드 시작
        /// </summary>
        public void RoomUpgradeStart()
        {
            roomState = ROOM_STATE.UPGRADE;

            //진행도 Bar가 있는 객체 보여준 상태
            upgradeProgressBar.gameObject.SetActive(true);

            //이펙트 설정하기
            roomRoomUpgradeEffect = UIEffectManager.Instance.GetEffect("roomUpgradeEffect");
            // The effect becomes a child of the room at a small fixed offset.
            roomRoomUpgradeEffect.transform.SetParent(this.transform);
            roomRoomUpgradeEffect.transform.localPosition = new Vector3(0, 0.1f, 0.6f);

            //이펙트가 있는 객체 숨김(방 하나씩 건설될 수 있도록 비동기 처리 가능하도록)
            if (roomResourcesObject != null)
            {
                roomResourcesObject.SetActive(false);
            }

            // The current action is removed before the new one is added, so production and upgrade
            // ticks never run together.
            TimerManager.RemoveAction(roomTimerAction);
            roomTimerAction = RoomUpgrade;
            TimerManager.AddTimerAction(roomTimerAction);
            //실행이 1초정도 딜레이되어 시간이 늦게 표시되기 때문에 예외적으로 한번 직접호출
            RoomUpgrade();
        }

        /// <summary>
        /// Room Upgrade 중... 
        /// </summary>
        public void RoomUpgrade() //public : 코루틴, 이벤트 함수는 public로 작성하여 수정할 수 있음
        {
            // Returns early until the server supplies endTime. The action stays registered and
            // tries again every tick.
            if (string.IsNullOrEmpty(gameRoomDataInfo.userRoomData.upgradeTimerData.endTime))//값이 도달하지 않은 경우
            {
                return;
            }

            DateTime currentDateTime = DateTime.Parse(gameRoomDataInfo.userRoomData.upgradeTimerData.endTime);
            remainTime = currentDateTime - TimerManager.nowDateTime;
            TimeSpan totalTime = DateTime.Parse(gameRoomDataInfo.userRoomData.upgradeTimerData.endTime) - DateTime.Parse(gameRoomDataInfo.userRoomData.upgradeTimerData.startTime);

            upgradeProgressBarTimeLabel.text = CommonUtility.RemainingTime(remainTime, NGUILocalization.GetValue("remain"));
            upgradeProgressBar.value = Convert.ToSingle((totalTime.TotalSeconds - remainTime.TotalSeconds) / totalTime.TotalSeconds);

            // Level 0 means the room is still being built, so construction is ended. Any other
            // level ends an upgrade. Both requests pass "COIN".
            if (remainTime.TotalSeconds <= 0 && currentDateTime <= TimerManager.nowDateTime)
            {
                Debug.Log("현재 시간 : " + TimerManager.nowDateTime + ", 완료 시간 :" + currentDateTime);
                if (gameRoomDataInfo.userRoomData.level == 0)
                {
                    ShelterManager.Instance.RequestEndBuildingRoomToWebServer(gameRoomDataInfo.roomDataInfo.id, "COIN");
                }
                else
                {
                    ShelterManager.Instance.RequestRoomUpgradeEndToWebServer(gameRoomDataInfo.roomDataInfo.id, "COIN"); //코인으로 확정시킴
                }
                // Removed after the request so it is not sent again on each tick.
                TimerManager.RemoveAction(roomTimerAction);
            }
        }

        /// <summary>
        /// Room 업그레이드 종료
        /// </summary>
        public void RoomUpgradeEnd()
        {
            //업그레이드가 종료된 경우 effect는 숨김
            UIEffectManager.Instance.ReturnEffect(roomRoomUpgradeEffect);

            //파티클 출력(파티클 후 deActive;)
            Transform effect = UIEffectManager.Instance.GetEffect("roomUpgradeCompleteEffect").transform;
            effect.SetParent(this.transform);
            effect.localPosition = new Vector3(0, 0f, 0f);

            roomState = ROOM_STATE.NORMAL;
            TimerManager.RemoveAction(roomTimerAction);
            //진행도 Bar가 있는 객체 숨김
            upgradeProgressBar.gameObject.SetActive(false);

            if (roomResourcesObject != null)
            {
                roomResourcesObject.SetActive(false);
            }
            // A production room produces again at the new level's rate and shows its resource once due.
            isResource = false;
            StartResourceProduction();
        }

        public void ShowSelectLine()
        {
            // A gold outline marks the selected room; HideSelectLine sets opaque black.
            roomOutLine.color = CommonUtility.HexToColor("FFD248FF");
        }

        public void HideSelectLine()
        {
            roomOutLine.color = CommonUtility.HexToColor("000000FF");
        }
    }
}
