/*
 * Gives an illustration's SkeletonAnimation its own material, so its render queue can be set apart
 * from other Spine objects. On first enable, a coroutine waits until the end of the frame and
 * builds a Spine/Skeleton material from the current texture. It wraps that material in a runtime
 * atlas, clones the skeleton data asset with that atlas and reinitialises the animation.
 * SettingIllustSpine applies a render queue at once if the material exists, or after the material
 * is built.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Renvanex
{
    public class IllustSpine : MonoBehaviour
    {
        public TextAsset atlasFile;
        public int renderQueue;

        Spine.Unity.SkeletonAnimation spineObjskel;
        Material newMaterial;

        IEnumerator SetUISpine()
        {
            yield return new WaitForEndOfFrame();
            newMaterial = new Material(Shader.Find("Spine/Skeleton"));
            newMaterial.mainTexture = GetComponent<MeshRenderer>().material.mainTexture;
            newMaterial.name = gameObject.name;
            newMaterial.renderQueue = renderQueue;

            // create atlas from atlasFile and newMaterial. Yeah! Runtime atlas switcheroo!
            Spine.Unity.SpineAtlasAsset newAtlas = ScriptableObject.CreateInstance<Spine.Unity.SpineAtlasAsset>();
            newAtlas.atlasFile = atlasFile;
            newAtlas.materials = new Material[] { newMaterial };
            ////To apply on a skeletonAnimation
            spineObjskel = gameObject.GetComponent<Spine.Unity.SkeletonAnimation>();
            // The skeleton data asset is cloned, so swapping its atlas leaves the shared asset
            // unchanged.
            Spine.Unity.SkeletonDataAsset newSkelData = Instantiate(gameObject.GetComponent<Spine.Unity.SkeletonAnimation>().skeletonDataAsset) as Spine.Unity.SkeletonDataAsset;
            newSkelData.atlasAssets[0] = newAtlas;
            spineObjskel.skeletonDataAsset = newSkelData;
            // Clearing the cached atlas and skeleton data forces GetSkeletonData(true) to rebuild
            // with the new material.
            if (spineObjskel.skeletonDataAsset != null)
            {
                foreach (var existingAtlas in spineObjskel.skeletonDataAsset.atlasAssets)
                {
                    if (existingAtlas != null) existingAtlas.Clear();
                }
                spineObjskel.skeletonDataAsset.Clear();
            }

            spineObjskel.skeletonDataAsset.GetSkeletonData(true);

            spineObjskel.Initialize(true);
            // Calling LateUpdate draws the rebuilt skeleton without waiting for the next frame.
            spineObjskel.LateUpdate();
        }

        public void SettingIllustSpine(int renderQueue)
        {
            this.renderQueue = renderQueue;
            if(newMaterial != null)
            {
                newMaterial.renderQueue = renderQueue;
            }
            else
            {
                // Coroutines cannot start on an inactive object; in that case SetUISpine picks up
                // the stored renderQueue on the next enable.
                if (gameObject.activeSelf == true)
                {
                    StartCoroutine(ChangeRenderQueue());
                }
            }
        }

        void OnEnable()
        {
            if (newMaterial == null)
            {
                StartCoroutine(SetUISpine());
            }
        }

        IEnumerator ChangeRenderQueue()
        {
            while (newMaterial == null)
            {
                yield return new WaitForEndOfFrame();
            }
            
            newMaterial.renderQueue = renderQueue;

        }
    }
}
