/*
 * View for the equipment change page. Init stores the button callbacks and fills fixed
 * placeholders with thumbnails of the current gear: main and sub weapon, armor, looks armor and
 * each accessory. It then starts a coroutine that builds the owned-equipment list and rebuilds the
 * equippable category icons. The list is a wrapping recycle table whose rows are pages of ten
 * cells, five per line by two lines, sliced from cellSettings. Page dots follow the centered page.
 * A slot is named by type plus number: 1 or 2 for weapon and armor, and a 1-based index for
 * accessories. UpdateEquipmentList and UpdateCurrentEquipThumbnails refresh the view in place.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class UIPageEquipment : MonoBehaviour, IUIRecycleTableDelegate
{
	private const float DISABLED_TEXT_ALPHA = 0.6f;
	private const int CELL_COUNT_PER_LINE = 5;
	private const int LINE_COUNT_PER_PAGE = 2;
	/// <summary>
	/// Ten cells per page; each recycle table row is one page.
	/// </summary>
	private const int CELL_COUNT_PER_PAGE = CELL_COUNT_PER_LINE * LINE_COUNT_PER_PAGE;
	/// <summary>
	/// Used as the recycle table's item size, so each page takes one 2000-unit step.
	/// </summary>
	private const int PAGE_WIDTH = 2000;

	private const string PAGE_DOTS_ACTIVE_NAME = "carrousel_pointer";
	private const string PAGE_DOTS_INACTIVE_NAME = "carrousel_pointer_bg";
	private const float SPRING_PANEL_STRENGTH = 8f;

	[SerializeField]
	private Transform statusNode;
	[SerializeField]
	private Transform unitParent;

	[SerializeField]
	private UIEquipmentCell baseEquipCell;
	[SerializeField]
	private Transform mainWeaponPlaceholder;
	[SerializeField]
	private Transform subWeaponPlaceholder;
	[SerializeField]
	private Transform armorPlaceholder;
	[SerializeField]
	private Transform looksArmorPlaceholder;
	/// <summary>
	/// One placeholder per accessory slot. Index i is slot number i + 1, and the accessory info
	/// list passed in is read with the same indices.
	/// </summary>
	[SerializeField]
	private List<Transform> accePlaceholders;
	[SerializeField]
	private UITable equippablesTable;
	[SerializeField]
	private UISprite equippableSpriteBase;
	[SerializeField]
	private UILabel sortLabel;
	[SerializeField]
	private UILabel equipListTitle;
	[SerializeField]
	private UIButton enterButtton;
	[SerializeField]
	private UILabel enterButtonLabel;
	[SerializeField]
	private UISprite basePageDot;
	[SerializeField]
	private UITable pageDotsTable;

	[SerializeField]
	private UIRecycleTable recycleTable;
	[SerializeField]
	private UICenterOnChild centerOnChild;

	private Action onEnterButtonClick;
	private Action onRemoveButtonClick;
	private Action onSortButtonClick;

	/// <summary>
	/// Settings for the owned list in equipListInfos order; each page is a consecutive slice of it.
	/// </summary>
	private List<UIEquipmentCell.SettingForEquipmentInfo> cellSettings;
	private Action<UIEquipmentCell> onEquipListCellClick;
	private Action<UIEquipmentCell> onEquipCellLongPress;
	private Action<ulong, Action<ulong, Texture2D>> equipThumbnailLoadHandler;

	private List<UISprite> pageDots = new List<UISprite>();

	/// <summary>
	/// Category icons cloned by Init; the next Init destroys them before creating new ones.
	/// </summary>
	private List<GameObject> sprites = new List<GameObject>();

	public Transform StatusNode
	{
		get { return statusNode; }
	}

	public Transform UnitParentNode
	{
		get { return unitParent; }
	}

	/// <summary>
	/// Thumbnails are built synchronously, while the list is built one frame later by the
	/// coroutine.
	/// </summary>
	public void Init(EquipmentInfo currentMainWeaponInfo, EquipmentInfo currentSubWeaponInfo,
		EquipmentInfo currentArmorInfo, EquipmentInfo currentLooksArmorInfo,
		List<EquipmentInfo> currentAcceInfos, SortType equipListSortType,
		Equipments.EquipmentType selectedEquipType, ulong selectedEquipNumber, List<EquipmentInfo> equipListInfos, bool isEquipChangeAvailable,
		Action onRemoveButtonClick, Action<UIEquipmentCell> onSelectEquipment, Action<UIEquipmentCell> onEquipCellLongPress, Action onSortButtonClick, Action<UIEquipmentCell> onCurrentEquipCellClick,
		Action onEnterButtonClick,
		Action<ulong, Action<ulong, Texture2D>> equipThumbnailLoadHandler, ulong[] equippableWeaponCategorySet, Characters.GenderType gender)
	{
		this.onEnterButtonClick = onEnterButtonClick;
		this.onRemoveButtonClick = onRemoveButtonClick;
		this.onSortButtonClick = onSortButtonClick;

		UpdateCurrentEquipThumbnails(currentMainWeaponInfo, currentSubWeaponInfo, currentArmorInfo, currentLooksArmorInfo, currentAcceInfos, selectedEquipType, selectedEquipNumber,
			onCurrentEquipCellClick, onEquipCellLongPress, equipThumbnailLoadHandler);
		InitEquipmentList(equipListSortType, equipListInfos, selectedEquipType, selectedEquipNumber, isEquipChangeAvailable, onSelectEquipment, onEquipCellLongPress, equipThumbnailLoadHandler);

		CleanupEquippables();
		// One icon is cloned per category id, with its sprite set only if that sprite exists; the
		// template itself stays hidden.
		for (int i = 0; i < equippableWeaponCategorySet.Length; i++) {
			var newObject = U.Instantiate(equippableSpriteBase.gameObject, equippablesTable.gameObject.transform);
			UISprite spriteComponent = newObject.GetComponent<UISprite>();
			spriteComponent.SetSpriteIfExist(NameHelper.GetEquipmentCategorySpriteName(equippableWeaponCategorySet[i]));
			spriteComponent.gameObject.SetActive(true);
			sprites.Add(spriteComponent.gameObject);
		}
		equippablesTable.Reposition();
	}

	/// <summary>
	/// エキップリスト初期化
	/// </summary>
	public void InitEquipmentList(SortType sortType, List<EquipmentInfo> equipListInfos,
		Equipments.EquipmentType selectedEquipType, ulong selectedEquipNumber,
		bool isInEquipChangeAvailableCondition,
		Action<UIEquipmentCell> onEquipListCellClick, Action<UIEquipmentCell> onEquipCellLongPress, Action<ulong, Action<ulong, Texture2D>> equipThumbnailLoadHandler)
	{
		// Runs as a coroutine, so the table refresh, button state and page dots happen after this
		// call returns.
		StartCoroutine(_InitEquipmentList(sortType, equipListInfos, selectedEquipType, selectedEquipNumber, isInEquipChangeAvailableCondition,
			onEquipListCellClick, onEquipCellLongPress, equipThumbnailLoadHandler));
	}

	private IEnumerator _InitEquipmentList(SortType sortType, List<EquipmentInfo> equipListInfos,
		Equipments.EquipmentType selectedEquipType, ulong selectedEquipNumber,
		bool isInEquipChangeAvailableCondition,
		Action<UIEquipmentCell> onEquipListCellClick, Action<UIEquipmentCell> onEquipCellLongPress, Action<ulong, Action<ulong, Texture2D>> equipThumbnailLoadHandler)
	{
		this.onEquipListCellClick = onEquipListCellClick;
		this.onEquipCellLongPress = onEquipCellLongPress;
		this.equipThumbnailLoadHandler = equipThumbnailLoadHandler;
		SetupCellSettings(equipListInfos);

		SetEquipmentListTitleLabel(selectedEquipType, selectedEquipNumber);

		sortLabel.text = NameHelper.GetSortLabel(sortType);

		CleanupPageDots();
		// Assigning onCenter replaces any earlier handler. It marks the centered page's dot, and
		// centered objects without a list cell are ignored.
		centerOnChild.onCenter = centerObject => {
			var listCell = centerObject.GetComponent<UIEquipmentListCell>();
			if (!listCell) return;
			UpdatePageDots(listCell.PageIndex);
		};

		// Waits one frame before configuring and refreshing the recycle table.
		yield return null;

		recycleTable.ItemSize = PAGE_WIDTH;
		recycleTable.IsWrap = true;
		recycleTable.Refresh();

		SetupEquipChangeButton(isInEquipChangeAvailableCondition);

		SetSelectedCurrentThumbnail(selectedEquipType, selectedEquipNumber);

		// Dots are created from CountPage after the refresh, with the first one marked active.
		SetupPageDots();
	}

	/// <summary>
	/// 所有装備リスト更新
	/// </summary>
	public void UpdateEquipmentList(List<EquipmentInfo> equipListInfos, bool isInEquipChangeAvailableCondition)
	{
		// Rebuilt settings are used for pages bound later. Cells already shown only get their
		// equipped flags refreshed, matched by inventory id.
		SetupCellSettings(equipListInfos);

		foreach (var recycleTableCell in recycleTable.AllCells) {
			var cells = recycleTableCell.GetComponentsInChildren<UIEquipmentCell>();
			foreach (var cell in cells) {
				var info = equipListInfos.Find(x => x.equipmentInventory.Id() == cell.EquipmentInventory.Id());
				cell.SetEquipped(info.isUnitEquipped);
				cell.SetOptionalEquipped(info.isOptionalEquipped);
			}
		}

		SetupEquipChangeButton(isInEquipChangeAvailableCondition);
	}

	/// <summary>
	/// 選択中の装備サムネイルを更新する
	/// </summary>
	public void UpdateCurrentEquipThumbnails(EquipmentInfo currentMainWeaponInfo, EquipmentInfo currentSubWeaponInfo,
		EquipmentInfo currentArmorInfo, EquipmentInfo currentLooksArmorInfo,
		List<EquipmentInfo> currentAcceInfos, Equipments.EquipmentType selectedEquipType, ulong selectedEquipNumber,
		Action<UIEquipmentCell> onEquipCellClick, Action<UIEquipmentCell> onEquipCellLongPress,
		Action<ulong, Action<ulong, Texture2D>> equipThumbnailLoadHandler)
	{

		// Numbers 1 and 2 tell main from sub weapon and armor from looks armor.
		UpdateCurrentEquipThumbnail(Equipments.EquipmentType.Weapon, onEquipCellClick, onEquipCellLongPress, equipThumbnailLoadHandler,
			currentMainWeaponInfo, 1);

		UpdateCurrentEquipThumbnail(Equipments.EquipmentType.Weapon, onEquipCellClick, onEquipCellLongPress, equipThumbnailLoadHandler,
			currentSubWeaponInfo, 2);

		UpdateCurrentEquipThumbnail(Equipments.EquipmentType.Armor, onEquipCellClick, onEquipCellLongPress, equipThumbnailLoadHandler,
			currentArmorInfo, 1);

		UpdateCurrentEquipThumbnail(Equipments.EquipmentType.Armor, onEquipCellClick, onEquipCellLongPress, equipThumbnailLoadHandler,
			currentLooksArmorInfo, 2);

		// Accessory slot numbers are 1-based; for example, i = 0 gives slot 1.
		for (int i = 0; i < accePlaceholders.Count; i++) {
			UpdateCurrentEquipThumbnail(Equipments.EquipmentType.Accessory, onEquipCellClick, onEquipCellLongPress, equipThumbnailLoadHandler,
				currentAcceInfos[i], (ulong)i + 1);
		}

		SetSelectedCurrentThumbnail(selectedEquipType, selectedEquipNumber);
	}

	#region Events
	public void OnSortButtonClick()
	{
		onSortButtonClick();
	}

	public void OnEnterButtonClick()
	{
		onEnterButtonClick();
	}

	public void OnRemoveButtonClick()
	{
		onRemoveButtonClick();
	}
	#endregion

	/// <summary>
	/// Weapon or armor numbers other than 1 or 2, and other types, leave the previous title in
	/// place.
	/// </summary>
	private void SetEquipmentListTitleLabel(Equipments.EquipmentType equipType, ulong number)
	{
		switch (equipType) {
			case Equipments.EquipmentType.Weapon:
				if (number == 1) {
					equipListTitle.text = Localization.Get("DIC_EQUIPMENT_MAIN_WEAPON_EQUIP");
				} else if (number == 2) {
					equipListTitle.text = Localization.Get("DIC_EQUIPMENT_SUB_WEAPON_EQUIP");
				}
				break;
			case Equipments.EquipmentType.Armor:
				if (number == 1) {
					equipListTitle.text = Localization.Get("DIC_EQUIPMENT_ARMOR_EQUIP");
				} else if (number == 2) {
					equipListTitle.text = Localization.Get("DIC_EQUIPMENT_LOOKS_ARMOR_EQUIP");
				}
				break;
			case Equipments.EquipmentType.Accessory:
				equipListTitle.text = Localization.Get("DIC_EQUIPMENT_ACCESSORY_EQUIP");
				break;
		}
	}

	private void UpdateCurrentEquipThumbnail(Equipments.EquipmentType equipType, Action<UIEquipmentCell> onEquipCellClick, Action<UIEquipmentCell> onEquipCellLongPress,
		Action<ulong, Action<ulong, Texture2D>> equipThumbnailLoadHandler, EquipmentInfo info, ulong number)
	{
		Transform parent = null;
		switch (equipType) {
			case Equipments.EquipmentType.Weapon:
				if (number == 1) {
					parent = mainWeaponPlaceholder;
				} else if (number == 2) {
					parent = subWeaponPlaceholder;
				}
				break;
			case Equipments.EquipmentType.Armor:
				if (number == 1) {
					parent = armorPlaceholder;
				} else if (number == 2) {
					parent = looksArmorPlaceholder;
				}
				break;
			case Equipments.EquipmentType.Accessory:
				// Converts the 1-based slot number to a list index, so number 3 maps to
				// accePlaceholders[2].
				parent = accePlaceholders[(int)number - 1];
				break;
		}

		// Reuses the cell made by an earlier call under the same placeholder, so repeated updates
		// don't add cells.
		var cell = parent.GetComponentInChildren<UIEquipmentCell>();

		if (cell == null) {
			// 初期化
			cell = U.Instantiate(baseEquipCell.gameObject, parent).GetComponent<UIEquipmentCell>();
			cell.gameObject.SetActive(true);
		}

		if (info != null) {
			cell.SetupNormalCell(info.equipmentInventory, equipThumbnailLoadHandler);
			cell.onClick = onEquipCellClick;
			cell.onLongPress = onEquipCellLongPress;
			// 種別をとっとく
			cell.EquipType = equipType;
			cell.EquipNumber = number;
			// The looks armor slot (Armor, 2) gets no level label.
			if (!(equipType == Equipments.EquipmentType.Armor && number == 2)) {
				cell.ShowLabel(Localization.Format("DIC_COMMON_STATUS_LEVEL_FORMAT1", info.equipmentInventory.Level()));
			}
		} else {
			// 装備していないことを表現
			cell.SetupBlankCell(equipType);
			cell.EquipNumber = number;
			// An empty slot keeps a click handler so it can still be selected; the long-press
			// handler is not set on this path.
			cell.onClick = onEquipCellClick;
		}
	}

	/// <summary>
	/// The disabled look combines turning off the button component, the Disabled state and a label
	/// alpha of 0.6.
	/// </summary>
	private void SetupEquipChangeButton(bool isInEquipChangeAvailableCondition)
	{
		if (isInEquipChangeAvailableCondition) {
			enterButtton.enabled = true;
			enterButtton.SetState(UIButtonColor.State.Normal, true);
			enterButtonLabel.alpha = 1f;
		} else {
			enterButtton.enabled = false;
			enterButtton.SetState(UIButtonColor.State.Disabled, true);
			enterButtonLabel.alpha = DISABLED_TEXT_ALPHA;
		}
	}

	/// <summary>
	/// When type and number match a slot, that slot gets the selected frame and all others are
	/// cleared. Every placeholder must already hold a cell, which UpdateCurrentEquipThumbnail
	/// creates.
	/// </summary>
	private void SetSelectedCurrentThumbnail(Equipments.EquipmentType equipType, ulong equipNumber)
	{
		bool isMainWeapon = false;
		bool isSubWeapon = false;
		bool isArmor = false;
		bool isLooksArmor = false;
		List<bool> isAccessories = new List<bool>();
		for (int i = 0; i < accePlaceholders.Count; i++) {
			isAccessories.Add(false);
		}

		switch (equipType) {
			case Equipments.EquipmentType.Weapon:
				isMainWeapon = equipNumber == 1;
				isSubWeapon = equipNumber == 2;
				break;
			case Equipments.EquipmentType.Armor:
				isArmor = equipNumber == 1;
				isLooksArmor = equipNumber == 2;
				break;
			case Equipments.EquipmentType.Accessory:
				isAccessories[(int)equipNumber - 1] = true;
				break;
		}

		var mainWeaponCell = mainWeaponPlaceholder.GetComponentInChildren<UIEquipmentCell>();
		var subWeaponCell = subWeaponPlaceholder.GetComponentInChildren<UIEquipmentCell>();
		var armorCell = armorPlaceholder.GetComponentInChildren<UIEquipmentCell>();
		var lookArmorCell = looksArmorPlaceholder.GetComponentInChildren<UIEquipmentCell>();
		mainWeaponCell.ShowSelectedFrame(isMainWeapon);
		subWeaponCell.ShowSelectedFrame(isSubWeapon);
		armorCell.ShowSelectedFrame(isArmor);
		lookArmorCell.ShowSelectedFrame(isLooksArmor);
		for (int i = 0; i < accePlaceholders.Count; i++) {
			var acceCell = accePlaceholders[i].GetComponentInChildren<UIEquipmentCell>();
			acceCell.ShowSelectedFrame(isAccessories[i]);
		}
	}

	private int CountPage()
	{
		// Ceiling division: 23 settings give (23 + 9) / 10 = 3 pages; zero settings or null give
		// 0.
		return cellSettings == null ? 0 : (cellSettings.Count + CELL_COUNT_PER_PAGE - 1) / CELL_COUNT_PER_PAGE;
	}

	private void SetupPageDots()
	{
		var count = CountPage();
		for (var i = 0; i < count; i++) {
			var page = U.Instantiate(basePageDot.gameObject, pageDotsTable.gameObject.transform).GetComponent<UISprite>();
			page.gameObject.SetActive(true);
			pageDots.Add(page);
		}
		pageDotsTable.Reposition();
		// Marks page 0 active; with zero pages there is no dot to mark.
		UpdatePageDots(0);
	}

	/// <summary>
	/// An index outside the range leaves every dot inactive.
	/// </summary>
	private void UpdatePageDots(int index)
	{
		for (var i = 0; i < pageDots.Count; i++) {
			pageDots[i].spriteName = i == index ? PAGE_DOTS_ACTIVE_NAME : PAGE_DOTS_INACTIVE_NAME;
		}
	}

	private void CleanupPageDots()
	{
		basePageDot.gameObject.SetActive(false);
		foreach (var dot in pageDots) {
			// Unity's Destroy takes effect at the end of the frame, so each dot is detached first
			// to take it out of the table right away.
			dot.transform.parent = null;
			Destroy(dot.gameObject);
		}
		pageDots.Clear();
	}

	private void CleanupEquippables()
	{
		equippableSpriteBase.gameObject.SetActive(false);
		for (int i = 0; i < sprites.Count; i++) {
			sprites[i].transform.parent = null;
			Destroy(sprites[i]);
		}
		sprites.Clear();
	}

	#region UIRecycleTableDelegate
	public int RecycleTableNumberOfRows(UIRecycleTable table)
	{
		return CountPage();
	}

	public void RecycleTableCellForRowAtIndex(UIRecycleTable table, GameObject cell, int index)
	{
		// The row index is the page index, so page 2 shows settings 20–29. The last page may
		// receive fewer settings, while SetupCells is still given the full page size of 10.
		var listCell = cell.GetComponent<UIEquipmentListCell>();
		listCell.SetPaging(CELL_COUNT_PER_LINE, LINE_COUNT_PER_PAGE);
		listCell.PageIndex = index;
		int skip = index * CELL_COUNT_PER_PAGE;
		listCell.SetupCells(CELL_COUNT_PER_PAGE, cellSettings.Skip(skip).Take(CELL_COUNT_PER_PAGE).ToArray());
	}
	#endregion

	private void SetupCellSettings(List<EquipmentInfo> equipListInfos)
	{
		// Reads the handler fields, so _InitEquipmentList assigns them first; UpdateEquipmentList
		// reuses the last ones assigned.
		cellSettings = equipListInfos.Select(x => new UIEquipmentCell.SettingForEquipmentInfo(x, onEquipListCellClick, onEquipCellLongPress, equipThumbnailLoadHandler)).ToList();
	}
}
