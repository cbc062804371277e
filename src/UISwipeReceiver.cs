/*
 * Forwards swipe gestures that reach OnSwipe to the callback registered in Setup, ignoring them
 * until one is set.
 */
using UnityEngine;
using System;

/// <summary>
/// スワイプを受け取るUI
/// </summary>
[RequireComponent(typeof(BoxCollider))]
public class UISwipeReceiver : MonoBehaviour
{
	private Action<SwipeGesture> onSwipe;

	public void Setup(Action<SwipeGesture> onSwipe)
	{
		this.onSwipe = onSwipe;
	}

	private void OnSwipe(SwipeGesture gesture)
	{
		if (null != this.onSwipe)
		{
			this.onSwipe(gesture);
		}
	}
}
