/*
 * Wraps a player-owned unit and derives its master data from its character id and rarity:
 * character, special skill, parameters, evolution requirements and equipment categories. None of
 * these lookups are cached here, so every property read looks them up again. All experience math
 * goes through GetMasterTotalExpToLevelUp, a curve scaled by the rarity's TotalExp. The level and
 * gauge values compare the stored Exp against that curve at Level-1, at Level, or at the level
 * projected by GetLevelIfAddExp. Most differences are guarded to return 0 instead of wrapping
 * around when experience is below the compared threshold. Id and UpdatedAt are also exposed
 * through IUpdatableEntity.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class PlayerUnits : BasePlayerUnits, IUpdatableEntity
{
	public Characters Character {
		get {
			return BaseCharactersPeer.RetrieveByPK (CharacterId ());
		}
	}

	public List<CharacterEquipments> CharacterEquipments {
		get {
			return CharacterEquipmentsPeer.RetrieveByCharacterId (CharacterId());
		}
	}

	public string Name {
		get {
			return Character.Name ();
		}
	}

	public ulong SpecialSkillId {
		get {
			return Character.SpecialSkillId ();
		}
	}

	public Skills SpecialSkill {
		get {
			return BaseSkillsPeer.RetrieveByPK(Character.SpecialSkillId());
		}
	}

	public StatusData AdditionalStatus {
		get {
			// Only the eight additional_* fields feed the result, and the five trailing slots are
			// passed as zero.
			return new StatusData (additional_hp, additional_attack, additional_defense, additional_magic_attack, additional_magic_defense, additional_agility, additional_dexterity, additional_critical, 0, 0, 0, 0, 0);
		}
	}

	public CharacterParameters CharacterParameter {
		get {
			// The row depends on both character and current rarity, so the result changes once the
			// unit evolves.
			return CharacterParametersPeer.RetrieveByCharacterIdAndRarity (CharacterId (), Rarity ());
		}
	}
	public CharacterParameters CharacterParameterAfterEvolution {
		get {
			// Reads the row for Rarity()+1, which holds the parameters the unit would have after
			// evolving.
			return CharacterParametersPeer.RetrieveByCharacterIdAndRarity (CharacterId (), Rarity () + 1);
		}
	}
	public List<EvolutionRequirements> EvolutionRequirements {
		get {
			// Falls back to an empty list when the peer returns null, so callers can iterate
			// without a null check.
			return EvolutionRequirementsPeer.RetrieveByEvolutionTypeId(CharacterParameter.EvolutionTypeId()) ?? new List<EvolutionRequirements>();
		}
	}
	public ulong EvolutionGold {
		get {
			EvolutionTypes evolutionType = EvolutionTypesPeer.RetrieveByPK(CharacterParameter.EvolutionTypeId());
			// Yields 0 gold when no evolution type row matches.
			return evolutionType != null ? evolutionType.Gold() : 0;
		}
	}
		
	/// <summary>
	/// ユニット系の数値計算は大体ここにあります
	/// </summary>

	public ulong GetMasterTotalExpToLevelUp(ulong currentLevel) {
		// Cumulative exp needed to leave currentLevel, computed in float as TotalExp/100000 *
		// (level*100/99)^2.5. At level 99 the base is 100 and 100^2.5 = 100000, so the result
		// equals TotalExp. At level 1 with TotalExp 1,000,000 it gives about 10 * 1.0255,
		// truncated to 10.
		return (ulong)((float)CharacterParameter.TotalExp () / 100000.0f * Mathf.Pow((float)(currentLevel) * 100 / 99, 2.5f));
	}
	public ulong GetMasterExpToLevelUpWithoutBeforeLevel(ulong currentLevel) {
		ulong totalExp = GetMasterTotalExpToLevelUp (currentLevel);
		// Subtracting the cumulative total of the previous level leaves the experience span of
		// this level alone.
		ulong beforeTotalExp = GetMasterTotalExpToLevelUp (currentLevel - 1);
		return totalExp - beforeTotalExp;
	}
	public ulong MaxTotalExp {
		get {
			// The threshold to leave MaxLevel-1 is the experience at which MaxLevel is reached,
			// which makes it the cap.
			return GetMasterTotalExpToLevelUp (CharacterParameter.MaxLevel () - 1);
		}
	}

	/// <summary>
	/// ユニットの前のレベルからの経験値です。上限の時など、アイコンのEXPゲージなどでは便利です
	/// </summary>
	public ulong ExpWithoutBeforeLevel {
		get {
			// The threshold of Level()-1 is the experience at which the current level was reached.
			ulong beforeTotalLevelUpExp = GetMasterTotalExpToLevelUp (Level() - 1);
			// For example, with Level 5, a level-4 threshold of 300 and Exp 350, the result is 50.
			return Exp().CompareTo(beforeTotalLevelUpExp) >= 0 ? Exp()- beforeTotalLevelUpExp : 0; 
		}

	}

	/// <summary>
	/// ユニットの次のレベルまでに必要な経験値です。上限の時は0になります
	/// </summary>
	public ulong ExpToNextLevel {
		get {
			// Clamping to MaxTotalExp makes the target the cap at max level, so the result drops
			// to 0 once Exp reaches it.
			ulong totalLevelUpExp = Math.Min(MaxTotalExp, GetMasterTotalExpToLevelUp(Level()));
			return totalLevelUpExp.CompareTo(Exp()) >= 0 ? totalLevelUpExp - Exp() : 0;
		}
	}

	public ulong GetExpToNextLevelIfAddExp(ulong ifAddExp)
	{
		// Uses the projected level rather than the current one, still clamped to the cap.
		ulong totalLevelUpExp = Math.Min(MaxTotalExp, GetMasterTotalExpToLevelUp(GetLevelIfAddExp(ifAddExp)));
		ulong expAfterAdd = Exp() + ifAddExp;
		// Returns 0 when the added experience already meets or passes the target.
		return totalLevelUpExp.CompareTo(expAfterAdd) >= 0 ? totalLevelUpExp - expAfterAdd : 0;
	}
		
	/// <summary>
	/// 獲得経験値を足した後の、前のレベルからの経験値です。
	/// ExpWithoutBeforeLevelとの引き算をして、
	/// フロアを上がった時などのEXPゲージアニメーションのUIを作るときに使います
	/// </summary>

	public ulong GetExpIfAddExpWithoutBeforeLevel(ulong ifAddExp) {
		ulong ifLevel = GetLevelIfAddExp (ifAddExp);
		// Threshold at which the projected level is reached, the baseline for the gauge after the
		// gain.
		ulong beforeTotalLevelUpExp = GetMasterTotalExpToLevelUp (ifLevel - 1);
		ulong expAfterAdd = Exp () + ifAddExp;
		return expAfterAdd.CompareTo(beforeTotalLevelUpExp) >= 0 ? expAfterAdd - beforeTotalLevelUpExp : 0; 
	}
		
	/// <summary>
	/// 獲得経験値を足した後に、何レベルになるかを算出します。
	/// レベルは上限までが上がることができるので、
	/// 上限値を上回る場合は、上限値を返します。
	/// </summary>
	public ulong GetLevelIfAddExp(ulong ifAddExp) {
		ulong ifLevel = Level ();
		// The loop stops at MaxLevel, so the projected level never exceeds it. Each pass looks up
		// CharacterParameter again.
		while (ifLevel < CharacterParameter.MaxLevel ()) {
			ulong levelUpExp = GetMasterTotalExpToLevelUp (ifLevel);
			// For example, with Level 3, Exp 80, a gain of 50 and thresholds 100 for level 3 and
			// 150 for level 4: 130 >= 100 moves to level 4, and 130 < 150 stops there.
			if ((Exp () + ifAddExp).CompareTo (levelUpExp) >= 0) {
				ifLevel++;
			} else {
				break;
			}
		}
		return ifLevel;
	}

	public bool IsUnitEquipAvailable (Equipments equipment) {
		List<CharacterEquipments> characterEquipments = CharacterEquipments;
		ulong catagory = equipment.Category ();
		// Returns true at the first entry that shares the equipment's category, and false for an
		// empty list.
		foreach (CharacterEquipments ce in characterEquipments) {
			if (ce.Category () == catagory) {
				return true;
			}
		}

		return false;
	}

	#region IUpdatableEntity impl

	/// <summary>
	/// These explicit interface members forward to the base accessors.
	/// </summary>
	ulong IUpdatableEntity.Id()
	{
		return Id();
	}

	long IUpdatableEntity.UpdatedAt()
	{
		return UpdatedAt();
	}	

	#endregion
}
