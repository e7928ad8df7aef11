// Stand-in for Spine's Skeleton and Slot: hold the skin, flip and colours the scripts set (nothing is drawn).
using System.Collections.Generic;
using UnityEngine;

namespace Spine
{
    public class Skeleton
    {
        internal readonly SkeletonData data;
        internal string skin;
        internal float r = 1f, g = 1f, b = 1f;
        readonly Dictionary<string, Slot> slots = new Dictionary<string, Slot>();

        internal Skeleton(SkeletonData data) { this.data = data; }

        public float ScaleX { get; set; } = 1f;
        public float A { get; set; } = 1f;

        public void SetSkin(string skinName) { skin = skinName; }

        /// <summary>Slots go back to their setup colour.</summary>
        public void SetSlotsToSetupPose() { slots.Clear(); }

        /// <summary>
        /// spine-unity has this as an extension in Spine.Unity; here it is a member so that callers without that
        /// using (Entity) reach it too.
        /// </summary>
        public void SetColor(Color color) { r = color.r; g = color.g; b = color.b; A = color.a; }

        /// <summary>No slot list comes with the stand-in skeleton data: every named slot exists.</summary>
        public Slot FindSlot(string slotName)
        {
            if (string.IsNullOrEmpty(slotName)) return null;
            if (!slots.TryGetValue(slotName, out Slot slot)) slots[slotName] = slot = new Slot(slotName);
            return slot;
        }
    }

    public class Slot
    {
        internal readonly string name;
        internal Color color = Color.white;

        internal Slot(string name) { this.name = name; }

        public void SetColor(Color color) { this.color = color; }
    }
}
