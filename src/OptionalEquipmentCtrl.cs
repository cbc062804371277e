/*
 * Runs the page where the player edits optional equipment slots in three categories (weapon, armor
 * and accessory) and then sends them to the server. On activation, InitCache copies the user's
 * current optional equipment into two sets of per-category lists: "pre" lists that stay as loaded,
 * and "temp" lists that every edit changes in place. The top UI shows the temp lists for the
 * current tab. Clicking a slot switches to a selection list whose callbacks write into, or clear,
 * that slot's position. Enter sends the temp lists as id arrays. A page-change listener compares
 * temp against pre by reference and asks for confirmation while they differ.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class OptionalEquipmentCtrl : BasePageCtrl, IPageEventReceiver
{
	//キャッシュリスト
	List<EquipmentInventory> preOptionalWeaponInventories = new List<EquipmentInventory>();
	List<EquipmentInventory> preOptionalArmorInventories = new List<EquipmentInventory>();
	List<EquipmentInventory> preOptionalAccessoryInventories = new List<EquipmentInventory>();
    
	//編集中リスト
	List<EquipmentInventory> tempOptionalWeaponInventories = new List<EquipmentInventory>();
	List<EquipmentInventory> tempOptionalArmorInventories = new List<EquipmentInventory>();
	List<EquipmentInventory> tempOptionalAccessoryInventories = new List<EquipmentInventory>();
    
	const string RES_KEY_UI = "ui_equipment_optional_eqipment";
	const string RES_KEY_BG = "bg_equipment_optional_eqipment";
	const string RES_KEY_LIST_UI = "ui_equipment_optional_list";
	const string RES_PATH_LIST_UI = "PageEquipmentList/UIPageEquipmentListRoot";
	const string BACK_TO_TOP_KEY = "back_button_key_to_optional_equipment";
	/// <summary>
	/// PlayerPrefs keys that keep the chosen sort type and order across visits; the filter bits are
	/// not saved and reset to None on each activation.
	/// </summary>
	const string SORT_TYPE_SAVE_KEY = "optional_equip_sort_type";
	const string SORT_ORDER_SAVE_KEY = "optional_equip_sort_order";

	/// <summary>
	/// Resources that OnActive loads before ui and listUi are created; both stay null until the
	/// load callback runs.
	/// </summary>
	ResMng.Item[] items;
	UIOptionalEquipment ui;
	UIPageEquipmentList listUi;
	SortType selectedSortType;
	SortOrder selectedSortOrder;
	FilterType selectedFilterTypeBits;
	Equipments.EquipmentType currentEquipmentType;
	/// <summary>
	/// Rebuilt by each SetupUiEquipSelectList so that the header's sort button, which calls this
	/// lazily, reopens the list for the same slot index and old inventory.
	/// </summary>
	System.Action onSortButtonClick;
    
	void Awake()
    {
		items = new ResMng.Item[] {
			new ResMng.Item(RES_KEY_UI, "PageOptionalEquipment/UIPageOptionalEquipmentRoot"),
			new ResMng.Item(RES_KEY_BG, "Backgrounds/bg_enhance_default"),
			new ResMng.Item(RES_KEY_LIST_UI, RES_PATH_LIST_UI)
		};
    }
    
	public override void OnActive(System.Type oldCtrl, IPageEvent pageEvent)
	{
		base.OnActive(oldCtrl, pageEvent);
		
		// Until the tutorial flag is set, the page unlocks and redirects home without loading any
		// resources.
		if (!Main.Model.User.IsCleardTutorial(TutorialClearType.DisplayedOptionalEquipment))
        {
			Main.PageUnlock(false);
			Main.ChangePage<HomeCtrl>();
			return;
        }
        
		// With nothing stored, sorting defaults to acquisition time, descending.
		selectedSortType = (SortType)PlayerPrefs.GetInt(SORT_TYPE_SAVE_KEY,(int)SortType.GetTime);
		selectedSortOrder = (SortOrder)PlayerPrefs.GetInt(SORT_ORDER_SAVE_KEY,(int)SortOrder.Descendant);
		selectedFilterTypeBits = FilterType.None;
		currentEquipmentType = Equipments.EquipmentType.Weapon;
		// Must run before the load callback, because SetupUiTop reads the temp lists.
		InitCache();
		
		// UI creation, setup, unlocking and the page-change listener all happen only after the
		// resources have loaded.
		Main.Res.Load(items, () =>
		{
			ui = Main.Res.CreateUI(RES_KEY_UI).GetComponent<UIOptionalEquipment>();
			listUi = Main.Res.CreateUI(RES_KEY_LIST_UI).GetComponent<UIPageEquipmentList>();
			
			SetupUiTop();
			Main.PageUnlock(true);
			
			SetPageChangeListener();
			
			TapjoyHelper.ShowContentOnlyOnce(TapjoyHelper.PlacementType.HelpOptionalEquipment);
			TapjoyHelper.ShowContent(TapjoyHelper.PlacementType.OptionalEquipment);
			
			Main.Model.MissionComplete.CompleteTutorialMission(TutorialMissionType.OptionalEquipment);
		});
	}

	/// <summary>
	/// Drops both UI references and destroys their objects; the cached lists remain, but the next
	/// OnActive clears and refills them.
	/// </summary>
	public override void OnDeactive(System.Type newCtrl)
	{
		base.OnDeactive(newCtrl);
		
		ui = null;
		Main.Res.DestroyUI(RES_KEY_UI);
		
		listUi = null;
		Main.Res.DestroyUI(RES_KEY_LIST_UI);
	}
    
	/// <summary>
	/// The selection list's back button carries BACK_TO_TOP_KEY (see
	/// SetupUiTopHeaderAndFooterForEquipSelectList). This switches back to the top view without
	/// rebuilding it and reports the event as handled.
	/// </summary>
	public bool OnReceivedEvents(IPageEvent pageEvent)
	{
		if (ArgsPageEventParser.Parse(pageEvent, BACK_TO_TOP_KEY))
		{
			ActivateOptionalEquipTop();
			return true;
		}

		return false;
	}

	void InitCache()
	{
		preOptionalWeaponInventories.Clear();
		preOptionalArmorInventories.Clear();
		preOptionalAccessoryInventories.Clear();
		tempOptionalWeaponInventories.Clear();
		tempOptionalArmorInventories.Clear();
		tempOptionalAccessoryInventories.Clear();

		List<OptionalEquipments> preOptional = Main.Model.User.OptionalEquipments;
		for(int i = 0; i < preOptional.Count; i++)
		{
			// Entries whose type is not one of the three handled categories are skipped.
			Equipments.EquipmentType equipType = (Equipments.EquipmentType)preOptional[i].EquipmentType();
			// The same reference goes into both the pre and the temp list, so
			// EqualEquipInventories treats them as equal until an edit replaces an entry.
			var equipInventory = Main.Model.User.GetEquipmentInventory(preOptional[i].StockEquipmentId());
			
			switch(equipType)
			{
				case Equipments.EquipmentType.Weapon:
					preOptionalWeaponInventories.Add(equipInventory);
					tempOptionalWeaponInventories.Add(equipInventory);
					break;
				case Equipments.EquipmentType.Armor:
					preOptionalArmorInventories.Add(equipInventory);
					tempOptionalArmorInventories.Add(equipInventory);
					break;
				case Equipments.EquipmentType.Accessory:
					preOptionalAccessoryInventories.Add(equipInventory);
					tempOptionalAccessoryInventories.Add(equipInventory);
					break;
			}
		}
	}

	/// <summary>
	/// Rebuilds the whole top view from the current tab, the recomputed party power and the changed
	/// flag; every edit callback ends here to refresh it.
	/// </summary>
	void SetupUiTop()
	{
		SetupUiTopHeaderAndFooter();

		ui.gameObject.SetActive(true);
		listUi.gameObject.SetActive(false);

		ui.Setup(
            tempOptionalWeaponInventories,
            tempOptionalArmorInventories,
            tempOptionalAccessoryInventories,
            currentEquipmentType,
            GetPartyTotalPower(),
            IsAnyOptionalEquipChanged(),
			OnChangeTab,
			OnEnterClick,
			OnRemoveAllClick,
            OnOptionalEquipCellClick,
            OnEquipCellLongPress,
            EquipThumbnailLoadHandler);
	}

	/// <summary>
	/// cellIndex is the slot position in the current category's temp list.
	/// oldOptionalEquipInventory is the item now in that slot, or null for an empty slot.
	/// </summary>
	void SetupUiEquipSelectList(int cellIndex,EquipmentInventory oldOptionalEquipInventory)
	{
		ui.gameObject.SetActive(false);
		listUi.gameObject.SetActive(true);
		
		var listInfos = GetSelectEquipListInfos();
		
		// When the slot is occupied, an entry for its current item is put first. Clicking it
		// matches the old item's id in OnSelectListCellClick, which clears the slot.
		if(oldOptionalEquipInventory != null)
		{
			var removeItemInfo = new EquipmentInfo(oldOptionalEquipInventory,SortUtility.GetEquipmentThumbnailLabelAlongWithSortType(oldOptionalEquipInventory,selectedSortType),false,true);
			removeItemInfo.isRemove = true;
			listInfos.Insert(0,removeItemInfo);
		}
		
		listUi.Setup(
			listInfos.ToArray(),
			Main.Model.User.Player.EquipmentInventoryLimit,
            clickedEquipCell =>
            {
                OnSelectListCellClick( cellIndex, oldOptionalEquipInventory, clickedEquipCell.EquipmentInventory );
            },
			OnListEquipCellLongPress,
            EquipThumbnailLoadHandler);

		onSortButtonClick = () =>
		{
			OnSortButtonClick(cellIndex,oldOptionalEquipInventory);
		};
		
		SetupUiTopHeaderAndFooterForEquipSelectList();
	}
    /// <summary>
    /// On the top view, the back button goes to the "party" page with no arguments.
    /// </summary>
    void SetupUiTopHeaderAndFooter()
	{
		HomeCtrl.TitleSetting titleSetting = HomeCtrl.TitleSetting.Localize("DIC_TITLE_EQUIPMENT_SUPPORT_MODIFY");
		
		Main.Pages.HomeCtrl.SetupHeaderFooter(
			showHeader: true,
			showFooter: true,
			showBack: true,
			UNUSE: false,
			titleOrNull: titleSetting,
			backButtonToPage: "party",
			backButtonArgs: null,
			upperRightArea: null);
	}
    /// <summary>
    /// Here the back button sends BACK_TO_TOP_KEY as an argument instead of naming a page, and the
    /// sort button's label shows the current sort type.
    /// </summary>
    void SetupUiTopHeaderAndFooterForEquipSelectList()
	{
		HomeCtrl.TitleSetting titleSetting = HomeCtrl.TitleSetting.Localize("DIC_TITLE_EQUIPMENT_SUPPORT_MODIFY");
		HomeCtrl.UpperRightAreaSetting upperRightAreaSetting = HomeCtrl.UpperRightAreaSetting.Button(
			label: NameHelper.GetSortLabel(selectedSortType),
			onClick: () => onSortButtonClick());
		
		Main.Pages.HomeCtrl.SetupHeaderFooter(
			showHeader: true,
			showFooter: true,
			showBack: true,
			UNUSE: false,
			titleOrNull: titleSetting,
			backButtonToPage: null,
			backButtonArgs: new string[] { BACK_TO_TOP_KEY },
			upperRightArea: upperRightAreaSetting);
	}
	void SetPageChangeListener()
    {
		// Intercepts page changes. Unsaved edits open a confirmation dialog; otherwise the change
		// proceeds at once. The listener is cleared before change() runs so it does not intercept
		// that same transition again.
		Main.SetChangePageListener((change) =>
        {
			if(IsAnyOptionalEquipChanged())
			{
				UIDialog dialog = UIDialog.Create( Main.Res, UIDialog.DialogType.Select );
				dialog.Setup(
					Localization.Get("DIC_TRANSITION_CONFIRMATION_DIALOG_TITLE"),
					Localization.Get("DIC_TRANSITION_CONFIRMATION_DIALOG_MESSAGE"),
					(buttontype) => {
						switch (buttontype)
						{
						case UIDialog.ButtonType.Positive:
							Main.SetChangePageListener(null);
							change();
							break;
						// Choosing negative leaves the page as it is, with the edits still
						// pending.
						case UIDialog.ButtonType.Negative:
						default:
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
	void ActivateOptionalEquipTop()
	{
		ui.gameObject.SetActive(true);
		listUi.gameObject.SetActive(false);
		
		SetupUiTopHeaderAndFooter();
	}
	bool IsAnyOptionalEquipChanged()
	{
		return !EqualEquipInventories (tempOptionalWeaponInventories, preOptionalWeaponInventories) ||
				!EqualEquipInventories (tempOptionalArmorInventories, preOptionalArmorInventories) ||
				!EqualEquipInventories (tempOptionalAccessoryInventories, preOptionalAccessoryInventories);
	}
	/// <summary>
	/// Compares slot by slot, by reference. The object casts bypass any overloaded operator.
	/// Example: [A,null] and [A,null] are equal, while [A,B] and [B,A] are not.
	/// </summary>
	bool EqualEquipInventories(List<EquipmentInventory> first, List<EquipmentInventory> second)
	{
		if (first.Count != second.Count)
			return false;

		for (int i = 0; i < first.Count; i++)
		{
			if ((object)first[i] != (object)second[i])
				return false;
		}
		return true;
	}

	/// <summary>
	/// Builds the candidate list for the current tab: the user's inventories of that type, minus
	/// those already in the current temp list or in the accessory temp list, then sorted and
	/// filtered with the current settings.
	/// </summary>
	List<EquipmentInfo> GetSelectEquipListInfos()
	{
        var tempOptionalEquipInventories = new List<EquipmentInventory>();
        switch (currentEquipmentType)
        {
            case Equipments.EquipmentType.Weapon:
                tempOptionalEquipInventories = tempOptionalWeaponInventories;
                break;
            case Equipments.EquipmentType.Armor:
                tempOptionalEquipInventories = tempOptionalArmorInventories;
                break;
            case Equipments.EquipmentType.Accessory:
                tempOptionalEquipInventories = tempOptionalAccessoryInventories;
                break;
        }

        var equipInventories = Main.Model.User.GetEquipmentInventoriesByEquipmentType( currentEquipmentType );
		equipInventories = equipInventories.FindAll(d => !tempOptionalEquipInventories.Contains(d) && !tempOptionalAccessoryInventories.Contains(d));
		var infos = Main.Model.User.GetSortedFilteredEquipmentListInfos( equipInventories, selectedSortType, selectedSortOrder, selectedFilterTypeBits );

        foreach( EquipmentInfo info in infos )
        {
			// Clears the optional-equipped flag on every entry that is not the remove entry.
			if (!info.isRemove)
			{
				info.isOptionalEquipped = false;
			}
        }

        return infos;
	}
    
	/// <summary>
	/// Turns each temp slot into its id, or null for an empty slot, so the arrays keep both the
	/// slot positions and the list lengths.
	/// </summary>
	void UpdateOptionalEquipment()
	{
		var weaponIds = new List<ulong?>();
		var armorIds = new List<ulong?>();
		var accessoryIds = new List<ulong?>();
		for(int i = 0 ; i < tempOptionalWeaponInventories.Count ; i++)
		{
			var id = tempOptionalWeaponInventories[i] == null ? (ulong?)null : tempOptionalWeaponInventories[i].Id();
			weaponIds.Add(id);
		}
		for(int i = 0 ; i < tempOptionalArmorInventories.Count ; i++)
		{
			var id = tempOptionalArmorInventories[i] == null ? (ulong?)null : tempOptionalArmorInventories[i].Id();
			armorIds.Add(id);
		}
		for(int i = 0 ; i < tempOptionalAccessoryInventories.Count ; i++)
		{
			var id = tempOptionalAccessoryInventories[i] == null ? (ulong?)null : tempOptionalAccessoryInventories[i].Id();
			accessoryIds.Add(id);
		}
        Main.Model.User.UpdateOptionalEquipments( weaponIds.ToArray(), armorIds.ToArray(), accessoryIds.ToArray(), OnUpdateOptionalEquipmentsSuccess, OnUpdateOptionalEquipmentsError );
	}

	void OnEnterClick()
	{
		UpdateOptionalEquipment();
	}

	/// <summary>
	/// InitCache reloads the user's optional equipment so that pre and temp share references again;
	/// the listener then finds no changes and lets ChangePage through without a dialog.
	/// </summary>
	void OnUpdateOptionalEquipmentsSuccess()
	{
		InitCache();
		Main.ChangePage<PartyCtrl>();
	}
	
	/// <summary>
	/// When the application has already handled the error, nothing more is shown; otherwise a
	/// warning explains that the update failed.
	/// </summary>
	void OnUpdateOptionalEquipmentsError( bool isAppHandleError )
	{
		if( isAppHandleError ) return;
		Main.Error.Call( ErrorType.Warning,Localization.Get("DIC_OPTIONAL_EQUIPMENT_ERROR_DIALOG_TITLE"),Localization.Get("DIC_OPTIONAL_EQUIPMENT_ERROR_DIALOG_MESSAGE") );
	}
    
	/// <summary>
	/// Confirming the sort dialog saves the type and order to PlayerPrefs, keeps the filter in
	/// memory only, and rebuilds the list for the same slot.
	/// </summary>
	void OnSortButtonClick(int cellIndex,EquipmentInventory oldOptionalEquipInventory)
	{
		UISortDialog uiSortDialog = UISortDialog.Create( Main.Res );
		uiSortDialog.SetupEquipment( selectedSortType, selectedSortOrder,selectedFilterTypeBits, ( sortType, sortOrder, filterTypeBits ) =>
            {
                PlayerPrefs.SetInt(SORT_TYPE_SAVE_KEY,(int)sortType);
                PlayerPrefs.SetInt(SORT_ORDER_SAVE_KEY,(int)sortOrder);
                PlayerPrefs.Save();
				
                selectedSortType = sortType;
                selectedSortOrder = sortOrder;
                selectedFilterTypeBits = filterTypeBits;
				
				SetupUiEquipSelectList(cellIndex,oldOptionalEquipInventory);
            } );
	}

	/// <summary>
	/// Switching tabs rebuilds the top view for the new category; the temp lists keep edits made on
	/// other tabs.
	/// </summary>
	void OnChangeTab(Equipments.EquipmentType equipType)
	{
		currentEquipmentType = equipType;
		SetupUiTop();
	}

	/// <summary>
	/// Handles three outcomes. An item a unit is wearing opens the detach dialog. Clicking the
	/// slot's current item clears the slot. Any other item opens a detail dialog that can place it
	/// in the slot.
	/// </summary>
	void OnSelectListCellClick(int index, EquipmentInventory oldOptionalEquipInventory, EquipmentInventory clickedEquip)
	{
        bool isEquipped = Main.Model.User.IsEquipmentBeingUnitEquipped( clickedEquip );
		//ユニットが装備していたら外すダイアログ
		if (isEquipped)
		{
			PlayerUnits playerTypePlayerUnit = isEquipped ? Main.Model.User.GetPlayerUnitEquippingThisInventory(clickedEquip.Id()) : null;
			UIDetachEquipmentDialog ui = UIDetachEquipmentDialog.Create(Main.Res);
			// The unit's name comes from the unit found by the clicked item's id. Confirming
			// detaches the item from that unit through RemoveUnitEquipment.
			ui.Setup(clickedEquip, clickedEquip.ElementType, isEquipped ? playerTypePlayerUnit.Name : string.Empty, false, unitEquipToRemove =>
			{
				RemoveUnitEquipment(unitEquipToRemove);
			}, EquipThumbnailLoadHandler);
		}
		else
		{
			// Ids are compared rather than references, so this also matches the remove entry built
			// from the old inventory.
			if(oldOptionalEquipInventory != null && oldOptionalEquipInventory.Id() == clickedEquip.Id())
			{
				//外す処理
				RemoveOptionalEquipment(index,oldOptionalEquipInventory);
			}
			else
			{
				//詳細ダイアログ
	            UIPageOptionalEquipmentDialog uiDialog = UIPageOptionalEquipmentDialog.Create( Main.Res );
	            // Confirming writes the item into the current category's temp list at the slot
	            // index and returns to the top view. Both the confirm and cancel paths destroy the
	            // dialog.
	            uiDialog.Setup( clickedEquip, oldOptionalEquipInventory,
	                () =>
	                {
	                    //仮適用
	                        switch( currentEquipmentType )
	                        {
	                            case Equipments.EquipmentType.Weapon:
	                                tempOptionalWeaponInventories[index] = clickedEquip;
	                                break;
	                            case Equipments.EquipmentType.Armor:
	                                tempOptionalArmorInventories[index] = clickedEquip;
	                                break;
	                            case Equipments.EquipmentType.Accessory:
	                                tempOptionalAccessoryInventories[index] = clickedEquip;
	                                break;
	                        }
	                        SetupUiTop();//編成に戻る

	                    GameObject.Destroy( uiDialog.gameObject );
	                }, () =>
	                {
	                    GameObject.Destroy( uiDialog.gameObject );
	                }, EquipThumbnailLoadHandler
	            );
			}
			
		}
	}
	/// <summary>
	/// Hides the top view while the description page is shown. On close it shows the view again,
	/// restores the header, and, if the favorite status changed, refreshes the cell from a freshly
	/// fetched inventory.
	/// </summary>
	void OnEquipCellLongPress(UIEquipmentCell pressedCell)
	{
		Main.Pages.EquipmentDescriptionCtrl.Show(
			pressedCell.EquipmentInventory,
			(changedFavoriteStatus) =>
			{
				if (changedFavoriteStatus)
				{
					pressedCell.UpdateCell(Main.Model.User.GetEquipmentInventory(pressedCell.EquipmentInventory.Id()));
				}
				ui.gameObject.SetActive(true);
				SetupUiTopHeaderAndFooter();
			},
			() => {
				ui.gameObject.SetActive(false);
			},
			isEquipped: pressedCell.EquipmentInfo.isUnitEquipped,
			isOptionalEquipped: pressedCell.EquipmentInfo.isOptionalEquipped
			);
	}
	/// <summary>
	/// Same flow as OnEquipCellLongPress, but for the selection list and its header, which includes
	/// the sort button.
	/// </summary>
	void OnListEquipCellLongPress(UIEquipmentCell pressedCell)
	{
		Main.Pages.EquipmentDescriptionCtrl.Show(
			pressedCell.EquipmentInventory,
			(changedFavoriteStatus) =>
			{
				if (changedFavoriteStatus)
				{
					pressedCell.UpdateCell(Main.Model.User.GetEquipmentInventory(pressedCell.EquipmentInventory.Id()));
				}
				listUi.gameObject.SetActive(true);
				SetupUiTopHeaderAndFooterForEquipSelectList();
			},
			() => {
				listUi.gameObject.SetActive(false);
			},
			isEquipped: pressedCell.EquipmentInfo.isUnitEquipped,
			isOptionalEquipped: pressedCell.EquipmentInfo.isOptionalEquipped
			);
	}

	void OnOptionalEquipCellClick(UIEquipmentCell clickedCell)
	{
	    // Locks the page briefly before the view switches.
	    MainCtrl.PageLockMomentarily();
            // NOTE: 選択されたリストが属するカテゴリに一致するオプション装備のインベントリを取得
        List<EquipmentInventory> optionalEquipments = null;
        switch (currentEquipmentType)
        {
            case Equipments.EquipmentType.Weapon:
                optionalEquipments = tempOptionalWeaponInventories;
                break;
            case Equipments.EquipmentType.Armor:
                optionalEquipments = tempOptionalArmorInventories;
                break;
            case Equipments.EquipmentType.Accessory:
                optionalEquipments = tempOptionalAccessoryInventories;
                break;
        }
		var index = 0;
		if(clickedCell.EquipmentInventory != null)
		{
			//装備中の武具
			index = optionalEquipments.FindIndex(d => d.Id() == clickedCell.EquipmentInventory.Id());
		}
		else
		{
			//空き枠
			for(int i = 0 ; i < optionalEquipments.Count;i++)
			{
				if(optionalEquipments[i] == null)
				{
					index = i;
					break;
				}
			}
		}
        SetupUiEquipSelectList(index,clickedCell.EquipmentInventory);
	}
	/// <summary>
	/// Removing the entry and appending null keeps the slot count fixed and moves later items
	/// forward. Example: [A,B,C] with index 0 becomes [B,C,null].
	/// </summary>
	void RemoveOptionalEquipment(int index,EquipmentInventory equipmentInventory)
	{
		List<EquipmentInventory> optionalEquipments = null;
		switch (currentEquipmentType)
		{
			case Equipments.EquipmentType.Weapon:
				optionalEquipments = tempOptionalWeaponInventories;
				break;
			case Equipments.EquipmentType.Armor:
				optionalEquipments = tempOptionalArmorInventories;
				break;
			case Equipments.EquipmentType.Accessory:
				optionalEquipments = tempOptionalAccessoryInventories;
				break;
		}

		optionalEquipments.RemoveAt(index);
		optionalEquipments.Add(null);
		
		SetupUiTop();
	}

	/// <summary>
	/// After confirmation, every slot in all three categories is set to null and the list lengths
	/// are kept; the change stays unsaved until Enter.
	/// </summary>
	void OnRemoveAllClick()
	{
		UIDialog dialog = UIDialog.Create(Main.Res, UIDialog.DialogType.Select);

		dialog.Setup(
			Localization.Get("DIC_COMMON_DIALOG_TITLE_CHECK"),
			Localization.Get("DIC_OPTIONAL_EQUIPMENT_ALL_REMOVE_CONFIRM_DIALOG_MESSAGE"),
			(buttonType) =>
			{
				switch (buttonType)
				{
					case UIDialog.ButtonType.Positive:
						for (int i = 0; i < tempOptionalWeaponInventories.Count; i++)
						{
							tempOptionalWeaponInventories[i] = null;
						}
						for (int i = 0; i < tempOptionalArmorInventories.Count; i++)
						{
							tempOptionalArmorInventories[i] = null;
						}
						for (int i = 0; i < tempOptionalAccessoryInventories.Count; i++)
						{
							tempOptionalAccessoryInventories[i] = null;
						}

						SetupUiTop();
						break;

					default:
						break;
				}
			});
	}

	/// <summary>
	/// Combines the non-null temp items of all three categories into one list, applies it to each
	/// selected party unit's total power, and sums the results.
	/// </summary>
	ulong GetPartyTotalPower()
	{
		var tempOptionalEquips = tempOptionalWeaponInventories.Concat(tempOptionalArmorInventories).Concat(tempOptionalAccessoryInventories).Where(equip => equip != null).ToList();

		var playerUnitList = Main.Model.User.GetSelectedPartyUnits();
		var unitInfoList = playerUnitList.Select(unit => Main.Model.User.GetUnitInfo(unit));

		var totalStatusList = unitInfoList.Select(unitInfo => StatusUtility.GetTotalPower(unitInfo.unit, unitInfo.mainWeaponInventory, unitInfo.subWeaponInventory, unitInfo.accessoryInventories, unitInfo.armorInventory, tempOptionalEquips));

		var totalStatus = totalStatusList.Aggregate((sum, next) => sum + next);

		return totalStatus;
	}

	/// <summary>
	/// Shows a progress dialog while the unit's equipment is updated. On success it closes the
	/// progress dialog and shows a notice; closing the notice marks the item as no longer equipped
	/// in the list. On failure it closes the progress dialog and shows the common error dialog only
	/// when the application has not already handled the error.
	/// </summary>
	void RemoveUnitEquipment(EquipmentInventory unitEquipToRemove)
	{
		var updatedEquipmentList = Main.Model.User.GetUpdatedEquipmentList(unitEquipToRemove);
		UIDialogProcess.Create(Main.Res);
		Main.Model.User.UpdatePlayerUnitEquipments(
			new PlayerUnitsEquipmentsCond.UpdatedEquipmentList[] { updatedEquipmentList },
			() =>
			{
				UIDialogProcess.Delete();
				UIDialog dialog = UIDialog.Create(Main.Res, UIDialog.DialogType.Single);
				dialog.Setup(
					Localization.Get("DIC_COMMON_DIALOG_TITLE_CHECK"),
					Localization.Get("DIC_EQUIPMENT_DETACHED_DIALOG_MESSAGE"),
					(buttonType) =>
					{
						listUi.UpdateEquippedState(unitEquipToRemove.Id(), false, false);
					});
			},
			(isAppHandleError) =>
			{
				UIDialogProcess.Delete();
				if (!isAppHandleError)
				{
					Main.Error.ShowCommonErrorDialog(null, null);
				}
			});
	}
}
