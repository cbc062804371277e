/*
 * Runs the party page: it loads the page UI and background, shows each party's units as Spine
 * preview units, and lets the player swap units into parties and save them. Edits go into a
 * working list (tempChangedParties) that is compared with a snapshot (preChangeParties);
 * InitPartyChangeCache builds both from the model. Confirming sends the working list to the
 * server. Leaving the page or going back with differences first asks for confirmation. Previews
 * are built one frame per unit by a coroutine per party, and UnitCache records which id each slot
 * expects so late callbacks can discard stale units.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public sealed class PartyCtrl : BasePageCtrl, IPageEventReceiver
{
	public const string TUTORIAL_MASK_EVENT_PAGE_EVENT_ARG = "party_ctrl_tutorial_mask_event";
	/// <summary>
	/// An id of 0 means no character description should be reopened, because OnActive only reopens
	/// one for a nonzero id.
	/// </summary>
	private const ulong CLOSE_CHARA_DESC_ID = 0UL;
	private const string RES_KEY_UI = "ui_party";
	private const string RES_KEY_BG = "bg_party";
	private const string BACK_BUTTON_KEY = "party_change_back";
	private const string SORT_TYPE_SAVE_KEY = "party_sort_type";
	private const string SORT_ORDER_SAVE_KEY = "party_sort_order";

	/// <summary>
	/// Holds the per-unit values plus their sum. For example, units of 100, 250 and 50 give a
	/// partyTotalPower of 400.
	/// </summary>
	public struct PartyTotalPower
	{
		public ulong partyTotalPower;
		public ulong[] unitTotalPowers;

		public PartyTotalPower(ulong[] unitTotalPowers)
		{
			this.unitTotalPowers = unitTotalPowers;
			partyTotalPower = 0UL;
			foreach (ulong unitTotalPower in unitTotalPowers)
			{
				partyTotalPower += unitTotalPower;
			}
		}
	}

	public enum ViewMode
	{
		PartyTop,
		PartyChange
	}

	// Cache per chara preview
	private class UnitCache
	{
		/// <summary>
		/// The grid is fixed at 3 by 3, indexed by party index then slot, so any party index of 3
		/// or more throws IndexOutOfRangeException here.
		/// </summary>
		private const int PARTY_COUNT = 3;
		private const int UNIT_COUNT_PAR_PARTY = 3;

		/// <summary>
		/// Holds the id requested for each slot, set before the preview exists so callbacks can
		/// check it. Null means nothing has been requested.
		/// </summary>
		private ulong?[,] idCache = new ulong?[PARTY_COUNT, UNIT_COUNT_PAR_PARTY];
		/// <summary>
		/// Holds the spawned preview once it is ready. It is null while the preview is still being
		/// built.
		/// </summary>
		private SpineUnit[,] unitCache = new SpineUnit[PARTY_COUNT, UNIT_COUNT_PAR_PARTY];

		public ulong? GetCachedUnitId(int partyIndex, int unitIndex)
		{
			return idCache[partyIndex, unitIndex];
		}

		/// <summary>
		/// Records the new id and destroys any old preview for the slot. The slot stays empty until
		/// Cached supplies the new unit.
		/// </summary>
		public void StartCache(int partyIndex, int unitIndex, ulong? unitId)
		{
			idCache[partyIndex, unitIndex] = unitId;
			SetUnit(partyIndex, unitIndex, null);
		}

		public void Cached(int partyIndex, int unitIndex, SpineUnit unit)
		{
			SetUnit(partyIndex, unitIndex, unit);
		}

		private void SetUnit(int partyIndex, int unitIndex, SpineUnit unit)
		{
			// Unity's bool conversion is false for both null and already-destroyed objects, so a
			// destroyed unit is never destroyed twice.
			if (unitCache[partyIndex, unitIndex])
			{
				UnityEngine.Object.Destroy(unitCache[partyIndex, unitIndex].gameObject);
			}
			unitCache[partyIndex, unitIndex] = unit;
		}

		public void Clear()
		{
			foreach (SpineUnit unit in unitCache)
			{
				if (unit)
				{
					UnityEngine.Object.Destroy(unit.gameObject);
				}
			}
			// Both arrays are reset, so the next id comparison misses and every preview is
			// rebuilt.
			Array.Clear(unitCache, 0, unitCache.Length);
			Array.Clear(idCache, 0, idCache.Length);
		}
	}

	private ResMng.Item[] items;
	private UIPageParty ui;
	private UnitCtrl unitCtrl;
	private EquipmentCtrl equipmentCtrl;

	// Sort/filter settings
	private SortType selectedSortType;
	private SortOrder selectedSortOrder;
	private FilterType selectedFilterTypeBits;

	/// <summary>
	/// Both lists follow the number-sorted party order, so one index addresses the same party in
	/// the model, the snapshot and the working copy.
	/// </summary>
	private List<Parties.SimpleParty> preChangeParties = new List<Parties.SimpleParty>();
	private List<Parties.SimpleParty> tempChangedParties = new List<Parties.SimpleParty>();

	/// <summary>
	/// Slot 0 to 2 within the displayed party. It is reset to 0 on swipe and on BackToTop.
	/// </summary>
	private int selectedUnitIndex;
	private int displayingPartyIndex;
	/// <summary>
	/// This is the party that was selected in the model when the caches were built. If the
	/// displayed party differs from it, IsAnyPartyChanged reports a change.
	/// </summary>
	private int selectedPartyIndex;
	private ViewMode currentViewMode;
	/// <summary>
	/// Holds at most one running preview build per party. An entry is removed when its coroutine
	/// finishes or is stopped.
	/// </summary>
	private Dictionary<int, Coroutine> runningCreatePreviewUnitsCoroutinesByPartyIndex = new Dictionary<int, Coroutine>();
	private UnitCache unitCache = new UnitCache();
	/// <summary>
	/// A nonzero value makes OnActive reopen that unit's description after loading.
	/// </summary>
	private ulong openPlayerUnitId = 0UL;

	void Awake()
	{
		// The keys here are reused later by CreateUI, SetBG, DestroyUI and Unload.
		items = new ResMng.Item[]
		{
			new ResMng.Item(RES_KEY_UI, "PageParty/UIPagePartyRoot"),
			new ResMng.Item(RES_KEY_BG, "Backgrounds/bg_enhance_default")
		};
	}

	public override void OnActive(Type oldCtrl, IPageEvent pageEvent)
	{
		base.OnActive(oldCtrl, pageEvent);
		// play BGM
		AudioPlayer.GetInstance().PlayBGM(BgmType.BgmMyPage);
		// Init must run before the load callback, which relies on displayingPartyIndex, the party
		// caches and the cleared preview cache.
		Init();

		// Everything that touches ui waits until the resources finish loading, because ui is null
		// until then.
		Main.Res.Load(items, delegate
		{
			ui = Main.Res.CreateUI(RES_KEY_UI, false).GetComponent<UIPageParty>();
			SetupUiTop(true);

			ChangeViewMode(ViewMode.PartyTop);
			Main.PageUnlock();

			ShowPartyPreviewUnits(displayingPartyIndex);

			Main.SetBG(RES_KEY_BG);

			// Open character description
			if (openPlayerUnitId != 0UL)
			{
				PlayerUnits playerUnit = Main.Model.User.GetPlayerUnit(openPlayerUnitId);
				ShowCharaDescription(playerUnit);
			}

			TapjoyHelper.ShowContentOnlyOnce(TapjoyHelper.PlacementType.HelpPartyTop);
			TapjoyHelper.ShowContent(TapjoyHelper.PlacementType.PartyTop);

			// マスク対象指定
			if (pageEvent != null && ArgsPageEventParser.Parse(pageEvent, TUTORIAL_MASK_EVENT_PAGE_EVENT_ARG))
			{
				Main.Tutorial.MaskPage(ui.PartyTop.OptionalEquipmentButtonWidget);
			}
		});
	}

	public override void OnDeactive(Type newCtrl)
	{
		base.OnDeactive(newCtrl);

		// The description id survives only a move to the equipment, optional equipment or
		// character list pages, so coming back from them reopens the description.
		if (newCtrl != typeof(EquipmentCtrl) && newCtrl != typeof(OptionalEquipmentCtrl) && newCtrl != typeof(PartyCharacterListCtrl))
		{
			openPlayerUnitId = 0UL;
		}

		ui = null;

		DestroyPreviewUnits();
		Main.Res.DestroyUI(RES_KEY_UI);
		Main.Res.Unload(RES_KEY_BG);

		// Running builds are stopped here. Preview callbacks that arrive afterwards see isActive
		// false and destroy their unit.
		StopAllCreatePreviewUnitCoroutines();

		Main.Tutorial.UnMaskPage();
	}

	public bool OnReceivedEvents(IPageEvent pageEvent)
	{
		// The header back button raises this event key in change mode, as set up in
		// SetupHeaderAndFooter.
		if (ArgsPageEventParser.Parse(pageEvent, BACK_BUTTON_KEY))
		{
			OnBackButtonClick();
			return true;
		}
		return false;
	}

	private void Init()
	{
		unitCtrl = unitCtrl ?? GetComponent<UnitCtrl>();

		Main.Cam.SetAction<PreviewCameraAction>();

		// Sort type and order persist in PlayerPrefs and default to crystal number, descending.
		// The filter does not persist and always restarts at None.
		selectedSortType = (SortType)PlayerPrefs.GetInt(SORT_TYPE_SAVE_KEY, (int)SortType.CrystalNumber);
		selectedSortOrder = (SortOrder)PlayerPrefs.GetInt(SORT_ORDER_SAVE_KEY, (int)SortOrder.Descendant);
		selectedFilterTypeBits = FilterType.None;
		selectedUnitIndex = 0;
		currentViewMode = ViewMode.PartyTop;
		runningCreatePreviewUnitsCoroutinesByPartyIndex.Clear();
		unitCache.Clear();

		InitPartyChangeCache();
		SetPageChangeListener();
	}

	private void SetPageChangeListener()
	{
		// Intercepts every page change. With no edits the listener removes itself and proceeds.
		// Otherwise it asks the player first. Returning true in both branches tells the caller the
		// change was handled here.
		Main.SetChangePageListener(delegate (Action change)
		{
			if (!IsAnyPartyChanged())
			{
				Main.SetChangePageListener(null);
				change();
			}
			else
			{
				ShowChangePageDialog(change, true);
			}
			return true;
		});
	}

	/// <summary>
	/// Choosing Negative does nothing, so the page stays and any registered listener remains.
	/// </summary>
	private void ShowChangePageDialog(Action changeCallback, bool nullifyChangePageListener = false)
	{
		var dialog = UIDialog.Create(Main.Res, UIDialog.DialogType.Select);

		dialog.Setup(Localization.Get("DIC_PARTY_CHANGE_DIALOG_TITLE"),
				Localization.Get("DIC_TRANSITION_CONFIRMATION_DIALOG_MESSAGE"),
				delegate (UIDialog.ButtonType buttontype)
				{
					switch (buttontype)
					{
					case UIDialog.ButtonType.Positive:
						if (nullifyChangePageListener)
						{
							Main.SetChangePageListener(null);
						}
						changeCallback();
						break;
					case UIDialog.ButtonType.Negative:
						break;
					}
				});
	}

	private void SetupUiTop(bool isInit)
	{
		ui.gameObject.SetActive(true);

		ui.SetupUiTop(
			isInit,
			currentViewMode,
			GetPartyUnitInfos(),
			selectedUnitIndex,
			displayingPartyIndex,
			Main.Model.User.Parties.Count,
			GetPartyTotalPower(),
			Main.Model.User.IsCleardTutorial(TutorialClearType.DisplayedOptionalEquipment),
			OnDropCellClick,
			OnUnitExchange,
			OnPartyButtonClick,
			OnCharactersButtonClick,
			OnOptionalEquipmentButtonClick,
			OnPartyUnitLongPress,
			OnCharaCellLongPress,
			CharaThumbnailLoadHandler,
			OnEquipCellClick,
			OnEquipCellLongPress,
			EquipThumbnailLoadHandler);
	}

	private void SetupUiPartyChange()
	{
		ui.SetupUiPartyChange(
			IsAnyPartyChanged(),
			currentViewMode,
			GetCharacterListInfos(),
			selectedSortType,
			selectedUnitIndex,
			displayingPartyIndex,
			Main.Model.User.Parties.Count,
			Main.Model.User.IsCleardTutorial(TutorialClearType.DisplayedOptionalEquipment),
			OnUnitExchange,
			OnCharaCellLongPress,
			CharaThumbnailLoadHandler,
			OnEnterClick,
			OnSortButtonClick,
			OnArrowClick,
			OnPartySwipe);
	}

	private void SetupHeaderAndFooter()
	{
		var titleInfo = new HomeCtrl.TitleSetting(Localization.Get("DIC_TITLE_PARTY"));
		// In top mode the back target is home. In change mode the back button raises
		// BACK_BUTTON_KEY, which is routed through OnReceivedEvents.
		switch (currentViewMode)
		{
		case ViewMode.PartyTop:
			Main.Pages.HomeCtrl.SetupHeaderFooter(
				true,
				true,
				false,
				false,
				titleInfo,
				"home",
				null,
				null);
			break;
		case ViewMode.PartyChange:
			Main.Pages.HomeCtrl.SetupHeaderFooter(
				true,
				true,
				true,
				false,
				titleInfo,
				null,
				new string[1] { BACK_BUTTON_KEY },
				null);
			break;
		}
	}

	private void ChangePageToEquipment(Equipments.EquipmentType equipType, ulong equipNumber)
	{
		equipmentCtrl = equipmentCtrl ?? GetComponent<EquipmentCtrl>();
		// The unit comes from the committed party in the model, not from the working copy.
		equipmentCtrl.SelectedUnitId = GetSelectedPlayerUnit().Id();
		equipmentCtrl.SelectedEquipType = equipType;
		equipmentCtrl.SelectedEquipNumber = equipNumber;

		Main.ChangePage<EquipmentCtrl>();
	}

	private void ChangeViewMode(ViewMode viewMode)
	{
		// currentViewMode is stored before SetupHeaderAndFooter, because the header layout is
		// chosen from it.
		ui.ChangeViewMode(viewMode, displayingPartyIndex, selectedUnitIndex, Main.Model.User.IsCleardTutorial(TutorialClearType.DisplayedOptionalEquipment));
		currentViewMode = viewMode;
		SetupHeaderAndFooter();
	}

	private int GetPreSelectedPartyIndex()
	{
		List<Parties> sortedParties = Main.Model.User.GetNumberSortedParties();
		Parties selectedParty = Main.Model.User.GetSelectedParty();
		// FindIndex returns -1 if the selected party's id is not found in the sorted list.
		return sortedParties.FindIndex(delegate (Parties party)
		{
			return party.Id() == selectedParty.Id();
		});
	}

	private List<PlayerUnits> GetTempChangedPartyUnits(int partyIndex)
	{
		// This assumes every party has exactly three unit ids, which IsPartyChanged also assumes.
		Parties.SimpleParty party = tempChangedParties[partyIndex];
		return new List<PlayerUnits>
		{
			Main.Model.User.GetPlayerUnit(party.unitIds[0]),
			Main.Model.User.GetPlayerUnit(party.unitIds[1]),
			Main.Model.User.GetPlayerUnit(party.unitIds[2])
		};
	}

	private List<UnitInfo> GetPartyUnitInfos()
	{
		return Main.Model.User.GetUnitInfos(GetTempChangedPartyUnits(displayingPartyIndex));
	}

	private List<PartyCharacterListInfo> GetCharacterListInfos()
	{
		List<CharacterListInfo> charaListInfos
			= Main.Model.User.GetSortedFilteredCharacterListInfos(
				Main.Model.User.PlayerUnits,
				selectedSortType,
				selectedSortOrder,
				selectedFilterTypeBits);

		var partyCharaListInfos = new List<PartyCharacterListInfo>();

		for (var i = 0; i < charaListInfos.Count; ++i)
		{
			// Marks characters that are already in the displayed party's working copy, so the list
			// reflects unsaved swaps.
			bool isIncludeParty = Array.Exists(tempChangedParties[displayingPartyIndex].unitIds,
				(unitId) => unitId == charaListInfos[i].UnitInfo.unit.Id());
			var partyCharaListInfo = new PartyCharacterListInfo(charaListInfos[i], isIncludeParty);
			partyCharaListInfos.Add(partyCharaListInfo);
		}

		return partyCharaListInfos;
	}

	private PlayerUnits GetSelectedPlayerUnit()
	{
		List<Parties> sortedParties = Main.Model.User.GetNumberSortedParties();
		// This reads the committed party's units, so it can differ from the working copy while
		// edits are pending.
		return Main.Model.User.GetCurrentPartiesSortUnits(sortedParties[displayingPartyIndex])[selectedUnitIndex];
	}

	private PartyTotalPower GetPartyTotalPower()
	{
		var units = GetPartyUnitInfos();
		var unitTotalPowers = new List<ulong>();
		foreach (var unit in units)
		{
			unitTotalPowers.Add(StatusUtility.GetTotalPower(unit));
		}
		return new PartyTotalPower(unitTotalPowers.ToArray());
	}

	private bool IsAnyPartyChanged()
	{
		// Showing a different party than the selected one counts as a change. For example,
		// selected 0 and displaying 1 returns true even when no unit was swapped.
		if (selectedPartyIndex != displayingPartyIndex)
		{
			return true;
		}
		for (int i = 0; i < Main.Model.User.Parties.Count; ++i)
		{
			if (IsPartyChanged(i))
			{
				return true;
			}
		}
		return false;
	}

	private bool IsPartyChanged(int partyIndex)
	{
		Parties.SimpleParty party = tempChangedParties[partyIndex];
		Parties.SimpleParty prePartyChanged = preChangeParties[partyIndex];
		// Slots are compared in order, so two units swapped within a party also count as a change.
		for (var unitSlotIndex = 0; unitSlotIndex < 3; ++unitSlotIndex)
		{
			if (party.unitIds[unitSlotIndex] != prePartyChanged.unitIds[unitSlotIndex])
			{
				return true;
			}
		}
		return false;
	}

	private void ShowPartyPreviewUnits(int partyIndex, bool forceUpdate = false)
	{
		// Without forceUpdate, a build already running for this party is left alone. With
		// forceUpdate, it is stopped and restarted so new ids are used.
		if (runningCreatePreviewUnitsCoroutinesByPartyIndex.ContainsKey(partyIndex))
		{
			if (!forceUpdate)
			{
				return;
			}

			StopCoroutine(runningCreatePreviewUnitsCoroutinesByPartyIndex[partyIndex]);
			runningCreatePreviewUnitsCoroutinesByPartyIndex.Remove(partyIndex);
		}

		runningCreatePreviewUnitsCoroutinesByPartyIndex[partyIndex] = StartCoroutine(_ShowPartyPreviewUnits(partyIndex));
	}

	private IEnumerator _ShowPartyPreviewUnits(int partyIndex)
	{
		// The first frame is skipped, and then each unit gets its own frame, spreading preview
		// creation over several frames.
		yield return null;

		var units = GetTempChangedPartyUnits(partyIndex);
		for (var unitIndex = 0; unitIndex < units.Count; ++unitIndex)
		{
			var unit = units[unitIndex];
			UpdatePreviewUnitIfNeeded(partyIndex, unitIndex, unit.Id());
			yield return null;
		}

		// Removing the entry allows a later call for this party to start a new build.
		runningCreatePreviewUnitsCoroutinesByPartyIndex.Remove(partyIndex);
	}

	private void UpdatePreviewUnitIfNeeded(int partyIndex, int unitIndex, ulong unitId)
	{
		// A slot whose requested id already matches is skipped, including one still being built.
		if (unitCache.GetCachedUnitId(partyIndex, unitIndex) == unitId)
		{
			return;
		}

		// The id is recorded before the asynchronous creation, so the callback can tell whether
		// the slot was reassigned meanwhile.
		unitCache.StartCache(partyIndex, unitIndex, unitId);

		unitCtrl.CreatePreviewUnitFromUnit(unitId,
			delegate (SpineUnit previewUnit)
			{
				// If the page is no longer active, its UI and cache are gone, so the new unit is
				// discarded.
				if (!isActive)
				{
					previewUnit.gameObject.SetActive(false);
					UnityEngine.Object.Destroy(previewUnit.gameObject);
					return;
				}

				// The slot now expects another unit, so this older result is thrown away.
				if (unitCache.GetCachedUnitId(partyIndex, unitIndex) != unitId)
				{
					previewUnit.gameObject.SetActive(false);
					UnityEngine.Object.Destroy(previewUnit.gameObject);
					return;
				}

				// Only the selected slot is highlighted, and only in top mode.
				ui.SetPreviewUnit(previewUnit.gameObject, partyIndex, unitIndex, unitIndex == selectedUnitIndex && currentViewMode == ViewMode.PartyTop);
				unitCache.Cached(partyIndex, unitIndex, previewUnit);
				return;
			});
	}

	private void DestroyPreviewUnits()
	{
		unitCache.Clear();
	}

	private void UpdateParty(Action callback)
	{
		UIDialogProcess.Create(Main.Res);
		// Sends the displayed party's id together with every working copy. On success, the process
		// dialog closes, the home page's party units are destroyed and the callback runs. On
		// failure, an error is shown unless the app already handled it.
		Main.Model.User.UpdateParties(tempChangedParties[displayingPartyIndex].id, tempChangedParties, delegate
		{
			UIDialogProcess.Delete();
			Main.Pages.HomeCtrl.DestroyPartyUnits();
			callback();
		},
		(isAppHandleError) =>
		{
			UIDialogProcess.Delete();
			if (!isAppHandleError)
			{
				Main.Error.Call(ErrorType.Error, Localization.Get("DIC_PARTY_CHANGE_DIALOG_TITLE"), Localization.Get("DIC_PARTY_ERROR_DIALOG_MESSAGE_UPDATE_PARTIES"));
			}
		});
	}

	private void OnDropCellClick(int index)
	{
		// Slot selection applies only in top mode.
		if (currentViewMode == ViewMode.PartyChange)
		{
			return;
		}
		selectedUnitIndex = index;
		SetupUiTop(false);
	}

	private void OnPartyButtonClick()
	{
		ChangeViewMode(ViewMode.PartyChange);
		SetupUiPartyChange();
		TapjoyHelper.ShowContentOnlyOnce(TapjoyHelper.PlacementType.HelpPartyChange);
		TapjoyHelper.ShowContent(TapjoyHelper.PlacementType.PartyChange);

		// チュートリアルミッション
		Main.Model.MissionComplete.CompleteTutorialMission(TutorialMissionType.PartyChange);
	}

	private void OnPartyUnitLongPress(PlayerUnits pressedUnit)
	{
		ShowCharaDescription(pressedUnit);
	}

	private void OnCharaCellLongPress(UICharacterCell pressedCell)
	{
		ShowCharaDescription(pressedCell.PlayerUnit);
	}

	private void ShowCharaDescription(PlayerUnits playerUnit)
	{
		Main.Pages.CharaDescriptionDialog.Show(playerUnit, delegate
		{
			ui.gameObject.SetActive(true);
			// Closing the description clears the id, so it is not reopened on the next activation.
			openPlayerUnitId = CLOSE_CHARA_DESC_ID;
			SetupHeaderAndFooter();
		}, delegate
		{
			// The page UI is hidden while the description is shown and restored by the other
			// callback.
			ui.gameObject.SetActive(false);
		},
		IsAnyPartyChanged());
	}

	private void OnEquipCellClick(UIEquipmentCell clickedCell)
	{
		ChangePageToEquipment(clickedCell.EquipType, clickedCell.EquipNumber);
	}

	private void OnEquipCellLongPress(UIEquipmentCell pressedCell)
	{
		Main.Pages.EquipmentDescriptionCtrl.Show(pressedCell.EquipmentInventory, delegate(bool changedFavoriteStatus)
		{
			if (changedFavoriteStatus)
			{
				// Only a favourite change requires refreshing the cell from the model.
				pressedCell.UpdateCell(Main.Model.User.GetEquipmentInventory(pressedCell.EquipmentInventory.Id()));
			}
			ui.gameObject.SetActive(true);
			SetupHeaderAndFooter();
		}, delegate
		{
			ui.gameObject.SetActive(false);
		});
	}

	private void OnUnitExchange(int index, ulong playerUnitId)
	{
		StartCoroutine(_OnUnitExchange(index, playerUnitId));
	}

	private IEnumerator _OnUnitExchange(int index, ulong playerUnitId)
	{
		// The exchange is deferred by one frame before the working copy and UI are updated.
		yield return null;

		ReplaceUnit(displayingPartyIndex, index, playerUnitId);
		// forceUpdate is needed because a build may still be running with the old ids.
		ShowPartyPreviewUnits(displayingPartyIndex, true);
		SetupUiTop(false);

		ui.UpdateCharacterList(GetCharacterListInfos(), IsAnyPartyChanged());
	}

	private void OnEnterClick()
	{
		UpdateParty(delegate
		{
			BackToTop();
		});
	}

	private void OnSortButtonClick()
	{
		var sortDialog = UISortDialog.Create(Main.Res);

		sortDialog.SetupCharacter(selectedSortType, selectedSortOrder, selectedFilterTypeBits, delegate (SortType sortType, SortOrder sortOrder, FilterType filterTypeBits)
		{
			// The sort choice is saved immediately, so Init restores it on the next visit. The
			// filter is kept only in the field.
			PlayerPrefs.SetInt(SORT_TYPE_SAVE_KEY, (int)sortType);
			PlayerPrefs.SetInt(SORT_ORDER_SAVE_KEY, (int)sortOrder);
			PlayerPrefs.Save();

			selectedSortType = sortType;
			selectedSortOrder = sortOrder;
			selectedFilterTypeBits = filterTypeBits;
			SetupUiPartyChange();
		});
	}

	private void OnCharactersButtonClick()
	{
		Main.ChangePage<PartyCharacterListCtrl>();
	}

	private void OnOptionalEquipmentButtonClick()
	{
		Main.ChangePage<OptionalEquipmentCtrl>();
	}

	private void OnArrowClick(bool toLeft)
	{
		OnPartySwipe(toLeft);
	}

	private void OnBackButtonClick()
	{
		if (IsAnyPartyChanged())
		{
			ShowChangePageDialog(BackToTop);
		}
		else
		{
			BackToTop();
		}
	}

	private void BackToTop()
	{
		// Rebuilding the caches from the model discards unsaved edits and moves the display back
		// to the selected party. After a successful save, the rebuild picks up the new data.
		selectedUnitIndex = 0;
		StopAllCreatePreviewUnitCoroutines();

		InitPartyChangeCache();
		ShowPartyPreviewUnits(displayingPartyIndex);
		ChangeViewMode(ViewMode.PartyTop);
		SetupUiTop(false);
	}

	private void OnPartySwipe(bool toLeft)
	{
		// This is a count, so the last valid index is count minus 1. Moving left increases the
		// index.
		int partyMaxIndex = Main.Model.User.Parties.Count;

		// 最左端、最右端の場合は処理を抜ける
		if ((toLeft && displayingPartyIndex >= partyMaxIndex - 1) || (!toLeft && displayingPartyIndex <= 0))
		{
			return;
		}

		// Example: with 3 parties, displaying 1 and moving left gives 2. Displaying 2 and moving
		// left returned above.
		int newPartyIndex = toLeft ? displayingPartyIndex + 1 : displayingPartyIndex - 1;
		displayingPartyIndex = newPartyIndex;
		selectedUnitIndex = 0;

		ShowPartyPreviewUnits(displayingPartyIndex);
		SetupUiTop(false);
		SetupUiPartyChange();
	}

	private void InitPartyChangeCache()
	{
		// The page starts on the party currently selected in the model.
		displayingPartyIndex = GetPreSelectedPartyIndex();
		selectedPartyIndex = displayingPartyIndex;
		List<Parties> sortedParties = Main.Model.User.GetNumberSortedParties();

		preChangeParties.Clear();
		tempChangedParties.Clear();

		// Snapshot and working copy are built as separate SimpleParty objects from the same party,
		// so edits go only into the working list.
		foreach (Parties party in sortedParties)
		{
			preChangeParties.Add(new Parties.SimpleParty(party));
			tempChangedParties.Add(new Parties.SimpleParty(party));
		}
	}

	private void ReplaceUnit(int partyIndex, int unitIndex, ulong unitId)
	{
		Parties.SimpleParty party = tempChangedParties[partyIndex];
		// If the incoming unit is already in the party, it trades places with the unit it
		// replaces. Example: [A,B,C] with C put into slot 0 finds C at 2, writes A there, and
		// gives [C,B,A].
		int duplicateUnitIndex = Array.IndexOf(party.unitIds, unitId);
		if (duplicateUnitIndex != -1)
		{
			party.unitIds[duplicateUnitIndex] = party.unitIds[unitIndex];
		}
		party.unitIds[unitIndex] = unitId;
	}

	private void StopAllCreatePreviewUnitCoroutines()
	{
		foreach (KeyValuePair<int, Coroutine> pair in runningCreatePreviewUnitsCoroutinesByPartyIndex)
		{
			// Entries are skipped when StartCoroutine returned null.
			if (pair.Value != null)
			{
				StopCoroutine(pair.Value);
			}
		}
		runningCreatePreviewUnitsCoroutinesByPartyIndex.Clear();
	}
}
