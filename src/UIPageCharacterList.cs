/*
 * Lays out character cells in a recycled table, with up to columnCount cells per row. Setup turns
 * each info into a cell setting and requests a lazy refresh. The table then calls back for the row
 * count and for each row's contents.
 */
using System;
using System.Linq;
using UnityEngine;

public class UIPageCharacterList : MonoBehaviour, IUIRecycleTableDelegate
{
	private const int DEFAULT_COLUMN_COUNT = 5;

	[SerializeField]
	private UIPanel panel;

	[SerializeField]
	private UITransitionBase transition;

	[SerializeField]
	private UIScrollView scroll;

	[SerializeField]
	private UIRecycleTable recycleTable;

	private UICharacterCell.Setting[] cellSettings;

	private int columnCount;

	public UIPanel Panel => panel;

	public UITransitionBase Transition => transition;

	public void Setup(CharacterListInfo[] infos, Action<UICharacterCell> onCellClick, Action<UICharacterCell> onCellLongPress, Action<ulong, Action<ulong, Texture2D>> loadThumbnailTexture, int columnCount = 0)
	{
		cellSettings = infos.Select((CharacterListInfo x) => new UICharacterCell.Setting(x, onCellClick, onCellLongPress, loadThumbnailTexture)).ToArray();
		this.columnCount = ((columnCount > 0) ? columnCount : DEFAULT_COLUMN_COUNT);
		recycleTable.LazyRefresh();
	}

	public int RecycleTableNumberOfRows(UIRecycleTable table)
	{
		// Ceiling division: 12 settings with 5 columns give (12+4)/5 = 3 rows. Before Setup there
		// are no rows.
		return (cellSettings == null) ? 0 : ((cellSettings.Length + columnCount - 1) / columnCount);
	}

	public void RecycleTableCellForRowAtIndex(UIRecycleTable table, GameObject cell, int index)
	{
		UICharacterListCell listCell = cell.GetComponent<UICharacterListCell>();
		int startIndex = index * columnCount;
		// With 5 columns, row 2 takes settings 10 to 14, and the last row may receive fewer than
		// columnCount settings.
		listCell.SetupCells(columnCount, cellSettings.Skip(startIndex).Take(columnCount).ToArray());
	}
}
