using System.Collections.Generic;
using System;
using UnityEngine;
using System.Collections;

#if UNITY_EDITOR
using UnityEditor;
#endif

public class UIPageSimpleTable : MonoBehaviour
{
	[SerializeField] UITable helpCategoryListTable;
	[SerializeField] SimpleCell baseCategoryCell;

	List<SimpleCell> cellList = new List<SimpleCell>();

    void Awake()
    {
        baseCategoryCell.gameObject.SetActive(false);
    }

	public void Setup(IEnumerable<Entry> entries)
	{
		CleanupCells();

		foreach (var entry in entries)
		{
			var newCellObj = U.Instantiate(baseCategoryCell.gameObject, helpCategoryListTable.transform);
			var cell = newCellObj.GetComponent<SimpleCell>();
			cell.gameObject.SetActive(true);
			cell.Setup(entry.Title, entry.OnClick);
			cellList.Add(cell);
        }

        helpCategoryListTable.Reposition();
    }

    private void CleanupCells()
    {
        for (int i = 0; i < cellList.Count; ++i)
        {
            Destroy(cellList[i].gameObject);
        }
        cellList.Clear();
    }

	public class Entry
	{
		public Entry(string title, Action onClick)
		{
			Title = title;
			OnClick = onClick;
		}

		public string Title { get; private set; }
		public Action OnClick { get; private set; }
	}
}
