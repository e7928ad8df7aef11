// Stand-in for spine-unity's SkeletonAnimation and SkeletonGraphic: a skeleton whose AnimationState advances each frame by Time.deltaTime * timeScale.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Spine.Unity
{
    public interface ISkeletonComponent
    {
        Skeleton Skeleton { get; }
    }

    public interface IAnimationStateComponent
    {
        AnimationState AnimationState { get; }
    }

    /// <summary>
    /// A skeleton whose clips come from skeletonDataAsset; a view may also list them here in "clips" (same shape as
    /// the data asset's, looked up first).
    /// </summary>
    public abstract class SkeletonRenderer : MonoBehaviour, ISkeletonComponent, IAnimationStateComponent
    {
        public SkeletonDataAsset skeletonDataAsset;
        public float timeScale = 1f;
        public List<SkeletonClip> clips = new List<SkeletonClip>();

        [NonSerialized] public Skeleton skeleton;
        [NonSerialized] public AnimationState state;

        public Skeleton Skeleton { get { Initialize(false); return skeleton; } }
        public AnimationState AnimationState { get { Initialize(false); return state; } }

        void Awake() { Initialize(false); }

        /// <summary>Builds the skeleton and a new AnimationState from the data (overwrite: again, dropping the old state).</summary>
        public void Initialize(bool overwrite)
        {
            if (state != null && !overwrite) return;
            SkeletonData data = SkeletonComponents.Data(ref skeletonDataAsset, clips);
            skeleton = new Skeleton(data);
            state = new AnimationState(data);
            Started();
        }

        protected virtual void Started() { }

        void Update()
        {
            if (state != null) state.Update(Time.deltaTime * timeScale);
        }
    }

    /// <summary>"_animationName" and "loop" start a clip when the skeleton is initialized.</summary>
    [RequireComponent(typeof(MeshFilter), typeof(MeshRenderer))]
    public class SkeletonAnimation : SkeletonRenderer
    {
        [SerializeField] string _animationName = "";
        public bool loop;

        protected override void Started()
        {
            if (!string.IsNullOrEmpty(_animationName)) state.SetAnimation(0, _animationName, loop);
        }

        /// <summary>Would rebuild the mesh; nothing is drawn here.</summary>
        public void LateUpdate() { }
    }

    /// <summary>The UI form of a skeleton (IntroTitle's title).</summary>
    public class SkeletonGraphic : SkeletonRenderer { }

    static class SkeletonComponents
    {
        /// <summary>A skeleton without a data asset gets a blank one (every clip one second long).</summary>
        internal static SkeletonData Data(ref SkeletonDataAsset asset, List<SkeletonClip> clips)
        {
            if (asset == null) asset = ScriptableObject.CreateInstance<SkeletonDataAsset>();
            if (clips == null || clips.Count == 0) return asset.GetSkeletonData(false);
            return new SkeletonData(asset.eventName, clips, asset.clips);
        }
    }
}
