/*
 * Represents one owned equipment item by combining this row's level, exp and attack skill level
 * with its master Equipments row and EquipmentParameters row. Those two rows are read through the
 * peers on each property access rather than held. Stat properties pass the level and each stat's
 * min and max to StatusUtility, while names and skills defer to Equipments and SkillsPeer.
 * Experience rests on one curve, GetMasterTotalExpToLevelUp, which gives the cumulative exp that
 * completes a level; the display and simulation members compare the stored cumulative Exp, plus
 * any added exp, against it.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

public class EquipmentInventory : BaseEquipmentInventory, IUpdatableEntity
{

    public Equipments Equipment
    {
        get
        {
            // Each read runs EquipmentsPeer.RetrieveByPK again, and most properties below go
            // through this getter.
            return EquipmentsPeer.RetrieveByPK(this.EquipmentId());
        }
    }

	public Equipments.EquipmentType EquipmentType
	{
		get
		{
			return this.Equipment.GetEquipmentType();
		}
	}

	public Equipments.AnimationType AnimationType
	{
		get
		{
			return this.Equipment.GetAnimationType();
		}
	}

	public EquipmentCategoryType CategoryType
	{
		get
		{
			return this.Equipment.GetCategoryType();
		}
	}

	public virtual ElementType ElementType
	{
		get
		{
			// The element depends on level because Equipments.GetElementType takes the highest
			// element stat at that level.
			return this.Equipment.GetElementType(this.level);
		}
	}

	public ElementType EvolutionOrCurrentElementType
	{
		get
		{
			if (this.EvolutionEquipment == null)
			{
				return this.ElementType;
			}
			// With an evolution target, reports the target's element at the MaxLevel of this
			// item's own parameter row.
			return this.EvolutionEquipment.GetElementType(this.EquipmentParameter.MaxLevel());
		}
	}

	public string Name
	{
		get
		{
			// Passes the attack skill level so Equipments.Name can add a skill level label for
			// weapons.
			return this.Equipment.Name(this.AttackSkillLevel());
		}
	}

	public virtual ulong Rarity
	{
		get
		{
			return this.Equipment.Rarity();
		}
	}

	//
	// カテゴリ専用ステータス
	//

	public StatusData Status
	{
		get
		{
			// Gives the same stats as the single properties below, but built by one GetStatus call
			// on one parameter row.
			return EquipmentParameter.GetStatus(Level());
		}
	}


	//
	// 装備で変動しないステータス
	//

	public ulong Hp
	{
		get
		{
			// Each stat passes the current level, the stat's min and max, and the level range 1 to
			// MaxLevel, the same arguments EquipmentParameters.GetStatus uses; this getter reads
			// EquipmentParameter three times.
			return StatusUtility.GetParameterAtLevel(Level(), EquipmentParameter.MinHp(), EquipmentParameter.MaxHp(), 1, EquipmentParameter.MaxLevel());
		}
	}

	public ulong Attack
	{
		get
		{
			return StatusUtility.GetParameterAtLevel(Level(), EquipmentParameter.MinAttack(), EquipmentParameter.MaxAttack(), 1, EquipmentParameter.MaxLevel());
		}
	}

	public ulong Defense
	{
		get
		{
			return StatusUtility.GetParameterAtLevel(Level(), EquipmentParameter.MinDefense(), EquipmentParameter.MaxDefense(), 1, EquipmentParameter.MaxLevel());
		}
	}

	public ulong MagicAttack
	{
		get
		{
			return StatusUtility.GetParameterAtLevel(Level(), EquipmentParameter.MinMagicAttack(), EquipmentParameter.MaxMagicAttack(), 1, EquipmentParameter.MaxLevel());
		}
	}

	public ulong MagicDefense
	{
		get
		{
			return StatusUtility.GetParameterAtLevel(Level(), EquipmentParameter.MinMagicDefense(), EquipmentParameter.MaxMagicDefense(), 1, EquipmentParameter.MaxLevel());
		}
	}

	public ulong Agility
	{
		get
		{
			return StatusUtility.GetParameterAtLevel(Level(), EquipmentParameter.MinAgility(), EquipmentParameter.MaxAgility(), 1, EquipmentParameter.MaxLevel());
		}
	}

	public ulong Dexterity
	{
		get
		{
			return StatusUtility.GetParameterAtLevel(Level(), EquipmentParameter.MinDexterity(), EquipmentParameter.MaxDexterity(), 1, EquipmentParameter.MaxLevel());
		}
	}

	public ulong Critical
	{
		get
		{
			return StatusUtility.GetParameterAtLevel(Level(), EquipmentParameter.MinCritical(), EquipmentParameter.MaxCritical(), 1, EquipmentParameter.MaxLevel());
		}
	}

	public ulong Fire
	{
		get
		{
			return StatusUtility.GetParameterAtLevel(Level(), EquipmentParameter.MinElementFire(), EquipmentParameter.MaxElementFire(), 1, EquipmentParameter.MaxLevel());
		}
	}

	public ulong Water
	{
		get
		{
			return StatusUtility.GetParameterAtLevel(Level(), EquipmentParameter.MinElementWater(), EquipmentParameter.MaxElementWater(), 1, EquipmentParameter.MaxLevel());
		}
	}

	public ulong Wood
	{
		get
		{
			return StatusUtility.GetParameterAtLevel(Level(), EquipmentParameter.MinElementWood(), EquipmentParameter.MaxElementWood(), 1, EquipmentParameter.MaxLevel());
		}
	}

	public ulong Dark
	{
		get
		{
			return StatusUtility.GetParameterAtLevel(Level(), EquipmentParameter.MinElementDark(), EquipmentParameter.MaxElementDark(), 1, EquipmentParameter.MaxLevel());
		}
	}

	public ulong Light
	{
		get
		{
			return StatusUtility.GetParameterAtLevel(Level(), EquipmentParameter.MinElementLight(), EquipmentParameter.MaxElementLight(), 1, EquipmentParameter.MaxLevel());
		}
	}

	//
	// オプション用
	//
	public float OptionalCoefficient { get { return StatusUtility.GetOptionalEquipmentCoefficient(this.Rarity); } }

	//
	// スキル類
	//

	public ulong ActiveSkill1Id
	{
		get
		{
			return this.Equipment.ActiveSkill1Id();
		}
	}

	public string ActiveSkill1Name
	{
		get
		{
			// An id of 0 means no skill, so no Skills lookup runs and the name is empty.
			if (this.Equipment.ActiveSkill1Id() > 0UL)
			{
				return SkillsPeer.RetrieveByPK(this.Equipment.ActiveSkill1Id()).Name();
			}

			return string.Empty;
		}
	}

	public ulong ActiveSkill2Id
	{
		get
		{
			return this.Equipment.ActiveSkill2Id();
		}
	}

	public string ActiveSkill2Name
	{
		get
		{
			if (this.Equipment.ActiveSkill2Id() > 0UL)
			{
				return SkillsPeer.RetrieveByPK(this.Equipment.ActiveSkill2Id()).Name();
			}

			return string.Empty;
		}
	}

	public string PassiveSkill1Name
	{
		get
		{
			// Passive ids are nullable, and GetValueOrDefault turns null into 0, so null and 0
			// both give an empty name and Value is read only when present.
			if (this.Equipment.PassiveSkill1Id().GetValueOrDefault() > 0UL)
			{
				return SkillsPeer.RetrieveByPK(this.Equipment.PassiveSkill1Id().Value).Name();
			}

			return string.Empty;
		}
	}

	public string PassiveSkill2Name
	{
		get
		{
			if (this.Equipment.PassiveSkill2Id().GetValueOrDefault() > 0UL)
			{
				return SkillsPeer.RetrieveByPK(this.Equipment.PassiveSkill2Id().Value).Name();
			}

			return string.Empty;
		}
	}

	public ulong AttackSkillId
	{
		get
		{
			return this.Equipment.AttackSkillId();
		}
	}

	public string AttackSkillName
	{
		get
		{
			if (this.Equipment.AttackSkillId() > 0UL)
			{
				return SkillsPeer.RetrieveByPK(this.Equipment.AttackSkillId()).Name();
			}

			return string.Empty;
		}
	}

	//
	// 進化関係
	//

	public Equipments EvolutionEquipment
	{
		get
		{
			if (this.Equipment.EvolutionEquipmentId() == null)
			{
				// No evolution id means no evolution; EvolutionOrCurrentElementType falls back to
				// the current element on this null.
				return null;
			}

			return EquipmentsPeer.RetrieveByPK(this.Equipment.EvolutionEquipmentId().Value);
		}
	}

	//
	// レベル、経験値
	//

	public EquipmentParameters EquipmentParameter
	{
		get
		{
			return EquipmentParametersPeer.RetrieveByEquipmentId(this.EquipmentId());
		}
	}

	public List<EvolutionRequirements> EvolutionRequirements
	{
		get
		{
			// A null list from the peer becomes an empty one, so callers can iterate without
			// checks.
			return EvolutionRequirementsPeer.RetrieveByEvolutionTypeId(this.Equipment.EvolutionTypeId()) ?? new List<EvolutionRequirements>();
		}
	}

	public ulong EvolutionGold
	{
		get
		{
			var evolutions = EvolutionTypesPeer.RetrieveByPK(Equipment.EvolutionTypeId());
			return evolutions != null ? evolutions.Gold() : 0;
		}
	}

	// Level Up に必要な 総経験値 計算
	public ulong GetMasterTotalExpToLevelUp(ulong currentLevel)
	{
		// The total exp to finish currentLevel is TotalExp / 100000 × (currentLevel × 100 /
		// 99)^2.5, cut to an integer. At level 99 the base is 100 and 100^2.5 is 100000, so the
		// result is TotalExp up to float rounding. With TotalExp 1,000,000, level 50 gives about
		// 181,000 and level 0 gives 0.
		return (ulong)(this.EquipmentParameter.TotalExp() / 100000.0f * Mathf.Pow((float)currentLevel * 100.0f / 99.0f, 2.5f));
	}

	public ulong GetMasterExpToLevelUpWithoutBeforeLevel(ulong currentLevel)
	{
		// Gives the exp needed within currentLevel alone as the difference of two cumulative
		// values; expects currentLevel of at least 1.
		var toLevelUp = GetMasterTotalExpToLevelUp(currentLevel);
		var beforeLevelUp = GetMasterTotalExpToLevelUp(currentLevel - 1);
		return toLevelUp - beforeLevelUp;

	}

	public ulong MaxTotalExp
	{
		get
		{
			// The threshold for MaxLevel - 1 is the cumulative exp at which MaxLevel is reached;
			// ExpToNextLevel and GetExpToNextLevelIfAddExp cap their target at it.
			return GetMasterTotalExpToLevelUp(this.EquipmentParameter.MaxLevel() - 1);
		}
	}

	// 現在のレベルの到達経験値
	public ulong ExpWithoutBeforeLevel
	{
		get
		{
			// Exp is cumulative, so the threshold that began the current level is subtracted; the
			// compare keeps the ulong subtraction from going below zero.
			var beforeLevelExp = GetMasterTotalExpToLevelUp(this.Level() - 1);
			if (this.Exp().CompareTo(beforeLevelExp) >= 0)
			{
				return this.Exp() - beforeLevelExp;
			}
			else
			{
				return 0;
			}
		}
	}

	// 次のレベルまで露間経験値
	public ulong ExpToNextLevel
	{
		get
		{
			// The target is the threshold that ends the current level, capped by MaxTotalExp. For
			// example, Level 5, Exp 1,200 and a threshold of 1,500 leave 300, and once Exp reaches
			// the cap the result is 0.
			var toNextLevelExp = Math.Min(this.MaxTotalExp, GetMasterTotalExpToLevelUp(this.Level()));
			if (toNextLevelExp.CompareTo(this.Exp()) >= 0)
			{
				return toNextLevelExp - this.Exp();
			}
			else
			{
				return 0;
			}
		}
	}

	// シミュレート用情報（ステータス合成）
	public StatusData GetOptionalStatus()
	{
		// Arguments follow the order of EquipmentParameters.GetStatus, with Light before Dark, and
		// each is scaled by the rarity-based OptionalCoefficient.
		return new StatusData(
			GetOptionalStatusValue(this.Hp),
			GetOptionalStatusValue(this.Attack),
			GetOptionalStatusValue(this.Defense),
			GetOptionalStatusValue(this.MagicAttack),
			GetOptionalStatusValue(this.MagicDefense),
			GetOptionalStatusValue(this.Agility),
			GetOptionalStatusValue(this.Dexterity),
			GetOptionalStatusValue(this.Critical),
			GetOptionalStatusValue(this.Fire),
			GetOptionalStatusValue(this.Water),
			GetOptionalStatusValue(this.Wood),
			GetOptionalStatusValue(this.Light),
			GetOptionalStatusValue(this.Dark)
		);
	}

	public ulong GetOptionalStatusValue(ulong parameter)
	{
		// The float product is cut back to ulong; with a coefficient of 0.5, 123 becomes 61.
		return (ulong)(parameter * this.OptionalCoefficient);
	}

	// シミュレート用情報（到達まで経験値）
	public ulong GetExpToNextLevelIfAddExp(ulong ifAddExp)
	{
		// Works like ExpToNextLevel, but measured from the simulated level and from Exp plus
		// ifAddExp.
		var toNextLevelExp = Math.Min(this.MaxTotalExp, GetMasterTotalExpToLevelUp(GetLevelIfAddExp(ifAddExp)));
		var exp = this.Exp() + ifAddExp;
		if (toNextLevelExp.CompareTo(exp) >= 0)
		{
			return toNextLevelExp - exp;
		}
		else
		{
			return 0;
		}
	}

	// シミュレート用情報（現在のレベルの到達経験値）
	public ulong GetExpIfAddExpWithoutBeforeLevel(ulong ifAddExp)
	{
		// Works like ExpWithoutBeforeLevel for the simulated level and for Exp plus ifAddExp,
		// again clamped at 0.
		var currentLevel 		 = this.GetLevelIfAddExp(ifAddExp);
		var expToNextLevel 		 = GetMasterTotalExpToLevelUp(currentLevel - 1);
		var toNextLevelExpWithAdd = this.Exp() + ifAddExp;

		if (toNextLevelExpWithAdd.CompareTo(expToNextLevel) >= 0)
		{
			return toNextLevelExpWithAdd - expToNextLevel;
		}
		else
		{
			return 0;
		}
	}

	// シミュレート用情報（レベル）
	public ulong GetLevelIfAddExp(ulong ifAddExp)
	{
		var currentLevel = this.Level();
		// Raises the level one step at a time while the combined exp reaches the threshold that
		// ends it, stopping at MaxLevel. For example, Level 3 with Exp 900 plus 700 = 1,600,
		// against thresholds of 1,000 at level 3, 1,500 at 4 and 2,100 at 5, ends at level 5.
		while (currentLevel < this.EquipmentParameter.MaxLevel())
		{
			// 次のレベルまで
			var toNextLevelExp = GetMasterTotalExpToLevelUp(currentLevel);

			var exp = this.Exp() + ifAddExp;
			if (exp.CompareTo(toNextLevelExp) >= 0)
			{
				currentLevel++;
			}
			else
			{
				break;
			}
		}

		return currentLevel;
	}

	long IUpdatableEntity.UpdatedAt()
	{
		// Explicit implementations forward to the base accessors when the item is used as
		// IUpdatableEntity.
		return this.UpdatedAt();
	}

	ulong IUpdatableEntity.Id()
	{
		return this.Id();
	}
}
