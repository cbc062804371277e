/*
 * Adapts the shared character list for picking a unit to evolve. It supplies its own UI,
 * background and sort-preference keys, an evolution-specific sorted and filtered list, a header
 * whose back target is the enhance top page, help content and a tutorial mission. Tapping a cell
 * passes the unit id and this page's back key to CharacterEvolutionCtrl on the same GameObject,
 * then changes to that page. Long press opens the description dialog instead.
 */
using System;
using System.Linq;

public class CharacterEvolutionListCtrl : CharacterListCtrl
{
    private CharacterEvolutionCtrl charaEvolutionCtrl;

    protected override string RES_KEY_UI_CHARACTER_LIST { get { return "ui_character_evolution_list"; } }
    protected override string RES_KEY_BG { get { return "bg_character_evolution_list"; } }
    protected override string SortTypeSaveKey { get { return "character_evolution_list_sort_type"; } }
    protected override string SortOrderSaveKey { get { return "character_evolution_list_sort_order"; } }
    /// <summary>
    /// Sorts and filters using the selections held by the base list, then copies the results
    /// element by element into a new CharacterListInfo array for the base class.
    /// </summary>
    protected override CharacterListInfo[] Infos
    {
        get
        {
            var list = Main.Model.User.GetSortedFilteredCharacterEvolutionListInfos(Main.Model.User.PlayerUnits, selectedSortType, selectedSortOrder, selectedFilterTypeBits).ToArray(); // リストをソート
            var infos = new CharacterListInfo[list.Length];
            Array.Copy(list, infos, list.Length); // リストのInfoをキャラ一覧に表示するリストにコピー
            return infos;
        }
    }

    protected override void SetupHeaderAndFooter()
    {
        Main.Pages.HomeCtrl.SetupHeaderFooter(true, true, true, false, new HomeCtrl.TitleSetting(Localization.Get("DIC_HEADER_TITLE_CHARACTER_EVOLUTION")), "enhance_top", null, GetSortButtonSetting());
    }

    protected override void OnCharacterListCellClick(UICharacterCell clickedCell)
    {
        // Resolved once and cached. The id and back key must be set before ChangePage, because the
        // evolution page reads them when it activates.
        charaEvolutionCtrl = charaEvolutionCtrl ?? GetComponent<CharacterEvolutionCtrl>();
        charaEvolutionCtrl.BackCtrl = "character_evolution_list";
        charaEvolutionCtrl.SelectedPlayerUnitId = clickedCell.PlayerUnit.Id();
        Main.ChangePage<CharacterEvolutionCtrl>(null, true);
    }

    /// <summary>
    /// The list UI is hidden while the description dialog is open and restored, with its header,
    /// when it closes.
    /// </summary>
    protected override void OnCharacterListCellLongPress(UICharacterCell pressedCell)
    {
        Main.Pages.CharaDescriptionDialog.Show(pressedCell.PlayerUnit, () =>
            {
                SetActiveCharacterListUi(true);
                SetupHeaderAndFooter();
            }, () => SetActiveCharacterListUi(false), false);
    }

    protected override void ShowTapjoyContents()
    {
        // The help content uses the show-once variant, while the evolution content is requested
        // normally.
        TapjoyHelper.ShowContentOnlyOnce(TapjoyHelper.PlacementType.HelpCharacterEvolution);
        TapjoyHelper.ShowContent(TapjoyHelper.PlacementType.CharacterEvolution);
    }

    protected override void CompleteMission()
    {
        Main.Model.MissionComplete.CompleteTutorialMission(TutorialMissionType.CharacterEvolution);
    }
}
