/*
 * Shows one mission row: SetUp copies the mission's id, title, badge, completion and daily flags
 * into the widgets, then SetThumbnail picks the reward view from the incentive type. Character and
 * equipment cells are created lazily under the placeholder and reused, and only the view matching
 * the reward is active. Texture loading is delegated to the loader callbacks passed in, and taps
 * go through OnClick to either handler or descHandler with the stored mission id.
 */
using System;
using UnityEngine;

public class MissionCell : MonoBehaviour
{
  private ulong missionId;

  /// <summary>
  /// Invoked from OnClick with missionId when the badge is Clear and the mission is not complete.
  /// </summary>
  private Action<ulong> handler;

  /// <summary>
  /// Invoked with missionId for complete missions and for any badge other than Clear.
  /// </summary>
  private Action<ulong> descHandler;

  [SerializeField]
  private UISprite thumbnailSprite;

  [SerializeField]
  private Transform thumbnailPlaceholder;

  [SerializeField]
  private UICharacterCell charaBaseCell;

  [SerializeField]
  private UIEquipmentCell equipBaseCell;

  [SerializeField]
  private UICommonItemCell itemCell;

  [SerializeField]
  private UILabel titleLabel;

  [SerializeField]
  private UILabel itemInfoLabel;

  /// <summary>
  /// バッジ用のスプライト
  /// </summary>
  [SerializeField]
  private UISprite badgeSprite;

  [SerializeField]
  private UISprite completeSprite;

  [SerializeField]
  private UISprite dailySprite;

  private const string COMMON_LABEL_NEW = "common_label_new";

  private const string COMMON_LABEL_CLEARED = "common_label_cleared";

  public bool IsComplete
  {
    get
    {
      return isComplete;
    }
  }

  public UIDragScrollView uiDragScrollView
  {
    get
    {
      return GetComponent<UIDragScrollView>();
    }
  }

  /// <summary>
  /// Both are copied from MissionInfo in SetUp and read by OnClick; IsComplete exposes isComplete.
  /// </summary>
  private BadgeType badgeType;

  private bool isComplete;

  /// <summary>
  /// Created on first use by SetActiveThumbnail and kept for later calls.
  /// </summary>
  private UIEquipmentCell equipCell;

  private UICharacterCell charaCell;

  /// <summary>
  /// セットアップを行う
  /// </summary>
  /// <param name="callback"></param>
  public void SetUp(MissionInfo info, Action<ulong, Action<ulong, Texture2D>> loadCharaThumbnailTexture, Action<ulong, Action<ulong, Texture2D>> loadEquipThumbnailTexture, Action<ulong, Action<ulong, Texture2D>> loadItemThumbnailTexture, Action<ulong> callback, Action<ulong> descCallback)
  {
    handler = callback;
    descHandler = descCallback;

    missionId = info.missionId;
    titleLabel.text = info.title;
    badgeType = info.badgeType;
    isComplete = info.isComplete;

    // The badge is switched on first and only BadgeType.None turns it off again below; New and
    // Clear only swap the sprite name.
    badgeSprite.gameObject.SetActive(true);
    completeSprite.gameObject.SetActive(info.isComplete);
    // missionType is a ulong, so the DailyMission enum value is cast for the comparison.
    if (info.missionType == (ulong)MissionType.DailyMission)
    {
      dailySprite.gameObject.SetActive(true);
    }
    else
    {
      dailySprite.gameObject.SetActive(false);
    }

    switch (info.badgeType)
    {
      case BadgeType.None:
        badgeSprite.gameObject.SetActive(false);
        break;
      case BadgeType.New:
        badgeSprite.spriteName = COMMON_LABEL_NEW;
        break;
      case BadgeType.Clear:
        badgeSprite.spriteName = COMMON_LABEL_CLEARED;
        break;
    }

    SetThumbnail(info.incentiveId, info.incentiveType, info.incentiveCount, loadCharaThumbnailTexture, loadEquipThumbnailTexture, loadItemThumbnailTexture);
  }

  /// <summary>
  /// Complete missions always go to descHandler; otherwise a Clear badge calls handler and any
  /// other badge calls descHandler.
  /// </summary>
  private void OnClick()
  {
    if (isComplete)
    {
      // コンプリート済みコースは次を見せない
      descHandler(missionId);
      return;
    }

    if (badgeType == BadgeType.Clear)
    {
      // クリアしたらクリアして解放
      handler(missionId);
    }
    else
    {
      // 説明みせる
      descHandler(missionId);
    }
  }

  private void SetActiveThumbnail(ThumbnailType celltype)
  {
    // The ?? reuses the cell stored on an earlier call, so U.Instantiate runs only while charaCell
    // is null; both cells are obtained on every call whatever celltype is.
    charaCell = charaCell ?? U.Instantiate(charaBaseCell.gameObject, thumbnailPlaceholder).GetComponent<UICharacterCell>();
    charaCell.gameObject.SetActive(ThumbnailType.characterThumbnail == celltype);

    equipCell = equipCell ?? U.Instantiate(equipBaseCell.gameObject, thumbnailPlaceholder).GetComponent<UIEquipmentCell>();
    equipCell.gameObject.SetActive(ThumbnailType.equipmentThumbnail == celltype);

    // The item cell and sprite are existing serialized objects, so only their active state
    // changes; at most one of the four views ends up active.
    itemCell.gameObject.SetActive(ThumbnailType.itemThumbnail == celltype);

    thumbnailSprite.gameObject.SetActive(ThumbnailType.etcThumbnail == celltype);
  }

  /// <summary>
  /// Each case chooses the view with SetActiveThumbnail and fills the label; the default case only
  /// writes the count and leaves the views as an earlier call set them.
  /// </summary>
  public void SetThumbnail(ulong incentiveId, IncentiveType incentiveType, ulong incentiveCount, Action<ulong, Action<ulong, Texture2D>> loadCharaThumbnailTexture, Action<ulong, Action<ulong, Texture2D>> loadEquipThumbnailTexture, Action<ulong, Action<ulong, Texture2D>> loadItemThumbnailTexture)
  {
    switch (incentiveType)
    {
      case IncentiveType.Character:
        SetActiveThumbnail(ThumbnailType.characterThumbnail);
        Characters chara = BaseCharactersPeer.RetrieveByPK(incentiveId);
        itemInfoLabel.text = chara.Name();
        CharacterParameters charaParams = CharacterParametersPeer.RetrieveByCharacterIdAndRarity(chara.Id(), chara.MinRarity);
        ElementType elementType = charaParams.GetStatus(1UL).HighestElementType;
        charaCell.Setup(chara.Id(), elementType, charaParams.Rarity(), loadCharaThumbnailTexture);
        break;
      case IncentiveType.Equipment:
        SetActiveThumbnail(ThumbnailType.equipmentThumbnail);
        Equipments equipment = BaseEquipmentsPeer.RetrieveByPK(incentiveId);
        itemInfoLabel.text = equipment.Name();
        equipCell.SetupNormalCell(equipment.Id(), equipment.Rarity(), equipment.GetElementType(), loadEquipThumbnailTexture, false);
        break;
      case IncentiveType.Purchase_coin:
        SetActiveThumbnail(ThumbnailType.etcThumbnail);
        thumbnailSprite.spriteName = NameHelper.GetIncentiveThumbnailSpriteName(incentiveType);
        thumbnailSprite.MakePixelPerfect();
        // The label is the coin name followed by the DIC_COUNT_FORMAT1 text for incentiveCount,
        // e.g. 100.
        itemInfoLabel.text = Localization.Get("DIC_COMMON_PURCHASE_COIN") + Localization.Format("DIC_COUNT_FORMAT1", incentiveCount);
        break;
      case IncentiveType.Free_coin:
        SetActiveThumbnail(ThumbnailType.etcThumbnail);
        thumbnailSprite.spriteName = NameHelper.GetIncentiveThumbnailSpriteName(incentiveType);
        thumbnailSprite.MakePixelPerfect();
        itemInfoLabel.text = Localization.Get("DIC_COMMON_FREE_COIN") + Localization.Format("DIC_COUNT_FORMAT1", incentiveCount);
        break;
      case IncentiveType.Item:
        SetActiveThumbnail(ThumbnailType.itemThumbnail);
        Items item = BaseItemsPeer.RetrieveByPK(incentiveId);
        itemInfoLabel.text = item.Name() + Localization.Format("DIC_COUNT_FORMAT1", incentiveCount);
        // The loader may answer after the cell is destroyed; Unity's overloaded null check on this
        // skips itemCell.Setup in that case.
        loadItemThumbnailTexture(item.Id(), (itemId, texture) => { if (this != null) { itemCell.Setup(texture); } });
        break;
      case IncentiveType.Optional_weapon:
        SetActiveThumbnail(ThumbnailType.etcThumbnail);
        thumbnailSprite.spriteName = NameHelper.GetIncentiveThumbnailSpriteName(incentiveType);
        thumbnailSprite.MakePixelPerfect();
        // Expansion rewards show only the name, without incentiveCount.
        itemInfoLabel.text = Localization.Get("DIC_COMMON_EXPANSION_WEAPON");
        break;
      case IncentiveType.Optional_accessory:
        SetActiveThumbnail(ThumbnailType.etcThumbnail);
        thumbnailSprite.spriteName = NameHelper.GetIncentiveThumbnailSpriteName(incentiveType);
        thumbnailSprite.MakePixelPerfect();
        itemInfoLabel.text = Localization.Get("DIC_COMMON_EXPANSION_ACCESSORY");
        break;
      default:
        itemInfoLabel.text = Localization.Format("DIC_COUNT_FORMAT1", incentiveCount);
        break;
    }
  }
}
