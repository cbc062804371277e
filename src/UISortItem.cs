/*
 * One sort-option button: Setup binds a sort type and a click callback, OnClick reports that type
 * back, and UpdateButtonState switches between the enabled and disabled look.
 */
using System;
using UnityEngine;

public class UISortItem : MonoBehaviour
{
	[SerializeField]
	private UILabel label;

	[SerializeField]
	private UIButton button;

	private Action<SortType> onClick;

	private string normalStateSprite;

	private string disabledStateSprite;

    public SortType MySortType { get; private set; }

	/// <summary>
	/// The original sprites are captured before UpdateButtonState overwrites them, so the enabled
	/// look can be restored.
	/// </summary>
	private void Awake()
	{
		normalStateSprite = button.normalSprite;
		disabledStateSprite = button.disabledSprite;
	}

	public void Setup(SortType sortType, Action<SortType> onClick)
	{
		MySortType = sortType;
		this.onClick = onClick;
		label.text = NameHelper.GetSortLabel(sortType);
	}

	public void OnClick()
	{
		if (onClick != null)
		{
			onClick(MySortType);
		}
	}

	public void UpdateButtonState(bool isActive)
	{
		UIButtonColor.State state = ((!isActive) ? UIButtonColor.State.Disabled : UIButtonColor.State.Normal);
		button.SetState(state, true);
		// Normal, hover and pressed sprites all take the same image, so a disabled button never
		// changes its look on touch.
		button.normalSprite = ((!isActive) ? disabledStateSprite : normalStateSprite);
		button.hoverSprite = ((!isActive) ? disabledStateSprite : normalStateSprite);
		button.pressedSprite = ((!isActive) ? disabledStateSprite : normalStateSprite);
	}
}
