// Stand-in for spine-unity's assets: SkeletonDataAsset (here: the clip list the art would carry), atlas assets, AnimationReferenceAsset, [SpineSlot].
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Spine.Unity
{
    /// <summary>
    /// One clip of a skeleton as the stand-in knows it. duration &lt;= 0: one second. events: the times of its
    /// events in seconds from the clip's start; none given: one event at the middle (a negative time: no event).
    /// eventName: the name of those events (Event.Data.Name); empty: the data asset's eventName, else "event".
    /// </summary>
    [Serializable]
    public class SkeletonClip
    {
        public string name;
        public float duration;
        public float[] events;
        public string eventName;
    }

    /// <summary>
    /// The skeleton's data. A data asset (Resources .json with "$type":"SkeletonDataAsset", referenced as "@path")
    /// lists its clips: {"clips":[{"name":"battle_att1","duration":0.8,"events":[0.4]}], "eventName":"hit"}.
    /// Clips it does not list last one second with one event at the middle.
    /// </summary>
    public class SkeletonDataAsset : ScriptableObject
    {
        public AtlasAssetBase[] atlasAssets = new AtlasAssetBase[1];
        public List<SkeletonClip> clips = new List<SkeletonClip>();
        public string eventName = "";

        [NonSerialized] SkeletonData skeletonData;

        public void Clear() { skeletonData = null; }

        public SkeletonData GetSkeletonData(bool quiet)
        {
            if (skeletonData == null) skeletonData = new SkeletonData(eventName, clips);
            return skeletonData;
        }
    }

    public abstract class AtlasAssetBase : ScriptableObject
    {
        public abstract void Clear();
    }

    public class SpineAtlasAsset : AtlasAssetBase
    {
        public TextAsset atlasFile;
        public Material[] materials = new Material[0];

        public override void Clear() { }
    }

    /// <summary>A named clip of a data asset (the same Animation the skeleton's state plays under that name).</summary>
    public class AnimationReferenceAsset : ScriptableObject
    {
        public SkeletonDataAsset skeletonDataAsset;
        public string animationName = "";

        [NonSerialized] SkeletonData blank;

        public Animation Animation
        {
            get
            {
                if (skeletonDataAsset != null) return skeletonDataAsset.GetSkeletonData(true).FindAnimation(animationName);
                if (blank == null) blank = new SkeletonData(null);
                return blank.FindAnimation(animationName);
            }
        }
    }

    /// <summary>Marks a string field as a slot name (an inspector aid).</summary>
    public class SpineSlot : PropertyAttribute
    {
    }
}
