/*
 * Setup stores the present and callback, then fills the thumbnail and labels. The receive button,
 * wired once in Awake, passes the stored present back through that callback. Calling Setup again
 * reuses the row for another present.
 */
using System;
using UnityEngine;

/// <summary>
/// One row of the present box: the present's thumbnail, title, description and age, and a receive
/// button that reports the row's present.
/// </summary>
public class PresentBoxCell : MonoBehaviour
{
	[SerializeField] private UIPresentCell presentCell;
	[SerializeField] private UILabel titleLabel;
	[SerializeField] private UILabel descriptionLabel;
	[SerializeField] private UILabel dateLabel;
	[SerializeField] private UIButton receiveButton;

	private PlayerPresentInfo playerPresent;
	private Action<PlayerPresentInfo> onReceiveClick;

	private void Awake()
	{
		receiveButton.onClick.Add(new EventDelegate(OnReceiveClick));
	}

	public void Setup(PlayerPresentInfo playerPresent, ulong nowUnixTimestampMilliSec, PresentThumbnailTexturesLoader presentThumbnailTexturesLoader, Action<PlayerPresentInfo> onReceiveClick)
	{
		this.playerPresent = playerPresent;
		this.onReceiveClick = onReceiveClick;

		presentCell.Setup(new UIPresentCell.Setting(playerPresent.Present, null, null, null, presentThumbnailTexturesLoader, false));
		titleLabel.text = playerPresent.Present.Title;
		descriptionLabel.text = playerPresent.Present.Description;
		// The age text comes from CreatedAt and the caller's current time in Unix milliseconds,
		// and stays fixed until Setup runs again.
		dateLabel.text = U.GetLastTimeString(playerPresent.CreatedAt, nowUnixTimestampMilliSec);
	}

	private void OnReceiveClick()
	{
		if (onReceiveClick != null)
		{
			onReceiveClick(playerPresent);
		}
	}
}
