/*
 * Extends the master equipment row with typed enums, skill lookups, its EquipmentParameters row,
 * its element type, a display name that shows attack skill level, and a test for shared skills. A
 * skill id of 0, or a null passive id, means no skill: the Has methods encode this, and each skill
 * getter then returns null instead of calling SkillsPeer. The element type is the highest element
 * stat at a level, read through GetStatus on the parameter row.
 */
using System;

public class Equipments : BaseEquipments
{

	public const ulong BARE_HAND_ID = 1000000000;

	public enum AnimationType {
		None = 0,
		Dagger = 1,
		Sword = 2,
		Sword_shield = 3,
		Sword_both = 4,
		Ax = 5,
		Spear = 6,
		Bow = 7,
		Magic_black = 8,
		Magic_white = 9,
		Magic_tool_black = 10,
		Magic_tool_white = 11,
		Knuckle = 12,
		Scythe = 13,
		Magic_mic = 14,
		Unarmed = 15
	};

	public enum EquipmentType
	{
		Weapon		= 1,
		Armor		= 2,
		Accessory	= 3,
		BareHand	= 10
	}

	//
	// スキル
	//

	public Skills AttackSkill {
		get {
			if (this.HasAttackSkill()) return SkillsPeer.RetrieveByPK(this.AttackSkillId());
			return null;
		}
	}

    public Skills ActiveSkill1 {
        get {
           if (this.HasActiveSkill1()) return SkillsPeer.RetrieveByPK(this.ActiveSkill1Id());
           return null;
        }
    }

    public string ActiveSkill1Name
    {
        get
        {
            if (this.ActiveSkill1 != null)
            {
                return this.ActiveSkill1.Name();
            }

            return String.Empty;
        }
    }

    public Skills ActiveSkill2 {
        get {
           if (this.HasActiveSkill2()) return SkillsPeer.RetrieveByPK(this.ActiveSkill2Id());
           return null;
        }
    }

    public string ActiveSkill2Name
    {
        get
        {
            if (this.ActiveSkill2 != null)
            {
                return this.ActiveSkill2.Name();
            }

            return String.Empty;
        }
    }

	public Skills PassiveSkill1 {
		get {
			// HasPassiveSkill1 has already checked HasValue, so Value cannot throw here.
			if (this.HasPassiveSkill1()) return SkillsPeer.RetrieveByPK(this.PassiveSkill1Id().Value);
			return null;
		}
	}

	public string PassiveSkill1Name
	{
		get
		{
			if (this.PassiveSkill1 != null)
			{
				return this.PassiveSkill1.Name();
			}

			return String.Empty;
		}
	}

	public Skills PassiveSkill2 {
		get {
			if (this.HasPassiveSkill2()) return SkillsPeer.RetrieveByPK(this.PassiveSkill2Id().Value);
			return null;
		}
	}

	public EquipmentParameters EquipmentParameter
	{
		get
		{
			return EquipmentParametersPeer.RetrieveByEquipmentId(Id());
		}
	}


	public ElementType GetElementType(ulong level = 1)
	{
		// Level defaults to 1, the lowest level passed to GetParameterAtLevel.
		return EquipmentParameter.GetStatus(level).HighestElementType;
	}

	public EquipmentType GetEquipmentType()
	{
		return (EquipmentType)base.EquipmentType();
	}

	public AnimationType GetAnimationType()
	{
		return (AnimationType)base.AnimationType();
	}

	public EquipmentCategoryType GetCategoryType()
	{
		return (EquipmentCategoryType)this.Category();
	}

	public string Name(ulong attackSkillLevel = 1)
	{
		var retval = name;

		// Every type except Accessory and Armor, such as Weapon and BareHand, gets a skill level
		// label.
		if (GetEquipmentType() != EquipmentType.Accessory && GetEquipmentType() != EquipmentType.Armor)
		{
			// With attack_skill_max_level 5, level 5 or more uses the max format, and level 3 uses
			// the second format with 2, since the shown number is one less. Level 1 or 0 keeps the
			// plain name.
			if (attackSkillLevel >= this.attack_skill_max_level)
			{
				retval =  Localization.Format("DIC_EQUIPMENT_SKILL_LEVEL_MAX_FORMAT1", name);
			}
			else if (attackSkillLevel > 1)
			{
				retval = Localization.Format("DIC_EQUIPMENT_SKILL_LEVEL_NAME_FORMAT2", name, attackSkillLevel - 1);
			}
		}

		return retval;

	}

	public bool HasActiveSkill1()
	{
		return ActiveSkill1Id() != 0UL;
	}

	public bool HasActiveSkill2()
	{
		return ActiveSkill2Id() != 0UL;
	}

	public bool HasAttackSkill()
	{
		return AttackSkillId() != 0UL;
	}

	/// <summary>
	/// Null and 0 both mean no passive skill.
	/// </summary>
	public bool HasPassiveSkill1()
	{
		var id = PassiveSkill1Id();
		return id.HasValue && id.Value != 0UL;
	}

	public bool HasPassiveSkill2()
	{
		var id = PassiveSkill2Id();
		return id.HasValue && id.Value != 0UL;
	}

	/// <summary>
	/// Returns true when any skill of this equipment also sits on equip in a slot of the same kind.
	/// Each active is checked against both active slots, each passive against both passive slots,
	/// and attack against attack. Kinds are never crossed, and empty slots never match.
	/// </summary>
	public bool HasSameSkill(Equipments equip)
	{
		// アクティブ
		if (this.HasActiveSkill1())
		{
			if ((equip.HasActiveSkill1() && equip.ActiveSkill1Id() == this.ActiveSkill1Id()) ||
				(equip.HasActiveSkill2() && equip.ActiveSkill2Id() == this.ActiveSkill1Id())) {
				return true;
			}
		}

		if (this.HasActiveSkill2())
		{
			if ((equip.HasActiveSkill1() && equip.ActiveSkill1Id() == this.ActiveSkill2Id()) ||
				(equip.HasActiveSkill2() && equip.ActiveSkill2Id() == this.ActiveSkill2Id()))
			{
				return true;
			}
		}

		// 攻撃
		if (this.HasAttackSkill() && equip.HasAttackSkill())
		{
			if (equip.AttackSkillId() == this.AttackSkillId())
			{
				return true;
			}
		}

		// パッシブ
		if (this.HasPassiveSkill1())
		{
			// Lifted equality on ulong? compares values, and both sides hold values here because
			// of the Has checks.
			if ((equip.HasPassiveSkill1() && equip.PassiveSkill1Id() == this.PassiveSkill1Id()) ||
				(equip.HasPassiveSkill2() && equip.PassiveSkill2Id() == this.PassiveSkill1Id()))
			{
				return true;
			}
		}

		if (this.HasPassiveSkill2())
		{
			if ((equip.HasPassiveSkill1() && equip.PassiveSkill1Id() == this.PassiveSkill2Id()) ||
				(equip.HasPassiveSkill2() && equip.PassiveSkill2Id() == this.PassiveSkill2Id()))
			{
				return true;
			}
		}

		return false;
	}

	public Characters.GenderType Gender {
		// Reuses the character gender enum, so a stored 3 reads as Unisex.
		get { return (Characters.GenderType)gender; }
	}

}
