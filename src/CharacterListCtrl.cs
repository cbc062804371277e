/*
 * Base page controller that shows a sortable, filterable list of the player's units. On activation
 * it restores the saved sort type and order, clears the filter, and loads the list UI and the
 * background. Once they load, it builds the list, ties page locking to the UI transitions and runs
 * the subclass hooks. Confirming the sort dialog saves the choice and rebuilds the list.
 * Deactivation drops the UI reference and releases both resources.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public abstract class CharacterListCtrl : BasePageCtrl
{
	private ResMng.Item[] items;

	private UIPageCharacterList characterListUi;

	protected SortType selectedSortType;

	protected SortOrder selectedSortOrder;

	protected FilterType selectedFilterTypeBits;

	protected virtual string RES_KEY_UI_CHARACTER_LIST => "ui_character_list";

	protected virtual string RES_KEY_BG => "bg_character_list";

	protected abstract string SortTypeSaveKey { get; }

	protected abstract string SortOrderSaveKey { get; }

	/// <summary>
	/// Recomputed on every read, so each SetupCharacterListUi call uses the current sort, order and
	/// filter fields.
	/// </summary>
	protected virtual CharacterListInfo[] Infos => Main.Model.User.GetSortedFilteredCharacterListInfos(Main.Model.User.PlayerUnits, selectedSortType, selectedSortOrder, selectedFilterTypeBits).ToArray();

	private void Awake()
	{
		items = new ResMng.Item[2]
		{
			new ResMng.Item(RES_KEY_UI_CHARACTER_LIST, "PageCharacterList/UIPageCharacterListRoot"),
			new ResMng.Item(RES_KEY_BG, "Backgrounds/bg_blur")
		};
	}

	public override void OnActive(Type oldCtrl, IPageEvent pageEvent)
	{
		base.OnActive(oldCtrl, pageEvent);
		// When nothing is saved under these keys, the values 4 and 2 are cast to the enums. The
		// filter is not persisted, so every activation starts unfiltered.
		selectedSortType = (SortType)PlayerPrefs.GetInt(SortTypeSaveKey, 4);
		selectedSortOrder = (SortOrder)PlayerPrefs.GetInt(SortOrderSaveKey, 2);
		selectedFilterTypeBits = FilterType.None;
		Main.Res.Load(items, delegate
		{
			OnLoadUI();
		});
	}

	public override void OnDeactive(Type newCtrl)
	{
		base.OnDeactive(newCtrl);
		// Cleared so no reference to the destroyed UI outlives the page.
		characterListUi = null;
		Main.Res.DestroyUI(RES_KEY_UI_CHARACTER_LIST, true);
		Main.Res.Unload(RES_KEY_BG);
	}

	protected virtual void SetupHeaderAndFooter()
	{
	}

	protected virtual void OnCharacterListCellClick(UICharacterCell clickedCell)
	{
	}

	protected virtual void OnCharacterListCellLongPress(UICharacterCell pressedCell)
	{
	}

	protected virtual void ShowTapjoyContents()
	{
	}

	protected virtual void CompleteMission()
	{
	}

	private void OnLoadUI()
	{
		characterListUi = Main.Res.CreateUI(RES_KEY_UI_CHARACTER_LIST, false).GetComponent<UIPageCharacterList>();
		SetupCharacterListUi();
		// Page input stays locked while a transition plays. When it finishes, input is unlocked
		// and the panel is marked dirty so it redraws.
		characterListUi.Transition.OnTransitionStart = delegate
		{
			Main.PageLock();
		};
		characterListUi.Transition.OnTransitionFinish = delegate
		{
			Main.PageUnlock(false);
			characterListUi.Panel.SetDirty();
		};
		Main.SetBG(RES_KEY_BG);
		Main.PageUnlock(true);
		ShowTapjoyContents();
		CompleteMission();
	}

	protected HomeCtrl.UpperRightAreaSetting GetSortButtonSetting()
	{
		return HomeCtrl.UpperRightAreaSetting.Button(NameHelper.GetSortLabel(selectedSortType), OnSortButtonClick, null);
	}

	private void SetupCharacterListUi()
	{
		SetupHeaderAndFooter();
		characterListUi.Setup(Infos, OnCharacterListCellClick, OnCharacterListCellLongPress, CharaThumbnailLoadHandler);
	}

	private void OnSortButtonClick()
	{
		UISortDialog.Create(Main.Res).SetupCharacter(selectedSortType, selectedSortOrder, selectedFilterTypeBits, delegate(SortType sortType, SortOrder sortOrder, FilterType filterTypeBits)
		{
			PlayerPrefs.SetInt(SortTypeSaveKey, (int)sortType);
			PlayerPrefs.SetInt(SortOrderSaveKey, (int)sortOrder);
			PlayerPrefs.Save();
			selectedSortType = sortType;
			selectedSortOrder = sortOrder;
			selectedFilterTypeBits = filterTypeBits;
			SetupCharacterListUi();
		});
	}

	protected void SetActiveCharacterListUi(bool isActive)
	{
		characterListUi.gameObject.SetActive(isActive);
	}
}
