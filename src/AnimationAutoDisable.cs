using UnityEngine;
/// <summary>
/// 이펙트 재생을 완료하고 비활성화될 오브젝트
/// </summary>
public class AnimationAutoDisable : MonoBehaviour
{
    /// <summary>
    /// 에니메이션이 종료될때 자동으로 불리는 함수
    /// </summary>
    public void DisableAnimation()
    {
        // Deactivates rather than destroys, so the object stays in the scene and can be enabled
        // again.
        gameObject.SetActive(false);
    }
}
