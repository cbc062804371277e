using System;
using UnityEngine;

/// <summary>
/// A button with a label: Setup shows it with its text and the action a click runs, Hide hides it.
/// </summary>
public class LabelActionButton : MonoBehaviour
{
	[SerializeField] private UILabel label;
	private Action onClick;

	private void Awake()
	{
		// not named OnClick: the tap's OnClick message would run the action a second time
		GetComponent<UIButton>().onClick.Add(new EventDelegate(OnButtonClick));
	}

	public void Setup(string text, Action onClick)
	{
		gameObject.SetActive(true);
		label.text = text;
		this.onClick = onClick;
	}

	public void Hide()
	{
		gameObject.SetActive(false);
	}

	private void OnButtonClick()
	{
		if (onClick != null)
		{
			onClick();
		}
	}
}
