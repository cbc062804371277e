/*
 * Lays out the room list. Each Setup clears the previous cells, clones a hidden template cell once
 * per room into a table, and shows a not-found panel when there are no rooms. ReSearch empties the
 * list and then calls the callback stored by Init, so Init must run before it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIPageMultiRoomSearch : MonoBehaviour
{
	[SerializeField]
	private UIPanel notFoundPanel;
	[SerializeField]
	private UIScrollView scrollView;
	[SerializeField]
	private UITable table;
	[SerializeField]
	private UIPageMultiRoomSearchCell baseCell;

	private Action onReSearchAction;

	private List<UIPageMultiRoomSearchCell> cells = new List<UIPageMultiRoomSearchCell>();

	public void Init(Action<MultiRoomSearchInfo> onSelectRoomAction, Action onReSearchAction)
	{
		this.onReSearchAction = onReSearchAction;
		this.CleanupCells();
		this.notFoundPanel.gameObject.SetActive(false);
	}

    public void Setup(MultiRoomSearchInfo[] roomInfos, Action<MultiRoomSearchInfo> onSelectRoomAction, Action<ulong, UICharacterCell> onCharaThumbnailPress, Action<ulong, Action<ulong, Texture2D>> loadThumbnailHandler)
	{
		this.notFoundPanel.gameObject.SetActive(IsNoRoom(roomInfos));
        this.SetupCells(roomInfos, onSelectRoomAction, onCharaThumbnailPress, loadThumbnailHandler);
	}

	public void ReSearch()
	{
		this.CleanupCells();
		this.notFoundPanel.gameObject.SetActive(false);

		if (this.onReSearchAction != null)
		{
			this.onReSearchAction.Invoke();
		}
	}

	private bool IsNoRoom(MultiRoomSearchInfo[] roomInfos)
	{
		// Null and zero-length arrays both count as no rooms.
		return roomInfos == null || !(roomInfos.Length > 0);
	}

	private void SetupCells(MultiRoomSearchInfo[] roomInfos, Action<MultiRoomSearchInfo> onSelectRoomAction, Action<ulong, UICharacterCell> onCharaThumbnailPress, Action<ulong, Action<ulong, Texture2D>> loadThumbnailHandler)
	{
		this.CleanupCells();

		if (IsNoRoom(roomInfos))
		{
			return;
		}

		for (int i = 0; i < roomInfos.Length; ++i)
		{
			UIPageMultiRoomSearchCell cell = U.Instantiate(this.baseCell.gameObject, this.table.gameObject.transform).GetComponent<UIPageMultiRoomSearchCell>();
			// Clones start inactive because CleanupCells deactivates the template, so each clone
			// is switched on here.
			cell.gameObject.SetActive(true);
			cell.SetUp(roomInfos[i], onSelectRoomAction, onCharaThumbnailPress, loadThumbnailHandler);
			this.cells.Add(cell);
		}
		this.table.repositionNow = true;
		// After the table repositions the new cells, the scroll view returns to its start.
		this.table.onReposition = () => this.scrollView.ResetPosition();
    }

	private void CleanupCells()
	{
		this.baseCell.gameObject.SetActive(false);

		foreach (UIPageMultiRoomSearchCell cell in this.cells)
		{
			// Destroy only takes effect later in the frame, so the cell is detached first;
			// otherwise the table could still lay out the dying cell.
			cell.transform.parent = null;
			UnityEngine.Object.Destroy(cell.gameObject);
		}

		this.cells.Clear();
	} 
}
