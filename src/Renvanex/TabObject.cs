/*
 * Shows or hides the objects in activate to match the UIToggle on the same object each time the
 * toggle changes, as long as this component is enabled.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Renvanex
{
    public class TabObject : MonoBehaviour
    {
        //탭버튼이 활성화시 활성화 할 오브젝트
        public List<GameObject> activate;

        void Awake()
        {
            EventDelegate.Add(this.GetComponent<UIToggle>().onChange, Toggle);
        }

        void Toggle()
        {
            // UIToggle.current is the toggle raising the event; null entries in activate are
            // skipped in Set.
            bool state = UIToggle.current.value;
            if (enabled)
            {
                for (int i = 0; i < activate.Count; i++)
                {
                    Set(activate[i], state);
                }
            }
        }

        void Set(GameObject go, bool state)
        {
            if (go != null)
                NGUITools.SetActive(go, state);
        }
    }
}
