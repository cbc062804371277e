/*
 * Shows one present in a list. Setup takes a Setting and hides the cell when it has no present
 * info. Otherwise it picks one thumbnail kind from the runtime type of the info and shows only
 * that child. Character and equipment thumbnails are cloned from base cells under the placeholder
 * on the first Setup and reused after that. Item and chat stamp presents share the item cell, and
 * its texture arrives later through a loader callback. Clicks and long presses go to the callbacks
 * passed in the most recent Setup.
 */
using UnityEngine;
using System;

public class UIPresentCell : MonoBehaviour, ICellSetup<UIPresentCell.Setting>
{
  PresentInfo presentInfo;
  [SerializeField] Transform thumbnailPlaceholder;
  [SerializeField] UISprite iconSprite;
  [SerializeField] UICharacterCell charaBaseCell;
  [SerializeField] UIEquipmentCell equipBaseCell;
  [SerializeField] UICommonItemCell itemCell;
  [SerializeField] UISprite outlineSprite;
  [SerializeField] GameObject checkBadge;

  /// <summary>
  /// Both stay null until the first SetActiveThumbnail call creates them; later calls reuse them.
  /// </summary>
  UIEquipmentCell equipCell;
  UICharacterCell charaCell;

  /// <summary>
  /// Calls GetComponent on every access rather than caching the result.
  /// </summary>
  public UIDragScrollView uiDragScrollView
  {
    get { return GetComponent<UIDragScrollView>(); }
  }

  public PresentInfo PresentInfo { get; set; }
  Action<UIPresentCell> onClick;
  Action<UIPresentCell> onLongPress;

  void Awake()
  {
    if (outlineSprite != null)
    {
      outlineSprite.gameObject.SetActive(false);
    }
  }

  /// <summary>
  /// Bundles every input for one Setup call. Only ShowCheckBadge can change after construction, and
  /// ShowMask is off unless it is passed in.
  /// </summary>
  public class Setting
  {
    public Setting(PresentInfo info
                  , UserModel.PromotionPresent promotionPresent
                  , Action<UIPresentCell> onCellClick
                  , Action<UIPresentCell> onLongPress
                  , PresentThumbnailTexturesLoader presentThumbnailTexturesLoader
                  , bool showCheckBadge
                  , bool showMask = false)
    {
      this.Info = info;
      this.PromotionPresent = promotionPresent;
      this.OnCellClick = onCellClick;
      this.OnLongPress = onLongPress;
      this.PresentThumbnailTexturesLoader = presentThumbnailTexturesLoader;
      this.ShowCheckBadge = showCheckBadge;
      this.ShowMask = showMask;
    }
    public PresentInfo Info { get; private set; }
    public UserModel.PromotionPresent PromotionPresent { get; private set; }
    public Action<UIPresentCell> OnCellClick { get; private set; }
    public Action<UIPresentCell> OnLongPress { get; private set; }
    public PresentThumbnailTexturesLoader PresentThumbnailTexturesLoader { get; private set; }
    public bool ShowCheckBadge { get; set; }
    public bool ShowMask { get; private set; }
  }

  public void Setup(UIPresentCell.Setting setting)
  {
    // InfoがないならActiveをfalseにして終了
    if (setting == null || setting.Info == null)
    {
      gameObject.SetActive(false);
      return;
    }
    // Turns the cell back on in case an earlier Setup with no info hid it.
    gameObject.SetActive(true);

    checkBadge.SetActive(setting.ShowCheckBadge);
    onClick = setting.OnCellClick;
    onLongPress = setting.OnLongPress;
    PresentInfo = setting.Info;

    var presentThumbnailTexturesLoader = setting.PresentThumbnailTexturesLoader;

    // The chain below uses the first cast that is not null, checked in this order: character,
    // equipment, item, etc, chat stamp.
    var charaInfo = PresentInfo as CharacterPresentInfo;
    var equipInfo = PresentInfo as EquipmentPresentInfo;
    var itemInfo = PresentInfo as ItemPresentInfo;
    var etcInfo = PresentInfo as EtcPresentInfo;
    var chatStampInfo = PresentInfo as ChatStampPresentInfo;

    if (charaInfo != null)
    {
      // This call has to come before charaCell is used, because on first use charaCell and
      // equipCell are still null and this call creates them.
      SetActiveThumbnail(ThumbnailType.characterThumbnail);
      charaCell.Setup(charaInfo.Character.Id(), charaInfo.ElementType, charaInfo.Rarity, presentThumbnailTexturesLoader.LoadCharacterThumbnailTexture);
      // Turns off the nested thumbnail's collider so that it does not take the presses that this
      // cell handles.
      charaCell.gameObject.collider.enabled = false;
      charaCell.ShowMask(setting.ShowMask);
    }
    else if (equipInfo != null)
    {
      SetActiveThumbnail(ThumbnailType.equipmentThumbnail);
      equipCell.SetupNormalCell(equipInfo.Equipment.Id(), equipInfo.Equipment.Rarity(), equipInfo.Equipment.GetElementType(1), presentThumbnailTexturesLoader.LoadEquipmentThumbnailTexture, false);
      equipCell.gameObject.collider.enabled = false;
      equipCell.ShowMask(setting.ShowMask);
    }
    else if (itemInfo != null)
    {
      SetActiveThumbnail(ThumbnailType.itemThumbnail);
      // The texture comes through the callback, possibly after Setup returns. The itemCell check
      // skips the update if the cell has been destroyed by then.
      presentThumbnailTexturesLoader.LoadItemThumbnailTexture(itemInfo.Item.Id(), (ulong itemId, Texture2D texture) =>
      {
        if (itemCell)
        {
          itemCell.Setup(texture);
        }
      });
      // The mask is applied right away and does not wait for the texture to arrive.
      itemCell.ShowMask(setting.ShowMask);
    }
    else if (etcInfo != null)
    {
      SetActiveThumbnail(ThumbnailType.etcThumbnail);
      iconSprite.spriteName = etcInfo.IconSpriteName;
      // The etc icon is a plain sprite, so it is masked by tinting it instead.
      ShowEtcIconMask(setting.ShowMask);
    }
    else if (chatStampInfo != null)
    {
      // チャットスタンプ
      SetActiveThumbnail(ThumbnailType.itemThumbnail);
      // Chat stamps use the item thumbnail slot and load their texture by stamp category id.
      presentThumbnailTexturesLoader.LoadChatStampThumbnailTexture(chatStampInfo.StampCategory.Id(), (ulong chatStampCategoryId, Texture2D texture) =>
      {
        if (itemCell)
        {
          itemCell.Setup(texture);
        }
      });
      itemCell.ShowMask(setting.ShowMask);
    }
    else
    {
      // By this point the badge, the callbacks and PresentInfo have already been set from this
      // setting.
      throw new ArgumentException("想定外の PresentInfo が来た!");
    }
  }

  void OnClick()
  {
    // The callback is called without a null check, so the last Setup must have supplied
    // OnCellClick.
    onClick(this);
  }

  void OnLongPress()
  {
    onLongPress(this);
  }

  /// <summary>
  /// The ?? operator keeps any clone created earlier. Exactly one child matches celltype and is
  /// shown; all the others are hidden.
  /// </summary>
  void SetActiveThumbnail(ThumbnailType celltype)
  {
    charaCell = charaCell ?? U.Instantiate(charaBaseCell.gameObject, thumbnailPlaceholder).GetComponent<UICharacterCell>();
    charaCell.gameObject.SetActive(ThumbnailType.characterThumbnail == celltype);

    equipCell = equipCell ?? U.Instantiate(equipBaseCell.gameObject, thumbnailPlaceholder).GetComponent<UIEquipmentCell>();
    equipCell.gameObject.SetActive(ThumbnailType.equipmentThumbnail == celltype);

    itemCell.gameObject.SetActive(ThumbnailType.itemThumbnail == celltype);

    iconSprite.gameObject.SetActive(ThumbnailType.etcThumbnail == celltype);
  }

  /// <summary>
  /// バッジを表示するか外部から指示
  /// </summary>
  public void ShowCheckBadge(bool flag)
  {
    checkBadge.SetActive(flag);
  }

  void ShowEtcIconMask(bool show)
  {
    // Gray darkens the icon, and white restores its normal tint.
    var color = show ? Color.gray : Color.white;
    iconSprite.color = color;
  }
}
