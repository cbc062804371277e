/*
 * Drives the optional-equipment panel, showing one equipment type at a time. Setup is the entry
 * point: it stores the owner's callbacks, highlights the current type's tab and rebuilds the cell
 * grid from that type's slot list. It also enables or dims the enter and remove-all buttons and
 * shows the party total power. Tab and button clicks only forward to the stored callbacks, so the
 * owner redraws the panel by calling Setup again.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class UIOptionalEquipment : MonoBehaviour
{
	[SerializeField] UIButton enterButton;
	[SerializeField] UILabel enterButtonLabel;
	[SerializeField] UIButton removeAllButton;
	[SerializeField] UILabel removeAllButtonLabel;
	[SerializeField] UIButton[] tabs;
	[SerializeField] UIEquipmentCell baseEquipCell;
	[SerializeField] GameObject baseLockedCell;
	[SerializeField] UITable grid;
	[SerializeField] UIScrollView scrollView;
	[SerializeField] GameObject selectedTab;
	[SerializeField] UISprite weaponIcon, armorIcon, accessoryIcon;
	[SerializeField] UILabel totatlStatus;

	const string SIDE_TAB_SPRITE_NAME = "party_tab_select";
	const string CENTER_TAB_SPRITE_NAME = "party_tab_select_center";
	/// <summary>
	/// The grid shows at least this many cells; slots beyond the current list are filled with
	/// locked placeholders.
	/// </summary>
	const int MAX_CELL_COUNT = 50;

	const string WEAPON_ICON_DEFAULT = "party_icon_weapon";
	const string WEAPON_ICON_SELECTED = "party_icon_weapon_select";
	const string ARMOR_ICON_DEFAULT = "party_icon_armor";
	const string ARMOR_ICON_SELECTED = "party_icon_armor_select";
	const string ACCESSORY_ICON_DEFAULT = "party_icon_accessory";
	const string ACCESSORY_ICON_SELECTED = "party_icon_accessory_select";

	const float DISABLED_TEXT_ALPHA = 0.6f;

	Action<Equipments.EquipmentType> onChangeTab;
	Action onEnterClick;
	Action onRemoveAllClick;
	/// <summary>
	/// Every cell from the last rebuild, equipment and locked alike, so the next rebuild can
	/// destroy them all.
	/// </summary>
	List<GameObject> cells = new List<GameObject>();

	public void Setup(List<EquipmentInventory> tempOptionalWeaponInventories, List<EquipmentInventory> tempOptionalArmorInventories, List<EquipmentInventory> tempOptionalAccessoryInventories, Equipments.EquipmentType currentEquipType, ulong partyTotalPower, bool isEnterAvailable, Action<Equipments.EquipmentType> onChangeTab, Action onEnterClick, Action onRemoveAllClick, Action<UIEquipmentCell> onCellClick, Action<UIEquipmentCell> onCellLongPress, Action<ulong, Action<ulong, Texture2D>> loadTextureHandler)
	{
		this.onChangeTab = onChangeTab;
		this.onEnterClick = onEnterClick;
		this.onRemoveAllClick = onRemoveAllClick;

		ChangeTab(currentEquipType);
		CreateCells(tempOptionalWeaponInventories, tempOptionalArmorInventories, tempOptionalAccessoryInventories, currentEquipType, onCellClick, onCellLongPress, loadTextureHandler);

		ToggleButtonStatus(enterButton, enterButtonLabel, isEnterAvailable);
		// Remove-all is enabled when any of the three lists, not only the one shown, holds at
		// least one non-null entry. Empty lists, or lists holding only nulls, leave it dimmed.
		var isRemoveAvailable = tempOptionalWeaponInventories.FindIndex(d => d != null) >= 0 ||
			tempOptionalArmorInventories.FindIndex(d => d != null) >= 0 ||
			tempOptionalAccessoryInventories.FindIndex(d => d != null) >= 0;
		ToggleButtonStatus(removeAllButton, removeAllButtonLabel, isRemoveAvailable);

		SetPartyTotalPower(partyTotalPower);
	}

	/// <summary>
	/// The callback is invoked without a null check, so Setup must have run first.
	/// </summary>
	public void OnEnterClick()
	{
		onEnterClick();
	}

	public void OnRemoveAllClick()
	{
		onRemoveAllClick();
	}

	/// <summary>
	/// Only reports the requested type; the tab highlight and cells change when the owner calls
	/// Setup again.
	/// </summary>
	public void OnWeaponTabClick()
	{
		onChangeTab(Equipments.EquipmentType.Weapon);
	}

	public void OnArmorTabClick()
	{
		onChangeTab(Equipments.EquipmentType.Armor);
	}

	public void OnAccessoryTabClick()
	{
		onChangeTab(Equipments.EquipmentType.Accessory);
	}

	void CreateCells(List<EquipmentInventory> tempOptionalWeaponInventories, List<EquipmentInventory> tempOptionalArmorInventories, List<EquipmentInventory> tempOptionalAccessoryInventories, Equipments.EquipmentType equipmentType, Action<UIEquipmentCell> onCellClick, Action<UIEquipmentCell> onCellLongPress, Action<ulong, Action<ulong, Texture2D>> loadTextureHandler)
	{
		CleanupCells();

		List<EquipmentInventory> inventories = null;
		switch (equipmentType)
		{
			case Equipments.EquipmentType.Weapon:
				inventories = tempOptionalWeaponInventories;
				break;
			case Equipments.EquipmentType.Armor:
				inventories = tempOptionalArmorInventories;
				break;
			case Equipments.EquipmentType.Accessory:
				inventories = tempOptionalAccessoryInventories;
				break;
		}

		for (int i = 0; i < inventories.Count; i++)
		{
			var cell = U.Instantiate(baseEquipCell.gameObject, grid.transform).GetComponent<UIEquipmentCell>();
			cells.Add(cell.gameObject);
			cell.gameObject.SetActive(true);

			// A null entry is an empty slot and gets a blank cell for the type, which responds to
			// click but not to long press. A filled slot shows its level label and takes both.
			if (inventories[i] != null)
			{
				cell.SetupNormalCell(inventories[i], loadTextureHandler);
				cell.ShowLabel(Localization.Format("DIC_COMMON_STATUS_LEVEL_FORMAT1", inventories[i].Level()));
				cell.onClick = onCellClick;
				cell.onLongPress = onCellLongPress;
			}
			else
			{
				cell.SetupBlankCell(equipmentType);
				cell.onClick = onCellClick;
			}
		}

		CreateLockedCells();

		// Asks the table to lay out the new cells; once it has, the scroll view position is reset
		// to fit the new content.
		grid.repositionNow = true;
		grid.onReposition = () => scrollView.ResetPosition();
	}

	void CreateLockedCells()
	{
		// Locked cells pad the grid up to MAX_CELL_COUNT. With 12 slots, 50 - 12 = 38 locked cells
		// are added; at 50 or more slots, Max clamps the count to zero.
		var lockedCount = Mathf.Max(MAX_CELL_COUNT - cells.Count, 0);
		for (int i = 0; i < lockedCount; i++)
		{
			var cell = U.Instantiate(baseLockedCell.gameObject, grid.transform);
			cells.Add(cell);
			cell.gameObject.SetActive(true);
		}
	}

	void CleanupCells()
	{
		baseEquipCell.gameObject.SetActive(false);
		baseLockedCell.gameObject.SetActive(false);

		for (int i = 0; i < cells.Count; i++)
		{
			// Unity's Destroy takes effect only at the end of the frame, so detaching first
			// removes the old cell from the grid's children before the new layout runs.
			cells[i].transform.parent = null;
			Destroy(cells[i]);
		}
		cells.Clear();
	}

	void ChangeTab(Equipments.EquipmentType equipmentType)
	{
		switch (equipmentType)
		{
			case Equipments.EquipmentType.Weapon:
				// Weapon and accessory share the side tab sprite and differ only in selectedTab's
				// rotation, while armor uses the center sprite. Each case marks only its own icon
				// as selected.
				selectedTab.transform.localRotation = new Quaternion(0f, 0f, 0f, 0f);
				selectedTab.GetComponent<UISprite>().spriteName = SIDE_TAB_SPRITE_NAME;
				weaponIcon.spriteName = WEAPON_ICON_SELECTED;
				armorIcon.spriteName = ARMOR_ICON_DEFAULT;
				accessoryIcon.spriteName = ACCESSORY_ICON_DEFAULT;
				break;

			case Equipments.EquipmentType.Armor:
				selectedTab.transform.localRotation = new Quaternion(0f, 0f, 0f, 0f);
				selectedTab.GetComponent<UISprite>().spriteName = CENTER_TAB_SPRITE_NAME;
				weaponIcon.spriteName = WEAPON_ICON_DEFAULT;
				armorIcon.spriteName = ARMOR_ICON_SELECTED;
				accessoryIcon.spriteName = ACCESSORY_ICON_DEFAULT;
				break;

			case Equipments.EquipmentType.Accessory:
				selectedTab.transform.localRotation = new Quaternion(0f, 180f, 0f, 0f);
				selectedTab.GetComponent<UISprite>().spriteName = SIDE_TAB_SPRITE_NAME;
				weaponIcon.spriteName = WEAPON_ICON_DEFAULT;
				armorIcon.spriteName = ARMOR_ICON_DEFAULT;
				accessoryIcon.spriteName = ACCESSORY_ICON_SELECTED;
				break;
		}
	}

	void SetPartyTotalPower(ulong partyTotalPower)
	{
		totatlStatus.text = U.PartyTotalPowerLabelText(partyTotalPower);
	}

	void ToggleButtonStatus(UIButton button, UILabel label, bool enable)
	{
		// Disabling the UIButton component stops it responding to input. SetState with true
		// applies the normal or disabled look immediately, and a disabled button's label is dimmed
		// to DISABLED_TEXT_ALPHA.
		if (enable)
		{
			button.enabled = true;
			button.SetState(UIButtonColor.State.Normal, true);
			label.alpha = 1f;
		}
		else
		{
			button.enabled = false;
			button.SetState(UIButtonColor.State.Disabled, true);
			label.alpha = DISABLED_TEXT_ALPHA;
		}
	}
}
