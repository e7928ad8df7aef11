/*
 * Remembers its starting parent. When its particle system stops, it reattaches to that parent at
 * local zero and deactivates.
 */
using UnityEngine;

public class TailParticleAutoDisable : MonoBehaviour
{
    Transform parentTr;

    void Awake()
    {
        parentTr = transform.parent;
    }

    void OnParticleSystemStopped()
    {
        transform.SetParent(parentTr);
        transform.localPosition = Vector3.zero;
        gameObject.SetActive(false);
    }
}
