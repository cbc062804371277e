/*
 * Shows one selectable enhancement item on the enhance page, with a thumbnail, its name, the
 * inventory count, the chosen spend count, and plus and minus buttons. Setup and
 * UpdateSpendCountAndButtonState take their values from an item info. The plus and minus buttons
 * change the local count and report the cell and direction to the owner's callback.
 * UIPageCharacterEnhance.UpdateItemCells can later overwrite the count and button states from
 * fresh infos.
 */
using System;
using UnityEngine;

public class UICharacterEnhanceItemCell : MonoBehaviour
{
    private const float DISABLED_BUTTON_ALPHA = 0.6f;

    [SerializeField] private UITexture itemThumbnail;
    [SerializeField] private UILabel itemName;
    [SerializeField] private UILabel spendCountLabel;
    [SerializeField] private UILabel inventoryCountLabel;
    [SerializeField] private UILabel itemDescription;
    [SerializeField] private UIButton plusButton;
    [SerializeField] private UIButton minusButton;
    [SerializeField] private UISprite plusButtonSprite;
    [SerializeField] private UISprite minusButtonSprite;

    /// <summary>
    /// The owner's handler; the bool is true for plus and false for minus.
    /// </summary>
    private Action<UICharacterEnhanceItemCell, bool> onItemsCellClick;
    private ulong itemId;
    /// <summary>
    /// Count shown in spendCountLabel; set from info, stepped by the buttons, or zeroed by
    /// ClearSpendCount.
    /// </summary>
    private ulong spendCount;

    // Properties
    public ulong ItemId { get { return itemId; } }
    public ulong SpendCount { get { return spendCount; } }

    // Methods
    public void Setup(CharacterEnhanceSpendItemInfo info,
                      Action<UICharacterEnhanceItemCell, bool> onItemsCellClick,
                      Action<ulong, Action<ulong, Texture2D>> loadThumbnailTexture)
    {
        this.onItemsCellClick = onItemsCellClick;
        itemId = info.id;

        // Data
        loadThumbnailTexture(info.id, (id, texture) => {
            // The thumbnail may arrive after the cell is destroyed; Unity's == reports destroyed
            // objects as null, so the texture is dropped instead of touching a dead widget.
            if (this == null) {
                return;
            }
            itemThumbnail.mainTexture = texture;
        });
        itemName.text = info.itemName;
        inventoryCountLabel.text = Localization.Format("DIC_COUNT_FORMAT1", info.inventoryCount);
        itemDescription.text = info.ItemDescription;
        UpdateSpendCountAndButtonState(info);
    }

    public void OnPlusButtonClick()
    {
        // Updates the label right away, before the owner's handler runs, so the new count shows
        // without a full refresh.
        ++spendCount;
        spendCountLabel.text = spendCount.ToString();
        onItemsCellClick(this, true);
    }

    public void OnMinusButtonClick()
    {
        --spendCount;
        spendCountLabel.text = spendCount.ToString();
        onItemsCellClick(this, false);
    }

    public void UpdateSpendCountAndButtonState(CharacterEnhanceSpendItemInfo info)
    {
        // Replaces the local count with the info's value, discarding any button-stepped count.
        spendCount = info.requiredOrSpendCount;
        spendCountLabel.text = info.requiredOrSpendCount.ToString();
        SetButtonState(info.IsPlusAvailable, plusButton, plusButtonSprite);
        SetButtonState(info.IsMinusAvailable, minusButton, minusButtonSprite);
    }

    public void ClearSpendCount()
    {
        // Resets only the stored count; the label and button states keep their values until the
        // next UpdateSpendCountAndButtonState.
        spendCount = 0;
    }

    // Privates
    private void SetButtonState(bool isAvailable, UIButton button, UISprite buttonSprite)
    {
        // Only the button component is toggled; the sprite is dimmed to 0.6 alpha when disabled
        // and restored to 1 when enabled.
        if (isAvailable) {
            button.enabled = true;
            button.SetState(UIButtonColor.State.Normal, true);
            buttonSprite.alpha = 1f;
        } else {
            button.enabled = false;
            button.SetState(UIButtonColor.State.Disabled, true);
            buttonSprite.alpha = DISABLED_BUTTON_ALPHA;
        }
    }
}
