/*
 * Modal dialog that shows one present's title, description and a thumbnail picked by the present's
 * concrete PresentInfo subtype, with either a single OK button or OK and Cancel. Create
 * instantiates the prefab through ResMng, and Setup must then be called to store the callbacks and
 * fill in the content. Each button destroys the dialog before running its callback.
 */
using System;
using UnityEngine;

public class UIPresentGetDetailsDialog : UIDialogBase
{
    const string RES_PATH = "PagePresentBoxList/UIPresentGetDetailsDialog";

    [SerializeField]
    UILabel titleLabel;
    [SerializeField]
    UILabel presentTitleLabel;
    [SerializeField]
    UILabel presentDescriptionLabel;

    [SerializeField]
    Transform thumbnailPlaceholder;
    [SerializeField]
    UICharacterCell charaBaseCell;
    [SerializeField]
    UIEquipmentCell equipBaseCell;
    [SerializeField]
    UICommonItemCell itemThumbnail;
    [SerializeField]
    UISprite iconSprite;

    /// <summary>
    /// Created lazily from the base cells the first time SetActiveThumbnail runs, then reused.
    /// </summary>
    UICharacterCell charaCell;
    UIEquipmentCell equipCell;

    [SerializeField]
    GameObject singleButtonFrame;
    [SerializeField]
    GameObject doubleButtonFrame;

    /// <summary>
    /// Null means no callback. A null onCancel also selects the single-button layout.
    /// </summary>
    Action onOk;
    Action onCancel;

    bool ShowSingleButtonFrame
    {
        set
        {
            singleButtonFrame.SetActive(value);
            doubleButtonFrame.SetActive(!value);
        }
    }

    public static UIPresentGetDetailsDialog Create(ResMng res)
    {
        var prefab = Resources.Load(RES_PATH);
        return res.CreateDialog(prefab).GetComponent<UIPresentGetDetailsDialog>();
    }

    public void Setup(PresentInfo presentDetails, PresentThumbnailTexturesLoader presentThumbnailTexturesLoader, Action onOk = null, Action onCancel = null)
    {
        this.onOk = onOk;
        this.onCancel = onCancel;
        // Example: Setup(info, loader, ok) leaves onCancel null, so only the single-button frame
        // is active. Passing any cancel action, even an empty one, shows the two-button frame.
        this.ShowSingleButtonFrame = this.onCancel == null;

        SetupPresentDetails(presentDetails, presentThumbnailTexturesLoader);
    }

    public void OnEnterClick()
    {
        // The dialog is destroyed before the callback runs, so the callback does not need to close
        // it.
        Destroy(gameObject);
        if (onOk != null) {
            onOk();
        }
    }

    public void OnCancelClick()
    {
        Destroy(gameObject);
        if (onCancel != null) {
            onCancel();
        }
    }

    void SetupPresentDetails(PresentInfo presentInfo, PresentThumbnailTexturesLoader presentThumbnailTexturesLoader)
    {
        var loader = presentThumbnailTexturesLoader;

        titleLabel.text = presentInfo.Title;
        presentDescriptionLabel.text = presentInfo.Description;

        // The casts are tested in order and the first non-null one decides the layout; any other
        // subtype throws ArgumentException.
        var asCharacterPresent = presentInfo as CharacterPresentInfo;
        var asEquipmentPresent = presentInfo as EquipmentPresentInfo;
        var asItemPresent = presentInfo as ItemPresentInfo;
        var asEtcPresent = presentInfo as EtcPresentInfo;
        var asChatStampPresent = presentInfo as ChatStampPresentInfo;
        if (asCharacterPresent != null) {
            SetActiveThumbnail(ThumbnailType.characterThumbnail);

            presentTitleLabel.text = asCharacterPresent.Character.Name();

            charaCell.Setup(
                asCharacterPresent.Character.Id(),
                asCharacterPresent.ElementType,
                asCharacterPresent.Rarity,
                loader.LoadCharacterThumbnailTexture
            );
        } else if (asEquipmentPresent != null) {
            SetActiveThumbnail(ThumbnailType.equipmentThumbnail);

            presentTitleLabel.text = asEquipmentPresent.Equipment.Name();

            equipCell.SetupNormalCell(
                asEquipmentPresent.Equipment.Id(),
                asEquipmentPresent.Equipment.Rarity(),
                asEquipmentPresent.Equipment.GetElementType(),
                loader.LoadEquipmentThumbnailTexture
            );
        } else if (asItemPresent != null) {
            SetActiveThumbnail(ThumbnailType.itemThumbnail);

            // Item and chat-stamp presents put their name into the item cell's label instead and
            // leave presentTitleLabel unchanged.
            var itemName = asItemPresent.Item.Name();
            loader.LoadItemThumbnailTexture(
                asItemPresent.Item.Id(),
                (itemId, texture) => {
                    // The texture loads asynchronously, so the Unity null check skips setup if the
                    // dialog was destroyed first.
                    if (itemThumbnail) {
                        itemThumbnail.Setup(
                            texture,
                            itemName + Localization.Format("DIC_COUNT_FORMAT1", asItemPresent.Amount),
                            null, false, null
                        );
                    }
                }
            );
        } else if (asEtcPresent != null) {
            SetActiveThumbnail(ThumbnailType.etcThumbnail);

            presentTitleLabel.text = asEtcPresent.PresentName + Localization.Format("DIC_COUNT_FORMAT1", asEtcPresent.Amount);
            iconSprite.spriteName = asEtcPresent.IconSpriteName;
        } else if (asChatStampPresent != null) {
            // Chat stamps reuse the item thumbnail cell but show only the category name, with no
            // amount.
            SetActiveThumbnail(ThumbnailType.itemThumbnail);
            var chatStampCategoryName = asChatStampPresent.StampCategory.Name();

            loader.LoadChatStampThumbnailTexture(
                asChatStampPresent.StampCategory.Id(),
                (chatStampCategoryId, texture) => {
                    if (itemThumbnail) {
                        itemThumbnail.Setup(
                            texture,
                            chatStampCategoryName,
                            null, false, null
                        );
                    }
                }
            );
        } else {
            throw new ArgumentException("想定外の presentInfo が来た!");
        }
    }

    void SetActiveThumbnail(ThumbnailType celltype)
    {
        // On the first call both cells are instantiated under thumbnailPlaceholder, even when the
        // present needs neither, and only the matching one is then activated.
        charaCell = charaCell ?? U.Instantiate(charaBaseCell.gameObject, thumbnailPlaceholder).GetComponent<UICharacterCell>();
        charaCell.gameObject.SetActive(ThumbnailType.characterThumbnail == celltype);

        equipCell = equipCell ?? U.Instantiate(equipBaseCell.gameObject, thumbnailPlaceholder).GetComponent<UIEquipmentCell>();
        equipCell.gameObject.SetActive(ThumbnailType.equipmentThumbnail == celltype);

        itemThumbnail.gameObject.SetActive(ThumbnailType.itemThumbnail == celltype);

        iconSprite.gameObject.SetActive(ThumbnailType.etcThumbnail == celltype);
    }

    protected override void OnAndroidBackClick()
    {
        // The back key cancels only two-button dialogs; a single-button dialog ignores it.
        if (onCancel != null) {
            OnCancelClick();
        }
    }
}
