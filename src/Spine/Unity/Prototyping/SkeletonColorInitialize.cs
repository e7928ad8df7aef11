/*
 * Applies colors once at Start: a tint to the whole skeleton of a sibling ISkeletonComponent, then
 * a color for each listed slot name.
 */
using Spine;
using System.Collections.Generic;
using UnityEngine;

namespace Spine.Unity.Prototyping {
	public class SkeletonColorInitialize : MonoBehaviour {

		[System.Serializable]
		public class SlotSettings {
			[SpineSlot] public string slot = string.Empty;
			public Color color = Color.white;
		}

		public Color skeletonColor = Color.white;
		public List<SlotSettings> slotSettings = new List<SlotSettings>();

		void Start () {
			ApplySettings();
		}

		void ApplySettings () {
			var c = GetComponent<ISkeletonComponent>();
			if (c != null) {
				Skeleton skeleton = c.Skeleton;
				skeleton.SetColor(skeletonColor);
				foreach (SlotSettings ss in slotSettings) {
					// Slot names not found in the skeleton are skipped without error.
					Slot slot = skeleton.FindSlot(ss.slot);
					if (slot != null)
						slot.SetColor(ss.color);
				}
			}
		}
	}
}
