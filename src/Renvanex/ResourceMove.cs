using UnityEngine;

namespace Renvanex
{
    /// <summary>
    /// Flies a resource icon toward a target. It starts in a random direction and steers in, then
    /// reports its arrival to TopMenuManager.
    /// </summary>
    public class ResourceMove : MonoBehaviour //리소스 유도 곡선이동
    {
        //UI이기 때문에 Vector는 전부 Vector2 사용
        [HideInInspector]
        public Vector2 targetPosition;    //이동할 타겟

        Transform rTransform;
        Vector2 currentDirection;
        public UISprite sprite;

        float startAngleSpeed = 0.1f;
        float startMoveSpeed = 0.1f;
        float angleSpeed = 0.1f;
        float moveSpeed = 0.1f;

        bool isStart = false;

        public void Awake()
        {
            rTransform = transform;
        }

        public void SettingUIManager(Vector2 startPosition, Vector2 targetPosition, string imageName)
        {
            // Speeds are reset so a reused object starts slow again.
            angleSpeed = startAngleSpeed;
            moveSpeed = startMoveSpeed;

            rTransform.position = startPosition; //현재 위치 시작위치로 지정
            sprite.spriteName = imageName; //이미지 설정
            sprite.MakePixelPerfect();
            this.targetPosition = targetPosition; //이동 타겟 지정
            // Random unit vector. If both components come out near zero, normalized gives a zero
            // vector and steering alone moves the icon off.
            currentDirection = new Vector2(Random.Range(-1f, 1f), Random.Range(-1f, 1f)).normalized; //처음 이동위치 지정
            isStart = true;

            //터지는 것처럼 보이게 하기위한 ScaleAction
            iTween.ScaleTo(gameObject, iTween.Hash(
                        "x", 1.5f,
                        "y", 1.5f,
                        "time", 0.3f));
            //일정시간이 지난 후 애니메이션 실행
            iTween.ScaleTo(gameObject, iTween.Hash(
                        "x", 0.9f,
                        "y", 0.9f,
                        "delay", 0.4f,
                        "time", 0.5f));
        }

        void Update()
        {
            if (isStart)
            {
                Vector2 temp = rTransform.position;

                // After arrival the rest of this Update still runs once, so the icon takes one
                // more step.
                if (Vector2.Distance(temp, targetPosition) < 0.2f)
                {
                    TopMenuManager.Instance.EffectReset(this, sprite.spriteName);
                    gameObject.SetActive(false);
                    isStart = false;
                }

                Vector2 directionNormalized = (targetPosition - temp).normalized; //normalized : 벡터를 1로 수정(해당 방향벡터 값만 남김) 

                //목표 각도 방향으로 currentDirection의 방향을 angleSpeed만큼 변화시켜줌
                currentDirection = Vector2.Lerp(currentDirection, directionNormalized, angleSpeed * Time.deltaTime);

                //angleSpeed와 moveSpeed를 0.1씩 증가시켜서 점점 빠르게 타겟팅함
                angleSpeed += 0.1f;
                moveSpeed += 0.1f;
                rTransform.Translate(currentDirection * moveSpeed * Time.deltaTime);
            }
        }
    }
}
