/*
 * A confirmation dialog for an item evolution. Setup stores the evolved item id and the confirm
 * callback, requests the thumbnail, and builds one localized line per spent source item plus a
 * final line naming the result. Confirm passes the stored id to the callback and then destroys the
 * dialog; cancel and the Android back key only destroy it.
 */
using System;
using UnityEngine;
using System.Text;

public class UIItemEvolutionConfirmDialog : UIDialogBase
{
    [SerializeField]
    private UITexture evolvedItemThumbnail;
    [SerializeField]
    private UILabel messageLabel;

    private UInt64 evolvedItemId;
    private Action<ulong> onEvolutionClick;

    public void Setup(
        ulong[] sourceItemIds, 
        string[] sourceItemNames, 
        ulong[] spendItemCounts,
        ulong evolvedItemId, 
        string evolvedItemName, 
        Action<ulong> onEvolutionClick, 
        Action<ulong, Action<ulong, Texture2D>> loadThumbnailTexture)
    {
        this.evolvedItemId = evolvedItemId;
        this.onEvolutionClick = onEvolutionClick;

        // The texture is assigned whenever the loader calls back, which may happen after Setup
        // returns.
        loadThumbnailTexture(evolvedItemId, (itemId, texture) => evolvedItemThumbnail.mainTexture = texture);

        var message = new StringBuilder();
        // The loop runs over sourceItemNames, so spendItemCounts needs at least as many entries.
        for (int i = 0;  i < sourceItemNames.Length; i++)
        {
            message.Append(Localization.Format(
                "DIC_ITEM_EVOLUTION_CONFIRM_DIALOG_MESSAGE_1_FORMAT2", sourceItemNames[i], spendItemCounts[i]));
        }
        message.Append(Localization.Format(
            "DIC_ITEM_EVOLUTION_CONFIRM_DIALOG_MESSAGE_2_FORMAT1", evolvedItemName));

        messageLabel.text = message.ToString();
    }

    public void OnEvolutionClick()
    {
        onEvolutionClick(evolvedItemId);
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
}
