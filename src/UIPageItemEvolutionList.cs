/*
 * Item-evolution list view: each inner list of infoLists fills the table at the same index in
 * itemTables, one cell per entry, cloned from a template. Setup first destroys the cells from the
 * previous call, so calling it again refreshes the list. Each cell is filled in only when its
 * thumbnail arrives. Every table is flagged to reposition, and the root table is re-laid out after
 * each one.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIPageItemEvolutionList : MonoBehaviour
{
    [SerializeField]
    private UITable tablesRoot;
    [SerializeField]
    private UITable[] itemTables;
    [SerializeField]
    private UICommonItemCell itemBaseCell;

    private List<UICommonItemCell> itemCells = new List<UICommonItemCell>();

    public void Setup(
        List<List<EnhanceSpendItemInfo>> infoLists, 
        Action<ulong> onItemsCellClick, 
        Action<ulong, Action<ulong, Texture2D>> loadThumbnailTexture)
    {
        CleanupItemCells();
        SetupItemCells(infoLists, onItemsCellClick, loadThumbnailTexture);
    }

    private void SetupItemCells(
        List<List<EnhanceSpendItemInfo>> infoLists, 
        Action<ulong> onItemsCellClick,
        Action<ulong, Action<ulong, Texture2D>> loadThumbnailTexture)
    {
        // itemTables needs at least as many entries as infoLists.
        for (var listIndex = 0; listIndex < infoLists.Count; listIndex++)
        {
            foreach (var info in infoLists[listIndex])
            {
                CreateCell(infoLists, onItemsCellClick, info, listIndex, itemTables[listIndex], loadThumbnailTexture);
            }
        }

        foreach (var itemTable in itemTables)
        {
            // Every table, including one with no new cells, is repositioned, and its callback
            // re-lays out the root so the stacked tables follow each table's new size.
            itemTable.repositionNow = true;
            itemTable.onReposition = () => 
            {
                tablesRoot.Reposition();
            };
        }
    }

    private void CleanupItemCells()
    {
        // The template stays inactive so it never shows as a cell; each clone is activated on its
        // own.
        itemBaseCell.gameObject.SetActive(false);
        foreach (var cell in itemCells)
        {
            // Detaching takes the cell out of its table at once, because Destroy only completes at
            // the end of the frame.
            cell.transform.parent = null;
            UnityEngine.Object.Destroy(cell.gameObject);
        }

        itemCells.Clear();
    }

    private void CreateCell(List<List<EnhanceSpendItemInfo>> infoLists, Action<ulong> onItemsCellClick, EnhanceSpendItemInfo info, int index,
        UITable itemTable,
        Action<ulong, Action<ulong, Texture2D>> loadThumbnailTexture)
    {
        var cell = (U.Instantiate(itemBaseCell.gameObject, itemTable.gameObject.transform)).GetComponent<UICommonItemCell>();

        // The last group shows only the owned count, while earlier groups show owned over
        // required, for example 3 owned against 5 required.
        var itemLabel = (index == infoLists.Count - 1)
            ? Localization.Format("DIC_COUNT_FORMAT1", info.inventoryCount)
            : Localization.Format("DIC_FRACTION_FORMAT2", info.inventoryCount, info.requiredOrSpendCount);

        loadThumbnailTexture(info.id, (infoId, texture) =>
        {
            // The cell's content and click handler are set only once the thumbnail callback runs.
            cell.SetupForItem(info.id, info.itemName, itemLabel, false, texture, onItemsCellClick);
        });
        cell.gameObject.SetActive(true);

        itemCells.Add(cell);
    }
}
