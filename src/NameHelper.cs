/*
 * Builds the string names used to load sprites, asset bundles, audio clips, scenario jump labels
 * and localized labels from numeric ids and enum values. Most methods are a single format string;
 * equipment asset names divide the id by 1000 so a block of a thousand ids shares one asset, and
 * D3 or D4 specifiers zero-pad numbers. Enum-keyed lookups return fixed names, with string.Empty
 * or a fallback for values they do not list. Only the sort label and key-item name reach outside
 * formatting, into Localization and a base item record.
 */
using UnityEngine;

public class NameHelper
{
	/// <summary>
	/// Divisor for equipment asset names: ids 12000 to 12999 all give suffix 12, since integer
	/// division drops the remainder.
	/// </summary>
	private const int EQUIPMENT_RESOURCE_DIVISION = 1000;
	private const string ItemThumbnailCoin = "item_thumbnail_0001";
	private const string ItemThumbnailGold = "item_thumbnail_0002";
	private const string ItemThumbnailPackage = "item_thumbnail_0003";

	public static string GetEquipmentThumbnailAssetName (ulong equipmentId)
	{
		return string.Format ("equipment_thumbnail_{0}", equipmentId / EQUIPMENT_RESOURCE_DIVISION);
	}

	public static string GetEquipmentImageAssetName (ulong equipmentId)
	{
		return string.Format ("equipment_image_{0}", equipmentId / EQUIPMENT_RESOURCE_DIVISION);
	}

	public static string GetGachaBundleKey (ulong gachaId)
	{
		return string.Format ("gacha_{0}", gachaId);
	}

	public static string GetPromotionPresentBundleKey (ulong promotionId)
	{
		return string.Format ("promotion_present_{0}", promotionId);
	}

	/// <summary>
	/// Example: PurchasedCoin with cost 300 gives gacha_btn_draw_purchase_300; a cost type not
	/// listed gets no infix, so cost 300 gives gacha_btn_draw300.
	/// </summary>
	public static string GetGachaDrawSpriteName (Gachas.Types.CostType costType, ulong cost)
	{
		var spriteName = "gacha_btn_draw";
		switch (costType) {
		case Gachas.Types.CostType.PurchasedCoin:
			spriteName += "_purchase_";
			break;
		case Gachas.Types.CostType.FreeGold:
			spriteName += "_free_";
			break;
		case Gachas.Types.CostType.Ticket:
			spriteName += "_ticket_";
			break;
		}
		spriteName += cost;

		return spriteName;
	}

	public static string GetGachaDrawLimitCountSpriteName (ulong count)
	{
		return string.Format ("gacha_limit_count_{0}", count);
	}

	public static string GetAvatarArmorAssetName (ulong equipmentId)
	{
		return string.Format ("equipments_armor_{0}", equipmentId / EQUIPMENT_RESOURCE_DIVISION);
	}

	public static string GetAvatarWeaponAssetName (ulong equipmentId)
	{
		return string.Format ("equipments_weapon_{0}", equipmentId / EQUIPMENT_RESOURCE_DIVISION);
	}

	public static string GetItemThumbnailAssetName (ulong itemId)
	{
		return string.Format ("item_thumbnail_{0}", itemId);
	}

	public static string GetEvolutionAnimationItemAssetName (ulong itemId)
	{
		return string.Format ("evolution_item_{0}", itemId);
	}

	public static string GetCharacterThumbnailFrameSpriteName (ulong rarity, bool withElementIcon = true)
	{
		// D4 pads the rarity to four digits, so rarity 3 gives thumbnail_character_frame_0003,
		// while values above 9999 keep all their digits; passing false selects the ranking variant
		// of the frame.
		if (withElementIcon)
			return string.Format ("thumbnail_character_frame_{0:D4}", rarity);
		else
			return string.Format ("thumbnail_character_frame_ranking_{0:D4}", rarity);
	}

	public static string GetEquipmentThumbnailFrameSpriteName (ulong rarity)
	{
		return string.Format ("thumbnail_equipment_frame_{0:D4}", rarity);
	}

    public static string GetEquipmentThumbnailBackgroundSpriteName(ulong rarity)
    {
        return string.Format("thumbnail_equipment_bg_{0:D4}", rarity);
    }

    public static string GetEquipmentCategorySpriteName (ulong equipmentCategory)
	{
		return string.Format ("equipment_category_{0}", equipmentCategory);
	}

	public static string GetSkillIconSpriteName (ulong skillIcon)
	{
		return string.Format ("skillicon_{0}", skillIcon);
	}
	
	public static string GetElementSpriteName (ElementType elementType)
	{
		// Element types not listed here fall to the default and give an empty sprite name.
		switch (elementType) {
		case ElementType.Unknown: return "icon_element_none";
		case ElementType.Fire: return "icon_element_fire";
		case ElementType.Water: return "icon_element_water";
		case ElementType.Wood: return "icon_element_wind";
		case ElementType.Light: return "icon_element_light";
		case ElementType.Dark: return "icon_element_dark";
		default: return string.Empty;
		}
	}
	
	public static string GetCharacterStandSpriteName (ulong rarity)
	{
		return string.Format ("character_stand_{0:D4}", rarity);
	}

	public static string GetPlayerNumberSpriteName (int playerNum)
	{
		return string.Format ("battle_player_num_room_{0}", playerNum);
	}

	public static string GetRankingCrownSpriteName (long rank)
	{
		// Only ranks 1 to 3 have crown sprites; every other rank, including 0 and negatives,
		// returns string.Empty.
		switch (rank) {
		case 1: return "common_icon_crown_gold";
		case 2: return "common_icon_crown_silver";
		case 3: return "common_icon_crown_bronze";
		}
		return string.Empty;
	}

	public static string GetRankingLabelSpriteName (long rank)
	{
		// Same 1 to 3 rule as the crown sprites; any other rank gives string.Empty.
		switch (rank) {
		case 1: return "ranking_icon_first";
		case 2: return "ranking_icon_second";
		case 3: return "ranking_icon_third";
		}
		return string.Empty;
	}

	public static string GetIncentiveThumbnailSpriteName (IncentiveType incentiveType)
	{
		// Optional weapon and accessory incentives share the package thumbnail; unlisted incentive
		// types give string.Empty.
		switch (incentiveType) {
		case IncentiveType.Purchase_coin: return ItemThumbnailCoin;
		case IncentiveType.Free_coin: return ItemThumbnailGold;
		case IncentiveType.Optional_weapon: 
		case IncentiveType.Optional_accessory: return ItemThumbnailPackage;
		}
		return string.Empty;
	}

	public static string GetSortLabel (SortType sortType)
	{
		// Starts empty so a sort type without a case returns an empty label; each listed type
		// reads its text through Localization.Get.
		var label = string.Empty;
		switch (sortType) {
		case SortType.GetTime: label = Localization.Get ("DIC_SORT_GET_TIME"); break;
		case SortType.Rarity: label = Localization.Get ("DIC_SORT_RARITY"); break;
		case SortType.Level: label = Localization.Get ("DIC_SORT_LEVEL"); break;
		case SortType.TotalPower: label = Localization.Get ("DIC_SORT_TOTALPOWER"); break;
		case SortType.HP: label = Localization.Get ("DIC_SORT_HP"); break;
		case SortType.Attack: label = Localization.Get ("DIC_SORT_ATTACK"); break;
		case SortType.Defense: label = Localization.Get ("DIC_SORT_DEFENSE"); break;
		case SortType.MagicAttack: label = Localization.Get ("DIC_SORT_MAGIC_ATTACK"); break;
		case SortType.MagicDefense: label = Localization.Get ("DIC_SORT_MAGIC_DEFENSE"); break;
		case SortType.Element: label = Localization.Get ("DIC_SORT_ELEMENT"); break;
		}
		return label;
	}

	public static string GetUtageJumpToLabel (ulong questId)
	{
		// Builds the jump label for a quest in the scenario, e.g. quest id 5 gives quest_5.
		return string.Format ("quest_{0}", questId);
	}
	
	public static string GetScenarioStandSpineBundleKey (ulong characterId)
	{
		return string.Format ("character_stand_{0}", characterId);
	}
	
	///// 敵
	public static string GetEnemyAssetBundleKey (ulong enemyId)
	{
		// D4 pads enemy ids, so enemy 7 gives enemy_0007.
		return string.Format ("enemy_{0:D4}", enemyId);
	}
	
	///// 背景
	public static string GetChapterBgBundleKey (ulong bgId)
	{
		return string.Format ("bg_chapter_{0}", bgId);
	}
	
	public static string GetChapterListBgBundleKey (ulong chapterId)
	{
		return string.Format ("quest_list_chapter_{0:D4}", chapterId);
	}
	
	public static string GetQuestListCellBgName (Quests.QuestType questType)
	{
		// Default cell background; only ScenarioOnly quests switch to the pink variant.
		var name = "common_list_middle";
		switch (questType) {
		case Quests.QuestType.ScenarioOnly:
			name = "common_list_middle_pink";
			break;
		}
		return name;
	}
	
	public static string GetAnnouncementBannerName (ulong announcementsId)
	{
		return string.Format ("banner_mypage_{0:D4}", announcementsId);
	}

	public static string GetCommonAtlasPresentIcon (PresentType presentType)
	{
		// Unlisted present types fall through to the package thumbnail, the same name
		// AdditionalEquipmentInventory returns, so this never returns an empty string.
		switch (presentType) {
		case PresentType.PurchasedCoin:
			return ItemThumbnailCoin;
		case PresentType.Gold:
			return ItemThumbnailGold;
		case PresentType.AdditionalEquipmentInventory:
			return ItemThumbnailPackage;			
		}
		return ItemThumbnailPackage;
	}

	public static string GetDownloadTips (ulong tipsId)
	{
		return string.Format ("tutorial_tips_character_{0}", tipsId);
	}
	
	public static string GetKeyTypeName (Items.KeyItemType keyType)
	{
		// The key item enum value is cast to ulong and used as the primary key of a base item
		// record whose Name() is returned, so the enum values must equal those item ids.
		return BaseItemsPeer.RetrieveByPK ((ulong)keyType, null).Name ();
	}

	public static string GetSeName (ulong seId)
	{
		return string.Format ("se_{0}", seId);
	}

	public static string GetSeName (SeType type)
	{
		// The enum value is used directly as the SE id, so SeType values must equal the numbers in
		// the se_ names.
		return GetSeName ((ulong)type);
	}

	public static string GetBgmName (ulong bgmId)
	{
		// D4 pads BGM ids: id 12 gives bgm_0012.
		return string.Format ("bgm_{0:D4}", bgmId);
	}

	public static string GetBgmName (BgmType type)
	{
		return GetBgmName ((ulong)type);
	}

	public static string GetVoiceName (ulong characterId, VoiceType type)
	{
		return GetVoiceName (characterId, (ulong)type);
	}

	public static string GetVoiceName (ulong characterId, ulong voiceId)
	{
		// Example: character 10 with voice 7 gives character_voice_10_007, and
		// GetVoiceBundleName(10) gives the matching bundle name character_voice_10.
		return string.Format ("character_voice_{0}_{1:D3}", characterId, voiceId);
	}

	public static string GetVoiceBundleName (ulong characterId)
	{
		return string.Format ("character_voice_{0}", characterId);
	}

	public static string GetEquipmentGenderSpriteName (Characters.GenderType gender)
	{
		// Genders other than Man and Woman return string.Empty.
		switch (gender) {
		case Characters.GenderType.Man: return "common_icon_men";
		case Characters.GenderType.Woman: return "common_icon_women";
		}
		return string.Empty;
	}
}
