/*
 * Generic grid of cells. It instantiates a fixed number of cell prefabs under a UIGrid once, then
 * on each SetupCells call passes each cell its setting, or the default value when the list is
 * shorter. Call SetPaging before the first SetupCells, because the grid arrangement is chosen when
 * the cells are created.
 */
using System.Collections.Generic;
using UnityEngine;

public abstract class UIListCellBase<CellType,InfoType> : MonoBehaviour where CellType : MonoBehaviour, ICellSetup<InfoType>
{
	[SerializeField] private UIWidget cellPrefab;
	[SerializeField] private UIGrid grid;
	private CellType[] cells;
	private bool isPaging;

	public int PageIndex { get; set; }
	public CellType[] AllCells { get { return cells; } }

	void Awake ()
	{
		// Grid spacing matches the prefab size.
		grid.cellWidth = cellPrefab.width;
		grid.cellHeight = cellPrefab.height;
	}

	public void SetPaging (int maxPerLine, int maxLines)
	{
		isPaging = true;
		grid.maxPerLine = maxPerLine;
		if (GetComponent<UIDragScrollView> ()) {
			var widget = GetComponent< UIWidget> ();
			widget.width = cellPrefab.width * grid.maxPerLine;
			widget.height = cellPrefab.height * maxLines;
		}
	}

	public void SetupCells (int cellCount, IList<InfoType> settings)
	{
		if (cells == null) {
			CreateCells (cellCount);
		}
		// Cells are created only once; a later call with a different count returns without
		// updating any cell.
		if (cellCount != cells.Length) {
			return;
		}
		for (int i = 0; i < cells.Length; i++) {
			// With 10 cells and 6 settings, cells 6 to 9 get default(InfoType), which is null for
			// the equipment cell settings and hides those cells.
			cells [i].Setup (i < settings.Count ? settings [i] : default(InfoType));
		}
	}

	void CreateCells (int cellCount)
	{
		this.cells = new CellType[cellCount];
		for (var i = 0; i < this.cells.Length; i++) {
			CellType cell = U.Instantiate (cellPrefab.gameObject, grid.transform).GetComponent<CellType> ();
			cell.gameObject.SetActive (true);
			this.cells [i] = cell;
		}
		var scrollView = NGUITools.FindInParents<UIScrollView> (gameObject);
		// A horizontally scrolling list without paging fills columns; otherwise the grid fills
		// rows. FindInParents must find a scroll view above this object.
		grid.arrangement = scrollView.movement == UIScrollView.Movement.Horizontal && !isPaging
			? UIGrid.Arrangement.Vertical
			: UIGrid.Arrangement.Horizontal;
		grid.repositionNow = true;
	}
}
