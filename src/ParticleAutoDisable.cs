using UnityEngine;

/// <summary>
/// 파티클 이펙트 모두사용하면 자동으로 풀에 들어감.
/// </summary>
public class ParticleAutoDisable : MonoBehaviour
{
    public bool isPoolObject = true;
    /// <summary>
    /// Unity calls this when the system stops, if its stop action is set to Callback.
    /// </summary>
    void OnParticleSystemStopped()
    {
        if (isPoolObject)
        {
            PoolManager.ReleaseObject(gameObject);
        }
        else
        {
            gameObject.SetActive(false);
        }
    }
}
