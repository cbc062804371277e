/*
 * Builds a flat snapshot of one character for a detail screen. It can be built from three sources:
 * a locally owned UnitInfo with its equipment inventories, a FriendBody.Body server record plus
 * values the caller has already looked up, or bare master data with a main weapon inventory. Each
 * constructor fills the level and experience bar, special skill, main and sub weapon, armor,
 * accessory and weapon-category fields from its source. Which fields keep their defaults (0, null,
 * the enum's zero value) depends on the constructor, so code reading an instance must know which
 * one built it.
 */
using UnityEngine;

/// <summary>
/// キャラクター詳細ViewModelクラス。
/// </summary>
public class CharaDescriptionInfo {

	/// <summary>
	/// Copied as-is from the source. The master-data constructor sets it to 0.
	/// </summary>
	public ulong expToNextLevel ;
	/// <summary>
	/// Fill ratio for the experience bar. Both the UnitInfo and friend constructors pin it to 1
	/// once the current level reaches the max level. The master-data constructor sets it to 0.
	/// </summary>
	public float expBarValue ;
	public ulong currentLevel ;
	public ulong maxLevel ;
	public string specialSkillName ;
	public ulong specialSkillLevel ;
	public string specialSkillDescription ;
	public string characterDescription ;

	/// <summary>
	/// Only the UnitInfo constructor sets the three *Inventory fields. The other two constructors
	/// leave them null and supply just the id, level, element and rarity values.
	/// </summary>
	public ulong mainWeaponEquipmentId ;
	public EquipmentInventory mainWeaponInventory;
	public ulong mainWeaponLevel ;
	public ElementType mainWeaponElement ;
	public ulong mainWeaponRarity ;

	public ulong subWeaponEquipmentId ;
	public EquipmentInventory subWeaponInventory ;
	public ulong subWeaponLevel ;
	public ElementType subWeaponElement ;
	public ulong subWeaponRarity ;

	public ulong armorEquipmentId ;
	public EquipmentInventory armorInventory ;
	public ulong armorLevel ;
	public ElementType armorElement ;
	public ulong armorRarity ;

	/// <summary>
	/// The accessory arrays are index-aligned, so entry i of each array describes the same
	/// accessory slot.
	/// </summary>
	public ulong[] accessoryEquipmentIds ;
	/// <summary>
	/// Starts as a zero-length array, and only the UnitInfo constructor replaces it. After the
	/// other two constructors it stays empty even when accessoryEquipmentIds has entries, so bound
	/// loops over it by its own Length.
	/// </summary>
	public EquipmentInventory[] accessoryInventories = new EquipmentInventory[ 0 ] ;
	public ulong[] accessoryLevels ;
	public ElementType[] accessoryElements ;
	public ulong[] accessoryRarities ;

	/// <summary>
	/// Holds the array reference the source or caller provides. A null value is passed through
	/// unchanged.
	/// </summary>
	public ulong[] equippableWeaponCategorys ;

	/// <summary>
	/// UnitInfo戦闘に必要な値を取得して格納する。
	/// </summary>
	/// <param name="unitInfo">ユニットの情報</param>
	public CharaDescriptionInfo( UnitInfo unitInfo ) {
		//キャラクター名・概要
		this.characterDescription = unitInfo.unit.Character.Description();
		//レベル関連
		this.expToNextLevel = unitInfo.unit.ExpToNextLevel ;
		// Example: level 5 below a max of 10, ExpWithoutBeforeLevel 30 and a master value of 120
		// for level 5 give 30 / 120 = 0.25. The float cast on the divisor forces floating-point
		// division, so a partial level does not truncate to 0.
		this.expBarValue = ( unitInfo.unit.Level() < unitInfo.unit.CharacterParameter.MaxLevel() )
			? unitInfo.unit.ExpWithoutBeforeLevel / (float)unitInfo.unit.GetMasterExpToLevelUpWithoutBeforeLevel( unitInfo.unit.Level() )
			: 1 ;
		// Level() is read again here instead of being cached, so it has to return the same value
		// it returned for the bar test above.
		this.currentLevel = unitInfo.unit.Level() ;
		this.maxLevel = unitInfo.unit.CharacterParameter.MaxLevel() ;
		//特殊技能情報
		this.specialSkillName = ( unitInfo.unit.SpecialSkill != null ) ? unitInfo.unit.SpecialSkill.Name() : string.Empty ;
		// The skill level is read even when SpecialSkill is null. In that case only the name and
		// description fall back to empty strings.
		this.specialSkillLevel = unitInfo.unit.SpecialSkillLevel() ;
		this.specialSkillDescription = ( unitInfo.unit.SpecialSkill != null ) ? unitInfo.unit.SpecialSkill.Description() : string.Empty ;
		//メイン武器情報
		this.mainWeaponEquipmentId = unitInfo.mainWeaponInventory.EquipmentId() ;
		// The main weapon inventory is required: the line above already calls EquipmentId() on it
		// without a check.
		this.mainWeaponInventory = unitInfo.mainWeaponInventory;
		this.mainWeaponLevel = unitInfo.mainWeaponInventory.Level() ;
		this.mainWeaponElement = unitInfo.mainWeaponInventory.ElementType ;
		this.mainWeaponRarity = unitInfo.mainWeaponInventory.Rarity ;
		//サブ武器情報
		if ( unitInfo.subWeaponInventory != null ) {
			// When the unit has no sub weapon, these five fields keep their defaults: 0, null and
			// the enum's zero value. The friend constructor instead sets ElementType.Unknown in
			// that case.
			this.subWeaponEquipmentId = unitInfo.subWeaponInventory.EquipmentId() ;
			this.subWeaponInventory = unitInfo.subWeaponInventory ;
			this.subWeaponLevel = unitInfo.subWeaponInventory.Level() ;
			this.subWeaponElement = unitInfo.subWeaponInventory.ElementType ;
			this.subWeaponRarity = unitInfo.subWeaponInventory.Rarity ;
		}
		//防具情報
		if ( unitInfo.armorInventory != null ) {
			// When there is no armor, the armor fields stay at their defaults, the same as for the
			// sub weapon.
			this.armorEquipmentId = unitInfo.armorInventory.EquipmentId() ;
			this.armorInventory = unitInfo.armorInventory ;
			this.armorLevel = unitInfo.armorInventory.Level() ;
			this.armorElement = unitInfo.armorInventory.ElementType ;
			this.armorRarity = unitInfo.armorInventory.Rarity ;
		}
		//アクセサリ情報
		int length = unitInfo.accessoryInventories.Length;
		// Arrays are sized to the full slot count, including empty slots, so index i always
		// corresponds to slot i of the source.
		this.accessoryEquipmentIds = new ulong[ length ] ;
		this.accessoryInventories = new EquipmentInventory[ length ] ;
		this.accessoryLevels = new ulong[ length ] ;
		this.accessoryElements = new ElementType[ length ] ;
		this.accessoryRarities = new ulong[ length ] ;
		for ( int i = 0 ; i < length ; i++ ) {
			// Empty slots are skipped, leaving 0, null and the enum's zero value at that index.
			// Example: slots [A, null, B] give ids [idA, 0, idB].
			if ( unitInfo.accessoryInventories[ i ] == null ) {
				continue ;
			}
			this.accessoryEquipmentIds[ i ] = unitInfo.accessoryInventories[ i ].EquipmentId() ;
			this.accessoryInventories[ i ] = unitInfo.accessoryInventories[ i ] ;
			this.accessoryLevels[ i ] = unitInfo.accessoryInventories[ i ].Level() ;
			this.accessoryElements[ i ] = unitInfo.accessoryInventories[ i ].ElementType ;
			this.accessoryRarities[ i ] = unitInfo.accessoryInventories[ i ].Rarity ;
		}
		//装備可能な武器カテゴリ
		this.equippableWeaponCategorys = unitInfo.unit.Character.EquippableWeaponCategorys ;
	}

	/// <summary>
	/// FriendBody.Bodyから戦闘に必要な値を取得して格納する。
	/// </summary>
	/// <param name="friendBody">Frandの情報</param>
	public CharaDescriptionInfo( FriendBody.Body friendBody, string charaDescription, Skills specialSkill, ulong mainWeaponRarity, ulong subWeaponRarity, ulong armorRarity, ulong[] accessoryRarities, ulong[] equippableWeaponCategorys ) {
		//キャラクター名・概要
		this.characterDescription = charaDescription;
		//レベル関連
		this.expToNextLevel = friendBody.player_unit_status.next_level_exp ;
		// Ratio of exp earned in this level to the level's total exp (earned plus remaining), pinned to 1 at max level.
		// Zero earned and zero remaining exp below max level would give a non-finite float here.
		this.expBarValue = friendBody.player_unit.level < friendBody.player_unit_status.max_level
			? (float)friendBody.player_unit_status.current_level_exp / ( (float)friendBody.player_unit_status.current_level_exp + (float)friendBody.player_unit_status.next_level_exp )
			: 1.0f ;
		// Example: level 5 below a max of 10, with current_level_exp 30 and next_level_exp 90,
		// gives a bar value of 30 / (30 + 90) = 0.25.
		this.currentLevel = friendBody.player_unit.level ;
		this.maxLevel = friendBody.player_unit_status.max_level ;
		//特殊技能情報
		this.specialSkillName = specialSkill.Name();
		// The level comes from the server record, but the name and description come from the
		// caller's Skills object. That object is dereferenced directly, so it must not be null.
		this.specialSkillLevel = friendBody.player_unit.special_skill_level;
		this.specialSkillDescription = specialSkill.Description();
		//メイン武器情報
		this.mainWeaponEquipmentId = friendBody.player_unit.main_weapon.equipment_id ;
		// main_weapon is read without a null check, so the friend record must always carry a main
		// weapon.
		this.mainWeaponLevel = friendBody.player_unit.main_weapon.level ;
		// The element is converted through int into ElementType. C# does not validate enum casts,
		// so an undefined number still yields a value here.
		this.mainWeaponElement = (ElementType)(int)friendBody.player_unit.main_weapon.element ;
		this.mainWeaponRarity = mainWeaponRarity ;
		//サブ武器情報
		this.subWeaponEquipmentId = (friendBody.player_unit.sub_weapon == null) ? 0 : friendBody.player_unit.sub_weapon.equipment_id ;
		this.subWeaponLevel = (friendBody.player_unit.sub_weapon == null) ? 0 : friendBody.player_unit.sub_weapon.level ;
		this.subWeaponElement = (friendBody.player_unit.sub_weapon == null) ? ElementType.Unknown : (ElementType)(int)friendBody.player_unit.sub_weapon.element ;
		this.subWeaponRarity = subWeaponRarity ;
		//防具情報
		if ( friendBody.player_unit.effectual_armor != null ) {
			// The armor fields, including the armorRarity argument, are assigned only when
			// effectual_armor exists. The element is read from its ElementType property, with no
			// cast.
			this.armorEquipmentId = friendBody.player_unit.effectual_armor.equipment_id ;
			this.armorLevel = friendBody.player_unit.effectual_armor.level ;
			this.armorElement = friendBody.player_unit.effectual_armor.ElementType ;
			this.armorRarity = armorRarity ;
		}
		//アクセサリ情報
		int accessoryInventoriesLength = (friendBody.player_unit.accessories == null) ? 0 : friendBody.player_unit.accessories.Length ;
		// A null accessory list is treated like an empty one, so all four arrays get length 0 and
		// the loop does not run.
		this.accessoryEquipmentIds = new ulong[ accessoryInventoriesLength ] ;
		this.accessoryLevels = new ulong[ accessoryInventoriesLength ] ;
		this.accessoryElements = new ElementType[ accessoryInventoriesLength ] ;
		this.accessoryRarities = new ulong[ accessoryInventoriesLength ] ;
		for ( int i = 0 ; i < accessoryInventoriesLength ; i++ ) {
			this.accessoryEquipmentIds[ i ] = friendBody.player_unit.accessories[ i ].equipment_id ;
			this.accessoryLevels[ i ] = friendBody.player_unit.accessories[ i ].level ;
			this.accessoryElements[ i ] = (ElementType)(int)friendBody.player_unit.accessories[ i ].element ;
			// The accessoryRarities argument is matched to accessories by index. It must hold at
			// least accessories.Length entries, or this line throws IndexOutOfRangeException.
			this.accessoryRarities[ i ] = accessoryRarities[ i ] ;
		}
		//装備可能な武器カテゴリ
		this.equippableWeaponCategorys = equippableWeaponCategorys ;
	}

	/// <summary>
	/// 戦闘に必要な値を画面制御で使用しているパラメタの形式を保ったまま格納する。
	/// </summary>
	/// <param name="maxLevel">最大レベル</param>
	/// <param name="mainWeaponInventory">武器情報インベントリ</param>
	/// <param name="charaDescription">キャラクターの説明文</param>
	/// <param name="specialSkill">特殊技能情報</param>
	public CharaDescriptionInfo( ulong maxLevel ,
		EquipmentInventory mainWeaponInventory , string charaDescription , Skills specialSkill ,
		ulong[] equippableWeaponCategorys ) {
		//キャラクター名・概要
		this.characterDescription = charaDescription;
		//レベル関連
		this.expToNextLevel = 0 ;
		// The master-data view shows level 1 with an empty bar and nothing to the next level,
		// whatever maxLevel is passed.
		this.expBarValue = 0.0f;
		this.currentLevel = 1 ;
		this.maxLevel = maxLevel ;
		//特殊技能情報
		this.specialSkillName = specialSkill.Name();
		this.specialSkillLevel = 1 ;		//素材一覧時のデフォルト値は1
		this.specialSkillDescription = specialSkill.Description();
		//メイン武器情報
		this.mainWeaponEquipmentId = mainWeaponInventory.EquipmentId() ;
		// mainWeaponInventory and specialSkill are dereferenced directly, so callers must pass
		// non-null values.
		this.mainWeaponLevel = mainWeaponInventory.Level() ;
		this.mainWeaponElement = mainWeaponInventory.ElementType ;
		this.mainWeaponRarity = mainWeaponInventory.Rarity ;
		//サブ武器情報は使用していないのでデフォルト値を格納
		this.subWeaponEquipmentId = 0 ;
		this.subWeaponLevel = 0 ;
		// Uses the same ElementType.Unknown marker that the friend constructor uses for a missing
		// sub weapon.
		this.subWeaponElement = ElementType.Unknown ;
		this.subWeaponRarity = 0 ;
		//防具情報は使用していないのでデフォルト値を格納
		//アクセサリ情報は使用していないのでデフォルト値を格納
		int length = 0 ;
		// Zero-length arrays rather than null, so loops over Length simply do nothing. The armor
		// fields are not assigned at all and keep their defaults.
		this.accessoryEquipmentIds = new ulong[ length ] ;
		this.accessoryLevels = new ulong[ length ] ;
		this.accessoryElements = new ElementType[ length ] ;
		this.accessoryRarities = new ulong[ length ] ;
		//装備可能な武器カテゴリ
		this.equippableWeaponCategorys = equippableWeaponCategorys ;
	}
}
