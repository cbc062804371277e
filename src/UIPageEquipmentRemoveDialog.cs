/*
 * Confirmation dialog that shows thumbnails of the equipment being taken off a unit. Create loads
 * the prefab from Resources and builds the dialog through the resource manager. Setup stores the
 * OK and cancel callbacks, clones one cell per inventory into the grid and writes the description
 * with the unit's name. The buttons and the Android back key forward to the stored callbacks, and
 * each is skipped when null.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 外した後にサムネ表示が残るために、複数表示する
/// </summary>
public class UIPageEquipmentRemoveDialog : UIDialogBase
{

    #region RESOURCE
    private const string RES_PATH_REMOVE_EQUIPMENT = "PageEquipmentRemove/UIPageEquipmentRemoveDialog";
    #endregion

    [SerializeField]
    private UIEquipmentCell equipCellBase;
    [SerializeField]
    private UIGrid iconGrid;
    [SerializeField]
    private UILabel descriptionLabel;

    private Action okHandler;
    private Action cancelHandler;

    public static UIPageEquipmentRemoveDialog Create(ResMng res)
    {
        UnityEngine.Object prefab = Resources.Load (RES_PATH_REMOVE_EQUIPMENT);
        return res.CreateDialog(prefab, false).GetComponent<UIPageEquipmentRemoveDialog>();
    }

    public void Setup(PlayerUnits playerUnit, List<EquipmentInventory> equipInventories, Action okCallback, Action cancelCallback, Action<ulong, Action<ulong, UnityEngine.Texture2D>> equipThumbnailLoadHandler)
    {
        this.okHandler = okCallback;
        this.cancelHandler = cancelCallback;

        // 装備してある装備を並べる
        for (var i = 0; i < equipInventories.Count; i++) {
            var updateEquipCell = U.Instantiate(equipCellBase.gameObject, iconGrid.transform).GetComponent<UIEquipmentCell>();
            // Clones are moved to the grid's layer so they sit on the same layer as the dialog
            // grid.
            updateEquipCell.gameObject.ChangeLayersRecursively(iconGrid.gameObject.layer);
            updateEquipCell.gameObject.SetActive(true);
            updateEquipCell.SetupNormalCell(equipInventories[i], equipThumbnailLoadHandler);
            // Default armor entries get no level label.
            if (!(equipInventories[i] is EquipmentCtrl.DefaultArmorEquipmentInventory)) {
                updateEquipCell.ShowLabel(Localization.Format("DIC_COMMON_STATUS_LEVEL_FORMAT1", equipInventories[i].Level()));
            }
        }
        iconGrid.Reposition();
        descriptionLabel.text = Localization.Format("DIC_EQUIPMENT_REMOVE_DESCRIPTION_FORMAT1", playerUnit.Name);
    }

    #region Events
    public void OnOkButtonClick()
    {
        if (okHandler != null) {
            okHandler();
        }
    }

    /// <summary>
    /// Raises the cancel button click event.
    /// </summary>
    public void OnCancelButtonClick()
    {
        if (cancelHandler != null) {
            cancelHandler();
        }
    }
    #endregion

    /// <summary>
    /// The Android back key acts the same as cancel.
    /// </summary>
    protected override void OnAndroidBackClick()
    {
        OnCancelButtonClick();
    }
}
