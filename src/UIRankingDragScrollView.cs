/*
 * Splits one drag gesture between a horizontal and a vertical scroll view. The axis is picked from
 * the summed delta of the first drag after a press, then locked until the next press or release.
 * currentMode and totalDelta are the shared state. OnPress, OnDrag and OnScroll read them, and the
 * two setters also reset them when they replace the view for the locked axis.
 */
using UnityEngine;

public class UIRankingDragScrollView : MonoBehaviour
{
	public enum Mode
	{
		None,
		Horizontal,
		Vertical
	}

	[SerializeField]
	private UIScrollView horizontalScrollView;

	[SerializeField]
	private UIScrollView verticalScrollView;

	private UIRankingDragScrollView.Mode currentMode;

	private Vector2 totalDelta = Vector2.zero;

	public void SetHorizontalScrollView(UIScrollView inScrollView)
	{
		// The old view is released before the swap so it is not left pressed. If its axis was
		// locked, the mode clears so the next drag chooses an axis again.
		if (this.horizontalScrollView)
		{
			this.horizontalScrollView.Press(false);
		}
		this.horizontalScrollView = inScrollView;
		if (this.currentMode == UIRankingDragScrollView.Mode.Horizontal)
		{
			this.currentMode = UIRankingDragScrollView.Mode.None;
			this.totalDelta = Vector2.zero;
		}
	}

	public void SetVerticalScrollView(UIScrollView inScrollView)
	{
		if (this.verticalScrollView)
		{
			this.verticalScrollView.Press(false);
		}
		this.verticalScrollView = inScrollView;
		if (this.currentMode == UIRankingDragScrollView.Mode.Vertical)
		{
			this.currentMode = UIRankingDragScrollView.Mode.None;
			this.totalDelta = Vector2.zero;
		}
	}

	/// <summary>
	/// The press state goes only to the view of the locked axis. Mode and delta then clear on both
	/// press and release, so each gesture starts undecided.
	/// </summary>
	private void OnPress(bool pressed)
	{
		if (this.horizontalScrollView && this.currentMode == UIRankingDragScrollView.Mode.Horizontal)
		{
			this.horizontalScrollView.Press(pressed);
		}
		else if (this.verticalScrollView && this.currentMode == UIRankingDragScrollView.Mode.Vertical)
		{
			this.verticalScrollView.Press(pressed);
		}
		this.currentMode = UIRankingDragScrollView.Mode.None;
		this.totalDelta = Vector2.zero;
	}

	private void OnDrag(Vector2 delta)
	{
		if (!NGUITools.GetActive(this))
		{
			return;
		}
		// The delta keeps adding up, but it is read only while the mode is None. Once an axis is
		// locked, later drags go straight to that view.
		this.totalDelta += delta;
		switch (this.currentMode)
		{
		case UIRankingDragScrollView.Mode.None:
		{
			// Angle away from vertical in degrees, where Rad2Deg turns radians into degrees. For
			// a delta of (10, 5) it is about 63, which is horizontal; for (5, 10) it is about 27,
			// which is vertical.
			float angleFromVertical = Mathf.Rad2Deg * Mathf.Atan2(Mathf.Abs(this.totalDelta.x), Mathf.Abs(this.totalDelta.y));
			// Above 50 degrees the drag counts as horizontal. A zero total delta gives Atan2(0, 0)
			// = 0, so it counts as vertical.
			if (angleFromVertical > 50f)
			{
				this.currentMode = UIRankingDragScrollView.Mode.Horizontal;
				if (this.horizontalScrollView)
				{
					this.horizontalScrollView.Press(true);
					this.horizontalScrollView.Drag();
				}
			}
			else
			{
				this.currentMode = UIRankingDragScrollView.Mode.Vertical;
				if (this.verticalScrollView)
				{
					this.verticalScrollView.Press(true);
					this.verticalScrollView.Drag();
				}
			}
			break;
		}
		case UIRankingDragScrollView.Mode.Horizontal:
			if (this.horizontalScrollView)
			{
				this.horizontalScrollView.Drag();
			}
			break;
		case UIRankingDragScrollView.Mode.Vertical:
			if (this.verticalScrollView)
			{
				this.verticalScrollView.Drag();
			}
			break;
		}
	}

	/// <summary>
	/// Wheel input reaches a view only while an axis is locked. In None mode it is dropped.
	/// </summary>
	private void OnScroll(float delta)
	{
		if (!NGUITools.GetActive(this))
		{
			return;
		}
		if (this.horizontalScrollView && this.currentMode == UIRankingDragScrollView.Mode.Horizontal)
		{
			this.horizontalScrollView.Scroll(delta);
		}
		else if (this.verticalScrollView && this.currentMode == UIRankingDragScrollView.Mode.Vertical)
		{
			this.verticalScrollView.Scroll(delta);
		}
	}
}
