/*
 * Keeps a clock synced with the web server and drives periodic callbacks in the lobby. A request
 * sets the static nowDateTime from the server's reply. Update then advances it in whole seconds
 * from frame time and, in the Lobby scene, runs each action in timeActionList on every frame where
 * at least one second passed. Pausing the app stops the clock and resuming requests the time
 * again. A failing request goes out at most five times, after which the clock stays stopped until
 * the next request starts.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Renvanex
{
    public class TimerManager : MonoBehaviour
    {
        private static TimerManager instance;
        public static TimerManager Instance
        {
            get
            {
                if (!instance)
                {
                    GameObject container = new GameObject();
                    container.name = "TimerManager";
                    DontDestroyOnLoad(container);
                    instance = container.AddComponent(typeof(TimerManager)) as TimerManager;

                    if (!instance)
                    {
                        Debug.Log("TimerManager 찾을 수 없음");
                    }
                }

                return instance;
            }
        }

        /// <summary>
        /// Valid only after a successful request; Update moves it forward only while isGetTimer is
        /// true.
        /// </summary>
        public static DateTime nowDateTime;
        public static List<Action> timeActionList = new List<Action>();
        private IEnumerator timeRoutine;

        /// <summary>
        /// One-shot action from CheckNowTime, run after the next successful time reply and then
        /// cleared.
        /// </summary>
        private Action sceneChange;
        private int currentServerTimeTryCount = 0;

        //서버에서 시간 가져왓는지
        public static bool isGetTimer = false;

        //DB에서 지금 시간 가져오는데 필요한 변수들
        private float checkTimer;

        //씬 전환후 서버 시간 체크
        public void CheckNowTime(Action sceneChange)
        {
            this.sceneChange = sceneChange;

            currentServerTimeTryCount = 0;
            GetServerNowTime();
        }

        //DB에서 지금 시간 가져오기
        public void GetServerNowTime()
        {
            //DB에서 현재 시간 가져오기
            Debug.Log("서버에서 현재 시간 가져오기");

            if (WebManager.Instance != null)
            {
                RequestCurrentServerTimeToWebServer();
            }
            else
            {
                Debug.Log("웹메니저 사라짐");
            }
        }


        private void Update()
        {
            //서버에서 시간을 가져왔는지 체크
            if (isGetTimer)
            {
                checkTimer += Time.deltaTime;

                //체크 타이머가 1초가 넘을 시
                int checkTimerInt = 0;
                // Only whole seconds are added to the clock, and the remainder carries over. For
                // example, 0.7 left over plus a 0.5 frame gives 1.2, which adds one second and
                // keeps 0.2. The test is strictly greater than 1, so exactly 1.0 waits for the
                // next frame.
                while (checkTimer > 1)
                {
                    //체크 타이머보다 1초이상 넘을 시
                    checkTimer -= 1f;
                    checkTimerInt++;
                }


                //체크 타이머 값이 비정상적 일 시
                if (checkTimerInt > 2)
                {
                    Debug.Log("시간 데이터 오류 ");
                }

                // Actions run once per frame in which the clock moved, not once per elapsed
                // second, so a frame that adds three seconds still runs each action only once.
                if (checkTimerInt > 0)
                {
                    //가져온 시간에 시간 경과시킨다
                    nowDateTime = nowDateTime.AddSeconds(checkTimerInt);

                    //업그레이드 리스트 체크
                    if (timeActionList.Count != 0)
                    {
                        //로비씬이 아닐 시 삭제
                        if (!"Lobby".Equals(SceneManager.GetActiveScene().name))
                        {
                            // Outside the Lobby scene the whole list is emptied, so actions must
                            // be added again after returning to the lobby.
                            for (int i = timeActionList.Count - 1; i >= 0; i--)
                            {
                                TimerManager.timeActionList.RemoveAt(i);
                            }
                        }
                    }

                    //로비씬에 있으면서 행동이 리스트에 있으면
                    if ("Lobby".Equals(SceneManager.GetActiveScene().name))
                    {
                        // Walks backwards so that removing a null entry does not skip the next
                        // one; entries nulled by RemoveAction are purged here.
                        for (int i = timeActionList.Count - 1; i >= 0; i--)
                        {
                            //null 일시 해당 리스트 삭제
                            if (timeActionList[i] == null)
                            {
                                TimerManager.timeActionList.RemoveAt(i);
                            }
                            else
                            {
                                //action 실행
                                timeActionList[i]();
                            }
                        }
                    }
                }

            }

        }

        //TimeSpan 행동 할당, 제거 함수
        public static void AddTimerAction(Action action)
        {
            timeActionList.Add(action);
        }

        public static void RemoveAction(Action action)
        {
            // Delegate equality compares target and method, so the same method on the same object
            // must be passed in. Matches are set to null rather than removed, which keeps
            // positions unchanged if this runs inside Update's loop; Update deletes them on its
            // next lobby tick.
            for (int i = timeActionList.Count - 1; i >= 0; i--)
            {
                if (!ReferenceEquals(timeActionList[i], null) && timeActionList[i].Equals(action))
                {
                    timeActionList[i] = null;
                }
            }
        }

        //앱 일시정지 체크시 시간 체크
        private void OnApplicationPause(bool pause)
        {
            if (pause)
            {
                //조작 시 시간 오류 수정
                isGetTimer = false;
            }
            else
            {
                GetServerNowTime();
            }
        }

        private void RequestCurrentServerTimeToWebServer()
        {
            // The count reaches 1 through 5 on the five sends. The sixth call only resets it
            // without sending, leaving isGetTimer false.
            if (currentServerTimeTryCount < 5)
            {
                //시간 잠시 멈추기
                isGetTimer = false;
                currentServerTimeTryCount++;

                string url = "/timer/manage";

                List<WebParameter> whdp = new List<WebParameter>();
                whdp.Add(new WebParameter("cmd", "req_current_time"));
                whdp.Add(new WebParameter("userId", GameData.userDataInfo.userData.id));

                StartCoroutine(WebManager.Instance.RequestToWebServer(url, whdp, CallbackCurrentServerTimeToWebServer));
            }
            else
            {
                currentServerTimeTryCount = 0;
            }
        }

        private void CallbackCurrentServerTimeToWebServer(string wwwStr)
        {
            Debug.Log(wwwStr);

            WebResult webResult = JsonUtility.FromJson<WebResult>(wwwStr);
            if (webResult.resultCode == 1)
            {
                //가져온 후 초기화
                isGetTimer = true;
                // Clearing the leftover fraction starts the second count fresh from the received
                // time.
                checkTimer = 0;
                currentServerTimeTryCount = 0;

                // DateTime.Parse reads the first response entry's text using the current culture.
                nowDateTime = DateTime.Parse(webResult.responseData[0].data);
                Debug.Log("서버에서 받은 현재 시간 : " + nowDateTime);

                if (sceneChange != null)
                {
                    // Cleared after running so that a later resync, for example after a pause,
                    // does not repeat the scene change.
                    sceneChange();
                    sceneChange = null;
                }
            }
            else
            {
                RequestCurrentServerTimeToWebServer();
            }
        }
    }
}
