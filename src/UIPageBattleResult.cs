/*
 * Battle result screen. Setup resets three windows off to the right, fills the title and button
 * text, and rebuilds the incentive stars, unit cells and drop cells from a BattleResultInfo. It
 * then schedules the windows to slide in one after another with Invoke. Each slide-in starts that
 * window's own animations: star and gold count-up for the center window, and EXP, drop-cell pop-in
 * and unit gauges for the bottom window. OnDisable cancels anything still pending and snaps every
 * element to its final state.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIPageBattleResult : MonoBehaviour {
  [SerializeField]
  private GameObject        topWindow;
  [SerializeField]
  private GameObject        centerWindow;
  [SerializeField]
  private GameObject        bottomWindow;
  [SerializeField]
  private UILabel           questTitleLabel;
  [SerializeField]
  private UILabel           goldLabel;
  [SerializeField]
  private UILabel           expLabel;
  [SerializeField]
  private UITable           starsTable;
  [SerializeField]
  private UIPageQuestIncentiveStar incentiveStarBase;
  [SerializeField]
  private UITable           unitTable;
  [SerializeField]
  private UIScrollView      dropItemsScroll;
  [SerializeField]
  private UITable           dropTable;
  [SerializeField]
  private UICommonItemCell  dropItemCellBase;
  [SerializeField]
  private UIEquipmentCell   dropEquipCellBase;
  [SerializeField]
  private UIPageBattleResultUnitCell unitCellBase;
  [SerializeField]
  private UILabel           nextButtonLabel;

  /// <summary>
  /// Stored on every Setup call, even one that returns early, so the latest caller always receives
  /// the next click.
  /// </summary>
  private Action                   onNextClick;
  private BattleResultInfo         resultInfo;
  private List<GameObject>         dropItemCells           = new List<GameObject>();
  private List<UIPageQuestIncentiveStar> incentiveStars    = new List<UIPageQuestIncentiveStar>();
  private List<UIPageBattleResultUnitCell> unitCells       = new List<UIPageBattleResultUnitCell>();

  /// <summary>
  /// Times are in seconds. The windows start 1000 units right of their resting x of 0 and arrive
  /// 0.2s, 0.4s and 0.6s after Setup, each slide lasting 0.2s.
  /// </summary>
  private AnimationParameters animationParams = new AnimationParameters() {
    windowStartX             = 1000f,
    topWindowShowingDelay    = 0.2f,
    centerWindowShowingDelay = 0.4f,
    bottomWindowShowingDelay = 0.6f,
    windowAnimationDuration  = 0.2f,
    starAnimStartInterval    = 0.3f,
    starMoveDuration         = 0.7f,
    coinScaleUpDuration      = 1.0f,
    goldCountUpDuration      = 0.5f,
    expCountUpDuration       = 0.5f,
    dropItemAnimStartInterval= 0.1f,
    dropItemScaleUpDuration  = 0.3f,
  };

  private struct AnimationParameters {
    public float windowStartX;
    public float topWindowShowingDelay;
    public float centerWindowShowingDelay;
    public float bottomWindowShowingDelay;
    public float windowAnimationDuration;
    public float starAnimStartInterval;
    public float starMoveDuration;
    public float coinScaleUpDuration;
    public float goldCountUpDuration;
    public float expCountUpDuration;
    public float dropItemAnimStartInterval;
    public float dropItemScaleUpDuration;
  }

  public void Setup(BattleResultInfo resultInfo, GameObject[] spineObjs, Action onNextClick, Action<ulong, Action<ulong, Texture2D>> equipThumbnailLoadHandler, Action<ulong, Action<ulong, Texture2D>> itemThumbnailLoadHandler, Action<UIEquipmentCell> onEquipCellLongPress) {
    this.onNextClick = onNextClick;

    // Calling Setup again with the same result object keeps the running or finished animation and
    // only rebinds the callback.
    if (this.resultInfo == resultInfo) {
      return;
    }
    this.resultInfo = resultInfo;

    topWindow.transform.localPosition = new Vector3(animationParams.windowStartX, topWindow.transform.localPosition.y, topWindow.transform.localPosition.z);
    centerWindow.transform.localPosition = new Vector3(animationParams.windowStartX, centerWindow.transform.localPosition.y, centerWindow.transform.localPosition.z);
    bottomWindow.transform.localPosition = new Vector3(animationParams.windowStartX, bottomWindow.transform.localPosition.y, bottomWindow.transform.localPosition.z);

    questTitleLabel.text = resultInfo.QuestTitle;
    // The button reads "next" when there are friend candidates to show after this screen, and "OK"
    // when there are none.
    nextButtonLabel.text = resultInfo.FriendCandidatePlayerIds.Count > 0 ? Localization.Get("DIC_COMMON_BUTTON_NEXT") : Localization.Get("DIC_COMMON_BUTTON_OK_EN");

    goldLabel.text = string.Empty;
    expLabel.text = string.Empty;
    dropItemCellBase.gameObject.SetActive(false);
    dropEquipCellBase.gameObject.SetActive(false);

    SetupIncentiveStars(resultInfo.IncentiveInfos, resultInfo.OptionalIncentiveInfos);
    SetupUnitCells(spineObjs);
    SetupDropItems(equipThumbnailLoadHandler, itemThumbnailLoadHandler, onEquipCellLongPress);

    // These names must match the private methods below, because Invoke finds them by string.
    Invoke("StartShowingTopWindow", animationParams.topWindowShowingDelay);
    Invoke("StartShowingCenterWindow", animationParams.centerWindowShowingDelay);
    Invoke("StartShowingBottomWindow", animationParams.bottomWindowShowingDelay);
  }

  public void OnNextClick() {
    onNextClick();
  }

  /// <summary>
  /// A disable before any Setup has run has nothing to finish, so it returns early.
  /// </summary>
  private void OnDisable() {
    if (resultInfo == null) {
      return;
    }

    // Pending slide-ins are cancelled first so that none fires after the snap below and moves a
    // window back to the start.
    CancelInvoke();
    StopAllCoroutines();
    goldLabel.text = Localization.Format("DIC_COMMA_FORMAT1", resultInfo.GotGold);
    expLabel.text = Localization.Format("DIC_COMMA_FORMAT1", resultInfo.GotUnitExp);
    dropItemsScroll.panel.alpha = 1f;
    for (int i = 0; i < dropItemCells.Count; i++) {
      dropItemCells[i].transform.localScale = Vector3.one;
    }
    topWindow.transform.localPosition = new Vector3(0f, topWindow.transform.localPosition.y, topWindow.transform.localPosition.z);
    centerWindow.transform.localPosition = new Vector3(0f, centerWindow.transform.localPosition.y, centerWindow.transform.localPosition.z);
    bottomWindow.transform.localPosition = new Vector3(0f, bottomWindow.transform.localPosition.y, bottomWindow.transform.localPosition.z);
    for (int i = 0; i < incentiveStars.Count; i++) {
      incentiveStars[i].EndAnimation();
    }
  }

  private void StartShowingTopWindow() {
    LeanTween.moveLocalX(topWindow, 0f, animationParams.windowAnimationDuration);
  }

  /// <summary>
  /// The star list is rebuilt as regular infos followed by optional ones. This is the same order
  /// SetupIncentiveStars used, so index i names the same star in both places.
  /// </summary>
  private void StartShowingCenterWindow() {
    LeanTween.moveLocalX(centerWindow, 0f, animationParams.windowAnimationDuration);
    int count = 0;
    List<BattleResultIncentiveInfo> allIncentiveInfos = new List<BattleResultIncentiveInfo>(resultInfo.IncentiveInfos);
    allIncentiveInfos.AddRange(resultInfo.OptionalIncentiveInfos);
    for (int i = 0; i < allIncentiveInfos.Count; i++) {
      var isFirstGet = allIncentiveInfos[i].IsFirstGet;
      // Only newly earned stars animate, staggered by how many came before. For example, if stars
      // 1 and 4 are first gets, they start at 0s and 0.3s.
      if (isFirstGet) {
        incentiveStars[i].StartAnimation(animationParams.starAnimStartInterval * count, animationParams.starMoveDuration, animationParams.coinScaleUpDuration);
        ++count;
      }
    }
    goldLabel.StartCount(0, resultInfo.GotGold, animationParams.goldCountUpDuration, value => {
      return Localization.Format("DIC_COMMA_FORMAT1", value);
    });
  }

  /// <summary>
  /// The drop panel was hidden in SetupDropItems and is made visible here, after each cell has been
  /// scaled to zero, so cells do not flash at full size.
  /// </summary>
  private void StartShowingBottomWindow() {
    LeanTween.moveLocalX(bottomWindow, 0f, animationParams.windowAnimationDuration);
    expLabel.StartCount(0, resultInfo.GotUnitExp, animationParams.expCountUpDuration, value => {
      return Localization.Format("DIC_COMMA_FORMAT1", value);
    });
    for (int i = 0; i < dropItemCells.Count; i++) {
      dropItemCells[i].transform.localScale = Vector3.zero;
      // Each cell pops in with a bounce, delayed by its position. The third cell starts 0.2s after
      // the first, and equipment cells come before item cells because of the order in
      // dropItemCells.
      LeanTween.scale(dropItemCells[i], Vector3.one, animationParams.dropItemScaleUpDuration).setEase(LeanTweenType.easeOutBounce).setDelay(i * animationParams.dropItemAnimStartInterval);
    }
    for (int i = 0; i < unitCells.Count; i++) {
      // Only unit cells that are active in the scene are animated.
      if (unitCells[i].gameObject.activeInHierarchy) {
        unitCells[i].StartAnimaion();
      }
    }
    dropItemsScroll.panel.alpha = 1f;
  }

  /// <summary>
  /// Stars from a previous Setup are destroyed first, so a rebuild does not leave duplicates in the
  /// table.
  /// </summary>
  private void SetupIncentiveStars(BattleResultIncentiveInfo[] incentiveInfos, BattleResultIncentiveInfo[] optionalIncentiveInfos) {
    for (int i = 0; i < incentiveStars.Count; i++) {
      Destroy(incentiveStars[i].gameObject);
    }
    incentiveStars.Clear();
    // A fixed six stars are created. Regular infos fill the first slots and optional infos follow
    // them, so the two arrays together are expected to hold at most six entries.
    for (int i = 0; i < 6; i++) {
      UIPageQuestIncentiveStar incentiveStar = U.Instantiate(incentiveStarBase.gameObject, starsTable.transform).GetComponent<UIPageQuestIncentiveStar>();
      incentiveStars.Add(incentiveStar);
    }

    for (int i = 0; i < incentiveInfos.Length; i++) {
      // Only stars that were earned before this battle are set up as earned here. Stars earned for
      // the first time start unearned and are revealed by the animation in
      // StartShowingCenterWindow.
      incentiveStars[i].Setup(incentiveInfos[i].IsGot && !incentiveInfos[i].IsFirstGet, false, incentiveInfos[i].ConditionText);
    }

    for (int i = 0; i < optionalIncentiveInfos.Length; i++) {
      incentiveStars[i + incentiveInfos.Length].Setup(optionalIncentiveInfos[i].IsGot && !optionalIncentiveInfos[i].IsFirstGet, false, optionalIncentiveInfos[i].ConditionText);
    }

    // The template is hidden after cloning so that it does not show up as an extra table entry.
    incentiveStarBase.gameObject.SetActive(false);
    starsTable.repositionNow = true;
  }

  private void SetupUnitCells(GameObject[] spineObjs) {
    for (int i = 0; i < unitCells.Count; i++) {
      Destroy(unitCells[i].gameObject);
    }
    unitCells.Clear();
    for (int i = 0; i < resultInfo.UnitInfos.Count; i++) {
      UIPageBattleResultUnitCell cell = U.Instantiate(unitCellBase.gameObject, unitTable.transform).GetComponent<UIPageBattleResultUnitCell>();
      // spineObjs is indexed in step with UnitInfos, so it needs at least one object per unit.
      // Each object is moved under its cell.
      cell.Setup(resultInfo.UnitInfos[i], spineObjs[i]);
      unitCells.Add(cell);
    }
    unitCellBase.gameObject.SetActive(false);
    unitTable.Reposition();
  }

  private void SetupDropItems(Action<ulong, Action<ulong, Texture2D>> equipThumbnailLoadHandler, Action<ulong, Action<ulong, Texture2D>> itemThumbnailLoadHandler, Action<UIEquipmentCell> onEquipCellLongPress) {
    // The panel stays transparent until the bottom window appears.
    dropItemsScroll.panel.alpha = 0f;
    for (int i = 0; i < dropItemCells.Count; i++) {
      Destroy(dropItemCells[i]);
    }
    dropItemCells.Clear();
    dropEquipCellBase.gameObject.SetActive(false);
    // Equipment cells are created first and item cells after them. The table layout and the pop-in
    // order both follow this order.
    for (int i = 0; i < resultInfo.DropEquipmentInventories.Count; i++) {
      var cell = U.Instantiate(dropEquipCellBase.gameObject, dropTable.transform).GetComponent<UIEquipmentCell>();
      cell.gameObject.SetActive(true);
      cell.SetupNormalCell(resultInfo.DropEquipmentInventories[i], equipThumbnailLoadHandler);
      cell.onLongPress = onEquipCellLongPress;
      dropItemCells.Add(cell.gameObject);
    }
    dropItemCellBase.gameObject.SetActive(false);
    for (int i = 0; i < resultInfo.DropItemInfos.Count; i++) {
      UICommonItemCell itemCell = U.Instantiate(dropItemCellBase.gameObject, dropTable.transform).GetComponent<UICommonItemCell>();
      ulong itemId = resultInfo.DropItemInfos[i].ID;
      CreateCell(itemCell, itemId, resultInfo.DropItemInfos[i], itemThumbnailLoadHandler);
    }

    dropTable.repositionNow = true;
  }

  /// <summary>
  /// The cell is shown and listed right away. Its content is filled only when the thumbnail loader
  /// calls back with the texture, so a cell can appear empty until then.
  /// </summary>
  private void CreateCell(UICommonItemCell itemCell, ulong itemId, BattleResultItemInfo info, Action<ulong, Action<ulong, Texture2D>> loadThumbnailTexture) {
    loadThumbnailTexture(itemId, (id, texture) => {
      itemCell.SetupForItem(itemId, string.Empty, Localization.Format("DIC_COUNT_FORMAT1", info.Count), false, texture);
    });
    itemCell.gameObject.SetActive(true);
    dropItemCells.Add(itemCell.gameObject);
  }
}
