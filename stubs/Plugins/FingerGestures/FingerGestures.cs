// FingerGestures stand-in (not the maker's library): the gesture results that the game's OnSwipe/OnTap handlers receive, and the raycaster's settings.
using UnityEngine;

public partial class FingerGestures : MonoBehaviour
{
	public enum SwipeDirection { Right = 1, Left = 2, Up = 4, Down = 8 }
}

/// <summary>A finished swipe, sent as the message OnSwipe.</summary>
public partial class SwipeGesture
{
	public SwipeGesture(FingerGestures.SwipeDirection direction) { Direction = direction; }
	public FingerGestures.SwipeDirection Direction { get; private set; }
	public GameObject Selection { get; set; }
}

/// <summary>A finished tap on the object it hit (or null), sent as the message OnTap.</summary>
public partial class TapGesture
{
	public TapGesture(GameObject selection) { Selection = selection; }
	public GameObject Selection { get; private set; }
}

/// <summary>
/// Finds what a gesture is over, through the cameras; objects on the ignored layers are not selected.
/// There is no screen here: a host hands the object it means and gets it back, or null when its layer is ignored.
/// </summary>
public partial class ScreenRaycaster : MonoBehaviour
{
	public Camera[] Cameras;
	public int IgnoreLayerMask;

	public GameObject Select(GameObject hit)
	{
		return hit != null && (IgnoreLayerMask & (1 << hit.layer)) == 0 ? hit : null;
	}
}
