/// <summary>
/// Supplies the text and icon for a tutorial-clear dialog for each of four clear types. Description
/// and ButtonTitle fetch localized strings by dictionary key, while IconSpriteName returns the name
/// of a sprite in a UI atlas. All three methods switch over the same four cases, so a new clear
/// type needs an entry in each. Unmapped values differ by method: Description returns an empty
/// string, while IconSpriteName and ButtonTitle return null, so callers that show an icon or title
/// must handle null. The event-quest icon is "quest_btn_event", which lacks the tutorial_icon
/// prefix the other three icons share.
/// </summary>
internal static class TutorialClearTypeExtension
{
    public static string Description(this TutorialClearType clearType)
    {
        switch (clearType)
        {
            case TutorialClearType.DisplayedFirstLandedHome:
                return Localization.Get("DIC_TUTORIAL_CLEAR_DIALOG_LANDED_HOME_DESC");
            case TutorialClearType.DisplayedOptionalEquipment:
                return Localization.Get("DIC_TUTORIAL_CLEAR_DIALOG_OPEN_OPTIONAL_EQUIPMENT_DESC");
            case TutorialClearType.DisplayedEventQuest:
                return Localization.Get("DIC_TUTORIAL_CLEAR_DIALOG_OPEN_EVENT_QUEST_DESC");
            case TutorialClearType.DisplayedMultiQuest:
                return Localization.Get("DIC_TUTORIAL_CLEAR_DIALOG_OPEN_MULTI_QUEST_DESC");
            default:
                return string.Empty;
        }
    }

    // UIAtlas に格納されたスプライト名を返す
    public static string IconSpriteName(this TutorialClearType clearType)
    {
        switch (clearType)
        {
            case TutorialClearType.DisplayedFirstLandedHome:
                return "tutorial_icon_stone";
            case TutorialClearType.DisplayedOptionalEquipment:
                return "tutorial_icon_auxiliaryequipment";
            case TutorialClearType.DisplayedEventQuest:
                return "quest_btn_event";
            case TutorialClearType.DisplayedMultiQuest:
                return "tutorial_icon_coop";
            default:
                return null;
        }
    }

    public static string ButtonTitle(this TutorialClearType clearType)
    {
        switch (clearType)
        {
            case TutorialClearType.DisplayedFirstLandedHome:
                return Localization.Get("DIC_TUTORIAL_CLEAR_DIALOG_LANDED_HOME_BUTTON");
            case TutorialClearType.DisplayedOptionalEquipment:
                return Localization.Get("DIC_TUTORIAL_CLEAR_DIALOG_OPEN_OPTIONAL_EQUIPMENT_BUTTON");
            case TutorialClearType.DisplayedEventQuest:
                return Localization.Get("DIC_TUTORIAL_CLEAR_DIALOG_OPEN_EVENT_QUEST_BUTTON");
            case TutorialClearType.DisplayedMultiQuest:
                return Localization.Get("DIC_TUTORIAL_CLEAR_DIALOG_OPEN_MULTI_QUEST_BUTTON");
            default:
                return null;
        }
    }
}
