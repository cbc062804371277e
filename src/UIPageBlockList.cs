/*
 * Fills a table with one row per blocked user, each cloned from a hidden template and given the
 * click handler and thumbnail loader, then lays out the table and resets its scroll.
 */
using System;
using UnityEngine;

/// <summary>
/// Page listing the blocked players; each row's unblock button reports its user ID.
/// </summary>
public class UIPageBlockList : MonoBehaviour {
  [SerializeField]
  private BlockListCell baseCell;
  [SerializeField]
  private UITable table;
  [SerializeField]
  private UIScrollView scroll;

  public void Setup(BlockUserInfo[] infos, Action<ulong> onCellClick, Action<ulong, Action<ulong, Texture2D>> charaThumbnailLoadHandler) {
    baseCell.gameObject.SetActive(false);
    // Rows from earlier calls are not removed.
    for (int i = 0; i < infos.Length; i++) {
      BlockListCell cell = U.Instantiate(baseCell.gameObject, table.transform).GetComponent<BlockListCell>();
      cell.gameObject.SetActive(true);
      cell.Setup(infos[i], onCellClick, charaThumbnailLoadHandler);
    }
    table.repositionNow = true;
    table.onReposition = () => {
      scroll.ResetPosition();
    };
  }
}
