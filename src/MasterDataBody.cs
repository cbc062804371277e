/// <summary>
/// Master data response. Any table may be absent.
/// </summary>
[System.Serializable]
public class MasterDataBody : BaseBody {
	public Config configs; //nullable
	public Worlds[] worlds; //nullable
	public Chapters[] chapters; //nullable
	public EventChapters[] event_chapters; //nullable
	public KeyItemChapters[] key_item_chapters; //nullable
	public Quests[] quests; //nullable
	public Characters[] characters; //nullable
	public CharacterParameters[] character_parameters; //nullable
	public CharacterEquipments[] character_equipments; //nullable
	public Equipments[] equipments; //nullable
	public EquipmentParameters[] equipment_parameters; //nullable
	public Skills[] skills; //nullable
	public SkillLevelEffects[] skill_level_effects; //nullable
	public SkillEffects[] skill_effects; //nullable
	public Items[] items; //nullable
	public PlayerRanks[] player_ranks; //nullable
	public Enemies[] enemies; //nullable
	public EnemyCharacters[] enemy_characters; //nullable
	public QuestIncentiveConditions[] quest_incentive_conditions; //nullable
	public EvolutionTypes[] evolution_types; //nullable
	public EvolutionRequirements[] evolution_requirements; //nullable
	public ItemEvolutionRequirements[] item_evolution_requirements; //nullable
	public Gachas[] gachas; //nullable
	public EventGachas[] event_gachas; //nullable
	public GachaFeatures[] gacha_features; //nullable
	public GachaDetails[] gacha_details; //nullable
	public StampCategories[] stamp_categories; //nullable
	public StoreCoinProducts[] store_coin_products; //nullable
	public Helps[] helps; //nullable
	public HelpCategories[] help_categories; //nullable
	public ClientAssetBundleVersions[] client_asset_bundle_versions; //nullable
	public DailyMissions[] daily_missions; //nullable
	public MissionIncentives[] mission_incentives; //nullable
	public Missions[] missions; //nullable
	public GuerrillaEvents[] guerrilla_events; //nullable
	public WeekdayEvents[] weekday_events; //nullable
	public QuestStampIncentives[] quest_stamp_incentives; //nullable
	public Presents[] presents; //nullable
	public Promotions[] promotions; //nullable
	public PromotionPresents[] promotion_presents; //nullable
	public GachaTickets[] gacha_tickets; //nullable

	/// <summary>
	/// Global settings. This is an object, not a table.
	/// </summary>
	public class Config {
		public float material_exp_rate; //nullable
		public ulong equipment_storage_max_capacity; //nullable
		public ulong[] clan_requirement_total_powers; //nullable
	}

	/// <summary>
	/// Total number of rows in all tables. A null table counts as 0, and configs is not counted.
	/// For example, 3 worlds plus 5 quests with all other tables null gives 8. A new table field
	/// must also be added here or it will be left out of the total.
	/// </summary>
	public int CalcAllRecodeCount() {
		int num = 0;
		if (worlds != null) {
			num += worlds.Length;
		}

		if (chapters != null) {
			num += chapters.Length;
		}

		if (event_chapters != null) {
			num += event_chapters.Length;
		}

		if (key_item_chapters != null) {
			num += key_item_chapters.Length;
		}

		if (quests != null) {
			num += quests.Length;
		}

		if (characters != null) {
			num += characters.Length;
		}

		if (character_parameters != null) {
			num += character_parameters.Length;
		}

		if (character_equipments != null) {
			num += character_equipments.Length;
		}

		if (equipments != null) {
			num += equipments.Length;
		}

		if (equipment_parameters != null) {
			num += equipment_parameters.Length;
		}

		if (skills != null) {
			num += skills.Length;
		}

		if (skill_level_effects != null) {
			num += skill_level_effects.Length;
		}

		if (skill_effects != null) {
			num += skill_effects.Length;
		}

		if (items != null) {
			num += items.Length;
		}

		if (player_ranks != null) {
			num += player_ranks.Length;
		}

		if (enemies != null) {
			num += enemies.Length;
		}

		if (enemy_characters != null) {
			num += enemy_characters.Length;
		}

		if (quest_incentive_conditions != null) {
			num += quest_incentive_conditions.Length;
		}

		if (evolution_types != null) {
			num += evolution_types.Length;
		}

		if (evolution_requirements != null) {
			num += evolution_requirements.Length;
		}

		if (item_evolution_requirements != null) {
			num += item_evolution_requirements.Length;
		}

		if (gachas != null) {
			num += gachas.Length;
		}

		if (event_gachas != null) {
			num += event_gachas.Length;
		}

		if (gacha_features != null) {
			num += gacha_features.Length;
		}

		if (gacha_details != null) {
			num += gacha_details.Length;
		}

		if (stamp_categories != null) {
			num += stamp_categories.Length;
		}

		if (store_coin_products != null) {
			num += store_coin_products.Length;
		}

		if (helps != null) {
			num += helps.Length;
		}

		if (help_categories != null) {
			num += help_categories.Length;
		}

		if (client_asset_bundle_versions != null) {
			num += client_asset_bundle_versions.Length;
		}

		if (daily_missions != null) {
			num += daily_missions.Length;
		}

		if (mission_incentives != null) {
			num += mission_incentives.Length;
		}

		if (missions != null) {
			num += missions.Length;
		}

		if (guerrilla_events != null) {
			num += guerrilla_events.Length;
		}

		if (weekday_events != null) {
			num += weekday_events.Length;
		}

		if (quest_stamp_incentives != null) {
			num += quest_stamp_incentives.Length;
		}

		if (presents != null) {
			num += presents.Length;
		}

		if (promotions != null) {
			num += promotions.Length;
		}

		if (promotion_presents != null) {
			num += promotion_presents.Length;
		}

		if (gacha_tickets != null) {
			num += gacha_tickets.Length;
		}

		return num;
	}
}
