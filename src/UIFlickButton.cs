/*
 * Turns NGUI press, drag and double-click messages into flick events. Drag deltas accumulate into
 * one vector, which counts as center when short and otherwise is classified by angle into four
 * directions: as a move while held and as a touch-up on release. The start and end of each touch
 * are also broadcast to this object and its children.
 */
using UnityEngine;
using System;

public class UIFlickButton : MonoBehaviour {

	public enum EventType {
		Cancel,
		DoubleClick,
		TouchBegin,
		TouchMoveCenter,
		TouchMoveTop,
		TouchMoveBottom,
		TouchMoveLeft,
		TouchMoveRight,
		TouchUpCenter,
		TouchUpTop,
		TouchUpBottom,
		TouchUpLeft,
		TouchUpRight,
	}

	/// <summary>
	/// 2^10 = 1024, a squared length, so drags shorter than 32 units count as center.
	/// </summary>
	static readonly float SQR_EFFECTIVE_MAGNITUDE = (float)Math.Pow(2,10);

	Vector2 _distance;
	Action<EventType> _onEventCallback;

	public void Setup(Action<EventType> onEventDelegate) {
		_onEventCallback = onEventDelegate;
	}

	void OnDestroy() {
		_onEventCallback = null;
	}

	void OnPress(bool isDown) {

		if (!isDown) {
			BroadcastMessage ("OnFlickTouchEnd", SendMessageOptions.DontRequireReceiver);
			EventType type = CalcEventType (_distance, false);
			Callback (type);
		} 
		else {
			BroadcastMessage ("OnFlickTouchStart", SendMessageOptions.DontRequireReceiver);
			Callback (EventType.TouchBegin);
		}
		// Reset after both press and release, so each touch measures from zero.
		_distance = Vector2.zero;
	}


	void OnDrag(Vector2 delta) {
		_distance += delta;

		EventType type = CalcEventType (_distance, true);
		Callback (type);
	}

	void OnDoubleClick() {
		// A double click counts only when the latest drag stayed under the threshold.
		if (_distance.sqrMagnitude < SQR_EFFECTIVE_MAGNITUDE) {
			Callback (EventType.DoubleClick);
		}
	}

	void Callback(EventType type) {
		if (_onEventCallback != null) {
			_onEventCallback (type);
		}
	}

	EventType CalcEventType(Vector2 distance, bool isDownd) {
		if(_distance.sqrMagnitude < SQR_EFFECTIVE_MAGNITUDE) {
			return isDownd ? EventType.TouchMoveCenter : EventType.TouchUpCenter;
		}

		// Angle in degrees from +x: (10, 40) gives about 76°, Top. Exactly 45 and -45 match Right
		// first, and anything beyond ±135 falls through to Left.
		float rot = Mathf.Atan2 (_distance.y, _distance.x) * Mathf.Rad2Deg;

		if(rot <= 45 && rot >= -45) {
			return isDownd ? EventType.TouchMoveRight :  EventType.TouchUpRight;
		} 
		if(rot >= 45 && rot <= 135) {
			return isDownd ? EventType.TouchMoveTop : EventType.TouchUpTop;
		}
		if(rot <= -45 && rot >= -135) {
			return isDownd ? EventType.TouchMoveBottom : EventType.TouchUpBottom;
		}
		return isDownd ? EventType.TouchMoveLeft : EventType.TouchUpLeft;
	}
	void OnDrawGizmos() {
		Gizmos.color = Color.red;
		Gizmos.DrawRay( this.transform.position, _distance );
	}
}
