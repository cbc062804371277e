/// <summary>
/// 装備画面向けViewModel
/// </summary>
public class EquipDescriptionInfo {

	/// <param name="equipInventory">装備インベントリ</param>
	public EquipDescriptionInfo( EquipmentInventory equipInventory ) {
		// The owned-inventory constructor takes the level, max level, types and experience from
		// the inventory itself, and the per-skill levels from the inventory's level methods.
		this.equipmentId					= equipInventory.EquipmentId() ;
		this.currentLevel					= equipInventory.Level() ;
		this.maxLevel						= equipInventory.EquipmentParameter.MaxLevel() ;
		this.equipmentType					= equipInventory.EquipmentType ;
		this.categoryType					= equipInventory.CategoryType ;
		// Passing 0 adds no experience, so the projection reflects the inventory as it stands.
		this.expToNextLevel					= equipInventory.GetExpToNextLevelIfAddExp( 0 );
		// Example: level 3 of max 20, with ExpWithoutBeforeLevel 45 and a master value of 180 for
		// level 3, gives 45 / 180 = 0.25. Both operands are cast to float so a partial level is
		// not truncated to 0. At max level the slider is pinned to 1 and the master lookup is
		// skipped.
		this.expSliderValue					= ( this.currentLevel < this.maxLevel ) ? (float)equipInventory.ExpWithoutBeforeLevel / (float)equipInventory.GetMasterExpToLevelUpWithoutBeforeLevel( this.currentLevel ) : 1f ;
		Equipments equipment				= equipInventory.Equipment;
		// Each skill block runs only when the master equipment defines that skill. Otherwise the
		// name and description keep their string.Empty initializers and the level and icon stay 0,
		// so an empty name means there is no skill.
		if ( equipment.AttackSkill != null ) {
			this.attackSkillName			= equipment.AttackSkill.Name();
			this.attackSkillLevel			= equipInventory.AttackSkillLevel();
			this.attackSkillDescription		= equipment.AttackSkill.Description();
		}
		if ( equipment.ActiveSkill1 != null ) {
			// Active skills use NameWithCost and also carry an icon, while attack and passive
			// skills use Name and have no icon field.
			this.activeSkill1Name			= equipment.ActiveSkill1.NameWithCost();
			this.activeSkill1Level			= equipInventory.ActiveSkill1Level();
			this.activeSkill1Description	= equipment.ActiveSkill1.Description();
			this.activeSkill1Icon			= equipment.ActiveSkill1.Icon();
		}
		if ( equipment.ActiveSkill2 != null ) {
			this.activeSkill2Name			= equipment.ActiveSkill2.NameWithCost();
			this.activeSkill2Level			= equipInventory.ActiveSkill2Level();
			this.activeSkill2Description	= equipment.ActiveSkill2.Description();
			this.activeSkill2Icon			= equipment.ActiveSkill2.Icon();
		}
		if ( equipment.PassiveSkill1 != null ) {
			this.passiveSkill1Name			= equipment.PassiveSkill1.Name();
			this.passiveSkill1Level			= equipInventory.PassiveSkill1Level();
			this.passiveSkill1Description	= equipment.PassiveSkill1.Description();
		}
		if ( equipment.PassiveSkill2 != null ) {
			this.passiveSkill2Name			= equipment.PassiveSkill2.Name();
			this.passiveSkill2Level			= equipInventory.PassiveSkill2Level();
			this.passiveSkill2Description	= equipment.PassiveSkill2.Description();
		}
		// Gender is copied for every equipment type, weapons included.
		this.gender							= equipment.Gender;
	}

	/// <param name="friendEquipment">FriendBody情報の装備情報</param>
	public EquipDescriptionInfo( FriendBody.Equipment friendEquipment ) {
		// The friend record holds only ids and levels, so the master row is looked up by
		// equipment_id. That id must exist, because the result is dereferenced on the following
		// lines.
		Equipments equipment				= BaseEquipmentsPeer.RetrieveByPK( (ulong)friendEquipment.equipment_id );
		this.equipmentId					= (ulong)friendEquipment.equipment_id ;
		this.currentLevel					= (ulong)friendEquipment.level ;
		this.maxLevel						= equipment.EquipmentParameter.MaxLevel();
		// The type and category come from the master record's methods, since there is no inventory
		// object here.
		this.equipmentType					= equipment.GetEquipmentType();
		this.categoryType					= equipment.GetCategoryType();
		// Neither this constructor nor the id-and-level constructor has experience data. Both set
		// the exp and slider to 0, so the bar shows empty even at max level, unlike the inventory
		// constructor, which shows 1.
		this.expToNextLevel					= 0 ;
		this.expSliderValue					= 0f ;
		if ( equipment.AttackSkill != null ) {
			this.attackSkillName			= equipment.AttackSkill.Name();
			// Skill levels come from the friend record but are applied only to skills the master
			// defines. A level sent for an undefined skill is ignored.
			this.attackSkillLevel			= (ulong)friendEquipment.attack_skill_level;
			this.attackSkillDescription		= equipment.AttackSkill.Description();
		}
		if ( equipment.ActiveSkill1 != null ) {
			this.activeSkill1Name			= equipment.ActiveSkill1.NameWithCost();
			this.activeSkill1Level			= (ulong)friendEquipment.active_skill1_level;
			this.activeSkill1Description	= equipment.ActiveSkill1.Description();
			this.activeSkill1Icon			= equipment.ActiveSkill1.Icon();
		}
		if ( equipment.ActiveSkill2 != null ) {
			this.activeSkill2Name			= equipment.ActiveSkill2.NameWithCost();
			this.activeSkill2Level			= (ulong)friendEquipment.active_skill2_level;
			this.activeSkill2Description	= equipment.ActiveSkill2.Description();
			this.activeSkill2Icon			= equipment.ActiveSkill2.Icon();
		}
		if ( equipment.PassiveSkill1 != null ) {
			this.passiveSkill1Name			= equipment.PassiveSkill1.Name();
			this.passiveSkill1Level			= (ulong)friendEquipment.passive_skill1_level;
			this.passiveSkill1Description	= equipment.PassiveSkill1.Description();
		}
		if ( equipment.PassiveSkill2 != null ) {
			this.passiveSkill2Name			= equipment.PassiveSkill2.Name();
			this.passiveSkill2Level			= (ulong)friendEquipment.passive_skill2_level;
			this.passiveSkill2Description	= equipment.PassiveSkill2.Description();
		}
		this.gender							= equipment.Gender;
	}

	/// <param name="equipmentId">装備ID</param>
	/// <param name="level">レベル</param>
	/// <param name="equipment">装備情報</param>
	public EquipDescriptionInfo( ulong equipmentId, ulong level,  Equipments equipment ) {
		// The id and level are taken from the caller as given and are not checked against the
		// supplied Equipments record.
		this.equipmentId					= equipmentId ;
		this.currentLevel					= level ;
		this.maxLevel						= equipment.EquipmentParameter.MaxLevel();
		this.equipmentType					= equipment.GetEquipmentType();
		this.categoryType					= equipment.GetCategoryType();
		this.expToNextLevel					= 0 ;
		this.expSliderValue					= 0f ;
		if ( equipment.AttackSkill != null ) {
			this.attackSkillName			= equipment.AttackSkill.Name();
			// Every skill level is fixed at 0 in this constructor, while the names, descriptions
			// and icons still come from the master data.
			this.attackSkillLevel			= 0;
			this.attackSkillDescription		= equipment.AttackSkill.Description();
		}
		if ( equipment.ActiveSkill1 != null ) {
			this.activeSkill1Name			= equipment.ActiveSkill1.NameWithCost();
			this.activeSkill1Level			= 0;
			this.activeSkill1Description	= equipment.ActiveSkill1.Description();
			this.activeSkill1Icon			= equipment.ActiveSkill1.Icon();
		}
		if ( equipment.ActiveSkill2 != null ) {
			this.activeSkill2Name			= equipment.ActiveSkill2.NameWithCost();
			this.activeSkill2Level			= 0;
			this.activeSkill2Description	= equipment.ActiveSkill2.Description();
			this.activeSkill2Icon			= equipment.ActiveSkill2.Icon();
		}
		if ( equipment.PassiveSkill1 != null ) {
			this.passiveSkill1Name			= equipment.PassiveSkill1.Name();
			this.passiveSkill1Level			= 0;
			this.passiveSkill1Description	= equipment.PassiveSkill1.Description();
		}
		if ( equipment.PassiveSkill2 != null ) {
			this.passiveSkill2Name			= equipment.PassiveSkill2.Name();
			this.passiveSkill2Level			= 0;
			this.passiveSkill2Description	= equipment.PassiveSkill2.Description();
		}
		// Every constructor ends by copying gender from the master record.
		this.gender							= equipment.Gender;
	}

	//===========================
	// フィールド
	//===========================

	/// <summary>
	/// 装備ID
	/// </summary>
	public ulong							equipmentId ;

	/// <summary>
	/// 現在のレベル
	/// </summary>
	public ulong							currentLevel ;

	/// <summary>
	/// 最大レベル
	/// </summary>
	public ulong							maxLevel ;

	/// <summary>
	/// 武器・防具・アクセサリ区分
	/// </summary>
	public Equipments.EquipmentType					equipmentType ;

	/// <summary>
	/// 剣・弓など武器のカテゴリタイプ
	/// </summary>
	public EquipmentCategoryType			categoryType ;

	/// <summary>
	/// 性別(武器は指定なんので注意)
	/// </summary>
	public Characters.GenderType			gender ;

	/// <summary>
	/// 次のレベルまで必要な経験値
	/// </summary>
	public ulong							expToNextLevel ;

	/// <summary>
	/// 経験値スライダーの値(残りのmaxLevelに対する比率で0～1f)
	/// </summary>
	public float							expSliderValue ;

	/// <summary>
	/// アクティブスキル１の名前
	/// </summary>
	public string							activeSkill1Name = string.Empty;

	/// <summary>
	/// アクティブスキル１のレベル
	/// </summary>
	public ulong							activeSkill1Level ;

	/// <summary>
	/// アクティブスキル１のアイコンIndex
	/// </summary>
	public ulong							activeSkill1Icon ;

	/// <summary>
	/// アクティブスキル１の説明文
	/// </summary>
	public string							activeSkill1Description = string.Empty;

	/// <summary>
	/// アクティブスキル２の名前
	/// </summary>
	public string							activeSkill2Name = string.Empty;

	/// <summary>
	/// アクティブスキル２のレベル
	/// </summary>
	public ulong							activeSkill2Level ;

	/// <summary>
	/// アクティブスキル２のアイコンIndex
	/// </summary>
	public ulong							activeSkill2Icon ;

	/// <summary>
	/// アクティブスキル２の説明文
	/// </summary>
	public string							activeSkill2Description = string.Empty;

	/// <summary>
	/// 攻撃スキルの名前
	/// </summary>
	public string							attackSkillName = string.Empty;

	/// <summary>
	/// 攻撃スキルのレベル
	/// </summary>
	public ulong							attackSkillLevel ;

	/// <summary>
	/// 攻撃スキルの説明文
	/// </summary>
	public string							attackSkillDescription = string.Empty;

	/// <summary>
	/// パッシブスキル１の名前
	/// </summary>
	public string							passiveSkill1Name = string.Empty;

	/// <summary>
	/// パッシブスキル１のレベル
	/// </summary>
	public ulong							passiveSkill1Level ;

	/// <summary>
	/// パッシブスキル１の説明文
	/// </summary>
	public string							passiveSkill1Description = string.Empty;

	/// <summary>
	/// パッシブスキル２の名前
	/// </summary>
	public string							passiveSkill2Name = string.Empty;

	/// <summary>
	/// パッシブスキル２のレベル
	/// </summary>
	public ulong							passiveSkill2Level ;

	/// <summary>
	/// パッシブスキル２の説明文
	/// </summary>
	public string							passiveSkill2Description = string.Empty;
}
