/*
 * One row of the block list. Setup fills the labels from a BlockUserInfo, asks the caller to load
 * the character thumbnail, and keeps the user ID and callback so that a press on the unblock
 * button reports that ID back.
 */
using System;
using UnityEngine;

public class BlockListCell : MonoBehaviour {

  private ulong userID;
  [SerializeField]
  private UITexture iconTex;
  [SerializeField]
  private UILabel levelLabel;
  [SerializeField]
  private UILabel nameLabel;
  [SerializeField]
  private UILabel rankLabel;
  [SerializeField]
  private UILabel loginLabel;
  [SerializeField]
  private UILabel totalStatusLabel;
  [SerializeField]
  private UIButton unblockButton;

  private Action<ulong> handler;


  /// <summary>
  /// The button is wired once here, so Setup can run again on the same cell and only replace the
  /// stored ID and callback without adding a second click listener.
  /// </summary>
  void Awake() {
    this.unblockButton.onClick.Add(new EventDelegate(this.OnClick));
  }

  public void Setup(BlockUserInfo info, Action<ulong> callback,Action<ulong,Action<ulong,Texture2D> > charaThumbnailLoadHandler) {

    // The loader hands back an ID and a texture; the ID is ignored and the texture goes straight
    // onto the icon, whenever the load finishes.
    charaThumbnailLoadHandler(info.charaID, (ulong id, Texture2D tex) => this.iconTex.mainTexture = tex);
    this.levelLabel.text      = Localization.Format("DIC_COMMON_STATUS_LEVEL_FORMAT1", info.level);
    this.nameLabel.text       = info.name;
    this.rankLabel.text       = Localization.Format("DIC_COMMON_STATUS_RANK_FORMAT1", info.rank);
    this.loginLabel.text      = "99日前";
    this.totalStatusLabel.text= Localization.Format("DIC_COMMON_STATUS_ALL_FORMAT1", info.totalStatus);

    // OnClick reads these two fields, so a click before Setup has run would call a null handler.
    this.userID = info.userID;
    this.handler = callback;
  }

  private void OnClick() {
    this.handler(this.userID);
  }
}
