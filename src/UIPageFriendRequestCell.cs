/*
 * One friend request row. Setup shows the player's name, rank, total power and a cloned character
 * thumbnail, and resets the row to the not-followed state. A follow button press reports the
 * stored player ID. ShowFollowSprite swaps the button for a follow or mutual-follow mark.
 */
using System;
using UnityEngine;

public class UIPageFriendRequestCell : MonoBehaviour {
  [SerializeField]
  private UILabel nameLabel;
  [SerializeField]
  private UILabel rankLabel;
  [SerializeField]
  private UILabel totalPowerLabel;
  [SerializeField]
  private UISprite mutualFollowSprite;
  [SerializeField]
  private UISprite followSprite;
  [SerializeField]
  private GameObject followButtonObj;

  [SerializeField]
    private UICharacterCell charaBaseCell;
  [SerializeField]
  private Transform thumbnailPlaceholder;

  private Action<ulong> onFollowButtonClick;

  public ulong PlayerId { get; private set; }

  public void Setup(FriendRequestInfo info, Action<ulong> onFollowButtonClick, Action<ulong, UICharacterCell> onCharaThumbnailPress, Action<ulong, Action<ulong, Texture2D>> charaThumbnailLoadHandler) {
    PlayerId = info.playerId;
    this.onFollowButtonClick = onFollowButtonClick;

    nameLabel.text = info.name;
    rankLabel.text = Localization.Format("DIC_COMMON_STATUS_RANK_FORMAT1", info.rank);
    totalPowerLabel.text = info.totalPower.ToString();
    // Both marks start hidden and the follow button visible, so a reused row begins as not
    // followed.
    followSprite.gameObject.SetActive(false);
    mutualFollowSprite.gameObject.SetActive(false);
    followButtonObj.SetActive(true);

    var cell = U.Instantiate(charaBaseCell.gameObject, thumbnailPlaceholder).GetComponent<UICharacterCell>();
    cell.Setup(info.leaderCharacterId, info.elementType, info.rarity, charaThumbnailLoadHandler);
    // A long press forwards this row's player ID along with the pressed thumbnail cell, rather
    // than the character ID.
    cell.onLongPress = pressedCell => {
      onCharaThumbnailPress(info.playerId, pressedCell);
    };
    cell.ShowLabel(Localization.Format("DIC_COMMON_STATUS_LEVEL_FORMAT1", info.level));
  }

  public void OnFollowButtonClick() {
    onFollowButtonClick(PlayerId);
  }

  /// <summary>
  /// Exactly one mark is shown, and the follow button is hidden so the player cannot be followed
  /// twice from this row.
  /// </summary>
  public void ShowFollowSprite(bool isMutual) {
    followSprite.gameObject.SetActive(!isMutual);
    mutualFollowSprite.gameObject.SetActive(isMutual);
    followButtonObj.SetActive(false);
  }
}
