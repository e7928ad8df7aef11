/*
 * Polls a particle system on an effect object every half second and, once it has stopped, either
 * deactivates the object or hands it back to UIEffectManager's pool; each enable starts a new
 * poll.
 */
using System.Collections;
using UnityEngine;

namespace Renvanex
{
    public class CheckEffect : MonoBehaviour
    {
        ParticleSystem particle; //파티클
        public bool isAlone;

        void Awake()
        {
            particle = this.GetComponent<ParticleSystem>();
        }

        void OnEnable()
        {
            StartCoroutine(CheckParticle());
        }

        IEnumerator CheckParticle()
        {
            // The loop body always runs once, so release comes at least 0.5 s after enabling, even
            // with no ParticleSystem.
            do
            {
                yield return new WaitForSeconds(0.5f);
            } while (particle == null || particle.isPlaying);

            //파티클 끝난 후 처리
            if (isAlone)
            {
                this.gameObject.SetActive(false);
            }
            else
            {
                UIEffectManager.Instance.ReturnEffect(this.gameObject);
            }
        }
    }
}
