/*
 * Shows one equipped item with its skills and asks whether to detach it; Create instantiates the
 * dialog prefab through ResMng, and Setup must run before any button is used. Setup clones the
 * cell template into the placeholder, fills each of the five skill rows or hides it when the
 * equipment lacks that skill, then repositions the table so hidden rows leave no gap. The message
 * wording depends on whether the item is optional equipment or held by a unit. Detach passes the
 * stored inventory to the callback and closes; cancel and Android back only close.
 */
using System;
using UnityEngine;

public class UIDetachEquipmentDialog : UIDialogBase
{
    private const string RES_PATH = "PageSellEquipments/UIDetachEquipmentDialog";

    [SerializeField]
    private GameObject baseEquipCell;
    [SerializeField]
    private Transform equipCellPlaceholder;
    [SerializeField]
    private UITable skillsTable;

    [SerializeField]
    private GameObject activeSkill1Root;
    [SerializeField]
    private GameObject activeSkill2Root;
    [SerializeField]
    private GameObject attackSkillRoot;
    [SerializeField]
    private GameObject passiveSkill1Root;
    [SerializeField]
    private GameObject passiveSkill2Root;
    [SerializeField]
    private UILabel activeSkill1Name;
    [SerializeField]
    private UILabel activeSkill1Level;
    [SerializeField]
    private UILabel activeSkill2Name;
    [SerializeField]
    private UILabel activeSkill2Level;
    [SerializeField]
    private UILabel attackSkillName;
    [SerializeField]
    private UILabel attackSkillLevel;
    [SerializeField]
    private UILabel passiveSkill1Name;
    [SerializeField]
    private UILabel passiveSkill1Level;
    [SerializeField]
    private UILabel passiveSkill2Name;
    [SerializeField]
    private UILabel passiveSkill2Level;

    [SerializeField]
    private UILabel message;

    private EquipmentInventory detachEquipmentInventory;
    private Action<EquipmentInventory> onDetachButtonClick;

    public static UIDetachEquipmentDialog Create(ResMng res)
    {
        var obj = Resources.Load(RES_PATH);
        return res.CreateDialog(obj).GetComponent<UIDetachEquipmentDialog>();
    }

    public void Setup(EquipmentInventory detachEquipmentInventory, ElementType elementType, string equippingUnitName, bool isOptionalEquipment, Action<EquipmentInventory> onDetachButtonClick, Action<ulong, Action<ulong, Texture2D>> equipThumbnailLoadHandler)
    {
        this.detachEquipmentInventory = detachEquipmentInventory;
        this.onDetachButtonClick = onDetachButtonClick;

        // The template cell is cloned into the placeholder and activated, and the item level is
        // shown as its label.
        var equipCell = U.Instantiate(baseEquipCell, equipCellPlaceholder).GetComponent<UIEquipmentCell>();
        equipCell.gameObject.SetActive(true);
        equipCell.SetupNormalCell(detachEquipmentInventory, equipThumbnailLoadHandler);
        equipCell.ShowLabel(Localization.Format("DIC_COMMON_STATUS_LEVEL_FORMAT1", detachEquipmentInventory.Level()));

        // Each skill slot follows the same rule: a null skill hides its whole row, otherwise the
        // name comes from the equipment and the level from the inventory.
        if (detachEquipmentInventory.Equipment.ActiveSkill1 != null) {
            activeSkill1Name.text = detachEquipmentInventory.Equipment.ActiveSkill1.Name();
            activeSkill1Level.text = Localization.Format("DIC_COMMON_STATUS_LEVEL_FORMAT1", detachEquipmentInventory.ActiveSkill1Level());
        }
        else {
            activeSkill1Root.SetActive(false);
        }

        if (detachEquipmentInventory.Equipment.ActiveSkill2 != null) {
            activeSkill2Name.text = detachEquipmentInventory.Equipment.ActiveSkill2.Name();
            activeSkill2Level.text = Localization.Format("DIC_COMMON_STATUS_LEVEL_FORMAT1", detachEquipmentInventory.ActiveSkill2Level());
        }
        else {
            activeSkill2Root.SetActive(false);
        }

        if (detachEquipmentInventory.Equipment.AttackSkill != null) {
            attackSkillName.text = detachEquipmentInventory.Equipment.AttackSkill.Name();
            attackSkillLevel.text = Localization.Format("DIC_COMMON_STATUS_LEVEL_FORMAT1", detachEquipmentInventory.AttackSkillLevel());
        }
        else {
            attackSkillRoot.SetActive(false);
        }

        if (detachEquipmentInventory.Equipment.PassiveSkill1 != null) {
            passiveSkill1Name.text = detachEquipmentInventory.Equipment.PassiveSkill1.Name();
            passiveSkill1Level.text = Localization.Format("DIC_COMMON_STATUS_LEVEL_FORMAT1", detachEquipmentInventory.PassiveSkill1Level());
        }
        else {
            passiveSkill1Root.SetActive(false);
        }

        if (detachEquipmentInventory.Equipment.PassiveSkill2 != null) {
            passiveSkill2Name.text = detachEquipmentInventory.Equipment.PassiveSkill2.Name();
            passiveSkill2Level.text = Localization.Format("DIC_COMMON_STATUS_LEVEL_FORMAT1", detachEquipmentInventory.PassiveSkill2Level());
        }
        else {
            passiveSkill2Root.SetActive(false);
        }

        skillsTable.Reposition();

        // Optional equipment uses a one-argument format with the item name; unit equipment also
        // inserts equippingUnitName. The name is built with the attack skill level as its
        // argument.
        message.text = isOptionalEquipment
            ? Localization.Format("DIC_EQUIPMENT_DETACH_DIALOG_OPTIONAL_EQUIP_MESSAGE_FORMAT1", detachEquipmentInventory.Equipment.Name(detachEquipmentInventory.AttackSkillLevel()))
            : Localization.Format("DIC_EQUIPMENT_DETACH_DIALOG_UNIT_EQUIP_MESSAGE_FORMAT2", detachEquipmentInventory.Equipment.Name(detachEquipmentInventory.AttackSkillLevel()), equippingUnitName);
    }

    public void OnDetachButtonClick()
    {
        // The callback runs before the dialog destroys itself.
        onDetachButtonClick(detachEquipmentInventory);
        Destroy(gameObject);
    }

    public void OnCancelButtonClick()
    {
        Destroy(gameObject);
    }

    protected override void OnAndroidBackClick()
    {
        Destroy(gameObject);
    }
}
