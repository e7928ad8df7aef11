/*
 * Shows the cube-opening effect. Setting activates the object, which runs OnEnable to lift its
 * panels above the top popup, then sets the cube sprite and stores the result lists. It turns on
 * only the chosen particle pair and schedules the result popup at 2.25 s and self-deactivation at
 * 3 s.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Renvanex
{
    public class CubeOpenEffect : MonoBehaviour
    {
        static CubeOpenEffect instance;

        //Effect01은 항시 활성화되어있음
        public UIPanel backgroundPanel;
        public UIPanel cubeOpenEffectPanel;

        //cubeSprite
        public UISprite cubeSprite;
        List<CardData> cubeOpenResultDataList; //큐브를 오픈하는 팝업
        List<UserCardData> userNewCardDataList;

        //검 0, 방패 1, 사람 2
        public GameObject[] effect01;
        public GameObject[] effect02;

        public static CubeOpenEffect Instance
        {
            get
            {
                // The first access instantiates the Resources prefab under PopupManager's object
                // and caches its component. If the prefab has no CubeOpenEffect, null is returned
                // and the next access tries again.
                if (!instance)
                {
                    GameObject effectObject = NGUITools.AddChild(PopupManager.Instance.gameObject, Resources.Load("Effect/cubeOpenEffect") as GameObject).gameObject;
                    effectObject.name = "cubeOpenEffect";
                    instance = effectObject.GetComponent<CubeOpenEffect>();

                    if (!instance)
                    {
                        Debug.Log("CubeOpenEffect 찾을 수 없음");
                    }
                }
                return instance;
            }
        }

        public void OnEnable()
        {
            //TopMenu Depth 9로 설정
            TopMenuManager.Instance.topUiPanel.depth = 9;
            // The background goes one above the top popup depth and the effect two above; for
            // example, a top depth of 20 gives 21 and 22.
            backgroundPanel.depth = PopupManager.Instance.GetTopPanelDepth() + 1;
            cubeOpenEffectPanel.depth = PopupManager.Instance.GetTopPanelDepth() + 2;
        }

        public void Setting(string cubeName, List<CardData> cubeOpenResultDataList, List<UserCardData> userNewCardDataList, int particleIndex = 0)
        {
            this.gameObject.SetActive(true);

            cubeSprite.spriteName = cubeName;
            cubeSprite.MakePixelPerfect();

            this.cubeOpenResultDataList = cubeOpenResultDataList;
            this.userNewCardDataList = userNewCardDataList;

            #region 함수호출
            // Invoke finds these methods by name, so renaming either silently drops the call. The
            // popup opens 0.75 s before the effect hides.
            Invoke("OpenCubePopup", 2.25f);
            Invoke("DisableEffect", 3f);
            #endregion
            // Both arrays are walked with effect01's index, so effect02 must be at least as long.
            // A particleIndex outside the range turns every pair off.
            for (int index = 0; index < effect01.Length; index++)
            {
                if (index == particleIndex)
                {
                    effect01[index].SetActive(true);
                    effect02[index].SetActive(true);
                }
                else
                {
                    effect01[index].SetActive(false);
                    effect02[index].SetActive(false);
                }
            }


        }

        public void OpenCubePopup()
        {
            // Uses the lists stored by Setting, so it relies on Setting having run first.
            PopupManager.Instance.OpenPopup("CubeOpenPopup").GetComponent<CubeOpenPopup>().SettingPopup(cubeOpenResultDataList, userNewCardDataList);
        }

        public void DisableEffect()
        {
            this.gameObject.SetActive(false);
        }
    }
}
