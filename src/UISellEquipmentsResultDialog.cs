/*
 * Result dialog listing items gained from a sale, one cell per entry cloned from a hidden
 * template. Android back is ignored, so OK is the only way out; it runs the stored callback and
 * then destroys the dialog.
 */
using System;
using UnityEngine;

public class UISellEquipmentsResultDialog : UIDialogBase
{
    [SerializeField]
    private UICommonItemCell itemBaseCell;

    [SerializeField]
    private UIScrollView itemsScroll;
    [SerializeField]
    private UITable itemsTable;

    private Action onOkClick;

    public void Setup(SellEquipmentsGainItemInfo[] gainItemInfos, Action onOkClick, Action<UInt64, Action<UInt64, Texture2D>> loadThumbnailTexture, Action finishCallback)
    {
        this.onOkClick = onOkClick;
        SetupItemCells(gainItemInfos, loadThumbnailTexture, finishCallback);
    }

    public void OnOkClick()
    {
        onOkClick();
        Destroy(gameObject);
    }

    protected override void OnAndroidBackClick()
    {
    }

    private void SetupItemCells(SellEquipmentsGainItemInfo[] gainItemInfos, Action<UInt64, Action<UInt64, Texture2D>> loadThumbnailTexture, Action finishCallback)
    {
        itemBaseCell.gameObject.SetActive(false);

        foreach (var gainItemInfo in gainItemInfos) {
            CreateCell(gainItemInfo, loadThumbnailTexture);
        }

        itemsTable.repositionNow = true;
        itemsTable.onReposition = delegate {
            // finishCallback runs once the table has laid out the cells, before the scroll view is
            // reset to its start.
            finishCallback();
            itemsScroll.ResetPosition();
        };
    }

    private void CreateCell(SellEquipmentsGainItemInfo gainItemInfo, Action<UInt64, Action<UInt64, Texture2D>> loadThumbnailTexture)
    {
        var cell = U.Instantiate(itemBaseCell.gameObject, itemsTable.transform).GetComponent<UICommonItemCell>();

        // The cell is activated right away, but its picture, name and count are filled only when
        // the thumbnail loader answers with a texture.
        loadThumbnailTexture(gainItemInfo.itemId, (itemID, texture) => {
            cell.Setup(texture: texture,
                       name: gainItemInfo.itemName,
                       countText: Localization.Format("DIC_COUNT_FORMAT1", gainItemInfo.gainCount),
                       isLost: false,
                       badge: null);

        });

        cell.gameObject.SetActive(true);
    }
}
