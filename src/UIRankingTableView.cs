/*
 * Acts as the delegate of a recycle table showing ranking scores. Setup stores the scores and
 * callbacks. With a null or empty array it shows the no-data message; otherwise it refreshes the
 * table, which asks for a row count and for each cell's contents. For the Self ranking type it
 * also starts a coroutine that scrolls toward your own row.
 */
using System;
using System.Collections;
using UnityEngine;

public class UIRankingTableView : MonoBehaviour, IUIRecycleTableDelegate
{
	[SerializeField]
	private UILabel tilteLabel;

	[SerializeField]
	private UIRecycleTable rankingTable;

	[SerializeField]
	private UILabel msgLabel;

	public UIScrollView scrollView;

	private string statusTitle;

	private RankingInfo.Score[] scores;

	private Action<ulong, Action<ulong, Texture2D>> loadCharaThumbnailTexture;

	private Action<ulong, UICharacterCell> onCharaThumbnailPress;

	public void Setup(string title, string statusTitle, UIPageRanking.RankingType inRankingType, RankingInfo.Score[] scores, Action<ulong, Action<ulong, Texture2D>> inLoadCharaThumbnailTexture, Action<ulong, UICharacterCell> inOnCharaThumbnailPress)
	{
		this.tilteLabel.text = title;
		this.statusTitle = statusTitle;
		this.scores = scores;
		this.loadCharaThumbnailTexture = inLoadCharaThumbnailTexture;
		this.onCharaThumbnailPress = inOnCharaThumbnailPress;
		if (scores != null && scores.Length > 0)
		{
			this.msgLabel.gameObject.SetActive(false);
			this.rankingTable.Refresh();
			if (inRankingType == UIPageRanking.RankingType.Self)
			{
				base.StartCoroutine(this._ScrollToSelf());
			}
		}
		else
		{
			this.msgLabel.gameObject.SetActive(true);
			this.msgLabel.text = Localization.Get("DIC_RANKING_NO_DATA");
		}
	}

	private IEnumerator _ScrollToSelf()
	{
		// Lists of seven or fewer rows are never scrolled.
		if (this.scores == null || this.scores.Length <= 7)
		{
			yield break;
		}
		int row = 0;
		bool exist = false;
		foreach (RankingInfo.Score score in this.scores)
		{
			// row ends as the 1-based position of the first self score.
			row++;
			if (score.IsSelfScore)
			{
				exist = true;
				break;
			}
		}
		// Without a self score, or with one in the top four, nothing scrolls. For a self score in
		// 10th place the distance is (10 - 4) * ItemSize, or six item heights.
		if (!exist || row <= 4)
		{
			yield break;
		}
		float distance = (float)(row - 4) * this.rankingTable.ItemSize;
		// BeginScroll runs one frame after Setup's Refresh call.
		yield return null;
		this.rankingTable.BeginScroll(distance, 8f);
		yield break;
	}

	public int RecycleTableNumberOfRows(UIRecycleTable table)
	{
		return (this.scores == null) ? 0 : this.scores.Length;
	}

	public void RecycleTableCellForRowAtIndex(UIRecycleTable table, GameObject cell, int index)
	{
		UIRankingCell component = cell.GetComponent<UIRankingCell>();
		if (component != null)
		{
			// The cell is hidden first. Only an index inside the scores array reaches
			// UIRankingCell.Setup, which shows it again, so an out-of-range row stays hidden.
			component.gameObject.SetActive(false);
			if (this.scores != null && index < this.scores.Length)
			{
				component.Setup(this.statusTitle, this.scores[index], this.loadCharaThumbnailTexture, this.onCharaThumbnailPress);
			}
		}
	}
}
