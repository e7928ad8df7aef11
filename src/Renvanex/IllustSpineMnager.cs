/*
 * Loads, caches and positions character illustrations by name, keeping one Spine illustration
 * visible at a time. Instance creates a persistent GameObject for the singleton on first access.
 * GetIllustSpine reuses a cached IllustSpine, or instantiates one from Resources or an asset
 * bundle under the given parent. GetIllusttexture loads a texture from Resources into a UITexture
 * and hides the current Spine. Both place the result at the x and y stored in the character's
 * illust data.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text;

namespace Renvanex
{
    public class IllustSpineMnager : MonoBehaviour
    {
        private Dictionary<string, IllustSpine> illustSpineDictionary = new Dictionary<string, IllustSpine>();
        private Dictionary<string, Texture> illustTextureDictionary = new Dictionary<string, Texture>();

        private IllustSpine nowIllustSpine;

        private static IllustSpineMnager instance;

        public static IllustSpineMnager Instance
        {
            get
            {
                if (!instance)
                {
                    // The object is created on first access and kept across scene loads, so both
                    // caches persist.
                    instance = new GameObject("IllustSpineMnager").AddComponent<IllustSpineMnager>();
                    DontDestroyOnLoad(instance.gameObject);

                    if (!instance)
                        Debug.Log("IllustSpineMnager 찾을 수 없음");
                }
                return instance;
            }
        }

        public IllustSpine GetIllustSpine(GameObject pObject, string illustName, int renderQueue)
        {
            // The previous illustration is hidden only when a different name is requested; asking
            // for the same name keeps it visible.
            if (nowIllustSpine != null && !nowIllustSpine.name.Equals(illustName))
            {
                nowIllustSpine.gameObject.SetActive(false);
            }

            // The null check uses Unity's destroyed-object test, so a destroyed cached entry is
            // reloaded and overwritten below.
            if (illustSpineDictionary.ContainsKey(illustName) && illustSpineDictionary[illustName] != null)
            {          
                nowIllustSpine = illustSpineDictionary[illustName];
                nowIllustSpine.gameObject.SetActive(true);
                nowIllustSpine.SettingIllustSpine(renderQueue);

                if (pObject != null)
                {
                    nowIllustSpine.transform.SetParent(pObject.transform);
                }
            }
            else
            {
                Debug.Log("선택된 일러스트 : " + illustName);

                StringBuilder stringBuilder = new StringBuilder("FullIllustSpine/").Append(illustName);
                GameObject gameObjectPrefab = null;

                // Without a BundleManager, the prefab comes from Resources/FullIllustSpine;
                // otherwise it comes from the FullIllustSpine asset bundle.
                if(BundleManager.Instance == null)
                {
                    gameObjectPrefab = Resources.Load(stringBuilder.ToString()) as GameObject;
                }
                else
                    gameObjectPrefab = BundleManager.Instance.LoadAssetBundleFile<GameObject>("FullIllustSpine", illustName);


                nowIllustSpine = NGUITools.AddChild(pObject, gameObjectPrefab).GetComponent<IllustSpine>();
                nowIllustSpine.SettingIllustSpine(renderQueue);

                if(illustSpineDictionary.ContainsKey(illustName))
                {
                    illustSpineDictionary[illustName] = nowIllustSpine;
                }
                else
                {
                    illustSpineDictionary.Add(illustName, nowIllustSpine);
                }
            }

            // illust[1] and illust[2] are the local x and y; e.g. illust values of 1, 0 and -120
            // place the illustration at (0, -120).
            if (GameData.characterDataDictionary.ContainsKey(illustName))
                nowIllustSpine.transform.localPosition = new Vector2(GameData.characterDataDictionary[illustName].illust[1], GameData.characterDataDictionary[illustName].illust[2]);

            return nowIllustSpine;
        }

        public void GetIllusttexture(UITexture illustTexture, string illustName)
        {
            if (nowIllustSpine != null)
            {
                nowIllustSpine.gameObject.SetActive(false);
            }

            StringBuilder stringBuilder = new StringBuilder("Character/").Append(illustName);
            Texture texturePrefab;
            // A texture is cached even when Resources returns null, and the != null check then
            // retries the load on the next call.
            if (illustTextureDictionary.ContainsKey(illustName) && illustTextureDictionary[illustName] != null)
            {
                texturePrefab = illustTextureDictionary[illustName];
            }
            else
            {
                texturePrefab = Resources.Load(stringBuilder.ToString()) as Texture;
                if (illustTextureDictionary.ContainsKey(illustName))
                {
                    illustTextureDictionary[illustName] = texturePrefab;
                }
                else
                {
                    illustTextureDictionary.Add(illustName, texturePrefab);
                }
            }

            if (GameData.characterDataDictionary.ContainsKey(illustName))
                illustTexture.transform.localPosition = new Vector2(GameData.characterDataDictionary[illustName].illust[1], GameData.characterDataDictionary[illustName].illust[2]);

            illustTexture.mainTexture = texturePrefab;
            // MakePixelPerfect sizes the widget to the texture's native size.
            illustTexture.MakePixelPerfect();
        }
    }
}
