/*
 * Specializes the shared character list page as the entry point for enhancement. It supplies its
 * own resource keys, sort save keys, and a header with a localized title and sort button. It also
 * sets the Tapjoy placements and the tutorial mission to complete. Tapping a unit switches to
 * CharacterEnhanceCtrl with that unit's id, and a long press opens the description dialog while
 * the list is hidden.
 */
using UnityEngine;

public class CharacterEnhanceListCtrl : CharacterListCtrl
{
    protected override string RES_KEY_UI_CHARACTER_LIST
    {
        get { return "ui_character_enhance_list"; }
    }
    protected override string RES_KEY_BG
    {
        get { return "bg_character_enhance_list"; }
    }

    /// <summary>
    /// Keys under which this list stores its chosen sort type and sort order.
    /// </summary>
    protected override string SortTypeSaveKey
    {
        get { return "character_enhance_list_sort_type"; }
    }

    protected override string SortOrderSaveKey
    {
        get { return "character_enhance_list_sort_order"; }
    }

    protected override void SetupHeaderAndFooter()
    {
        Main.Pages.HomeCtrl.SetupHeaderFooter(
            true,
            true,
            true,
            false,
            new HomeCtrl.TitleSetting(Localization.Get("DIC_HEADER_TITLE_CHARACTER_ENHANCE")),
            "enhance_top",
            null,
            GetSortButtonSetting()
        );
    }

    protected override void OnCharacterListCellClick(UICharacterCell clickedCell)
    {
        Main.ChangePage<CharacterEnhanceCtrl>(new CharacterEnhanceCtrl.PageEvent(clickedCell.PlayerUnit.Id()));
    }

    protected override void OnCharacterListCellLongPress(UICharacterCell pressedCell)
    {
        Main.Pages.CharaDescriptionDialog.Show(pressedCell.PlayerUnit, delegate ()
        {
            SetActiveCharacterListUi(true);
            SetupHeaderAndFooter();
        }, delegate ()
        {
            SetActiveCharacterListUi(false);
        });
    }

    /// <summary>
    /// The help placement goes through the show-once call, and the enhance placement through the
    /// plain show call.
    /// </summary>
    protected override void ShowTapjoyContents()
    {
        TapjoyHelper.ShowContentOnlyOnce(TapjoyHelper.PlacementType.HelpCharacterEnhance);
        TapjoyHelper.ShowContent(TapjoyHelper.PlacementType.CharacterEnhance);
    }

    protected override void CompleteMission()
    {
        Main.Model.MissionComplete.CompleteTutorialMission(TutorialMissionType.CharacterEnhance);
    }
}
