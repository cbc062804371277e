/*
 * Routes Spine events from the SkeletonAnimation on the same GameObject to listeners registered by
 * event name. It keeps one subscription on the current AnimationState and moves it whenever the
 * animation resets. Both subscriptions are removed when the component is destroyed.
 */
using System.Collections.Generic;
using UnityEngine;

namespace SpineUtils {
	/// <summary>
	/// 同じオブジェクトの SkeletonAnimation が発火する Spine のイベントを、イベント名ごとのリスナーに振り分ける
	/// </summary>
	[RequireComponent(typeof(SkeletonAnimation))]
	public class EventListener : MonoBehaviour {
		private Dictionary<string, Spine.AnimationState.EventDelegate> listeners = new Dictionary<string, Spine.AnimationState.EventDelegate>();
		private SkeletonAnimation skeletonAnimation;
		private Spine.AnimationState listeningState;

		private void Awake() {
			skeletonAnimation = GetComponent<SkeletonAnimation>();
			// SkeletonAnimation.Reset は AnimationState を作り直すので、その度に付け替える
			skeletonAnimation.OnReset += Listen;
			// Listen skips a null state, so if none exists yet, subscribing is left to the OnReset
			// handler.
			Listen(skeletonAnimation);
		}

		private void OnDestroy() {
			if (listeningState != null) {
				listeningState.Event -= OnEvent;
			}
			if (skeletonAnimation) {
				skeletonAnimation.OnReset -= Listen;
			}
		}

		private void Listen(SkeletonAnimation anim) {
			// The old state is unhooked first, so OnEvent never stays attached to a replaced
			// state.
			if (listeningState != null) {
				listeningState.Event -= OnEvent;
			}
			listeningState = anim.state;
			if (listeningState != null) {
				listeningState.Event += OnEvent;
			}
		}

		/// <summary>
		/// 指定した名前のイベントが発火したときに呼ぶリスナーを追加する（同じ名前に複数追加できる）
		/// </summary>
		public void AddListener(string eventName, Spine.AnimationState.EventDelegate listener) {
			Spine.AnimationState.EventDelegate current;
			listeners.TryGetValue(eventName, out current);
			// With no entry, current is null, and null plus listener is just listener. Listeners
			// added under one name run in the order they were added.
			listeners[eventName] = current + listener;
		}

		private void OnEvent(Spine.AnimationState state, int trackIndex, Spine.Event e) {
			Spine.AnimationState.EventDelegate listener;
			// Events whose name has no listener are ignored.
			if (listeners.TryGetValue(e.Data.Name, out listener) && listener != null) {
				listener(state, trackIndex, e);
			}
		}
	}
}
