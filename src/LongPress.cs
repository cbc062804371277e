/*
 * Turns a UIButton press that is held past minLongPressSecond without a drag into one call of the
 * registered action. OnPress and OnDrag record the state, and Update checks the elapsed real time
 * each frame.
 */
using System;
using UnityEngine;

[RequireComponent(typeof(UIButton))]
public class LongPress : MonoBehaviour {
	[SerializeField]
	private float minLongPressSecond = 0.5f;
	
	/// <summary>
	/// Single.MaxValue means no press is active, and adding the threshold to it never passes the
	/// time check. For example, a press at 10.0 with a threshold of 0.5 fires on the first frame
	/// after 10.5.
	/// </summary>
	private float startPressTime = Single.MaxValue;

	private Action onLongPress;
	private bool isDragging;
	private bool isPressed;

	void Update()
	{
		if (IsLongPress() && onLongPress != null)
		{
			onLongPress();
			// Resetting the start time here makes the action fire once per press instead of on
			// every frame.
			startPressTime = Single.MaxValue;
		}
	}

	private void OnDisable()
	{
		isPressed = false;
		isDragging = false;
		startPressTime = Single.MaxValue;
	}

	public void SetActionHoldPress(Action action)
	{
		onLongPress = action;
	}

	private bool IsLongPress()
	{
		return isPressed && !isDragging && Time.realtimeSinceStartup > startPressTime + minLongPressSecond;
	}

	void OnPress(bool pressed) 
	{
		isPressed = pressed;

		if(pressed)
		{
			startPressTime = Time.realtimeSinceStartup;	
		}
		else
		{
			startPressTime = Single.MaxValue;
		}

		if (!pressed && isDragging)
		{
			isDragging = false;
		}
	}

	private void OnDrag(Vector2 delta) 
	{
		isDragging = true;
	}
}
