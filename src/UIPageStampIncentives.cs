using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Stamp card of a quest: its rewards by stamp count, the stamps collected so far, and after a
/// battle (isActionable) the stamp just earned and the next reward to aim for. The close button
/// hides the card and calls onClose.
/// </summary>
public class UIPageStampIncentives : MonoBehaviour
{
	[SerializeField] private UILabel questTitleLabel;
	[SerializeField] private UILabel incentiveCountLabel;
	[SerializeField] private UIStampIncentiveListCell listCell;
	[SerializeField] private UIButton closeButton;

	private Action<bool> onClose;

	private void Awake()
	{
		closeButton.onClick.Add(new EventDelegate(OnCloseClick));
	}

	public void Show(List<StampIncentiveInfo> stampIncentives, PresentThumbnailTexturesLoader thumbnailLoader, ulong incentiveCount, bool isActionable, string questTitle, Action<bool> onClose = null, int pageIndex = 0)
	{
		this.onClose = onClose;
		gameObject.SetActive(true);
		questTitleLabel.text = questTitle;
		incentiveCountLabel.text = incentiveCount.ToString();

		// Rewards up to the collected count are cleared; after a battle the first one beyond it is
		// the next to aim for, and the cleared ones can no longer be chosen.
		bool nextFound = false;
		foreach (var info in stampIncentives)
		{
			info.IsCleared = info.Count <= incentiveCount;
			info.IsPostBattle = isActionable && info.IsCleared;
			info.IsNext = isActionable && !info.IsCleared && !nextFound;
			nextFound |= info.IsNext;
		}

		listCell.PageIndex = pageIndex;
		listCell.SetupCells(stampIncentives.Count, stampIncentives.Select(info => new UIStampIncentiveCell.Setting(info, OnCellClick, thumbnailLoader)).ToList());

		if (isActionable)
		{
			foreach (var cell in listCell.AllCells.Where(c => c.IncentiveInfo != null && c.IncentiveInfo.Count == incentiveCount))
			{
				cell.ShowStampAnimation(() => { });
			}
		}
	}

	/// <summary>
	/// One reward is selected at a time.
	/// </summary>
	private void OnCellClick(UIStampIncentiveCell clicked)
	{
		foreach (var cell in listCell.AllCells)
		{
			if (cell.IncentiveInfo == null)
			{
				continue;
			}
			cell.IncentiveInfo.IsSelected = cell == clicked;
			if (cell != clicked)
			{
				cell.SetSelected(false);
			}
		}
	}

	private void OnCloseClick()
	{
		gameObject.SetActive(false);
		if (onClose != null)
		{
			onClose(false);
		}
	}
}
