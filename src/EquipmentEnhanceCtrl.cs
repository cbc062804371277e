/*
 * Runs the equipment enhancement page. The player picks up to ten material items to feed into one
 * base item, which the list page sets through SelectedEquipmentInventoryId. The page shows the
 * projected experience, level and gold cost, then sends the request to the user model from a
 * confirm dialog. Resources load asynchronously on activation, and the UI is built only in the
 * load callback through InitUi. The selection lives in selectedEquipInventories, and
 * preUpdateEnhancedLevel/Exp record what the exp bar last showed so that each refresh animates
 * from there. Items equipped on a unit or as optional equipment can't be chosen as material;
 * tapping one offers to detach it instead.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

public class EquipmentEnhanceCtrl: BasePageCtrl
{
    private const string RES_KEY_UI_EQUIPMENT_ENHANCE = "ui_equipment_enhance";
    private const string RES_KEY_UI_EQUIPMENT_LIST    = "ui_equipment_enhance_equipment_list";
    private const string RES_KEY_BG                   = "bg_equipment_enhance";
    private const string RES_PATH_UI_EQUIPMENT_ENHANCE = "PageEquipmentEnhance/UIPageEquipmentEnhanceRoot";
    private const string RES_PATH_UI_EQUIPMENT_LIST = "PageEquipmentList/UIPageEquipmentListRoot";
    private const string RES_PATH_BG = "Backgrounds/bg_enhance_default";

    private const string RES_PATH_CONFIRM_DIALOG = "PageEquipmentEnhance/UIEquipmentEnhanceConfirmDialog";

    private const string SORT_TYPE_SAVE_KEY = "equip_enhance_sort_type";
    private const string SORT_ORDER_SAVE_KEY = "equip_enhance_sort_order";

    /// <summary>
    /// Distances from the centre of the list's scroll area to each clip edge, passed to the list in
    /// SetupEquipmentListUi; softness is zero horizontally and only blurs the top and bottom edges.
    /// </summary>
    private const int SCROLL_CLIP_TOP_FROM_CENTER = 116;
    private const int SCROLL_CLIP_BOTTOM_FROM_CENTER = 328;
    private const int SCROLL_CLIP_LEFT_FROM_CENTER = 312;
    private const int SCROLL_CLIP_RIGHT_FROM_CENTER = 312;
    private const int SCROLL_CLIP_SOFTNESS_X = 0;
    private const int SCROLL_CLIP_SOFTNESS_Y = 36;

    /// <summary>
    /// Total length of an exp bar animation; callers divide it by the number of levels crossed plus
    /// one.
    /// </summary>
    private const float EXP_BAR_DURATION_SECOND = 1f;
    /// <summary>
    /// If any selected material has rarity 3 or higher, the confirm dialog is told to show an
    /// alert.
    /// </summary>
    private const ulong RARITY_TO_ALERT = 3;

    /// <summary>
    /// Gold charged per selected material per level of the base item; e.g. a level 5 base with 3
    /// materials costs 5 * 350 * 3 = 5250.
    /// </summary>
    private const int CONSUME_GOLD = 350;
    private const int MAX_COMPOSITE_COUNT = 10;

    /// <summary>
    /// Fraction of a material's own accumulated exp that carries over into the base item.
    /// </summary>
    private const float EXP_COEFFICIENT = 0.5f;
    
    private UIPageEquipmentEnhance equipmentEnhanceUi;
    private UIPageEquipmentList equipmentListUi;
    private UIEquipmentEnhanceConfirmDialog confirmDialog;
    /// <summary>
    /// Materials chosen in the list, kept in selection order and sent to the server in that order.
    /// </summary>
    private List<EquipmentInventory> selectedEquipInventories = new List<EquipmentInventory>();
    private SortType selectedSortType;
    private SortOrder selectedSortOrder;
    private FilterType selectedFilterTypeBits;

    /// <summary>
    /// Level and within-level exp last drawn on the bar; every bar update starts from these values
    /// and then overwrites them with its end point.
    /// </summary>
    private ulong preUpdateEnhancedLevel;
    private ulong preUpdateEnhancedExp;

    /// <summary>
    /// Static multiplier on every material's exp, shared by all instances of the page.
    /// </summary>
    public static float materialExpRate = 1.0f;

    /// <summary>
    /// Written by the list page before it switches here; every lookup of the base item uses this
    /// id.
    /// </summary>
    public ulong SelectedEquipmentInventoryId { get; set; }
    public bool IsEquipped { get; set; }
    public bool IsOptionalEquipped { get; set; }

    /// <summary>
    /// Recomputed on each read: for each material it adds (MaterialExp + own Exp * 0.5) *
    /// materialExpRate, converted to a whole number. For example, 100 + 30 * 0.5 at rate 1 gives
    /// 115. The sum is capped by MaxExpToGet, so the preview never exceeds what the base item can
    /// still absorb.
    /// </summary>
    private ulong ExpToGet
    {
        get {
            ulong expToGet = 0;
            for (int i = 0; i < selectedEquipInventories.Count; i++)
            {
                var inventory = selectedEquipInventories[i];
                expToGet += Convert.ToUInt64((inventory.Equipment.MaterialExp() + (inventory.Exp() * EXP_COEFFICIENT)) * materialExpRate);
            }
            return Math.Min(expToGet, MaxExpToGet);
        }
    }

    /// <summary>
    /// Remaining room before the base item's total exp cap. The comparison guards the unsigned
    /// subtraction, so an item already at or over the cap yields 0 instead of wrapping.
    /// </summary>
    private ulong MaxExpToGet
    {
        get {
            var inventory = Main.Model.User.GetEquipmentInventory(SelectedEquipmentInventoryId);
            if (inventory.MaxTotalExp.CompareTo(inventory.Exp()) >= 0)
                return inventory.MaxTotalExp - inventory.Exp();
            return 0;
        }
    }

    /// <summary>
    /// Scales with the base item's current level, not the projected one, and is 0 when nothing is
    /// selected.
    /// </summary>
    private ulong GoldToExpend
    {
        get {
            var inventory = Main.Model.User.GetEquipmentInventory(SelectedEquipmentInventoryId);
            return inventory.Level() * CONSUME_GOLD * (ulong) selectedEquipInventories.Count;
        }
    }

    private bool PlayerHasEnoughGold
    {
        get { return Main.Model.User.Player.Gold() >= GoldToExpend; }
    }

    /// <summary>
    /// Enhancing is allowed only with at least one material and enough gold for the current cost.
    /// </summary>
    private bool IsInEnhanceAvailableCondition
    {
        get { return (PlayerHasEnoughGold) && (IsAnyItemSelected); }
    }

    private bool IsAnyItemSelected
    {
        get { return (selectedEquipInventories.Count > 0); }
    }
    
    public override void OnActive(Type oldCtrl, IPageEvent pageEvent)
    {
        base.OnActive(oldCtrl, pageEvent);
        // Sort type and order are restored from PlayerPrefs, defaulting to level descending; the
        // filter is not persisted and starts empty on every activation.
        selectedSortType = (SortType) PlayerPrefs.GetInt(SORT_TYPE_SAVE_KEY, (int) SortType.Level);
        selectedSortOrder = (SortOrder) PlayerPrefs.GetInt(SORT_ORDER_SAVE_KEY, (int) SortOrder.Descendant);
        selectedFilterTypeBits = FilterType.None;
        var items = new[]
        {
            new ResMng.Item(RES_KEY_UI_EQUIPMENT_ENHANCE, RES_PATH_UI_EQUIPMENT_ENHANCE),
            new ResMng.Item(RES_KEY_UI_EQUIPMENT_LIST, RES_PATH_UI_EQUIPMENT_LIST),
            new ResMng.Item(RES_KEY_BG, RES_PATH_BG)
        };
        // UI objects exist only after this callback runs, and the page is unlocked only at its
        // end, once InitUi has built everything.
        Main.Res.Load(items, () => {
            equipmentEnhanceUi = Main.Res.CreateUI(RES_KEY_UI_EQUIPMENT_ENHANCE).GetComponent<UIPageEquipmentEnhance>();
            equipmentListUi = Main.Res.CreateUI(RES_KEY_UI_EQUIPMENT_LIST).GetComponent<UIPageEquipmentList>();
            // Input is locked while the list transitions, and its panel is marked dirty once the
            // transition finishes so it redraws.
            equipmentListUi.Transition.OnTransitionStart = (isNext) => { Main.PageLock(); };
            equipmentListUi.Transition.OnTransitionFinish = (isNext) => {
                Main.PageUnlock(false);
                equipmentListUi.Panel.SetDirty();
            };
            Main.SetBG(RES_KEY_BG);
            InitUi();
            Main.PageUnlock(true);
        });
    }
    
    /// <summary>
    /// Drops the UI references before destroying the two UIs and unloading the background loaded in
    /// OnActive.
    /// </summary>
    public override void OnDeactive(Type newCtrl)
    {
        base.OnDeactive(newCtrl);
        equipmentEnhanceUi = null;
        equipmentListUi = null;
        Main.Res.DestroyUI(RES_KEY_UI_EQUIPMENT_ENHANCE);
        Main.Res.DestroyUI(RES_KEY_UI_EQUIPMENT_LIST);
        Main.Res.Unload(RES_KEY_BG);
    }

    /// <summary>
    /// Starts the dialog's enhance animation before the request. The flag tells it whether the
    /// previewed level is above the current one. On success the inventory is read again, so the
    /// dialog shows post-enhance values. On error the animation is cancelled, and the common error
    /// dialog appears only when the app has not already handled the error.
    /// </summary>
    private void DoEnhanceEquipment()
    {
        var inventory = Main.Model.User.GetEquipmentInventory(SelectedEquipmentInventoryId);
        confirmDialog.ShowEnhanceAnimation(preUpdateEnhancedLevel > inventory.Level());

        var spendEquipInventoryIds = GetSpendEquipInventoryIds();
        Main.Model.User.EnhanceEquipment(SelectedEquipmentInventoryId,
                                         spendEquipInventoryIds,
                                         GoldToExpend,
                                         () => {
                                             var equipInventory = Main.Model.User.GetEquipmentInventory(SelectedEquipmentInventoryId);
                                             confirmDialog.ShowSuccessOnFinishAnimation(equipInventory);
                                         },
                                         (isAppHandleError) => {
                                             confirmDialog.CancelEnhanceAnimationOnError();
                                             if (!isAppHandleError)
                                             {
                                                 Main.Error.ShowCommonErrorDialog();
                                             }
                                         }
        );
    }

    /// <summary>
    /// Copies the selected material ids in selection order into the array sent with the enhance
    /// request.
    /// </summary>
    private ulong[] GetSpendEquipInventoryIds()
    {
        var ids = new ulong[selectedEquipInventories.Count];
        for (var i = 0; i < ids.Length; i++)
        {
            ids[i] = selectedEquipInventories[i].Id();
        }
        return ids;
    }

    private void OnEnterButtonClick()
    {
        ShowConfirmDialog();
    }

    /// <summary>
    /// Clears the list badges and the selection, then animates the bar back from the preview to the
    /// item's real values.
    /// </summary>
    private void OnClearButtonClick()
    {
        equipmentListUi.ClearBadge();
        ResetUI();
    }

    private void OnSortButtonClick()
    {
        var uiSortDialog = UISortDialog.Create(Main.Res);
        // The callback saves the sort type and order but not the filter. It then drops the
        // selection and rebuilds the list, because its contents and order may change.
        uiSortDialog.SetupEquipment(selectedSortType, selectedSortOrder, selectedFilterTypeBits, (sortType, sortOrder, filterTypeBits) => {
            PlayerPrefs.SetInt(SORT_TYPE_SAVE_KEY, (int) sortType);
            PlayerPrefs.SetInt(SORT_ORDER_SAVE_KEY, (int) sortOrder);
            PlayerPrefs.Save();
            selectedSortType = sortType;
            selectedSortOrder = sortOrder;
            selectedFilterTypeBits = filterTypeBits;
            ResetUI();
            SetupEquipmentListUi();
        });
    }

    /// <summary>
    /// Rebuilds the list from scratch and loses the selection; the list reads the toggle from
    /// equipmentEnhanceUi.IsSkillFilterOn rather than from this argument.
    /// </summary>
    private void OnSkillFilterButtonClick(bool isOn)
    {
        ResetUI();
        SetupEquipmentListUi();
    }

    /// <summary>
    /// Empties the selection and animates the bar from the last preview back to the item's actual
    /// level and exp. For example, a preview at level 7 with actual level 5 gives a gap of 2, so
    /// each step lasts 1 / 3 second.
    /// </summary>
    private void ResetUI()
    {
        selectedEquipInventories.Clear();
        var equipInventory = Main.Model.User.GetEquipmentInventory(SelectedEquipmentInventoryId);
        var upDiffLevel = Mathf.Abs((int) (equipInventory.Level() - preUpdateEnhancedLevel));
        var expBarArgs = U.GetExpBarArgs(
            equipInventory,
            preUpdateEnhancedLevel,
            preUpdateEnhancedExp,
            equipInventory.Level(), equipInventory.ExpWithoutBeforeLevel,
            EXP_BAR_DURATION_SECOND / (upDiffLevel + 1)
        );
        UpdateUi(expBarArgs);
        // The actual values become the new baseline for the next preview.
        preUpdateEnhancedLevel = equipInventory.Level();
        preUpdateEnhancedExp = equipInventory.ExpWithoutBeforeLevel;
    }

    /// <summary>
    /// An unequipped protected item is ignored. An equipped item, unit or optional, opens the
    /// detach dialog. Any other item toggles its selection.
    /// </summary>
    private void OnEquipmentListCellClicked(UIEquipmentCell clickedCell)
    {
        var isEquipped = Main.Model.User.IsEquipmentBeingUnitEquipped(clickedCell.EquipmentInventory);
        var isOptionalEquiped = Main.Model.User.IsEquipmentBeingOptionalEquipped(clickedCell.EquipmentInventory);

        if (!isEquipped && !isOptionalEquiped && clickedCell.EquipmentInventory.IsProtected()) return;

        if (isEquipped || isOptionalEquiped)
        {
            ShowDetachEquipmentDialog(clickedCell.EquipmentInventory, isEquipped, isOptionalEquiped);
        }
        else
        {
            AddOrRemoveFromSelectedEquip(clickedCell);
        }
    }

    /// <summary>
    /// Toggles the clicked item in the selection; adding is refused once ten are selected, while
    /// removing always works. The badge is updated in both cases. The projected level and exp are
    /// then recomputed from the capped ExpToGet, and the bar animates from the previous preview to
    /// the new one, which is stored as the baseline.
    /// </summary>
    private void AddOrRemoveFromSelectedEquip(UIEquipmentCell clickedCell)
    {
        var removeTargetIndex = selectedEquipInventories.FindIndex(
            d => d.Id() == clickedCell.EquipmentInventory.Id()
        );
        var isAddTarget = removeTargetIndex < 0;
        var equipInventory = Main.Model.User.GetEquipmentInventory(SelectedEquipmentInventoryId);

        if (isAddTarget && selectedEquipInventories.Count >= MAX_COMPOSITE_COUNT) { return; }

        if (isAddTarget)
        {
            selectedEquipInventories.Add(clickedCell.EquipmentInventory);
        }
        else
        {
            selectedEquipInventories.RemoveAt(removeTargetIndex);
        }
        equipmentListUi.UpdateBadge(clickedCell.EquipmentInventory.Id());

        // ExpToGet already reflects the add or remove above, because it is recomputed on read.
        var afterLevel = equipInventory.GetLevelIfAddExp(ExpToGet);
        var afterTotalExp = equipInventory.GetExpIfAddExpWithoutBeforeLevel(ExpToGet);
        var upDiffLevel = Mathf.Abs((int) (afterLevel - preUpdateEnhancedLevel));

        var expBarArgs = U.GetExpBarArgs(
            equipInventory,
            preUpdateEnhancedLevel,
            preUpdateEnhancedExp,
            afterLevel, afterTotalExp,
            EXP_BAR_DURATION_SECOND / (upDiffLevel + 1)
        );
        UpdateUi(expBarArgs);
        preUpdateEnhancedLevel = afterLevel;
        preUpdateEnhancedExp = afterTotalExp;
    }
    
    private void OnEquipmentListCellLongPress(UIEquipmentCell pressedCell)
    {
        ShowEquipDescription(pressedCell.EquipmentInventory, pressedCell);
    }
    
    private void OnBaseEquipThumbnailLongPress()
    {
        ShowEquipDescription(Main.Model.User.GetEquipmentInventory(SelectedEquipmentInventoryId));
    }

    /// <summary>
    /// Opens the description page. This page's two UIs are hidden through the second callback and
    /// restored, with the header, through the first.
    /// </summary>
    private void ShowEquipDescription(EquipmentInventory equipInventory, UIEquipmentCell equipCell = null)
    {
        Main.Pages.EquipmentDescriptionCtrl.Show(equipInventory, changedFavoriteStatus =>
        {
            equipmentEnhanceUi.gameObject.SetActive(true);
            equipmentListUi.gameObject.SetActive(true);
            SetupHeaderAndFooter();

            // If the favourite state changed, the cell is refreshed from the model. If the item is
            // currently selected, AddOrRemoveFromSelectedEquip finds it in the selection and
            // therefore removes it.
            if (changedFavoriteStatus && equipCell != null)
            {
                equipCell.UpdateCell(
                    Main.Model.User.GetEquipmentInventory(equipCell.EquipmentInventory.Id())
                );
                if (selectedEquipInventories.Find(d => d.Id() == equipCell.EquipmentInventory.Id()) != null)
                {
                    AddOrRemoveFromSelectedEquip(equipCell);
                }
            }
        },
        () => {
            equipmentEnhanceUi.gameObject.SetActive(false);
            equipmentListUi.gameObject.SetActive(false);
        }, IsEquipped, IsOptionalEquipped);
    }

    /// <summary>
    /// Starts the enhance; the dialog stays open and later reports through OnConfirmCloseClick.
    /// </summary>
    private void OnConfirmEnterClick()
    {
        DoEnhanceEquipment();
    }

    private void OnConfirmCancelClick()
    {
        DestroyConfirmDialog();
    }
    
    /// <summary>
    /// After closing, the page is fully rebuilt, so the selection and preview reset to the enhanced
    /// item, and the skill filter toggle is preserved.
    /// </summary>
    private void OnConfirmCloseClick()
    {
        DestroyConfirmDialog();
        InitUi(equipmentEnhanceUi.IsSkillFilterOn);
    }
    
    /// <summary>
    /// The field is nulled so the next confirm creates a fresh dialog.
    /// </summary>
    private void DestroyConfirmDialog()
    {
        Destroy(confirmDialog.gameObject);
        confirmDialog = null;
    }

    /// <summary>
    /// The equipping unit is looked up only for unit-equipped items, and its name is shown only
    /// then; otherwise an empty string is passed.
    /// </summary>
    private void ShowDetachEquipmentDialog(EquipmentInventory equipmentInventory, bool isUnitEquipped, bool isOptionalEquipped)
    {
        var playerUnit = isUnitEquipped ? Main.Model.User.GetPlayerUnitEquippingThisInventory(equipmentInventory.Id()) : null;

        var uiDetach = UIDetachEquipmentDialog.Create(Main.Res);
        uiDetach.Setup(
            equipmentInventory,
            equipmentInventory.ElementType,
            (isUnitEquipped) ? playerUnit.Name : string.Empty,
            isOptionalEquipped,
            OnDetachButtonClick,
            EquipThumbnailLoadHandler
        );
    }
    
    /// <summary>
    /// Asks the model again which kind of equip applies; optional equipment is checked first.
    /// </summary>
    private void OnDetachButtonClick(EquipmentInventory detachEquipmentInventory)
    {
        var isOptionalEquiped = Main.Model.User.IsEquipmentBeingOptionalEquipped(detachEquipmentInventory);

        if (isOptionalEquiped)
        {
            DoDetachOptionalEquipment(detachEquipmentInventory);
        }
        else
        {
            DoDetachUnitEquipment(detachEquipmentInventory);
        }
    }

    /// <summary>
    /// A progress dialog covers the request and is deleted in both callbacks. The list cell is
    /// marked unequipped only after the player dismisses the confirmation dialog.
    /// </summary>
    private void DoDetachOptionalEquipment(EquipmentInventory detachEquipmentInventory)
    {
        UIDialogProcess.Create(Main.Res);
        Main.Model.User.RemoveOptionalEquipments(new[] { detachEquipmentInventory.Id() },
            () => {
                UIDialogProcess.Delete();
                var dialog = UIDialog.Create(Main.Res, UIDialog.DialogType.Single);
                dialog.Setup(
                    Localization.Get("DIC_COMMON_DIALOG_TITLE_CHECK"),
                    Localization.Get("DIC_EQUIPMENT_DETACHED_DIALOG_MESSAGE"), (buttonType) =>
                    {
                        equipmentListUi.UpdateEquippedState(detachEquipmentInventory.Id(), false, false);
                    }
                );
            },
            (isAppHandleError) => {
                UIDialogProcess.Delete();
                if (!isAppHandleError) {
                    Main.Error.ShowCommonErrorDialog();
                }
            }
        );
    }

    /// <summary>
    /// Builds the owning unit's equipment list without this item and sends that whole list; the
    /// rest of the flow matches the optional detach.
    /// </summary>
    private void DoDetachUnitEquipment(EquipmentInventory detachEquipmentInventory)
    {
        var updatedEquipmentList = Main.Model.User.GetUpdatedEquipmentList(detachEquipmentInventory);
        UIDialogProcess.Create(Main.Res);
        Main.Model.User.UpdatePlayerUnitEquipments(new[] { updatedEquipmentList },
            () => {
                UIDialogProcess.Delete();
                var dialog = UIDialog.Create(Main.Res, UIDialog.DialogType.Single);
                dialog.Setup(
                    Localization.Get("DIC_COMMON_DIALOG_TITLE_CHECK"),
                    Localization.Get("DIC_EQUIPMENT_DETACHED_DIALOG_MESSAGE"), (buttonType) =>
                    {
                        equipmentListUi.UpdateEquippedState(detachEquipmentInventory.Id(), false, false);
                    }
                );
            },
            (isAppHandleError) => {
                UIDialogProcess.Delete();
                if (!isAppHandleError)
                {
                    Main.Error.ShowCommonErrorDialog();
                }
            }
        );
    }

    /// <summary>
    /// Full rebuild: clears the selection, shows both UIs, and sets up the header and the list. The
    /// bar baseline is set to the item's real level and exp, and the bar is drawn over 1 second
    /// from 0 to that exp within the same level.
    /// </summary>
    private void InitUi(bool isSkillFilterOn = false)
    {
        selectedEquipInventories.Clear();
        equipmentEnhanceUi.gameObject.SetActive(true);
        equipmentListUi.gameObject.SetActive(true);
        SetupHeaderAndFooter();
        SetupEquipmentListUi();

        var equipInventory = Main.Model.User.GetEquipmentInventory(SelectedEquipmentInventoryId);
        preUpdateEnhancedLevel = equipInventory.Level();
        preUpdateEnhancedExp = equipInventory.ExpWithoutBeforeLevel;
        var expBarArgs = U.GetExpBarArgs(
            equipInventory,
            preUpdateEnhancedLevel, 0,
            preUpdateEnhancedLevel, preUpdateEnhancedExp,
            1f
        );

        // Shows the unit's name only when the flag says equipped and a unit is found; optional
        // equipment overrides it with a localized label.
        var characterName = string.Empty;
        var playerUnit = Main.Model.User.GetPlayerUnitEquippingThisInventory(SelectedEquipmentInventoryId);
        if (IsEquipped && playerUnit != null)
        {
            characterName = playerUnit.Name;
        }
        if (IsOptionalEquipped)
        {
            characterName = Localization.Get("DIC_EQUIPMENT_CURRENTLY_EQUIPPED_OPTIONAL");
        }
        
        equipmentEnhanceUi.Setup(equipInventory,
                                 ExpToGet, GoldToExpend,
                                 PlayerHasEnoughGold, IsAnyItemSelected, IsInEnhanceAvailableCondition,
                                 Main.Pages.HomeCtrl.FooterWidth,
                                 expBarArgs,
                                 selectedSortType,
                                 OnEnterButtonClick, OnClearButtonClick, OnSortButtonClick, OnSkillFilterButtonClick,
                                 OnBaseEquipThumbnailLongPress,
                                 Main.Image.LoadEquipmentImage,
                                 IsEquipped,
                                 IsOptionalEquipped,
                                 isSkillFilterOn,
                                 characterName
        );
    }

    private void SetupHeaderAndFooter()
    {
        var equipInventory = Main.Model.User.GetEquipmentInventory(SelectedEquipmentInventoryId);
        Main.Pages.HomeCtrl.SetupHeaderFooter(true, true, true, false, new HomeCtrl.TitleSetting(equipInventory.Equipment.Name(equipInventory.AttackSkillLevel()), equipInventory.Rarity, equipInventory.ElementType), "equipment_enhance_list", null, null);
    }
    
    /// <summary>
    /// The list source is every inventory item except the base item, optionally narrowed by the
    /// skill filter, then sorted and filtered by the model with the current settings.
    /// </summary>
    private void SetupEquipmentListUi()
    {
        var clipSizeFromCenter = new UIPageEquipmentList.ScrollClipSizeFromCenter(
            SCROLL_CLIP_TOP_FROM_CENTER, SCROLL_CLIP_BOTTOM_FROM_CENTER,
            SCROLL_CLIP_LEFT_FROM_CENTER, SCROLL_CLIP_RIGHT_FROM_CENTER,
            SCROLL_CLIP_SOFTNESS_X, SCROLL_CLIP_SOFTNESS_Y
        );
        var equipments = Main.Model.User.GetSortedFilteredEquipmentListInfos(GetCompositeEquipmentInventories(equipmentEnhanceUi.IsSkillFilterOn),
                                                                          selectedSortType,
                                                                          selectedSortOrder,
                                                                          selectedFilterTypeBits);
        equipmentListUi.Setup(equipments.ToArray(),
                              Main.Model.User.Player.EquipmentInventoryLimit,
                              OnEquipmentListCellClicked,
                              OnEquipmentListCellLongPress,
                              EquipThumbnailLoadHandler,
                              clipSizeFromCenter,
                              0);
    }

    /// <summary>
    /// Each value passed here is recomputed from the current selection on read.
    /// </summary>
    private void UpdateUi(List<ProgressBarArg> expBarArgs)
    {
        equipmentEnhanceUi.UpdateDisplayValue(ExpToGet,
                                              GoldToExpend,
                                              PlayerHasEnoughGold,
                                              IsAnyItemSelected,
                                              IsInEnhanceAvailableCondition,
                                              expBarArgs,
                                              selectedSortType);
    }

    /// <summary>
    /// FindIndex returns -1 when the id is absent, so the base item is expected to appear in this
    /// list before it is removed. With the filter on, only items whose equipment shares a skill
    /// with the base item remain.
    /// </summary>
    private List<EquipmentInventory> GetCompositeEquipmentInventories(bool isSkillFilterOn)
    {
        var baseEquip = Main.Model.User.GetEquipmentInventory(SelectedEquipmentInventoryId);
        var inventories = Main.Model.User.GetEquipmentInventoriesWithoutBareHand();
        var removeTargetIndex = inventories.FindIndex(d => d.Id() == SelectedEquipmentInventoryId);
        inventories.RemoveAt(removeTargetIndex);
        if (isSkillFilterOn)
        {
            inventories = inventories.FindAll(d => baseEquip.Equipment.HasSameSkill(d.Equipment));
        }
        return inventories;
    }

    /// <summary>
    /// Compares the item's status at its current level with the status at the previewed level, and
    /// animates the bar from exp 0 at the current level up to the preview. The alert flag is set if
    /// any selected material has rarity 3 or higher.
    /// </summary>
    private void ShowConfirmDialog()
    {
        var equipInventory = Main.Model.User.GetEquipmentInventory(SelectedEquipmentInventoryId);
        var status = equipInventory.EquipmentParameter.GetStatus(equipInventory.Level());
        var statusBefore = equipInventory.EquipmentParameter.GetStatus(this.preUpdateEnhancedLevel);
        confirmDialog = Main.Res.CreateDialog(Resources.Load(RES_PATH_CONFIRM_DIALOG)).GetComponent<UIEquipmentEnhanceConfirmDialog>();
        var uiStatus = UIStatusChange.Create(confirmDialog.StatusUiParent);
        uiStatus.SetupEquipment(status, statusBefore);

        var upDiffLevel = Mathf.Abs((int) (equipInventory.Level() - this.preUpdateEnhancedLevel));
        var expBarArgs = U.GetExpBarArgs(
            equipInventory,
            equipInventory.Level(), 0,
            preUpdateEnhancedLevel, preUpdateEnhancedExp,
            EXP_BAR_DURATION_SECOND / (upDiffLevel + 1)
        );

        var isAlertRequired = false;
        for (var i = 0; i < this.selectedEquipInventories.Count; i++)
        {
            if (this.selectedEquipInventories[i].Rarity >= RARITY_TO_ALERT)
            {
                isAlertRequired = true;
                break;
            }
        }
        // The page stays locked until the dialog calls the last callback passed to Setup.
        Main.PageLock();
        confirmDialog.Setup(equipInventory,
                            ExpToGet, GoldToExpend,
                            expBarArgs.ToArray(),
                            this.selectedEquipInventories, isAlertRequired,
                            OnConfirmEnterClick, OnConfirmCancelClick, OnConfirmCloseClick,
                            EquipThumbnailLoadHandler,
                            () => { Main.PageUnlock(); }
                            );
    }
}
