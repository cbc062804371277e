/*
 * Drives the character enhance page: the item cells to spend, the current and resulting level,
 * experience, gold cost, and the enhance and clear buttons. Setup wires the callbacks and
 * long-press, refreshes every display value, and rebuilds the item cells from the infos. After the
 * player changes selections, the owner can call UpdateDisplayValue and UpdateItemCells with
 * recalculated infos. The page exposes its cells through ItemCells. Each rebuild destroys the
 * previous cells first, so Setup can be called repeatedly.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

public class UIPageCharacterEnhance : MonoBehaviour
{
    // Const
    private const float DISABLED_TEXT_ALPHA = 0.6f;

    // SerializeField
    [SerializeField] private UIScrollView scroll;
    [SerializeField] private UITable itemsTable;
    [SerializeField] private UICharacterEnhanceItemCell itemBaseCell;
    [SerializeField] private UILabel levelTitleLabel;
    [SerializeField] private LabelTrimAligner levelsAligner;
    [SerializeField] private UILabel currentLevelLabel;
    [SerializeField] private UITweener currentLevelTween;
    [SerializeField] private UILabel enhancedLevelLabel;
    [SerializeField] private UITweener enhancedLevelTween;
    [SerializeField] private UITweener levelMaxTween;
    [SerializeField] private UISprite levelArrow;
    [SerializeField] private UIProgressBar expBar;
    [SerializeField] private UILabel expToNextLevel;
    [SerializeField] private UILabel expToGetLabel;
    [SerializeField] private UILabel goldToExpendLabel;
    [SerializeField] private UIButton enhanceButton;
    [SerializeField] private UILabel enhanceButtonLabel;
    [SerializeField] private UIButton clearSelectionButton;
    [SerializeField] private UILabel clearSelectionLabel;
    [SerializeField] private UILabel noEnhanceItemsMessage;
    [SerializeField] private UISprite buttonsBackSprite;
    [SerializeField] private BoxCollider charaCollider;
    /// <summary>
    /// Forwarded unchanged by OnEnterButtonClick and OnClearButtonClick.
    /// </summary>
    private Action onEnterButtonClick;
    private Action onClearButtonClick;

    // Variables
    private List<UICharacterEnhanceItemCell> cellList = new List<UICharacterEnhanceItemCell>();

    // Properties
    public List<UICharacterEnhanceItemCell> ItemCells { get { return cellList; } }

    // Functions
    public void Setup(CharacterEnhanceInfo info,
                      List<CharacterEnhanceSpendItemInfo> spendItemInfos,
                      int buttonsBackSpriteWidth,
                      Action<UICharacterEnhanceItemCell, bool> onItemsCellClick,
                      Action onEnterButtonClick,
                      Action onClearButtonClick,
                      Action onCharaLongPress,
                      Action<ulong, Action<ulong, Texture2D>> loadThumbnailTexture)
    {
        this.onEnterButtonClick = onEnterButtonClick;
        this.onClearButtonClick = onClearButtonClick;
        // Reuses an existing LongPress component when present, so repeated Setup calls replace the
        // action instead of stacking components.
        charaCollider.gameObject.AddOrGetComponent<LongPress>().SetActionHoldPress(onCharaLongPress);

        UpdateDisplayValue(info);
        // Converts the given width into this page's local units. For example, 720 at scale 2 gives
        // 360.
        buttonsBackSprite.width = (int)(buttonsBackSpriteWidth / transform.localScale.x);
        CleanupItemCells();
        noEnhanceItemsMessage.gameObject.SetActive(false);
        if (spendItemInfos != null && spendItemInfos.Count > 0) {
            SetupItemCells(spendItemInfos, onItemsCellClick, loadThumbnailTexture);
        }
        // The message covers both a null or empty list and a list whose items all have zero
        // inventory, since those items make no cells.
        if (cellList.Count == 0) {
            noEnhanceItemsMessage.gameObject.SetActive(true);
        }
    }

    public void OnEnterButtonClick()
    {
        onEnterButtonClick();
    }

    public void OnClearButtonClick()
    {
        onClearButtonClick();
    }

    public void ClearSpendCount()
    {
        // Zeroes only the stored counts; labels and buttons keep their values until
        // UpdateItemCells runs.
        for (int i = 0; i < cellList.Count; ++i) {
            cellList[i].ClearSpendCount();
        }
    }

    public void UpdateItemCells(List<CharacterEnhanceSpendItemInfo> itemInfos)
    {
        for (int i = 0; i < cellList.Count; ++i) {
            // Matches each cell to its info by item id, so the list order can differ from the cell
            // order. Find runs immediately, so the lambda sees the current i.
            var info = itemInfos.Find(d => { return d.id == cellList[i].ItemId; });
            cellList[i].UpdateSpendCountAndButtonState(info);
        }
    }

    public void UpdateDisplayValue(CharacterEnhanceInfo info)
    {
        // The expected gain, arrow, resulting level and clear button appear only while something
        // is selected; otherwise they are blanked or disabled.
        if (info.isAnyItemSelected) {
            expToGetLabel.text = Localization.Format("DIC_ADDITIONAL_FORMAT1", info.expToGet);
            levelArrow.gameObject.SetActive(true);
            enhancedLevelLabel.text = info.enhancedLevel.ToString();
            if (info.isEnhancedLevelMax) {
                // Plays the tween forward and rewinds it, so the max-level effect restarts from
                // the beginning on each update.
                enhancedLevelTween.Play(true);
                enhancedLevelTween.ResetToBeginning();
                levelMaxTween.gameObject.SetActive(true);
                levelMaxTween.Play(true);
                levelMaxTween.ResetToBeginning();
            } else {
                // Stops the tween and restores full opacity, so the label is not left partly faded
                // by the tween.
                enhancedLevelTween.enabled = false;
                enhancedLevelLabel.alpha = 1f;
                levelMaxTween.gameObject.SetActive(false);
            }
            clearSelectionButton.enabled = true;
            clearSelectionButton.SetState(UIButtonColor.State.Normal, true);
            clearSelectionLabel.alpha = 1f;
        } else {
            expToGetLabel.text = string.Empty;
            levelArrow.gameObject.SetActive(false);
            enhancedLevelLabel.text = string.Empty;
            levelMaxTween.gameObject.SetActive(false);
            clearSelectionButton.enabled = false;
            clearSelectionButton.SetState(UIButtonColor.State.Disabled, true);
            clearSelectionLabel.alpha = DISABLED_TEXT_ALPHA;
        }
        // Shows the same number in the red format when the player cannot afford it.
        goldToExpendLabel.text = info.playerHasEnoughGold == true
                                 ? Localization.Format("DIC_COMMA_FORMAT1", info.goldToExpend)
                                 : Localization.Format("DIC_COMMA_RED_FORMAT1", info.goldToExpend);
        if (info.isCurrentLevelMax) {
            currentLevelLabel.text = Localization.Format("DIC_LEVEL_EMPHASIZED_FORMAT1", info.currentLevel);
            // Unlike the enhanced-level tween, this one is re-enabled explicitly, since the else
            // branch disables it.
            currentLevelTween.enabled = true;
            currentLevelTween.Play(true);
            currentLevelTween.ResetToBeginning();
        } else {
            currentLevelLabel.text = info.currentLevel.ToString();
            currentLevelTween.enabled = false;
            currentLevelLabel.alpha = 1f;
        }
        levelTitleLabel.text = Localization.Get("DIC_LEVEL");
        // After aligning the level labels, the callback moves the level-max marker horizontally
        // onto the enhanced-level label. It converts the label's world position into the marker
        // parent's space and replaces only x.
        levelsAligner.TrimAlign(UIWidget.Pivot.Left, () => {
            Vector3 convertPos = levelMaxTween.transform.parent.InverseTransformPoint(enhancedLevelLabel.transform.position);
            levelMaxTween.transform.localPosition = new Vector3(convertPos.x,
                    levelMaxTween.transform.localPosition.y, levelMaxTween.transform.localPosition.z);
        });
        expToNextLevel.text = info.expToNextLevel.ToString();
        // Restarts the bar animation on every refresh, including refreshes caused by a selection
        // change.
        expBar.StartAnimation(info.expBarArgs);

        SetupEnhanceButton(info.isInEnhanceAvailableCondition);
    }

    // Privates
    private void SetupEnhanceButton(bool isInEnhanceAvailableCondition)
    {
        // Enabling the component restores clicks; the label alpha goes to 1 when enabled or 0.6
        // when disabled.
        if (isInEnhanceAvailableCondition) {
            enhanceButton.enabled = true;
            enhanceButton.SetState(UIButtonColor.State.Normal, true);
            enhanceButtonLabel.alpha = 1f;
        } else {
            enhanceButton.enabled = false;
            enhanceButton.SetState(UIButtonColor.State.Disabled, true);
            enhanceButtonLabel.alpha = DISABLED_TEXT_ALPHA;
        }
    }

    private void SetupItemCells(List<CharacterEnhanceSpendItemInfo> spendItemInfos,
                                Action<UICharacterEnhanceItemCell, bool> onItemsCellClick,
                                Action<ulong, Action<ulong, Texture2D>> loadThumbnailTexture)
    {
        for (int i = 0; i < spendItemInfos.Count; ++i) {
            var info = spendItemInfos[i];
            if (info.inventoryCount == 0) continue; // Items not in the inventory are not displayed.
            // The template is hidden by CleanupItemCells before this runs, so each new cell is
            // switched on here.
            var cell = U.Instantiate(itemBaseCell.gameObject, itemsTable.transform).GetComponent<UICharacterEnhanceItemCell>();
            cell.Setup(info, onItemsCellClick, loadThumbnailTexture);
            cell.gameObject.SetActive(true);
            cellList.Add(cell);
        }
        itemsTable.repositionNow = true;
        // Assigned on every rebuild, replacing the previous handler rather than adding one.
        itemsTable.onReposition = () => {  // MEMO: Recalculate UIScrollView area.
            scroll.ResetPosition();
        };
    }

    private void CleanupItemCells()
    {
        itemBaseCell.gameObject.SetActive(false);
        for (int i = 0; i < cellList.Count; ++i) {
            // Destroy takes effect only at the end of the frame, so the cell is detached first to
            // drop it from the table's children before the next reposition.
            cellList[i].transform.parent = null;
            Destroy(cellList[i].gameObject);
        }
        cellList.Clear();
    }
}
