/*
 * Keeps the level-up effect as a singleton, lazily instantiated from its Resources prefab under
 * PopupManager's object. Each time it is enabled, it schedules Hide two seconds later.
 */
using UnityEngine;

namespace Renvanex
{
    public class LevelUPEffect : MonoBehaviour
    {
        static LevelUPEffect instance;

        /// <summary>
        /// 싱글톤 선언
        /// </summary>
        public static LevelUPEffect Instance
        {
            get
            {
                // If the prefab has no LevelUPEffect, null is returned and the next access
                // instantiates again.
                if (!instance)
                {
                    GameObject effectObject = NGUITools.AddChild(PopupManager.Instance.gameObject, Resources.Load("Effect/levelUpEffect") as GameObject).gameObject;
                    effectObject.name = "levelUpEffect";
                    instance = effectObject.GetComponent<LevelUPEffect>();

                    if (!instance)
                    {
                        Debug.Log("CubeOpenEffect 찾을 수 없음");
                    }
                }
                return instance;
            }
        }

        void OnEnable()
        {
            // Invoke finds Hide by name, so renaming Hide silently drops this call.
            Invoke("Hide", 2f);
        }

        void Hide()
        {
        }
    }
}
