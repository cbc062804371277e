/*
 * Evolution variant of the shared equipment list page. It supplies its own resource keys, sort
 * save keys, header and list data, and when a cell is clicked it passes the chosen entry and its
 * equipped flags to EquipmentEvolutionCtrl and changes to that page.
 */
using System;

public class EquipmentEvolutionListCtrl : EquipmentListCtrl
{
    private EquipmentEvolutionCtrl equipmentEvolutionCtrl;
    private EquipmentDescriptionCtrl equipDescriptionCtrl;
    
    protected override string RES_KEY_UI_EQUIPMENT_LIST {
        get { return "ui_equipment_evolution_list"; }
    }
    protected override string RES_KEY_BG {
        get { return "bg_equipment_evolution_list"; }
    }
    /// <summary>
    /// Distinct save keys keep this list's sort type and order stored apart from other equipment
    /// lists.
    /// </summary>
    protected override string SortTypeSaveKey
    {
        get { return "equip_evolution_list_sort_type"; }
    }
    protected override string SortOrderSaveKey
    {
        get { return "equip_evolution_list_sort_order"; }
    }
    protected override EquipmentInfo[] Infos {
        get
        {
            // Gets all entries except bare-hand ones as evolution list infos, sorted and filtered
            // by the base class's current sort type, order and filter bits.
            var evolutionListInfo = Main.Model.User.GetSortedFilteredEquipmentEvolutionListInfos(Main.Model.User.GetEquipmentInventoriesWithoutBareHand(), selectedSortType, selectedSortOrder, selectedFilterTypeBits).ToArray();
            var infos = new EquipmentInfo[evolutionListInfo.Length];
            // Copies element by element into a new array of the base element type that the base
            // class expects.
            Array.Copy(evolutionListInfo, infos, evolutionListInfo.Length);

            return infos;
        }
    }

    protected override void SetupHeaderAndFooter()
    {
        Main.Pages.HomeCtrl.SetupHeaderFooter(true, true, true, false, new HomeCtrl.TitleSetting(Localization.Get("DIC_HEADER_TITLE_EQUIPMENT_EVOLUTION")), "enhance_top", null, GetSortButtonSetting());
    }

    protected override void OnEquipmentListCellClicked(UIEquipmentCell clickedCell)
    {
        // Finds the controller on the same GameObject once and reuses it; its properties must be
        // set before ChangePage because its OnActive reads them.
        equipmentEvolutionCtrl = equipmentEvolutionCtrl ?? GetComponent<EquipmentEvolutionCtrl>();
        equipmentEvolutionCtrl.SelectedEquipmentInventoryId = clickedCell.EquipmentInventory.Id();
        equipmentEvolutionCtrl.IsEquipped = clickedCell.EquipmentInfo.isUnitEquipped;
        equipmentEvolutionCtrl.IsOptionalEquipped = clickedCell.EquipmentInfo.isOptionalEquipped;
        Main.ChangePage<EquipmentEvolutionCtrl>();
    }

    /// <summary>
    /// The help placement is requested once only, then the evolution placement.
    /// </summary>
    protected override void ShowTapjoyContents()
    {
        TapjoyHelper.ShowContentOnlyOnce(TapjoyHelper.PlacementType.HelpEquipmentEvolution);
        TapjoyHelper.ShowContent(TapjoyHelper.PlacementType.EquipmentEvolution);
    }

    /// <summary>
    /// Marks the equipment evolution tutorial mission as complete.
    /// </summary>
    protected override void CompleteMission()
    {
        Main.Model.MissionComplete.CompleteTutorialMission(TutorialMissionType.EquipmentEvolution);
    }
}
