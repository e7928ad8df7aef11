/*
 * Schedules local device alerts for room upgrades and production finishing while the app is
 * paused, and cancels them when it resumes. RegisterNotification walks the user's rooms and works
 * out each timer's time left from its end time against the server-synced TimerManager.nowDateTime.
 * It calls Notification for anything still running. Production alerts use the room's index as the
 * id, and upgrade alerts use the index plus the room count. CancelAllNotification clears that same
 * id range, so both methods must keep the same numbering.
 */
using System;
using UnityEngine;

namespace Renvanex
{
    public class NotificationManager : MonoBehaviour
    {

        private static NotificationManager instance;
        /// <summary>
        /// Created on first access, on an object kept across scene loads, so OnApplicationPause
        /// keeps receiving pause events after scene changes.
        /// </summary>
        public static NotificationManager Instance
        {
            get
            {
                if (!instance)
                {
                    GameObject container = new GameObject();
                    container.name = "NotificationManager";
                    DontDestroyOnLoad(container);
                    instance = container.AddComponent(typeof(NotificationManager)) as NotificationManager;

                    if (!instance)
                    {
                        Debug.Log("NotificationManager 찾을 수 없음");
                    }
                }

                return instance;
            }
        }

        //해당 시간 후 Id에 따른 Notification 보낸다.
        public void Notification(int id, string content, System.TimeSpan time)
        {
            // The id identifies the alert so that CancelNotification can remove it later. The
            // title always comes from the "gameTitle" text, and the remaining arguments are the
            // same for every alert.
            LocalNotification.SendNotification(id,
                                              time,
                                              NGUILocalization.GetValue("gameTitle"),
                                              content,
                                              new Color32(255, 68, 68, 255),
                                              true,
                                              true,
                                              true,
                                              "",
                                              null,
                                              "default", Array.Empty<LocalNotification.Action>());
        }

        //모든 방에 대한 Notification 제거
        public void CancelAllNotification()
        {
            // Production ids are room indexes and upgrade ids follow them, so this cancels two ids
            // per current room; a room list that shrank since registering leaves some scheduled.
            for (int i = 0; i < GameData.userDataInfo.userRoomDataList.Count * 2; i++)
            {
                LocalNotification.CancelNotification(i);
            }
        }

        //앱 일시정지에 따른 체크로 Notification 등록한다
        private void OnApplicationPause(bool pause)
        {
            // Alerts exist only while the app is in the background: they are registered on pause
            // and all cancelled on resume.
            if (pause)
            {
                RegisterNotification();
            }
            else
            {
                CancelAllNotification();
            }
        }

        //각 방 업그레이드, 자원 생산에 대한 Notification 등록
        private void RegisterNotification()
        {
            System.TimeSpan checkTimeSpan;
            UserRoomData userRoomData;

            for (int i = 0; i < GameData.userDataInfo.userRoomDataList.Count; i++)
            {
                userRoomData = GameData.userDataInfo.userRoomDataList[i];

                //각 방의 업그레이드에 대한 시간 체크
                if (!string.IsNullOrEmpty(userRoomData.upgradeTimerData.endTime))
                {
                    // Convert.ToDateTime parses the stored end time using the current culture, and
                    // the time left is measured from the server-synced clock, not the device
                    // clock.
                    checkTimeSpan = (Convert.ToDateTime(userRoomData.upgradeTimerData.endTime) - TimerManager.nowDateTime);

                    //업그레이드 시간이 아직 남아있을 시
                    if (checkTimeSpan.TotalSeconds > 0)
                    {
                        // Example with three rooms: room index 1 gets upgrade id 4 and production
                        // id 1, and CancelAllNotification clears ids 0 through 5.
                        Notification(i + GameData.userDataInfo.userRoomDataList.Count, NGUILocalization.GetValue("roomUpgradeComplete"), checkTimeSpan);
                    }
                }

                //각 방의 자원획득에 대한 시간 체크
                if (!string.IsNullOrEmpty(userRoomData.productTimerData.endTime))
                {
                    // Production uses the room index as its id, apart from the upgrade ids, so a
                    // room can have both alerts pending.
                    checkTimeSpan = (Convert.ToDateTime(userRoomData.productTimerData.endTime) - TimerManager.nowDateTime);

                    //생산 시간이 아직 남아있을 시
                    if (checkTimeSpan.TotalSeconds > 0)
                    {
                        // Only the room ids listed here get a production alert; a room with any
                        // other id and a running timer gets none.
                        switch (userRoomData.id)
                        {
                            case "energyProduction":
                                Notification(i, NGUILocalization.GetValue("completeProductionResource"), checkTimeSpan);
                                break;
                            case "coinProduction":
                                Notification(i, NGUILocalization.GetValue("completeProductionResource"), checkTimeSpan);
                                break;
                            case "subletting":
                                Notification(i, NGUILocalization.GetValue("completeUpgradeOfBattleShip"), checkTimeSpan);
                                break;
                            case "reinforceCharacter":
                                Notification(i, NGUILocalization.GetValue("completeProductionOfCard"), checkTimeSpan);
                                break;
                            case "buildingLab":
                                Notification(i, NGUILocalization.GetValue("completeProductionOfCard"), checkTimeSpan);
                                break;
                            case "scienceLab":
                                Notification(i, NGUILocalization.GetValue("completeProductionOfCard"), checkTimeSpan);
                                break;
                            case "itemProduction":
                                Notification(i, NGUILocalization.GetValue("completeProductionOfBuff"), checkTimeSpan);
                                break;
                        }
                    }
                }

            }
        }
    }
}
