/*
 * Footer of the sell page showing the selected total and the sell button. Setup stores the two
 * button callbacks, sizes the button backing and starts the total at 0, and UpdateDisplayValue is
 * called again after every selection change. The public click methods only forward to the stored
 * callbacks.
 */
using System;
using UnityEngine;

public class UIPageSellEquipments : MonoBehaviour
{
    private const float DISABLED_TEXT_ALPHA = 0.6f;

    [SerializeField]
    private UILabel totalPriceLabel;

    [SerializeField]
    private UISprite buttonsBackSprite;

    [SerializeField]
    private UIButton sellButton;

    [SerializeField]
    private UILabel sellButtonLabel;

    private Action onSpreadInventoryButtonClicked;
    private Action onSellEquipmentsButtonClicked;
    public void Setup(bool isSellAvailable, int buttonsBackSpriteWidth, Action onSpreadInventoryButtonClicked, Action onSellEquipmentsButtonClicked)
    {
        this.onSpreadInventoryButtonClicked = onSpreadInventoryButtonClicked;
        this.onSellEquipmentsButtonClicked = onSellEquipmentsButtonClicked;
        // Width is divided by the local x scale so the drawn width matches the footer width given;
        // e.g. 720 at scale 0.5 becomes 1440.
        buttonsBackSprite.width = (int)(buttonsBackSpriteWidth / transform.localScale.x);
        UpdateDisplayValue(0, isSellAvailable);
    }


    public void OnSpreadInventoryButtonClicked()
    {
        onSpreadInventoryButtonClicked();
    }

    public void OnSellEquipmentsButtonClicked()
    {
        onSellEquipmentsButtonClicked();
    }

    public void UpdateDisplayValue(UInt64 totalPrice, bool isSellAvailable)
    {
        totalPriceLabel.text = Localization.Format("DIC_COMMA_FORMAT1", totalPrice);
        SetupSellButton(isSellAvailable);
    }

    /// <summary>
    /// Disabling the component blocks clicks, the Disabled state changes the button's look and the
    /// label drops to 0.6 alpha; the enabled branch restores all three.
    /// </summary>
    private void SetupSellButton(bool isSellAvailable)
    {
        if (isSellAvailable) {
            sellButton.enabled = true;
            sellButton.SetState(UIButtonColor.State.Normal, true);
            sellButtonLabel.alpha = 1.0f;
        }

        else {
            sellButton.enabled = false;
            sellButton.SetState(UIButtonColor.State.Disabled, true);
            sellButtonLabel.alpha = DISABLED_TEXT_ALPHA;
        }
    }
}
