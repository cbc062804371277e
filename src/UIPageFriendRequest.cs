/*
 * Friend request page. It clones one cell per FriendRequestInfo into a table, resets the scroll
 * once the table has laid the cells out, and forwards follow clicks, long presses and the OK
 * button to the caller's callbacks. UpdateCells later marks the players that have been followed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIPageFriendRequest : MonoBehaviour {
  [SerializeField]
  private UIPageFriendRequestCell baseCell;
  [SerializeField]
  private UITable table;
  [SerializeField]
  private UIScrollView scroll;

  private Action onOkClick;
  private List<UIPageFriendRequestCell> cells = new List<UIPageFriendRequestCell>();

  public void Setup(List<FriendRequestInfo> infos, Action onOkClick, Action<ulong> onFollowClick, Action<ulong, UICharacterCell> onCharaThumbnailPress, Action<ulong, Action<ulong, Texture2D>> charaThumbnailLoadHandler) {
    this.onOkClick = onOkClick;

    SetupCells(infos, onFollowClick, onCharaThumbnailPress, charaThumbnailLoadHandler);
  }

  /// <summary>
  /// The dictionary value tells whether the follow is mutual. Players missing from the dictionary
  /// keep their current state.
  /// </summary>
  public void UpdateCells(Dictionary<ulong, bool> followedIds) {
    for (int i = 0; i < cells.Count; i++) {
      if (followedIds.ContainsKey(cells[i].PlayerId)) {
        cells[i].ShowFollowSprite(followedIds[cells[i].PlayerId]);
      }
    }
  }

  public void OnOkClick() {
    onOkClick();
  }

  private void SetupCells(List<FriendRequestInfo> infos, Action<ulong> onFollowClick, Action<ulong, UICharacterCell> onCharaThumbnailPress, Action<ulong, Action<ulong, Texture2D>> charaThumbnailLoadHandler) {
    baseCell.gameObject.SetActive(false);
    for (int i = 0; i < infos.Count; i++) {
      UIPageFriendRequestCell cell = U.Instantiate(baseCell.gameObject, table.transform).GetComponent<UIPageFriendRequestCell>();
      cell.gameObject.SetActive(true);
      cell.Setup(infos[i], onFollowClick, onCharaThumbnailPress, charaThumbnailLoadHandler);
      cells.Add(cell);
    }
    table.repositionNow = true;
    // The scroll is reset when the table repositions, so the view starts at the top of the newly
    // laid-out cells.
    table.onReposition = () => {
      scroll.ResetPosition();
    };
  }
}
