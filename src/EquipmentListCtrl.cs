/*
 * Base controller for an equipment list page. On activation it restores the saved sort type and
 * order from PlayerPrefs, clears the filter and loads the list UI and blurred background
 * asynchronously. When loading ends, OnLoadUi builds the UI, ties page locking to its transitions,
 * and calls the virtual hooks that subclasses override. Infos recomputes the sorted, filtered list
 * from the user model on every read, so each call to SetupEquipmentListUi reflects the current
 * selection fields. Confirming a new sort in the dialog saves it and rebuilds the list in place.
 */
using UnityEngine;
using System;
using System.Linq;

public abstract class EquipmentListCtrl : BasePageCtrl
{
	protected virtual string RES_KEY_UI_EQUIPMENT_LIST { get { return "ui_equipment_list"; } }
	protected virtual string RES_KEY_BG { get { return "bg_equipment_list"; } }
	
	/// <summary>
	/// Subclasses supply the PlayerPrefs keys under which this list's sort type and order are
	/// written on confirm and read back in OnActive.
	/// </summary>
	protected abstract string SortTypeSaveKey { get; }
	protected abstract string SortOrderSaveKey { get; }
	
	protected UIPageEquipmentList equipmentListUi;
	
	protected SortType selectedSortType;
	protected SortOrder selectedSortOrder;
	/// <summary>
	/// Filter flags are never saved; OnActive resets them to None on each activation.
	/// </summary>
	protected FilterType selectedFilterTypeBits;
	
	/// <summary>
	/// Rebuilt from the user's inventory, without the bare-hand entry, on every read, using the
	/// three selection fields above.
	/// </summary>
	protected virtual EquipmentInfo[] Infos
	{
		get
		{
			var infos = Main.Model.User.GetEquipmentInventoriesWithoutBareHand();
			return Main.Model.User.GetSortedFilteredEquipmentListInfos(infos, selectedSortType, selectedSortOrder, selectedFilterTypeBits).ToArray();
		}
	}
	
	protected virtual UIPageEquipmentList.ScrollClipSizeFromCenter ScrollClipSizeFromCenter { get { return null; } }
	
	private ResMng.Item[] items;
	
	/// <summary>
	/// The resource list is built once and reused by every OnActive load.
	/// </summary>
	private void Awake()
	{
		items = new ResMng.Item[] {
			new ResMng.Item(RES_KEY_UI_EQUIPMENT_LIST, "PageEquipmentList/UIPageEquipmentListRoot"),
			new ResMng.Item(RES_KEY_BG, "Backgrounds/bg_blur")
		};
	}
	
	public override void OnActive(Type oldCtrl, IPageEvent pageEvent)
	{
		base.OnActive(oldCtrl, pageEvent);
		
		// When nothing has been saved yet, sorting defaults to by type in descending order.
		selectedSortType = (SortType)PlayerPrefs.GetInt(SortTypeSaveKey, (int)SortType.Type);
		selectedSortOrder = (SortOrder)PlayerPrefs.GetInt(SortOrderSaveKey, (int)SortOrder.Descendant);
		selectedFilterTypeBits = FilterType.None;
		
		// Loading is asynchronous, so equipmentListUi stays unset until OnLoadUi runs.
		Main.Res.Load(items, OnLoadUi);
	}
	
	public override void OnDeactive(Type newCtrl)
	{
		base.OnDeactive(newCtrl);
		equipmentListUi = null;
		Main.Res.DestroyUI(RES_KEY_UI_EQUIPMENT_LIST, true);
		Main.Res.Unload(RES_KEY_BG);
	}
	
	private void OnLoadUi()
	{
		equipmentListUi = Main.Res.CreateUI(RES_KEY_UI_EQUIPMENT_LIST).GetComponent<UIPageEquipmentList>();
		
		SetupEquipmentListUi();
		
		// Page navigation is locked for each transition and unlocked when it ends, after which the
		// panel is marked dirty so it redraws.
		equipmentListUi.Transition.OnTransitionStart = (_) =>
		{
			Main.PageLock();
		};
		
		equipmentListUi.Transition.OnTransitionFinish = (_) =>
		{
			Main.PageUnlock(false);
			equipmentListUi.Panel.SetDirty();
		};
		
		Main.SetBG(RES_KEY_BG);
		Main.PageUnlock(true);
		
		CompleteMission();
		
		ShowTapjoyContents();
	}
	
	protected virtual void SetupHeaderAndFooter()
	{
	}
	
	protected virtual void ShowTapjoyContents()
	{
	}
	
	protected virtual void OnEquipmentListCellClicked(UIEquipmentCell clickedCell)
	{
	}
	
	protected virtual void CompleteMission()
	{
	}
	
	/// <summary>
	/// Opens the description page and hides this list. When that page closes, the list is shown
	/// again and the header and footer are restored. The cell is reloaded from the model only if
	/// its favorite status changed.
	/// </summary>
	protected virtual void OnEquipmentListCellLongPress(UIEquipmentCell pressedCell)
	{
		Main.Pages.EquipmentDescriptionCtrl.Show(pressedCell.EquipmentInventory,
		                                         changedFavoriteStatus =>
		{
			if (changedFavoriteStatus) {
				pressedCell.UpdateCell(Main.Model.User.GetEquipmentInventory(pressedCell.EquipmentInventory.Id()));
			}
			equipmentListUi.gameObject.SetActive(true);
			SetupHeaderAndFooter();
		},
		                                         () =>
		{
			equipmentListUi.gameObject.SetActive(false);
		},
			pressedCell.EquipmentInfo.isUnitEquipped,
			pressedCell.EquipmentInfo.isOptionalEquipped);
	}
	
	protected HomeCtrl.UpperRightAreaSetting GetSortButtonSetting()
	{
		return HomeCtrl.UpperRightAreaSetting.Button(NameHelper.GetSortLabel(selectedSortType), OnSortButtonClick);
	}
	
	private void SetupEquipmentListUi()
	{
		SetupHeaderAndFooter();
		equipmentListUi.Setup(Infos,
		                      Main.Model.User.Player.EquipmentInventoryLimit,
		                      OnEquipmentListCellClicked,
		                      OnEquipmentListCellLongPress,
		                      EquipThumbnailLoadHandler,
		                      ScrollClipSizeFromCenter,
		                      0);
	}
	
	/// <summary>
	/// The dialog hands back the new selection. Sort type and order are saved before the fields
	/// change, then the whole list is rebuilt through Infos.
	/// </summary>
	private void OnSortButtonClick()
	{
		var sortDialog = UISortDialog.Create(Main.Res);
		sortDialog.SetupEquipment(selectedSortType, selectedSortOrder, selectedFilterTypeBits,
		                          (sortType, sortOrder, filterTypeBits) =>
		{
			PlayerPrefs.SetInt(SortTypeSaveKey, (int)sortType);
			PlayerPrefs.SetInt(SortOrderSaveKey, (int)sortOrder);
			PlayerPrefs.Save();
			selectedSortType = sortType;
			selectedSortOrder = sortOrder;
			selectedFilterTypeBits = filterTypeBits;
			
			SetupEquipmentListUi();
		});
	}
}
