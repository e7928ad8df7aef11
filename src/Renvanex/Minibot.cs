using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Spine.Unity;

namespace Renvanex
{
    /// <summary>
    /// One waypoint: where to go, the animation to play on arrival (empty means walk straight on),
    /// and how long to play it in seconds.
    /// </summary>
    [System.Serializable]
    public class MovingPoint
    {
        public Transform point; //이동경로
        public string animationName; //애니메이션이름
        public float time; //현재 애니메이션종료부터 다음 애니메이션까지의 시간
    }

    /// <summary>
    /// Walks the robot through its waypoints in an endless loop. It flips horizontally to face the
    /// next point.
    /// </summary>
    public class Minibot : MonoBehaviour
    {
        float moveSpeed = 0.5f;                         //이동속도
        public List<MovingPoint> minirobotMovingLine;   //이동경로리스트
        bool isMove = false;                            //이동상태
        int nextPointIndex = 0;                         //이동을 위한 현재 경로 번호
        Transform robotTransform;                       //이동하는 오브젝트의 위치정보
        Vector3 direction;                              //이동한 벡터
        Vector3 rightLocalScale;                        //방향전환을 위한 기본 방향
        Vector3 leftLocalScale;                         //방향전환을 위한 반대 방향
        SkeletonAnimation skeletonAnimation;            //spine 에니메이션

        /// <summary>
        /// 로봇 정보 세팅
        /// </summary>
        public void Setting(List<MovingPoint> minirobotMovingLine)
        {
            robotTransform = transform;
            // Both facing scales come from the starting scale. The left one mirrors x.
            leftLocalScale = rightLocalScale = robotTransform.localScale;
            leftLocalScale.x *= (-1f);

            this.minirobotMovingLine = minirobotMovingLine;
            // Needs at least one point; an empty list throws here.
            robotTransform.position = minirobotMovingLine[0].point.position; //시작 경로부터 시작

            skeletonAnimation = GetComponent<SkeletonAnimation>();

            //경로 완료
            if (minirobotMovingLine.Count == 1)
            {
                skeletonAnimation.AnimationState.SetAnimation(0, minirobotMovingLine[0].animationName, true); //해당 경로의 마지막 동작
                isMove = false;
            }
            else
            {
                // The robot stands on point 0 and heads for point 1.
                nextPointIndex = 1;
                skeletonAnimation.AnimationState.SetAnimation(0, "walk", true);
                CheckDrection();
                isMove = true; //이동시작
            }
        }

        void Update()
        {
            if (isMove)
            {
                //다음 경로위 치에 도착했다면 다음경로위치로 설정
                direction = minirobotMovingLine[nextPointIndex].point.position - robotTransform.position;
                // Moves 0.5 units per second along the direction to the target.
                robotTransform.Translate(direction.normalized * Time.deltaTime * moveSpeed);
                // The arrival radius is 0.2. At 0.5 units/s a frame can only skip past it if
                // deltaTime exceeds 0.4 s.
                if (Vector3.Distance(robotTransform.position, minirobotMovingLine[nextPointIndex].point.position) < 0.2f)
                {
                    //다음 경로의 행동이 없다면
                    if ("".Equals(minirobotMovingLine[nextPointIndex].animationName))
                    {
                        NextMovingPoint(); //다음 경로 계산
                    }
                    else //다음 경로 세팅
                    {
                        // EventAnimation clears isMove at once, so the next frame does not start a
                        // second coroutine.
                        StartCoroutine(EventAnimation());
                    }
                }
            }
        }

        /// <summary>
        /// 이동하지 않고 이벤트를 발생시킴
        /// </summary>
        IEnumerator EventAnimation()
        {
            isMove = false;

            skeletonAnimation.AnimationState.SetAnimation(0, minirobotMovingLine[nextPointIndex].animationName, true); //다음 경로의 애니메이션 실행
            yield return new WaitForSeconds(minirobotMovingLine[nextPointIndex].time);                       //다음경로의 지정된 시간 대기
            skeletonAnimation.AnimationState.SetAnimation(0, "walk", true); //이벤트 경로 끝난 후 WALK모션 반복

            NextMovingPoint();

            isMove = true;
        }

        void NextMovingPoint()
        {
            // After the last point it wraps to 0, so the path loops.
            nextPointIndex++;
            //마지막 경로
            if (nextPointIndex == minirobotMovingLine.Count)
            {
                nextPointIndex = 0;
            }

            //다음 경로 방향 전환
            CheckDrection();
        }

        /// <summary>
        /// Faces left when the target is further left, otherwise right, including when x is equal.
        /// </summary>
        void CheckDrection()
        {
            //다음 경로 방향 전환
            if (robotTransform.position.x > minirobotMovingLine[nextPointIndex].point.position.x)
            {
                robotTransform.localScale = leftLocalScale;
            }
            else
            {
                robotTransform.localScale = rightLocalScale;
            }
        }
    }
}
