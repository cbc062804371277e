/// <summary>
/// Master data payload with one Config object and one array per table, covering worlds and chapters
/// through gachas, missions, events, presents and gacha tickets; any array may be absent.
/// CalcAllRecodeCount totals the rows across all 40 table arrays and skips absent ones. Config is a
/// single object of settings, not a table, so it is left out of that total.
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
	/// Holds scalar settings rather than table rows: a float exp rate for materials, an equipment
	/// storage cap, and an array of clan total-power thresholds.
	/// </summary>
	public class Config {
		public float material_exp_rate; //nullable
		public ulong equipment_storage_max_capacity; //nullable
		public ulong[] clan_requirement_total_powers; //nullable
	}

	/// <summary>
	/// Adds Length over the 40 table arrays in declaration order. The order does not change the
	/// total, but any new array field needs its own null-guarded block here, or its rows go
	/// uncounted.
	/// </summary>
	public int CalcAllRecodeCount() {
		// Starting at zero means a payload with every array absent returns 0.
		int recordCount = 0;
		// Each block skips a null array instead of reading its Length, because any table may be
		// absent from the payload.
		if (worlds != null) {
			recordCount += worlds.Length;
		}

		if (chapters != null) {
			recordCount += chapters.Length;
		}

		if (event_chapters != null) {
			recordCount += event_chapters.Length;
		}

		if (key_item_chapters != null) {
			recordCount += key_item_chapters.Length;
		}

		if (quests != null) {
			recordCount += quests.Length;
		}

		if (characters != null) {
			recordCount += characters.Length;
		}

		if (character_parameters != null) {
			recordCount += character_parameters.Length;
		}

		if (character_equipments != null) {
			recordCount += character_equipments.Length;
		}

		if (equipments != null) {
			recordCount += equipments.Length;
		}

		if (equipment_parameters != null) {
			recordCount += equipment_parameters.Length;
		}

		if (skills != null) {
			recordCount += skills.Length;
		}

		if (skill_level_effects != null) {
			recordCount += skill_level_effects.Length;
		}

		if (skill_effects != null) {
			recordCount += skill_effects.Length;
		}

		if (items != null) {
			recordCount += items.Length;
		}

		if (player_ranks != null) {
			recordCount += player_ranks.Length;
		}

		if (enemies != null) {
			recordCount += enemies.Length;
		}

		if (enemy_characters != null) {
			recordCount += enemy_characters.Length;
		}

		if (quest_incentive_conditions != null) {
			recordCount += quest_incentive_conditions.Length;
		}

		if (evolution_types != null) {
			recordCount += evolution_types.Length;
		}

		if (evolution_requirements != null) {
			recordCount += evolution_requirements.Length;
		}

		if (item_evolution_requirements != null) {
			recordCount += item_evolution_requirements.Length;
		}

		if (gachas != null) {
			recordCount += gachas.Length;
		}

		if (event_gachas != null) {
			recordCount += event_gachas.Length;
		}

		if (gacha_features != null) {
			recordCount += gacha_features.Length;
		}

		if (gacha_details != null) {
			recordCount += gacha_details.Length;
		}

		if (stamp_categories != null) {
			recordCount += stamp_categories.Length;
		}

		if (store_coin_products != null) {
			recordCount += store_coin_products.Length;
		}

		if (helps != null) {
			recordCount += helps.Length;
		}

		if (help_categories != null) {
			recordCount += help_categories.Length;
		}

		if (client_asset_bundle_versions != null) {
			recordCount += client_asset_bundle_versions.Length;
		}

		if (daily_missions != null) {
			recordCount += daily_missions.Length;
		}

		if (mission_incentives != null) {
			recordCount += mission_incentives.Length;
		}

		if (missions != null) {
			recordCount += missions.Length;
		}

		if (guerrilla_events != null) {
			recordCount += guerrilla_events.Length;
		}

		if (weekday_events != null) {
			recordCount += weekday_events.Length;
		}

		if (quest_stamp_incentives != null) {
			recordCount += quest_stamp_incentives.Length;
		}

		if (presents != null) {
			recordCount += presents.Length;
		}

		if (promotions != null) {
			recordCount += promotions.Length;
		}

		if (promotion_presents != null) {
			recordCount += promotion_presents.Length;
		}

		if (gacha_tickets != null) {
			recordCount += gacha_tickets.Length;
		}

		// For example, 3 worlds, 10 chapters and 25 quests with every other array null returns 38.
		return recordCount;
	}
}
