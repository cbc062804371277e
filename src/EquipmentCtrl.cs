/*
 * Runs the page where the player swaps the selected unit's weapons, armor and accessories, staging
 * every change locally before anything is sent to the server. Init snapshots the unit's seven
 * slots into preChangeEquip and a working copy, tempAttachedEquip. Each selection goes through
 * UpdateCache, which edits the working copy, records displaced originals in tempDetachedEquip and
 * rebuilds tempChangedUnits for other units that must give up an item. UpdateUi then redraws the
 * list, slot thumbnails, stat comparison and preview character from that staged state. Only the
 * enter button commits, sending the selected unit and every affected unit in one update, and
 * leaving with unsaved changes asks for confirmation.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class EquipmentCtrl : BasePageCtrl {
	/// <summary>
	/// Seven nullable equipment inventory ids, one per slot, where null means the slot is empty.
	/// Slot numbers map as Weapon 1/2 to main and sub weapon, Armor 1/2 to armor and looks armor,
	/// and Accessory 1 to 3 to the three accessories.
	/// </summary>
	public struct UnitEquip {

		public UnitEquip(ulong? mainWeaponId,ulong? subWeaponId,ulong? armorId,ulong? looksArmorId,ulong? acceId_1,ulong? acceId_2,ulong? acceId_3)
		{
			this.mainWeaponId = mainWeaponId;
			this.subWeaponId = subWeaponId;
			this.armorId = armorId;
			this.looksArmorId = looksArmorId;
			this.acceId_1 = acceId_1;
			this.acceId_2 = acceId_2;
			this.acceId_3 = acceId_3;
		}

		/// <summary>
		/// Copies every slot from another value; used to seed the working equipment from the
		/// snapshot.
		/// </summary>
		public UnitEquip(UnitEquip copyUnitEquip)
		{
			this.mainWeaponId = copyUnitEquip.mainWeaponId;
			this.subWeaponId = copyUnitEquip.subWeaponId;
			this.armorId = copyUnitEquip.armorId;
			this.looksArmorId = copyUnitEquip.looksArmorId;
			this.acceId_1 = copyUnitEquip.acceId_1;
			this.acceId_2 = copyUnitEquip.acceId_2;
			this.acceId_3 = copyUnitEquip.acceId_3;
		}

		public ulong? mainWeaponId;
		public ulong? subWeaponId;
		public ulong? armorId;
		public ulong? looksArmorId;
		public ulong? acceId_1;
		public ulong? acceId_2;
		public ulong? acceId_3;

		/// <summary>
		/// True when any of the seven slots holds the id. A null slot compares false against a
		/// ulong under lifted equality, so empty slots never match.
		/// </summary>
		public bool IsEquipped(ulong equipId)
		{
			return (mainWeaponId == equipId || subWeaponId == equipId || armorId == equipId || 
				looksArmorId == equipId || acceId_1 == equipId || acceId_2 == equipId || acceId_3 == equipId);
		}
	}

	/// <summary>
	/// Stands in for the character's own built-in armor in the looks armor slot. Its inventory id
	/// is 0, which is how a looks slot value of 0 is told apart from null (empty) and from real
	/// inventory ids; its equipment id is the character's armor id.
	/// </summary>
	public class DefaultArmorEquipmentInventory : EquipmentInventory {

		public DefaultArmorEquipmentInventory(ulong defaultCharacterArmorId)
		{
			this.SetId (0);
			this.SetEquipmentId(defaultCharacterArmorId);
		}

		/// <summary>
		/// Fixed rarity 0 and an empty element, since the placeholder is not a real inventory item.
		/// </summary>
		public override ulong Rarity 
		{
			get { return 0; }
		}

		public override ElementType ElementType
		{
			get { return global::ElementType.Empty; }
		}

	}
	private const string RES_KEY_UI = "ui_equipment";
	private const string RES_KEY_BG = "bg_equipment";
	private const string SORT_TYPE_SAVE_KEY = "equip_sort_type";
	private const string SORT_ORDER_SAVE_KEY = "equip_sort_order";

	/// <summary>
	/// Local scale applied to the preview character after it is parented under the ui's unit node.
	/// </summary>
	private readonly Vector3 SCALE = Vector3.one * 70;

	private ResMng.Item[] items = null;
	private UIPageEquipment ui;
	private UnitCtrl unitCtrl;
	private UIStatusChange uiStatus;
	private SpineUnit previewUnit;
	private SortType selectedSortType;
	private SortOrder selectedSortOrder;
	private FilterType selectedFilterTypeBits;
	/// <summary>
	/// Other units that currently hold an item staged onto the selected unit, keyed by unit id,
	/// each stored with that item removed; rebuilt from scratch by UpdateTempChangedUnits and sent
	/// along with the selected unit on commit.
	/// </summary>
	private Dictionary<ulong, UnitEquip> tempChangedUnits = new Dictionary<ulong, UnitEquip>();
	/// <summary>
	/// For each slot, the originally equipped id that the staged choice has displaced, or null when
	/// the slot is unchanged; lets the list stop showing a displaced item as equipped.
	/// </summary>
	private UnitEquip tempDetachedEquip;
	/// <summary>
	/// Working copy of the selected unit's slots as the player edits them; everything drawn on the
	/// page comes from this.
	/// </summary>
	private UnitEquip tempAttachedEquip;
	/// <summary>
	/// Slots as read from the model when Init last ran; baseline for IsEquipChanged, for
	/// tempDetachedEquip and for the before side of the stat comparison.
	/// </summary>
	private UnitEquip preChangeEquip;

	/// <summary>
	/// Declares the UI prefab and background the page needs; OnActive either reuses them when
	/// already loaded or loads them first.
	/// </summary>
	private void Awake()
	{
		this.items = new ResMng.Item[]
		{
			new ResMng.Item(RES_KEY_UI, "PageEquipment/UIPageEquipmentRoot"),
			new ResMng.Item(RES_KEY_BG, "Backgrounds/bg_enhance_default"),
		};
		unitCtrl = GetComponent<UnitCtrl>();
		
	}

	/// <summary>
	/// Init runs before any UI work so the staged state and sort settings exist when InitUi reads
	/// them. When the resources are already loaded the existing ui object is re-initialised;
	/// otherwise the ui is created inside the load callback, so setup and PageUnlock happen
	/// asynchronously there.
	/// </summary>
	public override void OnActive(System.Type oldCtrl, IPageEvent pageEvent)
	{
		base.OnActive(oldCtrl, pageEvent);
		
		this.Init();
		this.SetupHeaderAndFooter();
		
		if(Main.Res.ContainsKey(items))
		{
			if (ui)
			{
				this.SetStatus();
				this.InitUi();
				Main.SetBG(RES_KEY_BG);
				Main.PageUnlock(true);
			}
		}
		else
		{
			Main.Res.Load( items, delegate(){
				this.ui = Main.Res.CreateUI(RES_KEY_UI, false).GetComponent<UIPageEquipment>();
				this.SetStatus();
				this.InitUi();
				Main.SetBG(RES_KEY_BG);
				Main.PageUnlock(true);
			});
		}
		
		// These calls run at once, without waiting for the resource load above.
		TapjoyHelper.ShowContentOnlyOnce(TapjoyHelper.PlacementType.HelpEquipmentChange);
		TapjoyHelper.ShowContent(TapjoyHelper.PlacementType.EquipmentChange);
		Main.Model.MissionComplete.CompleteTutorialMission(TutorialMissionType.EquipmentChange);
	}

	/// <summary>
	/// Destroys the preview character and hides, rather than destroys, the ui so the next OnActive
	/// can reuse it.
	/// </summary>
	public override void OnDeactive(System.Type newCtrl)
	{
		base.OnDeactive(newCtrl);
		if(previewUnit)
		{
			Destroy(previewUnit.gameObject);
			previewUnit = null;
		}
		if(ui)
		{
			ui.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Resets all staged state from the model for SelectedUnitId, so that property must be set
	/// before the page activates. Sort type and order come from PlayerPrefs, defaulting to rarity
	/// descending, while the filter is reset to none each time.
	/// </summary>
	private void Init()
	{
		selectedSortType = (SortType)PlayerPrefs.GetInt(SORT_TYPE_SAVE_KEY, (int)SortType.Rarity);
		selectedSortOrder = (SortOrder)PlayerPrefs.GetInt(SORT_ORDER_SAVE_KEY, (int)SortOrder.Descendant);
		selectedFilterTypeBits = FilterType.None;

		this.preChangeEquip = new UnitEquip 
		{
			mainWeaponId = Main.Model.User.GetPlayerUnitEquipmentId(this.SelectedUnitId, Equipments.EquipmentType.Weapon, 1),
			subWeaponId = Main.Model.User.GetPlayerUnitEquipmentId(this.SelectedUnitId, Equipments.EquipmentType.Weapon, 2),
			armorId = Main.Model.User.GetPlayerUnitEquipmentId(this.SelectedUnitId, Equipments.EquipmentType.Armor, 1),
			looksArmorId = Main.Model.User.GetPlayerUnitEquipmentId(this.SelectedUnitId, Equipments.EquipmentType.Armor, 2),
			acceId_1 = Main.Model.User.GetPlayerUnitEquipmentId(this.SelectedUnitId, Equipments.EquipmentType.Accessory, 1),
			acceId_2 = Main.Model.User.GetPlayerUnitEquipmentId(this.SelectedUnitId, Equipments.EquipmentType.Accessory, 2),
			acceId_3 = Main.Model.User.GetPlayerUnitEquipmentId(this.SelectedUnitId, Equipments.EquipmentType.Accessory, 3),
		};

		// Staged slots start equal to the snapshot and nothing is detached, so IsEquipChanged is
		// false right after Init.
		this.tempAttachedEquip = new UnitEquip(this.preChangeEquip);
		this.tempDetachedEquip = new UnitEquip(null, null, null, null, null, null, null);

		this.SetPageChangeListener();
	}

	/// <summary>
	/// Intercepts page navigation. With unsaved changes a select dialog asks first and only the
	/// positive button proceeds; otherwise navigation continues at once. The listener is cleared
	/// before calling change so the navigation it triggers is not intercepted again. The delegate
	/// returns true in both cases, including while the dialog is still open.
	/// </summary>
	private void SetPageChangeListener()
	{
		Main.SetChangePageListener(delegate(Action change){
			if(this.IsEquipChanged())
			{
				UIDialog uiDialog = UIDialog.Create (Main.Res, UIDialog.DialogType.Select);
				uiDialog.Setup(Localization.Get("DIC_EQUIPMENT_CHANGE_DIALOG_TITLE"), 
					Localization.Get("DIC_TRANSITION_CONFIRMATION_DIALOG_MESSAGE"), delegate(UIDialog.ButtonType buttontype) {
					switch(buttontype)
					{
					case UIDialog.ButtonType.Positive:
						Main.SetChangePageListener(null);
						change();
						break;
					}
				});
			}
			else
			{
				Main.SetChangePageListener(null);
				change();
			}
			return true;
		});
	}

	/// <summary>
	/// Fully builds the page from the staged slots: resolves each slot to display info, gives the
	/// ui the list for the selected slot plus all callbacks, then starts the preview and the stat
	/// panel.
	/// </summary>
	private void InitUi()
	{
		this.ui.gameObject.SetActive(true);
		EquipmentInfo mainWeapon = this.GetEquipmentInfo(Main.Model.User.GetEquipmentInventory(tempAttachedEquip.mainWeaponId));
		EquipmentInfo subWeapon = this.GetEquipmentInfo(Main.Model.User.GetEquipmentInventory(tempAttachedEquip.subWeaponId));
		EquipmentInfo armor = this.GetEquipmentInfo(Main.Model.User.GetEquipmentInventory(tempAttachedEquip.armorId));
		// A looks armor id of 0 means the character's default armor, which has no inventory entry,
		// so its info is synthesized; null falls through to the normal lookup.
		EquipmentInfo looksArmor = tempAttachedEquip.looksArmorId == 0 && tempAttachedEquip.looksArmorId != null ? 
			GetDefaultArmorEquipmentInfo() : GetEquipmentInfo(Main.Model.User.GetEquipmentInventory(tempAttachedEquip.looksArmorId));
		EquipmentInfo acce_1 = this.GetEquipmentInfo(Main.Model.User.GetEquipmentInventory(tempAttachedEquip.acceId_1));
		EquipmentInfo acce_2 = this.GetEquipmentInfo(Main.Model.User.GetEquipmentInventory(tempAttachedEquip.acceId_2));
		EquipmentInfo acce_3 = this.GetEquipmentInfo(Main.Model.User.GetEquipmentInventory(tempAttachedEquip.acceId_3));
		List<EquipmentInfo> accessories = new List<EquipmentInfo>() { acce_1, acce_2, acce_3 };
		var mainWeaponCategoryList =
				Main.Model.User.GetPlayerUnit(this.SelectedUnitId).Character.EquippableWeaponCategorys;

		var unit = Main.Model.User.GetPlayerUnit(this.SelectedUnitId);

		this.ui.Init(mainWeapon, subWeapon, armor, looksArmor, accessories, 
			this.selectedSortType, this.SelectedEquipType, this.SelectedEquipNumber,
			this.GetEquipmentListInfos(), this.IsEquipChanged(), 
			OnRemoveButtonClick, OnSelectEquipment, OnEquipCellLongPress, 
			OnSortButtonClick, OnCurrentEquipCellClick, OnSelectEquipmentEnterButtonClick,
			this.EquipThumbnailLoadHandler,
			mainWeaponCategoryList,
			unit.Character.Gender);

		this.SetupCharacter();
		this.SetStatus();
	}

	/// <summary>
	/// Lighter refresh used after each staged edit: rebuilds the list and slot thumbnails in place,
	/// then recreates the preview and recomputes stats from the new staged slots.
	/// </summary>
	private void UpdateUi()
	{
		this.ui.UpdateEquipmentList(this.GetEquipmentListInfos(), this.IsEquipChanged());

		EquipmentInfo mainWeapon = this.GetEquipmentInfo(Main.Model.User.GetEquipmentInventory(tempAttachedEquip.mainWeaponId));
		EquipmentInfo subWeapon = this.GetEquipmentInfo(Main.Model.User.GetEquipmentInventory(tempAttachedEquip.subWeaponId));
		EquipmentInfo armor = this.GetEquipmentInfo(Main.Model.User.GetEquipmentInventory(tempAttachedEquip.armorId));
		EquipmentInfo looksArmor = tempAttachedEquip.looksArmorId == 0 && tempAttachedEquip.looksArmorId != null ? 
			this.GetDefaultArmorEquipmentInfo() : this.GetEquipmentInfo(Main.Model.User.GetEquipmentInventory(tempAttachedEquip.looksArmorId));
		EquipmentInfo acce_1 = this.GetEquipmentInfo(Main.Model.User.GetEquipmentInventory(tempAttachedEquip.acceId_1));
		EquipmentInfo acce_2 = this.GetEquipmentInfo(Main.Model.User.GetEquipmentInventory(tempAttachedEquip.acceId_2));
		EquipmentInfo acce_3 = this.GetEquipmentInfo(Main.Model.User.GetEquipmentInventory(tempAttachedEquip.acceId_3));
		List<EquipmentInfo> accessories = new List<EquipmentInfo>() { acce_1, acce_2, acce_3 };

		this.ui.UpdateCurrentEquipThumbnails(mainWeapon, subWeapon, armor, looksArmor, accessories,
			this.SelectedEquipType, this.SelectedEquipNumber, this.OnCurrentEquipCellClick, this.OnEquipCellLongPress, this.EquipThumbnailLoadHandler);
		this.SetupCharacter();
		this.SetStatus();
	}

	/// <summary>
	/// Commits the staged change. The request carries the selected unit first, then one entry for
	/// each unit in tempChangedUnits, so an item moved from another unit is removed from it in the
	/// same update.
	/// </summary>
	private void UpdateUnitEquipments()
	{
		if(IsEquipChanged())
		{
			List<PlayerUnitsEquipmentsCond.UpdatedEquipmentList> modifiedEquipmentLists = new List<PlayerUnitsEquipmentsCond.UpdatedEquipmentList>();
			PlayerUnitsEquipmentsCond.UpdatedEquipmentList selectUnitEquipmentList = new PlayerUnitsEquipmentsCond.UpdatedEquipmentList ();
			selectUnitEquipmentList.playerUnitId = this.SelectedUnitId;
			selectUnitEquipmentList.weaponId = this.tempAttachedEquip.mainWeaponId;
			selectUnitEquipmentList.subWeaponId = this.tempAttachedEquip.subWeaponId;
			selectUnitEquipmentList.effectualArmorId = this.tempAttachedEquip.armorId;
			selectUnitEquipmentList.appearanceArmorId = this.tempAttachedEquip.looksArmorId;
			// Accessories go as a three-element array in slot order; null entries keep slots
			// empty.
			selectUnitEquipmentList.accessoryIds = new ulong?[] {this.tempAttachedEquip.acceId_1, this.tempAttachedEquip.acceId_2, this.tempAttachedEquip.acceId_3};
			modifiedEquipmentLists.Add (selectUnitEquipmentList);
			
			foreach(var tempChangedUnit in this.tempChangedUnits)
			{
				PlayerUnitsEquipmentsCond.UpdatedEquipmentList unitEquipmentList = new PlayerUnitsEquipmentsCond.UpdatedEquipmentList ();
				unitEquipmentList.playerUnitId = tempChangedUnit.Key;
				unitEquipmentList.weaponId = tempChangedUnit.Value.mainWeaponId;
				unitEquipmentList.subWeaponId = tempChangedUnit.Value.subWeaponId;
				unitEquipmentList.effectualArmorId = tempChangedUnit.Value.armorId;
				unitEquipmentList.appearanceArmorId = tempChangedUnit.Value.looksArmorId;
				unitEquipmentList.accessoryIds = new ulong?[] {tempChangedUnit.Value.acceId_1, tempChangedUnit.Value.acceId_2, tempChangedUnit.Value.acceId_3};
				modifiedEquipmentLists.Add (unitEquipmentList);
			}

			// A process dialog blocks input until one of the callbacks below deletes it.
			UIDialogProcess.Create(Main.Res);

			Main.Model.User.UpdatePlayerUnitEquipments(modifiedEquipmentLists.ToArray(), 
			delegate(){
				UIDialogProcess.Delete();
				Init();
				Main.Pages.HomeCtrl.DestroyPartyUnits();
				Main.ChangePage<PartyCtrl>(null, true);
			}, 
			delegate(bool isAppHandleError){
				UIDialogProcess.Delete();
				if(!isAppHandleError)
				{
					UIDialog uiDialog = UIDialog.Create(Main.Res, UIDialog.DialogType.Single);
					uiDialog.Setup(Localization.Get("DIC_EQUIPMENT_CHANGE_DIALOG_TITLE"), 
						Localization.Get("DIC_EQUIPMENT_ERROR_DIALOG_MESSAGE"), delegate(UIDialog.ButtonType type) {});
				}
			});
		}
		else
		{
			// Pressing enter with nothing changed only shows a notice; no request is sent.
			UIDialog uiDialog = UIDialog.Create(Main.Res, UIDialog.DialogType.Single);
			uiDialog.Setup(Localization.Get("DIC_EQUIPMENT_CHANGE_DIALOG_TITLE"), 
				Localization.Get("DIC_EQUIPMENT_NOT_CHANGE_DIALOG_MESSAGE"), delegate(UIDialog.ButtonType type) {
			});
		}

	}

	/// <summary>
	/// Builds the selectable list for the current slot type: inventories of that type are filtered
	/// by the current filter bits, sorted, turned into display info with staged equip flags, then
	/// narrowed to items this unit can equip.
	/// </summary>
	private List<EquipmentInfo> GetEquipmentListInfos()
	{
		var equipmentInventories = Main.Model.User.GetEquipmentInventoriesByEquipmentType(this.SelectedEquipType);
		var filteredInventories = SortUtility.Filter(equipmentInventories, selectedFilterTypeBits);
		var sortedInventories = SortUtility.Sort(filteredInventories, this.selectedSortType, this.selectedSortOrder);

		var equipmentInfoList = new List<EquipmentInfo>();

		foreach(var equipmentInventory in sortedInventories)
		{
			var equipmentInfo = this.GetEquipmentInfo(equipmentInventory);

			// An item counts as unit-equipped if the model says so and no staged change has
			// displaced it, or if it is staged onto this unit. Example: original main weapon 10
			// replaced by 12 gives 10 false and 12 true.
			equipmentInfo.isUnitEquipped = (equipmentInfo.isUnitEquipped && !IsTempDetached(equipmentInventory.Id()))
						|| IsTempAttached(equipmentInventory.Id());
			// An item staged onto this unit no longer shows as optionally equipped.
			equipmentInfo.isOptionalEquipped = equipmentInfo.isOptionalEquipped && !IsTempAttached(equipmentInventory.Id());

			equipmentInfoList.Add(equipmentInfo);
		}
		
		var unit = Main.Model.User.GetPlayerUnit(this.SelectedUnitId);
		var filteredDatas = equipmentInfoList.FindAll(d => unit.IsUnitEquipAvailable(d.equipmentInventory.Equipment));

		// The looks armor slot also offers the character's default armor, placed first in the
		// list.
		if (this.SelectedEquipType == Equipments.EquipmentType.Armor && this.SelectedEquipNumber == 2)
		{
			filteredDatas.Insert (0, GetDefaultArmorEquipmentInfo ());
		}
		return filteredDatas;
	}

	/// <summary>
	/// Builds list info for the default armor placeholder with inventory id 0 and an empty
	/// thumbnail label. It shows as equipped when a staged slot holds 0, and is never shown as
	/// optionally equipped.
	/// </summary>
	private EquipmentInfo GetDefaultArmorEquipmentInfo()
	{
		var unit = Main.Model.User.GetPlayerUnit(this.SelectedUnitId);
		DefaultArmorEquipmentInventory defaultArmorEquipmentInventory = new DefaultArmorEquipmentInventory(unit.Character.ArmorId());
		EquipmentInfo defaultArmorEquipmentInfo = new EquipmentInfo(defaultArmorEquipmentInventory, string.Empty, 
			IsUnitEquipped(defaultArmorEquipmentInventory.Id()), false);
		defaultArmorEquipmentInfo.isUnitEquipped = IsTempAttached(defaultArmorEquipmentInventory.Id());
		defaultArmorEquipmentInfo.isOptionalEquipped = false;

		return defaultArmorEquipmentInfo;
	}

	/// <summary>
	/// Returns null for a missing inventory or the bare-hand item; otherwise the thumbnail label
	/// follows the current sort type and the equipped flags combine model state with staged
	/// changes.
	/// </summary>
	private EquipmentInfo GetEquipmentInfo(EquipmentInventory equipInventory)
	{
		if(equipInventory == null || equipInventory.EquipmentId() == Equipments.BARE_HAND_ID)
		{
			return null;
		}

		return new EquipmentInfo(equipInventory, 
		                         SortUtility.GetEquipmentThumbnailLabelAlongWithSortType(equipInventory, selectedSortType), 
		                         IsUnitEquipped(equipInventory.Id()), 
		                         Main.Model.User.IsEquipmentBeingOptionalEquipped(equipInventory));
	}

	/// <summary>
	/// Equipped on some unit in the model and not displaced from this unit's original slots, or
	/// staged onto this unit.
	/// </summary>
	private bool IsUnitEquipped(ulong equipInventoryId)
	{
		bool isUnitEquipped = Main.Model.User.IsEquipmentBeingUnitEquipped (equipInventoryId);
		return (isUnitEquipped && !IsTempDetached(equipInventoryId)) || IsTempAttached (equipInventoryId);
	}

	/// <summary>
	/// Compares only the selected unit's seven staged slots with the snapshot; tempChangedUnits is
	/// derived from these slots, so it needs no separate check. Choosing another item and then the
	/// original again reports no change.
	/// </summary>
	private bool IsEquipChanged()
	{
		return !(preChangeEquip.mainWeaponId == tempAttachedEquip.mainWeaponId && preChangeEquip.subWeaponId == tempAttachedEquip.subWeaponId 
			&& preChangeEquip.armorId == tempAttachedEquip.armorId && preChangeEquip.looksArmorId == tempAttachedEquip.looksArmorId
			&& preChangeEquip.acceId_1 == tempAttachedEquip.acceId_1 && preChangeEquip.acceId_2 == tempAttachedEquip.acceId_2 
			&& preChangeEquip.acceId_3 == tempAttachedEquip.acceId_3);
	}

	private bool IsTempAttached(ulong equipId)
	{
		return tempAttachedEquip.IsEquipped(equipId);
	}

	private bool IsTempDetached(ulong equipId)
	{
		return tempDetachedEquip.IsEquipped(equipId);
	}

	/// <summary>
	/// Tapping a slot at the top switches the list to that slot's type and number and rebuilds it
	/// from scratch.
	/// </summary>
	private void OnCurrentEquipCellClick(UIEquipmentCell equipCell)
	{
		this.SelectedEquipType = equipCell.EquipType;
		this.SelectedEquipNumber = equipCell.EquipNumber;

		this.ui.InitEquipmentList(this.selectedSortType,
			this.GetEquipmentListInfos(), 
			this.SelectedEquipType, 
			this.SelectedEquipNumber,
			this.IsEquipChanged(),
			OnSelectEquipment, OnEquipCellLongPress, this.EquipThumbnailLoadHandler);
	}

	private void OnSelectEquipmentEnterButtonClick()
	{
		this.UpdateUnitEquipments();
	}

	/// <summary>
	/// Decides what tapping a list item does. An item already staged on this unit is taken off: the
	/// default armor placeholder straight from the looks slot, anything else after confirmation.
	/// The looks armor slot takes any other item at once. Otherwise an item held by another unit or
	/// optionally equipped first opens a detach dialog, and a free item is staged into the selected
	/// slot.
	/// </summary>
	private void OnSelectEquipment(UIEquipmentCell selectedEquipCell)
	{
		if(IsTempAttached(selectedEquipCell.EquipmentInventory.Id()))
		{
			if(selectedEquipCell.EquipmentInventory is DefaultArmorEquipmentInventory)
			{
				UpdateCache(this.SelectedEquipType, null, 2);
				this.UpdateUi ();
			}
			else
			{
				var uiDialog = UIDialog.Create(Main.Res, UIDialog.DialogType.Select);
				var playerUnitName = Main.Model.User.GetPlayerUnit(this.SelectedUnitId).Name;
				var message = string.Format(Localization.Get("DIC_EQUIPPED_ALREADY_DIALOG_MESSAGE_FORMAT1"), playerUnitName);
				uiDialog.Setup(Localization.Get("DIC_EQUIPPED_ALREADY_DIALOG_TITLE"), message, 
					delegate(UIDialog.ButtonType type) {
						switch(type)
						{
						case UIDialog.ButtonType.Positive:
						// The item may sit in a different slot of the same type than the selected
						// one, so the slot to clear is found by comparing against the staged ids.
						// Example: accessory id 7 staged as acceId_2 gives slot 2; an id matching
						// neither of the first two falls to 3.
						ulong newEquipNumber = 1;
						switch(this.SelectedEquipType)
						{
						case Equipments.EquipmentType.Weapon:
							newEquipNumber = (selectedEquipCell.EquipmentInventory.Id() == tempAttachedEquip.mainWeaponId) ? 1U : 2U;
							break;
						case Equipments.EquipmentType.Armor:
							newEquipNumber = (selectedEquipCell.EquipmentInventory.Id() == tempAttachedEquip.armorId) ? 1U : 2U;
							break;
						case Equipments.EquipmentType.Accessory:
							newEquipNumber = (selectedEquipCell.EquipmentInventory.Id() == tempAttachedEquip.acceId_1)? 1U 
								: ((selectedEquipCell.EquipmentInventory.Id() == tempAttachedEquip.acceId_2) ? 2U : 3U);
							break;
						default:
							break;
						}
						
						UpdateCache(this.SelectedEquipType, null, newEquipNumber);
						this.UpdateUi();
						break;
						}
					});
			}
		}
		else if (this.SelectedEquipType == Equipments.EquipmentType.Armor && this.SelectedEquipNumber == 2)
		{
			// Items for the looks armor slot are staged without a detach dialog;
			// UpdateTempChangedUnits still removes the item from any other unit holding it.
			ChangeEquipment (this.SelectedEquipType, selectedEquipCell.EquipmentInventory.Id (), this.SelectedEquipNumber);
		}
		else if(IsUnitEquipped(selectedEquipCell.EquipmentInventory.Id()))
		{
			// Here the item is held by another unit, since one staged on this unit was handled by
			// the first branch.
			ShowDetachEquipmentDialog(selectedEquipCell.EquipmentInventory, true, false);
		}
		else if(Main.Model.User.IsEquipmentBeingOptionalEquipped(selectedEquipCell.EquipmentInventory))
		{
			// Optionally equipped items get the same confirmation, shown without a unit name.
			ShowDetachEquipmentDialog(selectedEquipCell.EquipmentInventory, false, true);
		}
		else
		{
			ChangeEquipment (this.SelectedEquipType, selectedEquipCell.EquipmentInventory.Id (), this.SelectedEquipNumber);
		}


	}

	/// <summary>
	/// Stages one slot and refreshes the page; every path that puts an item into a slot goes
	/// through here.
	/// </summary>
	private void ChangeEquipment(Equipments.EquipmentType equipType, ulong selectedEquipmentInventoryID, ulong equipNumber)
	{
		this.UpdateCache(equipType, selectedEquipmentInventoryID, equipNumber);
		this.UpdateUi();
	}

	/// <summary>
	/// Long press opens item details. An equipment id of 0 or less does nothing, and the default
	/// armor shows a fixed notice instead of the description page.
	/// </summary>
	private void OnEquipCellLongPress(UIEquipmentCell equipCell)
	{
		if(equipCell.EquipmentId <= 0)
		{
			return;
		}
		if (equipCell.EquipmentInventory is DefaultArmorEquipmentInventory) {
			UIDialog uiDialog = UIDialog.Create (Main.Res, UIDialog.DialogType.Single);
			uiDialog.Setup (Localization.Get ("DIC_EQUIPMENT_SELECT_DEFAULT_ARMOR_DIALOG_TITLE"),
				Localization.Get ("DIC_EQUIPMENT_SELECT_DEFAULT_ARMOR_DIALOG__MESSAGE"), null);
		} else {
			// The owner name is passed only when the item is staged on this unit.
			var playerUnitName = string.Empty;
			if (IsTempAttached (equipCell.EquipmentInventory.Id ())) {
				var unit = Main.Model.User.GetPlayerUnit (this.SelectedUnitId);
				playerUnitName = unit.Character.Name ();
			}
			// Flags are recomputed so a staged detachment hides the equipped state, and an item
			// staged onto this unit is not also shown as optionally equipped.
			bool isUnitEquipped = equipCell.EquipmentInfo.isUnitEquipped && !IsTempDetached (equipCell.EquipmentInventory.Id ());
			bool isOptionalEquipped = equipCell.EquipmentInfo.isOptionalEquipped 
			&& !IsTempDetached (equipCell.EquipmentInventory.Id ()) && !IsTempAttached (equipCell.EquipmentInventory.Id ());
			Main.Pages.EquipmentDescriptionCtrl.Show (equipCell.EquipmentInventory,
				playerUnitName,
				delegate(bool changedFavoriteStatus) {
					if (changedFavoriteStatus)
						equipCell.UpdateCell (Main.Model.User.GetEquipmentInventory (equipCell.EquipmentInventory.Id ()));
					ui.gameObject.SetActive (true);
					SetupHeaderAndFooter ();
				},
				delegate() {
					ui.gameObject.SetActive (false);
				},
				isUnitEquipped, isOptionalEquipped
			);
		}
	}

	/// <summary>
	/// Sets the shared header to the selected unit's name, rarity and element.
	/// </summary>
	private void SetupHeaderAndFooter()
	{
		var unit = Main.Model.User.GetPlayerUnit(this.SelectedUnitId);
		var elementType = Main.Model.User.GetUnitInfo(unit).elementType;
		Main.Pages.HomeCtrl.SetupHeaderFooter(true, true, true, false,
		                                      new HomeCtrl.TitleSetting(unit.Name, unit.Rarity(), elementType),
		                                      "party");
	}

	/// <summary>
	/// Computes stats twice with the same unit, level and optional equipment, once for the snapshot
	/// slots and once for the staged slots, and hands both to the status panel for comparison. The
	/// looks armor slot is not part of either calculation. The panel is created on the first call
	/// and reused after that.
	/// </summary>
	private void SetStatus()
	{
		this.uiStatus = this.uiStatus ?? UIStatusChange.Create(ui.StatusNode);

		var unit = Main.Model.User.GetPlayerUnit(this.SelectedUnitId);
		var optionalEquips = Main.Model.User.GetOptionalEquippedInventories();

		// An empty main weapon slot is computed with the bare-hand item rather than with nothing.
		var preferenceMainWeaponInventory = (this.preChangeEquip.mainWeaponId != null 
					? Main.Model.User.GetEquipmentInventory(this.preChangeEquip.mainWeaponId) 
					: Main.Model.User.GetBareHandEquipmentInventory());
		var preferenceSubWeaponInventory = Main.Model.User.GetEquipmentInventory(this.preChangeEquip.subWeaponId);
		var preferenceAcceInventory1 = Main.Model.User.GetEquipmentInventory(this.preChangeEquip.acceId_1);
		var preferenceAcceInventory2 = Main.Model.User.GetEquipmentInventory(this.preChangeEquip.acceId_2);
		var preferenceAcceInventory3 = Main.Model.User.GetEquipmentInventory(this.preChangeEquip.acceId_3);
		var preferenceArmorInventory = Main.Model.User.GetEquipmentInventory(this.preChangeEquip.armorId);

		StatusData preferenceStatusData = StatusUtility.GetStatusData(unit.CharacterEquipments, unit.CharacterParameter, unit.Level(), 
				                                     preferenceMainWeaponInventory, 
				                                     preferenceSubWeaponInventory, 
				                                     new EquipmentInventory[] { preferenceAcceInventory1, preferenceAcceInventory2, preferenceAcceInventory3 },
				                                     preferenceArmorInventory, 
				                                     unit.AdditionalStatus, optionalEquips);

		var subsequentMainWeaponInventory = (this.tempAttachedEquip.mainWeaponId != null 
					? Main.Model.User.GetEquipmentInventory(this.tempAttachedEquip.mainWeaponId) 
					: Main.Model.User.GetBareHandEquipmentInventory());

		var subsequentSubWeaponInventory = Main.Model.User.GetEquipmentInventory(this.tempAttachedEquip.subWeaponId);
		var subsequentAcceInventory1 = Main.Model.User.GetEquipmentInventory(this.tempAttachedEquip.acceId_1);
		var subsequentAcceInventory2 = Main.Model.User.GetEquipmentInventory(this.tempAttachedEquip.acceId_2);
		var subsequentAcceInventory3 = Main.Model.User.GetEquipmentInventory(this.tempAttachedEquip.acceId_3);
		var subsequentArmorInventory = Main.Model.User.GetEquipmentInventory(this.tempAttachedEquip.armorId);

		StatusData subsequentStatusData = StatusUtility.GetStatusData(unit.CharacterEquipments, unit.CharacterParameter, unit.Level(), 
				                                     subsequentMainWeaponInventory, 
				                                     subsequentSubWeaponInventory, 
				                                     new EquipmentInventory[] { subsequentAcceInventory1, subsequentAcceInventory2, subsequentAcceInventory3 },
				                                     subsequentArmorInventory, 
				                                     unit.AdditionalStatus, optionalEquips);
		this.uiStatus.SetupCharacter(preferenceStatusData, subsequentStatusData);
	}

	/// <summary>
	/// Offers to clear every slot at once. The dialog opens only if something is staged, meaning a
	/// main weapon other than bare hand or any other non-null slot; it lists one inventory per such
	/// slot, using the default armor placeholder for a looks slot of 0.
	/// </summary>
	private void OnRemoveButtonClick()
	{
		var unit = Main.Model.User.GetPlayerUnit(this.SelectedUnitId);
		var mainWeaponInventory = Main.Model.User.GetEquipmentInventory(tempAttachedEquip.mainWeaponId);
		if((mainWeaponInventory != null && mainWeaponInventory.EquipmentId() != Equipments.BARE_HAND_ID)
			|| tempAttachedEquip.subWeaponId != null || tempAttachedEquip.armorId != null 
			|| tempAttachedEquip.looksArmorId != null || tempAttachedEquip.acceId_1 != null 
			|| tempAttachedEquip.acceId_2 != null || tempAttachedEquip.acceId_3 != null)
		{
			var inventorys = new List<EquipmentInventory>();
			if(mainWeaponInventory != null && mainWeaponInventory.EquipmentId() != Equipments.BARE_HAND_ID)
				inventorys.Add(mainWeaponInventory);
			if(tempAttachedEquip.subWeaponId != null)
			{
				var subWeaponInventory = Main.Model.User.GetEquipmentInventory(tempAttachedEquip.subWeaponId);
				inventorys.Add(subWeaponInventory);
			}
			if(tempAttachedEquip.armorId != null)
			{
				var armorInventory = Main.Model.User.GetEquipmentInventory(tempAttachedEquip.armorId);
				inventorys.Add(armorInventory);
			}
			if(tempAttachedEquip.looksArmorId != null)
			{
				var looksArmorInventory = tempAttachedEquip.looksArmorId == 0 && tempAttachedEquip.looksArmorId != null ? 
					GetDefaultArmorEquipmentInfo().equipmentInventory : Main.Model.User.GetEquipmentInventory(tempAttachedEquip.looksArmorId);
				inventorys.Add(looksArmorInventory);
			}
			if(tempAttachedEquip.acceId_1 != null)
			{
				var acce_1 = Main.Model.User.GetEquipmentInventory(tempAttachedEquip.acceId_1);
				inventorys.Add(acce_1);
			}
			if(tempAttachedEquip.acceId_2 != null)
			{
				var acce_2 = Main.Model.User.GetEquipmentInventory(tempAttachedEquip.acceId_2);
				inventorys.Add(acce_2);
			}
			if(tempAttachedEquip.acceId_3 != null)
			{
				var acce_3 = Main.Model.User.GetEquipmentInventory(tempAttachedEquip.acceId_3);
				inventorys.Add(acce_3);
			}

			var uiDialog = UIPageEquipmentRemoveDialog.Create(Main.Res);
			uiDialog.Setup(unit, inventorys, delegate() {
				GameObject.Destroy(uiDialog.gameObject);
				// default(UnitEquip) has every slot null, so this stages all seven slots as empty
				// and marks each original as detached.
				this.UpdateCache(default(UnitEquip));
				this.UpdateUi();
			}, 
			delegate() {
				GameObject.Destroy(uiDialog.gameObject);
			},
			EquipThumbnailLoadHandler);
		}
		else
		{
			var uiDialog = UIDialog.Create(Main.Res, UIDialog.DialogType.Single);
			uiDialog.Setup(Localization.Get("DIC_EQUIPMENT_REMOVE_DIALOG_TITLE"), 
				Localization.Get(Localization.Get("DIC_EQUIPMENT_NOT_EQUIPPED_DIALOG_MESSAGE")), delegate(UIDialog.ButtonType buttonType) {
			});
		}
	}

	/// <summary>
	/// Sort type and order are saved to PlayerPrefs and outlive the page; the filter bits stay only
	/// in memory and Init resets them. The list is rebuilt after any confirmed choice.
	/// </summary>
	private void OnSortButtonClick()
	{
		var uiDialog = UISortDialog.Create(Main.Res);

		uiDialog.SetupEquipment(this.selectedSortType, this.selectedSortOrder, this.selectedFilterTypeBits, delegate(SortType sortType, SortOrder sortOrder, FilterType filterTypeBits) {
			PlayerPrefs.SetInt(SORT_TYPE_SAVE_KEY, (int)sortType);
			PlayerPrefs.SetInt(SORT_ORDER_SAVE_KEY, (int)sortOrder);
			PlayerPrefs.Save();

			this.selectedSortType = sortType;
			this.selectedSortOrder = sortOrder;
			this.selectedFilterTypeBits = filterTypeBits;

			this.ui.InitEquipmentList(this.selectedSortType,
				this.GetEquipmentListInfos(), 
				this.SelectedEquipType,
				this.SelectedEquipNumber,
				this.IsEquipChanged(),
				OnSelectEquipment, OnEquipCellLongPress, this.EquipThumbnailLoadHandler);
		});
	}


	/// <summary>
	/// Slot targeted by the list, given as a type plus a 1-based number within that type.
	/// </summary>
	public Equipments.EquipmentType SelectedEquipType
	{
		get;
		set;
	}

	public ulong SelectedEquipNumber
	{
		get;
		set;
	}

	/// <summary>
	/// Unit being edited; read throughout, starting in Init, so it must be set before OnActive.
	/// </summary>
	public ulong SelectedUnitId
	{
		get;
		set;
	}

	private void SetupCharacter()
	{
		StartCoroutine(_SetupCharacter());
	}

	/// <summary>
	/// Rebuilds the preview character from the staged slots. The process dialog is shown and one
	/// frame is yielded before the old preview is destroyed.
	/// </summary>
	private IEnumerator _SetupCharacter()
	{
		UIDialogProcess.Create(Main.Res);
		yield return null;

		if(this.previewUnit)
		{
			Destroy(this.previewUnit.gameObject);
			this.previewUnit = null;
		}

		var unit = Main.Model.User.GetPlayerUnit(this.SelectedUnitId);
		Characters character = unit.Character;
		// Appearance armor is chosen in this order: a non-zero looks slot wins; a looks slot of 0
		// keeps the character's own armor; only an empty looks slot lets the effective armor slot
		// decide; with both empty the character's armor is used.
		ulong armorId = character.ArmorId();
		if (this.tempAttachedEquip.looksArmorId.HasValue)
		{
			if (this.tempAttachedEquip.looksArmorId != 0)
				armorId = Main.Model.User.GetEquipmentInventory (this.tempAttachedEquip.looksArmorId).EquipmentId ();
		}
		else if (this.tempAttachedEquip.armorId.HasValue)
			armorId = Main.Model.User.GetEquipmentInventory (this.tempAttachedEquip.armorId).EquipmentId ();
		
		// Of the staged slots only the main weapon and the chosen armor reach the preview; the sub
		// weapon and accessories do not change it.
		unitCtrl.CreatePreviewUnitFromEquipments(unit.CharacterId(), this.tempAttachedEquip.mainWeaponId, 
			armorId, character.WeaponId(), character.BustSize(), delegate(SpineUnit spineUnit) {
			
			UIDialogProcess.Delete();
			
			// The preview may finish after the page was left; it is then destroyed instead of
			// being attached to a hidden ui.
			if(!isActive)
			{
				Destroy(spineUnit.gameObject);
				return;
			}
			this.previewUnit = spineUnit;
			spineUnit.gameObject.transform.parent = ui.UnitParentNode;
			// Put on the NGUI layer and centered under the ui's unit node at SCALE.
			spineUnit.gameObject.layer = (int)LayerType.NGUI.GetIndex();
			spineUnit.gameObject.transform.localPosition = Vector3.zero;
			spineUnit.gameObject.transform.localScale = SCALE;
		});
	}

	/// <summary>
	/// Every staged edit must go through one of these overloads so tempChangedUnits is rebuilt
	/// after the slots change; calling UpdateTempEquip alone would leave it stale.
	/// </summary>
	private void UpdateCache(Equipments.EquipmentType equipType, ulong? newEquipInventoryID, ulong equipNumber)
	{
		this.UpdateTempEquip(equipType, newEquipInventoryID, equipNumber);
		this.UpdateTempChangedUnits();
	}

	/// <summary>
	/// Applies all seven slots in turn and rebuilds tempChangedUnits once at the end.
	/// </summary>
	private void UpdateCache(UnitEquip newUnitEquip)
	{
		this.UpdateTempEquip(Equipments.EquipmentType.Weapon, newUnitEquip.mainWeaponId, 1);
		this.UpdateTempEquip(Equipments.EquipmentType.Weapon, newUnitEquip.subWeaponId, 2);
		this.UpdateTempEquip(Equipments.EquipmentType.Armor, newUnitEquip.armorId, 1);
		this.UpdateTempEquip(Equipments.EquipmentType.Armor, newUnitEquip.looksArmorId, 2);
		this.UpdateTempEquip(Equipments.EquipmentType.Accessory, newUnitEquip.acceId_1, 1);
		this.UpdateTempEquip(Equipments.EquipmentType.Accessory, newUnitEquip.acceId_2, 2);
		this.UpdateTempEquip(Equipments.EquipmentType.Accessory, newUnitEquip.acceId_3, 3);
		
		this.UpdateTempChangedUnits();
	}

	/// <summary>
	/// Writes one staged slot and sets the matching detached slot to the original id unless the new
	/// id equals it. Example: original main weapon 10; choosing 12 stages 12 and marks 10 detached,
	/// and choosing 10 again clears the mark. An originally empty slot never yields a detached id.
	/// Slot numbers outside the listed ones are ignored.
	/// </summary>
	private void UpdateTempEquip(Equipments.EquipmentType equipType, ulong? newEquipInventoryID, ulong equipNumber)
	{
		switch(equipType)
		{
		case Equipments.EquipmentType.Weapon:
			if(equipNumber == 1)
			{
				this.tempAttachedEquip.mainWeaponId = newEquipInventoryID;
				this.tempDetachedEquip.mainWeaponId = (this.preChangeEquip.mainWeaponId == newEquipInventoryID) 
					? null : this.preChangeEquip.mainWeaponId;
			}
			else if(equipNumber == 2)
			{
				this.tempAttachedEquip.subWeaponId = newEquipInventoryID;
				this.tempDetachedEquip.subWeaponId = (this.preChangeEquip.subWeaponId == newEquipInventoryID) 
					? null : this.preChangeEquip.subWeaponId;
			}
			break;
		case Equipments.EquipmentType.Armor:
			if(equipNumber == 1)

			{
				this.tempAttachedEquip.armorId = newEquipInventoryID;
				this.tempDetachedEquip.armorId = (this.preChangeEquip.armorId == newEquipInventoryID) 
					? null : this.preChangeEquip.armorId;
			}
			else if(equipNumber == 2)
			{
				this.tempAttachedEquip.looksArmorId = newEquipInventoryID;
				this.tempDetachedEquip.looksArmorId = (this.preChangeEquip.looksArmorId == newEquipInventoryID) 
					? null : this.preChangeEquip.looksArmorId;
			}
			break;
		case Equipments.EquipmentType.Accessory:
			switch(equipNumber)
			{
			case 1:
				this.tempAttachedEquip.acceId_1 = newEquipInventoryID;
				this.tempDetachedEquip.acceId_1 = (this.preChangeEquip.acceId_1 == newEquipInventoryID) 
					? null : this.preChangeEquip.acceId_1;
				break;
			case 2:
				this.tempAttachedEquip.acceId_2 = newEquipInventoryID;
				this.tempDetachedEquip.acceId_2 = (this.preChangeEquip.acceId_2 == newEquipInventoryID) 
					? null : this.preChangeEquip.acceId_2;
				break;
			case 3:
				this.tempAttachedEquip.acceId_3 = newEquipInventoryID;
				this.tempDetachedEquip.acceId_3 = (this.preChangeEquip.acceId_3 == newEquipInventoryID) 
					? null : this.preChangeEquip.acceId_3;
				break;
			}
			break;
		}
	}

	/// <summary>
	/// Recomputed from scratch on each edit: for each staged id the model is asked which unit holds
	/// it, and any unit other than the selected one gets an entry with that item removed. A looks
	/// slot of 0 is skipped, since 0 is the default armor placeholder.
	/// </summary>
	private void UpdateTempChangedUnits()
	{
		this.tempChangedUnits.Clear();

		if(this.tempAttachedEquip.mainWeaponId != null)
		{
			PlayerUnits unit = Main.Model.User.GetPlayerUnitEquippingThisInventory(this.tempAttachedEquip.mainWeaponId.Value);
			if(unit != null && unit.Id() != this.SelectedUnitId)
			{
				SetTempChangedUnit(unit.Id(), this.tempAttachedEquip.mainWeaponId.Value);
			}
		}
		if(this.tempAttachedEquip.subWeaponId != null)
		{
			PlayerUnits unit = Main.Model.User.GetPlayerUnitEquippingThisInventory(this.tempAttachedEquip.subWeaponId.Value);
			if(unit != null && unit.Id() != this.SelectedUnitId)
			{
				SetTempChangedUnit(unit.Id(), this.tempAttachedEquip.subWeaponId.Value);
			}
		}
		if(this.tempAttachedEquip.armorId != null)
		{
			PlayerUnits unit = Main.Model.User.GetPlayerUnitEquippingThisInventory(this.tempAttachedEquip.armorId.Value);
			if(unit != null && unit.Id() != this.SelectedUnitId)
			{
				SetTempChangedUnit(unit.Id(), this.tempAttachedEquip.armorId.Value);
			}
		}
		if(this.tempAttachedEquip.looksArmorId != null && this.tempAttachedEquip.looksArmorId != 0)
		{
			PlayerUnits unit = Main.Model.User.GetPlayerUnitEquippingThisInventory(this.tempAttachedEquip.looksArmorId.Value);
			if(unit != null && unit.Id() != this.SelectedUnitId)
			{
				SetTempChangedUnit(unit.Id(), this.tempAttachedEquip.looksArmorId.Value);
			}
		}
		if(this.tempAttachedEquip.acceId_1 != null)
		{
			PlayerUnits unit = Main.Model.User.GetPlayerUnitEquippingThisInventory(this.tempAttachedEquip.acceId_1.Value);
			if(unit != null && unit.Id() != this.SelectedUnitId)
			{
				SetTempChangedUnit(unit.Id(), this.tempAttachedEquip.acceId_1.Value);
			}
		}
		if(this.tempAttachedEquip.acceId_2 != null)
		{
			PlayerUnits unit = Main.Model.User.GetPlayerUnitEquippingThisInventory(this.tempAttachedEquip.acceId_2.Value);
			if(unit != null && unit.Id() != this.SelectedUnitId)
			{
				SetTempChangedUnit(unit.Id(), this.tempAttachedEquip.acceId_2.Value);
			}
		}
		if(this.tempAttachedEquip.acceId_3 != null)
		{
			PlayerUnits unit = Main.Model.User.GetPlayerUnitEquippingThisInventory(this.tempAttachedEquip.acceId_3.Value);
			if(unit != null && unit.Id() != this.SelectedUnitId)
			{
				SetTempChangedUnit(unit.Id(), this.tempAttachedEquip.acceId_3.Value);
			}
		}
	}

	/// <summary>
	/// Starts from the entry already built for the unit in this pass, or else from its slots in the
	/// model, then clears every slot holding the given id. Reusing the entry matters when two
	/// staged items come from one unit: taking its weapon 5 and accessory 9 leaves one entry with
	/// both slots emptied, not a second write that undoes the first.
	/// </summary>
	private void SetTempChangedUnit(ulong unitId, ulong detachEquipInventoryId)
	{
		var unitEquipedMainWeaponInventroy = Main.Model.User.GetEquipmentInventory(unitId, Equipments.EquipmentType.Weapon, 1);
		var unitEquipedSubWeaponInventroy = Main.Model.User.GetEquipmentInventory(unitId, Equipments.EquipmentType.Weapon, 2);
		var unitEquipedArmorInventroy = Main.Model.User.GetEquipmentInventory(unitId, Equipments.EquipmentType.Armor, 1);
		var unitEquipedLooksArmorInventroy = Main.Model.User.GetEquipmentInventory(unitId, Equipments.EquipmentType.Armor, 2);
		var unitEquipedAcce1Inventroy = Main.Model.User.GetEquipmentInventory(unitId, Equipments.EquipmentType.Accessory, 1);
		var unitEquipedAcce2Inventroy = Main.Model.User.GetEquipmentInventory(unitId, Equipments.EquipmentType.Accessory, 2);
		var unitEquipedAcce3Inventroy = Main.Model.User.GetEquipmentInventory(unitId, Equipments.EquipmentType.Accessory, 3);

		var tempUnitEquip = tempChangedUnits.ContainsKey(unitId) ? tempChangedUnits[unitId] :
			new UnitEquip {
				mainWeaponId = unitEquipedMainWeaponInventroy != null ? unitEquipedMainWeaponInventroy.Id() : (ulong?) null,
				subWeaponId = unitEquipedSubWeaponInventroy != null ? unitEquipedSubWeaponInventroy.Id() : (ulong?) null,
				armorId = unitEquipedArmorInventroy != null ? unitEquipedArmorInventroy.Id() : (ulong?) null,
				looksArmorId = unitEquipedLooksArmorInventroy != null ? unitEquipedLooksArmorInventroy.Id() : (ulong?) null,
				acceId_1 = unitEquipedAcce1Inventroy != null ? unitEquipedAcce1Inventroy.Id() : (ulong?) null,
				acceId_2 = unitEquipedAcce2Inventroy != null ? unitEquipedAcce2Inventroy.Id() : (ulong?) null,
				acceId_3 = unitEquipedAcce3Inventroy != null ? unitEquipedAcce3Inventroy.Id() : (ulong?) null,
			};

		tempUnitEquip.mainWeaponId = (tempUnitEquip.mainWeaponId == detachEquipInventoryId) ? null : tempUnitEquip.mainWeaponId; 
		tempUnitEquip.subWeaponId = (tempUnitEquip.subWeaponId == detachEquipInventoryId) ? null : tempUnitEquip.subWeaponId; 
		tempUnitEquip.armorId = (tempUnitEquip.armorId == detachEquipInventoryId) ? null : tempUnitEquip.armorId;
		tempUnitEquip.looksArmorId = (tempUnitEquip.looksArmorId == detachEquipInventoryId) ? null : tempUnitEquip.looksArmorId;
		tempUnitEquip.acceId_1 = (tempUnitEquip.acceId_1 == detachEquipInventoryId) ? null : tempUnitEquip.acceId_1; 
		tempUnitEquip.acceId_2 = (tempUnitEquip.acceId_2 == detachEquipInventoryId) ? null : tempUnitEquip.acceId_2; 
		tempUnitEquip.acceId_3 = (tempUnitEquip.acceId_3 == detachEquipInventoryId) ? null : tempUnitEquip.acceId_3; 

		tempChangedUnits[unitId] = tempUnitEquip;
	}

	/// <summary>
	/// Shows which unit, or optional equipment, holds the item; confirming calls
	/// OnDetachButtonClick. The owning unit is looked up, and its name read, only when
	/// isUnitEquipped is true.
	/// </summary>
	private void ShowDetachEquipmentDialog(EquipmentInventory equipmentInventory, bool isUnitEquipped, bool isOptionalEquipped)
	{
		var unit = isUnitEquipped ? Main.Model.User.GetPlayerUnitEquippingThisInventory(equipmentInventory.Id()) : null;

		var uiDetachEquipmentDialog = UIDetachEquipmentDialog.Create(Main.Res);
		uiDetachEquipmentDialog.Setup(equipmentInventory, equipmentInventory.ElementType, (isUnitEquipped ? unit.Name : string.Empty), 
			isOptionalEquipped, OnDetachButtonClick, this.EquipThumbnailLoadHandler);
	}

	/// <summary>
	/// Stages the item into the currently selected slot; removing it from its previous owner
	/// happens through UpdateTempChangedUnits inside ChangeEquipment.
	/// </summary>
	private void OnDetachButtonClick(EquipmentInventory equipmentInventory)
	{
		this.ChangeEquipment(this.SelectedEquipType, equipmentInventory.Id(), this.SelectedEquipNumber);
	}
}
