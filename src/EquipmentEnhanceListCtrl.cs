/// <summary>
/// Adapts the shared equipment list page as the entry point to enhancement, supplying its own
/// resource keys, sort save keys, header title, Tapjoy placements and tutorial mission. Tapping a
/// cell finds the EquipmentEnhanceCtrl on the same GameObject and caches it after the first lookup.
/// It then writes the item id and the two equipped flags onto that controller before changing to
/// its page, because that page reads them when it activates. The help placement is shown only once,
/// and the enhance placement each time.
/// </summary>
public class EquipmentEnhanceListCtrl: EquipmentListCtrl
{
    private EquipmentEnhanceCtrl equipmentEnhanceCtrl;
    private EquipmentDescriptionCtrl equipDescriptionCtrl;

    protected override string RES_KEY_UI_EQUIPMENT_LIST
    {
        get { return "ui_equipment_enhance_list"; }
    }

    protected override string RES_KEY_BG
    {
        get { return "bg_equipment_enhance_list"; }
    }

    protected override string SortTypeSaveKey
    {
        get { return "equip_enhance_list_sort_type"; }
    }

    protected override string SortOrderSaveKey
    {
        get { return "equip_enhance_list_sort_order"; }
    }

    protected override void SetupHeaderAndFooter()
    {
        Main.Pages.HomeCtrl.SetupHeaderFooter(true, true, true, false,
                                              new HomeCtrl.TitleSetting(
                                                  Localization.Get("DIC_HEADER_TITLE_EQUIPMENT_ENHANCE")),
                                              "enhance_top",
                                              null,
                                              GetSortButtonSetting()
                                             );
    }

    protected override void OnEquipmentListCellClicked(UIEquipmentCell clickedCell)
    {
        equipmentEnhanceCtrl = equipmentEnhanceCtrl ?? GetComponent<EquipmentEnhanceCtrl>();
        equipmentEnhanceCtrl.SelectedEquipmentInventoryId = clickedCell.EquipmentInventory.Id();
        equipmentEnhanceCtrl.IsEquipped = clickedCell.EquipmentInfo.isUnitEquipped;
        equipmentEnhanceCtrl.IsOptionalEquipped = clickedCell.EquipmentInfo.isOptionalEquipped;
        Main.ChangePage<EquipmentEnhanceCtrl>();
    }

    protected override void ShowTapjoyContents()
    {
        TapjoyHelper.ShowContentOnlyOnce(TapjoyHelper.PlacementType.HelpEquipmentEnhance);
        TapjoyHelper.ShowContent(TapjoyHelper.PlacementType.EquipmentEnhance);
    }

    protected override void CompleteMission()
    {
        Main.Model.MissionComplete.CompleteTutorialMission(TutorialMissionType.EquipmentEnhance);
    }
}
