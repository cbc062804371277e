/*
 * Confirmation dialog listing the items about to be sold with their levels, plus the count, total
 * price, gold before and after, and an alert line shown only when high-rarity items are included.
 * Setup must run first; OK calls the stored callback and then destroys the dialog, while cancel
 * and Android back only destroy it.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

public class UISellEquipmentsConfirmDialog : UIDialogBase
{
    [SerializeField]
    private UIScrollView itemsScroll;

    [SerializeField]
    private UITable itemsTable;
    [SerializeField]
    private UIEquipmentCell baseCell;

    [SerializeField]
    private UILabel messageLabel;
    [SerializeField]
    private UILabel totalPriceLabel;
    [SerializeField]
    private UILabel currentGoldLabel;
    [SerializeField]
    private UILabel afterSellingGoldLabel;
    [SerializeField]
    private UILabel alertLabel;

    private Action onEnterClick;

    public void Setup(List<EquipmentInventory> sellEquipInventories,
                      UInt64 totalPrice,
                      UInt64 currentGold,
                      UInt64 afterSellingGold,
                      bool isHighRarityItemsIncluded,
                      Action onEnterClick,
                      Action<UInt64, Action<UInt64, Texture2D>> equipThumbnailLoadHandler)
    {
        this.onEnterClick = onEnterClick;

        SetupItemCells(sellEquipInventories, equipThumbnailLoadHandler);

        // The message counts list entries, so it matches the number of cells created above.
        messageLabel.text = Localization.Format("DIC_EQUIPMENT_SALE_CONFIRM_DIALOG_MESSAGE_FORMAT1", sellEquipInventories.Count);
        totalPriceLabel.text = totalPrice.ToString();
        currentGoldLabel.text = Localization.Format("DIC_COMMA_FORMAT1", currentGold);
        afterSellingGoldLabel.text = Localization.Format("DIC_COMMA_FORMAT1", afterSellingGold);
        alertLabel.gameObject.SetActive(isHighRarityItemsIncluded);
    }

    public void OnEnterClick()
    {
        onEnterClick();
        Destroy(gameObject);
    }

    public void OnCancelClick()
    {
        Destroy(gameObject);
    }

    protected override void OnAndroidBackClick()
    {
        Destroy(gameObject);
    }

    private void SetupItemCells(List<EquipmentInventory> sellEquipInventories, Action<UInt64, Action<UInt64, Texture2D>> equipThumbnailLoadHandler)
    {
        for (var cnt = 0; cnt < sellEquipInventories.Count; cnt++) {
            var cell = U.Instantiate(baseCell.gameObject, itemsTable.transform).GetComponent<UIEquipmentCell>();
            cell.gameObject.SetActive(true);
            cell.SetupNormalCell(sellEquipInventories[cnt], equipThumbnailLoadHandler);
            cell.ShowLabel(Localization.Format("DIC_COMMON_STATUS_LEVEL_FORMAT1", sellEquipInventories[cnt].Level()));
        }

        // Reposition is requested once all cells exist, and when it finishes the scroll view is
        // reset to its start so the first items are visible.
        itemsTable.repositionNow = true;
        itemsTable.onReposition = delegate {
            itemsScroll.ResetPosition();
        };
    }
}
