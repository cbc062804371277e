/*
 * Renders one equipment slot in a list. It resets every child widget, then shows either a filled
 * cell (thumbnail, rarity frame and background, element icon, rarity stars, favorite mark) or a
 * blank placeholder for an equipment type. Clicks and long presses go to callbacks supplied by the
 * caller. Both Setup overloads feed their setting into SetupNormalCell, which calls Init first;
 * Init clears the callbacks, so they and the equipped, badge, remove and mask overlays must be
 * applied after it. The thumbnail loader's reply is matched against the current equipment id, and
 * several overlays share the gray mask, so the last call to set it wins.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Implements ICellSetup for both setting types, so UIListCellBase can drive the cell with either
/// one.
/// </summary>
public class UIEquipmentCell : MonoBehaviour, ICellSetup<UIEquipmentCell.SettingForEquipmentInfo>, ICellSetup<UIEquipmentCell.SettingForEquipments>
{
    private const string BLANK_WEAPON_SPRITE = "common_blank_default_weapon";
    private const string BLANK_ARMOR_SPRITE = "common_blank_default_armor";
    private const string BLANK_ACCESSORY_SPRITE = "common_blank_default_accessories";
    private const string BLANK_BG_SPRITE = "common_blank_default";
    private const string COMMON_BADGE_SPRITE = "common_badge";
    private const string COMMON_BADGE_CHECK_SPRITE = "common_badge_check";

    [SerializeField] private UIButton button;
    [SerializeField] private UITexture thumbnail;
    [SerializeField] private UILabel label;
    [SerializeField] private GameObject badge;
    [SerializeField] private UISprite badgeSprite;
    [SerializeField] private UILabel badgeLabel;
    [SerializeField] private UISprite unitEquippedSprite;
    [SerializeField] private UISprite optionalEquippedSprite;
    [SerializeField] private UISprite favoritedSprite;
    [SerializeField] private UITable rarityStarsTable;
    [SerializeField] private GameObject rarityStarBase;
    [SerializeField] private UISprite frameSprite;
    [SerializeField] private UISprite bgSprite;
    [SerializeField] private UISprite elementSprite;
    [SerializeField] private UISprite selectedFrameSprite;
    [SerializeField] private LongPress longPress;
    [SerializeField] private UILabel removeLabel;
    [SerializeField] private UISprite blankEquipSprite;

    private EquipmentInventory equipmentInventory;
    private ulong equipmentId;
    private ElementType element;
    private EquipmentInfo equipmentInfo;
    /// <summary>
    /// Pool of stars cloned from rarityStarBase; it only grows, and SetRarityStars toggles which
    /// stars show.
    /// </summary>
    private List<GameObject> rarityStars = new List<GameObject>();

    /// <summary>
    /// Set from the setting objects on each Setup and cleared by Init; OnClick and OnLongPress
    /// raise them with this cell.
    /// </summary>
    public System.Action<UIEquipmentCell> onClick;
    public System.Action<UIEquipmentCell> onLongPress;

    public EquipmentInventory EquipmentInventory { get { return equipmentInventory; } }
    public EquipmentInfo EquipmentInfo { get { return equipmentInfo; } }
    public ulong EquipmentId { get { return equipmentId; } }
    public ElementType Element { get { return element; } }
    /// <summary>
    /// EquipType is set only by SetupBlankCell, and Init resets it to the enum's zero value; Init
    /// is the only code here that writes EquipNumber.
    /// </summary>
    public Equipments.EquipmentType EquipType { get; set; }
    public ulong EquipNumber { get; set; }

    public void Setup (SettingForEquipmentInfo setting)
    {
        // A null setting or info hides the cell. UIListCellBase passes default values to cells
        // beyond its settings list, so spare cells vanish this way.
        if (setting == null || setting.Info == null) {
            gameObject.SetActive (false);
            return;
        }
        gameObject.SetActive (true);
        // Must run first: it calls Init, which clears callbacks and overlays, and it rebuilds
        // equipmentInfo, which SetEquipped and SetOptionalEquipped then write into.
        SetupNormalCell (setting.Info.equipmentInventory, setting.LoadThumbnailTexture);
        onClick = setting.OnCellClick;
        onLongPress = setting.OnCellLongPress;
        ShowLabel (setting.Info.labelText);
        SetEquipped (setting.Info.isUnitEquipped);
        SetOptionalEquipped (setting.Info.isOptionalEquipped);
        // Optionally equipped items show the remove label and other items show the count badge. A
        // badgeNumber of 0 hides the badge; 3 shows "3" on the plain badge sprite and grays the
        // cell.
        if (setting.Info.isOptionalEquipped) {
            ShowRemove (setting.Info.isRemove);
        } else {
            ShowBadge (setting.Info.badgeNumber != 0, setting.Info.badgeNumber.ToString ());
        }

		// Evolution lists override the mask set by the badge or remove call above: items not at
		// the evolutionary level are grayed, and the rest show in full color even with a badge
		// visible.
		if (setting.Info is EquipmentEvolutionListInfo) {
			var evolutionInfo = (EquipmentEvolutionListInfo)setting.Info;
			ShowMask(!evolutionInfo.IsEvolutionaryLevel);
		}
	}

	public void Setup (SettingForEquipments setting)
    {
        if (setting == null || setting.Equipment == null) {
            gameObject.SetActive (false);
            return;
        }
        gameObject.SetActive (true);
        // No inventory is attached here, so EquipmentInventory stays null and the favorite mark
        // uses its false default.
        SetupNormalCell (setting.Equipment.Id(), setting.Equipment.Rarity(), setting.Equipment.GetElementType(1), setting.LoadThumbnailTexture);
        onClick = setting.OnCellClick;
        onLongPress = setting.OnCellLongPress;
        // An empty label also hides the rarity stars table, and ShowRemove(false) clears the gray
        // mask.
        ShowLabel (string.Empty);
        SetEquipped (false);
        SetOptionalEquipped (false);
        ShowRemove (false);
    }

    public void SetupNormalCell (EquipmentInventory equipmentInventory, Action<ulong, Action<ulong, Texture2D>> loadThumbnailTexture)
    {
        // Delegates the visuals, then restores the inventory reference and rebuilds equipmentInfo
        // from it, because the other overload leaves both without an inventory.
        SetupNormalCell (equipmentInventory.EquipmentId (), equipmentInventory.Rarity, equipmentInventory.ElementType, loadThumbnailTexture, equipmentInventory.IsProtected ());
        this.equipmentInventory = equipmentInventory;
        this.equipmentInfo = new EquipmentInfo (equipmentInventory, string.Empty, false, false);
    } 

    /// <summary>
    /// Refreshes only the inventory reference and the favorite marker, without a full rebuild;
    /// equipmentInfo keeps what it held.
    /// </summary>
    public void UpdateCell (EquipmentInventory equipmentInventory)
    {
        this.equipmentInventory = equipmentInventory;
        favoritedSprite.gameObject.SetActive (equipmentInventory.IsProtected ());
    }

    public void SetupNormalCell (ulong equipmentId, ulong rarity, ElementType elementType, Action<ulong, Action<ulong, Texture2D>> loadThumbnailTexture, bool isFavorited = false)
    {
        // Init hides everything and zeroes ids and callbacks, so only the widgets switched on
        // below are visible afterwards.
        Init ();
        this.equipmentInventory = null;
        // This reads the field, which was just nulled, and not the parameter, so the new info
        // holds no inventory until the inventory overload rebuilds it.
        this.equipmentInfo = new EquipmentInfo (equipmentInventory, string.Empty, false, false);
        this.equipmentId = equipmentId;
        this.element = elementType;
        thumbnail.gameObject.SetActive (true);
        frameSprite.gameObject.SetActive (true);
        elementSprite.gameObject.SetActive (true);
        favoritedSprite.gameObject.SetActive (isFavorited);
        frameSprite.SetSpriteIfExist (NameHelper.GetEquipmentThumbnailFrameSpriteName (rarity));
        bgSprite.SetSpriteIfExist (NameHelper.GetEquipmentThumbnailBackgroundSpriteName (rarity));
        elementSprite.SetSpriteIfExist (NameHelper.GetElementSpriteName (elementType));
        SetRarityStars (rarity);

        // With no loader, the thumbnail's texture is left as it was.
        if (loadThumbnailTexture != null) {
            loadThumbnailTexture (equipmentId, (passedEquipmentId, texture) => {
                // The loader may answer after the cell is destroyed or reused. Unity's overloaded
                // null check catches destruction, and the id check drops stale replies: a cell set
                // to id 5 and then reused for id 9 ignores the texture for 5.
                if (this == null) {
                    return;
                }
                if (this.equipmentId == passedEquipmentId) {
                    SetThumbnailTexture (texture);
                }
            });
        }

    }

    public void SetupBlankCell (Equipments.EquipmentType equipType)
    {
        // Init leaves equipmentInfo, element and the thumbnail texture untouched, so those still
        // hold the previous equipment's values.
        Init ();
        EquipType = equipType;
        blankEquipSprite.gameObject.SetActive (true);
        bgSprite.SetSpriteIfExist (BLANK_BG_SPRITE);
        // Any type other than these three leaves the blank sprite with whatever sprite name it
        // already had.
        switch (equipType) {
            case Equipments.EquipmentType.Weapon:
                blankEquipSprite.SetSpriteIfExist (BLANK_WEAPON_SPRITE);
                break;
            case Equipments.EquipmentType.Armor:
                blankEquipSprite.SetSpriteIfExist (BLANK_ARMOR_SPRITE);
                break;
            case Equipments.EquipmentType.Accessory:
                blankEquipSprite.SetSpriteIfExist (BLANK_ACCESSORY_SPRITE);
                break;
        }
    }

    public void SetThumbnailTexture (Texture2D texture)
    {
        thumbnail.mainTexture = texture;
    }

    public void ShowBadge (bool show, string badgeString = "")
    {
        badge.SetActive (show);
        if (show) {
            badgeLabel.text = badgeString;
            // An empty string shows the check badge and any other text shows the plain badge.
            badgeSprite.spriteName = string.IsNullOrEmpty (badgeString) ? COMMON_BADGE_CHECK_SPRITE : COMMON_BADGE_SPRITE;
        }
        // The badge and the gray mask go together, so hiding the badge also clears any mask set
        // earlier.
        ShowMask (show);
    }

    public void ShowSelectedFrame (bool show)
    {
        selectedFrameSprite.gameObject.SetActive (show);
    }

    public void SetEquipped (bool show)
    {
        unitEquippedSprite.gameObject.SetActive (show);
        // Keeps equipmentInfo in step with the visible marker, so callers reading EquipmentInfo
        // see the state that is shown.
        equipmentInfo.isUnitEquipped = show;
    }

    public void SetOptionalEquipped(bool show)
    {
        optionalEquippedSprite.gameObject.SetActive(show);
        equipmentInfo.isOptionalEquipped = show;
    }

    public void SetFavorited (bool show)
    {
        favoritedSprite.gameObject.SetActive(show);
    }

    public void ShowRarityStars ()
    {
        label.gameObject.SetActive (false);
        rarityStarsTable.gameObject.SetActive (true);
        // Lays out the stars that SetRarityStars activated, now that the table is visible.
        rarityStarsTable.Reposition ();
    }

    public void ShowLabel (string text)
    {
        rarityStarsTable.gameObject.SetActive (false);
        label.gameObject.SetActive (true);
        label.text = text;
    }

    public void ShowRemove (bool show)
    {
        removeLabel.gameObject.SetActive (show);
        ShowMask (show);
    }

    public void ShowMask (bool show)
    {
        // All button state colors get the same tint, so hover or press does not restore white over
        // a masked cell; UpdateColor(true) applies it at once.
        var color = (show ? Color.gray : Color.white);
        thumbnail.color = color;
        frameSprite.color = color;
        elementSprite.color = color;
        bgSprite.color = color;
        button.defaultColor = color;
        button.hover = color;
        button.pressed = color;
        button.disabledColor = color;
        button.UpdateColor(true);
    }

    void Awake ()
    {
        // Adds a LongPress component if none exists and routes its hold event to OnLongPress.
        var lp = gameObject.AddOrGetComponent<LongPress>();
        lp.SetActionHoldPress (OnLongPress);
    }

    /// <summary>
    /// Neutral state shared by normal and blank setups: optional widgets hidden, badge and mask
    /// off, ids and callbacks cleared.
    /// </summary>
    void Init ()
    {
        thumbnail.gameObject.SetActive (false);
        frameSprite.gameObject.SetActive (false);
        elementSprite.gameObject.SetActive (false);
        label.gameObject.SetActive (false);
        rarityStarsTable.gameObject.SetActive (false);
        rarityStarBase.SetActive (false);
        unitEquippedSprite.gameObject.SetActive (false);
        optionalEquippedSprite.gameObject.SetActive (false);
        favoritedSprite.gameObject.SetActive (false);
        selectedFrameSprite.gameObject.SetActive (false);
        removeLabel.gameObject.SetActive (false);
        blankEquipSprite.gameObject.SetActive (false);
        ShowBadge (false);
        ShowMask (false);
        equipmentInventory = null;
        equipmentId = 0;
        EquipType = (Equipments.EquipmentType)0;
        EquipNumber = 0;
        onClick = null;
        onLongPress = null;
    }

    void SetRarityStars (ulong rarity)
    {
        // Creates only the stars still missing, then shows the first rarity of them. With 5 pooled
        // stars and rarity 3, none are created, stars 0 to 2 show and 3 and 4 hide; rarity 0 hides
        // all.
        for (var i = rarityStars.Count; i < (int)rarity; i++) {
            var go = U.Instantiate (rarityStarBase, rarityStarsTable.transform);
            rarityStars.Add (go);
        }
        for (var i = 0; i < rarityStars.Count; i++) {
            rarityStars [i].SetActive (i < (int)rarity);
        }
        rarityStarsTable.Reposition ();
    }

    /// <summary>
    /// Receives NGUI's OnClick message for this object.
    /// </summary>
    void OnClick ()
    {
        if (onClick != null) {
            onClick (this);
        }
    }

    void OnLongPress ()
    {
        if (onLongPress != null) {
            onLongPress (this);
        }
    }

    /// <summary>
    /// Immutable bundle of the info to show, plus the callbacks and thumbnail loader to wire into
    /// the cell.
    /// </summary>
    public class SettingForEquipmentInfo
    {
        public SettingForEquipmentInfo (EquipmentInfo info, Action<UIEquipmentCell> onCellClick, Action<UIEquipmentCell> onCellLongPress, Action<ulong, Action<ulong, Texture2D>> loadThumbnailTexture)
        {
            Info = info;
            OnCellClick = onCellClick;
            OnCellLongPress = onCellLongPress;
            LoadThumbnailTexture = loadThumbnailTexture;
        }

        public EquipmentInfo Info { get; private set; }

        public Action<UIEquipmentCell> OnCellClick { get; private set; }

        public Action<UIEquipmentCell> OnCellLongPress { get; private set; }

        public Action<ulong, Action<ulong, Texture2D>> LoadThumbnailTexture { get; private set; }
    }

    public class SettingForEquipments
    {
        public SettingForEquipments (Equipments equipment, Action<UIEquipmentCell> onCellClick, Action<UIEquipmentCell> onCellLongPress, Action<ulong, Action<ulong, Texture2D>> loadThumbnailTexture)
        {
            Equipment = equipment;
            OnCellClick = onCellClick;
            OnCellLongPress = onCellLongPress;
            LoadThumbnailTexture = loadThumbnailTexture;
        }

        public Equipments Equipment { get; private set; }

        public Action<UIEquipmentCell> OnCellClick { get; private set; }

        public Action<UIEquipmentCell> OnCellLongPress { get; private set; }

        public Action<ulong, Action<ulong, Texture2D>> LoadThumbnailTexture { get; private set; }
    }
}
