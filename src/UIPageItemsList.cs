/*
 * Feeds a list of item inventories into a recycle table, acting as the table's delegate. Setup
 * stores the list and the thumbnail loader, asks the table to refresh one frame later, and shows
 * the empty message when the list has no entries. The table then reads the row count and has each
 * reused cell filled from the list.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

public class UIPageItemsList : MonoBehaviour, IUIRecycleTableDelegate
{
  [SerializeField] UIRecycleTable table;
  [SerializeField] UIScrollView scrollView;
  [SerializeField] UILabel emptyMessage;
  List<ViewModel.ItemInventory> itemInventories;
  Action<ulong, Action<ulong, Texture2D>> thumbnailLoadHandler;
  void Awake()
  {
    emptyMessage.gameObject.SetActive(false);
  }

  public void Setup(List<ViewModel.ItemInventory> itemInventories, Action<ulong, Action<ulong, Texture2D>> loadThumbnailTexture)
  {
    this.itemInventories = itemInventories;
    this.thumbnailLoadHandler = loadThumbnailTexture;
    table.LazyRefresh();
    emptyMessage.gameObject.SetActive(this.itemInventories.Count == 0);
  }

  #region Table 
  public int RecycleTableNumberOfRows(UIRecycleTable table)
  {
    if (itemInventories == null)
    {
      return 0;
    }
    return itemInventories.Count;
  }

  public void RecycleTableCellForRowAtIndex(UIRecycleTable table, GameObject cell, int index)
  {
    var itemCell = cell.GetComponent<UIItemCell>();
    // Skips cells without a UIItemCell and any index at or past the list length, so a table that
    // asks for more rows than the list holds does not throw.
    if (itemCell && itemInventories != null && index < itemInventories.Count)
    {
      itemCell.Setup(itemInventories[index], thumbnailLoadHandler);
    }
  }
  #endregion
}
