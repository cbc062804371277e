/*
 * Shows one item row with a thumbnail, its name and a two-part count fraction, used by the enhance
 * confirm dialog. Setup picks which count goes on top, colors the top part by whether the
 * inventory covers the required count, aligns the labels, and loads the thumbnail asynchronously.
 */
using System;

using UnityEngine;

public class UIEnhanceSpendItemCell : MonoBehaviour
{
    [SerializeField] private UITexture itemThumbnail;
    [SerializeField] private UILabel itemName;
    [SerializeField] private LabelTrimAligner labelAligner;
    [SerializeField] private UILabel enhanceItemSpendCountNumerator;
    [SerializeField] private UILabel enhanceItemSpendCountDenominator;

    public void Setup(EnhanceSpendItemInfo info, bool isInventoryCountNumerator, Action<ulong, Action<ulong, Texture2D>> loadThumbnailTexture)
    {
        itemName.text = info.itemName;
        // The flag swaps the fraction. For example, with inventory 3 and required 5, false gives 5
        // over 3, and true gives 3 over 5.
        var numerator = isInventoryCountNumerator ? info.inventoryCount : info.requiredOrSpendCount;
        var denominator = isInventoryCountNumerator ? info.requiredOrSpendCount : info.inventoryCount;
        // The red format is used whenever the inventory is short, whichever count is on top; equal
        // counts use the blue, outlined style.
        if (info.inventoryCount < info.requiredOrSpendCount) {
            enhanceItemSpendCountNumerator.text = Localization.Format("DIC_FRACTION_NUMERATOR_RED_SEPARATE_FORMAT1", numerator);
            enhanceItemSpendCountNumerator.effectStyle = UILabel.Effect.None;
        } else {
            enhanceItemSpendCountNumerator.text = Localization.Format("DIC_FRACTION_NUMERATOR_BLUE_SEPARATE_FORMAT1", numerator);
            enhanceItemSpendCountNumerator.effectStyle = UILabel.Effect.Outline;
        }
        enhanceItemSpendCountDenominator.text = Localization.Format("DIC_FRACTION_DENOMINATOR_SEPARATE_FORMAT1", denominator);
        labelAligner.TrimAlign(UIWidget.Pivot.Center, null);
        loadThumbnailTexture(info.id, (itemId, texture) => {
            // Skips the texture when the cell has been destroyed before loading finished, since
            // Unity's == treats destroyed objects as null.
            if (this == null) {
                return;
            }
            itemThumbnail.mainTexture = texture;
        });
    }
}
