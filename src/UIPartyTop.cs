/*
 * Fills the party top view with the selected unit's details: rarity stars, name, special skill and
 * its level, a character thumbnail, and equipment cells for main weapon, sub weapon, armor and
 * each accessory slot. Setup stores the three button callbacks and then calls SetStatus. SetStatus
 * rebuilds the stars on every call, but creates the thumbnail and each equipment cell only on
 * first use and reuses them afterwards. SetupCurrentEquipCell looks up a slot's placeholder and
 * cached cell, configures it as a filled or blank cell, and writes it back to that slot's field.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIPartyTop : MonoBehaviour {
    [SerializeField] private UILabel unitName;
    [SerializeField] private UISprite rarityStar;
    [SerializeField] private UITable rarityStarParent;

    [SerializeField] private UILabel specialSkillLabel;
    [SerializeField] private UILabel specialSkillLevelLabel;
    [SerializeField] private UICharacterCell charaThumbnailBaseCell;
    [SerializeField] private Transform charaThumbnailPlaceholder;

    [SerializeField] private UIEquipmentCell baseEquipCell;
    [SerializeField] private Transform mainWeaponPlaceholder;
    [SerializeField] private Transform subWeaponPlaceholder;
    [SerializeField] private Transform armorPlaceholder;
    /// <summary>
    /// One placeholder per accessory slot. Its count also sets how many accessory inventories are
    /// read and the size of acceThumbnails.
    /// </summary>
    [SerializeField] private List<Transform> accePlaceholders;

    [SerializeField] private UIButton optionalEquipmentButton;
    [SerializeField] private UILabel optionalEquipmentLabel;
    [SerializeField] private UILabel optionalEquipmentLockLabel;

    private Action onPartyButtonClick;
    private Action onCharactersButtonClick;
    private Action onOptionalEquipmentButtonClick;
    private List<GameObject> rarityStars = new List<GameObject>();
    private UICharacterCell charaThumbnail;
    private UIEquipmentCell weaponThumbnail;
    private UIEquipmentCell subWeaponThumbnail;
    private UIEquipmentCell armorThumbnail;
    /// <summary>
    /// Created lazily in SetupCurrentEquipCell and indexed by accessory number minus one.
    /// </summary>
    private UIEquipmentCell[] acceThumbnails;

    public UIWidget OptionalEquipmentButtonWidget {
        get { return optionalEquipmentButton.GetComponent<UIWidget>(); }
    }

    public bool IsEnableOptionalEquipmentButton {
        // Write-only. Disabling shows the lock label, disables the button and tints the label with
        // the button's disabled color; enabling reverses all three.
        set {
            optionalEquipmentLockLabel.gameObject.SetActive(!value);
            optionalEquipmentButton.isEnabled = value;
            optionalEquipmentLabel.color = (value) ? optionalEquipmentButton.defaultColor : optionalEquipmentButton.disabledColor;
        }
    }

    public void Setup(List<UnitInfo> partyUnitInfos, int selectedUnitIndex, System.Action onPartyButtonClick, System.Action onCharactersButtonClick,
        System.Action onOptionalEquipmentButtonClick, System.Action<UICharacterCell> onCharaLongPress,
        System.Action<UInt64, System.Action<UInt64, Texture2D>> charaThumbnailLoadHandler, System.Action<UIEquipmentCell> onEquipCellClick,
        System.Action<UIEquipmentCell> onEquipCellLongPress, System.Action<UInt64, System.Action<UInt64, Texture2D>> equipThumbnailLoadHandler) {
        this.onPartyButtonClick = onPartyButtonClick;
        this.onCharactersButtonClick = onCharactersButtonClick;
        this.onOptionalEquipmentButtonClick = onOptionalEquipmentButtonClick;
        // selectedUnitIndex must be a valid index into partyUnitInfos; only that unit is shown.
        SetStatus(partyUnitInfos[selectedUnitIndex], onCharaLongPress, charaThumbnailLoadHandler, onEquipCellClick, onEquipCellLongPress, equipThumbnailLoadHandler);
    }

    public void OnPartyButtonClick() {
        onPartyButtonClick();
    }

    public void OnCharactersButtonClick() {
        onCharactersButtonClick();
    }

    public void OnOptionalEquipmentButtonClick() {
        // This callback may be null, in which case the click is ignored.
        if (onOptionalEquipmentButtonClick != null) {
            onOptionalEquipmentButtonClick();
        }
    }

    private void SetStatus(UnitInfo info, System.Action<UICharacterCell> onCharaLongPress, System.Action<UInt64, System.Action<UInt64, Texture2D>> charaThumbnailLoadHandler,
        System.Action<UIEquipmentCell> onEquipCellClick, System.Action<UIEquipmentCell> onEquipCellLongPress, 
        System.Action<UInt64, System.Action<UInt64, Texture2D>> equipThumbnailLoadHandler) {
        // レアリティ表示セット
        CleanRarityStars();
        // The loop starts at 1, so rarity 1 adds no stars and rarity 4 adds three. Stars from the
        // previous unit were removed just before.
        for (UInt64 i = 1; i < info.unit.Rarity(); ++i) {
            var o = U.Instantiate(rarityStar.gameObject, rarityStarParent.transform);
            rarityStars.Add(o);
        }
        // Lays out the newly added stars in the table right away.
        rarityStarParent.Reposition();

        unitName.text = info.unit.Name;
        specialSkillLevelLabel.text = Localization.Format("DIC_LEVEL_FRACTION_FORMAT2", info.unit.SpecialSkillLevel(), info.unit.CharacterParameter.SpecialSkillMaxLevel());
        // The label is empty when the unit has no special skill.
        specialSkillLabel.text = (info.unit.SpecialSkill != null) ? info.unit.SpecialSkill.Name() : string.Empty;

        // 装備
        // 武器
        SetupCurrentEquipCell(Equipments.EquipmentType.Weapon, onEquipCellClick, onEquipCellLongPress, equipThumbnailLoadHandler, info.mainWeaponInventory, 1);
        // Weapons use slot number 1 for main and 2 for sub; SetupCurrentEquipCell picks the
        // placeholder and cached cell by that number.
        SetupCurrentEquipCell(Equipments.EquipmentType.Weapon, onEquipCellClick, onEquipCellLongPress, equipThumbnailLoadHandler, info.subWeaponInventory, 2);
        // 防具
        SetupCurrentEquipCell(Equipments.EquipmentType.Armor, onEquipCellClick, onEquipCellLongPress, equipThumbnailLoadHandler, info.armorInventory, 1);
        // アクセ
        for (var n = 0; n < accePlaceholders.Count; ++n) {
            // Accessory numbers are 1-based, so index n becomes number n + 1 and maps back to
            // acceThumbnails[n]. accessoryInventories needs an entry for each placeholder.
            SetupCurrentEquipCell(Equipments.EquipmentType.Accessory, onEquipCellClick, onEquipCellLongPress, equipThumbnailLoadHandler, info.accessoryInventories[n], (UInt64)(n + 1));
        }

        // The thumbnail is created once and reused; later calls only set it up again with the new
        // unit.
        if (charaThumbnail == null) {
            charaThumbnail = U.Instantiate(charaThumbnailBaseCell.gameObject, charaThumbnailPlaceholder).GetComponent<UICharacterCell>();
            charaThumbnail.gameObject.SetActive(true);
        }

        charaThumbnail.Setup(info, charaThumbnailLoadHandler);
        charaThumbnail.onLongPress = onCharaLongPress;
        charaThumbnail.ShowLabel(Localization.Format("DIC_COMMON_STATUS_LEVEL_FORMAT1", info.unit.Level()));
    }

    private void SetupCurrentEquipCell(Equipments.EquipmentType equipType, System.Action<UIEquipmentCell> onEquipCellClick, 
        System.Action<UIEquipmentCell> onEquipCellLongPress, System.Action<UInt64, System.Action<UInt64, Texture2D>> equipThumbnailLoadHandler,  
        EquipmentInventory equipInventory, UInt64 number) {
        // The first switch fetches the placeholder and any cell already made for this slot. The
        // second switch, after setup, stores the cell back, so each slot keeps a single instance
        // across calls.
        Transform placeholder = null;
        UIEquipmentCell cell = null;
        switch (equipType) {
            case Equipments.EquipmentType.Weapon:
                if (number == 1) {
                    placeholder = mainWeaponPlaceholder;
                    cell = weaponThumbnail;
                } else if (number == 2) {
                    placeholder = subWeaponPlaceholder;
                    cell = subWeaponThumbnail;
                }
                break;
            case Equipments.EquipmentType.Armor:
                placeholder = armorPlaceholder;
                cell = armorThumbnail;
                break;
            case Equipments.EquipmentType.Accessory:
                placeholder = accePlaceholders[(int)(number - 1)];
                // Sized from the placeholder list on first accessory use.
                if (acceThumbnails == null) {
                    acceThumbnails = new UIEquipmentCell[accePlaceholders.Count];
                }
                cell = acceThumbnails[(int)(number - 1)];
                break;
        }

        // On a slot's first use, the equipment template is cloned under that slot's placeholder
        // and activated.
        if (cell == null) {
            cell = U.Instantiate(baseEquipCell.gameObject, placeholder).GetComponent<UIEquipmentCell>();
            cell.gameObject.SetActive(true);
        }
        // A null inventory and the bare-hand ID both count as empty and get a blank cell.
        if (equipInventory != null && equipInventory.EquipmentId() != Equipments.BARE_HAND_ID) {
            cell.SetupNormalCell(equipInventory, equipThumbnailLoadHandler);
            cell.EquipType = equipType;
            cell.EquipNumber = number;
            cell.onClick = onEquipCellClick;
            cell.onLongPress = onEquipCellLongPress;
            cell.ShowLabel(Localization.Format("DIC_COMMON_STATUS_LEVEL_FORMAT1", equipInventory.Level()));
        } else {
            // The blank branch sets the slot number and click handler, but not the equip type,
            // long-press handler or level label.
            cell.SetupBlankCell(equipType);
            cell.EquipNumber = number;
            cell.onClick = onEquipCellClick;
        }

        switch (equipType) {
            case Equipments.EquipmentType.Weapon:
                if (number == 1) {
                    weaponThumbnail = cell;
                } else if (number == 2) {
                    subWeaponThumbnail = cell;
                }
                break;
            case Equipments.EquipmentType.Armor:
                armorThumbnail = cell;
                break;
            case Equipments.EquipmentType.Accessory:
                acceThumbnails[(int)(number - 1)] = cell;
                break;
        }
    }

    private void CleanRarityStars() {
        for (var n = 0; n < rarityStars.Count; ++n) {
            // Unparented before Destroy so the star table no longer holds them while the deferred
            // destruction is pending.
            rarityStars[n].transform.SetParent(null, false);
            Destroy(rarityStars[n]);
        }
        rarityStars.Clear();
    }
}
