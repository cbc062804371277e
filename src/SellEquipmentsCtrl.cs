/*
 * Runs the equipment-selling page. It loads the page, list and background resources, then builds a
 * sortable, filterable list of the player's equipment from which items are picked for sale. The
 * selection lives in selectedEquipInventories: a tap toggles an item in it, and the footer total
 * and sell button are recomputed from that list after every change. Selling goes from list tap to
 * confirm dialog, server request and result dialog, and every full refresh goes through Setup,
 * which empties the selection. Equipped items cannot be picked; a tap offers to detach them, and a
 * long press opens the description page, whose return path restores this page.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class SellEquipmentsCtrl : BasePageCtrl
{
    private const string RES_KEY_UI_SELL_EQUIPMENTS = "ui_sell_equipments";
    private const string RES_KEY_UI_EQUIPMENT_LIST = "ui_sell_equipment_list";
    private const string RES_KEY_BG = "ui_sell_equipment_bg";

    private const string RES_PATH_UI_SELL_EQUIPMENTS = "PageSellEquipments/UIPageSellEquipmentsRoot";
    private const string RES_PATH_EQUIPMENT_LIST     = "PageEquipmentList/UIPageEquipmentListRoot";
    private const string RES_PATH_SELL_CONFIRM_DIALOG     = "PageSellEquipments/UISellEquipmentsConfirmDialog";
    private const string RES_PATH_SELL_RESULT_DIALOG      = "PageSellEquipments/UISellEquipmentsResultDialog";
    private const string RES_PATH_BG = "Backgrounds/bg_blur";

    private const string SORT_TYPE_SAVE_KEY = "sell_equip_sort_type";
    private const string SORT_ORDER_SAVE_KEY = "sell_equip_sort_order";

    /// <summary>
    /// Scroll clip extents for the equipment list, measured from the list's center and passed
    /// together in SetupEquipmentListUi; top and bottom differ, so the clip is not vertically
    /// centered.
    /// </summary>
    private const int SCROLL_CLIP_TOP_FROM_CENTER = 216 + 230;
    private const int SCROLL_CLIP_BOTTOM_FROM_CENTER = 216 + 130;
    private const int SCROLL_CLIP_LEFT_FROM_CENTER = 44 + 268;
    private const int SCROLL_CLIP_RIGHT_FROM_CENTER = 44 + 268;
    private const int SCROLL_CLIP_SOFTNESS_X = 0;
    private const int SCROLL_CLIP_SOFTNESS_Y = 36;

    /// <summary>
    /// Any selected item whose Rarity is at or above this value turns on the alert line in the
    /// confirm dialog; with 3, rarity 3 or 4 triggers it and rarity 2 does not.
    /// </summary>
    private const UInt64 RARITY_TO_ALERT = 3; //仕様書が更新された際に変更の可能性のある値。
    /// <summary>
    /// Upper bound on the selection size: OnEquipmentListCellClicked ignores an attempt to add a
    /// 100th item, but items can still be removed at the cap.
    /// </summary>
    private const int MAX_SELL_COUNT = 99;

    private UIPageEquipmentList equipmentListUi;
    private UIPageSellEquipments sellEquipmentsUi;

    private SortType selectedSortType;
    private SortOrder selectedSortOrder;
    private FilterType selectedFilterTypeBits;

    /// <summary>
    /// Items chosen for sale, in tap order; entries are matched by Id(), so the same item is never
    /// added twice. Every Setup call empties it.
    /// </summary>
    private List<EquipmentInventory> selectedEquipInventories = new List<EquipmentInventory>();

    /// <summary>
    /// Sum of MaterialGold over the selection, recomputed on every read; an empty selection gives
    /// 0. Example: two items worth 120 and 80 give 200.
    /// </summary>
    private UInt64 TotalPrice {
        get {
            var price = 0UL;
            //合計価格を計算
            for (var cnt = 0; cnt < selectedEquipInventories.Count; cnt++) {
                price += selectedEquipInventories[cnt].Equipment.MaterialGold();
            }
            return price;
        }
    }

    private bool IsSellAvailable {
        get { return selectedEquipInventories.Count > 0; }
    }

    public override void OnActive(Type oldCtrl, IPageEvent pageEvent)
    {
        base.OnActive(oldCtrl, pageEvent);

        // Sort type and order come back from PlayerPrefs so they survive restarts, defaulting to
        // Element and Descendant when nothing was saved.
        selectedSortType = (SortType)PlayerPrefs.GetInt(SORT_TYPE_SAVE_KEY, (int)SortType.Element);
        selectedSortOrder = (SortOrder)PlayerPrefs.GetInt(SORT_ORDER_SAVE_KEY, (int)SortOrder.Descendant);

        // The filter is not persisted and starts empty on every activation.
        selectedFilterTypeBits = FilterType.None;

        var itemIds = new[] {
            new ResMng.Item(RES_KEY_UI_SELL_EQUIPMENTS, RES_PATH_UI_SELL_EQUIPMENTS),
            new ResMng.Item(RES_KEY_UI_EQUIPMENT_LIST, RES_PATH_EQUIPMENT_LIST),
            new ResMng.Item(RES_KEY_BG, RES_PATH_BG),
        };

        // All UI creation waits for the load callback; PageUnlock(true) runs only after Setup and
        // the background are in place.
        Main.Res.Load(itemIds, () => {
            //UIの設定
            sellEquipmentsUi = Main.Res.CreateUI(RES_KEY_UI_SELL_EQUIPMENTS).GetComponent<UIPageSellEquipments>();

            equipmentListUi = Main.Res.CreateUI(RES_KEY_UI_EQUIPMENT_LIST).GetComponent<UIPageEquipmentList>();
            // While the list transitions, page input is locked; on finish it is unlocked and the
            // panel is marked dirty so it is rebuilt in its final state.
            equipmentListUi.Transition.OnTransitionStart = delegate {
                Main.PageLock();
            };
            equipmentListUi.Transition.OnTransitionFinish = delegate {
                Main.PageUnlock(false);
                equipmentListUi.Panel.SetDirty();
            };

            Setup();

            Main.SetBG(RES_KEY_BG);
            Main.PageUnlock(true);
        });
    }

    public override void OnDeactive(Type newCtrl)
    {
        base.OnDeactive(newCtrl);

        // Both UI references are cleared, then the two UI objects and the background loaded in
        // OnActive are released.
        sellEquipmentsUi = null;
        equipmentListUi = null;

        Main.Res.DestroyUI(RES_KEY_UI_SELL_EQUIPMENTS, true);
        Main.Res.DestroyUI(RES_KEY_UI_EQUIPMENT_LIST, true);
        Main.Res.Unload(RES_KEY_BG);
    }

    private void Setup()
    {
        // Full refresh used after activation, sort changes, inventory expansion and selling: the
        // selection is emptied first, so IsSellAvailable below is false and the footer starts at a
        // total of 0.
        selectedEquipInventories.Clear();

        sellEquipmentsUi.gameObject.SetActive(true);
        equipmentListUi.gameObject.SetActive(true);

        SetupHeaderAndFooter();
        SetupEquipmentListUi();
        sellEquipmentsUi.Setup(isSellAvailable: IsSellAvailable,
                               buttonsBackSpriteWidth: Main.Pages.HomeCtrl.FooterWidth,
                               onSpreadInventoryButtonClicked: OnSpreadInventoryButtonClicked,
                               onSellEquipmentsButtonClicked: OnSellEquipmentsButtonClicked);
    }

    /// <summary>
    /// 装備一覧UIの設定
    /// 並べ替えとフィルタの情報に基づいた装備一覧を表示する
    /// </summary>
    private void SetupEquipmentListUi()
    {
        var scrollClip = new UIPageEquipmentList.ScrollClipSizeFromCenter(top: SCROLL_CLIP_TOP_FROM_CENTER,
                                                                          bottom: SCROLL_CLIP_BOTTOM_FROM_CENTER,
                                                                          left: SCROLL_CLIP_LEFT_FROM_CENTER,
                                                                          right: SCROLL_CLIP_RIGHT_FROM_CENTER,
                                                                          softnessX: SCROLL_CLIP_SOFTNESS_X,
                                                                          softnessY: SCROLL_CLIP_SOFTNESS_Y);

        // Bare-hand entries are removed before sorting and filtering, so they never appear as
        // cells.
        var bareHandRemovedInventories = Main.Model.User.GetEquipmentInventoriesWithoutBareHand();
        var sortedAndFilteredList = Main.Model.User.GetSortedFilteredEquipmentListInfos(
            //フィルターを使用するためのデータ
            equipmentInventories: bareHandRemovedInventories,

            sortType: selectedSortType,
            sortOrder: selectedSortOrder,
            filterTypeBits: selectedFilterTypeBits
        );

        // The list UI gets the click, long-press and thumbnail handlers that drive selection,
        // detaching and the description page.
        equipmentListUi.Setup(
            infos: sortedAndFilteredList.ToArray(),
            inventoryLimit: Main.Model.User.Player.EquipmentInventoryLimit,
            onCellClick: OnEquipmentListCellClicked,
            onCellLongPress: OnEquipmentListCellLongPress,
            equipThumbnailLoadHandler: EquipThumbnailLoadHandler,
            scrollClipSizeFromCenter: scrollClip
        );
    }

    private void SetupHeaderAndFooter()
    {
        var homeCtrl = Main.Pages.HomeCtrl;
        // Back returns to the page named enhance_top; the upper-right button shows the label of
        // the current sort type and opens the sort dialog.
        var headerSetting = HomeCtrl.TitleSetting.Localize("DIC_HEADER_TITLE_SELL_EQUIPMENT");
        homeCtrl.SetupHeaderFooter(showHeader: true, showFooter: true, showBack: true, UNUSE: false,
                                   titleOrNull: headerSetting, backButtonToPage: "enhance_top",
                                   backButtonArgs: null, upperRightArea: HomeCtrl.UpperRightAreaSetting.Button(NameHelper.GetSortLabel(selectedSortType), OnSortButtonClick));
    }

    private void DoSellEquipments()
    {
        // Only Ids are sent to the model; the selection itself is left as it is here and is
        // emptied by the Setup that follows the result dialog.
        var selectedEquipIds = new List<UInt64>();
        for (var cnt = 0; cnt < selectedEquipInventories.Count; cnt++) {
            selectedEquipIds.Add(selectedEquipInventories[cnt].Id());
        }

        // The process overlay covers the request and is deleted in both the success and the
        // failure callback.
        UIDialogProcess.Create(Main.Res);
        Main.Model.User.SellEquipments(selectedEquipIds.ToArray(), (gainItemInfos) => {
            UIDialogProcess.Delete();
            ShowSellEquipmentsResultDialog(gainItemInfos);
        }, (isAppHandleError) => {
            UIDialogProcess.Delete();
            //エラーハンドラで処理をしておらず、共通エラーポップアップの表示が必要な場合
            if (isAppHandleError == false) {
                Main.Error.ShowCommonErrorDialog(null, null);
            }
        });
    }

    private void OnSpreadInventoryButtonClicked()
    {
        // The counts passed in exclude bare-hand entries, matching the list shown. A completed
        // expansion calls Setup, which also clears the current selection.
        UIDialogIncreaseInventoryCount.Show(
            res: Main.Res,
            userModel: Main.Model.User,
            playerCoinCount: Main.Model.User.Player.PurchasedCoin(),
            currentEquipmentInventoryCount: Main.Model.User.GetEquipmentInventoriesWithoutBareHand().Count,
            currentEquipmentInventoryLimit: Main.Model.User.Player.EquipmentInventoryLimit,
            onCompleteCallback: () => {
                //成功時は全体のリフレッシュ
                Setup();
            }
        );
    }

    private void OnSellEquipmentsButtonClicked()
    {
        ShowSellEquipmentsConfirmDialog();
    }

    /// <summary>
    /// 売却の確認ダイアログを表示する
    /// </summary>
    private void ShowSellEquipmentsConfirmDialog()
    {
        // The scan stops at the first item at or above RARITY_TO_ALERT; one such item is enough to
        // show the alert.
        var isHighRarityItemsIncluded = false;
        for (var cnt = 0; cnt < selectedEquipInventories.Count; cnt++) {
            if (selectedEquipInventories[cnt].Rarity >= RARITY_TO_ALERT) {
                isHighRarityItemsIncluded = true;
                break;
            }
        }

        var dialog = Main.Res.CreateDialog(Resources.Load(RES_PATH_SELL_CONFIRM_DIALOG)).GetComponent<UISellEquipmentsConfirmDialog>();
        // afterSellingGold is current gold plus TotalPrice, e.g. 1,000 held and 250 selected shows
        // 1,250; TotalPrice is summed again on each read. Confirming leads to DoSellEquipments.
        dialog.Setup(sellEquipInventories: selectedEquipInventories,
                     totalPrice: TotalPrice,
                     currentGold: Main.Model.User.Player.Gold(),
                     afterSellingGold: Main.Model.User.Player.Gold() + TotalPrice,
                     isHighRarityItemsIncluded: isHighRarityItemsIncluded,
                     onEnterClick: OnSellEquipmentsConfirmOkClicked,
                     equipThumbnailLoadHandler: EquipThumbnailLoadHandler);
    }

    private void OnSellEquipmentsConfirmOkClicked()
    {
        DoSellEquipments();
    }

    /// <summary>
    /// 装備一覧の各セルのタップ時
    /// </summary>
    private void OnEquipmentListCellClicked(UIEquipmentCell clickedCell)
    {
        // Both equip states are read from the model at tap time, not from the cell.
        var isUnitEquipped = Main.Model.User.IsEquipmentBeingUnitEquipped(clickedCell.EquipmentInventory);
        var isOptionalEquipped = Main.Model.User.IsEquipmentBeingOptionalEquipped(clickedCell.EquipmentInventory);

        //装着されていない装備にお気に入りが設定されていた場合は何もしない
        if (!isUnitEquipped && !isOptionalEquipped && clickedCell.EquipmentInventory.IsProtected()) {
            return;
        }

        // Equipped items, protected or not, never enter the selection; a tap offers to detach them
        // instead.
        if (isUnitEquipped || isOptionalEquipped) {
            ShowDetachEquipmentDialog(clickedCell.EquipmentInventory, isUnitEquipped, isOptionalEquipped);
        } else {
            // Membership is decided by Id(): a tap on a selected item removes it, and a tap on any
            // other adds it.
            var index = selectedEquipInventories.FindIndex(d => d.Id() == clickedCell.EquipmentInventory.Id());
            var isAdd = index < 0;

            //売却可能数を超えたら何もしない
            if (isAdd && selectedEquipInventories.Count >= MAX_SELL_COUNT) {
                return;
            }

            if (isAdd) {
                 selectedEquipInventories.Add(clickedCell.EquipmentInventory);
            } else {
                 selectedEquipInventories.RemoveAt(index);
            }

            // Only the tapped cell's badge is refreshed, then the footer total and button state
            // are recomputed from the selection.
            equipmentListUi.UpdateBadge(clickedCell.EquipmentInventory.Id());
            sellEquipmentsUi.UpdateDisplayValue(TotalPrice, IsSellAvailable);
        }
    }

    /// <summary>
    /// 装備一覧の各セルの長押し押下時
    /// </summary>
    private void OnEquipmentListCellLongPress(UIEquipmentCell pressedCell)
    {
        // The description page takes over the screen: onSetupFinished hides both UIs, and onBack
        // shows them again and rebuilds this page's header.
        Main.Pages.EquipmentDescriptionCtrl.Show(pressedCell.EquipmentInventory,
            //お気に入りの状態変更で隠した部分の復帰処理もするためこちらの処理にしておく
            onBack: (changedFavoriteStatus) => {
                sellEquipmentsUi.gameObject.SetActive(true);
                equipmentListUi.gameObject.SetActive(true);

                SetupHeaderAndFooter();

                // Any change of favorite status, in either direction, refreshes the cell from the
                // model and drops the item from the selection if it was there, with its badge and
                // the footer updated to match.
                if (changedFavoriteStatus) {
                    pressedCell.UpdateCell(Main.Model.User.GetEquipmentInventory(pressedCell.EquipmentInventory.Id()));

                    //お気に入り化されたら選択状態でなくする
                    var index = selectedEquipInventories.FindIndex(d => d.Id() == pressedCell.EquipmentInventory.Id());
                    if (index >= 0) {
                        selectedEquipInventories.RemoveAt(index);
                        equipmentListUi.UpdateBadge(pressedCell.EquipmentInventory.Id());
                        sellEquipmentsUi.UpdateDisplayValue(TotalPrice, IsSellAvailable);
                    }
                }
            },
            onSetupFinished: () => {
                sellEquipmentsUi.gameObject.SetActive(false);
                equipmentListUi.gameObject.SetActive(false);
            },
            isEquipped: pressedCell.EquipmentInfo.isUnitEquipped,
            isOptionalEquipped: pressedCell.EquipmentInfo.isOptionalEquipped
        );
    }

    private void OnSortButtonClick()
    {
        var sortDialog = UISortDialog.Create(Main.Res);
        // On OK the sort type and order are written to PlayerPrefs, while the filter bits are kept
        // only in memory; Setup then rebuilds the list and clears the selection.
        sortDialog.SetupEquipment(firstSelectSortType: selectedSortType, firstSortOrder: selectedSortOrder, firstSelectFilterTypeBits: selectedFilterTypeBits, onOkClick: (sortType, sortOrder, filterTypeBits) => {
            //保存して
            PlayerPrefs.SetInt(SORT_TYPE_SAVE_KEY, (int)sortType);
            PlayerPrefs.SetInt(SORT_ORDER_SAVE_KEY, (int)sortOrder);
            PlayerPrefs.Save();

            //再セットアップ
            selectedSortType = sortType;
            selectedSortOrder = sortOrder;
            selectedFilterTypeBits = filterTypeBits;
            Setup();
        });
    }

    private void ShowDetachEquipmentDialog(EquipmentInventory equipmentInventory, bool isUnitEquipped, bool isOptionalEquipped)
    {
        // The equipping unit is looked up only for unit-equipped items; for optional equipment the
        // unit name stays empty.
        var equippingPlayerUnit = isUnitEquipped ? Main.Model.User.GetPlayerUnitEquippingThisInventory(equipmentInventory.Id()) : null;

        var dialog = UIDetachEquipmentDialog.Create(Main.Res);
        dialog.Setup(detachEquipmentInventory: equipmentInventory,
                     elementType: equipmentInventory.ElementType,
                     equippingUnitName: isUnitEquipped ? equippingPlayerUnit.Name : string.Empty,
                     isOptionalEquipment: isOptionalEquipped,
                     onDetachButtonClick: OnDetachButtonClick,
                     equipThumbnailLoadHandler: EquipThumbnailLoadHandler);
    }

    private void OnDetachButtonClick(EquipmentInventory detachEquipmentInventory)
    {
        // Equip state is queried again at click time; optional equipment takes precedence, and
        // anything else goes through the unit path.
        var isOptionalEquipment = Main.Model.User.IsEquipmentBeingOptionalEquipped(detachEquipmentInventory);
        if (isOptionalEquipment) {
            DoDetachOptionalEquipment(detachEquipmentInventory);
        } else {
            DoDetachUnitEquipment(detachEquipmentInventory);
        }
    }

    private void DoDetachOptionalEquipment(EquipmentInventory detachEquipmentInventory)
    {
        UIDialogProcess.Create(Main.Res);
        // On success the cell's equipped flags are cleared only after the player closes the
        // notice; the selection is not touched, so a later tap can select the item.
        Main.Model.User.RemoveOptionalEquipments(
            removeInventoryIds: new[] { detachEquipmentInventory.Id() },
            //成功
            onCompleteCallback: delegate {
                UIDialogProcess.Delete();
                var dialog = UIDialog.Create(Main.Res, UIDialog.DialogType.Single);
                dialog.Setup(title: Localization.Get("DIC_COMMON_DIALOG_TITLE_CHECK"),
                             message: Localization.Get("DIC_EQUIPMENT_DETACHED_DIALOG_MESSAGE"),
                             callback: (buttonType) => {
                    equipmentListUi.UpdateEquippedState(detachEquipmentInventory.Id(), false, false);
                });
            },
            //エラー
            onFailCallback: (isAppHandleError) => {
                UIDialogProcess.Delete();
                //エラーハンドラで処理をしておらず、共通エラーポップアップの表示が必要な場合
                if (isAppHandleError == false) {
                    Main.Error.ShowCommonErrorDialog(null, null);
                }
            });
    }

    private void DoDetachUnitEquipment(EquipmentInventory detachEquipmentInventory)
    {
        // The new unit equipment list is taken from the model before the request and sent as a
        // single-entry array.
        var equipmentList = Main.Model.User.GetUpdatedEquipmentList(detachEquipmentInventory);

        UIDialogProcess.Create(Main.Res);
        Main.Model.User.UpdatePlayerUnitEquipments(
            equipmentLists: new[] { equipmentList },
            //成功
            onCompleteCallback: delegate {
                UIDialogProcess.Delete();
                var dialog = UIDialog.Create(Main.Res, UIDialog.DialogType.Single);
                dialog.Setup(title: Localization.Get("DIC_COMMON_DIALOG_TITLE_CHECK"),
                             message: Localization.Get("DIC_EQUIPMENT_DETACHED_DIALOG_MESSAGE"),
                             callback: (buttonType) => {
                    // Same notice-then-refresh flow as the optional path.
                    equipmentListUi.UpdateEquippedState(detachEquipmentInventory.Id(), false, false);

                });
            },
            //エラー
            onFailCallback: (isAppHandleError) => {
                UIDialogProcess.Delete();
                //エラーハンドラで処理をしておらず、共通エラーポップアップの表示が必要な場合
                if (isAppHandleError == false) {
                    Main.Error.ShowCommonErrorDialog(null, null);
                }
            });
    }

    private void ShowSellEquipmentsResultDialog(SellEquipmentsGainItemInfo[] gainItemInfos)
    {
        // The sell sound plays whether or not anything was gained.
        AudioPlayer.GetInstance().PlaySE(SeType.SeSellButton);

        // Gained items get the scrolling result dialog; a null or empty array falls through to the
        // plain notice below.
        if (gainItemInfos != null && gainItemInfos.Length > 0) {
            // This overlay stays until the result table finishes repositioning and calls
            // finishCallback; OK then runs Setup to rebuild the list.
            UIDialogProcess.Create(Main.Res);
            var dialog = Main.Res.CreateDialog(Resources.Load(RES_PATH_SELL_RESULT_DIALOG)).GetComponent<UISellEquipmentsResultDialog>();
            dialog.Setup(gainItemInfos: gainItemInfos,
                         onOkClick: delegate { Setup(); },
                         loadThumbnailTexture: ItemThumbnailLoadHandler,
                         finishCallback: delegate {
                             UIDialogProcess.Delete();
                         });
            return;
        }

        // Both branches end in Setup once the player dismisses the dialog.
        var dialog2 = UIDialog.Create(Main.Res, UIDialog.DialogType.Single);
        dialog2.SetButtonLabelL(UIDialog.ButtonType.Positive, "DIC_COMMON_BUTTON_OK_EN");
        dialog2.Setup(
             title: Localization.Get("DIC_EQUIPMENT_SALE_DIALOG_TITLE"),
             message: Localization.Get("DIC_EQUIPMENT_SALE_RESULT_DIALOG_NO_ITEMS_MESSAGE"),
            //ボタンが1つしかないので不要だが
            callback: (_) => {
                //売却可能な装備は0なので最初に戻す
                Setup();
            }
        );
    }
}
