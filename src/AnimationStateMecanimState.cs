/*
 * Plays a Spine animation when a Mecanim state is entered. It uses the Spine track whose index
 * equals the Animator layer, along with the state's speed and loop flag. If the track's current
 * animation matches a listed from entry, that entry's transition animation plays once first.
 */
using System;
using Spine;
using System.Collections.Generic;
using UnityEngine;
using Spine.Unity;

/// <summary>
/// Use this for 2.6-compatible version of Mecanim support.</summary>

public class AnimationStateMecanimState : StateMachineBehaviour {

	[Serializable]
	public struct AnimationTransition {
		public AnimationReferenceAsset from;
		public AnimationReferenceAsset transition;
	}

	public AnimationReferenceAsset animation;
	[UnityEngine.Serialization.FormerlySerializedAs("transitions")]
	public List<AnimationTransition> fromTransitions = new List<AnimationTransition>();
	/// <summary>
	/// Cached on first entry; Initialize looks the component up only while this is null.
	/// </summary>
	Spine.AnimationState state;

	public void Initialize (Animator animator) {
		if (state == null) {
			var asComponent = animator.GetComponent(typeof(IAnimationStateComponent)) as IAnimationStateComponent;
			state = asComponent.AnimationState;
		}
	}

	override public void OnStateEnter (Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
		if (state == null) {
			Initialize(animator);
		}

		float speed = stateInfo.speed;

		TrackEntry current = state.GetCurrent(layerIndex);

		bool hasTransition = false;
		if (current != null && fromTransitions.Count > 0) {
			foreach (var t in fromTransitions) {
				// The first matching entry wins, and the rest of the list is not checked.
				if (t.from.Animation == current.Animation) {
					state.SetAnimation(layerIndex, t.transition.Animation, false).TimeScale = speed;
					hasTransition = true;
					break;
				}
			}
		}

		TrackEntry stateEntry;
		// Delay 0 queues the state animation to start when the one-shot transition ends; otherwise
		// it replaces the track's current entry at once.
		if (hasTransition) stateEntry = state.AddAnimation(layerIndex, animation.Animation, stateInfo.loop, 0f);
		else stateEntry = state.SetAnimation(layerIndex, animation.Animation, stateInfo.loop);
		stateEntry.TimeScale = speed;
	}
}
