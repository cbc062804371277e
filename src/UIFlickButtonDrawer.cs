/*
 * Enables the hydes behaviours only while a flick touch is held, driven by the messages
 * UIFlickButton broadcasts; Awake starts them disabled.
 */
using UnityEngine;

public class UIFlickButtonDrawer : MonoBehaviour {

	private enum PositionType {
		Top,
		Bottom,
		Left,
		Right,
	}

	[SerializeField]PositionType positionType;
	[SerializeField]MonoBehaviour[] hydes;
	
	void Awake () {
		hidden (true);
	}
	
	public void OnFlickTouchStart () {
		hidden (false);
	}
	public void OnFlickTouchEnd () {
		hidden (true);
	}

	public void hidden (bool isHidden)
	{
		foreach (var i in hydes) {
			i.enabled = !isHidden;
		}
	}
}
