using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Spine.Unity;

namespace Renvanex
{
    /// <summary>
    /// Builds a private spine material and atlas per object so it can give its own render queue
    /// without sharing.
    /// </summary>
    public class BasecampObject : MonoBehaviour
    {
        public UIWidget uiwidget;
        public TextAsset atlasFile;

        Material newMaterial;
        SkeletonAnimation spineObjskel = null;


        void Start()
        {
            StartCoroutine(SetUISpineDo());
        }
        
        /// <summary>
        /// render queue 세팅
        /// </summary>
        public void BasecampRenderQueueSetting()
        {
            // 코루틴에서 매터리얼과 drawCall이 준비될 때까지 대기한 뒤 renderQueue 세팅
            StartCoroutine(SetRenderQueue());
        }

        /// <summary>
        /// spine 기반 기지 외형 세팅
        /// </summary>
        /// <returns></returns>
        IEnumerator SetUISpineDo()
        {
            // 텍스쳐를 주입하는 부분을 먼저 호출
            // Awake/Start에서 텍스쳐가 null일 수 있으므로, Update 대신 한 프레임 뒤에 실행한다
            yield return new WaitForEndOfFrame();
            newMaterial = new Material(Shader.Find("Spine/Skeleton"));
            newMaterial.mainTexture = gameObject.GetComponent<MeshRenderer>().material.mainTexture;
            newMaterial.name = gameObject.name;
            // 렌더 큐에 필요한 데이터를 먼저 채우기
            newMaterial.renderQueue = 3001;
            // 기지 아틀라스 에셋
            SpineAtlasAsset atlasAsset = ScriptableObject.CreateInstance<SpineAtlasAsset>();
            atlasAsset.atlasFile = atlasFile;
            atlasAsset.materials = new Material[] { newMaterial };
            // 타 게임오브젝트에서 새 인스턴스를 갖지 못하도록 인스턴스를 복제해서 사용
            spineObjskel = gameObject.GetComponent<SkeletonAnimation>();
            // The data asset is cloned so replacing its atlas does not change the shared asset
            // used by other objects.
            SkeletonDataAsset spineSkeletonAsset = GameObject.Instantiate(gameObject.GetComponent<SkeletonAnimation>().skeletonDataAsset);
            // spine atlasAssets 주입
            spineSkeletonAsset.atlasAssets[0] = atlasAsset;
            // spine skeletonDataAsset 주입
            spineObjskel.skeletonDataAsset = spineSkeletonAsset;
        
            // 초기화하기
            if (spineObjskel.skeletonDataAsset != null)
            {
                foreach (AtlasAssetBase atlasAssetB in spineObjskel.skeletonDataAsset.atlasAssets)
                {
                    if (atlasAssetB != null)
                    {
                        atlasAssetB.Clear();
                    }
                }
    
                // The caches are cleared so the next GetSkeletonData reparses with the injected
                // atlas.
                spineObjskel.skeletonDataAsset.Clear();
            }
        
            // spine 에셋에 필요한 parsing 처리
            spineObjskel.skeletonDataAsset.GetSkeletonData(true);
            // 스파인 초기화
            spineObjskel.Initialize(true);
            // 강제로 lateupdate 실행
            spineObjskel.LateUpdate();
        }

        IEnumerator SetRenderQueue()
        {
            do
            {
                // Waits until both the material and the NGUI draw call exist; the draw call can be
                // missing for several frames.
                yield return new WaitForEndOfFrame();
            } while (newMaterial == null || uiwidget.drawCall == null);
            // Puts the spine 5 above the widget's draw call so it draws over that panel.
            newMaterial.renderQueue = uiwidget.drawCall.renderQueue + 5;
        }
    }
}
