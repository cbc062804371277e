/*
 * Shows the evolved item's thumbnail and a localized result message; OK runs the stored callback
 * and then destroys the dialog.
 */
using System;
using UnityEngine;

public class UIItemEvolutionResultDialog : UIDialogBase
{
    [SerializeField]
    private UITexture evolvedItemThumbnail;
    [SerializeField]
    private UILabel messageLabel;

    private Action onOkClick;

    public void Setup(ulong evolvedItemId, string evolvedItemName, Action onOkClick, Action<ulong, Action<ulong, Texture2D>> loadThumbnailTexture)
    {
        this.onOkClick = onOkClick;

        loadThumbnailTexture(evolvedItemId, (itemId, texture) => evolvedItemThumbnail.mainTexture = texture);
        messageLabel.text = Localization.Format("DIC_ITEM_EVOLUTION_RESULT_DIALOG_MESSAGE_FORMAT1", evolvedItemName);
    }

    public void OnOkClick()
    {
        onOkClick();
        Destroy(gameObject);
    }

    /// <summary>
    /// The Android back key does nothing here, so the dialog closes only through OK.
    /// </summary>
    protected override void OnAndroidBackClick()
    {

    }
}
