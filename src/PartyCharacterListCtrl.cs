/*
 * Configures the party screen's character list with its own resource and sort-preference keys and
 * a header titled from the localized character-list string. Tapping or long-pressing a cell opens
 * the same character description dialog.
 */
using UnityEngine;

public class PartyCharacterListCtrl : CharacterListCtrl
{
	protected override string RES_KEY_UI_CHARACTER_LIST { get { return "ui_party_character_list"; } }

	protected override string SortTypeSaveKey { get { return "party_character_list_sort_type"; } }

	protected override string SortOrderSaveKey { get { return "party_character_list_sort_order"; } }

	protected override void SetupHeaderAndFooter()
	{
		Main.Pages.HomeCtrl.SetupHeaderFooter(
			true,
			true,
			true,
			false,
			new HomeCtrl.TitleSetting(Localization.Get("DIC_HEADER_TITLE_CHARACTER_LIST")),
			"party",
			null,
			GetSortButtonSetting()
		);
	}

	protected override void OnCharacterListCellClick(UICharacterCell clickedCell)
	{
		ShowCharaDescription(clickedCell.PlayerUnit);
	}

	protected override void OnCharacterListCellLongPress(UICharacterCell pressedCell)
	{
		ShowCharaDescription(pressedCell.PlayerUnit);
	}

	/// <summary>
	/// Briefly locks the page, then opens the description dialog with two callbacks. One shows the
	/// list UI again and rebuilds the header and footer. The other hides the list UI.
	/// </summary>
	private void ShowCharaDescription(PlayerUnits unit)
	{
		MainCtrl.PageLockMomentarily();
		Main.Pages.CharaDescriptionDialog.Show(
			unit,
			() =>
			{
				SetActiveCharacterListUi(true);
				SetupHeaderAndFooter();
			},
			() => SetActiveCharacterListUi(false),
			false
		);
	}
}
